/*
 * Most of the class is plain fields, and the properties derive views from them. Dates are kept as
 * long values from DateTime.ToBinary and read through DateTime properties. The one-time offer's
 * state and remaining time come from its raw start value, its end flag and a fixed hour. Location
 * fields are packed into and out of WorldCoordinates and Location. Side decides which of the
 * paired Order and Chaos score fields the CurrentSide properties read and write, so changing Side
 * redirects all of them at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's and the game's state, on the scene object "NewSharedState" that the first scene
/// keeps across level loads. The fields SharedStateManager saves are passed to it by ref; their
/// start values are a new player's, and a load falls back to them for anything the save lacks.
/// The rest lives only while the application runs.
/// </summary>
public class SharedState : MonoBehaviour
{
	/// <summary>
	/// How long a one-time offer runs after it starts.
	/// </summary>
	private static readonly TimeSpan ms_tsOneTimeOfferDuration = TimeSpan.FromHours( 1 );	// the offer timer shows minutes and seconds only

	// Saved, in the order of SharedStateManager.ProcessAllVariables.
	public int WonOrderMaps = 0;
	public int WonChaosMaps = 0;
	public bool CompletedLastOrderBattle = false;
	public bool CompletedLastChaosBattle = false;
	public EDifficulty LastDifficulty = EDifficulty.Easy;
	/// <summary>
	/// PlayerGold, PlayerStars and PlayerDiamonds are MaskedInt objects created here, so each new
	/// SharedState starts with its own instances.
	/// </summary>
	public MaskedInt PlayerGold = new MaskedInt();
	public MaskedInt PlayerStars = new MaskedInt();
	public MaskedInt PlayerDiamonds = new MaskedInt();
	public List<MapMissions> OrderMissionLists;
	public List<MapMissions> ChaosMissionLists;
	public bool CompletedTutorial = false;
	public EBattleStartType BattleStartType = EBattleStartType.Unknown;
	public int GoldSpentOnPowerups = 0;
	// The first run goes to the Order tutorial.
	public ESide Side = ESide.Order;
	public ItemDataManager ItemManager;
	public bool FacebookLoginRewarded = false;
	public bool TwitterLoginRewarded = false;
	public bool LastFacebookBoxChecked = false;
	public bool LastTwitterBoxChecked = false;
	/// <summary>
	/// One flag per campaign map, sized by the campaign's map count and all false for a new player.
	/// </summary>
	public bool[] OrderFacebookRewardedMapsArray = new bool[Global.Consts.Campaign.BattleMap.Count];
	public bool[] ChaosFacebookRewardedMapsArray = new bool[Global.Consts.Campaign.BattleMap.Count];
	public bool[] OrderTwitterRewardedMapsArray = new bool[Global.Consts.Campaign.BattleMap.Count];
	public bool[] ChaosTwitterRewardedMapsArray = new bool[Global.Consts.Campaign.BattleMap.Count];
	public long LastVersionCheckTime = 0;
	/// <summary>
	/// Holds a DateTime.ToBinary value, read and written through DailyRewardStartLocalTime.
	/// </summary>
	public long BinaryDailyRewardStartLocalTime = 0;
	public long BinaryDailyRewardStartServerTime = 0;
	public bool PlayedSeriouslySinceLastBonus = false;
	public int DailyRewardDaysCompleted = 0;
	public string OneTimeOfferLastPrice = string.Empty;
	/// <summary>
	/// Also a DateTime.ToBinary value; OneTimeOfferStarted treats any nonzero value as a started
	/// offer, so clearing the offer means writing 0 here.
	/// </summary>
	public long RawOneTimeOfferStartLocalTime = 0;
	public ESide OneTimeOfferStartSide = ESide.Unknown;
	public bool OneTimeOfferEnded = false;
	public bool DontAskToRateAgain = false;
	public long LastAskedToRateTime = 0;
	public string SpecialOfferAppUrl = string.Empty;
	public int SpecialOfferShowCount = 0;
	public int NextSendMessageID = 1;
	public int ServerReceivedMessagesCount = 0;
	public string UnsentServerMessages = string.Empty;
	public string FacebookID = string.Empty;
	public string FacebookEmail = string.Empty;
	public string PlayerID = string.Empty;
	public string PlayerName = string.Empty;
	public bool NotificationsEnabled = true;
	public FixedPoint MasterMusicVolume = Global.Consts.Audio.Volume.DefaultMasterMusic;
	public FixedPoint MasterSoundVolume = Global.Consts.Audio.Volume.DefaultMasterSound;
	// One count per marketplace item, as LastBattleMarketItemUses.
	public int[] TotalMarketplaceItemUses = new int[(int)EMarketplaceItem.MAX];
	public long LastSpecialOfferTime = 0;
	public string PendingPurchaseNotifications = string.Empty;
	public string ReceivedGifts = string.Empty;
	public string LastPrices = string.Empty;
	public long TrippleOfferValidUntil = 0;
	public bool ShowShareWithFriends = true;
	public bool ShowSelectDifficulty = true;
	public bool ShowClickOnShopFirstTime = true;
	public bool ShowClickOnShopOffer = false;
	public ShopOffers ShopOffers = new ShopOffers();
	public string PrivatePassword = string.Empty;
	public int TotalAutomatchVictories = 0;
	public int TotalAutomatchDefeats = 0;
	public int TotalPrivateVictories = 0;
	public int TotalPrivateDefeats = 0;
	public bool PurchasedAnything = false;
	public string PendingPurchaseItem = string.Empty;
	public AchievementsCollection Achievements;
	public bool RewardForPreviousAchievements = true;
	public FixedPoint AverageFramesPerSecond = 0;
	public FixedPoint AverageFPSWeight = 0;
	public FixedPoint LastKnownDeviceLocationLatitude = 0;
	public FixedPoint LastKnownDeviceLocationLongitude = 0;
	public string LastKnownDeviceLocationCountry = string.Empty;
	public string LastKnownDeviceLocationCity = string.Empty;
	/// <summary>
	/// Each Order score field has a Chaos twin below, and the CurrentSide properties pick between
	/// the twins by Side.
	/// </summary>
	public string OrderLastKnownCountriesWithScores = string.Empty;
	public string OrderLastKnownCountryCitiesWithScores = string.Empty;
	public string OrderPlayerContributionCountriesWithScores = string.Empty;
	public string OrderPlayerContributionCountryCitiesWithScores = string.Empty;
	public long OrderLastRefreshTimeForAllCountries = 0;
	public string OrderLastRefreshTimesByCountries = string.Empty;
	public string ChaosLastKnownCountriesWithScores = string.Empty;
	public string ChaosLastKnownCountryCitiesWithScores = string.Empty;
	public string ChaosPlayerContributionCountriesWithScores = string.Empty;
	public string ChaosPlayerContributionCountryCitiesWithScores = string.Empty;
	public long ChaosLastRefreshTimeForAllCountries = 0;
	public string ChaosLastRefreshTimesByCountries = string.Empty;

	// Not saved.
	public Texts Texts;
	// The first stage of the first scene ("Intro").
	public string NextStageName = "IntroVideo";
	public ESide NextSide = ESide.Unknown;
	public EGameType GameType = EGameType.Campaign;
	public EMultiplayerGameType MultiplayerGameType = EMultiplayerGameType.Unknown;
	public int MapNumber = 0;
	public ELastGame LastGame = ELastGame.Unknown;
	// -1 until a battle sets it up.
	public FixedPoint Difficulty = -1;
	public bool UsePrivatePassword = false;
	public string TempPlayerName = string.Empty;
	public ItemDataManager NetworkItemManager;
	public LinkedList<string> UnsentServerMessagesList = new LinkedList<string>();
	public List<OpenGraphMessage> UnsentOpenGraphMessages = new List<OpenGraphMessage>();
	/// <summary>
	/// Each chosen spell maps to the gold it cost; the marketplace item is the key, so a spell
	/// appears at most once.
	/// </summary>
	public Dictionary<EMarketplaceItem, int> SelectedSpellsWithCostsInGold = new Dictionary<EMarketplaceItem, int>();
	public List<int> CompletedMissionsList = new List<int>();
	public MaskedInt RewardGold = new MaskedInt();
	public MaskedInt RewardDiamonds = new MaskedInt();
	/// <summary>
	/// Indexed by an EMarketplaceItem cast to int; MAX sizes the array, so any item counted here
	/// must have a value below MAX.
	/// </summary>
	public int[] LastBattleMarketItemUses = new int[(int)EMarketplaceItem.MAX];
	public FixedPoint TotalSecondsPlayed = 0;
	public FixedPoint TotalSecondsMainMenu = 0;
	public FixedPoint TotalSecondsStory = 0;
	public int TotalFramesRendered = 0;
	public int BattleFramesRendered = 0;
	public int BuildingsLost = 0;
	public int ResourcesSpent = 0;
	public float DamageDoneByPlayerWarriors = 0;
	public float DamageDoneByPlayerBuildings = 0;
	public float SecondsBeforeSplashScreen = 0;
	/// <summary>
	/// DateTime.MinValue until something assigns it.
	/// </summary>
	public DateTime TimeOnPause;
	// Rewards and updates are looked for once per launch.
	public bool CheckForRewards = true;
	public bool CheckForUpdates = true;
	public bool OneTimeOfferPurchaseInProgress = false;
	public EAchievmentGroup CurrentOrderAchievementsGroup = EAchievmentGroup.Novice;
	public EAchievmentGroup CurrentChaosAchievementsGroup = EAchievmentGroup.Greenhorn;
	public int OrderUpgradesItemIndex = 0;
	/// <summary>
	/// Both upgrade item indices start at 0 and are not saved, so each launch starts them at 0
	/// again.
	/// </summary>
	public int ChaosUpgradesItemIndex = 0;

	// Binary 0 is DateTime.MinValue, which means not set.
	public DateTime DailyRewardStartLocalTime
	{
		// ToBinary keeps the DateTime's Kind with its ticks; a Local time comes back from
		// FromBinary shifted to the device's current time zone, so a zone change moves the read
		// value.
		get { return DateTime.FromBinary( BinaryDailyRewardStartLocalTime ); }
		set { BinaryDailyRewardStartLocalTime = value.ToBinary(); }
	}

	public DateTime DailyRewardStartServerTime
	{
		get { return DateTime.FromBinary( BinaryDailyRewardStartServerTime ); }
		set { BinaryDailyRewardStartServerTime = value.ToBinary(); }
	}

	public DateTime OneTimeOfferStartLocalTime
	{
		get { return DateTime.FromBinary( RawOneTimeOfferStartLocalTime ); }
		set { RawOneTimeOfferStartLocalTime = value.ToBinary(); }
	}

	public bool OneTimeOfferStarted
	{
		// Only a raw value of exactly 0 counts as not started.
		get { return RawOneTimeOfferStartLocalTime != 0; }
	}

	public bool OneTimeOfferInProgress
	{
		// Looks only at the two flags, not the clock: after the hour has run out the offer stays
		// in progress until OneTimeOfferEnded is set.
		get { return OneTimeOfferStarted && !OneTimeOfferEnded; }
	}

	public TimeSpan OneTimeOfferRemainingTime
	{
		// Start plus one hour minus now: started at 10:00 and read at 10:45 gives 15 minutes; read
		// at 11:10 gives minus 10 minutes, so callers get a negative span once the hour is over.
		// Unset, the start is DateTime.MinValue and the result is hugely negative.
		get { return OneTimeOfferStartLocalTime + ms_tsOneTimeOfferDuration - DateTime.Now; }
	}

	public WorldCoordinates LastKnownDeviceCoordinates
	{
		// Each read builds a new WorldCoordinates from the two saved fields; changing the returned
		// value does not write back, only assigning the property does.
		get { return new WorldCoordinates( LastKnownDeviceLocationLatitude, LastKnownDeviceLocationLongitude ); }
		set
		{
			LastKnownDeviceLocationLatitude = value.Latitude;
			LastKnownDeviceLocationLongitude = value.Longitude;
		}
	}

	public Location LastKnownDeviceLocation
	{
		// Rebuilt on each read from the saved country and city strings through
		// Location.CreateWithTruncation; the setter stores the two strings as given.
		get { return Location.CreateWithTruncation( LastKnownDeviceLocationCountry, LastKnownDeviceLocationCity ); }
		set
		{
			LastKnownDeviceLocationCountry = value.Country;
			LastKnownDeviceLocationCity = value.City;
		}
	}

	// The score caches of the side being played.
	public string CurrentSideLastKnownCountriesWithScores
	{
		// Any Side other than Order, including Unknown, reads and writes the Chaos field; the same
		// rule holds for every CurrentSide property below.
		get { return Side == ESide.Order ? OrderLastKnownCountriesWithScores : ChaosLastKnownCountriesWithScores; }
		set { if( Side == ESide.Order ) OrderLastKnownCountriesWithScores = value; else ChaosLastKnownCountriesWithScores = value; }
	}

	public string CurrentSideLastKnownCountryCitiesWithScores
	{
		get { return Side == ESide.Order ? OrderLastKnownCountryCitiesWithScores : ChaosLastKnownCountryCitiesWithScores; }
		set { if( Side == ESide.Order ) OrderLastKnownCountryCitiesWithScores = value; else ChaosLastKnownCountryCitiesWithScores = value; }
	}

	public string CurrentSidePlayerContributionCountriesWithScores
	{
		get { return Side == ESide.Order ? OrderPlayerContributionCountriesWithScores : ChaosPlayerContributionCountriesWithScores; }
		set { if( Side == ESide.Order ) OrderPlayerContributionCountriesWithScores = value; else ChaosPlayerContributionCountriesWithScores = value; }
	}

	public string CurrentSidePlayerContributionCountryCitiesWithScores
	{
		get { return Side == ESide.Order ? OrderPlayerContributionCountryCitiesWithScores : ChaosPlayerContributionCountryCitiesWithScores; }
		set { if( Side == ESide.Order ) OrderPlayerContributionCountryCitiesWithScores = value; else ChaosPlayerContributionCountryCitiesWithScores = value; }
	}

	public long CurrentSideLastRefreshTimeForAllCountries
	{
		// Setting it while Side is Order leaves ChaosLastRefreshTimeForAllCountries untouched, and
		// the other way round.
		get { return Side == ESide.Order ? OrderLastRefreshTimeForAllCountries : ChaosLastRefreshTimeForAllCountries; }
		set { if( Side == ESide.Order ) OrderLastRefreshTimeForAllCountries = value; else ChaosLastRefreshTimeForAllCountries = value; }
	}

	public string CurrentSideLastRefreshTimesByCountries
	{
		get { return Side == ESide.Order ? OrderLastRefreshTimesByCountries : ChaosLastRefreshTimesByCountries; }
		set { if( Side == ESide.Order ) OrderLastRefreshTimesByCountries = value; else ChaosLastRefreshTimesByCountries = value; }
	}
}
