/// <summary>
/// Five story positions, from Left (0) to Right (4).
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EStoryPos
{
  Left,
  LeftCenter,
  Center,
  RightCenter,
  Right,
}
