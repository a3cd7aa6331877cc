/// <summary>
/// Item types; Unknown, value 0, is the default, Spell is 4 and MAX is 5.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMarketplaceItemType
{
  Unknown,
  Building,
  Enchantment,
  Warrior,
  Spell,
  MAX,
}
