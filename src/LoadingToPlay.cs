/*
 * Runs the loading screen shown before a battle as a state machine that Update advances. ShowNow
 * builds the background, loading image, logo and, in multiplayer, a status text, then enters
 * FadeIn. When FadeIn ends, multiplayer moves to WaitForOpponent with a Cancel button; single
 * player shows the supercharged offer panel or moves to Play with a Play button. Both buttons lead
 * to StartFadeout, and the finished fade-out raises DoneShowingLoadingEvent and, when asked,
 * destroys what ShowNow and ShowButtons created. Init must run first, and ShowButtons must run
 * before any button method.
 */
using System;

public class LoadingToPlay
{
    public LoadingToPlay()
    {
    }

    public event EventHandler DoneShowingLoadingEvent;
    public void RaiseDoneShowingLoadingEvent()
    {
        // Raised once per completed fade-out; the Cancel path subscribes the jump to the campaign
        // map just before it starts its fade.
        DoneShowingLoadingEvent.SafeRaise(this);
    }

    public EState State
    {
        set;
        get;
    }

    private Game Game
    {
        get { return m_battle.Game; }
    }
    private SharedState SharedState
    {
        get { return Game.SharedState; }
    }
    private BattleGUI BattleGUI
    {
        get { return m_battle.GUI; }
    }

    private FixedVector2 PlayOrCancelTextOffset
    {
        get
        {
            // Multiplayer uses the empty button texture and needs no text offset; single player
            // shifts the text by an amount that depends on the side and is scaled to the screen.
            if (SharedState.GameType == EGameType.Multiplayer)
            {
                return FixedVector2.zero;
            }
            return SharedState.Side != ESide.Order ? new FixedVector2(-8 * Stage.FixX, (FixedPoint)3 * Stage.FixY) : new FixedVector2(-12 * Stage.FixX, (FixedPoint)0);
        }
    }

    private FixedPoint PlayOrCancelTextScaleMult
    {
        get { return SharedState.GameType == EGameType.Multiplayer ? (FixedPoint)0.5f : (FixedPoint)0.9f; }
    }

    public void Init(Battle battle, World world, int nDepth)
    {
        // Resets the static supercharged item to Unknown each time a loading screen is set up.
        ItemDataManager.ms_eSuperchargedItem = EMarketplaceItem.Unknown;

        m_nDepth            = nDepth;
        m_battle = battle;
        m_world     = world;
        State               = EState.Idle;
        m_helpPhase         = new Phase();
        m_texPlay = new FastTexture[] { m_battle.CommonElements.m_texBtnPlay };
        m_texPlayDisabled   = new FastTexture[] { m_battle.CommonElements.m_texBtnPlayDisabled };

        // Multiplayer shows a blank button carrying Cancel text, while single player uses the Play
        // texture; SetButtonEnabled makes the same choice when it swaps textures.
        m_spritePlayOrCancel        = new SpriteWithText(m_world, SharedState.GameType == EGameType.Multiplayer ? battle.CommonElements.m_texBtnEmpty : m_texPlay, battle.CommonElements.FontMain);
        m_spritePlayOrCancel.TextScaleMult  = PlayOrCancelTextScaleMult;
        m_spritePlayOrCancel.Colour = SharedState.Side != ESide.Order ?
                                      Global.Consts.UI.FontColour.ChaosPanelTitleTextColour :
                                      Global.Consts.UI.FontColour.OrderPanelTitleTextColour;

        m_relatedButtons    = new RelatedButtons(Game.Stylus, Game.SoundPlayer);
    }
    public bool IsButtonEnabled()
    {
        // m_btnPlayOrCancel exists only between ShowButtons and HideButtons, so calling this
        // outside that window throws.
        return m_btnPlayOrCancel.Active;
    }
    public void SetButtonEnabled(bool bEnabled)
    {
        // Textures are swapped only when the enabled state actually changes.
        if (IsButtonEnabled() != bEnabled)
        {
            m_btnPlayOrCancel.Active = bEnabled;
            if (SharedState.GameType == EGameType.Multiplayer)
            {
                m_spritePlayOrCancel.SetChangeAllButtonTextures(!bEnabled ? m_battle.CommonElements.m_texBtnEmptyDisabled : m_battle.CommonElements.m_texBtnEmpty);
            }
            else
            {
                m_spritePlayOrCancel.SetChangeAllButtonTextures(!bEnabled ? m_texPlayDisabled : m_texPlay); 
            }
        }
    }

    public void ShowNow()
    {
        // Create background.
        m_background            = m_world.Rectangles.Create();
        m_background.ResizeToFullScreenKeepAspectRatio();
        m_background.Depth      = m_nDepth + 10; // so that it will sort on top of the help system.
        m_background.Colour     = SharedState.Side == ESide.Order ? Global.Consts.Fade.Colours.Order : Global.Consts.Fade.Colours.Chaos;
        // Starts transparent; only the fade-out raises its alpha, so the side colour covers the
        // screen at the end.
        m_background.Alpha      = (FixedPoint)0;

        // Create loading image.
        m_loadingImage          = m_world.Sprites.Create();
        ((Sprite2D)m_loadingImage).Texture    = m_battle.m_texLoading;
        m_loadingImage.ResizeToFullScreenKeepAspectRatio();
        m_loadingImage.Depth      = m_nDepth;
        m_loadingImage.Alpha      = (FixedPoint)1;

        // Create logo.
        m_spriteBattleTowersLogo    = Global.Helper.CreateLoadingLogo(m_world, m_battle.m_texBattleTowersLogo, (FixedPoint)1, m_nDepth + 1);

        // Create loading text.

        if (SharedState.GameType == EGameType.Multiplayer)
        {
            m_textLoading = Global.Helper.CreateLoadingText(m_world, SharedState.Texts, m_battle.CommonElements.FontSmall, SharedState.Side, (FixedPoint)1, m_nDepth + 1);
        }

        // Init fading-in.
        State                        = EState.FadeIn;
        // Because the phase is set to MAX, the Update(0) below already finds it at max, so fade-in
        // ends at once and OnFinishedFadeIn runs inside ShowNow.
        m_helpPhase.Value           = Phase.MAX;
        Update((FixedPoint)0);
    }
    public void ShowButtons()
    {
        // Create the cancel/play button.
        FixedPoint      fNotVisPosOnTimeDurationReach;
        FixedPoint      fVisPos;

        if (SharedState.GameType == EGameType.Multiplayer)
        {
            // The multiplayer button rests at x 90 with its initial x 240 units further left
            // (-150); the single-player button rests at 690 with its initial x at 930. All values
            // are scaled by Stage.FixX.
            fVisPos           = 90 * Stage.FixX;
            fNotVisPosOnTimeDurationReach = fVisPos - 240 * Stage.FixX;
            m_spritePlayOrCancel.TextValue = SharedState.Texts.GetText("Cancel");
        }
        else
        {
            fVisPos           = 690 * Stage.FixX;
            fNotVisPosOnTimeDurationReach = fVisPos + 240 * Stage.FixX;
            m_spritePlayOrCancel.TextValue = SharedState.Texts.GetText("Play");
        }

        m_spritePlayOrCancel.TextOffset = PlayOrCancelTextOffset;
        m_spritePlayOrCancel.TextScaleMult = PlayOrCancelTextScaleMult;
        m_spritePlayOrCancel.CenterPos  = SharedState.Side != ESide.Order ? 
                                          new FixedVector2(fVisPos, (FixedPoint)418.5f * Stage.FixY) : new FixedVector2(fVisPos, (FixedPoint)415.5f * Stage.FixY);
        m_spritePlayOrCancel.Depth      = m_nDepth + 2;
        m_btnPlayOrCancel               = ButtonFactory.CreateMainMenuButton(m_spritePlayOrCancel);
        if (SharedState.GameType == EGameType.Multiplayer)
        {
            m_btnPlayOrCancel.OnClickEvent += OnButtonCancelClick;
        }
        else
        {
            m_btnPlayOrCancel.OnClickEvent += OnButtonPlayClick;
        }
        // The Initial state holds the x position set above, the Done state holds full scale and
        // alpha, and the button waits the standard loading-to-play delay before appearing.
        m_btnPlayOrCancel.State(Button.EStableState.Initial).PositionX = fNotVisPosOnTimeDurationReach;
        m_btnPlayOrCancel.State(Button.EStableState.Done).Scale    = 1;
        m_btnPlayOrCancel.State(Button.EStableState.Done).Alpha    = 1;
        m_btnPlayOrCancel.DelayBeforeAppearing  = Global.Consts.UI.Button.DelayBeforeAppearing.LoadingToPlay;

        // Add the create buttons to the manager.
        m_relatedButtons.Reset();
        // After Reset this is the only managed button; the zero-time update applies its starting
        // look at once.
        m_relatedButtons.Add(m_btnPlayOrCancel);


        // Update the buttons.
        m_relatedButtons.Update(this, new Stage.UpdateEventArgs((FixedPoint)0));
    }

    protected void HideButtons()
    {
        // Frees the button, its sprite and the logo; the background, loading image and text are
        // freed in Update's fade-out branch.
        m_relatedButtons.Remove(m_btnPlayOrCancel);               m_btnPlayOrCancel            = null;
        m_spritePlayOrCancel.DestroyResources();                  m_spritePlayOrCancel         = null;
        m_world.Sprites.Destroy(m_spriteBattleTowersLogo);  m_spriteBattleTowersLogo = null;
    }

    public void ClickPlayButton()
    {
        // Fires whichever handler ShowButtons attached, so in multiplayer this cancels.
        m_relatedButtons.SafeRaiseOnClickEvent(m_btnPlayOrCancel);
    }

    public void OnButtonCancelClick(object sender, EventArgs e)
    {
        // Ignored outside WaitForOpponent, so clicks made after the fade-out has started do
        // nothing.
        if (State == EState.WaitForOpponent)
        {
            Game.SoundPlayer.PlayOneShot(m_battle.m_sndMenuClick);
            if (SharedState.GameType == EGameType.Multiplayer)
            {
                PowerupsPanel.RefundAndClearSelectedSpells(SharedState);
            }
            // For a global match, the 5 diamonds are reported to the server and to the wrappers,
            // added to the player's count, and the match type is reset.
            if (SharedState.MultiplayerGameType == EMultiplayerGameType.Global)
            {
                Game.MainServerCommunications.SendIngameTransactionMessage("Powerups", "Refund", "Global", "-", 5, "Diamonds");
                global::Game.Wrappers.OnEarningGameCurrency(5, true);
                SharedState.PlayerDiamonds.Inc(5);
                SharedState.MultiplayerGameType = EMultiplayerGameType.Unknown;
            }
            // Communications stop before the fade. With bHideAfterFadeOut false the screen stays
            // up, and the campaign map opens when DoneShowingLoadingEvent fires.
            Game.ActionServer.StopCommunications = true;
            DoneShowingLoadingEvent += OnGoToCampaignMapEvent;
            StartFadeout(false);
        }
    }

    public void OnGoToCampaignMapEvent(object sender, EventArgs e)
    {
        m_battle.GoToCampaignMap();
    }

    public void OnButtonPlayClick(object sender, EventArgs e)
    {
        Game.SoundPlayer.PlayOneShot(m_battle.m_sndMenuClick);
        // Fade-out starts and the game resumes in the same call, and the pause menu phase is
        // forced to MIN.
        StartFadeout(true);
        m_battle.ResumeGame();
        BattleGUI.PauseMenuPhase.Value = Phase.MIN;
    }

    public void StartFadeout(bool bHideAfterFadeOut)
    {
        // m_bHideAfterFadeOut decides whether Update destroys the screen's resources when the fade
        // ends.
        m_bHideAfterFadeOut = bHideAfterFadeOut;
        State               = EState.FadeOut;
        m_helpPhase.Value   = Phase.MIN;
    }

    protected void OnFinishedFadeIn()
    {
        // Multiplayer always waits for an opponent; single player shows the supercharged offer
        // when the battle reports one, and otherwise shows the Play button.
        if (SharedState.GameType == EGameType.Multiplayer)
        {
            State           = EState.WaitForOpponent;
            ShowButtons();
        }
        else
        {
            if (m_battle.CheckForSuperchargedOffer())
            {
                State = EState.SuperPanel;
                ShowSuperchargedOffer();
            }
            else
            {
                State = EState.Play;
                ShowButtons();
            }
        }
    }

    protected void ShowSuperchargedOffer()
    {
        // Hides the logo at once; the SuperPanel state then lowers m_logoFadeOutPhase, which also
        // keeps the logo hidden later during fade-out.
        m_spriteBattleTowersLogo.Alpha = 0;

        // panel creation
        BattleGUI.SetupSuperOfferPanel();
        // set active visible
        BattleGUI.SuperOfferPanel.Visible = true;
    }

    public void Update(FixedPoint fDeltaTime)
    {
        switch (State)
        {
        case EState.FadeIn:
            // The background stays fully transparent throughout fade-in.
            m_helpPhase.Increment(fDeltaTime, Global.Consts.Battle.Pause.PanelShowDuration);
            m_background.Alpha = 0;
            if (m_helpPhase.IsAtMax())
            {
                OnFinishedFadeIn();
            }
            break;
        case EState.FadeOut:
        {
            m_helpPhase.Increment(fDeltaTime, Global.Consts.Battle.Pause.PanelHideDuration);
            // The background alpha follows the phase from MIN to MAX over PanelHideDuration, while
            // the offer panel and the button fade by its inverse.
            m_background.Alpha = m_helpPhase.Value;

            // The logo follows the loading image only if the offer never lowered
            // m_logoFadeOutPhase; otherwise it stays at 0.
            m_spriteBattleTowersLogo.Alpha = m_logoFadeOutPhase.IsAtMax() ? m_loadingImage.Alpha : 0;

            if (BattleGUI.SuperOfferPanel != null)
            {
                BattleGUI.SuperOfferPanel.SetAlpha(m_helpPhase.InvValue);
            }

            m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));

            if (m_spritePlayOrCancel != null)
            {
                m_spritePlayOrCancel.Alpha *= m_helpPhase.InvValue;
            }

            // The event is raised before any resources are destroyed, so handlers still find them
            // in place.
            if (m_helpPhase.IsAtMax())
            {
                State = EState.Idle;
                RaiseDoneShowingLoadingEvent();

                if (m_bHideAfterFadeOut)
                {
                    HideButtons();
                    m_world.Rectangles.Destroy(m_background as Rectangle2D);      m_background         = null;
                    m_world.Sprites.Destroy(m_loadingImage as Sprite2D);        m_loadingImage       = null;

                    if (m_textLoading != null)
                    {
                        m_world.Texts.Destroy(m_textLoading);         m_textLoading        = null;
                    }
                    
                }
            }
        }
            break;
        case EState.SuperPanel:
            // Fades the logo from full to zero over 0.3 delta-time units.
            m_logoFadeOutPhase.Decrement(fDeltaTime, (FixedPoint)0.3f);
            m_spriteBattleTowersLogo.Alpha = m_logoFadeOutPhase.Value;
            break;
        case EState.ClosingPanel:
            // Waits for the offer panel to finish hiding, then acts as if Play had been clicked.
            if (BattleGUI.SuperOfferPanel.VisibilityPhase.IsAtMin())
            {
            OnButtonPlayClick(this, null);
            }
            break;
        case EState.Play:
            m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));
            break;
        case EState.WaitForOpponent:

            m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));

            String      s1 = "";
            String      s2 = "";
            // The timer counts from level load, rounded to whole seconds: 125 s gives 2 minutes
            // and 5 seconds, shown as 02:05. Otherwise both strings are the connecting text.
            if (ActionServer.IsWaitingForOpponent())
            {
                String                  sEntry  = SharedState.UsePrivatePassword ? "SearchingForFriend" : "SearchingForRival";
                String                  s = SharedState.Texts.GetText(sEntry);
                s1 = s + " - 00:00";
                int                     nTimeSinceWaiting   = UnityEngine.Mathf.RoundToInt(UnityEngine.Time.timeSinceLevelLoad);
                int                     nMinutes            = nTimeSinceWaiting / 60;
                nTimeSinceWaiting -= nMinutes * 60;
                s2 = (String.Format(s + " - {0:00}:{1:00}", nMinutes, nTimeSinceWaiting));
            }
            else
            {
                s1 = SharedState.Texts.GetText("ConnectingToServer");
                s2 = s1;
            }
            // The width is measured with the 00:00 placeholder so that the left edge stays fixed
            // at ScreenWidth - fWidth - 30 units while the real time string changes width; the
            // centre is then moved right by half the real width.
            m_textLoading.Value = s1;

            m_textLoading.ResizeToFitTextFixNoStretch();
            FixedPoint      fWidth      = m_textLoading.Width;

            m_textLoading.Value = s2;
            m_textLoading.ResizeToFitTextFixNoStretch();
            m_textLoading.CenterPos = new FixedVector2(Stage.ScreenWidth - fWidth + m_textLoading.Width * (FixedPoint)0.5f - 30 * Stage.FixX, m_textLoading.CenterPos.y);
            break;
        default:
            break;
        }
    }

    public enum EState
    {
        Idle,
        FadeIn,
        SuperPanel,
        ClosingPanel,
        Play,
        WaitForOpponent,
        FadeOut,
    };

    protected Battle                                 m_battle;
    protected World                             m_world;
    protected RelatedButtons                    m_relatedButtons;
    protected Phase                             m_helpPhase;

    private FastTexture[]                       m_texPlay;
    private FastTexture[]                       m_texPlayDisabled;

    protected SpriteWithText                    m_spritePlayOrCancel;
    protected Button                            m_btnPlayOrCancel;

    protected Entity2D                          m_background;
    protected Entity2D                          m_loadingImage;
    protected Text                              m_textLoading;
    protected Sprite2D                          m_spriteBattleTowersLogo;
    /// <summary>
    /// Starts at MAX; only the SuperPanel state lowers it.
    /// </summary>
    protected Phase                             m_logoFadeOutPhase = new Phase(Phase.MAX);
    protected int                               m_nDepth;
    /// <summary>
    /// Defaults to true, but every StartFadeout call overwrites it.
    /// </summary>
    protected bool                              m_bHideAfterFadeOut = true;
};
