[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EChaosAchievementType
{
  /// <summary>
  /// Unknown is minus one, so valid achievements start at zero and can index an array directly.
  /// </summary>
  Unknown = -1, // 0xFFFFFFFF
  Demolisher = 0,
  Killer = 1,
  Shaman = 2,
  Glory = 3,
  Trivial = 4,
  NightCrawlers = 5,
  Siege = 6,
  Onslaught = 7,
  EvilishConfidence = 8,
  CannonFodder = 9,
  /// <summary>
  /// The hex comments only restate the decimal values, so renumbering members changes both.
  /// </summary>
  HordeOfOne = 10, // 0x0000000A
  Savage = 11, // 0x0000000B
  Everstrong = 12, // 0x0000000C
  DeadlyPoison = 13, // 0x0000000D
  Blitz = 14, // 0x0000000E
  Piranhas = 15, // 0x0000000F
  Conqueror = 16, // 0x00000010
  SecondWind = 17, // 0x00000011
  CatchEmAll = 18, // 0x00000012
  DeadTired = 19, // 0x00000013
  PieceOfCake = 20, // 0x00000014
  GloriousOverlord = 21, // 0x00000015
  ShadowWarriors = 22, // 0x00000016
  Overhauling = 23, // 0x00000017
  Nemesis = 24, // 0x00000018
  Purge = 25, // 0x00000019
  LurkingEvil = 26, // 0x0000001A
  Undying = 27, // 0x0000001B
  Glutton = 28, // 0x0000001C
  WastedTalent = 29, // 0x0000001D
  Expansionist = 30, // 0x0000001E
  BloodyBreeder = 31, // 0x0000001F
  Propaganda = 32, // 0x00000020
  Butcher = 33, // 0x00000021
  Overseer = 34, // 0x00000022
  /// <summary>
  /// Demolisher1000 has its own value of 35 and does not share a value with Demolisher at zero.
  /// </summary>
  Demolisher1000 = 35, // 0x00000023
  Possessed = 36, // 0x00000024
  Inquisitor = 37, // 0x00000025
  Viperous = 38, // 0x00000026
  Aggresiveness = 39, // 0x00000027
  StoneGolem = 40, // 0x00000028
  FastAndFurious = 41, // 0x00000029
  TotalChaos = 42, // 0x0000002A
  MightyMinions = 43, // 0x0000002B
  SpineChilling = 44, // 0x0000002C
  Berserk = 45, // 0x0000002D
  Meatlovers = 46, // 0x0000002E
  NeedMoreBrains = 47, // 0x0000002F
  Hedgehog = 48, // 0x00000030
  /// <summary>
  /// Anihilator is the last member at 49, so this enum holds fifty real achievements.
  /// </summary>
  Anihilator = 49, // 0x00000031
}
