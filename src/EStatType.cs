/// <summary>
/// Stat types are valued 0-8; MAX, 9, counts them, and Unknown, -1, lies outside that range.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EStatType
{
  Unknown = -1, // 0xFFFFFFFF
  WarriorHealth = 0,
  BuildingHealth = 1,
  ProductionQuantity = 2,
  WarriorSpeed = 3,
  ProductionSpeed = 4,
  FiringRange = 5,
  TowersDamage = 6,
  WarriorsDamage = 7,
  Price = 8,
  MAX = 9,
}
