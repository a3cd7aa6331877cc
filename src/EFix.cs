/// <summary>
/// Three values; Order, value 0, is the default for unset fields.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EFix
{
  Order,
  ChaosLeft,
  ChaosRight,
}
