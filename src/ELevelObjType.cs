/// <summary>
/// Object types; Unknown, value 0, is the default, and Defense is 3.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ELevelObjType
{
  Unknown,
  BuildingPlace,
  Production,
  Defense,
}
