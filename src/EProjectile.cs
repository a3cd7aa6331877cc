/// <summary>
/// Projectile kinds are valued 0-3; Unknown comes last at 4, not -1.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EProjectile
{
  GuardTowerArrow,
  CannonTowerBall,
  ScoutTowerSpear,
  PoisonTowerDart,
  Unknown,
}
