/*
 * Declares plain enumerations shared by game code: test groups, achievement groups, attack types,
 * map marker pictures, battle resources, battle types, bounds shapes, aggregation categories and
 * battle start grades. A few of them pin explicit numbers, so their stored or compared values stay
 * fixed if members are reordered.
 */
using System.Reflection;

[Obfuscation(Exclude = true)]
public enum EABTestingGroup
{
    A,
    B
}

[Obfuscation(Exclude = true)]
public enum EAchievmentGroup
{
	Novice, 
	Duke,
	Emperor,
	Crusade,
	Duelist,
	Greenhorn,
	Brute,
	Warlord,
	Carnage,
	Brawler
}

[Obfuscation(Exclude = true)]
public enum EAttackType
{
	Normal1,
	Normal2,
	Rare
}

[Obfuscation(Exclude = true)]
public enum EBattleMarkerPic
{
	Dot,
	LevelDone,
	LevelDoneAllStars,
	StarEmpty,
	StarFull,
	Glow1,
	Glow2,
	Swords1,
	Swords2,
	BossLevel1,
	BossLevel2,
	BossLevelDone,
	TapHereBox,
	TutorialIcon
}

[Obfuscation(Exclude = true)]
public enum EBattleResource
{
	/// <summary>
	/// Unknown is set to -1 so that ChaosFood starts at 0; MAX then equals 4, the number of real
	/// resources.
	/// </summary>
	Unknown = -1,
	
    ChaosFood,
	Rage,
	OrderFood,
	Faith,

    MAX
}

[Obfuscation(Exclude = true)]
public enum EBattleType
{
	Normal = 0,
	Survival = 1,
	EndlessSurvival = 2
}

[Obfuscation(Exclude = true)]
public enum EBoundsType
{
    Unknown = 0,
    GroundCircle = 1,
    BoundingSphere = 2,
    GroundRectangle = 3,
    BoundingBox = 4
}

[Obfuscation(Exclude = true)]
public enum EAggregation : int
{
    FavouriteSpells = 0,
    /// <summary>
    /// The value count carries on from 0, so RecruitedWarriors is 1 and CollectedStars is 5.
    /// </summary>
    RecruitedWarriors,
    ConstructedBuildings,
    UnlockedItems,
    UpgradedItems,
    CollectedStars
}

[Obfuscation(Exclude = true)]
public enum EBattleStartType
{
    /// <summary>
    /// Unknown sits below Normal at -1, so it cannot clash with any real start grade.
    /// </summary>
    Unknown = -1,
    Normal = 0,
    Better = 1,
    Best = 2
}
