/// <summary>
/// Two currencies; Gold, value 0, is the default for unset fields.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ECurrency
{
  Gold,
  Diamonds,
}
