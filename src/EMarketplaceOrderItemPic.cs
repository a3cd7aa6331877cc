/// <summary>
/// Marketplace item pictures come in enabled/disabled pairs, 34 members valued 0-33, so disabled =
/// enabled + 1: Warrior_Knight is 12 and Warrior_Knight_Disabled is 13.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMarketplaceOrderItemPic
{
  Building_Castle,
  Building_Castle_Disabled,
  Building_Cottage,
  Building_Cottage_Disabled,
  Building_Temple,
  Building_Temple_Disabled,
  Building_GuardTower,
  Building_GuardTower_Disabled,
  Building_CannonTower,
  Building_CannonTower_Disabled,
  Warrior_Mercenary,
  Warrior_Mercenary_Disabled,
  Warrior_Knight,
  Warrior_Knight_Disabled,
  Warrior_Paladin,
  Warrior_Paladin_Disabled,
  Warrior_ChiefPaladin,
  Warrior_ChiefPaladin_Disabled,
  Enchantment_Armour,
  Enchantment_Armour_Disabled,
  /// <summary>
  /// Explosives (20) comes before Repair (22) here, while EMarketplaceItem puts Repair first, so
  /// the two enums do not line up by position.
  /// </summary>
  Enchantment_Explosives,
  Enchantment_Explosives_Disabled,
  Enchantment_Repair,
  Enchantment_Repair_Disabled,
  Enchantment_DoubleEffort,
  Enchantment_DoubleEffort_Disabled,
  Spell_Heal,
  Spell_Heal_Disabled,
  Spell_Sprint,
  Spell_Sprint_Disabled,
  Spell_Might,
  Spell_Might_Disabled,
  Spell_Duplicate,
  Spell_Duplicate_Disabled,
}
