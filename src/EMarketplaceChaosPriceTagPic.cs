/// <summary>
/// Seven price tag pictures valued 0-6; PriceTag_Food_Warrior, value 4, is the only non-disabled
/// tag not followed by a disabled entry.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMarketplaceChaosPriceTagPic
{
  PriceTag_Food_Building,
  PriceTag_Food_Disabled,
  PriceTag_Rage,
  PriceTag_Rage_Disabled,
  PriceTag_Food_Warrior,
  PriceTag_SuperMutant,
  PriceTag_SuperMutant_Disabled,
}
