/// <summary>
/// Unknown is the zero default; Morning to Night are 1-4, and MAX is 5.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EDayTime
{
  Unknown,
  Morning,
  Noon,
  Evening,
  Night,
  MAX,
}
