/*
 * Drives the end-of-battle screen: on setup it updates play statistics and averages, computes the
 * gold and diamond reward, and builds the results panel, hint bubbles, optional rate-the-game
 * dialogs and a social login panel. Each frame, UpdateWorld runs a staged animation
 * (EEndGameStage) that pays out diamonds one by one and then counts gold up, while also updating
 * panels, hints and press-and-hold help. A tap can pay everything out at once, and every exit
 * route sets m_eOnFadeFinishedAction before starting a fade-out. OnFadeFinished then flushes any
 * unpaid reward and loads the campaign map, a replay or the end-of-campaign stage. The SharedState
 * counters (RewardGold, RewardDiamonds, CompletedMissionsList) are consumed as they are paid, so
 * they always hold what is still owed.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class EndGame : Stage
{
    /// <summary>
    /// Chosen by whichever exit handler started the fade-out; OnFadeFinished reads it to decide
    /// which scene to load. Nothing reacts while it is still Nothing.
    /// </summary>
    protected EndGame.EOnFadeFinishAction m_eOnFadeFinishedAction;
    /// <summary>
    /// Current step of the reward animation. It starts at InitialDelay, its first enum value, and
    /// moves forward through ReadyForNextStage or SwitchToEndgameStage.
    /// </summary>
    protected EndGame.EEndGameStage m_eEndGameStage;
    /// <summary>
    /// Progress timer for the current animation stage. ReadyForNextStage advances it and resets it
    /// to Phase.MIN whenever a stage completes.
    /// </summary>
    protected Phase m_stagePhase = new Phase(Phase.MIN);
    /// <summary>
    /// Gold owed when the count-up starts, captured on leaving BeforeGoldReward; the ShowGoldReward
    /// easing curve scales this value.
    /// </summary>
    protected int m_nPlayersGoldRewardMax;
    /// <summary>
    /// Gold already paid by the count-up. Each frame pays only the gap between this and the eased
    /// target, so the sum of payments equals the maximum.
    /// </summary>
    protected int m_nPlayersGoldRewardGiven;
    /// <summary>
    /// Casts the missions panel to the campaign/normal-multiplayer type to reach its share
    /// checkboxes. The global multiplayer variant built in SetupWorld is a different class.
    /// </summary>
    private EndGameCampaignOrNormalMultiplayerPanel CampaingOrNormalMultiplayerPanel
    {
        get
        {
            return (EndGameCampaignOrNormalMultiplayerPanel) m_missionsPanel;
        }
    }
    public Helper Helper { get; protected set; }
    public CommonElements CommonElements { get; private set; }
    public LoginPanelElements LoginPanelElements { get; private set; }
    public SharedPanels SharedPanels { get; private set; }

    private readonly PanelManager m_panelManager = new PanelManager();

    public FastTexture m_texPureWhite;
    public FastTexture m_texLoading;
    public FastTexture m_texBattleTowersLogo;

    public FastTexture m_texBackground;

    public FastTexture[] m_texVirality;

    public FastTexture m_texShareWithFriends;
    public FastTexture m_texTapHere;

    public AudioClip m_sndMenuClick;
    public AudioClip m_sndPlayGame;
    public AudioClip m_music;
    public AudioClip m_musicPause;
    public AudioClip m_sndContextHelpPopup;
    public AudioClip m_sndStarReward;

    /// <summary>
    /// Draw-depth layers in order; the integer literals passed elsewhere are these indices (e.g. 3
    /// = D03_Results, 4 = D11_ShopPanel, 28 = D16_LoginPanel, 31 = D17_MessageBox, 32 = D19_Fade,
    /// 34 = D21_Topmost).
    /// </summary>
    public enum EDepth
    {
        D00_Default,
        D01_Background,
        D02_ResultBox,
        D03_Results,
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
        D16_LoginPanel,
        D16_LoginPanelStuff1,
        D16_LoginpanelStuff2,
        D17_MessageBox,
        D19_Fade,
        D20_AboveFade,
        D21_Topmost,
        MAX
    }

    private Fade m_fade;
    private World m_world;
    private Text m_textLoading;
    private Sprite2D m_spriteBackground;
    protected Sprite2D m_spriteShop;
    protected Text m_textDamageReceived;
    private Sprite2D m_spriteBattleTowersLogo;

    private EndGameMissionsPanel m_missionsPanel;
    private LoginPanel m_loginPanel;

    protected MissionsPanelElements m_missionsPanelElements;

    protected ChoiceBox m_messageLikeGame;
    protected MessageBox m_messageRateOrFeedback;

    private TapHereMessage m_tapToShopMessage;

    private TapHereMessage m_tapRepairMessage;
    private TapHereMessage m_tapNormalStartMessage;
    private TapHereMessage m_tapBetterStartMessage;
    private TapHereMessage m_tapBestStartMessage;

    /// <summary>
    /// Reward animation steps, walked in this order by EndGameAnimations. BeforeDiamondsReward
    /// jumps straight to BeforeGoldReward when no diamonds are owed.
    /// </summary>
    protected enum EEndGameStage
    {
        InitialDelay,
        ShowThePanel,
        BeforeDiamondsReward,
        GiveDiamonds,
        BeforeGoldReward,
        ShowGoldReward,
        AfterGoldDelay,
        TheEnd
    }

    /// <summary>
    /// Where the screen goes once the fade-out finishes, as dispatched by OnFadeFinished.
    /// </summary>
    protected enum EOnFadeFinishAction
    {
        Nothing,
        CampaignMap,
        Replay,
        EndCampaign
    }

    /// <summary>
    /// Set in SetupWorld when a campaign victory lands on the last map index; it turns the "back to
    /// map" exit into EndCampaign.
    /// </summary>
    private bool m_bFinishedCampaign;
    protected bool m_bFailedTutorialLevel;
    private bool m_bClickedOnMissionsPanel;
    private bool m_bCanShowRateTheGame;
    /// <summary>
    /// Stylus state from the previous frame, so a release (down then up) can be detected as a skip
    /// tap.
    /// </summary>
    private bool m_bStylusWasDownLastFrame;

    /// <summary>
    /// How long the stylus has been held; zero means no press is in progress. UpdateHelper uses it
    /// to spot the start of a press and the moment a hold crosses the threshold.
    /// </summary>
    protected FixedPoint m_fStylusDownTime = (FixedPoint) 0f;
    /// <summary>
    /// Prepares every texture field before any sprite uses them, which is why SetupWorld calls it
    /// ahead of creating sprites and panels. The logo gets its own scale factor, and the virality
    /// array is set up as a group.
    /// </summary>
    protected void SetupFastTextures()
    {
        m_texBackground.Setup(1.0f);
        m_texLoading.Setup(1.0f);
        m_texPureWhite.Setup(1.0f);
        m_texBattleTowersLogo.Setup(0.71289f);
        m_texShareWithFriends.Setup(1.0f);
        m_texTapHere.Setup(1.0f);
        FastTexture.SetupFastTextures(m_texVirality, 1.0f);
    }

    /// <summary>
    /// Builds the whole screen in one pass. Statistics and reward values are written to SharedState
    /// first, then panels and sprites are created, callbacks are wired, and the fade-in starts
    /// last, after everything it reveals exists.
    /// </summary>
    public override void SetupWorld(World world)
    {
        base.SetupWorld(world);

        {
            // Shop-offer chance rises with battle length: p = clamp(max(1e-5, (minutes − ~0.9) ×
            // 2)^~0.9 / 100, 0, 0.25). For 1 minute that gives 0.2^0.9 ≈ 0.235, or about 0.0024;
            // for 10 minutes, 18.2^0.9 ≈ 13.6, or 0.136. The cap of 0.25 is reached at about 18.75
            // minutes.
            FixedPoint fMinutesPlayed = SharedState.TotalSecondsPlayed / (FixedPoint) 60f;
            FixedPoint fOfferProbability = MathFixed.Clamp(MathFixed.Pow(MathFixed.Max((FixedPoint) 1E-05f, (fMinutesPlayed - (FixedPoint) 0.899999976158142f) * (FixedPoint) 2), (FixedPoint) 0.899999976158142f) / (FixedPoint) 100f, (FixedPoint) 0.0f, (FixedPoint) 0.25f);
            SharedState.ShopOffers.GenerateNewRandomOffer(SharedState.ItemManager, SharedState.Side, fOfferProbability);
        }

        SetupFastTextures();

        m_world = world;
        m_missionsPanelElements = ElementsManager.GetElements<MissionsPanelElements>("MissionsPanelElements", SharedState.Side);
     
        ElementsManager.SetupTextures(m_missionsPanelElements);

        CommonElements = ElementsManager.GetElements<CommonElements>("CommonElements", SharedState.Side);
        ElementsManager.SetupTextures(CommonElements);

        LoginPanelElements = ElementsManager.GetElements<LoginPanelElements>("LoginPanelElements", SharedState.Side);
        ElementsManager.SetupTextures(LoginPanelElements);

        // Swaps in this screen's music and tells the server the battle is over before any of the
        // SharedState fields below are changed.
        Game.MusicPlayer.clip = m_music;
        Game.MusicPlayer.Play();
        Game.MainServerCommunications.SendBattleFinishedMessage();

        SharedState.TotalSecondsMainMenu = (FixedPoint) 0f;
        SharedState.TotalSecondsStory = (FixedPoint) 0f;
        // Battles of one second or less contribute 0 fps. Otherwise the rate is total frames
        // divided by seconds played.
        FixedPoint fFramesPerSecond = SharedState.TotalSecondsPlayed <= (FixedPoint) 1 ? (FixedPoint) 0 : (FixedPoint) SharedState.TotalFramesRendered / SharedState.TotalSecondsPlayed;
        // The weight of a battle grows linearly with its length, up to 0.1 at 420 seconds. For
        // example, 210 s gives 0.05.
        FixedPoint analyticsFPSRelevance = MathFixed.Lerp((FixedPoint) 0, (FixedPoint) 0.1f, MathFixed.Clamp(SharedState.TotalSecondsPlayed, (FixedPoint) 0, (FixedPoint) 420) / (FixedPoint) 420);
        // Blends the new fps into the running average in proportion to its weight. With relevance
        // 0.05 and a stored weight of 0.2, the blend is 0.25, so the new average is 0.25·fps +
        // 0.75·old and the weight becomes 0.25. A stored weight below 0.01 means there is no
        // history yet, so the new value replaces the average outright.
        FixedPoint fBlendFactor = SharedState.AverageFPSWeight < (FixedPoint) 0.01f ? (FixedPoint) 1 : MathFixed.Clamp01(analyticsFPSRelevance / SharedState.AverageFPSWeight);
        SharedState.AverageFramesPerSecond = fFramesPerSecond * fBlendFactor + SharedState.AverageFramesPerSecond * ((FixedPoint) 1 - fBlendFactor);
        SharedState.AverageFPSWeight = MathFixed.Clamp01(SharedState.AverageFPSWeight + analyticsFPSRelevance);

        // Stamps the current time as the last use of each spell bought for this battle, then
        // empties the selection so the next battle starts with none.
        foreach (EMarketplaceItem marketItem in SharedState.SelectedSpellsWithCostsInGold.Keys)
        {
            var data = (SpellItemData) SharedState.ItemManager.GetItemData(marketItem);
            data.LastUseDateTime = System.DateTime.Now;
        }
        SharedState.SelectedSpellsWithCostsInGold.Clear();

        // SharedPanels fires OnFadeEvent when one of its start buttons wants to launch a battle;
        // that routes into the replay fade-out.
        SharedPanels = new SharedPanels(this, m_panelManager, m_sndMenuClick, 4);
        SharedPanels.OnFadeEvent += OnFadeOutToReplay;
        {
            SharedPanels sharedPanels = SharedPanels;
            CommonElements commonElements = CommonElements;
            MissionsPanelElements missionsPanelElements = m_missionsPanelElements;
            sharedPanels.SetupSharedPanels(commonElements, missionsPanelElements);
        }
        // Hidden positions are moved to x = −ScreenWidth/2 at the same height, so these panels
        // slide off to the left instead of down.
        SharedPanels.PowerupsPanelForCampaign.HiddenPanelPos = new FixedVector2((FixedPoint) (-Stage.ScreenWidth / 2), SharedPanels.PowerupsPanelForCampaign.VisiblePanelPos.y);
        SharedPanels.PowerupsPanelForMultiplayer.HiddenPanelPos = new FixedVector2((FixedPoint) (-Stage.ScreenWidth / 2),  SharedPanels.PowerupsPanelForMultiplayer.VisiblePanelPos.y);
        SharedPanels.PasswordDialog.HiddenPanelPos = new FixedVector2((FixedPoint) (-Stage.ScreenWidth / 2), SharedPanels.PasswordDialog.VisiblePanelPos.y);
        SharedPanels.GlobalGamePanel.HiddenPanelPos = new FixedVector2((FixedPoint) (-Stage.ScreenWidth / 2), SharedPanels.GlobalGamePanel.VisiblePanelPos.y);

        // Multiplayer results are tallied separately for automatch games (no private password) and
        // private games.
        if (SharedState.GameType == EGameType.Multiplayer)
        {
            if (!SharedState.UsePrivatePassword)
            {
                if (SharedState.LastGame == ELastGame.Victory)
                    ++SharedState.TotalAutomatchVictories;
                else
                    ++SharedState.TotalAutomatchDefeats;
            }
            else if (SharedState.LastGame == ELastGame.Victory)
                ++SharedState.TotalPrivateVictories;
            else
                ++SharedState.TotalPrivateDefeats;
        }

        // Reaching the last campaign map with a win marks that side's campaign complete. The flag
        // also sends the later "back to map" exit to the end-of-campaign stage.
        bool bWonTheGame = SharedState.GameType == EGameType.Campaign && SharedState.LastGame == ELastGame.Victory;
        if (bWonTheGame && SharedState.MapNumber == Global.Consts.Campaign.BattleMap.LastMapIndex)
        {
            m_bFinishedCampaign = true;
            if (SharedState.Side == ESide.Order)
                SharedState.CompletedLastOrderBattle = true;
            else
                SharedState.CompletedLastChaosBattle = true;
        }

        // Rewards are fixed here, before the missions panel is built and before PostOpenGraph,
        // which reads RewardDiamonds as stars still to come.
        CalculateAndAssignRewards();

        m_spriteBackground = world.Sprites.Create();
        m_spriteBackground.Texture = m_texBackground;
        m_spriteBackground.ResizeToFullScreenKeepAspectRatio();
        m_spriteBackground.Depth = 1;

        // Global multiplayer gets its own results panel class; every other mode uses the
        // campaign/normal multiplayer panel. Both sit at depth 3.
        m_missionsPanel = SharedState.MultiplayerGameType != EMultiplayerGameType.Global ? (EndGameMissionsPanel) new EndGameCampaignOrNormalMultiplayerPanel(this, m_missionsPanelElements, CommonElements, null, 3) : new EndGameGlobalMultiplayerPanel(this, m_missionsPanelElements, CommonElements, null, 3);
        PrepareMissionsPanel(m_missionsPanel);

        // Only a global multiplayer win adds a point to the country and city leaderboards, using
        // the last known device location.
        if (SharedState.GameType == EGameType.Multiplayer && SharedState.MultiplayerGameType == EMultiplayerGameType.Global && SharedState.LastGame == ELastGame.Victory)
        {
            string country = SharedState.LastKnownDeviceLocationCountry;
            string city = SharedState.LastKnownDeviceLocationCity;
            Game.GlobalScoreTracker.AddScoreToCountryAndCity(country, city, 1);
            Game.PlayersScoreTracker.AddScoreToCountryAndCity(country, city, 1);
        }

        // The shop invitation hint may come back null. UpdateWorld checks for that before using
        // it.
        m_tapToShopMessage = InviteToShopFactory.CreateTapHereMessageIfNeeded(this, SharedState, m_texTapHere, CommonElements.FontSmall, (int)EDepth.D14_PowerupsPanel);

        // The four hint bubbles are created only for the Order side and always together, so
        // UpdateWorld's single null check on the repair hint covers all four.
        if (SharedState.Side == ESide.Order)
        {
            m_tapRepairMessage = new TapHereMessage(this, m_texTapHere, CommonElements.FontSmall, SharedState.Texts.GetText("TapOnSpell"), (int)EDepth.D15_PurchasePanel);
            m_tapRepairMessage.FlipBubbleHorizontaly();

            m_tapNormalStartMessage = new TapHereMessage(this, m_texTapHere, CommonElements.FontSmall, SharedState.Texts.GetText("TapNormalStart"), (int)EDepth.D15_PurchasePanel);
            m_tapNormalStartMessage.FlipBubbleHorizontaly();
            m_tapBetterStartMessage = new TapHereMessage(this, m_texTapHere, CommonElements.FontSmall, SharedState.Texts.GetText("TapBetterStart"), (int)EDepth.D15_PurchasePanel);
            m_tapBetterStartMessage.FlipBubbleHorizontaly();
            m_tapBestStartMessage = new TapHereMessage(this, m_texTapHere, CommonElements.FontSmall, SharedState.Texts.GetText("TapBestStart"), (int)EDepth.D15_PurchasePanel);
            m_tapBestStartMessage.FlipBubbleHorizontaly();
        }

        // The rating prompt and the social login panel exist only in device builds on Android or
        // iOS. Elsewhere m_messageLikeGame and m_loginPanel stay null, and the code that uses them
        // checks for that.
        if ((Platform.IsUnityAndroid || Platform.IsUnityIPhone) && !Platform.IsUnityEditor)
        {
            // The last ask is stored as DateTime.ToBinary. A stored 0 means the player was never
            // asked, which allows the prompt regardless of the cooldown.
            DateTime lastAska = DateTime.FromBinary(SharedState.LastAskedToRateTime);
            DateTime now = System.DateTime.Now;
            double SecondsSinceAsked = now.Subtract(lastAska).TotalSeconds;
            m_bCanShowRateTheGame = SecondsSinceAsked > Global.Consts.UI.EndGame.RateTheGameMessageCooldown || SharedState.LastAskedToRateTime == 0;
            if (AskToRateTheGame())
            {
                // The ask time is recorded as soon as the dialogs are built, so the cooldown
                // restarts from this screen even if the player never reaches the prompt (it is
                // shown only from OnToCampaignMapClick).
                SharedState.LastAskedToRateTime = System.DateTime.Now.ToBinary();
                m_messageLikeGame = new ChoiceBox(this, CommonElements, (FixedPoint) 420 * Stage.FixX, (FixedPoint) 120 * Stage.FixY, CommonElements.m_texBtnEmpty[5], CommonElements.m_texBtnX, 31, SharedState.Texts.GetText("Victory"), SharedState.Texts.GetText("AreYouEnjoyingTheGame"), SharedState.Texts.GetText("Yep"), SharedState.Texts.GetText("Nop"));
                // Closing the "enjoying the game?" box leaves toward the campaign map; Yes leads
                // to a rating request and No to a feedback request, both through the second
                // message box.
                m_messageLikeGame.BtnClose.OnClickEvent += OnFadeOutToCampaignMap;
                m_messageLikeGame.BtnChoice1.OnClickEvent += OnLikeGameYesClick;
                m_messageLikeGame.BtnChoice2.OnClickEvent += OnLikeGameNoClick;
                m_messageLikeGame.RelatedButtons.DefaultClickSound = m_sndMenuClick;
                m_messageRateOrFeedback = new MessageBox(this, CommonElements, (FixedPoint) 360 * Stage.FixNoStretch, (FixedPoint) 120 * Stage.FixNoStretch, CommonElements.m_texBtnEmpty[5], CommonElements.m_texBtnX, 31, SharedState.Texts.GetText("Rating"), SharedState.Texts.GetText("WouldYouLikeToRate"), SharedState.Texts.GetText("Sure"));
                m_messageRateOrFeedback.BtnClose.OnClickEvent += OnCloseRatingAndDontAskAgainClick;
                m_messageRateOrFeedback.RelatedButtons.DefaultClickSound = m_sndMenuClick;
            }
            // The login panel is built only after a non-multiplayer victory, so BtnLeft is always
            // the replay button whenever the panel is shown. OnLoginPanelCloseButtonClick relies
            // on this.
            if (SharedState.LastGame == ELastGame.Victory && SharedState.GameType != EGameType.Multiplayer)
            {
                m_loginPanel = new LoginPanel(this, CommonElements, LoginPanelElements, 28);
                m_loginPanel.BtnClose.OnClickEvent += (OnLoginPanelCloseButtonClick);
                m_loginPanel.BtnClose.ClickSound = m_sndMenuClick;
                m_loginPanel.BtnConnectFacebook.OnClickEvent += OnLoginWithFacebookClick;
                m_loginPanel.BtnConnectFacebook.ClickSound = m_sndMenuClick;
                m_loginPanel.BtnConnectTwitter.OnClickEvent += OnLoginWithTwitterClick;
                m_loginPanel.BtnConnectTwitter.ClickSound = m_sndMenuClick;
                // These static event subscriptions are removed in CleanupWorld under the same
                // platform and outcome conditions.
                TwitterManager.loginSucceededEvent += OnTwitterConnected;
                TwitterManager.loginFailedEvent += OnTwitterFailed;
            }
        }

        Helper = new Helper(world, this, CommonElements.m_texContextHelp, m_sndContextHelpPopup, CommonElements.FontSmall, 34);

        bool isCampaign = !SharedState.UsePrivatePassword;
        SharedState.Achievements.Init(Game, SharedState.Side, isCampaign, null);

        // A full-screen rectangle at depth 32 (D19_Fade) acts as the fade curtain. It starts fully
        // transparent, and its Fade object is ticked through UpdateEvent.
        Rectangle2D fadeRect = world.Rectangles.Create();
        fadeRect.ResizeToFullScreen();
        fadeRect.Alpha = (FixedPoint) 0f;
        fadeRect.Depth = 32;
        m_fade = new Fade(fadeRect);
        m_fade.FinishedEvent += OnFadeFinished;
        UpdateEvent += m_fade.Update;

        // A side's won-map counter grows only when the map just won is not below what has already
        // been counted. For example, with WonChaosMaps = 3, winning Chaos map 3 raises it to 4 and
        // sets bJustWonThisSide, while replaying map 1 changes nothing.
        if (SharedState.GameType == EGameType.Campaign && SharedState.LastGame == ELastGame.Victory)
        {
            bool bJustWonThisSide = false;
            if (SharedState.Side == ESide.Order)
            {
                if (SharedState.MapNumber + 1 >= SharedState.WonOrderMaps)
                {
                    ++SharedState.WonOrderMaps;
                    bJustWonThisSide = true;
                }
            }
            else
            {
                if (SharedState.MapNumber >= SharedState.WonChaosMaps)
                {
                    ++SharedState.WonChaosMaps;
                    bJustWonThisSide = true;
                }
            }
            int totalWonMaps = SharedState.WonOrderMaps + SharedState.WonChaosMaps;

            // The first map ever won, across both sides, fires the effective-playing hook once.
            if (bJustWonThisSide && totalWonMaps == 1)
            {
                Wrappers.OnEffectivePlaying();
            }
            Wrappers.SendOfferWallOffersRequest(totalWonMaps);
            if (bJustWonThisSide)
            {
                Wrappers.OnNewMapCompleted(totalWonMaps);
                Wrappers.OnSetPlayerLevel(totalWonMaps);
            }
        }
            
        // Currency boxes stay disabled until MakeSureMissionsPanelIsVisible shows the results
        // panel.
        SharedPanels.CurrencyBoxes.Enabled = false;

        SharedState.GoldSpentOnPowerups = 0;
        SharedState.BattleStartType = EBattleStartType.Unknown;

        PostOpenGraph();

        Wrappers.OnPageView("EndGame");
        Wrappers.OnLogGameEvent("EndGame " + "Map" + SharedState.MapNumber + " " + SharedState.LastGame);
        Wrappers.OnInsightCenterPushesEnabled(true);
        Wrappers.OnInsightCenterGlobalNotificationsEnabled(SharedState.NotificationsEnabled);
        
        // The fade-in starts last, after every sprite and panel it reveals has been created.
        m_fade.StartFading(SharedState.Side, Fade.Type.FadeIn);
    }

    /// <summary>
    /// Sets the title text by side and outcome, anchors the panel 20 units from the right edge, and
    /// hides it far down at y = 800·FixY for its slide-in. Its two buttons are wired according to
    /// the outcome.
    /// </summary>
    private void PrepareMissionsPanel(MissionsPanel missionsPanel)
    {
        if (SharedState.Side == ESide.Order)
            missionsPanel.Title = SharedState.LastGame == ELastGame.Victory ? SharedState.Texts.GetText("MajesticVictory") : SharedState.Texts.GetText("MisfortunateDefeat");
        else
            missionsPanel.Title = SharedState.LastGame == ELastGame.Victory ? SharedState.Texts.GetText("GloriousVictory") : SharedState.Texts.GetText("UnluckyFailure");

        missionsPanel.VisiblePanelPos = new FixedVector2((FixedPoint) ScreenWidth - missionsPanel.SpritePanelBackground.Width / (FixedPoint) 2 - (FixedPoint) 20 * Stage.FixNoStretch, missionsPanel.VisiblePanelPos.y);
        missionsPanel.HiddenPanelPos = new FixedVector2(missionsPanel.VisiblePanelPos.x, (FixedPoint) 800 * Stage.FixY);

        // After a victory the left button replays and the right one goes to the map; after a
        // defeat they are swapped. ClickBackButton mirrors this by always choosing the map-bound
        // button.
        if (SharedState.LastGame == ELastGame.Victory)
        {
            missionsPanel.BtnLeft.OnClickEvent += OnDesireToReplay;
            missionsPanel.BtnRight.OnClickEvent += OnToCampaignMapClick;
        }
        else
        {
            missionsPanel.BtnLeft.OnClickEvent += OnToCampaignMapClick;
            missionsPanel.BtnRight.OnClickEvent += OnDesireToReplay;
        }
        missionsPanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;

        // One small update applies the new positions and title before the first frame.
        missionsPanel.Update((FixedPoint) 0.01f);
    }

    /// <summary>
    /// Unsubscribes from the static login events under the same conditions SetupWorld used to
    /// subscribe, then releases achievements before the base cleanup.
    /// </summary>
    public override void CleanupWorld(World world)
    {
        if ((Platform.IsUnityAndroid || Platform.IsUnityIPhone) && !Platform.IsUnityEditor && (SharedState.LastGame == ELastGame.Victory && SharedState.GameType != EGameType.Multiplayer))
        {
            TwitterManager.loginSucceededEvent -= OnTwitterConnected;
            TwitterManager.loginFailedEvent -= OnTwitterFailed;
        }
        SharedState.Achievements.Cleanup();
        base.CleanupWorld(world);
    }

    /// <summary>
    /// Runs only when publishing is possible. The running item-use totals are also accumulated only
    /// inside this check, so they do not grow otherwise. Posts are grouped by item type, and
    /// enchantments share the spell post.
    /// </summary>
    private void PostOpenGraph()
    {
        if (!Game.MainServerCommunications.CanPublishOnFacebook())
            return;
        for (int i = 0; i < (int)EMarketplaceItem.MAX; ++i)
        {
            if (SharedState.LastBattleMarketItemUses[i] != 0)
            {
                SharedState.TotalMarketplaceItemUses[i] += SharedState.LastBattleMarketItemUses[i];
                int nTotalItemUses = SharedState.TotalMarketplaceItemUses[i];

                if (nTotalItemUses > 0)
                {
                    EMarketplaceItem eItem = (EMarketplaceItem)i;
                    EMarketplaceItemType eItemType = Marketplace.GetMarketplaceItemType(eItem);
                    switch (eItemType)
                    {
                        case EMarketplaceItemType.Warrior:
                            {
                                Game.OpenGraph.PostRecruitedWarriors(eItem, nTotalItemUses, SharedState);
                                break;
                            }
                        case EMarketplaceItemType.Building:
                            {
                                Game.OpenGraph.PostConstructedBuildings(eItem, nTotalItemUses, SharedState);
                                break;
                            }
                        case EMarketplaceItemType.Enchantment:
                        case EMarketplaceItemType.Spell:
                            {
                                Game.OpenGraph.PostFavouriteSpell(eItem, nTotalItemUses, SharedState);
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
        }

        // Stars have not been paid yet at this point, so the pending diamond reward is added to
        // the current star count to get the total that is published.
        int nIncomeStars = SharedState.RewardDiamonds.Get();
        int nTotalStars = SharedState.PlayerStars.Get() + nIncomeStars;
        if (nIncomeStars != 0)
            Game.OpenGraph.PostCollectedStars(nTotalStars, SharedState);
    }

    /// <summary>
    /// Hit-tests the stylus against the entity's centre with a widened box: half-size × sensitivity
    /// multiplier on each axis. On a hit it shows the help bubble 70 units offset in y and resets
    /// the currency buttons with ClickAndMiss set.
    /// </summary>
    private void CheckHelperForCurrencyBoxEntity(Entity2D entity, EHelper eHelper)
    {
        FixedPoint fHalfWidth = entity.Width * (FixedPoint)(0.5f) * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult;
        FixedPoint fHalfHeight = entity.Height * (FixedPoint)(0.5f) * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult;

        FixedVector2 diff;
        {
            FixedVector2 itemCenter = entity.CenterPos;
            diff = new FixedVector2(MathFixed.Abs(itemCenter.x - (FixedPoint)Game.Stylus.PosX), MathFixed.Abs(entity.CenterPos.y - (FixedPoint)Game.Stylus.PosY));
        }
        if (diff.x < fHalfWidth && diff.y < fHalfHeight)
        {
            FixedVector2 pos = entity.CenterPos + new FixedVector2((FixedPoint)0, (FixedPoint)70 * Stage.FixNoStretch);
            Helper.Show(new Helper.HelperStrings(SharedState.Texts, SharedState.Side, eHelper), pos, true);

            SharedPanels.CurrencyBoxes.RelatedButtons.Reset();
            SharedPanels.CurrencyBoxes.RelatedButtons.ClickAndMiss = true;
        }
    }

    /// <summary>
    /// Any release after a press, before the first skip, jumps the animation to its end and pays
    /// everything. m_bClickedOnMissionsPanel stops it from happening twice.
    /// </summary>
    private void CheckIfClickedToSkipRewardAnim(Stylus stylus)
    {
        if (m_bClickedOnMissionsPanel)
            return;
        if (m_bStylusWasDownLastFrame && !stylus.IsDown)
        {
            MakeSureMissionsPanelIsVisible();

            ForceGiveAllRewardsRightNow();

            m_bClickedOnMissionsPanel = true;
            return;
        }
        m_bStylusWasDownLastFrame = Game.Stylus.IsDown;
    }

    /// <summary>
    /// Hides help when a new press begins. On the frame a hold first exceeds ItemHoldDuration, it
    /// checks both powerup panels and the gold and diamond bars. The star bar is checked on release
    /// instead, after any press. The hold timer resets to zero whenever the stylus is up.
    /// </summary>
    private void UpdateHelper(FixedPoint fDeltaTime)
    {
        if (Game.Stylus.IsDown)
        {
            if (m_fStylusDownTime == (FixedPoint)0.0f)
            {
                if (Helper.Visible)
                    Helper.Hide();
            }

            bool bCheckHelper = false;
            bool bShowHelper = false;

            {
                // Comparing the timer before and after adding the frame time finds the single
                // frame where the hold crosses the threshold. For a threshold of 0.5, with 0.48
                // before and 0.51 after, help fires once; later frames see bWasHolding already
                // true.
                bool bWasHolding = m_fStylusDownTime > Global.Consts.UI.Helper.ItemHoldDuration;
                m_fStylusDownTime += fDeltaTime;
                bool bIsHolding = m_fStylusDownTime > Global.Consts.UI.Helper.ItemHoldDuration;
                if (!bWasHolding)
                {
                    if (bIsHolding)
                    {
                        bShowHelper = true;
                    }
                    bCheckHelper = true;
                }
            }
            if (bCheckHelper)
            {
                if (bShowHelper)
                {
                    CheckHelperForPowerups(SharedPanels.PowerupsPanelForCampaign);
                    CheckHelperForPowerups(SharedPanels.PowerupsPanelForMultiplayer);

                    CheckHelperForCurrencyBoxEntity(SharedPanels.CurrencyBoxes.SpriteGoldBar, EHelper.Gold);
                    CheckHelperForCurrencyBoxEntity(SharedPanels.CurrencyBoxes.SpriteDiamondBar, EHelper.Diamonds);
                }
            }
        }
        else
        {
            if (m_fStylusDownTime != (FixedPoint)0.0f)
            {
                CheckHelperForCurrencyBoxEntity(SharedPanels.CurrencyBoxes.SpriteStarBar, EHelper.Stars);
            }
            m_fStylusDownTime = (FixedPoint)0.0f;
        }

        Helper.Update(fDeltaTime);
    }

    /// <summary>
    /// Only a visible panel that has not already shown help for this press is checked. The button
    /// under the stylus maps to its powerup through FloatValue used as an index. After help is
    /// shown, the buttons are reset and ClickAndMiss is set, which this check reads to skip showing
    /// help again.
    /// </summary>
    private void CheckHelperForPowerups(PowerupsPanel powerupsPanel)
    {
        if (powerupsPanel.Visible && !powerupsPanel.PowerupButtons.ClickAndMiss)
        {
            Button button = powerupsPanel.PowerupButtons.FindButtonAtPoint(Game.Stylus.PosX, Game.Stylus.PosY);
            if (button != null)
            {
                Powerup powerup = powerupsPanel.Powerups[(int)button.FloatValue];
                FixedVector2 pos = button.Entity.CenterPos + new FixedVector2((FixedPoint)0, (FixedPoint)(-60) * Stage.FixY);
                Helper.Show(new Helper.HelperStrings(SharedState.Texts, SharedState.Side, powerup.EMarketItem), pos, true);

                powerupsPanel.PowerupButtons.Reset();
                powerupsPanel.PowerupButtons.ClickAndMiss = true;
            }
        }
    }

    /// <summary>
    /// Android-style back: it does nothing unless some panel is current and visible. On the results
    /// panel it raises whichever button goes to the campaign map (right after a win, left after a
    /// loss).
    /// </summary>
    public void ClickBackButton()
    {
        if (m_panelManager == null || m_panelManager.CurrentPanel == null || !m_panelManager.CurrentPanel.Visible) return;
        if (m_panelManager.CurrentPanel == m_missionsPanel)
        {
            if (SharedState.LastGame == ELastGame.Victory)
                m_missionsPanel.BtnRight.RaiseOnClickEvent();
            else
                m_missionsPanel.BtnLeft.RaiseOnClickEvent();
        }
        else if(m_panelManager.CurrentPanel == m_loginPanel)
            m_loginPanel.BtnClose.RaiseOnClickEvent();
        else
        {
            SharedPanels.OnPanelCloseButtonClick(this, null);
        }
    }

    private void LoadMultiplayerLevel()
    {
        Game.LoadMultiplayerLevel(m_musicPause);
    }

    /// <summary>
    /// Expects the event args to be ButtonSelectedEventArgs. If a social post is pending without a
    /// login, the clicked button is remembered and the login panel is shown; closing that panel
    /// resumes the flow. Otherwise refreshes timers and location, then either starts Order map 0
    /// directly or opens the powerup panel for the mode.
    /// </summary>
    private void OnDesireToReplay(System.Object sender, System.EventArgs e)
    {
        RelatedButtons.ButtonSelectedEventArgs args = (RelatedButtons.ButtonSelectedEventArgs) e;
        Button button = args.Button;
        if (ConnectionNeeded())
        {
            m_loginPanel.ClickedMissionsPanelButton = button;
            m_panelManager.ShowPanel(m_loginPanel);
        }
        else
        {
            SharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();
            Game.GlobalScoreTracker.StartRefreshingCountriesWithScores();
            Game.DeviceLocationRefresher.TryStartLocationRefresh((FixedPoint) 0);
            // The first Order campaign map skips the powerup choice and starts a normal battle
            // straight away.
            if (SharedState.Side == ESide.Order && SharedState.MapNumber == 0 && SharedState.GameType != EGameType.Multiplayer)
                SharedPanels.OnNormalStartButtonClick(this, null);
            else
            {
                if (SharedState.GameType != EGameType.Multiplayer)
                    m_panelManager.ShowPanel(SharedPanels.PowerupsPanelForCampaign);
                else
                {
                    // Multiplayer asks for fresh action-server info before its powerup panel
                    // opens.
                    Game.MainServerCommunications.RequestUpdateActionServerInfo();
                    m_panelManager.ShowPanel(SharedPanels.PowerupsPanelForMultiplayer);
                }
            }
        }
    }

    private void CalculateAndAssignRewards()
    {
        int nGoldReward = CalculateGoldReward();
        int nDiamondsReward = CalculateDiamondsReward();
        AssignRewards(nGoldReward, nDiamondsReward);
    }

    /// <summary>
    /// Gold = round((max(warrior damage, building damage) × 8)^0.72), quartered on defeat. For
    /// example, 1000 damage gives 8000^0.72 ≈ 646 gold on a win, and about 162 on a loss.
    /// </summary>
    private int CalculateGoldReward()
    {
        int nGoldReward = Mathf.RoundToInt(Mathf.Pow(Mathf.Max(SharedState.DamageDoneByPlayerWarriors, SharedState.DamageDoneByPlayerBuildings) * 8f, 0.72f));
        if (SharedState.LastGame == ELastGame.Defeat)
            nGoldReward = Mathf.RoundToInt(nGoldReward * 0.25f);
        return nGoldReward;
    }

    /// <summary>
    /// Private games pay no diamonds. Public games pay 3 for a win within 420 s, 2 for a slower
    /// win, 1 for a loss lasting over 420 s and 0 for a quicker loss. Global games pay 8 for a win.
    /// Campaign pays one diamond per completed mission, which RewardForNextDiamondAndStar depends
    /// on to pair each diamond with a list entry.
    /// </summary>
    private int CalculateDiamondsReward()
    {
        int nDiamondsReward = 0;
        if (SharedState.GameType == EGameType.Multiplayer)
        {
            switch (SharedState.MultiplayerGameType)
            {
                case EMultiplayerGameType.Private:
                    break;
                case EMultiplayerGameType.Public:
                    int nSecondsPlayed = MathFixed.RoundToInt(SharedState.TotalSecondsPlayed);
                    bool bByTime = nSecondsPlayed <= 420;
                    if (SharedState.LastGame == ELastGame.Victory)
                    {
                        nDiamondsReward += 2;
                        if (bByTime)
                            ++nDiamondsReward;
                    }
                    else if (!bByTime)
                        ++nDiamondsReward;
                    break;
                case EMultiplayerGameType.Global:
                    if (SharedState.LastGame == ELastGame.Victory)
                        nDiamondsReward = 8;
                    break;
            }
        }
        else
            nDiamondsReward = SharedState.CompletedMissionsList.Count;
        return nDiamondsReward;
    }

    /// <summary>
    /// Stores the amounts still owed and reports both to the server. The diamond report is tagged
    /// by mode: Missions, Multiplayer or Global.
    /// </summary>
    private void AssignRewards(int nGoldReward, int nDiamondsReward)
    {
        SharedState.RewardGold.Set(nGoldReward);
        SharedState.RewardDiamonds.Set(nDiamondsReward);
        Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Combat", "-", nGoldReward, "Gold");
        string segment = SharedState.GameType != EGameType.Multiplayer ? "Missions" : (SharedState.MultiplayerGameType != EMultiplayerGameType.Global ? "Multiplayer" : "Global");
        Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", segment, "-", nDiamondsReward, "Diamonds");
    }

    /// <summary>
    /// Swaps the choice box for the second box in its rating form and wires Confirm to open the
    /// store page.
    /// </summary>
    protected void OnLikeGameYesClick(System.Object sender, System.EventArgs e)
    {
        m_panelManager.CloseCurrentPanel();
        m_messageRateOrFeedback.BtnConfirm.OnClickEvent += OnRateTheGameClick;
        m_panelManager.ShowPanel(m_messageRateOrFeedback);
    }

    protected void OnRateTheGameClick(System.Object sender, System.EventArgs e)
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.talritec.battletowersandroid");
        SharedState.DontAskToRateAgain = true;
        OnFadeOutToCampaignMap(sender, e);
    }

    /// <summary>
    /// Rewrites the second box's title, message and button text for feedback, refits the button
    /// text, and wires Confirm to the mail draft.
    /// </summary>
    protected void OnLikeGameNoClick(System.Object sender, System.EventArgs e)
    {
        m_panelManager.CloseCurrentPanel();
        m_messageRateOrFeedback.Title = SharedState.Texts.GetText("Feedback");
        m_messageRateOrFeedback.Message.SetText(SharedState.Texts.GetText("WouldYouLikeToSendFeedback"));
        m_messageRateOrFeedback.TextConfirm.Value = SharedState.Texts.GetText("Sure");
        m_messageRateOrFeedback.TextConfirm.ResizeToFitTextFixNoStretch();
        m_messageRateOrFeedback.BtnConfirm.OnClickEvent += OnFeedbackEmailClick;
        m_panelManager.ShowPanel(m_messageRateOrFeedback);
    }

    /// <summary>
    /// Closing the rating or feedback box counts as a final answer: the prompt is switched off for
    /// good before leaving.
    /// </summary>
    protected void OnCloseRatingAndDontAskAgainClick(System.Object sender, System.EventArgs e)
    {
        SharedState.DontAskToRateAgain = true;
        OnFadeOutToCampaignMap(sender, e);
    }

    protected void OnFeedbackEmailClick(System.Object sender, System.EventArgs e)
    {
        Application.OpenURL("mailto:feedback@studio.example?subject=Feedback&body=I%27d%20like%20to%20let%20you%20know%20that%3A");
        SharedState.DontAskToRateAgain = true;
        OnFadeOutToCampaignMap(sender, e);
    }

    /// <summary>
    /// Triggered by SharedPanels when a battle start is chosen. It tidies the panel stack, records
    /// Replay as the post-fade action, and starts the fade-out.
    /// </summary>
    private void OnFadeOutToReplay(object sender, EventArgs e)
    {
        Game.SoundPlayer.PlayOneShot(m_sndPlayGame);
        m_panelManager.FlushHiddenPanels();
        m_panelManager.PushCurrentPanelByItself();
        m_eOnFadeFinishedAction = EndGame.EOnFadeFinishAction.Replay;
        StartFadeoutToLoadingScreen();
    }  

    /// <summary>
    /// The rating prompt needs all of these: the cooldown elapsed or never asked, not opted out, a
    /// victory, a map index at least the configured minimum, and a non-multiplayer game.
    /// </summary>
    protected bool AskToRateTheGame()
    {
        return m_bCanShowRateTheGame && !SharedState.DontAskToRateAgain && SharedState.LastGame == ELastGame.Victory && SharedState.MapNumber >= Global.Consts.UI.EndGame.LowestMapNumToRateTheGame && SharedState.GameType != EGameType.Multiplayer;
    }

    /// <summary>
    /// Leaving toward the map goes through the rating prompt first when eligible. Each choice in
    /// that prompt ends in OnFadeOutToCampaignMap.
    /// </summary>
    private void OnToCampaignMapClick(System.Object sender, System.EventArgs e)
    {
        if (AskToRateTheGame())
        {
            m_panelManager.ShowPanel(m_messageLikeGame);
        }
        else
        {
            OnFadeOutToCampaignMap(sender, e);
        }
    }

    /// <summary>
    /// Same login gate as replay. When it passes, the finished-campaign flag decides between
    /// EndCampaign and CampaignMap before the fade-out starts.
    /// </summary>
    private void OnFadeOutToCampaignMap(System.Object sender, System.EventArgs e)
    {
        RelatedButtons.ButtonSelectedEventArgs args = (RelatedButtons.ButtonSelectedEventArgs) e;
        Button button = args.Button;
        if (ConnectionNeeded())
        {
            m_loginPanel.ClickedMissionsPanelButton = button;
            m_panelManager.ShowPanel(m_loginPanel);
        }
        else
        {
            m_eOnFadeFinishedAction = m_bFinishedCampaign ? EndGame.EOnFadeFinishAction.EndCampaign : EndGame.EOnFadeFinishAction.CampaignMap;
            StartFadeoutToLoadingScreen();
            m_panelManager.PushBackCurrentPanelByItself();
        }
    }

    /// <summary>
    /// Refreshes the login panel's connection state, then reports whether a ticked share box is
    /// still blocked by a missing login for a map not yet rewarded on that service. It is always
    /// false without a login panel or after a defeat.
    /// </summary>
    private bool ConnectionNeeded()
    {
        if (m_loginPanel == null)
            return false;

        m_loginPanel.ConnectedToFacebook = Game.MainServerCommunications.CanPublishOnFacebook();
        m_loginPanel.ConnectedToTwitter = Game.TwitterWrapper.isLoggedIn();
        m_loginPanel.UpdateConnectionButtons();

        bool bTwitterDone = SharedState.Side == ESide.Order ? SharedState.OrderTwitterRewardedMapsArray[SharedState.MapNumber] : SharedState.ChaosTwitterRewardedMapsArray[SharedState.MapNumber];
        bool bFacebookDone = SharedState.Side == ESide.Order ? SharedState.OrderFacebookRewardedMapsArray[SharedState.MapNumber] : SharedState.ChaosFacebookRewardedMapsArray[SharedState.MapNumber];
        bool bCanDoTwitterPost = CampaingOrNormalMultiplayerPanel.TwitterCheckBox.Checked && (!m_loginPanel.ConnectedToTwitter && !bTwitterDone);
        bool bCanDoFacebookPost = CampaingOrNormalMultiplayerPanel.FacebookCheckBox.Checked && (!m_loginPanel.ConnectedToFacebook && !bFacebookDone);
        return (SharedState.LastGame == ELastGame.Victory && (bCanDoFacebookPost || bCanDoTwitterPost));
    }

    /// <summary>
    /// Fills the side-specific templates with the map title and campaign progress: round((MapNumber
    /// + 1) × 100 / map count). For example, map index 4 of 20 maps gives 25%.
    /// </summary>
    private string GetFacebookPostString()
    {
        int mapNumber = SharedState.MapNumber + 1;
        string mapName = m_missionsPanel.GetMapName();
        int completePercent = Mathf.RoundToInt(mapNumber * 100f / Global.Consts.Campaign.BattleMap.Count);
        bool order = SharedState.Side == ESide.Order;
        string stCompletePhrase = SharedState.Texts.GetText(!order ? "OurFearlessWarriors" : "OurFaithfulWarriors").Replace("{map title}", mapName);
        string stPercentPhrase = SharedState.Texts.GetText(!order ? "ChaosSideCampaignIsNow" : "OrderSideCampaignIsNow").Replace("{number}", completePercent.ToString());
        return stCompletePhrase + " " + stPercentPhrase;
    }

    /// <summary>
    /// Same progress figure as the Facebook text, plus a platform-specific tags-and-link suffix.
    /// </summary>
    private string GetTwitterPostString()
    {
        int mapNumber = SharedState.MapNumber + 1;
        int completePercent = Mathf.RoundToInt(mapNumber * 100f / Global.Consts.Campaign.BattleMap.Count);

        bool order = SharedState.Side == ESide.Order;
        string stCompletePhrase = SharedState.Texts.GetText("MapIsConquered").Replace("{map title}", m_missionsPanel.GetMapName());
        string stPercentPhrase = SharedState.Texts.GetText(!order ? "ChaosCampaignIsNow" : "OrderCampaignIsNow").Replace("{number}", completePercent.ToString());
        string stTagsAndLinkPhrase = PlatformSpecifics.GetTwitterPostTagsAndLink();

        return stCompletePhrase + " " + stPercentPhrase + " " + stTagsAndLinkPhrase;
    }

    /// <summary>
    /// Puts the loading texture above the fade (D20_AboveFade) and creates the loading text and
    /// logo at alpha 0. UpdateWorld then ties their alpha to the fade's visual phase. Ticked shares
    /// are posted only after a non-multiplayer win and only to services already connected, and each
    /// post marks the map as rewarded. Callers must set m_eOnFadeFinishedAction before calling.
    /// </summary>
    private void StartFadeoutToLoadingScreen()
    {
        m_fade.SetFadeTexture(World, m_texLoading, false, true, (int)EDepth.D20_AboveFade);
        m_textLoading = Global.Helper.CreateLoadingText(m_world, SharedState.Texts, CommonElements.FontSmall, SharedState.Side, (FixedPoint)0);
        m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo(
            m_world,
            m_texBattleTowersLogo,
            (FixedPoint)0
            );
        if (SharedState.LastGame == ELastGame.Victory && SharedState.GameType != EGameType.Multiplayer)
        {
            if (CampaingOrNormalMultiplayerPanel.FacebookCheckBox.Checked && Game.MainServerCommunications.CanPublishOnFacebook())
            {
                Dictionary<string,object> param = new Dictionary<string, object>();
                param.Add("name", SharedState.Texts.GetText("LetsPlayBattleTowers"));
                // Device builds add a link chosen by platform; editor builds post without one.
                if (!Platform.IsUnityEditor)
                {
                    if (Platform.IsUnityAndroid)
                        param.Add("link", "http://short.example/fbpost_tower");
                    if (Platform.IsUnityIPhone)
                        param.Add("link", "http://short.example/battle_fbpost");
                }
                param.Add("caption", SharedState.Texts.GetText("3DAction"));
                param.Add("description", GetFacebookPostString());
                param.Add("picture", SharedState.Side != ESide.Order ? "http://www.studio.example/facebook/ChaosIconFB.png" : "http://www.studio.example/facebook/OrderIconFB.png");
                Facebook.instance.graphRequest("me/feed", Prime31.HTTPVerb.POST, param, null);
                MarkFacebookPostDone();
                Wrappers.OnNewMapCompleteFacebookPost();
                Wrappers.OnLogGameEvent("Facebook post Map" + SharedState.MapNumber);
            }
            if (CampaingOrNormalMultiplayerPanel.TwitterCheckBox.Checked && Game.TwitterWrapper.isLoggedIn())
            {
                Game.TwitterWrapper.postUpdate(GetTwitterPostString());
                MarkTwitterPostDone();
                Wrappers.OnNewMapCompleteTwitterPost();
                Wrappers.OnLogGameEvent("Twitter post Map" + SharedState.MapNumber);
            }
        }
        m_fade.StartFading(SharedState.Side, Fade.Type.FadeOut);
    }

    /// <summary>
    /// Counts the side's sharing achievement once per map: progress rises only when this map's flag
    /// was not already set.
    /// </summary>
    protected void MarkFacebookPostDone()
    {
        if (SharedState.Side == ESide.Order && !SharedState.OrderFacebookRewardedMapsArray[SharedState.MapNumber])
        {
            SharedState.OrderFacebookRewardedMapsArray[SharedState.MapNumber] = true;
            SharedState.Achievements.Find(EOrderAchievementType.Harbinger).Progress += 1;
        }
        else if (SharedState.Side == ESide.Chaos && !SharedState.ChaosFacebookRewardedMapsArray[SharedState.MapNumber])
        {
            SharedState.ChaosFacebookRewardedMapsArray[SharedState.MapNumber] = true;
            SharedState.Achievements.Find(EChaosAchievementType.Propaganda).Progress += 1;
        }
    }

    /// <summary>
    /// Sets this map's flag for the side and adds one to the side's sharing achievement.
    /// </summary>
    protected void MarkTwitterPostDone()
    {
        switch (SharedState.Side)
        {
            case ESide.Order:
                SharedState.OrderTwitterRewardedMapsArray[SharedState.MapNumber] = true;
                SharedState.Achievements.Find(EOrderAchievementType.Harbinger).Progress += 1;
                break;
            case ESide.Chaos:
                SharedState.ChaosTwitterRewardedMapsArray[SharedState.MapNumber] = true;
                SharedState.Achievements.Find(EChaosAchievementType.Propaganda).Progress += 1;
                break;
        }
    }

    protected void OnButtonSelected(object sender, EventArgs e)
    {
        m_fade.StartFading(SharedState.Side, Fade.Type.FadeOut);
        Game.SoundPlayer.PlayOneShot(m_sndMenuClick);
    }

    /// <summary>
    /// Runs as the connect callback, but only acts if publishing is now possible. The gold and
    /// diamond bonus is granted once, guarded by a persisted flag; the panel state is refreshed
    /// every time.
    /// </summary>
    private void OnFacebookConnected()
    {
        if (!Game.MainServerCommunications.CanPublishOnFacebook())
            return;
        if (!SharedState.FacebookLoginRewarded)
        {
            SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.FacebookLoginGold);
            Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginGold, false);
            SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.FacebookLoginDiamonds);
            Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginDiamonds, true);
            Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginGold, "Gold");
            Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginDiamonds, "Diamonds");
            SharedState.FacebookLoginRewarded = true;
            Game.SoundPlayer.PlayOneShot(SharedPanels.SharedPanelsElements.m_sndGoldReward);
        }
        m_loginPanel.ConnectedToFacebook = true;
        m_loginPanel.UpdateConnectionButtons();
        m_loginPanel.UpdateClosingTimerTrigger();
        Game.MainServerCommunications.CheckFacebookIDandEmail();
        Wrappers.OnFacebookConnected();
        SharedState.ShowShareWithFriends = false;
    }

    protected void OnTwitterConnected()
    {
        OnTwitterConnected(null);
    }

    /// <summary>
    /// The bonus is paid once, guarded by TwitterLoginRewarded. The follow call and the panel
    /// refresh run on every successful login.
    /// </summary>
    private void OnTwitterConnected(string username)
    {
        Game.FollowTalriTecOnTwitter();
        if (!SharedState.TwitterLoginRewarded)
        {
            SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.TwitterLoginGold);
            Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginGold, false);
            SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.TwitterLoginDiamonds);
            Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginDiamonds, true);
            Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginGold, "Gold");
            Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginDiamonds, "Diamonds");
            SharedState.TwitterLoginRewarded = true;
            Game.SoundPlayer.PlayOneShot(SharedPanels.SharedPanelsElements.m_sndGoldReward);
        }
        m_loginPanel.ConnectedToTwitter = true;
        m_loginPanel.UpdateConnectionButtons();
        m_loginPanel.UpdateClosingTimerTrigger();
        Wrappers.OnTwitterConnected();
        SharedState.ShowShareWithFriends = false;
    }

    protected void OnTwitterFailed(string strError)
    {
        Wrappers.OnShowToast(strError);
    }

    /// <summary>
    /// Starts the Facebook connect only when not already able to publish; OnFacebookConnected runs
    /// when it completes.
    /// </summary>
    protected void OnLoginWithFacebookClick(System.Object sender, System.EventArgs e)
    {
        if (!Game.MainServerCommunications.CanPublishOnFacebook())
            Game.MainServerCommunications.ConnectToFacebook(OnFacebookConnected);
    }

    protected void OnLoginWithTwitterClick(System.Object sender, System.EventArgs e)
    {
        if (Network.EnsureIsReachable(Game) && !Game.TwitterWrapper.isLoggedIn())
        {
            Game.TwitterWrapper.showLoginDialog();
        }
    }

    /// <summary>
    /// Jumps the animation to AfterGoldDelay so it pays nothing further, then pays the remaining
    /// gold in one step and diamonds one at a time until none are owed. A second call finds nothing
    /// left and sends no progress update.
    /// </summary>
    public void ForceGiveAllRewardsRightNow()
    {
        MakeSureMissionsPanelIsVisible();
        SwitchToEndgameStage(EndGame.EEndGameStage.AfterGoldDelay);
        int nGoldReward = SharedState.RewardGold.Get();
        if (nGoldReward > 0)
            RewardGold(nGoldReward);
        int nDiamondsGiven = 0;
        while (SharedState.RewardDiamonds.Get() > 0)
        {
            RewardForNextDiamondAndStar();
            ++nDiamondsGiven;
        }
        if (nGoldReward <= 0 && nDiamondsGiven <= 0)
            return;
        Game.MainServerCommunications.SendProgressUpdate();
    }

    /// <summary>
    /// Resumes whichever action opened the panel. BtnLeft is the replay button here (the panel
    /// exists only after wins), so it goes to powerup selection; any other button leads to the map
    /// fade-out. The connection state is remembered as the default for the share checkboxes.
    /// </summary>
    public void OnLoginPanelCloseButtonClick(System.Object sender, System.EventArgs e)
    {
        if (m_loginPanel.ClickedMissionsPanelButton == m_missionsPanel.BtnLeft)
        {
            m_panelManager.CloseCurrentPanel();
            SharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();
            if (SharedState.Side == ESide.Order && SharedState.MapNumber == 0)
                SharedPanels.OnNormalStartButtonClick(this, null);
            else
                m_panelManager.ShowPanel(SharedPanels.PowerupsPanelForCampaign);
        }
        else
        {
            m_eOnFadeFinishedAction = m_bFinishedCampaign ? EndGame.EOnFadeFinishAction.EndCampaign : EndGame.EOnFadeFinishAction.CampaignMap;
            StartFadeoutToLoadingScreen();
            m_panelManager.PushBackCurrentPanelByItself();
        }
        SharedState.LastFacebookBoxChecked = m_loginPanel.ConnectedToFacebook;
        SharedState.LastTwitterBoxChecked = m_loginPanel.ConnectedToTwitter;
        SharedState.ShowShareWithFriends = false;
    }

    /// <summary>
    /// Every exit flushes outstanding rewards first so nothing owed is lost on leaving. The map
    /// exit generates a shop offer with a fixed 0.01 chance; a non-multiplayer replay reloads the
    /// last gameplay scene with the pause music.
    /// </summary>
    protected void OnFadeFinished(object sender, EventArgs e)
    {
        switch (m_eOnFadeFinishedAction)
        {
            case EndGame.EOnFadeFinishAction.CampaignMap:
                {
                    ForceGiveAllRewardsRightNow();
                    // The game was played, so a global game keeps its fee: the map refunds none.
                    SharedState.MultiplayerGameType = EMultiplayerGameType.Unknown;
                    FixedPoint fOfferProbability =  (FixedPoint)0.01f;
                    SharedState.ShopOffers.GenerateNewRandomOffer(SharedState.ItemManager, SharedState.Side, fOfferProbability);
                    SharedState.NextStageName = "CampaignMap" + SharedState.Side;
                    // Shared state is written before the scene load so the next scene reads the
                    // updated totals and next-stage name.
                    Game.WriteSharedState();
                    Game.LoadLevel("CampaignMap" + SharedState.Side);
                    break;
                }
            case EndGame.EOnFadeFinishAction.Replay:
                {
                    ForceGiveAllRewardsRightNow();
                    if (SharedState.GameType == EGameType.Multiplayer)
                        LoadMultiplayerLevel();
                    else
                    {
                        SharedState.NextStageName = "Gameplay" + SharedState.Side;
                        Game.WriteSharedState();
                        Game.MusicPlayer.clip = m_musicPause;
                        Game.MusicPlayer.Play();
                        Game.LoadLevel(Game.LastGameplaySceneName);
                    }
                    break;
                }
            case EndGame.EOnFadeFinishAction.EndCampaign:
                {
                    ForceGiveAllRewardsRightNow();
                    SharedState.NextStageName = "EndCampaignScreen" + SharedState.Side;
                    Game.FindAndSwitchToStage("EndCampaignScreen" + SharedState.Side);
                    break;
                }
            default:
                break;
        }
    }
    
    /// <summary>
    /// Advances the stage timer by one frame. When it reaches maximum, the timer returns to MIN,
    /// the stage becomes eNextStage, and the method returns true, so that call is the single frame
    /// a stage completes. Passing the current stage makes it repeat.
    /// </summary>
    protected bool ReadyForNextStage(FixedPoint fDeltaTime, FixedPoint fDuration, EndGame.EEndGameStage eNextStage)
    {
        m_stagePhase.Increment(fDeltaTime, fDuration);
        if (m_stagePhase.IsAtMax())
        {
            m_stagePhase.Value = Phase.MIN;
            m_eEndGameStage = eNextStage;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike ReadyForNextStage, this switches at once and restarts the timer.
    /// </summary>
    protected void SwitchToEndgameStage(EndGame.EEndGameStage eStage)
    {
        m_stagePhase.Value = Phase.MIN;
        m_eEndGameStage = eStage;
    }

    /// <summary>
    /// Moves one diamond from owed to owned and bumps the panel counter. Outside multiplayer it
    /// also removes the first completed mission from the list, marks it done, awards its star and
    /// re-evaluates shops and spell unlocks. Private multiplayer games pay without the star sound.
    /// </summary>
    private void RewardForNextDiamondAndStar()
    {
        SharedState.RewardDiamonds.Dec(1);
        SharedState.PlayerDiamonds.Inc(1);
        Wrappers.OnEarningGameCurrency(1, true);
        m_missionsPanel.DiamondsReward.Price += 1;
        SharedPanels.CurrencyBoxes.CurrencyDiamonds.Update(Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration, SharedState.PlayerDiamonds.Get());

        if (SharedState.GameType != EGameType.Multiplayer)
        {
            int missionListIndex = SharedState.MapNumber;
            // Takes the first list entry. Campaign diamonds equal the list count, so one entry
            // exists per diamond still owed.
            int missionIndex = SharedState.CompletedMissionsList[0];
            SharedState.CompletedMissionsList.Remove(missionIndex);
            MapMissions mapMissions = SharedState.Side == ESide.Order ? SharedState.OrderMissionLists[missionListIndex] : SharedState.ChaosMissionLists[missionListIndex];
            mapMissions.AllMissionsList[missionIndex].Completed = true;

            m_missionsPanel.MissionBars.RewardStar(missionIndex);

            SharedState.PlayerStars.Inc(1);
            int playerStars = SharedState.PlayerStars.Get();
            GameCenter.UpdateLeaderboards(playerStars);
            SharedPanels.CurrencyBoxes.CurrencyStars.Update(Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration, playerStars);

            SharedPanels.ShopPanelCenter.UpdateUpgrades();
            SharedPanels.ShopPanelLeft.UpdateUpgrades();
            SharedPanels.ShopPanelRight.UpdateUpgrades();

            CheckAndUnlockSpellsForStars();
        }
        if (SharedState.GameType != EGameType.Multiplayer || SharedState.MultiplayerGameType != EMultiplayerGameType.Private)
            Game.SoundPlayer.PlayOneShot(m_sndStarReward);
    }

    /// <summary>
    /// Walks the first MaxPowerups spells of each side in parallel. The player's side unlocks by
    /// star requirement and sets each campaign powerup's diamond cost to the stars required while
    /// it stays locked, otherwise 0. The opposite side's spells are only marked available, with no
    /// panel change.
    /// </summary>
    private void CheckAndUnlockSpellsForStars()
    {
        EMarketplaceItem[] arrOrderSpells = { EMarketplaceItem.Spell_Sprint, EMarketplaceItem.Spell_Might, 
                                              EMarketplaceItem.Spell_Heal, EMarketplaceItem.Spell_Duplicate,
                                              EMarketplaceItem.Enchantment_Repair, EMarketplaceItem.Enchantment_DoubleEffort,
                                              EMarketplaceItem.Enchantment_Armour, EMarketplaceItem.Enchantment_Explosives};
        EMarketplaceItem[] arrChaosSpells = { EMarketplaceItem.Spell_Berserker, EMarketplaceItem.Spell_StoneSkin, 
                                              EMarketplaceItem.Spell_Invisibility, EMarketplaceItem.Spell_Reanimate, 
                                              EMarketplaceItem.Enchantment_PatchUp, EMarketplaceItem.Enchantment_Fear,
                                              EMarketplaceItem.Enchantment_Spikes, EMarketplaceItem.Enchantment_Overwork};

        EMarketplaceItem[] arrUnlockedSpells = SharedState.Side == ESide.Order ? arrOrderSpells : arrChaosSpells;
        EMarketplaceItem[] arrLockedSpells = SharedState.Side == ESide.Order ? arrChaosSpells : arrOrderSpells;
        for (int n = 0; n < Global.Consts.Campaign.MaxPowerups; ++n)
        {
            EMarketplaceItem marketItem = arrUnlockedSpells[n];
            SpellItemData data = (SpellItemData) SharedState.ItemManager.GetItemData(marketItem);
            int nStars = data.StarsRequired;
            if (SharedState.PlayerStars.Get() >= nStars)
            {
                SharedState.ItemManager.GetItemData(marketItem).Available = true;
                SharedPanels.PowerupsPanelForCampaign.Powerups[n].UnlockAndZeroOutCost();
            }
            SharedPanels.PowerupsPanelForCampaign.Powerups[n].CostDiamonds = !SharedState.ItemManager.GetItemData(marketItem).Available ? nStars : 0;
            marketItem = arrLockedSpells[n];
            data = (SpellItemData) SharedState.ItemManager.GetItemData(marketItem);
            nStars = data.StarsRequired;
            if (SharedState.PlayerStars.Get() >= nStars)
            {
                SharedState.ItemManager.GetItemData(marketItem).Available = true;
            }
        }
    }

    /// <summary>
    /// Moves gold from owed to owned and updates the panel counter, currency box and shop upgrades.
    /// The count-up calls it with whatever each frame adds, including 0.
    /// </summary>
    private void RewardGold(int nGiveGold)
    {
        m_missionsPanel.GoldReward.Price += nGiveGold;
        SharedState.PlayerGold.Inc(nGiveGold);
        Wrappers.OnEarningGameCurrency(nGiveGold, false);
        SharedState.RewardGold.Dec(nGiveGold);
        SharedPanels.CurrencyBoxes.CurrencyGold.Update(Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration, SharedState.PlayerGold.Get());
        SharedPanels.ShopPanelCenter.UpdateUpgrades();
        SharedPanels.ShopPanelLeft.UpdateUpgrades();
        SharedPanels.ShopPanelRight.UpdateUpgrades();
    }

    /// <summary>
    /// Shows the results panel only when nothing else is current and it is not already visible, so
    /// a later call never steals focus from another panel. It also enables the currency boxes that
    /// SetupWorld disabled.
    /// </summary>
    private void MakeSureMissionsPanelIsVisible()
    {
        if (m_panelManager.CurrentPanel != null || m_missionsPanel.Visible)
            return;
        m_panelManager.ShowPanel(m_missionsPanel);
        SharedPanels.CurrencyBoxes.Enabled = true;
    }

    /// <summary>
    /// One step of the reward sequence per frame, gated by the stage timer. Diamonds come one per
    /// GiveDiamondsDelay; gold counts up over ShowGoldReward with an ease-out curve.
    /// </summary>
    private void EndGameAnimations(FixedPoint fDeltaTime)
    {
        switch (m_eEndGameStage)
        {
            case EndGame.EEndGameStage.InitialDelay:
                {
                    ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.InitialDelay, EndGame.EEndGameStage.ShowThePanel);
                    break;
                }
            case EndGame.EEndGameStage.ShowThePanel:
                {
                    if (ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.ShowThePanelDelay, EndGame.EEndGameStage.BeforeDiamondsReward))
                    {
                        MakeSureMissionsPanelIsVisible();
                    }
                    break;
                }
            case EndGame.EEndGameStage.BeforeDiamondsReward:
                {
                    // No diamonds owed means skipping straight to the gold stages without waiting.
                    if (SharedState.RewardDiamonds.Get() == 0)
                    {
                        m_eEndGameStage = EndGame.EEndGameStage.BeforeGoldReward;
                        break;
                    }
                    if (ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.BeforeDiamondsReward, EndGame.EEndGameStage.GiveDiamonds))
                    {
                        // Starts the GiveDiamonds phase at its maximum rather than MIN, so the
                        // first diamond is not held back by a full delay.
                        m_stagePhase.Value = Phase.MAX;
                    }
                    break;
                }
            case EndGame.EEndGameStage.GiveDiamonds:
                {
                    // GiveDiamonds loops onto itself, paying one diamond each time the delay
                    // completes, and moves to gold once none are owed.
                    if (ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.GiveDiamondsDelay, EndGame.EEndGameStage.GiveDiamonds))
                    {
                        if (SharedState.RewardDiamonds.Get() > 0)
                        {
                            RewardForNextDiamondAndStar();
                            break;
                        }
                        m_eEndGameStage = EndGame.EEndGameStage.BeforeGoldReward;
                    }
                    break;
                }
            case EndGame.EEndGameStage.BeforeGoldReward:
                {
                    if (ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.BeforeGoldDelay, EndGame.EEndGameStage.ShowGoldReward))
                    {
                        // The gold owed is captured once here as the count-up target; the sound
                        // plays only when it is non-zero.
                        m_nPlayersGoldRewardMax = SharedState.RewardGold.Get();
                        if (SharedState.RewardGold.Get() != 0)
                        {
                            Game.SoundPlayer.PlayOneShot(SharedPanels.SharedPanelsElements.m_sndGoldReward);
                            break;
                        }
                        break;
                    }
                    break;
                }
            case EndGame.EEndGameStage.ShowGoldReward:
                {
                    ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.ShowGoldReward, EndGame.EEndGameStage.AfterGoldDelay);
                    // Once the stage has already advanced, the ease value is forced to 1 so the
                    // remainder is paid. For example, with a target of 200, 150 already given and
                    // an ease of 0.9, this frame pays 180 − 150 = 30.
                    float fLerp = m_eEndGameStage != EndGame.EEndGameStage.AfterGoldDelay ? 1f - Mathf.Pow(m_stagePhase.InvValue.ToFloat(), 4f) : 1f;
                    int nTargetGoldReward = Mathf.RoundToInt(m_nPlayersGoldRewardMax * fLerp);
                    int nToGiveGold = nTargetGoldReward - m_nPlayersGoldRewardGiven;
                    m_nPlayersGoldRewardGiven += nToGiveGold;
                    RewardGold(nToGiveGold);
                    break;
                }
            case EndGame.EEndGameStage.AfterGoldDelay:
                {
                    ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.AfterGoldDelay, EndGame.EEndGameStage.TheEnd);
                    break;
                }
            case EndGame.EEndGameStage.TheEnd:
                break;
        }
    }

    /// <summary>
    /// Offers an in-game resources reward message once the fade has finished, a panel is fully
    /// shown and the reward message is not already current. A null income means there is nothing to
    /// show.
    /// </summary>
    private void CheckForRewards()
    {
        if (!m_fade.IsDone() || m_panelManager.CurrentPanel == SharedPanels.MessageReward || (m_panelManager.CurrentPanel == null || !m_panelManager.CurrentPanel.VisibilityPhase.IsAtMax()))
            return;
        IngameResourcesIncome ingameResourcesIncome = Game.GetIngameResourcesIncome();
        if (ingameResourcesIncome == null)
            return;
        SharedPanels.MessageReward.Setup(ingameResourcesIncome);
        m_panelManager.ShowPanel(SharedPanels.MessageReward);
    }

    /// <summary>
    /// Runs the reward animation first. The resources reward check happens only after the animation
    /// reaches TheEnd. Panels and hint bubbles update next, and the skip-tap and hold-help input is
    /// handled last.
    /// </summary>
    public override void UpdateWorld(World world, FixedPoint fDeltaTime)
    {
        base.UpdateWorld(world, fDeltaTime);

        EndGameAnimations(fDeltaTime);
        if (m_eEndGameStage == EndGame.EEndGameStage.TheEnd)
            CheckForRewards();
        m_missionsPanel.Update(fDeltaTime);
        if (m_loginPanel != null && (Platform.IsUnityAndroid || Platform.IsUnityIPhone))
            m_loginPanel.Update(fDeltaTime);
        SharedPanels.UpdateSharedPanels(fDeltaTime);

        if (m_tapToShopMessage != null)
        {
            // The shop hint follows the results panel's visibility while either shop flag is set,
            // and hides otherwise.
            if (SharedState.ShowClickOnShopFirstTime || SharedState.ShowClickOnShopOffer)
            {
                m_tapToShopMessage.Visible = m_missionsPanel.Visible;
                m_tapToShopMessage.UpdateBasic(fDeltaTime);
            }
            else
            {
                m_tapToShopMessage.Hide();
            }
        }
        if (m_tapRepairMessage != null)
        {
            // On map index 1 in campaign, with the powerup panel fully shown, the repair hint
            // appears until repair is selected. After that the three start-button hints take over.
            if (SharedState.MapNumber == 1 && SharedPanels.PowerupsPanelForCampaign.VisibilityPhase.IsAtMax() && SharedState.GameType != EGameType.Multiplayer)
            {
                if (!SharedPanels.PowerupsPanelForCampaign.IsRepairSelected())
                {
                    m_tapRepairMessage.ShowNextTo(SharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2((FixedPoint) (-385) * Stage.FixNoStretch, (FixedPoint)55 * Stage.FixNoStretch));
                    m_tapRepairMessage.UpdateBasic(fDeltaTime);
                    m_tapNormalStartMessage.Hide();
                    m_tapBetterStartMessage.Hide();
                    m_tapBestStartMessage.Hide();
                }
                else
                {
                    m_tapNormalStartMessage.ShowNextTo(SharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2((FixedPoint) (-395) * Stage.FixNoStretch, (FixedPoint) 195 * Stage.FixNoStretch));
                    m_tapNormalStartMessage.UpdateBasic(fDeltaTime);
                    m_tapBetterStartMessage.ShowNextTo(SharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2((FixedPoint) (-180) * Stage.FixNoStretch, (FixedPoint) 195 * Stage.FixNoStretch));
                    m_tapBetterStartMessage.UpdateBasic(fDeltaTime);
                    m_tapBestStartMessage.ShowNextTo(SharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2((FixedPoint) 30 * Stage.FixNoStretch, (FixedPoint) 195 * Stage.FixNoStretch));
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

        // The loading text and logo exist only after a fade-out starts; their alpha follows the
        // fade's visual phase.
        if (m_textLoading != null)
            m_textLoading.Alpha = m_fade.VisualPhase.Value;
        if (m_spriteBattleTowersLogo != null)
            m_spriteBattleTowersLogo.Alpha = m_fade.VisualPhase.Value;
        if (m_messageLikeGame != null)
        {
            m_messageLikeGame.Update(fDeltaTime);
            m_messageRateOrFeedback.Update(fDeltaTime);
        }

        CheckIfClickedToSkipRewardAnim(Game.Stylus);
        UpdateHelper(fDeltaTime);
    }

    /// <summary>
    /// Unity immediate-mode GUI callback. SharedPanels is null until SetupWorld runs.
    /// </summary>
    public void OnGUI()
    {
        if(SharedPanels != null)
            SharedPanels.OnGUI();
    }
}
