/// <summary>
/// Target types; None, value 0, is the default for unset fields.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ETargetType
{
  None,
  Regular,
  Auto,
}
