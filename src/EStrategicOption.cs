/// <summary>
/// Three strategic options valued 0-2; RecruitWarrior is the default.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EStrategicOption
{
  RecruitWarrior,
  ConstructBuilding,
  UpgradeBuilding,
}
