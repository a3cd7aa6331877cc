/// <summary>
/// Marketplace item pictures come in pairs, each enabled picture followed by its disabled one, so
/// disabled = enabled + 1 and enabled values are even: Warrior_Orc is 12 and Warrior_Orc_Disabled
/// is 13. The 34 members run 0 to 33, with no Unknown entry.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMarketplaceChaosItemPic
{
  Building_MainCamp,
  Building_MainCamp_Disabled,
  Building_Slaughterhouse,
  Building_Slaughterhouse_Disabled,
  Building_SlavesCage,
  Building_SlavesCage_Disabled,
  Building_ScoutTower,
  Building_ScoutTower_Disabled,
  Building_PoisonTower,
  Building_PoisonTower_Disabled,
  Warrior_Goblin,
  Warrior_Goblin_Disabled,
  Warrior_Orc,
  Warrior_Orc_Disabled,
  Warrior_Mutant,
  Warrior_Mutant_Disabled,
  Warrior_SuperMutant,
  Warrior_SuperMutant_Disabled,
  Enchantment_PatchUp,
  Enchantment_PatchUp_Disabled,
  Enchantment_Fear,
  Enchantment_Fear_Disabled,
  Enchantment_Overwork,
  Enchantment_Overwork_Disabled,
  Enchantment_Spikes,
  Enchantment_Spikes_Disabled,
  Spell_Berserker,
  Spell_Berserker_Disabled,
  Spell_StoneSkin,
  Spell_StoneSkin_Disabled,
  Spell_Reanimate,
  Spell_Reanimate_Disabled,
  Spell_Invisibility,
  Spell_Invisibility_Disabled,
}
