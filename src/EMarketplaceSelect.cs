/// <summary>
/// Where a marketplace selection lands; Outside, value 0, is the default.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMarketplaceSelect
{
  Outside,
  Panel,
  Item,
}
