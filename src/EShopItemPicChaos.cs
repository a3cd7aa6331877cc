/// <summary>
/// Fifteen shop pictures: nine items at 0-8, then locked variants at 9-14 for only six of them.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EShopItemPicChaos
{
  MainCamp,
  Butchery,
  Trap,
  ScoutTower,
  PoisonTower,
  Goblin,
  Orc,
  Mutant,
  SuperMutant,
  MainCampLocked,
  ButcheryLocked,
  TrapLocked,
  PoisonTowerLocked,
  OrcLocked,
  MutantLocked,
}
