/// <summary>
/// Lists three levels per building in order, so value = building*3 + level - 1: CannonTower
/// (building 4) level 3 is 14; Unknown is 15.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EOrderLevelObjModels
{
  Castle_Level1,
  Castle_Level2,
  Castle_Level3,
  Cottage_Level1,
  Cottage_Level2,
  Cottage_Level3,
  Temple_Level1,
  Temple_Level2,
  Temple_Level3,
  GuardTower_Level1,
  GuardTower_Level2,
  GuardTower_Level3,
  CannonTower_Level1,
  CannonTower_Level2,
  CannonTower_Level3,
  Unknown,
}
