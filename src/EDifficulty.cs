/// <summary>
/// Four difficulties valued 0-3, Easy by default; MAX, 4, counts them.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EDifficulty
{
  Easy,
  Hard,
  Unfair,
  Impossible,
  MAX,
}
