/// <summary>
/// Values 0-7 are powerups; MAX, 8, counts them; Unknown is -1.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EChaosPowerup
{
  Unknown = -1, // 0xFFFFFFFF
  Berserker = 0,
  StoneSkin = 1,
  Reanimate = 2,
  Invisibility = 3,
  PatchUp = 4,
  Fear = 5,
  Overwork = 6,
  Spikes = 7,
  MAX = 8,
}
