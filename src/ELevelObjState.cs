/// <summary>
/// Object states; Unknown, value 0, is the default, and Collapsing is 4.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ELevelObjState
{
  Unknown,
  Raising,
  Building,
  Normal,
  Collapsing,
}
