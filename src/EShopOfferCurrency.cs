/// <summary>
/// Three values: Gold is 0, Diamonds 1 and All 2.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EShopOfferCurrency
{
  Gold,
  Diamonds,
  All,
}
