/// <summary>
/// Enchantments are valued 0-7; MAX, 8, counts them; Unknown is -1.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EEnchantment
{
  Unknown = -1, // 0xFFFFFFFF
  Armour = 0,
  Repair = 1,
  Explosives = 2,
  DoubleEffort = 3,
  PatchUp = 4,
  Fear = 5,
  Spikes = 6,
  Overwork = 7,
  MAX = 8,
}
