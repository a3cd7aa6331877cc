/// <summary>
/// Two version types; Full, value 0, is the default for unset fields.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EGameVersionType
{
  Full,
  Premium,
}
