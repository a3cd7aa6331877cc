[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMission
{
  /// <summary>
  /// Unknown is minus one, so valid missions start at zero.
  /// </summary>
  Unknown = -1, // 0xFFFFFFFF
  DestroyAllBuildings = 0,
  BuyMercenaries = 1,
  BuyKnights = 2,
  BuyPaladins = 3,
  BuyGoblins = 4,
  BuyOrcs = 5,
  BuyMutants = 6,
  LevelUpWarriors = 7,
  BuildCottages = 8,
  BuildTemples = 9,
  /// <summary>
  /// The hex comments only restate the decimal values.
  /// </summary>
  BuildGuardTowers = 10, // 0x0000000A
  BuildSlaughterhouses = 11, // 0x0000000B
  BuildSlaveCages = 12, // 0x0000000C
  BuildScoutTowers = 13, // 0x0000000D
  DestroyLessBuildings = 14, // 0x0000000E
  LevelUpCottages = 15, // 0x0000000F
  LevelUpTemples = 16, // 0x00000010
  LevelUpTowers = 17, // 0x00000011
  LevelUpSlaughterhouses = 18, // 0x00000012
  LevelUpSlaveCages = 19, // 0x00000013
  UseSpells = 20, // 0x00000014
  UseEnchants = 21, // 0x00000015
  LevelUpVillage = 22, // 0x00000016
  DontLoseBuildings = 23, // 0x00000017
  WinWithoutMercenaries = 24, // 0x00000018
  WinWithoutKnights = 25, // 0x00000019
  WinWithoutPaladins = 26, // 0x0000001A
  WinWithoutGoblins = 27, // 0x0000001B
  WinWithoutOrcs = 28, // 0x0000001C
  WinWithoutMutants = 29, // 0x0000001D
  BuyLessWarriors = 30, // 0x0000001E
  BuildLessBuildings = 31, // 0x0000001F
  WinFast = 32, // 0x00000020
  WinInOneDay = 33, // 0x00000021
  KillWithSlaveCages = 34, // 0x00000022
  DestroyFast = 35, // 0x00000023
  LevelUpCastle = 36, // 0x00000024
  LevelUpMainCamp = 37, // 0x00000025
  LevelUpBuildings = 38, // 0x00000026
  KillEnemies = 39, // 0x00000027
  RepairBuildings = 40, // 0x00000028
  DontBuyWarriors = 41, // 0x00000029
  /// <summary>
  /// DestroyWithTowers is the last member at 42, and there is no MAX entry to count the missions.
  /// </summary>
  DestroyWithTowers = 42, // 0x0000002A
}
