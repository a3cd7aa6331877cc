/*
 * Runs the campaign map stage. SetupWorld builds the panels, button groups, tap-hint bubbles and
 * the fade overlay, and wires their click events to handlers here; UpdateWorld then ticks them
 * each frame. Most clicks show panels through one PanelManager. Starting a battle, the tutorial,
 * multiplayer or a side change sets an EOnFadeFinishAction and starts a fade-out with loading
 * text, and OnFadeFinished loads the matching level when the fade ends. Per-frame checks wait for
 * the fade to finish and then handle income rewards, a daily reward streak, a version notice and a
 * one-time offer, using flags in SharedState to stop repeats; a long-press detector shows context
 * help.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;

public partial class CampaignMap : Stage
{
	/// <summary>
	/// Set just before a fade-out starts and read by OnFadeFinished when the fade ends; Nothing,
	/// the initial value, makes the end of the opening fade-in and of the quit fade load nothing.
	/// </summary>
	protected enum EOnFadeFinishAction
	{
		Nothing,

		Singleplayer,
		Multiplayer,
		Tutorial,
		ChangeSides
	}

	protected EOnFadeFinishAction m_eOnFadeFinishAction = EOnFadeFinishAction.Nothing;

	protected BattleMap m_battleMap;

	/// <summary>
	/// Tutorial hint bubbles. The difficulty one exists only under the conditions checked in
	/// SetupWorld, and the repair and three start-type ones only on the Order side, so each may be
	/// null and UpdateWorld checks before use.
	/// </summary>
	protected TapHereMessage m_tapDifficultyMessage;
	protected TapHereMessage m_tapToShopMessage;
	protected TapHereMessage m_tapRepairMessage;
	protected TapHereMessage m_tapNormalStartMessage;
	protected TapHereMessage m_tapBetterStartMessage;
	protected TapHereMessage m_tapBestStartMessage;

	public FastTexture m_texPureWhite;
	public FastTexture m_texBtnChangeSide;
	public FastTexture m_texBattleMap;
	public FastTexture m_texLoadingOrder;
	public FastTexture m_texLoadingChaos;
	public FastTexture m_texBattleTowersLogo;
	public FastTexture m_texBtnOptions;
	public FastTexture m_texBtnAchievements;
	public FastTexture m_texOptionsPic;
	public FastTexture m_texOptionsCheckbox;
	public FastTexture m_texOptionsCheck;
	public FastTexture m_texMentorPic;
	public FastTexture m_texBtnMentor;
	public FastTexture m_texBtnMultiplayer;

	/// <summary>
	/// Indexed by an EBattleMarkerPic cast to int, e.g. TapHereBox for every tap-hint bubble;
	/// scaled as one set by SetupFastTextures.
	/// </summary>
	public FastTexture[] m_texBattleMarkerPics;

	public AudioClip m_sndMenuClick;
	public AudioClip m_sndPlayGame;

	public AudioClip m_musicPause;
	public AudioClip m_musicCampaign;

	public AudioClip m_sndContextHelpPopup;

	public Sprite2D m_spriteBattleTowersLogo;

	public Font m_fontSystemText;

	public Font m_fontSystemTitle;

	protected OneTimeOfferTimer m_oneTimeOfferTimer;

	protected CampaignMapButtons m_campaignMapButtons;

	protected Fade m_fade;

	protected Text m_textLoading = null;

	protected CampaignMapMissionsPanel m_missionsPanel;
	protected DailyRewardPanel m_dailyRewardPanel;
	protected DailyRewardPanelElements m_dailyRewardPanelElements;
	protected AchievementsElements m_achievementsElements;
	protected OneTimeOfferPanel m_oneTimeOfferPanel;
	protected OptionsPanel m_optionsPanel;
	protected Helper m_helper;
	protected MissionsPanelElements m_missionsPanelElements;

	protected CommonElements m_commonElements;
	protected CommonElements m_otherSideCommonElements;
	protected LoginPanelElements m_loginPanelElements;

	protected SharedPanels m_sharedPanels;

	protected AchievementsPanel m_achievementsPanel;
	protected AchievementsPanel m_achievementsPanelLeft;
	protected AchievementsPanel m_achievementsPanelRight;

	protected MessageBox m_messageConfirmToReplayTutorial;
	protected MessageBox m_messageNewVersionIsAvailable;

	private AboutGamePanel m_aboutGamePanel;

	protected SystemInfoPanel m_systemInfoPrivacyPolicy;
	protected SystemInfoPanel m_systemInfoTermsOfService;

	protected ChoiceBox m_dialogConfirmQuit;

	/// <summary>
	/// Set only when the player confirms a daily reward in this stage; CanStartNewOneTimeOffer
	/// refuses an offer while it is true.
	/// </summary>
	private bool m_bDailyRewardWasGiven = false;
	/// <summary>
	/// Becomes true once server time is reported valid and is never reset here; until then
	/// CheckForServerTimeAvailability polls for it.
	/// </summary>
	private bool m_bServerTimeOk = false;

	/// <summary>
	/// Passed to SharedPanels and OneTimeOfferTimer in SetupWorld, so all three act on the same
	/// current panel.
	/// </summary>
	private readonly PanelManager m_panelManager = new PanelManager();

	/// <summary>
	/// Long-press state for UpdateHelper: where the current press began and how long it has lasted;
	/// a time of zero means no press is being tracked.
	/// </summary>
	protected FixedVector2 m_vStylusDownPos = FixedVector2.zero;
	protected FixedPoint m_fStylusDownTime = FixedPoint.Zero;

	public Helper Helper
	{
		get
		{
			return m_helper;
		}
	}

	public CommonElements CommonElements
	{
		get
		{
			return m_commonElements;
		}
	}

	public SharedPanels SharedPanels
	{
		get
		{
			return m_sharedPanels;
		}
	}

	protected FixedPoint m_fZoom = 1f;

	public FixedPoint Zoom
	{
		get
		{
			return m_fZoom;
		}

		set
		{
			m_fZoom = value;
		}
	}

	protected bool m_bZoomEnabled = true;

	public bool ZoomEnabled
	{
		get
		{
			return m_bZoomEnabled;
		}

		set
		{
			m_bZoomEnabled = value;
		}
	}

	/// <summary>
	/// Map index of the chosen battle; -1 until OnBattleButtonClick or LoadMultiplayerLevel sets
	/// it.
	/// </summary>
	protected int m_nSelectedBattle = -1;
	
	/// <summary>
	/// Cleared when a multiplayer fade-out starts, which stops OnHidePanel from bringing the map
	/// buttons back during loading.
	/// </summary>
	protected bool m_bAllowMapButtons = true;

	/// <summary>
	/// One-shot flag: the one-time offer start check runs once per stage, on the first frame the
	/// fade is done.
	/// </summary>
	private bool m_bCheckForOneTimeOfferStart = true;
	/// <summary>
	/// Accumulates frame time between server time polls.
	/// </summary>
	private readonly Phase m_phaseServerTimeAvailabilityCheck = new Phase();

	/// <summary>
	/// Called from SetupWorld before any panel is built. Each refund raises a balance, reports the
	/// earned currency and sends a refund transaction message, then the marker it was based on is
	/// reset so the same refund cannot happen on a second entry.
	/// </summary>
	private void CheckIfRefundNeeded()
	{
		// check if game was exited while battle was on
		if (SharedState.BattleStartType != EBattleStartType.Unknown)
		{
			// refund
			switch (SharedState.BattleStartType)
			{
				// Only Better and Best starts return diamonds; a Normal start or any other value
				// gets no diamond refund, though powerup gold below is still returned.
				case EBattleStartType.Better:
					SharedState.PlayerDiamonds.Inc(Global.Consts.Battle.StartBonuses.Better.PriceDiamonds);

					Wrappers.OnEarningGameCurrency(Global.Consts.Battle.StartBonuses.Better.PriceDiamonds, true);

					Game.MainServerCommunications.SendIngameTransactionMessage("Powerups", "Refund", "Better", "-", Global.Consts.Battle.StartBonuses.Better.PriceDiamonds, "Diamonds");
				break;
				case EBattleStartType.Best:
					SharedState.PlayerDiamonds.Inc(Global.Consts.Battle.StartBonuses.Best.PriceDiamonds);
					Wrappers.OnEarningGameCurrency(Global.Consts.Battle.StartBonuses.Best.PriceDiamonds, true);

					Game.MainServerCommunications.SendIngameTransactionMessage("Powerups", "Refund", "Best", "-", Global.Consts.Battle.StartBonuses.Best.PriceDiamonds, "Diamonds");
				break;
			}
			// Powerup gold is refunded whatever the start type, then zeroed so it cannot be
			// returned twice.
			if (SharedState.GoldSpentOnPowerups > 0)
			{
				SharedState.PlayerGold.Inc(Game.SharedState.GoldSpentOnPowerups);
				Wrappers.OnEarningGameCurrency(Game.SharedState.GoldSpentOnPowerups, false);

				Game.MainServerCommunications.SendIngameTransactionMessage("Powerups", "Refund", "Spells", "-", SharedState.GoldSpentOnPowerups, "Gold");

				SharedState.GoldSpentOnPowerups = 0;
			}
			SharedState.BattleStartType = EBattleStartType.Unknown;
		}

		// A Global multiplayer game still marked on entry was left before it was played (EndGame
		// unmarks a played one): its flat 5 diamonds are refunded, then the type is reset so it
		// happens only once.
		if (SharedState.MultiplayerGameType == EMultiplayerGameType.Global)
		{
			Game.MainServerCommunications.SendIngameTransactionMessage("Powerups", "Refund", "Global", "-", 5, "Diamonds");

			SharedState.PlayerDiamonds.Inc(5);
			Wrappers.OnEarningGameCurrency(5, true);

			SharedState.MultiplayerGameType = EMultiplayerGameType.Unknown;
		}

	}

	/// <summary>
	/// Scale factors: 0.66667 for buttons and small pictures, 1 for the full-screen loading, white
	/// and map textures, 0.71289 for the logo. SetupWorld calls this before building any panel or
	/// sprite from these textures.
	/// </summary>
	public void SetupFastTextures()
	{

		FastTexture.SetupFastTextures(m_texBattleMarkerPics, 0.66667f);
		m_texBtnChangeSide.Setup(0.66667f);
		m_texBtnOptions.Setup(0.66667f);
		m_texBtnAchievements.Setup(0.66667f);
		m_texLoadingChaos.Setup(1f);
		m_texLoadingOrder.Setup(1f);
		m_texOptionsCheck.Setup(0.66667f);
		m_texOptionsCheckbox.Setup(0.66667f);
		m_texMentorPic.Setup(0.66667f);
		m_texBtnMentor.Setup(0.66667f);
		
		// The multiplayer button texture is optional; every other texture here is set up without a
		// null check.
		if(m_texBtnMultiplayer != null)
		{
			m_texBtnMultiplayer.Setup(0.66667f);
		}
		m_texOptionsPic.Setup(0.66667f);
		m_texPureWhite.Setup(1f);
		m_texBattleMap.Setup(1f);
		m_texBattleTowersLogo.Setup(0.71289f);
	}

	/// <summary>
	/// Builds the stage in dependency order: element sets first, then SharedPanels, whose
	/// OnPanelCloseButtonClick most close buttons are wired to, then the remaining panels, map,
	/// helper and fade, and finally the fade-in and location refresh.
	/// </summary>
	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);

		SetupFastTextures();

		// On screens at least 1200 wide the title font also serves as the body font, e.g. a
		// 1280-wide screen uses m_fontSystemTitle for both.
		if(Stage.ScreenWidth >= 1200)
		{
			m_fontSystemText = m_fontSystemTitle;
		}

		// Refunds are settled before any panel or offer check reads the balances.
		CheckIfRefundNeeded();

		ItemDataManager.ms_ePlayersSide = Game.SharedState.Side;

		// The clip is switched only if another one is set, so coming back while the campaign track
		// is already set does not restart it.
		if (Game.MusicPlayer.clip != m_musicCampaign)
		{
			Game.MusicPlayer.clip = m_musicCampaign;
			Game.MusicPlayer.Play();
		}

		// init panels elements
		m_missionsPanelElements = ElementsManager.GetElements<MissionsPanelElements>("MissionsPanelElements", SharedState.Side);
		ElementsManager.SetupTextures(m_missionsPanelElements);

		m_commonElements = ElementsManager.GetElements<CommonElements>("CommonElements", SharedState.Side);
		ElementsManager.SetupTextures(m_commonElements);

		// The other side's common elements are loaded too; StartFadingOutWithLoading takes its
		// loading-text font from them during a side change.
		m_otherSideCommonElements = ElementsManager.GetElements<CommonElements>("CommonElements", ItemDataManager.GetEnemySide(SharedState.Side));
		ElementsManager.SetupTextures(m_otherSideCommonElements);

		m_dailyRewardPanelElements = ElementsManager.GetElements<DailyRewardPanelElements>("DailyRewardPanelElements", SharedState.Side);
		ElementsManager.SetupTextures(m_dailyRewardPanelElements);

		m_achievementsElements = ElementsManager.GetElements<AchievementsElements>("AchievementsElements", SharedState.Side);
		ElementsManager.SetupTextures(m_achievementsElements);

		m_loginPanelElements = ElementsManager.GetElements<LoginPanelElements>("LoginPanelElements", SharedState.Side);
		ElementsManager.SetupTextures(m_loginPanelElements);

		// 12 is the int value of EDepth.D11_ShopPanel, not of D12_CurrencyPanel; the number in a
		// depth name is not its value.
		m_sharedPanels = new SharedPanels(this, m_panelManager, m_sndMenuClick, 12);
		m_sharedPanels.OnShowPanelEvent += OnShowPanel;
		m_sharedPanels.OnShowQuitMessageEvent += OnShowQuitMessage;
		// OnFadeEvent starts on the singleplayer handler; OnWishToPlayMultiplayer and
		// OnBattleButtonClick swap it with OnFadeToPlayMultiplayer.
		m_sharedPanels.OnFadeEvent += OnFadeToStartSingleplayer;
		m_sharedPanels.SetupSharedPanels(m_commonElements, m_missionsPanelElements);

		Game.SharedState.GameType = EGameType.Campaign;
	
		// campaign map buttons
		m_campaignMapButtons = new CampaignMapButtons(this, m_commonElements, m_texBtnChangeSide, m_texBtnMultiplayer, m_texBtnOptions, m_texBtnAchievements, 9);
		
		m_campaignMapButtons.BtnChangeSide.OnClickEvent += OnChangeSide;
		m_campaignMapButtons.BtnChangeSide.ClickSound = m_sndMenuClick;

		// On Metro, WP8 and the web player the multiplayer and achievements buttons get no click
		// handler or sound.
		if (!Platform.IsUnityMetro && !Platform.IsUnityWP8 && !Platform.IsUnityWebPlayer)
		{
			if (m_campaignMapButtons.BtnMultiplayer != null)
			{
				m_campaignMapButtons.BtnMultiplayer.OnClickEvent += OnWishToPlayMultiplayer;
				m_campaignMapButtons.BtnMultiplayer.ClickSound = m_sndMenuClick;
			}

			m_campaignMapButtons.BtnAchievements.OnClickEvent += OnAchievementsButtonClick;
			m_campaignMapButtons.BtnAchievements.ClickSound = m_sndMenuClick;
		}
		
		m_campaignMapButtons.BtnOptions.OnClickEvent += OnOptionsButtonClick;
		m_campaignMapButtons.BtnOptions.ClickSound = m_sndMenuClick;
		 // achievements panels
		m_achievementsPanel = new AchievementsPanel(this, m_commonElements, m_achievementsElements, 12);
		m_achievementsPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_achievementsPanel.BtnClose.ClickSound = m_sndMenuClick;

		{
			ShopElements shopElements = ElementsManager.GetElements<ShopElements>("ShopElements", Game.SharedState.Side);

			// Two extra panels sit one background width plus 30*FixX to either side of the master
			// and show the neighbouring groups: with group G on the master, the left shows
			// GetPrevAchievementsGroup(G) and the right GetNextAchievementsGroup(G).
			m_achievementsPanelLeft = new AchievementsPanel(this, m_commonElements, m_achievementsElements, 12);
			m_achievementsPanelLeft.LockToMasterPanel(m_achievementsPanel, new FixedVector2(-m_achievementsPanel.SpritePanelBackground.Width - 30 * FixX, 0));

			m_achievementsPanelRight = new AchievementsPanel(this, m_commonElements, m_achievementsElements, 12);
			m_achievementsPanelRight.LockToMasterPanel(m_achievementsPanel, new FixedVector2(m_achievementsPanel.SpritePanelBackground.Width + 30 * FixX, 0));

			m_achievementsPanel.SetupAsMasterPanel(this, m_achievementsPanelLeft, m_achievementsPanelRight, shopElements.m_texShopTextures);
			
			// Chaos uses the Chaos group; any other side value uses the Order group.
			EAchievmentGroup achievmentGroup = Game.SharedState.Side != ESide.Order ? Game.SharedState.CurrentChaosAchievementsGroup : Game.SharedState.CurrentOrderAchievementsGroup;
			
			m_achievementsPanel.Resetup(achievmentGroup);
			m_achievementsPanelLeft.Resetup(Achievement.GetPrevAchievementsGroup(achievmentGroup));
			m_achievementsPanelRight.Resetup(Achievement.GetNextAchievementsGroup(achievmentGroup));		
		}

		// replay tutorial
		m_messageConfirmToReplayTutorial = new MessageBox(this, m_commonElements,
			360 * FixNoStretch, 120 * FixNoStretch, m_commonElements.m_texBtnEmpty[3], m_commonElements.m_texBtnX, 36,
			Game.SharedState.Texts.GetText("Tutorial"), Game.SharedState.Texts.GetText("DoYouWantToReplay"), Game.SharedState.Texts.GetText("Replay"));
		
		m_messageConfirmToReplayTutorial.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_messageConfirmToReplayTutorial.BtnClose.ClickSound = m_sndMenuClick;
		m_messageConfirmToReplayTutorial.BtnConfirm.OnClickEvent += OnReplayTutorialConfirmClick;
		m_messageConfirmToReplayTutorial.BtnConfirm.ClickSound = m_sndMenuClick;
		// Hidden position is -ScreenWidth/2 on x, e.g. -640 on a 1280-wide screen.
		m_messageConfirmToReplayTutorial.HiddenPanelPos = new FixedVector2(-ScreenWidth / 2, 240 * FixY);

		// System Info Panels
		m_aboutGamePanel = new AboutGamePanel(this, m_commonElements, m_commonElements.m_texBtnX, m_sharedPanels.SharedPanelsElements.m_texSpecialOfferTimerBox, 20);

		m_aboutGamePanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_aboutGamePanel.BtnClose.ClickSound = m_sndMenuClick;

		m_aboutGamePanel.BtnWebsite.OnClickEvent += OnWebsiteClick;

		m_aboutGamePanel.BtnSupport.OnClickEvent += OnSupportClick;

		m_aboutGamePanel.BtnPrivacyPolicy.OnClickEvent += OnPrivacyPolicyClick;

		m_aboutGamePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;

		// Privacy policy and terms panels take their title and body from GetSpecialText rather
		// than GetText.
		m_systemInfoPrivacyPolicy = new SystemInfoPanel(this, m_commonElements,
			SharedState.Texts.GetSpecialText("PrivacyPolicyTitle"), SharedState.Texts.GetSpecialText("PrivacyPolicyInfo"), 36);

		m_systemInfoPrivacyPolicy.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_systemInfoPrivacyPolicy.BtnClose.ClickSound = m_sndMenuClick;

		m_systemInfoTermsOfService = new SystemInfoPanel(this, m_commonElements,
			SharedState.Texts.GetSpecialText("TermsOfServiceTitle"), SharedState.Texts.GetSpecialText("TermsOfServiceInfo"), 36);

		m_systemInfoTermsOfService.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_systemInfoTermsOfService.BtnClose.ClickSound = m_sndMenuClick;

		// missions
		m_missionsPanel = new CampaignMapMissionsPanel(this, m_missionsPanelElements, m_commonElements, m_commonElements.m_texBtnX, 20);

		m_missionsPanel.BtnLeft.OnClickEvent += OnDifficultyButtonClick;
		// BtnLeft cycles difficulty; BtnRight accepts the shown mission, whose map index
		// OnBattleButtonClick stores in its FloatValue.
		m_missionsPanel.BtnRight.OnClickEvent += OnMissionAccepted;
		m_missionsPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_missionsPanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;

		// May return null when no shop hint is needed; UpdateWorld checks for that. 24 is
		// EDepth.D14_PowerupsPanel.
		m_tapToShopMessage = InviteToShopFactory.CreateTapHereMessageIfNeeded(this, Game.SharedState,
			m_texBattleMarkerPics[(int)EBattleMarkerPic.TapHereBox], m_commonElements.FontSmall, 24);

		// tap here messages for tutorial
		if (Game.SharedState.Side == ESide.Order && Game.SharedState.ShowSelectDifficulty && Game.SharedState.WonOrderMaps < 5)
		{
			m_tapDifficultyMessage = new TapHereMessage(this, m_texBattleMarkerPics[(int)EBattleMarkerPic.TapHereBox], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapOnDifficulty"), 32);
			m_tapDifficultyMessage.FlipBubbleHorizontaly();
		}

		// The repair hint and the three start hints are created together, so UpdateWorld's null
		// check on m_tapRepairMessage covers all four.
		if (Game.SharedState.Side == ESide.Order)
		{
			m_tapRepairMessage = new TapHereMessage(this, m_texBattleMarkerPics[(int)EBattleMarkerPic.TapHereBox], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapOnSpell"), 32);
			m_tapRepairMessage.FlipBubbleHorizontaly();

			m_tapNormalStartMessage = new TapHereMessage(this, m_texBattleMarkerPics[(int)EBattleMarkerPic.TapHereBox], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapNormalStart"), 32);
			m_tapNormalStartMessage.FlipBubbleHorizontaly();

			m_tapBetterStartMessage = new TapHereMessage(this, m_texBattleMarkerPics[(int)EBattleMarkerPic.TapHereBox], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapBetterStart"), 32);
			m_tapBetterStartMessage.FlipBubbleHorizontaly();

			m_tapBestStartMessage = new TapHereMessage(this, m_texBattleMarkerPics[(int)EBattleMarkerPic.TapHereBox], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapBestStart"), 32);
			m_tapBestStartMessage.FlipBubbleHorizontaly();
		}

		// choice messages
		m_dialogConfirmQuit = new ChoiceBox(this, m_commonElements,
			480 * FixNoStretch, 120 * FixNoStretch, m_commonElements.m_texBtnEmpty[5], m_commonElements.m_texBtnX, 36,
			Game.SharedState.Texts.GetText("Quitting"), Game.SharedState.Texts.GetText("DoYouReallyWantToQuit"), Game.SharedState.Texts.GetText("Yep"), Game.SharedState.Texts.GetText("Nop"));
		
		// The quit dialog's X button is made fully transparent; the No choice closes the dialog
		// instead.
		m_dialogConfirmQuit.BtnClose.SetAlphaForAllStates(0);
		m_dialogConfirmQuit.BtnChoice1.OnClickEvent += OnConfirmQuitButtonClick;
		m_dialogConfirmQuit.BtnChoice2.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_dialogConfirmQuit.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		m_dialogConfirmQuit.Fragile = true;

		// special offer panel
		m_oneTimeOfferPanel = new OneTimeOfferPanel(this, m_commonElements, m_sharedPanels.SharedPanelsElements, m_texMentorPic, 16);
		m_oneTimeOfferPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_oneTimeOfferPanel.BtnClose.ClickSound = m_sndMenuClick;
		m_oneTimeOfferPanel.BtnBuyDiamonds.ClickSound = m_sndMenuClick;
		// PanelCloseRequested lets the offer panel close itself through the same shared handler as
		// its X button.
		m_oneTimeOfferPanel.PanelCloseRequested += m_sharedPanels.OnPanelCloseButtonClick;

		// options panel
		m_optionsPanel = new OptionsPanel(this, m_commonElements, m_loginPanelElements, 20);
		m_optionsPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_optionsPanel.BtnClose.ClickSound = m_sndMenuClick;

		m_optionsPanel.BtnPrivacyPolicy.OnClickEvent += OnPrivacyPolicyClick;

		m_optionsPanel.BtnTermsOfService.OnClickEvent += OnTermsOfServiceClick;

		m_optionsPanel.BtnConnectFacebook.OnClickEvent += OnLoginWithFacebookClick;
		m_optionsPanel.BtnConnectTwitter.OnClickEvent += OnLoginWithTwitterClick;

		m_optionsPanel.BtnAbout.OnClickEvent += OnAboutClick;

		m_optionsPanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;

		m_optionsPanel.PlayerNameChangeClick += OnPlayerNameChangeClick;
		
		// These are static events, so they are removed again in CleanupWorld; otherwise they would
		// keep calling into this stage after it is gone.
		Prime31.TwitterManager.loginSucceededEvent += OnTwitterConnected;
		Prime31.TwitterManager.loginFailedEvent += OnTwitterFailed;

		// 1 is EDepth.D01_BattleMap.
		m_battleMap = new BattleMap(this, 
			m_sharedPanels.CurrencyBoxes.RelatedButtons, m_campaignMapButtons.RelatedButtons, 
			m_commonElements.FontSmall, m_sndMenuClick, 
			m_texBattleMap, m_texBattleMarkerPics, 1);

		m_battleMap.BattleButtons.OnClickEvent += OnBattleButtonClick;


		// helper
		m_helper = new Helper(world, this, m_commonElements.m_texContextHelp, m_sndContextHelpPopup, m_commonElements.FontSmall, 39);

		
		// fade and extra sprites
		Rectangle2D fadeRectangle2D = world.Rectangles.Create();
		fadeRectangle2D.ResizeToFullScreen();
		fadeRectangle2D.Alpha = 0;
		fadeRectangle2D.Depth = (int)EDepth.D19_Fade;

		m_fade = new Fade(fadeRectangle2D);
		m_fade.FinishedEvent += OnFadeFinished;
		UpdateEvent += m_fade.Update;

		// special offer button
		m_oneTimeOfferTimer = new OneTimeOfferTimer(this, m_fade, m_panelManager, 
			m_sharedPanels.CurrencyBoxes.RelatedButtons, m_commonElements.FontMain, m_texBtnMentor, m_sharedPanels.SharedPanelsElements.m_texSpecialOfferTimerBox, (int)EDepth.D02_CampaignMapButtons);

		m_oneTimeOfferTimer.Button.OnClickEvent += OnOneTimeOfferTimerButtonClicked;
		m_oneTimeOfferTimer.Button.ClickSound = m_sndMenuClick;

		// Drops a leftover Impossible difficulty if this side's last battle is not completed,
		// before the missions panel shows its text.
		UpdateDifficultyLevel();

		// Difficulty is set to -1 on the map; the chosen level stays in LastDifficulty.
		Game.SharedState.Difficulty = -1;

		Game.MainServerCommunications.CheckFacebookIDandEmail();

		Wrappers.OnPageView("CampaignMap");

		Wrappers.OnInsightCenterPushesEnabled(true);
		Wrappers.OnInsightCenterGlobalNotificationsEnabled(SharedState.NotificationsEnabled);

		// The fade-in starts only after every handler is wired. The action is still Nothing, so
		// its end loads nothing, and the per-frame checks wait for m_fade.IsDone().
		m_fade.StartFading(SharedState.Side, Fade.Type.FadeIn);

		// On iPhone, if Facebook publishing is already possible but was never rewarded, the reward
		// is given here without a login click.
		if (Platform.IsUnityIPhone && Game.MainServerCommunications.CanPublishOnFacebook() && !Game.SharedState.FacebookLoginRewarded)
		{
			OnFacebookConnected(); // connected implicitly
		}
		
		// A location refresh is requested on every map entry.
		Game.DeviceLocationRefresher.LocationRefreshEnded += OnDeviceLocationRefreshEnded;
		Game.DeviceLocationRefresher.TryStartLocationRefresh((FixedPoint) 0);
	}

	/// <summary>
	/// Only a location that differs from the one before the refresh is sent to the server.
	/// </summary>
	void OnDeviceLocationRefreshEnded(Location location, ERefreshedLocationState refreshedLocationState)
	{
		if(refreshedLocationState == ERefreshedLocationState.DifferentThanBeforeRefresh)
		{
			Game.MainServerCommunications.SendLocationMessage();
		}
	}

	/// <summary>
	/// The website and support buttons open the same address.
	/// </summary>
	void OnWebsiteClick(object sender, EventArgs e)
	{
		Application.OpenURL("http://www.gamemaker.example/");
	}

	void OnSupportClick(object sender, EventArgs e)
	{
		Application.OpenURL("http://www.gamemaker.example/");
	}

	protected void OnPrivacyPolicyClick(object sender, EventArgs e)
	{
		m_panelManager.ShowPanel(m_systemInfoPrivacyPolicy);
	}

	protected void OnTermsOfServiceClick(object sender, EventArgs e)
	{
		m_panelManager.ShowPanel(m_systemInfoTermsOfService);
	}

	/// <summary>
	/// Unlike the singleplayer and tutorial fades, this one also clears m_bAllowMapButtons, so the
	/// map buttons stay hidden while the multiplayer level loads.
	/// </summary>
	protected void OnFadeToPlayMultiplayer(object sender, EventArgs e)
	{
		Game.SoundPlayer.PlayOneShot(m_sndPlayGame);

		m_bAllowMapButtons = false;
		m_panelManager.PushCurrentPanelByItself();
		m_eOnFadeFinishAction = EOnFadeFinishAction.Multiplayer;
		StartFadingOutWithLoading(Game.SharedState.Side);
	}

	public override void CleanupWorld(World world)
	{
		Prime31.TwitterManager.loginSucceededEvent -= OnTwitterConnected;
		Prime31.TwitterManager.loginFailedEvent -= OnTwitterFailed;

		base.CleanupWorld(world);
	}

	/// <summary>
	/// Turns each UTF-16 char of the input into four hex digits joined by single spaces, e.g. "Ab"
	/// gives "0041 0062" on a little-endian machine; an empty input returns an empty string.
	/// </summary>
	protected string DecodeUTF8String(string strUTF8)
	{
		string strASCII = string.Empty;

		byte[] rawData = GetBytes(strUTF8);

		// rawData has exactly two bytes per char, so Length / 2 is the char count.
		for (int i = 0; i < rawData.Length / 2; i++)
		{
			if (strASCII.Length > 0)
			{
				strASCII += " ";
			}
			// Byte i*2+1 is printed first; on a little-endian machine that is the high byte, so
			// each group reads as the char's code.
			strASCII += string.Format("{0:X2}{1:X2}", rawData[i * 2 + 1], rawData[i * 2]);
		}

		return strASCII;
	}

	/// <summary>
	/// Copies the chars as raw memory, two bytes each in the machine's byte order; no text encoding
	/// is applied.
	/// </summary>
	static byte[] GetBytes(string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}

	/// <summary>
	/// Reverses GetBytes: each pair of bytes becomes one char in the machine's byte order.
	/// </summary>
	static string GetString(byte[] bytes)
	{
		char[] chars = new char[bytes.Length / sizeof(char)];
		Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
		return new string(chars);
	}

	/// <summary>
	/// LastVersionCheckTime holds DateTime.ToBinary of the last time the notice was shown, and 0
	/// means never. The notice appears only when the server reports a newer version and either it
	/// was never shown or more than NewVersionAvailableMessageCooldown seconds have passed, e.g.
	/// with a 3600 cooldown, a notice shown 7200 seconds earlier may show again.
	/// </summary>
	protected void CheckForNewVersion()
	{

		DateTime lastMessageTime = System.DateTime.FromBinary(Game.SharedState.LastVersionCheckTime);
		double elapsedSecondsFromLastMessage = (System.DateTime.Now.Subtract(lastMessageTime)).TotalSeconds;
		bool displayMessage =
			(elapsedSecondsFromLastMessage > Global.Consts.NewVersionAvailableMessageCooldown) ||
			(Game.SharedState.LastVersionCheckTime == 0);

		if (Game.MainServerCommunications.IsNewVersionAvailable())
		{
			if (displayMessage)
			{
				// The box is built anew each time it is shown and kept in a field so UpdateWorld
				// can tick it.
				m_messageNewVersionIsAvailable = new MessageBox(this, m_commonElements,
					360 * FixNoStretch, 120 * FixNoStretch, m_commonElements.m_texBtnEmpty[5], m_commonElements.m_texBtnX, 36,
					Game.SharedState.Texts.GetText("NewVersion"), Game.SharedState.Texts.GetText("NewVersionIsAvailable"), Game.SharedState.Texts.GetText("Update"));

				m_messageNewVersionIsAvailable.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
				m_messageNewVersionIsAvailable.BtnClose.ClickSound = m_sndMenuClick;
				m_messageNewVersionIsAvailable.BtnConfirm.OnClickEvent += OnNewVersionButtonClick;
				m_messageNewVersionIsAvailable.BtnConfirm.ClickSound = m_sndMenuClick;

				m_panelManager.ShowPanel(m_messageNewVersionIsAvailable);
				OnShowPanel(this, null);

				// The timestamp changes only when the notice is actually shown, so a check inside
				// the cooldown leaves it alone.
				Game.SharedState.LastVersionCheckTime = DateTime.Now.ToBinary();
			}
		}
	}

	/// <summary>
	/// The times and day count are stored in the panel and read back by
	/// OnDailyRewardConfirmButtonClick, so nothing is granted or recorded until that button is
	/// clicked.
	/// </summary>
	protected void CreateAndShowDailyRewardPanel( System.DateTime currentTime, System.DateTime serverTimeNew, int nDaysCompleted )
	{
		m_dailyRewardPanel = new DailyRewardPanel(this, m_commonElements, m_dailyRewardPanelElements, 20, currentTime, serverTimeNew, nDaysCompleted);

		m_dailyRewardPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_dailyRewardPanel.BtnClose.ClickSound = m_sndMenuClick;
		m_dailyRewardPanel.BtnGreat.OnClickEvent += OnDailyRewardConfirmButtonClick;
		m_dailyRewardPanel.BtnGreat.ClickSound = m_sharedPanels.SharedPanelsElements.m_sndGoldReward;

		m_panelManager.ShowPanel(m_dailyRewardPanel);
		OnShowPanel(this, null);
	}

	/// <summary>
	/// Decides in priority order. With no recorded local start, it records day 0 and gives nothing.
	/// With a day count still at 0, it offers a reward at once. Otherwise it needs 12 hours on the
	/// server or local clock. TimeSpan.MinValue marks an elapsed time that cannot be computed, and
	/// DateTime.MinValue marks an unset or unavailable time.
	/// </summary>
	EDailyRewardGiveAttemptResult TryToGiveDailyReward()
	{
		System.DateTime currentTime = System.DateTime.Now;

		System.DateTime rewardDayStartDateLocal = SharedState.DailyRewardStartLocalTime;
		// With no recorded local start the span is MinValue, whose TotalHours is hugely negative,
		// so it never passes the 12- or 48-hour tests.
		System.TimeSpan localTimePassed = (rewardDayStartDateLocal == System.DateTime.MinValue) ?
			System.TimeSpan.MinValue : (currentTime - rewardDayStartDateLocal);

		System.DateTime rewardDayStartDateServer = SharedState.DailyRewardStartServerTime;
		System.DateTime serverTimeNew = !Game.MainServerCommunications.HaveValidServerTime() ?
			System.DateTime.MinValue : Game.MainServerCommunications.GetServerTime();
		// A server span needs both a valid current server time and a recorded server start.
		System.TimeSpan serverTimePassed = (serverTimeNew == System.DateTime.MinValue) || (rewardDayStartDateServer == System.DateTime.MinValue) ?
			System.TimeSpan.MinValue : (serverTimeNew - rewardDayStartDateServer);

		bool bPlayedSeriouslySinceLastBonus = this.SharedState.PlayedSeriouslySinceLastBonus;

		EDailyRewardGiveAttemptResult eRewardGiveAttemptResult;
		if (IsFirstPlayTime())
		{
			// Day 0 is recorded with the current times, and the caller then stops checking, so the
			// first reward comes from the day-0 branch the next time the check runs.
			CompleteDailyRewardDay(currentTime, serverTimeNew, 0);
			eRewardGiveAttemptResult = EDailyRewardGiveAttemptResult.RewardCannotBeGiven;
		}
		else if (CanGiveSecondPlayTimeDailyReward())
		{
			// No time requirement applies here; the new count is 1 either way, since 0+1 is 1 and
			// a restart after more than 48 hours also gives 1.
			ShowDailyRewardPanelForNextMarathonDay(localTimePassed, currentTime, serverTimeNew);
			eRewardGiveAttemptResult = EDailyRewardGiveAttemptResult.RewardWasGiven;
		}
		else if (CanGiveRegularDailyReward(localTimePassed, serverTimePassed, bPlayedSeriouslySinceLastBonus))
		{
			ShowDailyRewardPanelForNextMarathonDay(localTimePassed, currentTime, serverTimeNew);
			eRewardGiveAttemptResult = EDailyRewardGiveAttemptResult.RewardWasGiven;
		}
		else
		{
			// Too little time has passed; the check repeats every idle frame, so crossing the
			// 12-hour mark during the session offers the reward then.
			eRewardGiveAttemptResult = EDailyRewardGiveAttemptResult.NeedToRepeatRewardCheckNextFrame;
		}

		return eRewardGiveAttemptResult;
	}

	bool IsFirstPlayTime()
	{
		return SharedState.DailyRewardStartLocalTime == System.DateTime.MinValue;
	}

	/// <summary>
	/// The recorded times become the base for the next 12- and 48-hour tests.
	/// </summary>
	void CompleteDailyRewardDay(System.DateTime currentTime, System.DateTime serverTime, int nDaysCompleted)
	{
		SharedState.DailyRewardStartLocalTime = currentTime;
		SharedState.DailyRewardStartServerTime = serverTime;
		SharedState.DailyRewardDaysCompleted = nDaysCompleted;
	}

	bool CanGiveSecondPlayTimeDailyReward()
	{
		return SharedState.DailyRewardDaysCompleted == 0;
	}

	void ShowDailyRewardPanelForNextMarathonDay(System.TimeSpan localTimePassed, System.DateTime currentTime, System.DateTime serverTimeNew)
	{
		int nDaysCompleted = CalculateNewDailyRewardDaysCompleted(localTimePassed);

		CreateAndShowDailyRewardPanel( currentTime, serverTimeNew, nDaysCompleted );
	}

	/// <summary>
	/// Example: with 2 days done and 30 hours since the last reward the result is 3; after 50
	/// hours, or with a count past DailyRewards.DayCount, it restarts at 1.
	/// </summary>
	int CalculateNewDailyRewardDaysCompleted(System.TimeSpan localTimePassed)
	{
		int nDaysCompleted = SharedState.DailyRewardDaysCompleted + 1;

		if (IsMarathonRestartNeeded(localTimePassed, nDaysCompleted))
		{
			nDaysCompleted = 1;
		}

		return nDaysCompleted;
	}

	bool IsMarathonRestartNeeded(System.TimeSpan localTimePassed, int nDaysCompleted)
	{
		// restart diamonds sequence if too many hours passed since previous good play session with diamond reward
		if (localTimePassed.TotalHours > 48.0)
		{
			return true;
		}

		// A finished streak wraps to day 1, e.g. with DayCount 5 the day after day 5 is day 1
		// again.
		if (nDaysCompleted > Global.Consts.DailyRewards.DayCount)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Either clock can grant the reward. Server time needs m_bServerTimeOk and a known span of at
	/// least 12 hours. Local time needs at least 12 hours and serious play since the last bonus,
	/// which the confirm handler clears.
	/// </summary>
	bool CanGiveRegularDailyReward(System.TimeSpan localTimePassed, System.TimeSpan serverTimePassed, bool bPlayedSeriouslySinceLastBonus)
	{
		// clock may be adjusted by user back and forth, so if server time is available, we use it (and ignore local time)
		bool bServerTimePassed12Hours = m_bServerTimeOk &&
			serverTimePassed != System.TimeSpan.MinValue && serverTimePassed.TotalHours >= 12.0;
		bool bLocalTimePassed12Hours = bPlayedSeriouslySinceLastBonus && localTimePassed.TotalHours >= 12.0;

		bool bCanGiveReward = bServerTimePassed12Hours || bLocalTimePassed12Hours;
		return bCanGiveReward;
	}

	/// <summary>
	/// Notifies through m_sharedPanels.RaiseOnShowPanelEvent rather than calling OnShowPanel
	/// directly.
	/// </summary>
	void ShowOneTimeOfferPanel()
	{
		m_panelManager.ShowPanel(m_oneTimeOfferPanel);
		m_sharedPanels.RaiseOnShowPanelEvent();
	}

	/// <summary>
	/// Runs every frame once the fade is done and while the reward message is not current; any
	/// non-null income status fills the shared reward message and shows it.
	/// </summary>
	protected void CheckForRewards()
	{
		if (m_fade.IsDone() && (m_panelManager.CurrentPanel != m_sharedPanels.MessageReward))
		{
			var incomeStatus = Game.GetIngameResourcesIncome();

			if (incomeStatus != null)
			{
				m_sharedPanels.MessageReward.Setup(incomeStatus);
				OnShowPanel(this, null);
				m_panelManager.ShowPanel(m_sharedPanels.MessageReward);
			}
		}
	}

	/// <summary>
	/// When a started offer's remaining time reaches zero, marks it ended once and also turns off
	/// this session's daily reward and version checks, e.g. an offer expiring mid-session stops a
	/// reward check that was still waiting for 12 hours.
	/// </summary>
	private void CheckForExistingOneTimeOfferEnd()
	{
		bool bOneTimeOfferEnded = this.SharedState.OneTimeOfferStarted && Game.SharedState.OneTimeOfferRemainingTime <= TimeSpan.Zero;
		if (bOneTimeOfferEnded && !this.SharedState.OneTimeOfferEnded)
		{
			this.SharedState.OneTimeOfferEnded = true;
			this.SharedState.CheckForRewards = false;
			this.SharedState.CheckForUpdates = false;
		}
	}

	/// <summary>
	/// Both checks wait for a finished fade, no current panel and no offer in progress; the version
	/// check is one-shot, and the reward check repeats until a decision is reached.
	/// </summary>
	protected void CheckForDailyRewardsAndUpdates()
	{
		bool bAreWeIdle = m_panelManager.CurrentPanel == null;

		if (m_fade.IsDone() && bAreWeIdle && !this.SharedState.OneTimeOfferInProgress)
		{
			// check for new updates
			if (this.SharedState.CheckForUpdates)
			{
				CheckForNewVersion();
				this.SharedState.CheckForUpdates = false;
			}

			if (this.SharedState.CheckForRewards)
			{
				// give daily reward
				EDailyRewardGiveAttemptResult eRewardGiveAttemptResult = TryToGiveDailyReward();
				
				// if reward decision can be taken now, disable check for rewards forever
				if (eRewardGiveAttemptResult != EDailyRewardGiveAttemptResult.NeedToRepeatRewardCheckNextFrame)
				{
					this.SharedState.CheckForRewards = false;
				}
			}

			
		}
	}

	/// <summary>
	/// Once server time is OK this also fills in a missing daily reward server start, so a streak
	/// begun without server time can later be measured by the server clock.
	/// </summary>
	void CheckForServerTimeAvailability(FixedPoint fDeltaTime)
	{
		// Check for server time availability periodically, until it is available.
		if (!m_bServerTimeOk && m_phaseServerTimeAvailabilityCheck.IncrementCycled(fDeltaTime, Global.Consts.Campaign.ServerTimeCheckPeriod))
		{
			m_bServerTimeOk = Game.MainServerCommunications.HaveValidServerTime();
		}

		// As soon as server time is available, save it as the daily reward start server time, if none is set yet.
		if (m_bServerTimeOk && this.SharedState.DailyRewardStartServerTime == System.DateTime.MinValue)
		{
			this.SharedState.DailyRewardStartServerTime = Game.MainServerCommunications.GetServerTime();
		}
	}

	/// <summary>
	/// A start records the local time and side before the panel is shown; whether or not it starts,
	/// the check is not repeated in this stage.
	/// </summary>
	private void CheckForNewOneTimeOfferStart()
	{
		if (m_bCheckForOneTimeOfferStart && m_fade.IsDone())
		{
			if(CanStartNewOneTimeOffer())
			{
				this.SharedState.OneTimeOfferStartLocalTime = System.DateTime.Now;
				this.SharedState.OneTimeOfferStartSide = Game.SharedState.Side;
				ShowOneTimeOfferPanel();
			}

			m_bCheckForOneTimeOfferStart = false;
		}
	}

	/// <summary>
	/// An offer may start only if none was started before, no daily reward was confirmed in this
	/// stage, and diamonds are at most DiamondMinCountToTriggerOffer, e.g. with that limit at 10,
	/// 10 diamonds qualify and 11 do not.
	/// </summary>
	bool CanStartNewOneTimeOffer()
	{
		bool bAreDiamondsLeftNotTooMuch = (Game.SharedState.PlayerDiamonds.Get() <= Global.Consts.OneTimeOffers.DiamondMinCountToTriggerOffer);
		return !(Game.SharedState.OneTimeOfferStarted || m_bDailyRewardWasGiven) && bAreDiamondsLeftNotTooMuch;
	}

	/// <summary>
	/// Hit box is centred on the entity and scaled by the CurrencyBox sensitivity multipliers, e.g.
	/// a 100x40 bar with multipliers 1.5 and 2 accepts the stylus within 75 horizontally and 40
	/// vertically, with the edge itself missing. On a hit the help shows 70*FixY from the centre
	/// and both button groups are reset and put in ClickAndMiss.
	/// </summary>
	protected void CheckHelperForCurrencyBoxEntity(Entity2D entity, EHelper eHelper)
	{
		FixedPoint fHalfWidth = entity.Width * 0.5f * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult;
		FixedPoint fHalfHeight = entity.Height * 0.5f * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult;
		FixedVector2 vecHelperDistance, vecHelperPos;

		FixedVector2 vecEntityCenterPos = entity.CenterPos;
		vecHelperDistance = new FixedVector2(MathFixed.Abs(vecEntityCenterPos.x - Game.Stylus.PosX), MathFixed.Abs(entity.CenterPos.y - Game.Stylus.PosY));
		if (vecHelperDistance.x < fHalfWidth && vecHelperDistance.y < fHalfHeight)
		{
			vecHelperPos = entity.CenterPos + new FixedVector2(0, 70 * FixY);
			Helper.Show(new Helper.HelperStrings(Game.SharedState.Texts, SharedState.Side, eHelper), vecHelperPos, true);
			m_sharedPanels.CurrencyBoxes.RelatedButtons.Reset();
			m_sharedPanels.CurrencyBoxes.RelatedButtons.ClickAndMiss = true;
			m_battleMap.BattleButtons.Reset();
			m_battleMap.BattleButtons.ClickAndMiss = true;
		}
	}

	/// <summary>
	/// Long-press detector. A press that stays within DoubleTap.ActivationDistance of its start and
	/// lasts past ItemHoldDuration checks powerups and the gold and diamond bars once, on the frame
	/// the threshold is crossed. The star bar is checked instead when any press ends.
	/// </summary>
	protected void UpdateHelper(FixedPoint fDeltaTime)
	{
		if (Game.Stylus.IsDown)
		{
			// First frame of a new press: hide any help and record the start point.
			if (m_fStylusDownTime == 0)
			{
				if (Helper.Visible)
				{
					Helper.Hide();
				}

				m_vStylusDownPos = new Vector2(Game.Stylus.PosX, Game.Stylus.PosY);
			}

			// Comparing before and after the increment fires only on the crossing frame, e.g. with
			// a 0.5 s hold and 0.2 s frames the time goes 0.2, 0.4, 0.6 and the check runs once,
			// at 0.6.
			bool bStylusDownTimeWasAboveItemHoldDuration = m_fStylusDownTime > Global.Consts.UI.Helper.ItemHoldDuration;

			m_fStylusDownTime += fDeltaTime;

			bool bStylusDownTimeIsAboveItemHoldDuration = m_fStylusDownTime > Global.Consts.UI.Helper.ItemHoldDuration;
			if (!bStylusDownTimeWasAboveItemHoldDuration)
			{
				if (bStylusDownTimeIsAboveItemHoldDuration)
				{
					FixedVector2 vecHelperPositionNew = new Vector2(Game.Stylus.PosX, Game.Stylus.PosY);
					FixedPoint fHelperPositionDelta = (vecHelperPositionNew - m_vStylusDownPos).Magnitude();

					// A press that moved too far counts as a drag and shows no help.
					if (fHelperPositionDelta < Global.Consts.UI.DoubleTap.ActivationDistance * FixNoStretch)
					{
						// powerups panel
						CheckHelperForPowerups(m_sharedPanels.PowerupsPanelForCampaign);
						CheckHelperForPowerups(m_sharedPanels.PowerupsPanelForMultiplayer);

						CheckHelperForCurrencyBoxEntity(m_sharedPanels.CurrencyBoxes.SpriteGoldBar, EHelper.Gold);

						CheckHelperForCurrencyBoxEntity(m_sharedPanels.CurrencyBoxes.SpriteDiamondBar, EHelper.Diamonds);
					}
				}
			}
		}
		else
		{
			// check stars bar help after release
			if (m_fStylusDownTime != 0)
			{
				CheckHelperForCurrencyBoxEntity(m_sharedPanels.CurrencyBoxes.SpriteStarBar, EHelper.Stars);
			}

			// Reset so the next press is seen as new.
			m_fStylusDownTime = 0.0f;
		}

		m_helper.Update(fDeltaTime);
	}

	/// <summary>
	/// Skips a panel that is hidden or whose buttons are already in ClickAndMiss, so help shows at
	/// most once until that flag is cleared. The button's FloatValue indexes the panel's Powerups,
	/// and help is placed -60*FixY from its centre.
	/// </summary>
	protected void CheckHelperForPowerups(PowerupsPanel powerupsPanel)
	{
		if (powerupsPanel.Visible && !powerupsPanel.PowerupButtons.ClickAndMiss)
		{
			Button button = powerupsPanel.PowerupButtons.FindButtonAtPoint(Game.Stylus.PosX, Game.Stylus.PosY);
			if (button != null)
			{
				Powerup powerup = powerupsPanel.Powerups[(int)button.FloatValue];
				FixedVector2 helperPos = button.Entity.CenterPos + new FixedVector2(0, -60 * FixY);
				Helper.Show(new Helper.HelperStrings(Game.SharedState.Texts, SharedState.Side, powerup.EMarketItem), helperPos, true);
				powerupsPanel.PowerupButtons.Reset();
				powerupsPanel.PowerupButtons.ClickAndMiss = true;
			}
		}
	}

	/// <summary>
	/// nDay is zero-based here: 0 to 3 give the four gold amounts, and any other value, including a
	/// negative one, gives the diamond amount, e.g. 4 gives DayFiveDiamonds.
	/// </summary>
	static public int GetDailyRewardSum(int nDay)
	{
		switch (nDay)
		{
			case 0:
				return Global.Consts.DailyRewards.DayOneGold;
			case 1:
				return Global.Consts.DailyRewards.DayTwoGold;
			case 2:
				return Global.Consts.DailyRewards.DayThreeGold;
			case 3:
				return Global.Consts.DailyRewards.DayFourGold;
			default:
				return Global.Consts.DailyRewards.DayFiveDiamonds;
		}
	}

	/// <summary>
	/// nDay is one-based, so 1 reads index 0 (DayOneGold). The currency is picked separately by
	/// comparing nDay with DiamondsDayNum, so the amount comes from GetDailyRewardSum and the
	/// currency from that constant.
	/// </summary>
	protected void GiveDailyReward(int nDay)
	{
		int sum = GetDailyRewardSum(nDay - 1);

		if (nDay > Global.Consts.DailyRewards.DiamondsDayNum)
		{
			Game.SharedState.PlayerDiamonds.Inc(sum);

			Wrappers.OnEarningGameCurrency(sum, true);

			Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Daily", "Day " + nDay, sum, "Diamonds");
		}
		else
		{
			Game.SharedState.PlayerGold.Inc(sum);
			
			Wrappers.OnEarningGameCurrency(sum, false);

			Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Daily", "Day " + nDay, sum, "Gold");
		}
	}

	/// <summary>
	/// Returns early unless publishing is possible. The gold and diamond bonus is given once,
	/// guarded by FacebookLoginRewarded, while on device builds the options panel update and the ID
	/// and email check run on every call.
	/// </summary>
	protected void OnFacebookConnected()
	{
		if (!Game.MainServerCommunications.CanPublishOnFacebook())
		{
			return;
		}
		if (!Game.SharedState.FacebookLoginRewarded)
		{
			Game.SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.FacebookLoginGold);

			Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginGold, false);
			Game.SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.FacebookLoginDiamonds);

			Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginDiamonds, true);

			Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginGold, "Gold");
			Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginDiamonds, "Diamonds");

			Game.SharedState.FacebookLoginRewarded = true;
			Game.SoundPlayer.PlayOneShot(m_sharedPanels.SharedPanelsElements.m_sndGoldReward);
		}

		if (Platform.IsUnityAndroid || Platform.IsUnityIPhone)
		{
			if (!Platform.IsUnityEditor)
			{
				m_optionsPanel.ConnectedToFacebook = true;
				m_optionsPanel.UpdateConnectionButtons();
				Game.MainServerCommunications.CheckFacebookIDandEmail();
			}
		}

		Wrappers.OnFacebookConnected();
	}

	/// <summary>
	/// Reached from the static login event; the follow call runs on every login, but the bonus only
	/// once, guarded by TwitterLoginRewarded.
	/// </summary>
	protected void OnTwitterConnected(string username)
	{
		Game.FollowTalriTecOnTwitter();

		if (!Game.SharedState.TwitterLoginRewarded)
		{
			Game.SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.TwitterLoginGold);
			Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginGold, false);

			Game.SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.TwitterLoginDiamonds);
			Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginDiamonds, true);

			Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginGold, "Gold");
			Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginDiamonds, "Diamonds");

			Game.SharedState.TwitterLoginRewarded = true;
			Game.SoundPlayer.PlayOneShot(m_sharedPanels.SharedPanelsElements.m_sndGoldReward);
		}

		if (Platform.IsUnityAndroid || Platform.IsUnityIPhone)
		{
			if (!Platform.IsUnityEditor)
			{
				m_optionsPanel.ConnectedToTwitter = true;
				m_optionsPanel.UpdateConnectionButtons();
			}
		}

		Wrappers.OnTwitterConnected();
	}

	protected void OnTwitterFailed(string strError)
	{
		Wrappers.OnShowToast( strError );
	}

	/// <summary>
	/// Acts only on Android or iPhone device builds outside the editor, and only when publishing is
	/// not yet possible; OnFacebookConnected is passed as the completion callback.
	/// </summary>
	protected void OnLoginWithFacebookClick(object sender, EventArgs e)
	{
		if (Platform.IsUnityAndroid || Platform.IsUnityIPhone)
		{
			if (!Platform.IsUnityEditor)
			{
				if (!Game.MainServerCommunications.CanPublishOnFacebook())
				{
					Game.MainServerCommunications.ConnectToFacebook(OnFacebookConnected);
				}
			}
		}
	}

	/// <summary>
	/// Opens the login dialog only if the network check passes and no login exists; success arrives
	/// through OnTwitterConnected.
	/// </summary>
	protected void OnLoginWithTwitterClick(object sender, EventArgs e)
	{
		if (Network.EnsureIsReachable(Game))
		{
			if (!Game.TwitterWrapper.isLoggedIn())
			{
				Game.TwitterWrapper.showLoginDialog();
			}
		}
	}

	void OnPlayerNameChangeClick(object sender, EventArgs e)
	{
		m_sharedPanels.ShowPlayerNameDialog();
	}

	void OnAboutClick(object sender, EventArgs e)
	{
		m_panelManager.ShowPanel(m_aboutGamePanel);
	}

	protected void OnAchievementsButtonClick(object sender, EventArgs e)
	{
		m_panelManager.ShowPanel(m_achievementsPanel);
		OnShowPanel(this, null);
	}

	/// <summary>
	/// The timer button does nothing while the offer panel is already current.
	/// </summary>
	private void OnOneTimeOfferTimerButtonClicked(object sender, EventArgs e)
	{
		if (m_panelManager.CurrentPanel != m_oneTimeOfferPanel)
		{
			ShowOneTimeOfferPanel();
		}
	}

	protected void OnOptionsButtonClick(object sender, EventArgs e)
	{
		m_panelManager.ShowPanel(m_optionsPanel);
		OnShowPanel(this, null);
	}

	/// <summary>
	/// The only place a daily reward is granted. It pays for the day count the panel was built with
	/// and records it with the times captured then. It clears serious play, so the local clock
	/// needs new play before the next reward, and it blocks a one-time offer.
	/// </summary>
	protected void OnDailyRewardConfirmButtonClick(object sender, System.EventArgs e)
	{
		GiveDailyReward(m_dailyRewardPanel.DaysCompleted);
		CompleteDailyRewardDay(m_dailyRewardPanel.RewardDayCompletionCurrentTime, m_dailyRewardPanel.RewardDayCompletionServerTimeNew, m_dailyRewardPanel.DaysCompleted);
		SharedState.PlayedSeriouslySinceLastBonus = false;

		m_bDailyRewardWasGiven = true;

		m_panelManager.CloseCurrentPanel();
	}

	protected void OnNewVersionButtonClick(object sender, EventArgs e)
	{
		Application.OpenURL(Game.MainServerCommunications.GetNewVersionURL());
		m_panelManager.CloseCurrentPanel();
	}

	/// <summary>
	/// Cycles LastDifficulty through the enum, wrapping to 0 once the next value would reach MAX,
	/// and turns off the difficulty hint.
	/// </summary>
	protected void OnDifficultyButtonClick(object sender, EventArgs e)
	{
		SharedState gameSharedState = Game.SharedState;

		Game.SharedState.ShowSelectDifficulty = false;

		gameSharedState.LastDifficulty = (EDifficulty)(((int)gameSharedState.LastDifficulty + 1) >= (int)EDifficulty.MAX ? 0 : (int)gameSharedState.LastDifficulty + 1);

		UpdateDifficultyLevel();
	}

	protected void UpdateDifficultyLevel()
	{
		SharedState gameSharedState = Game.SharedState;

		// Impossible is kept only when the last battle of the current side was completed.
		bool bCompletedLastBattle = gameSharedState.Side != ESide.Order ? gameSharedState.CompletedLastChaosBattle : gameSharedState.CompletedLastOrderBattle;

		// e.g. Impossible with this side's last battle not completed becomes Easy, so cycling onto
		// Impossible from the difficulty button lands on Easy.
		if ((gameSharedState.LastDifficulty == EDifficulty.Impossible) && !bCompletedLastBattle)
		{
			gameSharedState.LastDifficulty = EDifficulty.Easy;
		}		

		m_missionsPanel.UpdateDifficultyText();
	}

	/// <summary>
	/// m_eOnFadeFinishAction is left as it is, so the fade-out loads nothing; QuitAfterOneSecond
	/// handles the exit.
	/// </summary>
	protected void OnConfirmQuitButtonClick(object sender, EventArgs e)
	{
		m_panelManager.PushCurrentPanelByItself();
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
		m_sharedPanels.QuittingGame = true;
		Game.QuitAfterOneSecond();
	}

	/// <summary>
	/// Back-button entry point: acts as a close click on the shared panels.
	/// </summary>
	public void ClickBackButton()
	{
		m_sharedPanels.OnPanelCloseButtonClick(this, null);
	}

	/// <summary>
	/// Puts the given side's loading picture above the fade, fades out on the player's current
	/// side, and creates the loading text and logo at D21_Topmost; UpdateWorld ties their alpha to
	/// the fade's visual phase. When side differs from the current one, the font comes from the
	/// other side's elements.
	/// </summary>
	protected void StartFadingOutWithLoading(ESide side)
	{
		bool bOrder = side == ESide.Order;
		bool bOtherSide = side != Game.SharedState.Side;
		FastTexture texFade = bOrder ? m_texLoadingOrder : m_texLoadingChaos;
		m_fade.SetFadeTexture(Game.World, texFade, false, true, (int)EDepth.D20_AboveFade);
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
		AngelFont textLoadingFont = bOtherSide ? m_otherSideCommonElements.FontSmall : m_commonElements.FontSmall;
		m_textLoading = Global.Helper.CreateLoadingText(Game.World, SharedState.Texts, textLoadingFont, side, 0, (int)EDepth.D21_Topmost);

		m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo(Game.World, m_texBattleTowersLogo, 0, (int)EDepth.D21_Topmost);
		m_spriteBattleTowersLogo.Alpha = 0;
	}

	/// <summary>
	/// The first Order map (index 0) skips the powerups panel and starts a normal game at once;
	/// every other mission opens the campaign powerups panel.
	/// </summary>
	protected void OnMissionAccepted(object sender, EventArgs e)
	{
		m_sharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();

		if (Game.SharedState.Side == ESide.Order && Game.SharedState.MapNumber == 0)
		{
			m_sharedPanels.OnNormalStartButtonClick(this, null);
		}
		else
		{
			m_panelManager.ShowPanel(m_sharedPanels.PowerupsPanelForCampaign);
		}
	}

	/// <summary>
	/// Saves time spent on the map, the map number and the next stage name, writes shared state,
	/// then loads the scene, e.g. the Order side with battle 3 loads "StoryOrderMap3" and sets
	/// NextStageName to "GameplayOrder".
	/// </summary>
	protected void LoadSingleplayerLevel()
	{
		Game.MusicPlayer.clip = m_musicPause;
		Game.MusicPlayer.Play();
		Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
		Game.SharedState.MapNumber = m_nSelectedBattle;
		Game.SharedState.NextStageName = "Gameplay" + Game.SharedState.Side;
		Game.WriteSharedState();
		Game.LoadLevel("Story" + Game.SharedState.Side + "Map" + m_nSelectedBattle);
	}

	/// <summary>
	/// Multiplayer always uses Battle1; music and loading are left to Game.LoadMultiplayerLevel.
	/// </summary>
	private void LoadMultiplayerLevel()
	{
		m_nSelectedBattle = (int)EMultiplayerMap.Battle1;
		SharedState.MapNumber = m_nSelectedBattle;
		Game.LoadMultiplayerLevel(m_musicPause);
	}


	/// <summary>
	/// Loads "Tutorial" + side + "Map" with map number 0; here it is reached only through the Order
	/// side's replay prompt.
	/// </summary>
	protected void LoadTutorialLevel()
	{
		Game.MusicPlayer.clip = m_musicPause;
		Game.MusicPlayer.Play();
		SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
		SharedState.MapNumber = 0;
		SharedState.NextStageName = "Tutorial" + SharedState.Side;
		Game.WriteSharedState();
		Game.LoadLevel("Tutorial" + SharedState.Side + "Map");
	}

	/// <summary>
	/// On success the result object is logged; an error gets no action.
	/// </summary>
	void completionHandler(string error, object result)
	{
		if (error != null)
		{
		}
		else
		{
			Prime31.Utils.logObject(result);
		}
	}

	/// <summary>
	/// The loading screen is built for the new side before Side changes, so
	/// StartFadingOutWithLoading sees them differ and uses the other side's font, while the fade
	/// itself still uses the old side. Side is switched afterwards so that ChangeSides loads the
	/// new side's map.
	/// </summary>
	protected void OnChangeSide(object sender, EventArgs e)
	{
		OnShowPanel(this, null);

		m_eOnFadeFinishAction = EOnFadeFinishAction.ChangeSides;

		ESide newSide = ItemDataManager.GetEnemySide(Game.SharedState.Side);
		StartFadingOutWithLoading(newSide);
		Game.SharedState.Side = newSide;
	}

	/// <summary>
	/// Runs when the fade ends, with Side already switched, e.g. a Side of Chaos loads
	/// "CampaignMapChaos".
	/// </summary>
	protected void ChangeSides()
	{
		Game.SharedState.NextStageName = "CampaignMap" + Game.SharedState.Side;
		Game.WriteSharedState();
		Game.LoadLevel("CampaignMap" + Game.SharedState.Side);
	}

	/// <summary>
	/// Only NeedToRepeatRewardCheckNextFrame keeps SharedState.CheckForRewards set.
	/// </summary>
	enum EDailyRewardGiveAttemptResult
	{
		RewardCannotBeGiven,
		RewardWasGiven,
		NeedToRepeatRewardCheckNextFrame
	};

	/// <summary>
	/// Nothing, the value during the opening fade-in and the quit fade, falls through the switch.
	/// Every level load except a side change first sends a progress update.
	/// </summary>
	protected void OnFadeFinished(object sender, EventArgs e)
	{
		switch (m_eOnFadeFinishAction)
		{
			case EOnFadeFinishAction.Singleplayer:
				Game.MainServerCommunications.SendProgressUpdate();
				LoadSingleplayerLevel();
			break;
			case EOnFadeFinishAction.Multiplayer:
				Game.MainServerCommunications.SendProgressUpdate();
				LoadMultiplayerLevel();
			break;
			case EOnFadeFinishAction.ChangeSides:
				ChangeSides();
			break;
			case EOnFadeFinishAction.Tutorial:
				Game.MainServerCommunications.SendProgressUpdate();
				LoadTutorialLevel();
			break;
		}
	}

	/// <summary>
	/// Also turns off insight pushes and notifications, which SetupWorld turns on again on the next
	/// map entry.
	/// </summary>
	protected void OnReplayTutorialConfirmClick(object sender, EventArgs e)
	{
		Game.SoundPlayer.PlayOneShot(m_sndPlayGame);
		m_panelManager.PushCurrentPanelByItself();
		m_eOnFadeFinishAction = EOnFadeFinishAction.Tutorial;

		Wrappers.OnInsightCenterPushesEnabled(false);
		Wrappers.OnInsightCenterGlobalNotificationsEnabled(false);

		StartFadingOutWithLoading(ESide.Order); // Order tutorial only
	}

	/// <summary>
	/// Detaching the singleplayer fade handler before attaching the multiplayer one leaves exactly
	/// one handler on the shared event; the GameType check stops repeated clicks from attaching it
	/// twice.
	/// </summary>
	protected void OnWishToPlayMultiplayer(object sender, EventArgs e)
	{
		if (this.Game.SharedState.GameType != EGameType.Multiplayer)
		{
			m_sharedPanels.OnFadeEvent -= OnFadeToStartSingleplayer;
			m_sharedPanels.OnFadeEvent += OnFadeToPlayMultiplayer;
			this.Game.SharedState.MapNumber = (int)EMultiplayerMap.Battle1;
			this.Game.SharedState.GameType = EGameType.Multiplayer;
			this.Game.MainServerCommunications.RequestUpdateActionServerInfo();
		}

        m_sharedPanels.PowerupsPanelForMultiplayer.UpdatePowerupTimers();

        this.Game.GlobalScoreTracker.StartRefreshingCountriesWithScores();

        // When Global.Defines.IsBattleTowers1 is set, the multiplayer powerups panel is shown,
        // otherwise the battle panel.
        m_panelManager.ShowPanel(Global.Defines.IsBattleTowers1 ? m_sharedPanels.PowerupsPanelForMultiplayer : (Panel)m_sharedPanels.BattlePanel);
        OnShowPanel(this, null);
    }

	/// <summary>
	/// args must be ButtonSelectedEventArgs, and the button's FloatValue is its battle number. The
	/// AI shop level is number/5 on Chaos and (number-1)/5 on Order, so button 5 gives 1 on Chaos
	/// and 0 on Order, and button 6 gives 1 on both.
	/// </summary>
	protected void OnBattleButtonClick(object sender, EventArgs e)
	{
		if (Game.SharedState.GameType != EGameType.Campaign)
		{
			m_sharedPanels.OnFadeEvent -= OnFadeToPlayMultiplayer;
			m_sharedPanels.OnFadeEvent += OnFadeToStartSingleplayer;

			Game.SharedState.GameType = EGameType.Campaign;
		}
		RelatedButtons.ButtonSelectedEventArgs args = e as RelatedButtons.ButtonSelectedEventArgs;
		Button selectedButton = args.Button;

		int nBattleNumber = (int)selectedButton.FloatValue;

		ItemDataManager.ms_nAIShopLevel = Game.SharedState.Side != ESide.Order ? Math.Max(0, (nBattleNumber / 5)) : Math.Max(0, (nBattleNumber - 1) / 5);

		OnShowPanel(this, null);

		// On Order, button 0 opens the tutorial replay prompt and every other button is one above
		// its map index, e.g. button 3 selects map 2.
		if (Game.SharedState.Side == ESide.Order)
		{
			if ((int)selectedButton.FloatValue == 0)
			{
				m_panelManager.ShowPanel(m_messageConfirmToReplayTutorial);
				return;
			}
			nBattleNumber--;
		}

		m_missionsPanel.BtnRight.FloatValue = nBattleNumber;
		m_nSelectedBattle = nBattleNumber;
		Game.SharedState.MapNumber = nBattleNumber;
		
		m_missionsPanel.UpdateMissions();
		m_panelManager.ShowPanel(m_missionsPanel);
	}

	protected void OnShowQuitMessage(object sender, EventArgs e)
	{
		OnShowPanel(this, null);
		m_panelManager.ShowPanel(m_dialogConfirmQuit);
	}

	/// <summary>
	/// Any shown panel hides the map buttons, dims the map and turns off zoom; OnHidePanel undoes
	/// all three.
	/// </summary>
	protected void OnShowPanel(object sender, EventArgs e)
	{
		m_campaignMapButtons.Visible = false;
		m_battleMap.Dim = true;
		m_bZoomEnabled = false;
	}

	/// <summary>
	/// Called from UpdateWorld once no panel remains; does nothing after a multiplayer fade-out has
	/// started.
	/// </summary>
	protected void OnHidePanel(object sender, EventArgs e)
	{
		if (m_bAllowMapButtons)
		{
			m_campaignMapButtons.Visible = true;
			m_battleMap.Dim = false;
			m_bZoomEnabled = true;
		}
	}

	protected void OnFadeToStartSingleplayer(object sender, EventArgs e)
	{
		Game.SoundPlayer.PlayOneShot(m_sndPlayGame);
		m_panelManager.PushCurrentPanelByItself();
		m_eOnFadeFinishAction = EOnFadeFinishAction.Singleplayer;
		StartFadingOutWithLoading(Game.SharedState.Side);
	}

	/// <summary>
	/// Values count up from 0 in declaration order and are cast to int for sprite depths; the
	/// number in a name is a group label, e.g. D11_ShopPanel is 12, D13_MissionPanel 20,
	/// D17_MessageBox 36, D19_Fade 37 and D21_Topmost 39.
	/// </summary>
	public enum EDepth
	{
		D00_Default,

		D01_BattleMap,
		D01_BattleMapStuff1,
		D01_BattleMapStuff2,
		D01_BattleMapStuff3,
		D01_BattleMapStuff4,
		D01_BattleMapStuff5,
		D01_BattleMapStuff6,
		D01_BattleMapStuff7,

		D02_CampaignMapButtons,
		D02_CampaignMapButtons1,
		D02_CampaignMapButtons2,

		D11_ShopPanel,
		D11_ShopStuff1,
		D11_ShopStuff2,
		D11_ShopStuff3,

		D12_CurrencyPanel,
		D12_CurrencyStuff1,
		D12_CurrencyStuff2,
		D12_CurrencyStuff3,

		D13_MissionPanel,
		D13_MissionStuff1,
		D13_MissionStuff2,
		D13_MissionStuff3,

		D14_PowerupsPanel,
		D14_PowerupsStuff1,
		D14_PowerupsStuff2,
		D14_PowerupsStuff3,
		D14_PowerupsStuff4,
		D14_PowerupsStuff5,
		D14_PowerupsStuff6,
		D14_PowerupsStuff7,

		D15_PurchasePanel,
		D15_PurchaseStuff1,
		D15_PurchaseStuff2,
		D15_PurchaseStuff3,

		D17_MessageBox,
		D19_Fade, D20_AboveFade, D21_Topmost,
		MAX,
	}

	/// <summary>
	/// Order matters here. The battle map updates early, before the base stage update; then server
	/// time is polled, and then the reward and offer checks run. An offer ending can cancel the
	/// reward check in the same frame, and the daily reward decision comes before the one-time
	/// offer check. The web player skips all four checks.
	/// </summary>
	public override void UpdateWorld(World world, FixedPoint fDeltaTime)
	{
        m_battleMap.EarlyUpdate(fDeltaTime);
	    base.UpdateWorld(world, fDeltaTime);
			
		CheckForServerTimeAvailability(fDeltaTime);

		if (!Platform.IsUnityWebPlayer)
		{
			CheckForRewards();
			CheckForExistingOneTimeOfferEnd();
			CheckForDailyRewardsAndUpdates();
			CheckForNewOneTimeOfferStart();
		}

		m_sharedPanels.UpdateSharedPanels(fDeltaTime);
		m_achievementsPanel.Update(fDeltaTime);
		m_achievementsPanelLeft.Update(fDeltaTime);
		m_achievementsPanelRight.Update(fDeltaTime);
		m_oneTimeOfferTimer.Update(fDeltaTime);
		m_campaignMapButtons.Update(fDeltaTime);
		m_missionsPanel.Update(fDeltaTime);
		m_dialogConfirmQuit.Update(fDeltaTime);
		m_messageConfirmToReplayTutorial.Update(fDeltaTime);
		m_oneTimeOfferPanel.Update(fDeltaTime);
		m_optionsPanel.Update(fDeltaTime);

		if (m_tapToShopMessage != null)
		{
			if (Game.SharedState.ShowClickOnShopFirstTime || Game.SharedState.ShowClickOnShopOffer)
			{
				// Equal to "no visible current panel and the fade's visual phase at its maximum".
				m_tapToShopMessage.Visible = !((m_panelManager.CurrentPanel != null) && m_panelManager.CurrentPanel.Visible || !m_fade.VisualPhase.IsAtMax());
				m_tapToShopMessage.UpdateBasic(fDeltaTime);
			}
			else
			{
				m_tapToShopMessage.Hide();
			}
		}

		if (m_tapDifficultyMessage != null)
		{
			// Points at the difficulty button once the missions panel is fully shown, offset -160
			// and 20 in unstretched units.
			if (m_missionsPanel.VisibilityPhase.IsAtMax() && Game.SharedState.ShowSelectDifficulty)
			{
				Entity2D entity = m_missionsPanel.BtnLeft.Entity;
				FixedVector2 helperPos = entity.CenterPos + new FixedVector2(-160 * FixNoStretch, 20 * FixNoStretch);
				m_tapDifficultyMessage.ShowNextTo(helperPos);
				m_tapDifficultyMessage.UpdateBasic(fDeltaTime);
			}
			else
			{
				m_tapDifficultyMessage.Hide();
			}
		}

		if (m_tapRepairMessage != null)
		{
			// On campaign map 1 with the powerups panel fully shown, the repair hint stays until
			// repair is selected, then the three start hints replace it.
			if ((Game.SharedState.MapNumber == 1) && m_sharedPanels.PowerupsPanelForCampaign.VisibilityPhase.IsAtMax() && Game.SharedState.GameType != EGameType.Multiplayer)
			{
				if (!m_sharedPanels.PowerupsPanelForCampaign.IsRepairSelected())
				{
					m_tapRepairMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(-385 * FixNoStretch, 55 * FixNoStretch));
					m_tapRepairMessage.UpdateBasic(fDeltaTime);
					m_tapNormalStartMessage.Hide();
					m_tapBetterStartMessage.Hide();
					m_tapBestStartMessage.Hide();
				}
				else
				{
					m_tapNormalStartMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(-395 * FixNoStretch, 195 * FixNoStretch));
					m_tapNormalStartMessage.UpdateBasic(fDeltaTime);

					m_tapBetterStartMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(-180 * FixNoStretch, 195 * FixNoStretch));
					m_tapBetterStartMessage.UpdateBasic(fDeltaTime);

					m_tapBestStartMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(30 * FixNoStretch, 195 * FixNoStretch));
					m_tapBestStartMessage.UpdateBasic(fDeltaTime);

					m_tapRepairMessage.Hide();
				}
			}
			else
			{
				m_tapRepairMessage.Hide();
				m_tapNormalStartMessage.Hide();
				m_tapBetterStartMessage.Hide();
				m_tapBestStartMessage.Hide();
			}
		}

		if (m_dailyRewardPanel != null)
		{
			m_dailyRewardPanel.Update(fDeltaTime);
		}

		if (m_messageNewVersionIsAvailable != null)
		{
			m_messageNewVersionIsAvailable.Update(fDeltaTime);
		}

		m_aboutGamePanel.Update(fDeltaTime);
		m_systemInfoPrivacyPolicy.Update(fDeltaTime);
		m_systemInfoTermsOfService.Update(fDeltaTime);
		m_battleMap.Update(fDeltaTime);

		if (m_textLoading != null)
		{
			// Loading text and logo stay null until a fade-out with loading starts, then fade in
			// with it.
			m_textLoading.Alpha = m_fade.VisualPhase.Value;
		}

        if (m_spriteBattleTowersLogo != null)
        {
            m_spriteBattleTowersLogo.Alpha = m_fade.VisualPhase.Value;
        }

        // Map buttons come back only when GetHiddenPanelsCount is 0 and no visible current panel
        // remains.
        if (m_panelManager.GetHiddenPanelsCount() == 0)
		{
			if (m_panelManager.CurrentPanel == null || !m_panelManager.CurrentPanel.Visible)
			{
				OnHidePanel(this, null);
			}
		}

		// Help runs last, after the panels and map have updated this frame.
		UpdateHelper(fDeltaTime);
	}

    /// <summary>
    /// Forwards GUI drawing to SharedPanels; before SetupWorld creates it, the call does nothing.
    /// </summary>
    public void OnGUI()
    {
        if (SharedPanels != null)
        {
            SharedPanels.OnGUI();
        }
    }
}
