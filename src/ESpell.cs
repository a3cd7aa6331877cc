/// <summary>
/// Spells are valued 1-8; Unknown is the zero default and MAX, 9, follows Reanimate.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ESpell
{
  Unknown,
  Heal,
  Sprint,
  Might,
  Duplicate,
  Berserker,
  StoneSkin,
  Invisibility,
  Reanimate,
  MAX,
}
