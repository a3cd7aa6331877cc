/// <summary>
/// Warriors are valued 0-7; MAX, 8, counts them; Unknown is -1.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EWarrior
{
  Unknown = -1, // 0xFFFFFFFF
  Mercenary = 0,
  Knight = 1,
  Paladin = 2,
  Goblin = 3,
  Orc = 4,
  Mutant = 5,
  ChiefPaladin = 6,
  SuperMutant = 7,
  MAX = 8,
}
