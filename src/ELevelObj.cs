/// <summary>
/// Object kinds are 0-11; MAX, 12, counts them, so Unknown (-1) must be excluded before a value is
/// used as an index.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ELevelObj
{
  Unknown = -1, // 0xFFFFFFFF
  BuildingPlace = 0,
  Castle = 1,
  Cottage = 2,
  Temple = 3,
  GuardTower = 4,
  CannonTower = 5,
  MainCamp = 6,
  Slaughterhouse = 7,
  SlavesCage = 8,
  ScoutTower = 9,
  PoisonTower = 10, // 0x0000000A
  Prop = 11, // 0x0000000B
  MAX = 12, // 0x0000000C
}
