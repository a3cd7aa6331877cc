/*
 * Bootstraps and runs the game session from one scene object. Start finds or creates the
 * persistent SharedState, the platform wrappers, the audio sources, the server and score objects
 * and finally the StageManager, in an order where later steps read what earlier ones set up.
 * Update then switches to the stage named in SharedState.NextStageName and polls input. It runs
 * the pause and resume work one frame after the OS callbacks and drives the current stage. Pending
 * currency income from offer walls, purchases and gifts is stored as delimited strings in
 * SharedState; GetIngameResourcesIncome hands out one item at a time and
 * OnIngameResourcesIncomeGiven consumes it. Both quit paths share a static one-shot guard.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class Game : MonoBehaviour
{
	protected World m_world;
	public World World
	{
		get { return m_world; }
	}

	/// <summary>
	/// Builds a new World whose rectangle, sprite and text managers are each created with 100 and
	/// then AllocateMax is called on them; anything still holding the previous World keeps the old
	/// instance.
	/// </summary>
	public void ResetWorld()
	{
		m_world = new World();
		m_world.Rectangles = new WorldRectangle2DManager( m_world, 100 );
		m_world.Rectangles.AllocateMax();
		m_world.Sprites = new WorldSprite2DManager( m_world, 100 );
		m_world.Sprites.AllocateMax();
		m_world.Texts = new WorldTextManager( m_world, 100 );
		m_world.Texts.AllocateMax();
	}

	protected Stylus m_stylus = new Stylus();
	public Stylus Stylus
	{
		get { return m_stylus; }
	}
	public static IGeneralWrappers Wrappers{ get; private set; }
	public MainServerCommunications MainServerCommunications { get; protected set; }
	public ActionServer ActionServer { get; protected set; }
	public DeviceLocationRefresher DeviceLocationRefresher { get; protected set; }
	public InAppPurchases InAppPurchases{ get; private set; }
	public GlobalScoreTracker GlobalScoreTracker { get; private set; }
	public PlayersScoreTracker PlayersScoreTracker { get; private set; }

	public IOpenGraph OpenGraph { get; private set; }
	public ITwitterWrapper TwitterWrapper { get; private set; }

	public SharedState SharedState { get; set; }
	public SharedStateManager SharedStateManager { get; private set; }
	
	public StageManager StageManager { get; protected set; }
	/// <summary>
	/// Static, so the value outlives this component when a new scene brings a new Game instance;
	/// the instance property below only forwards to it.
	/// </summary>
	private static string ms_strLastGameplaySceneName = string.Empty;
	public string LastGameplaySceneName
	{
		get { return ms_strLastGameplaySceneName; }
		set { ms_strLastGameplaySceneName = value; }
	}

	/// <summary>
	/// While true, the next Update skips deferred pause and resume work, the stage update and
	/// back-key handling, then clears itself; FindAndSwitchToStage sets it again after every
	/// switch.
	/// </summary>
	protected bool m_bIgnoreFirstUpdate = true;
	private readonly GUIRenderer m_GUIRenderer = new GUIRenderer();
	public GUIRenderer GUIRenderer { get { return m_GUIRenderer; } }
	
	/// <summary>
	/// Starts true so the very first Update switches to the stage named in
	/// SharedState.NextStageName.
	/// </summary>
	protected bool m_bSwitchToNextState = true;
	protected bool m_bDebugAllowUpdate = true;
	private IngameResourcesIncome m_ingameResourcesIncome;
	/// <summary>
	/// Throttles the polling in GetIngameResourcesIncome, so offer-wall, purchase and gift sources
	/// are only checked when this phase cycles.
	/// </summary>
	private readonly Phase m_phaseIngameResourcesIncomeCheck = new Phase();

	public AudioSource MusicPlayer{ get; private set; }
	public AudioSource SoundPlayer{ get; private set; }
	
	/// <summary>
	/// Remembers the last step passed to LogTutorialStep so LogTutorialSkip can report where the
	/// player left off.
	/// </summary>
	int m_nLastTutorialStep;
	/// <summary>
	/// Set and cleared by the two string-message handlers below; while set, Update skips stylus and
	/// key polling and ignores a pending back key.
	/// </summary>
	bool m_bReduceCPUusage;
	bool m_bBackKeyPressed;

	/// <summary>
	/// m_bAndroidPause records that a pause was seen, and the two Later flags defer OnActualPause
	/// and OnActualResume to the next processed Update.
	/// </summary>
	protected bool m_bAndroidPause;
	protected bool m_bCallOnPauseLater;
	protected bool m_bCallOnResumeLater;
	
	/// <summary>
	/// Cleans up the current stage before Unity loads the new scene, so the old stage is not left
	/// running into the next level.
	/// </summary>
	public void LoadLevel( string strName )
	{
		StageManager.CleanupCurrentStage();
		Application.LoadLevel( strName );
	}

	public void OpenMilaZoFacebookPage()
	{
		Application.OpenURL( "https://www.facebook.com/pages/Sample-Studio/100000000000001" );
	}

	public void OpenMilaZoTwitterPage()
	{
		Application.OpenURL( "https://twitter.com/#!/samplestudio" );
	}
	
	public EABTestingGroup GetABTestingGroup()
	{
		// True maps to 0 and false maps to 1, so the first enum value means the first group.
		int n = IsInFirstABTestingGroup() ? 0 : 1;
		return (EABTestingGroup)n;
	}

	/// <summary>
	/// Only Android builds split by device: the group is the low bit of the first character code of
	/// the unique ID, e.g. code 51 is odd and gives the first group, code 52 gives the second;
	/// other platforms and an empty ID always give the first group.
	/// </summary>
	public bool IsInFirstABTestingGroup()
	{
		bool bFirst = true;
		if( Platform.IsUnityAndroid )
		{	
			string strDeviceID = GetDeviceUniqueID();
			if( strDeviceID.Length > 0 )
				bFirst = ( strDeviceID[0] & 1 ) == 1;
		}
		return bFirst;
	}

	public string GetDeviceUniqueID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
	
	protected void LoadSharedState()
	{
		SharedStateManager.LoadSharedState();
	}

	public void AndroidFlurryLogEvent( string strEvent )
	{
	}

	public void LogTutorialStep( int nStep, string strStep )
	{
		// Two-digit step plus name, e.g. step 5 with "Intro" gives "05.Intro"; step 20 of the
		// fixed total of 20 reports the tutorial as complete.
		string strLog = String.Format( "{0:00}.{1}", nStep, strStep );
		MainServerCommunications.SendTutorialStepMessage( strLog );
		Wrappers.OnLogGameEvent( "Tutorial " + strLog );
		int nTutorialStepsNum = 20;

		bool bIsComplete = ( nStep == nTutorialStepsNum );
		Wrappers.OnTutorialProgress( nStep, nTutorialStepsNum, bIsComplete, false );

		m_nLastTutorialStep = nStep;
	}

	public void LogTutorialSkip()
	{
		Wrappers.OnLogGameEvent( "Tutorial skipped" );
		int nTutorialStepsNum = 20;
		// Reuses the last logged step, so skipping counts as complete only if step 20 had already
		// been logged; a skip before any step reports 0.
		bool bIsComplete = ( m_nLastTutorialStep == nTutorialStepsNum );
		Wrappers.OnTutorialProgress( m_nLastTutorialStep, nTutorialStepsNum, bIsComplete, true );
	}

	public void WriteSharedState()
	{		
		SharedStateManager.SaveSharedState();
	}
	
	public static Texts SlowlyBuildAllTexts()
	{
		TextAsset textAsset = Global.Helper.GetTextAsset( "Texts/Texts" );
		// Returns null when the text asset cannot be loaded, so callers must handle a missing
		// Texts.
		return ( textAsset != null ) ? new Texts( textAsset ) : null;
	}

	/// <summary>
	/// Keeps exactly one SharedState object across scene loads. In the first scene the scene's
	/// NewSharedState object is renamed, kept with DontDestroyOnLoad and filled from saved data. In
	/// later scenes the persistent object is found and the scene's fresh copy is destroyed. The
	/// SharedStateManager is created first because LoadSharedState goes through it.
	/// </summary>
	protected void FindOrCreateSharedState()
	{
		SharedStateManager = new SharedStateManager( this );
		GameObject goSharedState = GameObject.Find( "SharedState" );
		GameObject goNewSharedState = GameObject.Find( "NewSharedState" );
		if( goSharedState == null )
		{
			goNewSharedState.name = "SharedState";
			SharedState = goNewSharedState.GetComponent<SharedState>();
			DontDestroyOnLoad( goNewSharedState );
			LoadSharedState();
		}
		else
		{
			SharedState = goSharedState.GetComponent<SharedState>();
			Destroy( goNewSharedState );
		}
	}


	void FindOrCreateFacebook()
	{
		// Requires MainServerCommunications to exist already; Start calls this only after
		// constructing it.
		MainServerCommunications.FacebookBinding = PlatformSpecifics.Factory.CreateFacebookBinding();
	}


	/// <summary>
	/// The named GameObject only marks that initialisation happened: init runs only when it is
	/// absent, and DontDestroyOnLoad keeps it, so later scenes skip init.
	/// </summary>
	void FindOrCreateTwitter()
	{
		const string strCode = "TwitterAndroidManager";
		GameObject goTwitter = GameObject.Find( strCode );
		if( goTwitter == null )
		{
			goTwitter = new GameObject( strCode );
			TwitterWrapper.init( "YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET" );
			DontDestroyOnLoad( goTwitter );
		}
	}


	/// <summary>
	/// Uses the same find-or-create pattern for both sources so they survive scene loads. Loop and
	/// volume are reapplied on every call from SharedState, which therefore must already be set.
	/// </summary>
	protected void FindOrCreateAudioPlayers()
	{
		GameObject goMusicSource = GameObject.Find( "MusicSource" );
		if( goMusicSource == null )
		{
			goMusicSource = new GameObject( "MusicSource" );
			MusicPlayer = goMusicSource.AddComponent<AudioSource>();
			DontDestroyOnLoad( goMusicSource );
		}
		else
		{
			MusicPlayer = goMusicSource.GetComponent<AudioSource>();
		}
		MusicPlayer.loop = true;
		MusicPlayer.volume = SharedState.MasterMusicVolume.ToFloat();
		
		GameObject goSoundSource = GameObject.Find( "SoundSource" );
		if( goSoundSource == null )
		{
			goSoundSource = new GameObject( "SoundSource" );
			SoundPlayer = goSoundSource.AddComponent<AudioSource>();
			DontDestroyOnLoad( goSoundSource );
		}
		else
		{
			SoundPlayer = goSoundSource.GetComponent<AudioSource>();
		}
		SoundPlayer.volume = SharedState.MasterSoundVolume.ToFloat();
	}

	public void AddPendingCurrencyNotification( char firstCurrencyLetter, int nItemsCountTotal )
	{
		// Entries look like "G:150" and are joined with "|", e.g. "" becomes "G:150", then
		// "G:150|D:5"; GetIngameResourcesIncome reads them oldest first.
		string strItem = String.Concat( firstCurrencyLetter, ":", nItemsCountTotal );
		if( SharedState.PendingPurchaseNotifications.Length > 0 )
			SharedState.PendingPurchaseNotifications += "|";
		SharedState.PendingPurchaseNotifications += strItem;
	}
		
	void FindOrCreateInAppPurchases()
	{
		InAppPurchases = PlatformSpecifics.Factory.CreateInAppPurchases( this );
	}
	
	/// <summary>
	/// Static and idempotent: the wrappers are created and OnGameStart fires only while Wrappers is
	/// still null.
	/// </summary>
	public static void FindOrCreateAndroidWrappers()
	{
		if( Wrappers == null )
		{
			Wrappers = PlatformSpecifics.Factory.CreateWrappers();
			Wrappers.OnGameStart();
		}
	}
		
	void ShowNotificationsIfEnabled()
	{
		if( SharedState.NotificationsEnabled )
			ShowNotifications();
	}

	/// <summary>
	/// Packs the title and eight texts into one "]!["-joined string for the wrapper, clears earlier
	/// local notifications, then schedules four at offsets from the recharge time. With a recharge
	/// of 3600 they fire at 3600, 90000, 262800 and 608400 seconds.
	/// </summary>
	void ShowNotifications()
	{
		Texts textsNotifications = SharedState.Texts;

		string strTitle = textsNotifications.GetText( "BattleTowers" );
		string strSpellsReady = textsNotifications.GetText( "AllSpellsAreReady" );
		string strSpellsReadyLong = textsNotifications.GetText( "AllSpellsAreReadyLong" );
		string strNewReward = textsNotifications.GetText( "NewDailyRewardAvailable" );
		string strNewRewardLong = textsNotifications.GetText( "NewDailyRewardAvailableLong" );
		string strCommands = textsNotifications.GetText( "WeNeedYourCommand" );
		string strCommandsLong = textsNotifications.GetText( "WeNeedYourCommandLong" );
		string strHelp = textsNotifications.GetText( "WeNeedYourHelp" );
		string strHelpLong = textsNotifications.GetText( "WeNeedYourHelpLong" );

		const string strSeparator = "]![";
		string strAllShortNotifications = strTitle + strSeparator + strSpellsReady
			+ strSeparator + strSpellsReadyLong
			+ strSeparator + strNewReward
			+ strSeparator + strNewRewardLong
			+ strSeparator + strCommands
			+ strSeparator + strCommandsLong
			+ strSeparator + strHelp
			+ strSeparator + strHelpLong;
		int nRechargeTime = GetSecondsTillSpellsRecharge();
		Wrappers.OnShowNotification( nRechargeTime, strAllShortNotifications );

		// clear old...
		Wrappers.CancelAllLocalNotifications();
		Wrappers.ClearLocalNotifications();

		// Spells ready
		Wrappers.ScheduleLocalNotification( nRechargeTime, strSpellsReadyLong );

		// New daily reward
		const int nSecondsInDay = 60 * 60 * 24;
		Wrappers.ScheduleLocalNotification( nRechargeTime + 1 * nSecondsInDay, strNewRewardLong );

		// Commands
		Wrappers.ScheduleLocalNotification( nRechargeTime + 3 * nSecondsInDay, strCommandsLong );

		// Help
		Wrappers.ScheduleLocalNotification( nRechargeTime + 7 * nSecondsInDay, strHelpLong );
	}

	/// <summary>
	/// Returns 0 outside iOS and Android builds or in the editor. Otherwise it scans available
	/// spells and enchantments, counts them per side and takes the largest rounded-up remaining
	/// cooldown; finished ones add nothing because the maximum starts at 0. Since &amp;&amp; binds
	/// before ||, it returns -1 when both sides have fewer than two such items or nothing is
	/// cooling down. Any other result is raised to at least 3600, e.g. one Order and three Chaos
	/// items with 120 s left give 3600.
	/// </summary>
	protected int GetSecondsTillSpellsRecharge()
	{
		if( ( !Platform.IsUnityIPhone && !Platform.IsUnityAndroid ) || Platform.IsUnityEditor )
			return 0;

		int nMaxRemainingSeconds = 0;
		int nOrdersCooldown = 0;
		int nChaosCooldown = 0;
		// Spells
		foreach( EMarketplaceItem item in Enum.GetValues( typeof(EMarketplaceItem) ) )
		{
			EMarketplaceItemType itemType = Marketplace.GetMarketplaceItemType( item );
			if( ( itemType == EMarketplaceItemType.Enchantment ) || ( itemType == EMarketplaceItemType.Spell ) )
			{
				ItemData itemData = SharedState.ItemManager.GetItemData( item );
				SpellItemData spellItemData = ( itemData as SpellItemData );
				if( ( itemData.Available ) && ( spellItemData != null ) )
				{
					ESide spellSide = Marketplace.GetMarketplaceItemSide( item );
					if( spellSide == ESide.Order )
						++nOrdersCooldown;
					if( spellSide == ESide.Chaos )
						++nChaosCooldown;
					TimeSpan usageAge = DateTime.Now - spellItemData.LastUseDateTime;
					int nRemainingSeconds = MathFixed.CeilToInt( (FixedPoint)( spellItemData.TimeTillFree - usageAge.TotalSeconds ) );
					nMaxRemainingSeconds = Mathf.Max( nMaxRemainingSeconds, nRemainingSeconds );
				}
			}
		}
		
		if( ( nOrdersCooldown < 2 ) && ( nChaosCooldown < 2 ) || ( nMaxRemainingSeconds == 0 ) )
			return -1;
		
		nMaxRemainingSeconds = Mathf.Max( nMaxRemainingSeconds, 3600 );
		return nMaxRemainingSeconds;
	}
	
	/// <summary>
	/// Starts true only on iPhone, so there the first focus loss counts as a transition even
	/// without an earlier focus-gain event.
	/// </summary>
	static bool ms_bApplicationHadFocus = Platform.IsUnityIPhone;
	/// <summary>
	/// Does nothing until Wrappers exists; on a change from focused to unfocused it schedules
	/// notifications and ends the wrapper session.
	/// </summary>
	protected void OnApplicationFocus( bool bGotFocus )
	{
		if( Wrappers != null )
		{
			if( ( bGotFocus == false ) && ( ms_bApplicationHadFocus == true ) )
			{
				ShowNotificationsIfEnabled();
				Wrappers.OnSessionStop();
			}
			ms_bApplicationHadFocus = bGotFocus;
		}
	}

	/// <summary>
	/// Looks up Mono.Runtime's non-public static GetDisplayName by reflection; when the type or
	/// method is absent nothing is logged.
	/// </summary>
	protected void DebugLogMonoVersion()
	{
		Type monoRuntimeType = Type.GetType( "Mono.Runtime" );
		if( monoRuntimeType != null )
		{
			MethodInfo displayName = monoRuntimeType.GetMethod( "GetDisplayName", BindingFlags.NonPublic | BindingFlags.Static );
			if( displayName != null )
				Debug.Log( displayName.Invoke( null, null ) );
		}
	}
	
	/// <summary>
	/// Shared by OnApplicationQuit and QuitAfterOneSecond so that whichever runs first does the
	/// quit work and the other does nothing.
	/// </summary>
	protected static bool ms_bCanQuit = true;
	
	/// <summary>
	/// Counts only completed achievements; any reward currency other than diamonds is added to
	/// gold.
	/// </summary>
	protected void CollectAchievementRewards( Achievement achievement, ref int rnDiamonds, ref int rnGold )
	{
		if( achievement.IsCompleted() )
		{
			Achievement.Reward reward = achievement.GetReward();
			if( reward.Currency == ECurrency.Diamonds )
				rnDiamonds += reward.Amount;
			else
				rnGold += reward.Amount;
		}
	}
	
	/// <summary>
	/// Runs once while SharedState.RewardForPreviousAchievements is set. It sums rewards of all
	/// found Order and Chaos achievements except Unknown, queues one pending notification and one
	/// server transaction per currency with a positive total, then clears the flag.
	/// </summary>
	protected void RewardForPreviousAchievements()
	{
		if( !SharedState.RewardForPreviousAchievements )
			return;

		int nGold = 0;
		int nDiamonds = 0;
		foreach( EOrderAchievementType type in Enum.GetValues( typeof( EOrderAchievementType ) ) )
		{
			if( type == EOrderAchievementType.Unknown )
				continue;
			
			Achievement achievement = SharedState.Achievements.Find( type );
			if( achievement != null )
				CollectAchievementRewards( achievement, ref nDiamonds, ref nGold );
		}
		
		foreach( EChaosAchievementType type in Enum.GetValues( typeof( EChaosAchievementType ) ) )
		{
			if( type == EChaosAchievementType.Unknown )
				continue;
			
			Achievement achievement = SharedState.Achievements.Find( type );
			if( achievement != null )
				CollectAchievementRewards( achievement, ref nDiamonds, ref nGold );
		}
		
		if( nGold > 0 )
		{
			AddPendingCurrencyNotification( 'G', nGold );
			MainServerCommunications.SendIngameTransactionMessage( "Game", "Unlock", "Achievement", "For old unlocks", nGold, "Gold" );
		}
		if( nDiamonds > 0 )
		{
			AddPendingCurrencyNotification( 'D', nDiamonds );
			MainServerCommunications.SendIngameTransactionMessage( "Game", "Unlock", "Achievement", "For old unlocks", nDiamonds, "Diamonds" );
		}
		
		SharedState.RewardForPreviousAchievements = false;
	}

	/// <summary>
	/// The order matters: SharedState must exist before the audio players read volumes and before
	/// the trackers. MainServerCommunications must exist before the Facebook binding and
	/// GlobalScoreTracker. Scenes whose name starts with "Intro" skip purchases, social services,
	/// remote notifications, Game Center and the achievement reward.
	/// </summary>
	IEnumerator Start()
	{
		// The Unix timestamp is cast to int, so each launch gets a different Unity random
		// sequence.
		int nSeed = (int)Global.Math.GetUnixTimestamp();
		UnityEngine.Random.seed = nSeed;

		Stage.UpdateFixVariables();
		FindOrCreateSharedState();

		FindOrCreateAndroidWrappers();
		FindOrCreateAudioPlayers();
		SetQualityLevel();
		OpenGraph = PlatformSpecifics.Factory.CreateOpenGraph();
		TwitterWrapper = PlatformSpecifics.Factory.CreateTwitterWrapper();
		MainServerCommunications = new MainServerCommunications( this );		
		ActionServer = new ActionServer( this );
		DeviceLocationRefresher = new DeviceLocationRefresher( this );
		GlobalScoreTracker = new GlobalScoreTracker( SharedState, MainServerCommunications );
		PlayersScoreTracker = new PlayersScoreTracker( SharedState );

		if( Application.loadedLevelName.StartsWith( "Intro", StringComparison.OrdinalIgnoreCase ) == false )
		{
			FindOrCreateInAppPurchases();
			FindOrCreateFacebook();
			FindOrCreateTwitter();

			Wrappers.RegisterForRemoteNotifications();

			GameCenter.Login();
			GameCenter.UpdateLeaderboards( SharedState.PlayerStars.Get() );
			SharedState.Achievements.UpdateGameCenter( ESide.Order, true /*bShowAllUnlocked*/ );			
			SharedState.Achievements.UpdateGameCenter( ESide.Chaos, true /*bShowAllUnlocked*/ );
			
			RewardForPreviousAchievements();
		}

		// Remembers the loaded scene only when the stage to enter is a gameplay one.
		if( SharedState.NextStageName.StartsWith( "Gameplay" ) )
		{
			LastGameplaySceneName = Application.loadedLevelName;
		}

		StageManager = new StageManager( this );
		
		m_GUIRenderer.Start();

		yield return null;
	}
	
	protected void SetQualityLevel()
	{
	}

	/// <summary>
	/// If no object has that name the current stage stays as it was; either way the next Update
	/// skips its stage processing.
	/// </summary>
	public void FindAndSwitchToStage( string strStageName )
	{
		GameObject go = GameObject.Find( strStageName );
		if( go != null )
		{
			Stage stage = go.GetComponent<Stage>();
			StageManager.SwitchToStage( stage );
		}

		m_bIgnoreFirstUpdate = true;
	}
	
	/// <summary>
	/// Saves and sends progress, stops sending, schedules notifications and closes the session
	/// before waiting one second of scaled game time. After the wait it logs an error in the
	/// editor, does nothing in the web player and quits elsewhere.
	/// </summary>
	protected IEnumerator QuitAfterOneSecondCoroutine()
	{
		MainServerCommunications.SendProgressUpdate();
		WriteSharedState();
		MainServerCommunications.StopSending();
		ShowNotificationsIfEnabled();
		Wrappers.OnSessionStop();
		Wrappers.OnGameQuit();

		yield return new WaitForSeconds( 1f );
		if( Platform.IsUnityEditor == true )
			Debug.LogError( "Can't quit from editor." );
		else if( ( Platform.IsUnityWebPlayer == false ) )
			Application.Quit();
	}
	
	/// <summary>
	/// Reuses the focus-loss path, which shows notifications and stops the session, unless a quit
	/// has already started.
	/// </summary>
	public void OnApplicationQuit()
	{
		if( ms_bCanQuit )
		{
			OnApplicationFocus( false );
			Wrappers.OnGameQuit();
			ms_bCanQuit = false;
		}
	}

	/// <summary>
	/// Only the first call starts the coroutine; later calls are ignored.
	/// </summary>
	public void QuitAfterOneSecond()
	{
		if( ms_bCanQuit )
		{
			StartCoroutine( QuitAfterOneSecondCoroutine() ); 
			ms_bCanQuit = false;
		}
	}

	/// <summary>
	/// On pause it stamps TimeOnPause, sends and saves progress and defers OnActualPause. On resume
	/// it defers OnActualResume only if a pause was recorded, so a resume with no pause before it
	/// does nothing more.
	/// </summary>
	public void OnApplicationPause( bool bPause )
	{
		if( bPause )
		{
			SharedState.TimeOnPause = DateTime.Now;

			m_bAndroidPause = true;
			m_bCallOnPauseLater = true;

			MainServerCommunications.SendProgressUpdate();
			WriteSharedState();
		}
		else
		{
			//bug fix: last notifications are cancelled when user returns from the lock screen, while the app is allowed to stay in the background!
			//to fix this the app doesn't stay in pause mode, pause methods are being called while the app stays active in background
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			
			if( !m_bAndroidPause )
				return;

			m_bAndroidPause = false;
			m_bCallOnResumeLater = true;
		}
	}
	
	/// <summary>
	/// Runs from Update after a pause. A battle is force-paused unless its pause menu is already
	/// shown, and an end-game screen grants all rewards at once.
	/// </summary>
	protected void OnActualPause()
	{
		if( StageManager.StageCurrent is Battle )
		{
			Battle battle = (Battle)StageManager.StageCurrent;
			if( battle.IsPausedMenuVisible() == false )
				battle.ForcePauseGameNow();
		}
		else if( StageManager.StageCurrent is EndGame )
		{
			EndGame endGame = (EndGame)StageManager.StageCurrent;
			endGame.ForceGiveAllRewardsRightNow();
		}
	}

	/// <summary>
	/// Runs from Update after a resume. If the pause outlasted the rewards-and-updates cooldown,
	/// both check flags are cleared. TimeOnPause is reset to now, powerup timers or battle music
	/// are refreshed for the current stage, and a new wrapper session starts.
	/// </summary>
	protected void OnActualResume()
	{	
		FixedPoint currentPauseSeconds = (FixedPoint)( DateTime.Now - SharedState.TimeOnPause ).TotalSeconds;
		if( currentPauseSeconds > (FixedPoint)Global.Consts.CheckForRewardsAndUpdatesCooldown )
		{
			SharedState.CheckForRewards = false;
			SharedState.CheckForUpdates = false;
		}
		SharedState.TimeOnPause = DateTime.Now;

		if( StageManager.StageCurrent is CampaignMap )
		{
			CampaignMap campaignMap = (CampaignMap)StageManager.StageCurrent;
			campaignMap.SharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();
			campaignMap.SharedPanels.PowerupsPanelForMultiplayer.UpdatePowerupTimers();
		}
		else if( StageManager.StageCurrent is EndGame )
		{
			EndGame endGame = (EndGame)StageManager.StageCurrent;
			endGame.SharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();
			endGame.SharedPanels.PowerupsPanelForMultiplayer.UpdatePowerupTimers();
		}
		else if( StageManager.StageCurrent is Battle )
		{
			Battle battle = (Battle)StageManager.StageCurrent;
			battle.GameplayMusic.OnPauseGameplay();
		}
		
		Wrappers.OnSessionStart();
	}

	/// <summary>
	/// Casts the current stage to Battle, so calling it on any other stage throws. When the loading
	/// screen is in a non-default state, only its Play state reacts; in the default state the pause
	/// button is toggled.
	/// </summary>
	public void ToggleGameplayPause()
	{
		Battle battle = (Battle)StageManager.StageCurrent;
		if( battle.GUI.LoadingToPlay.State != default( LoadingToPlay.EState ) )
		{
			if( battle.GUI.LoadingToPlay.State == LoadingToPlay.EState.Play )	//hack to prevent pausing during any countdowns and final animation
				battle.GUI.LoadingToPlay.ClickPlayButton();
		}
		else
			battle.GUI.TogglePauseButton();
	}

	/// <summary>
	/// Sends a POST to friendships/create through the wrapper with follow set to true.
	/// </summary>
	private void FollowOnTwitter( string strScreenName )
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add( "screen_name", strScreenName );
		dict.Add( "follow", "true" );
		TwitterWrapper.performRequest( "POST", "/1.1/friendships/create.json", dict );
	}

	/// <summary>
	/// Picks the account by the device locale prefix for pt_BR, ja_JP and ko_KR, then by the game
	/// locale for RU; any other locale follows two accounts.
	/// </summary>
	public void FollowTalriTecOnTwitter()
	{
		string strLocale = Wrappers.GetDefaultLocale();
		if( strLocale.StartsWith( "pt_BR", StringComparison.OrdinalIgnoreCase ) )
			FollowOnTwitter( "SamplePublisherBR" );
		else if( strLocale.StartsWith( "ja_JP", StringComparison.OrdinalIgnoreCase ) )
			FollowOnTwitter( "SamplePublisherJP" );
		else if( strLocale.StartsWith( "ko_KR", StringComparison.OrdinalIgnoreCase ) )
			FollowOnTwitter( "SamplePublisherKR" );
		else if( Global.Helper.GetCurrentGameLocale() == EGameLocale.RU )
			FollowOnTwitter( "SamplePublisherRU" );
		else
		{
			FollowOnTwitter( "SamplePublisher" );
			FollowOnTwitter( "SamplePublisherMobile" );
		}		
	}
	
	/// <summary>
	/// Only records the press; Update acts on it after the stage update.
	/// </summary>
	public void OnAndroidBackKeyPress()
	{
		m_bBackKeyPressed = true;
	}

	/// <summary>
	/// Routes the back action to the current stage type, and clears the flag even when the stage is
	/// none of these.
	/// </summary>
	protected void ClickBackButton()
	{
		if( StageManager.StageCurrent is Battle )
		{
			ToggleGameplayPause();
		}
		else if( StageManager.StageCurrent is EndGame )
		{
			EndGame endgame = (EndGame)StageManager.StageCurrent;
			endgame.ClickBackButton();
		}
		else if( StageManager.StageCurrent is CampaignMap )
		{
			CampaignMap map = (CampaignMap)StageManager.StageCurrent;
			map.ClickBackButton();
		}

		m_bBackKeyPressed = false;
	}
	
	/// <summary>
	/// This handler and the next set and clear the CPU-reduction flag; the string argument is not
	/// read.
	/// </summary>
	[Obfuscation( Exclude = true )]
	public void onICRequestToStallCPU( string strUnused )
	{
		m_bReduceCPUusage = true;
	}

	[Obfuscation( Exclude = true )]
	public void onICAllowToResumeCPU( string strUnused )
	{
		m_bReduceCPUusage = false;
	}

	/// <summary>
	/// Each frame a pending stage switch happens first, then input is polled. A frame right after a
	/// switch skips the rest. Otherwise deferred pause runs before deferred resume, then the stage
	/// updates and a pending back key is handled; during CPU reduction the back flag stays set
	/// until the reduction ends.
	/// </summary>
	public void Update()
	{
		if( m_bSwitchToNextState )
		{
			FindAndSwitchToStage( SharedState.NextStageName );
			m_bSwitchToNextState = false;
		}

		if( !m_bReduceCPUusage )
		{
			m_stylus.Update();
			if( Input.GetKeyDown( KeyCode.Escape ) == true || Input.GetKeyDown( KeyCode.Menu ) == true )
				OnAndroidBackKeyPress();
		}
		
		if( m_bIgnoreFirstUpdate )
			m_bIgnoreFirstUpdate = false;
		else
		{
			if( m_bCallOnPauseLater )
			{
				m_bCallOnPauseLater = false;
				OnActualPause();
			}
			if( m_bCallOnResumeLater )
			{
				m_bCallOnResumeLater = false;
				OnActualResume();
			}
			
			StageManager.Update();
			
			if( ( m_bBackKeyPressed == true ) && ( m_bReduceCPUusage == false ) )
				ClickBackButton();
		}
	}
	/// <summary>
	/// Called from the gameplay camera's post-render; draws particles only when a current stage
	/// exists.
	/// </summary>
	public void OnParticlesRender()
	{
		Stage stage = StageManager.StageCurrent;
		if( stage != null )
			stage.RenderParticles( m_world );
	}

	
	
	/// <summary>
	/// Logs the result only when no error string is given.
	/// </summary>
	private void completionHandler( string error, object result )
	{
 		if( error == null )
			Prime31.Utils.logObject( result );
	}

	/// <summary>
	/// Skips GUI rendering until the stage manager and a current stage exist.
	/// </summary>
	public void OnGUIRender()
	{
		if( StageManager != null && StageManager.StageCurrent != null )		//hack for main menu
			m_GUIRenderer.Render( m_world );
	}
	
	/// <summary>
	/// Returns the cached income until OnIngameResourcesIncomeGiven clears it, and otherwise polls
	/// only when the phase cycles. Sources are tried in order: offer wall, then the first pending
	/// purchase, then the next gift. Offer wall "D:25" gives 25 diamonds, since the amount starts
	/// at index 2. Purchase "G:150|D:5" gives 150 gold. With gifts "G:10;D:3;" and received
	/// "G:10;", the received count of 1 selects "D:3", worth 3 diamonds.
	/// </summary>
	public IngameResourcesIncome GetIngameResourcesIncome()
	{
		if( m_ingameResourcesIncome != null )
			return m_ingameResourcesIncome;
				
		if( !m_phaseIngameResourcesIncomeCheck.IncrementCycled( (FixedPoint)Time.deltaTime ) )
			return m_ingameResourcesIncome;
		
		string strOfferWallReward = Wrappers.GetPendingOfferWallReward();
		if( strOfferWallReward.Length > 0 )
		{
			m_ingameResourcesIncome = new IngameResourcesIncome();
			m_ingameResourcesIncome.Reason = IngameResourcesIncome.EReason.SpecialOffer;
			m_ingameResourcesIncome.Amount = int.Parse( strOfferWallReward.Substring( 2 ) );
			bool bDiamond = ( strOfferWallReward[0] == 'D' ) || ( strOfferWallReward[0] == 'd' );
			m_ingameResourcesIncome.Currency = bDiamond ? ECurrency.Diamonds : ECurrency.Gold;
			m_ingameResourcesIncome.StrInfo = string.Empty;
		}

		if( m_ingameResourcesIncome == null && SharedState.PendingPurchaseNotifications.Length > 0 )
		{
			string[] astrNotificationSets = SharedState.PendingPurchaseNotifications.Split( new string[]{ "|" }, StringSplitOptions.None );
			string[] astrNotification = astrNotificationSets[0].Split( new string[]{ ":" }, StringSplitOptions.None );
			m_ingameResourcesIncome = new IngameResourcesIncome();
			m_ingameResourcesIncome.Reason = IngameResourcesIncome.EReason.Purchase;
			m_ingameResourcesIncome.Amount = int.Parse( astrNotification[1] );
			m_ingameResourcesIncome.Currency = ( astrNotification[0] == "G" ) ? ECurrency.Gold : ECurrency.Diamonds;
			m_ingameResourcesIncome.StrInfo = string.Empty;
		}
		
		// A gift is looked for only when the server's gift string is longer than the
		// received-gifts string.
		if( m_ingameResourcesIncome == null && MainServerCommunications.GetGifts().Length > SharedState.ReceivedGifts.Length )
		{
			string[] aGiftsReceived = SharedState.ReceivedGifts.Split( new string[]{ ";" }, StringSplitOptions.RemoveEmptyEntries );
			string[] aGifts = MainServerCommunications.GetGifts().Split( new string[]{ ";" }, StringSplitOptions.RemoveEmptyEntries );
			int nIndex = aGiftsReceived.Length;
			string strGift = aGifts[nIndex];
			ECurrency currency = (strGift[0] == 'G') ? ECurrency.Gold : ECurrency.Diamonds;
			int nAmount = int.Parse( strGift.Substring( 2 ) );
			m_ingameResourcesIncome = new IngameResourcesIncome();
			m_ingameResourcesIncome.Reason = IngameResourcesIncome.EReason.Gift;
			m_ingameResourcesIncome.Amount = nAmount;
			m_ingameResourcesIncome.Currency = currency;
			m_ingameResourcesIncome.StrInfo = SharedState.Texts.GetText( "GiftThankYou" );
		}
		
		return m_ingameResourcesIncome;
	}

	/// <summary>
	/// Consumes the income returned last. An offer-wall reward is acknowledged to the wrapper, and
	/// the first purchase entry is dropped, e.g. "G:150|D:5" becomes "D:5". A gift is appended to
	/// ReceivedGifts with ";". Clearing the cache lets the next call poll again; nothing happens if
	/// no income is cached.
	/// </summary>
	public void OnIngameResourcesIncomeGiven()
	{
		if( m_ingameResourcesIncome == null )
			return;

		switch( m_ingameResourcesIncome.Reason )
		{
			case IngameResourcesIncome.EReason.SpecialOffer:
				Wrappers.OnOfferWallRewardReceived();
				break;
			case IngameResourcesIncome.EReason.Purchase:
			{
				string[] astrNotificationSets = SharedState.PendingPurchaseNotifications.Split( new string[]{ "|" }, StringSplitOptions.None );
				string strResult = String.Empty;
				for( int i = 1; i < astrNotificationSets.Length; ++i )
				{
					if( strResult.Length > 0 )
						strResult += "|";
					strResult += astrNotificationSets[i];
				}
				SharedState.PendingPurchaseNotifications = strResult;
				break;
			}
			case IngameResourcesIncome.EReason.Gift:
			{
				string[] aGiftsReceived = SharedState.ReceivedGifts.Split( new string[]{ ";" }, StringSplitOptions.RemoveEmptyEntries );
				string[] aGifts = MainServerCommunications.GetGifts().Split( new string[]{ ";" }, StringSplitOptions.RemoveEmptyEntries );
				int nIndex = aGiftsReceived.Length;
				string strGift = aGifts[nIndex];
				SharedState.ReceivedGifts += strGift + ';';
				break;
			}
		}
				
		m_ingameResourcesIncome = null;
	}
	
	/// <summary>
	/// Plays the given clip and adds the time since the scene loaded to the main-menu total. It
	/// marks a multiplayer game and sets the next stage to "Gameplay" plus the side, then saves
	/// before loading so the next scene reads the new state.
	/// </summary>
	public void LoadMultiplayerLevel( AudioClip musicPause )
	{
		MusicPlayer.clip = musicPause;
		MusicPlayer.Play();

		SharedState.TotalSecondsMainMenu += (FixedPoint)Time.timeSinceLevelLoad;
		SharedState.GameType = EGameType.Multiplayer;
		SharedState.NextStageName = "Gameplay" + SharedState.Side;
		WriteSharedState();
		LoadLevel( GetMultiplayerLevelName() );
	}

	private string GetMultiplayerLevelName()
	{
		// Builds "Duel" + side + "Map" + "GlobalGame" for global games or "PrivateOrAutomatch"
		// otherwise.
		string strSuffix = ( SharedState.MultiplayerGameType == EMultiplayerGameType.Global ) ? "GlobalGame" : "PrivateOrAutomatch";
		string strName = "Duel" + SharedState.Side + "Map" + strSuffix;
		return strName;
	}
}
