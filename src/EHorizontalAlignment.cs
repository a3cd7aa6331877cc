/// <summary>
/// Three alignments; Left, value 0, is the default, and Center is 2.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EHorizontalAlignment
{
  Left,
  Right,
  Center,
}
