/// <summary>
/// Item categories are valued 0-3; MAX, 4, counts them; Unknown is -1.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMarketplaceItemCategory
{
  Unknown = -1, // 0xFFFFFFFF
  Spells = 0,
  Warriors = 1,
  Buildings = 2,
  BuildingsAndWarriors = 3,
  MAX = 4,
}
