/// <summary>
/// Powerups take values 0-7; MAX, 8, counts them; Unknown is -1.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EOrderPowerup
{
  Unknown = -1, // 0xFFFFFFFF
  Sprint = 0,
  Might = 1,
  Heal = 2,
  Duplicate = 3,
  Repair = 4,
  DoubleEffort = 5,
  Armour = 6,
  Explosives = 7,
  MAX = 8,
}
