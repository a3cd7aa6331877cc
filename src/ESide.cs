/// <summary>
/// Sides; Unknown, value 0, is the default, then Neutral 1, Order 2 and Chaos 3.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ESide
{
  Unknown,
  Neutral,
  Order,
  Chaos,
}
