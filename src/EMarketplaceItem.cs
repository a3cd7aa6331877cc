/// <summary>
/// Marketplace items carry explicit values 0-33, with MAX at 34 as the count and Unknown at -1.
/// Because the values are explicit, each item keeps its number if members are reordered.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMarketplaceItem
{
  Unknown = -1, // 0xFFFFFFFF
  Building_Castle = 0,
  Building_Cottage = 1,
  Building_Temple = 2,
  Building_GuardTower = 3,
  Building_CannonTower = 4,
  Warrior_Mercenary = 5,
  Warrior_Knight = 6,
  Warrior_Paladin = 7,
  Enchantment_Armour = 8,
  Enchantment_Repair = 9,
  Enchantment_Explosives = 10,
  Enchantment_DoubleEffort = 11,
  Spell_Heal = 12,
  Spell_Sprint = 13,
  Spell_Might = 14,
  Spell_Duplicate = 15,
  Building_MainCamp = 16,
  Building_Butchery = 17,
  Building_Trap = 18,
  Building_ScoutTower = 19,
  Building_PoisonTower = 20,
  Warrior_Goblin = 21,
  Warrior_Orc = 22,
  Warrior_Mutant = 23,
  Enchantment_PatchUp = 24,
  Enchantment_Fear = 25,
  Enchantment_Overwork = 26,
  Enchantment_Spikes = 27,
  Spell_Berserker = 28,
  Spell_StoneSkin = 29,
  Spell_Reanimate = 30,
  Spell_Invisibility = 31,
  /// <summary>
  /// ChiefPaladin and SuperMutant follow the spells at 32 and 33, so range checks over the warrior
  /// blocks 5-7 or 21-23 miss them.
  /// </summary>
  Warrior_ChiefPaladin = 32,
  Warrior_SuperMutant = 33,
  MAX = 34,
}
