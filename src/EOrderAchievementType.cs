/// <summary>
/// Achievement types carry explicit values 0 to 49, fifty in all, plus Unknown at -1. There is no
/// MAX member, so a count over the real values is 50, excluding Unknown.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EOrderAchievementType
{
  /// <summary>
  /// Unknown, -1, lies outside 0-49 and is not the zero default; default(EOrderAchievementType) is
  /// Sage.
  /// </summary>
  Unknown = -1, // 0xFFFFFFFF
  Sage = 0,
  Architect = 1,
  Recruiter = 2,
  Enchanter = 3,
  Broker = 4,
  SolarPowered = 5,
  SafetyFirst = 6,
  Avalanche = 7,
  Garrison = 8,
  Splendid = 9,
  OneManArmy = 10,
  Survivor = 11,
  NightWatch = 12,
  TowerDefence = 13,
  SquadTactics = 14,
  Victor = 15,
  Phoenix = 16,
  UltimatePower = 17,
  Savior = 18,
  Antidote = 19,
  TooEasy = 20,
  YourMajesty = 21,
  BandOfThugs = 22,
  KnightlyCouple = 23,
  Hero = 24,
  RoyalArmy = 25,
  AFK = 26,
  FlawlessTactics = 27,
  YouShallNotPass = 28,
  BringItOn = 29,
  GrandArchitect = 30,
  RoyalRecruiter = 31,
  Harbinger = 32,
  HighPriest = 33,
  Healer = 34,
  Tutor = 35,
  Improver = 36,
  Indoctrinated = 37,
  MightyTwins = 38,
  Liberator = 39,
  Braveheart = 40,
  Lucky = 41,
  Perfectionist = 42,
  Unstoppable = 43,
  Immortals = 44,
  OutOfAmmunition = 45,
  MasterCamper = 46,
  Protector = 47,
  Fanatic = 48,
  Veteran = 49,
}
