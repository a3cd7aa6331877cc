/// <summary>
/// Seven price tags valued 0-6; PriceTag_Food_Warrior, value 4, is the only non-disabled tag not
/// followed by a disabled entry.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMarketplaceOrderPriceTagPic
{
  PriceTag_Food_Building,
  PriceTag_Food_Disabled,
  PriceTag_Faith,
  PriceTag_Faith_Disabled,
  PriceTag_Food_Warrior,
  PriceTag_ChiefPaladin,
  PriceTag_ChiefPaladin_Disabled,
}
