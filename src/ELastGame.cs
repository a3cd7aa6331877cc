/// <summary>
/// Outcome of the last game; Unknown, value 0, is the default.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ELastGame
{
  Unknown,
  Defeat,
  Victory,
}
