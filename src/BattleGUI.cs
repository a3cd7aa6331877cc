/*
 * Drives the in-battle interface: the side-specific top panels, the resource and troop counters,
 * the combat and pause buttons, the screenshot flow, the reward and currency dialogs, in-game
 * purchases, the objective banner and an optional radial menu. The constructor builds only the
 * pause panel, so Setup must run once before the first Update to create every sprite, counter and
 * dialog. Update runs each frame with the current resources, the frame time and a pause flag. It
 * advances several Phase values that slide panels in and out, writes positions and counts, and
 * ticks every owned dialog. Button handlers freeze, pause or resume the battle and flip the
 * visibility flags that the next Update reads, while the currency and reward dialogs go through
 * one PanelManager that tracks which dialog is current.
 */
using static Global;
using Prime31;
using System;
using UnityEngine;

public class BattleGUI
{
    /// <summary>
    /// Every currency, purchase, shortfall and reward dialog is shown and closed through this
    /// manager, so its CurrentPanel is what Update, CheckForRewards and TogglePauseButton test to
    /// learn which dialog is on top.
    /// </summary>
    protected PanelManager m_panelManager = new PanelManager();

    /// <summary>
    /// Part of the combat button's enabled test in Update. SetupGUIForPurchase clears it while the
    /// battle is frozen behind a purchase, and closing the purchase panel sets it again.
    /// </summary>
    protected bool m_bAttackEnabled = true;

    /// <summary>
    /// m_pauseMenuPhase rises while paused and falls otherwise, and m_overlayPhase copies it before
    /// Update adjusts it for open dialogs. m_GUIPhase is at its minimum with the top panels in
    /// place and moves to its maximum while they should be tucked away. m_BtnScreenshotPhase slides
    /// the screenshot button in and out.
    /// </summary>
    protected Phase m_pauseMenuPhase = new Phase();
    protected Phase m_overlayPhase = new Phase();
    protected Phase m_GUIPhase = new Phase();
    protected Phase m_BtnScreenshotPhase = new Phase();

    protected Game m_game;
    protected Battle m_battle;
    protected BattleResources m_currentResources;

    protected RelatedButtons m_relatedButtons;

    protected Button m_btnMissions;
    protected Button m_btnCombat;
    protected Button m_btnScreenshot;

    protected Sprite2D m_topPanelLeft;
    protected Sprite2D m_topPanelRight;

    protected Sprite2D m_troopsPanel;
    protected Sprite2D m_resourcesPanel;

    /// <summary>
    /// Only created when Global.Defines.IsBattleTowers1 is false, so Update checks it for null
    /// before using it.
    /// </summary>
    RadialContextMenu m_radialContextMenu;
    /// <summary>
    /// The selection seen by the previous Update. Comparing it with the current selection tells the
    /// radial menu whether the selection just changed.
    /// </summary>
    Model m_previousSelectedModel;

    protected PauseMissionsPanel m_pauseMissionsPanel;
    protected LoginPanel m_loginPanel;
    protected SuperchargedOfferPanel m_superOfferPanel;
    /// <summary>
    /// The item the supercharged offer is for. It stays Unknown until set through OfferItem, and
    /// SetupSuperOfferPanel and BuySpecialOfferAction both read it.
    /// </summary>
    protected EMarketplaceItem m_eOfferItem = EMarketplaceItem.Unknown;
    protected MessageBox m_messageBoxSurrender;
    protected ChoiceBox m_choiceBoxScreenshot;
    protected InGamePurchasePanel m_inGamePurchasePanel;
    /// <summary>
    /// Set by OnScreenshotClick and cleared by UpdateFlash once the white flash has fully faded.
    /// </summary>
    protected bool m_bUpdateFlash;
    /// <summary>
    /// Makes the first UpdateFlash after a click skip the phase step, so the flash rectangle stays
    /// at full alpha for that frame.
    /// </summary>
    protected bool m_bIgnoreFirstFlashUpdate = true;
    /// <summary>
    /// The two save flags are read by Update only once BattleScreenshot reports a finished image,
    /// and each is cleared after use, so one choice writes or posts exactly one image.
    /// </summary>
    protected bool m_bSaveScreenshotToFile;
    protected bool m_bSaveScreenshotToFacebook;
    protected Phase m_ScreenshotFlashPhase = new Phase();
    protected Rectangle2D m_rectScreenshotFlash;

    /// <summary>
    /// Copy of the pause flag passed to Update, also forced true at EndGame.
    /// GetOrderPauseMenuOffsetY chooses its curve from it.
    /// </summary>
    protected bool m_bPaused;

    protected bool m_bManualIconUpdate;

    protected CountText m_resource1ValueText;

    protected BattleClock m_battleClock;
    protected CountText m_divineResourceValueText;
    protected CountText m_WarriorWeakCountText;
    protected CountText m_WarriorAverageCountText;
    protected CountText m_WarriorStrongCountText;

    protected Sprite2D m_spriteMissionsBtn;
    protected Sprite2D m_spriteCombatBtn;

    /// <summary>
    /// Stores the shared battle objects and builds the loading screen helper. Sprites, counters and
    /// dialogs are left for Setup, because they need the World passed there.
    /// </summary>
    public BattleGUI(Game game, Battle battle, AudioClip sndMenuClick, BattleResources currentResources, RelatedButtons relatedButtons)
    {
        m_game = game;
        m_battle = battle;
        m_sndMenuClick = sndMenuClick;
        m_currentResources = currentResources;
        m_relatedButtons = relatedButtons;

        m_loadingToPlay = new LoadingToPlay();

        // Tutorials get no pause panel, so m_pauseMissionsPanel stays null there. Update and
        // TogglePauseButton both test IsTutorialEnabled before they touch it.
        if (!m_battle.IsTutorialEnabled())
        {
            m_pauseMissionsPanel = new PauseMissionsPanel(battle, battle.MissionElements, battle.CommonElements, null, 19);
            m_pauseMissionsPanel.RelatedButtons.DefaultClickSound = battle.m_sndMenuClick;
            // The left button opens the surrender confirmation and the right one resumes play.
            m_pauseMissionsPanel.BtnLeft.OnClickEvent += SurrenderButtonAction;
            m_pauseMissionsPanel.BtnRight.OnClickEvent += ResumeButtonAction;
            // Ticked once with zero frame time, right after its handlers are attached and before
            // any frame has run.
            m_pauseMissionsPanel.Update(FixedPoint.Zero);
        }
    }

    private IGeneralWrappers Wrappers
    {
        get
        {
            return Game.Wrappers;
        }
    }

    public PauseMissionsPanel PauseMissionsPanel
    {
        get
        {
            return m_pauseMissionsPanel;
        }
    }

    public SuperchargedOfferPanel SuperOfferPanel
    {
        get
        {
            return m_superOfferPanel;
        }
        set
        {
            m_superOfferPanel = value;
        }
    }

    public MessageBox MessageBoxSurrender
    {
        get
        {
            return m_messageBoxSurrender;
        }
        set
        {
            m_messageBoxSurrender = value;
        }
    }

    public ChoiceBox ChoiceBoxScreenshot
    {
        get
        {
            return m_choiceBoxScreenshot;
        }
        set
        {
            m_choiceBoxScreenshot = value;
        }
    }

    public InGamePurchasePanel InGamePurchasePanel
    {
        get
        {
            return m_inGamePurchasePanel;
        }
    }

    public bool AttackEnabled
    {
        get
        {
            return m_bAttackEnabled;
        }
        set
        {
            m_bAttackEnabled = value;
        }
    }

    public Phase PauseMenuPhase
    {
        get
        {
            return m_pauseMenuPhase;
        }
        set
        {
            m_pauseMenuPhase = value;
        }
    }

    public Phase OverlayPhase
    {
        get
        {
            return m_overlayPhase;
        }
        set
        {
            m_overlayPhase = value;
        }
    }

    public Phase GUIPhase
    {
        get
        {
            return m_GUIPhase;
        }
        set
        {
            m_GUIPhase = value;
        }
    }

    public bool ManualIconUpdate
    {
        get
        {
            return m_bManualIconUpdate;
        }
        set
        {
            m_bManualIconUpdate = value;
        }
    }

    public EMarketplaceItem OfferItem
    {
        get
        {
            return m_eOfferItem;
        }
        set
        {
            m_eOfferItem = value;
        }
    }

    public CountText Resource1ValueText
    {
        get
        {
            return m_resource1ValueText;
        }
    }

    public CountText DivineResourceValueText
    {
        get
        {
            return m_divineResourceValueText;
        }
        set { m_divineResourceValueText = value; }
    }

    public CountText WarriorWeakCountText
    {
        get
        {
            return m_WarriorWeakCountText;
        }
    }

    public CountText WarriorAverageCountText
    {
        get
        {
            return m_WarriorAverageCountText;
        }
    }

    public CountText WarriorStrongCountText
    {
        get
        {
            return m_WarriorStrongCountText;
        }
    }

    protected BattleMarket m_marketplace;

    public BattleMarket Marketplace
    {
        get
        {
            return m_marketplace;
        }
    }

    protected LoadingToPlay m_loadingToPlay;
    public LoadingToPlay LoadingToPlay
    {
        get
        {
            return m_loadingToPlay;
        }
        set
        {
            m_loadingToPlay = value;
        }
    }

    protected bool m_bCanPlayerHaveWeakWarriors;
    public bool CanPlayerHaveWeakWarriors
    {
        get { return m_bCanPlayerHaveWeakWarriors; }
        set { m_bCanPlayerHaveWeakWarriors = value; }
    }

    protected bool m_bCanPlayerHaveAverageWarriors;
    public bool CanPlayerHaveAverageWarriors
    {
        get { return m_bCanPlayerHaveAverageWarriors; }
        set { m_bCanPlayerHaveAverageWarriors = value; }
    }

    protected bool m_bCanPlayerHaveStrongWarriors;
    public bool CanPlayerHaveStrongWarriors
    {
        get { return m_bCanPlayerHaveStrongWarriors; }
        set { m_bCanPlayerHaveStrongWarriors = value; }
    }

    protected Phase m_ObjectivePhase = new Phase();
    public Phase ObjectivePhase
    {
        get { return m_ObjectivePhase; }
        set { m_ObjectivePhase = value; }
    }
    protected bool m_bObjectiveVisible = false;
    public bool ObjectiveVisible
    {
        get { return m_bObjectiveVisible; }
        set { m_bObjectiveVisible = value; }
    }
    protected Sprite2D m_spriteObjectivePanel;
    public Sprite2D SpriteObjectivePanel
    {
        get { return m_spriteObjectivePanel; }
        set { m_spriteObjectivePanel = value; }
    }
    protected Text m_textObjective;
    public Text TextObjective
    {
        get { return m_textObjective; }
        set { m_textObjective = value; }
    }
    protected int m_nPreviousTime = 0;

    protected bool m_bMarketplaceCanBeVisible = true;
    public bool MarketplaceCanBeVisible
    {
        // The stored flag is combined with a game-type test, so in an AI automatch this reads
        // false whatever was set. Update uses this getter, while the purchase and reward code
        // write the field directly.
        get { return m_bMarketplaceCanBeVisible && m_battle.SharedState.GameType != EGameType.AIAutomatch; }
        set { m_bMarketplaceCanBeVisible = value; }
    }
    protected bool m_bTopGuiCanBeVisible = true;
    public bool TopGuiCanBeVisible
    {
        get { return m_bTopGuiCanBeVisible; }
        set { m_bTopGuiCanBeVisible = value; }
    }
    protected bool m_bScreenshotBtnCanBeVisible = true;
    public bool ScreenshotBtnCanBeVisible
    {
        get { return m_bScreenshotBtnCanBeVisible; }
        set { m_bScreenshotBtnCanBeVisible = value; }
    }

    /// <summary>
    /// Recomputed by every Update from m_bTopGuiCanBeVisible, the pause state and the camera
    /// distance, so a value set from outside lasts only until the next frame.
    /// </summary>
    protected bool m_bTopGuiVisible = true;
    public bool TopGuiVisible
    {
        get { return m_bTopGuiVisible; }
        set { m_bTopGuiVisible = value; }
    }

    protected BattleScreenshot m_battleScreenshot;

    protected MessageBox m_messageBoxOutOfDiamonds;
    protected MessageBox m_messageBoxOutOfGold;
    protected PurchasePanel m_goldPurchasePanel;
    protected PurchasePanel m_diamondsPurchasePanel;
    protected RewardMessageBox m_messageReward;
    /// <summary>
    /// True only when CheckForRewards paused the game itself. Closing the reward therefore resumes
    /// only a pause the reward caused, and never one the player opened.
    /// </summary>
    private bool m_bRewardPausedGame;
    protected AudioClip m_sndMenuClick;

    public RewardMessageBox MessageReward
    {
        get
        {
            return m_messageReward;
        }
        set
        {
            m_messageReward = value;
        }
    }

    /// <summary>
    /// Starts at the current time, which already counts as expired. GetTrippleOffers replaces it
    /// from shared state, and Update compares it with DateTime.Now on every frame.
    /// </summary>
    protected System.DateTime m_timeTillTrippleOfferIsValid = System.DateTime.Now;

    /// <summary>
    /// Setup must have run first, because all five dialogs it checks are created there and are null
    /// before that.
    /// </summary>
    public bool IsAnyCurrencyDialogVisible()
    {
        return m_messageBoxOutOfDiamonds.Visible || m_messageBoxOutOfGold.Visible || m_goldPurchasePanel.Visible || m_diamondsPurchasePanel.Visible || m_inGamePurchasePanel.Visible;
    }

    /// <summary>
    /// A stored value of zero means no expiry and leaves the field unchanged. Any other value is
    /// decoded with DateTime.FromBinary, which reads the format that DateTime.ToBinary writes.
    /// </summary>
    public void GetTrippleOffers()
    {
        if (m_game.SharedState.TrippleOfferValidUntil != 0)
        {
            m_timeTillTrippleOfferIsValid = System.DateTime.FromBinary(m_game.SharedState.TrippleOfferValidUntil);
        }
    }

    /// <summary>
    /// Rebuilds, resizes and pixel-aligns the text only when the time differs from the previous
    /// call. For example, calling with 90 twice rebuilds once. Because m_nPreviousTime starts at 0,
    /// a first call with 0 leaves the text untouched.
    /// </summary>
    public void UpdateObjectiveText(int nTimeValue)
    {
        if (nTimeValue != m_nPreviousTime)
        {
            m_textObjective.Value = m_battle.Game.SharedState.Texts.GetText("Reinforcements") + " " + Global.Helper.GetTimeInMinutes(nTimeValue);
            m_textObjective.ResizeToFitTextFixNoStretch();
            m_textObjective.AllignPositionToPixels();
            m_nPreviousTime = nTimeValue;
        }
    }

    /// <summary>
    /// Creates a new panel on each call and attaches the close and buy handlers to it. OfferItem
    /// must be set beforehand, since its value goes both into the constructor and into
    /// SelectedItem.
    /// </summary>
    public void SetupSuperOfferPanel()
    {
        m_superOfferPanel = new SuperchargedOfferPanel(m_battle, m_battle.CommonElements, 30, m_battle.ShopElements, m_eOfferItem);
        m_superOfferPanel.SelectedItem = m_eOfferItem;
        m_superOfferPanel.BtnClose.OnClickEvent += CloseOfferAction;
        m_superOfferPanel.BtnBuyWithDiamonds.Button.OnClickEvent += BuySpecialOfferAction;
    }

    /// <summary>
    /// Charges the fixed diamond cost and reports the spending. It then records the item in the
    /// static supercharged slot before the price recalculation and the level object HP update, and
    /// finishes through the same path as closing.
    /// </summary>
    protected void BuySpecialOfferAction(object sender, EventArgs e)
    {
        m_game.SharedState.PlayerDiamonds.Dec(Global.Consts.Battle.SuperchargedOffer.CostDiamonds);
        Wrappers.OnSpendingGameCurrency(Global.Consts.Battle.SuperchargedOffer.CostDiamonds, false);

        // A static field, so the choice is visible to every reader of ItemDataManager and not just
        // to this GUI.
        ItemDataManager.ms_eSuperchargedItem = m_eOfferItem;

        // Needs m_marketplace, which Setup creates, so the offer can only be bought after Setup
        // has run.
        m_marketplace.RecalculateItemPrices();
        m_battle.UpdateLevelObjHp(m_eOfferItem);

        CloseOfferAction(this, null);
    }
    /// <summary>
    /// Hides the offer, forces LoadingToPlay into its Play state and calls its play-click handler
    /// directly. Closing and buying therefore both continue as if the player had pressed play.
    /// </summary>
    protected void CloseOfferAction(object sender, EventArgs e)
    {
        m_superOfferPanel.Visible = false;
        m_loadingToPlay.State = LoadingToPlay.EState.Play;
        m_loadingToPlay.OnButtonPlayClick(this, null);
    }


    /// <summary>
    /// Changes only alpha. UpdateObjectivePanel keeps placing both elements every frame, whatever
    /// their alpha.
    /// </summary>
    public void HideObjectivePanel()
    {
        m_spriteObjectivePanel.Alpha = 0;
        m_textObjective.Alpha = 0;
    }
    public void ShowObjectivePanel()
    {
        m_spriteObjectivePanel.Alpha = FixedPoint.One;
        m_textObjective.Alpha = FixedPoint.One;
    }
    /// <summary>
    /// While visible, the panel is made opaque and the phase advances until it reaches its maximum.
    /// While hidden, the phase falls and the alpha is cleared only once it reaches its minimum, so
    /// the slide-out stays visible. Position is recomputed every frame. The text sits 3/20 of the
    /// panel height off centre, so a 100-unit panel puts it 15 units below the sprite's centre.
    /// </summary>
    public void UpdateObjectivePanel(FixedPoint fDeltaTime)
    {
        if (m_bObjectiveVisible)
        {
            if (!m_ObjectivePhase.IsAtMax())
            {
                ShowObjectivePanel();
                FixedPoint fOrderTime = Consts.UI.ObjectivePanel.ShowTimeOrder;

                m_ObjectivePhase.Increment(fDeltaTime, fOrderTime);
            }
        }
        else
        {
            if (!m_ObjectivePhase.IsAtMin())
            {
                FixedPoint fOrderTime = Consts.UI.ObjectivePanel.HideTimeOrder;
                m_ObjectivePhase.Decrement(fDeltaTime, fOrderTime);

                if (m_ObjectivePhase.IsAtMin())
                {
                    HideObjectivePanel();
                }
            }
        }

        m_spriteObjectivePanel.CenterPos = GetObjectivePanelPos();
        m_textObjective.CenterPos = GetObjectivePanelPos() + new FixedVector2(FixedPoint.Zero, m_spriteObjectivePanel.Height * (FixedPoint)3 / (FixedPoint)20);
    }

    /// <summary>
    /// X is 660 scaled units on both sides. Base Y is -135 for Order and -105 for Chaos, plus the
    /// animated offset, with the whole sum scaled by FixNoStretch. With zero offset both Y values
    /// lie outside the 0 to ScreenHeight range.
    /// </summary>
    protected FixedVector2 GetObjectivePanelPos()
    {
        if (m_game.SharedState.Side == ESide.Order)
        {
            return new FixedVector2(660f * Stage.FixNoStretch, (-135f + GetObjectivePanelOffsetY()) * Stage.FixNoStretch);
        }
        else
        {
            return new FixedVector2(660f * Stage.FixNoStretch, (-105f + GetObjectivePanelOffsetY()) * Stage.FixNoStretch);
        }
    }

    /// <summary>
    /// While showing, the first ExtractPhase part of the phase eases in quadratically up to
    /// MaxOffset, and the rest subtracts a half-sine bump that starts and ends at MaxOffset. While
    /// hiding, the phase simply scales MaxOffset by its square. If ExtractPhase were 0.5, a value
    /// of 0.25 would give MaxOffset times 0.25, and a value of 0.75 would give p = 0.5 and
    /// MaxOffset minus the full BumpOffset.
    /// </summary>
    protected FixedPoint GetObjectivePanelOffsetY()
    {
        FixedPoint fNormalValue = m_ObjectivePhase.Value;
        if (m_bObjectiveVisible)
        {
            FixedPoint fQuadraticVaue;
            if (m_ObjectivePhase.Value <= Consts.UI.ObjectivePanel.ExtractPhase)
            {
                fQuadraticVaue = fNormalValue / Consts.UI.ObjectivePanel.ExtractPhase;

                return Consts.UI.ObjectivePanel.MaxOffset * fQuadraticVaue * fQuadraticVaue;
            }
            else
            {
                FixedPoint p = (fNormalValue - Consts.UI.ObjectivePanel.ExtractPhase) / (FixedPoint.One - Consts.UI.ObjectivePanel.ExtractPhase);
                return Consts.UI.ObjectivePanel.MaxOffset - Consts.UI.ObjectivePanel.BumpOffset * MathFixed.Sin(p * MathFixed.PI);
            }
        }
        else
        {
            return Consts.UI.ObjectivePanel.MaxOffset * fNormalValue * fNormalValue;
        }
    }

    /// <summary>
    /// The same ease-in followed by a bump as the objective panel, but driven by the pause phase
    /// and Consts.UI.Pause, with every result multiplied by FixNoStretch. When not paused, the
    /// offset is MaxOffset times the phase squared.
    /// </summary>
    protected FixedPoint GetOrderPauseMenuOffsetY()
    {
        if (m_bPaused)
        {
            FixedPoint fQuadraticVaue;
            if (m_pauseMenuPhase.Value <= Consts.UI.Pause.ExtractPhase)
            {
                fQuadraticVaue = m_pauseMenuPhase.Value / Consts.UI.Pause.ExtractPhase;

                return Consts.UI.Pause.MaxOffset * fQuadraticVaue * fQuadraticVaue*Stage.FixNoStretch;
            }
            else
            {
                FixedPoint p = (m_pauseMenuPhase.Value - Consts.UI.Pause.ExtractPhase) / (FixedPoint.One - Consts.UI.Pause.ExtractPhase);

                return (Consts.UI.Pause.MaxOffset - Consts.UI.Pause.BumpOffset * MathFixed.Sin(p * MathFixed.PI)) * Stage.FixNoStretch;
            }
        }
        else
        {
            return (Consts.UI.Pause.MaxOffset * m_pauseMenuPhase.Value * m_pauseMenuPhase.Value) * Stage.FixNoStretch;
        }
    }

    /// <summary>
    /// Lerps between the resting Y, which is half the panel height, and the tuck-in Y of -50 times
    /// FixY, using the GUI phase squared. A phase of 0.5 gives 0.25, a quarter of the way toward
    /// tucked in. X is half the combined width of the two halves.
    /// </summary>
    protected FixedVector2 GetOrderTopPanelPos()
    {
        FixedPoint fUpStayY = m_topPanelLeft.Height / 2;
        FixedPoint fUpTuckInY = -50 * Stage.FixY;
        FixedPoint pow = MathFixed.Pow(m_GUIPhase.Value, 2);
        FixedPoint fDownY = MathFixed.Lerp(fUpStayY, fUpTuckInY, pow);

        return new FixedVector2((m_topPanelLeft.Width + m_topPanelRight.Width) / 2f, fDownY);
    }


    /// <summary>
    /// The ratio is 1 at fFromTime, which gives fFromY, and 0 at fToTime, which gives fToY. Here it
    /// is reshaped to 1 - (1 - r)^2, so r = 0.5 becomes 0.75. fFromTime and fToTime must differ, or
    /// the division has a zero divisor.
    /// </summary>
    protected FixedPoint AcceleratedMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
    {
        FixedPoint fMoveRatio = (fTime - fToTime) / (fFromTime - fToTime);
        fMoveRatio = 1f - (1f - fMoveRatio) * (1f - fMoveRatio);

        FixedPoint fResultY = fToY + (fFromY - fToY) * fMoveRatio;

        return fResultY;
    }

    /// <summary>
    /// Same mapping of times to ratio, but squared, so r = 0.5 becomes 0.25. The output stays near
    /// fToY for longer and then speeds toward fFromY.
    /// </summary>
    protected FixedPoint InvAcceleratedMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
    {
        FixedPoint fMoveRatio = (fTime - fToTime) / (fFromTime - fToTime);
        fMoveRatio *= fMoveRatio;

        FixedPoint fResultY = fToY + (fFromY - fToY) * fMoveRatio;

        return fResultY;
    }

    /// <summary>
    /// Linear form of the two methods above: r = 0.5 lands exactly halfway between fToY and fFromY.
    /// </summary>
    protected FixedPoint NormalMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
    {
        FixedPoint fMoveRatio = (fTime - fToTime) / (fFromTime - fToTime);
        FixedPoint fResultY = fToY + (fFromY - fToY) * fMoveRatio;

        return fResultY;
    }

    /// <summary>
    /// Pushes the troops panel sideways by the panel width times 1 - InvValue cubed. An InvValue of
    /// 1 gives no offset, and 0.5 gives 1 - 0.125 = 0.875 of the width.
    /// </summary>
    protected FixedPoint GetChaosTroopsPanelOffsetX()
    {
        FixedPoint fUpStayX = m_troopsPanel.Width;
        FixedPoint pow = 1 - MathFixed.Pow(m_GUIPhase.InvValue, 3f);
        FixedPoint fDownX = pow*fUpStayX;

        return fDownX;
    }

    /// <summary>
    /// Mirror of the troops offset with a negative width and a squared term. An InvValue of 0.5
    /// moves the resources panel by -0.75 of its width.
    /// </summary>
    protected FixedPoint GetChaosResourcesPanelOffsetX()
    {
        FixedPoint fUpStayX = -m_resourcesPanel.Width;
        FixedPoint pow = 1 - MathFixed.Pow(m_GUIPhase.InvValue, 2f);
        FixedPoint fDownX = pow*fUpStayX;

        return fDownX;
    }

    /// <summary>
    /// Floors half the width so a panel at zero offset starts on a whole pixel. The offset then
    /// slides it horizontally, and Y stays at half the panel height.
    /// </summary>
    protected FixedVector2 GetChaosResourcesPanelPos()
    {
        return new FixedVector2(MathFixed.FloorToInt(m_resourcesPanel.Width / 2f) + GetChaosResourcesPanelOffsetX(), m_resourcesPanel.Height / 2f);
    }

    /// <summary>
    /// Keeps the panel's right edge at ScreenWidth when the offset is zero. The offset then moves
    /// it horizontally.
    /// </summary>
    protected FixedVector2 GetChaosTroopsPanelPos()
    {
        return new FixedVector2(Stage.ScreenWidth - m_troopsPanel.Width/2f + GetChaosTroopsPanelOffsetX(), m_troopsPanel.Height / 2f);
    }

    /// <summary>
    /// A warrior type counts as obtainable if the player already has one, if the item is available
    /// through the battle or through the marketplace's available list, or if auto-spawn can produce
    /// it. Any one of these is enough.
    /// </summary>
    protected bool CanAquireWarrior(EMarketplaceItem eMarketplaceItem, EWarrior eWarrior)
    {
        bool bPlayerHasThisType = m_battle.God.GetWarriorsTotalCount(eWarrior) > 0;
        bool bIsItemAvailableForPlayer = m_battle.IsMarketplaceItemAvailableForPlayer(eMarketplaceItem) ||
                                            (m_marketplace != null && m_marketplace.AvailableItemTypes.Contains(eMarketplaceItem));
        bool bCanSpawn = m_battle.AutoSpawn.CanSpawn(eWarrior);

        return bPlayerHasThisType || bIsItemAvailableForPlayer || bCanSpawn ;
    }

    /// <summary>
    /// Maps the three tiers to Mercenary, Knight and Paladin for Order, or to Goblin, Orc and
    /// Mutant for Chaos. It then enables the counters for obtainable tiers and disables the rest.
    /// Setup calls it once, and each successful trial or unlock purchase calls it again.
    /// </summary>
    protected void UpdateWarriorAvailability()
    {
        if (m_game.SharedState.Side == ESide.Order)
        {
            m_bCanPlayerHaveWeakWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Mercenary, EWarrior.Mercenary);
            m_bCanPlayerHaveAverageWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Knight, EWarrior.Knight);
            m_bCanPlayerHaveStrongWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Paladin, EWarrior.Paladin);
        }
        else
        {
            m_bCanPlayerHaveWeakWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Goblin, EWarrior.Goblin);
            m_bCanPlayerHaveAverageWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Orc, EWarrior.Orc);
            m_bCanPlayerHaveStrongWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Mutant, EWarrior.Mutant);
        }

        if (m_WarriorWeakCountText != null && m_bCanPlayerHaveWeakWarriors)
        {
            m_WarriorWeakCountText.Enable();
        }
        else
        {
            m_WarriorWeakCountText.Disable();
        }

        if (m_WarriorAverageCountText != null && m_bCanPlayerHaveAverageWarriors)
        {
            m_WarriorAverageCountText.Enable();
        }
        else
        {
            m_WarriorAverageCountText.Disable();
        }

        if (m_WarriorStrongCountText != null && m_bCanPlayerHaveStrongWarriors)
        {
            m_WarriorStrongCountText.Enable();
        }
        else
        {
            m_WarriorStrongCountText.Disable();
        }
    }

    /// <summary>
    /// Must run once after the constructor and before Update. Inside it, order matters: the Chaos
    /// resources panel is placed before the counters that read its centre, and the marketplace is
    /// built before UpdateWarriorAvailability, which reads its available item list.
    /// </summary>
    public void Setup(World world)
    {
        if (m_game.SharedState.Side == ESide.Order)
        {
            // Order uses two top panel halves. Each is scaled by FixX in width and FixNoStretch in
            // height, and their positions are overwritten every frame by UpdateOrderTopPanel.
            m_topPanelLeft = world.Sprites.Create();
            m_topPanelLeft.Texture = m_battle.m_texAllGUIPics[(int)EOrderGameplayGUIPics.TopPanelLeft];
            m_topPanelLeft.ResizeToTexture();
            m_topPanelLeft.Width *= Stage.FixX;
            m_topPanelLeft.Height *= Stage.FixNoStretch;
            // The left half's centre sits at (ScreenWidth - width) / 2, so its right edge meets
            // the screen centre, and the right half starts there. With ScreenWidth 1024 and halves
            // 512 wide, the centres are 256 and 768.
            m_topPanelLeft.CenterPos = new FixedVector2(((FixedPoint)Stage.ScreenWidth - m_topPanelLeft.Width) / 2f, m_topPanelLeft.Height / 2f);
            m_topPanelLeft.Depth = 12;

            m_topPanelRight = world.Sprites.Create();
            m_topPanelRight.Texture = m_battle.m_texAllGUIPics[(int)EOrderGameplayGUIPics.TopPanelRight];
            m_topPanelRight.ResizeToTexture();
            m_topPanelRight.Width *= Stage.FixX;
            m_topPanelRight.Height *= Stage.FixNoStretch;
            m_topPanelRight.CenterPos = new FixedVector2(((FixedPoint)Stage.ScreenWidth + m_topPanelRight.Width) / 2f, m_topPanelRight.Height / 2f);
            m_topPanelRight.Depth = 12;
        }
        else
        {
            // Chaos uses a troops panel and a resources panel instead, placed through the offset
            // helpers so they slide with the GUI phase.
            m_troopsPanel = world.Sprites.Create();
            m_troopsPanel.Texture = m_battle.m_texAllGUIPics[(int)EChaosGameplayGUIPics.TroopsPanel];
            m_troopsPanel.ResizeToTextureFixNoStretch();
            m_troopsPanel.CenterPos = GetChaosTroopsPanelPos();
            m_troopsPanel.Depth = 12;

            m_resourcesPanel = world.Sprites.Create();
            m_resourcesPanel.Texture = m_battle.m_texAllGUIPics[(int)EChaosGameplayGUIPics.ResourcesPanel];
            m_resourcesPanel.ResizeToTextureFixNoStretch();
            // Width and height are floored to whole pixels, matching the floored half width in
            // GetChaosResourcesPanelPos.
            m_resourcesPanel.Width = MathFixed.FloorToInt(m_resourcesPanel.Width);
            m_resourcesPanel.Height = MathFixed.FloorToInt(m_resourcesPanel.Height);
            m_resourcesPanel.CenterPos = GetChaosResourcesPanelPos();
            m_resourcesPanel.Depth = 12;
        }

        // Each counter is built the same way: empty or zero value, a 0.71875 scale and text depth
        // 14, above the panels at depth 12.
        m_resource1ValueText = new CountText(m_battle, 20);
        m_resource1ValueText.Text.Value = string.Empty;
        m_resource1ValueText.ZoomOnGreaterValue = true;
        m_resource1ValueText.MaxZoom = Consts.UI.CountText.MaxZoom.Resources;
        m_resource1ValueText.Scale = (FixedPoint)0.71875f;
        m_resource1ValueText.Text.Depth = 14;

        if (m_game.SharedState.Side == ESide.Order)
        {
            m_resource1ValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.OrderFood);
            m_resource1ValueText.CenterPos = new FixedVector2(235f * Stage.FixX, 28f * Stage.FixNoStretch);
        }
        else // side chaos
        {
            m_resource1ValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.ChaosFood);
            // Reads m_resourcesPanel.CenterPos, so it depends on the resources panel having been
            // placed above.
            m_resource1ValueText.CenterPos = GetChaosRes1TextPos();
        }

        //--- resource 2
        m_divineResourceValueText = new CountText(m_battle, 20);
        m_divineResourceValueText.Text.Value = string.Empty;
        m_divineResourceValueText.ZoomOnGreaterValue = true;
        m_divineResourceValueText.MaxZoom = Consts.UI.CountText.MaxZoom.Resources;
        m_divineResourceValueText.Scale = (FixedPoint)0.71875f;
        m_divineResourceValueText.Text.Depth = 14;

        if (m_game.SharedState.Side == ESide.Order)
        {
            m_divineResourceValueText.CenterPos = new FixedVector2(100f * Stage.FixX, 30f * Stage.FixNoStretch);
            m_divineResourceValueText.Text.Colour = Consts.UI.FontColour.DefaultOrder;
            m_divineResourceValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.Faith);
        }
        else // side chaos
        {
            m_divineResourceValueText.CenterPos = GetChaosDivineResTextPos();
            m_divineResourceValueText.Text.Colour = Consts.UI.FontColour.RageRes;
            m_divineResourceValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.Rage);
        }

        //--- warriors 1-3
        m_WarriorWeakCountText = new CountText(m_battle, 20);
        // These starting positions only hold until the first Update, which moves the counters
        // through UpdateOrderTopPanel or UpdateChaosGUITextPositions.
        m_WarriorWeakCountText.Value = 0;

        if (m_game.SharedState.Side != ESide.Order)
        {
            m_WarriorWeakCountText.CenterPos = new FixedVector2(Stage.ScreenWidth - 22 * Stage.FixNoStretch, 78f * Stage.FixNoStretch);
        }
        else // side order
        {
            m_WarriorWeakCountText.CenterPos = new FixedVector2(Stage.ScreenWidth - 35 * Stage.FixX, 38f * Stage.FixNoStretch);
        }

        m_WarriorWeakCountText.Scale = (FixedPoint)0.71875f;
        m_WarriorWeakCountText.Text.Depth = 14;

        m_WarriorAverageCountText = new CountText(m_battle, 20);
        m_WarriorAverageCountText.Value = 0;

        if (m_game.SharedState.Side != ESide.Order)
        {
            m_WarriorAverageCountText.CenterPos = new FixedVector2(Stage.ScreenWidth - 101 * Stage.FixNoStretch, 68f * Stage.FixNoStretch);
        }
        else // side order
        {
            m_WarriorAverageCountText.CenterPos = new FixedVector2(Stage.ScreenWidth - 128 * Stage.FixX, 29f * Stage.FixNoStretch);
        }

        m_WarriorAverageCountText.Scale = (FixedPoint)0.71875f;
        m_WarriorAverageCountText.Text.Depth = 14;

        m_WarriorStrongCountText = new CountText(m_battle, 20);
        m_WarriorStrongCountText.Value = 0;

        if (m_game.SharedState.Side != ESide.Order)
        {
            m_WarriorStrongCountText.CenterPos = new FixedVector2(Stage.ScreenWidth - 165 * Stage.FixNoStretch, 58f * Stage.FixNoStretch);
        }
        else // side order
        {
            m_WarriorStrongCountText.CenterPos = new FixedVector2(Stage.ScreenWidth - 236 * Stage.FixX, 26f * Stage.FixNoStretch);
        }

        m_WarriorStrongCountText.Scale = (FixedPoint)0.71875f;
        m_WarriorStrongCountText.Text.Depth = 14;

        //>>>>>>>>> MAIN MENU BUTTONS

        if (m_game.SharedState.Side == ESide.Order)
        {
            m_spriteMissionsBtn = world.Sprites.Create();

            // Mission button art appears only in single-player type games; multiplayer and AI
            // automatch show the surrender art instead.
            EOrderGameplayGUIPics eOrderPic = m_game.SharedState.GameType != EGameType.Multiplayer && m_game.SharedState.GameType != EGameType.AIAutomatch
                                             ? EOrderGameplayGUIPics.MissionsBtn
                                             : EOrderGameplayGUIPics.BtnSurrender;

            m_spriteMissionsBtn.Texture = m_battle.m_texAllGUIPics[(int)eOrderPic];
            m_spriteMissionsBtn.ResizeToTextureFixNoStretch();
            m_spriteMissionsBtn.Depth = 14;

            m_spriteCombatBtn = world.Sprites.Create();

            m_spriteCombatBtn.Texture = m_battle.m_texAllGUIPics[(int)EOrderGameplayGUIPics.DefenseBtn];

            m_spriteCombatBtn.ResizeToTexture();
            m_spriteCombatBtn.Width *= Stage.FixX;
            m_spriteCombatBtn.Height *= Stage.FixNoStretch;
            m_spriteCombatBtn.Depth = 14;
        }
        else
        {
            // Chaos picks its missions or surrender art by the same game-type rule as the Order
            // branch above.
            m_spriteMissionsBtn = world.Sprites.Create();

            EChaosGameplayGUIPics eChaosPic = m_game.SharedState.GameType != EGameType.Multiplayer && m_game.SharedState.GameType != EGameType.AIAutomatch
                                             ? EChaosGameplayGUIPics.MissionsBtn
                                             : EChaosGameplayGUIPics.BtnSurrender;

            m_spriteMissionsBtn.Texture = m_battle.m_texAllGUIPics[(int)eChaosPic];
            m_spriteMissionsBtn.ResizeToTextureFixNoStretch();
            m_spriteMissionsBtn.Depth = 14;

            m_spriteCombatBtn = world.Sprites.Create();

            m_spriteCombatBtn.Texture = m_battle.m_texAllGUIPics[(int)EChaosGameplayGUIPics.DefenseBtn];

            m_spriteCombatBtn.ResizeToTextureFixNoStretch();
            m_spriteCombatBtn.Depth = 14;
        }


        // The clock is placed each frame by UpdateOrderTopPanel or UpdateChaosGUITextPositions.
        m_battleClock = new BattleClock(world, m_battle);

        // A circular hit area with radius (width + height) / 4, the mean of half-width and
        // half-height. An 80 by 60 sprite gets a radius of 35. UpdateCombatButton moves its centre
        // every frame.
        m_spriteCombatBtn.ScreenArea = new ScreenAreaCircle(
            m_spriteCombatBtn.CenterPos.x,
            m_spriteCombatBtn.CenterPos.y,
            (m_spriteCombatBtn.Width + m_spriteCombatBtn.Height) / 4f);

        m_btnCombat = ButtonFactory.CreateMainMenuButton(m_spriteCombatBtn);
        m_btnCombat.OnClickEvent += OnToggleCombat;
        m_btnCombat.ClickSound = m_battle.m_sndMenuClick;
        m_relatedButtons.Add(m_btnCombat);

        // Tutorials get no missions button. The sprite is still created and is positioned directly
        // in the per-frame layout.
        if (!m_battle.IsTutorialEnabled())
        {
            m_btnMissions = ButtonFactory.CreateMainMenuButton(m_spriteMissionsBtn);
            m_btnMissions.OnClickEvent += TogglePauseButtonAction;
            m_relatedButtons.Add(m_btnMissions);
        }

        // LoadingToPlay signals when it finishes showing, and that resets the related buttons.
        m_loadingToPlay.Init(m_battle, m_game.World, 27);
        m_loadingToPlay.DoneShowingLoadingEvent += OnDoneShowingLoadingEvent;

        // Confirming ends the gameplay, and closing returns to the pause panel or resumes play,
        // depending on multiplayer.
        m_messageBoxSurrender = new MessageBox(m_battle, m_battle.CommonElements, 480f * Stage.FixNoStretch, 120f * Stage.FixNoStretch, m_battle.CommonElements.m_texBtnEmpty[0], m_battle.CommonElements.m_texBtnX, 20,
            m_battle.Game.SharedState.Texts.GetText("AreYouSure"),
            m_battle.Game.SharedState.Texts.GetText("DoYouReallyWantToAbandon"),
            m_battle.Game.SharedState.Texts.GetText("Surrender"));
        m_messageBoxSurrender.BtnConfirm.OnClickEvent += QuitButtonAction;
        m_messageBoxSurrender.BtnClose.OnClickEvent += CloseSurrenderBoxButtonAction;
        m_messageBoxSurrender.RelatedButtons.DefaultClickSound = m_battle.m_sndMenuClick;

        // Created here rather than in the constructor. BuySpecialOfferAction and
        // UpdateWarriorAvailability need it, so both require Setup first.
        m_marketplace = new BattleMarket(m_game, m_battle, m_currentResources);
        m_marketplace.Setup();

        // The objective text and panel start fully transparent. ShowObjectivePanel reveals them,
        // and the text at depth 11 draws over the panel at depth 10.
        m_textObjective = world.Texts.Create();

        m_spriteObjectivePanel = world.Sprites.Create();

        m_textObjective.Font = m_battle.CommonElements.FontSmall;
        m_textObjective.CenterPos = GetObjectivePanelPos();
        m_spriteObjectivePanel.Texture = m_battle.m_texObjectivePanel;
        m_spriteObjectivePanel.CenterPos = GetObjectivePanelPos();

        m_textObjective.Alpha = 0;
        m_textObjective.Colour = Color.black;
        m_textObjective.Scale = 0.7f;
        m_textObjective.Depth = 11;

        m_spriteObjectivePanel.Alpha = 0;
        m_spriteObjectivePanel.Scale = 1f;
        m_spriteObjectivePanel.Depth = 10;
        m_spriteObjectivePanel.ResizeToTextureFixNoStretch();

        // A full-screen white rectangle at depth 23 that stays transparent until a screenshot
        // click sets it opaque for the flash.
        m_rectScreenshotFlash = m_game.World.Rectangles.Create();
        m_rectScreenshotFlash.ResizeToFullScreen();
        m_rectScreenshotFlash.Colour = Color.white;
        m_rectScreenshotFlash.Alpha = 0;
        m_rectScreenshotFlash.Depth = 23;

        if (!Global.Defines.IsBattleTowers1)
        {
            m_radialContextMenu = new RadialContextMenu(m_battle, m_battle.CommonElements, 14);
        }

        // The screenshot button's vertical position is driven entirely by UpdateBtnScreenshot.
        Sprite2D spriteScreenshot = world.Sprites.Create();
        spriteScreenshot.Texture = m_battle.m_texBtnScreenshot;
        spriteScreenshot.ResizeToTextureFixNoStretch();
        spriteScreenshot.Depth = 12;
        m_btnScreenshot = ButtonFactory.CreateMainMenuButton(spriteScreenshot);
        m_btnScreenshot.OnClickEvent += OnScreenshotClick;
        m_relatedButtons.Add(m_btnScreenshot);

        // Choice 1 saves to the device and choice 2 goes to Facebook. Closing resumes the game and
        // re-enables the screenshot button.
        m_choiceBoxScreenshot = new ChoiceBox(m_battle, m_battle.CommonElements, 420f * Stage.FixNoStretch, 120f * Stage.FixNoStretch, m_battle.CommonElements.m_texBtnEmpty[4], m_battle.CommonElements.m_texBtnX, 20,
            m_battle.Game.SharedState.Texts.GetText("NicePicture"),
            m_battle.Game.SharedState.Texts.GetText("WhereWouldYouLikeToSave"),
            m_battle.Game.SharedState.Texts.GetText("Device"),
            m_battle.Game.SharedState.Texts.GetText("Facebook"));
        m_choiceBoxScreenshot.BtnChoice1.OnClickEvent += OnScreenshotToFileButtonClick;
        m_choiceBoxScreenshot.RelatedButtons.DefaultClickSound = m_battle.m_sndMenuClick;
        m_choiceBoxScreenshot.BtnChoice2.OnClickEvent += OnScreenshotToFacebookButtonClick;
        m_choiceBoxScreenshot.BtnClose.OnClickEvent += CloseScreenshotBoxButtonAction;

        // Uses the active camera's object and the frame, logo and QR textures. Update polls it for
        // a finished image.
        m_battleScreenshot = new BattleScreenshot(m_battle.Game, m_battle.Game.World.ActiveCamera.GameObject, m_battle.m_texScreenshotFrame, m_battle.m_texBattleTowersLogo, m_battle.m_texQRcode, m_battle.CommonElements.FontSmall);

        UpdateWarriorAvailability();

        // The login panel exists only on Android or iPhone builds outside the editor. Elsewhere
        // m_loginPanel stays null, and the Facebook choice simply closes the choice box.
        if (Platform.IsUnityAndroid || Platform.IsUnityIPhone)
        {
            if (!Platform.IsUnityEditor)
            {
                m_loginPanel = new LoginPanel(m_battle, m_battle.CommonElements, m_battle.LoginPanelElements, 21);
                m_loginPanel.BtnClose.OnClickEvent += OnLoginPanelCloseButtonClick;
                m_loginPanel.BtnClose.ClickSound = m_battle.m_sndMenuClick;
                m_loginPanel.BtnConnectFacebook.OnClickEvent += OnLoginWithFacebookClick;
                m_loginPanel.BtnConnectFacebook.ClickSound = m_battle.m_sndMenuClick;
                m_loginPanel.BtnConnectTwitter.OnClickEvent += OnLoginWithTwitterClick;
                m_loginPanel.BtnConnectTwitter.ClickSound = m_battle.m_sndMenuClick;
                // Subscribes to a static event, which Cleanup removes. Without that, the static
                // event would keep this object alive and keep calling it after the battle.
                TwitterManager.loginSucceededEvent += OnTwitterConnected;
            }
        }

        // The last argument is whether the triple-offer expiry lies in the future at this moment.
        m_inGamePurchasePanel = new InGamePurchasePanel(m_battle, m_battle.CommonElements, m_battle.SharedElements, m_battle.ShopElements, 21, m_timeTillTrippleOfferIsValid > System.DateTime.Now);
        m_inGamePurchasePanel.BtnClose.OnClickEvent += OnInGamePurchasePanelCloseButtonClick;
        m_inGamePurchasePanel.BtnClose.ClickSound = m_battle.m_sndMenuClick;
        m_inGamePurchasePanel.BtnConfirm1.OnClickEvent += OnInGamePurchasePanelBtnConfirm1Click;
        m_inGamePurchasePanel.BtnConfirm2.OnClickEvent += OnInGamePurchasePanelBtnConfirm2Click;
        m_inGamePurchasePanel.InGameCurrencyBoxes.BtnGoldPlus.OnClickEvent += OnPurchaseGoldCurrency;
        m_inGamePurchasePanel.InGameCurrencyBoxes.BtnGoldPlus.ClickSound = m_sndMenuClick;
        m_inGamePurchasePanel.InGameCurrencyBoxes.BtnDiamondPlus.OnClickEvent += OnPurchaseDiamondsCurrency;
        m_inGamePurchasePanel.InGameCurrencyBoxes.BtnDiamondPlus.ClickSound = m_sndMenuClick;

        // Refreshes the expiry from shared state before the two purchase panels are built with it.
        GetTrippleOffers();
        m_goldPurchasePanel = new PurchasePanel(m_battle, null, m_battle.CommonElements, m_battle.SharedElements, ECurrency.Gold, m_timeTillTrippleOfferIsValid, 23);
        m_goldPurchasePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_goldPurchasePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;
        m_diamondsPurchasePanel = new PurchasePanel(m_battle, null, m_battle.CommonElements, m_battle.SharedElements, ECurrency.Diamonds, m_timeTillTrippleOfferIsValid, 23);
        m_diamondsPurchasePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_diamondsPurchasePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;

        // Each shortfall box confirms into the purchase panel for the same currency and closes
        // through the panel manager.
        m_messageBoxOutOfDiamonds = new InsufficientResourcesMessageBox(m_battle, m_battle.CommonElements, m_battle.CommonElements.m_texCurrency[0], m_game.SharedState.Texts.GetText("NotEnoughDiamonds"),
                                                                        m_game.SharedState.Texts.GetText("WouldYouLikeToPurchaseMore"), m_game.SharedState.Texts.GetText("Sure"),
                                                                        27);
        m_messageBoxOutOfDiamonds.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_messageBoxOutOfDiamonds.BtnConfirm.OnClickEvent += OnDesireToPurchaseDiamondsCurrency;
        m_messageBoxOutOfDiamonds.RelatedButtons.DefaultClickSound = m_sndMenuClick;

        m_messageBoxOutOfGold = new InsufficientResourcesMessageBox(m_battle, m_battle.CommonElements, m_battle.CommonElements.m_texCurrency[1], m_game.SharedState.Texts.GetText("NotEnoughGold"),
                                                                    m_game.SharedState.Texts.GetText("WouldYouLikeToPurchaseMore"), m_game.SharedState.Texts.GetText("Sure"),
                                                                    27);
        m_messageBoxOutOfGold.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_messageBoxOutOfGold.BtnConfirm.OnClickEvent += OnDesireToPurchaseGoldCurrency;
        m_messageBoxOutOfGold.RelatedButtons.DefaultClickSound = m_sndMenuClick;

        // Confirming credits the reward and plays the gold reward sound.
        m_messageReward = new RewardMessageBox(m_battle, m_battle.CommonElements, 27);
        m_messageReward.BtnConfirm.OnClickEvent += OnRewardButtonClick;
        m_messageReward.BtnConfirm.ClickSound = m_battle.SharedElements.m_sndGoldReward;
    }

    /// <summary>
    /// Closes whichever dialog PanelManager currently treats as current.
    /// </summary>
    public void OnPanelCloseButtonClick(object sender, EventArgs e)
    {
        m_panelManager.CloseCurrentPanel();
    }

    /// <summary>
    /// Acts as a toggle: if the gold panel is already current it closes, otherwise it is shown. The
    /// diamond version below works the same way.
    /// </summary>
    public void OnPurchaseGoldCurrency(object sender, EventArgs e)
    {
        if (m_panelManager.CurrentPanel == m_goldPurchasePanel)
        {
            OnPanelCloseButtonClick(sender, e);
        }
        else
        {
            m_panelManager.ShowPanel(m_goldPurchasePanel);
        }
    }

    public void OnPurchaseDiamondsCurrency(object sender, EventArgs e)
    {
        if (m_panelManager.CurrentPanel == m_diamondsPurchasePanel)
        {
            OnPanelCloseButtonClick(sender, e);
        }
        else
        {
            m_panelManager.ShowPanel(m_diamondsPurchasePanel);
        }
    }

    protected void OnDesireToPurchaseGoldCurrency(object sender, EventArgs e)
    {
        m_panelManager.ShowPanel(m_goldPurchasePanel);
    }

    protected void OnDesireToPurchaseDiamondsCurrency(object sender, EventArgs e)
    {
        m_panelManager.ShowPanel(m_diamondsPurchasePanel);
    }

    /// <summary>
    /// Credits the reward in its currency and reports it as earned, except for rewards whose reason
    /// is a purchase. The game is then told the income was given.
    /// </summary>
    protected void OnRewardButtonClick(object sender, EventArgs e)
    {
        if (m_messageReward.Currency == ECurrency.Diamonds)
        {
            m_game.SharedState.PlayerDiamonds.Inc(m_messageReward.Reward);

            // Purchase rewards come from money already spent, so they are credited without being
            // reported as earned currency.
            if (m_messageReward.RewardReason != IngameResourcesIncome.EReason.Purchase)
            {
                Wrappers.OnEarningGameCurrency(m_messageReward.Reward, true);
            }
        }
        else
        {
            m_game.SharedState.PlayerGold.Inc(m_messageReward.Reward);
            
            if (m_messageReward.RewardReason != IngameResourcesIncome.EReason.Purchase)
            {
                    Wrappers.OnEarningGameCurrency(m_messageReward.Reward, false);
            }
        }
        m_game.OnIngameResourcesIncomeGiven();

        // With no panels hidden behind the reward box, a game paused for the reward resumes and
        // the top GUI flags are restored; otherwise the panel beneath is brought back instead.
        if (m_panelManager.GetHiddenPanelsCount() == 0)
        {
            m_panelManager.PushCurrentPanelByItself();
            if (m_bRewardPausedGame && m_battle.GameState == EGameState.Paused)
            {
                m_battle.ResumeGame();
                m_bTopGuiCanBeVisible = true;
                m_bMarketplaceCanBeVisible = true;
                m_bScreenshotBtnCanBeVisible = true;
            }
            m_bRewardPausedGame = false;
        }
        else
        {
            // Closes the reward so the panel hidden beneath it can come back.
            m_panelManager.CloseCurrentPanel();
        }
    }

    /// <summary>
    /// Only the static Twitter subscription needs undoing. Everything else belongs to the World or
    /// to this object.
    /// </summary>
    public void Cleanup(World world)
    {
        TwitterManager.loginSucceededEvent -= OnTwitterConnected;
    }

    /// <summary>
    /// Every Order element is placed relative to the panel anchor from GetOrderTopPanelPos, so
    /// counters, buttons and clock slide together with the GUI phase. The two halves are resized
    /// each frame to exact screen pixel rectangles: the left one spans from -0.5 to half the screen
    /// width, and the right one from half the width plus 0.5 to the width minus 0.5.
    /// </summary>
    protected void UpdateOrderTopPanel()
    {
        FixedVector2 posM = GetOrderTopPanelPos();
        m_topPanelLeft.ResizeToScreenPixelArea(
            (FixedPoint)(-0.5f),
            posM.y - m_topPanelLeft.Height / 2 - 0.25f,
            (FixedPoint)(Stage.ScreenWidth / 2),
            posM.y + m_topPanelLeft.Height / 2 - 1.25f);

        m_topPanelRight.ResizeToScreenPixelArea(
            (FixedPoint)(Stage.ScreenWidth / 2 + 0.5f),
            posM.y - m_topPanelRight.Height / 2 - 0.25f,
            (FixedPoint)(Stage.ScreenWidth - 0.5f),
            posM.y + m_topPanelRight.Height / 2 - 1.25f);

        m_WarriorWeakCountText.CenterPos = posM + new FixedVector2(367f * Stage.FixX, -17f * Stage.FixNoStretch);
        m_WarriorAverageCountText.CenterPos = posM + new FixedVector2(273f * Stage.FixX, -27f * Stage.FixNoStretch);
        m_WarriorStrongCountText.CenterPos = posM + new FixedVector2(166f * Stage.FixX, -29f * Stage.FixNoStretch);

        FixedVector2 tMissions = posM + new FixedVector2(-78f * Stage.FixX, -23f * Stage.FixNoStretch);

        // Without a missions button, as in tutorials, the bare sprite is moved instead.
        if (m_btnMissions != null)
        {
            m_btnMissions.SetPositionForAllStates(tMissions);
            m_btnMissions.UpdateSurface();
        }
        else
        {
            m_spriteMissionsBtn.CenterPos = tMissions;
        }

        m_battleClock.Update(posM + new FixedVector2(76.5f * Stage.FixX, -23f * Stage.FixNoStretch));

        m_btnCombat.SetPositionForAllStates(posM + new FixedVector2(0f * Stage.FixX, m_spriteCombatBtn.Height / 2f - 47f * Stage.FixNoStretch));
        m_btnCombat.UpdateSurface();

        m_resource1ValueText.CenterPos = posM + new FixedVector2(-165f * Stage.FixX, -28f * Stage.FixNoStretch);
        m_divineResourceValueText.CenterPos = posM + new FixedVector2(-300f * Stage.FixX, -25f * Stage.FixNoStretch);
    }

    /// <summary>
    /// The button shows only when allowed, active, with the pause menu fully hidden, the GUI phase
    /// at its maximum and no screenshot being built. Its Y lerps from just below the screen height
    /// to 60 scaled units above it, using the phase to the power 2.5, so a phase of 0.5 covers
    /// about 18% of the way.
    /// </summary>
    protected void UpdateBtnScreenshot(FixedPoint fDeltaTime)
    {
        bool bShowBtnScreenshot = m_bScreenshotBtnCanBeVisible && m_btnScreenshot.Active
                                    && m_pauseMenuPhase.IsAtMin() && m_GUIPhase.IsAtMax() && !m_battleScreenshot.IsBuildingScreenshot();
        m_BtnScreenshotPhase.IncrementOrDecrement(bShowBtnScreenshot, fDeltaTime, Global.Consts.UI.Screenshot.ShowDuration, Global.Consts.UI.Screenshot.HideDuration);

        FixedPoint fMaxY = (FixedPoint)Stage.ScreenHeight + 60f * Stage.FixY;
        FixedPoint fMinY = (FixedPoint)Stage.ScreenHeight - 60f * Stage.FixNoStretch;
        FixedPoint pow = MathFixed.Pow(m_BtnScreenshotPhase.Value, (FixedPoint)2.5f);
        m_btnScreenshot.SetPositionForAllStates(new FixedVector2((FixedPoint)Stage.ScreenWidth - 60f * Stage.FixX, MathFixed.Lerp(fMaxY, fMinY, pow)));
    }

    /// <summary>
    /// Waits one frame after the click. It then raises the flash phase and sets the rectangle's
    /// alpha to the phase's inverse value, so the white overlay fades out. At the maximum, the
    /// phase resets to its minimum for the next shot, the battle is unfrozen and immediately
    /// paused, and the save-choice box opens.
    /// </summary>
    protected void UpdateFlash(FixedPoint fDeltaTime)
    {
        if (m_bUpdateFlash)
        {
            if (!m_ScreenshotFlashPhase.IsAtMax())
            {
                if (m_bIgnoreFirstFlashUpdate)
                {
                    m_bIgnoreFirstFlashUpdate = false;
                }
                else
                {
                    m_ScreenshotFlashPhase.Increment(fDeltaTime, Global.Consts.UI.Screenshot.FlashDuration);
                }
                m_rectScreenshotFlash.Alpha = m_ScreenshotFlashPhase.InvValue;
            }
            else
            {
                m_ScreenshotFlashPhase.Value = Phase.MIN;
                // Unfreeze comes before pause so the battle ends up paused, not frozen, behind the
                // choice box. CloseScreenshotBoxButtonAction resumes it later.
                m_battle.UnfreezeGame();
                m_battle.PauseGame();
                m_choiceBoxScreenshot.Visible = true;
                m_bUpdateFlash = false;
            }
        }
    }

    #region --- SOCIAL CONNECTION ---

    /// <summary>
    /// Does nothing unless publishing is now possible. The first successful connection grants the
    /// gold and diamond bonus once, guarded by FacebookLoginRewarded. The login panel is then
    /// hidden, the Facebook save flag is set and the choice box is closed, so Update posts the
    /// pending screenshot once it is ready.
    /// </summary>
    protected void OnFacebookConnected()
    {
        if (!m_battle.Game.MainServerCommunications.CanPublishOnFacebook())
        {
            return;
        }

        if (!m_battle.Game.SharedState.FacebookLoginRewarded)
        {
            m_battle.Game.SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.FacebookLoginGold);
            Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginGold, false);

            m_battle.Game.SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.FacebookLoginDiamonds);
            Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginDiamonds, true);

            m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Battle", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginGold, ECurrency.Gold.ToString());
            m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Battle", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginDiamonds, ECurrency.Diamonds.ToString());

            m_battle.Game.SharedState.FacebookLoginRewarded = true;
            m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndGoldReward);
            Wrappers.OnFacebookConnected();
        }

        m_loginPanel.Visible = false;
        m_loginPanel.ConnectedToFacebook = true;
        m_bSaveScreenshotToFacebook = true;
        CloseScreenshotBoxButtonAction(this, null);
        m_loginPanel.UpdateConnectionButtons();
    }

    /// <summary>
    /// Grants the Twitter bonus once, guarded by TwitterLoginRewarded. It also refreshes the login
    /// panel's buttons when that panel exists.
    /// </summary>
    protected void OnTwitterConnected(string username)
    {
        m_battle.Game.FollowTalriTecOnTwitter();
        if (!m_battle.Game.SharedState.TwitterLoginRewarded)
        {
            m_battle.Game.SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.TwitterLoginGold);
            Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginGold, false);

            m_battle.Game.SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.TwitterLoginDiamonds);
            Wrappers.OnEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginDiamonds, true);

            m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Battle", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginGold, ECurrency.Gold.ToString());
            m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Battle", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginDiamonds, ECurrency.Diamonds.ToString());

            m_battle.Game.SharedState.TwitterLoginRewarded = true;
            m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndGoldReward);
            Wrappers.OnTwitterConnected();
        }
        if (m_loginPanel != null)
        {
            m_loginPanel.ConnectedToTwitter = true;
            m_loginPanel.UpdateConnectionButtons();
        }
    }

    /// <summary>
    /// Starts a connection only when publishing is not yet possible. The callback is
    /// OnFacebookConnected.
    /// </summary>
    private void OnLoginWithFacebookClick(object sender, EventArgs e)
    {
        if (!m_battle.Game.MainServerCommunications.CanPublishOnFacebook())
        {
            m_battle.Game.MainServerCommunications.ConnectToFacebook(OnFacebookConnected);
        }
    }

    private void OnLoginWithTwitterClick(object sender, EventArgs e)
    {
        // Login via twitter
        if (Network.EnsureIsReachable(m_game) && !m_game.TwitterWrapper.isLoggedIn())
        {
            m_game.TwitterWrapper.showLoginDialog();
        }
    }

    /// <summary>
    /// Cancelling the login returns the player to the screenshot save choice.
    /// </summary>
    private void OnLoginPanelCloseButtonClick(object sender, EventArgs e)
    {
        m_loginPanel.Visible = false;
        m_choiceBoxScreenshot.Visible = true;
    }
    #endregion

    #region --- SPECIAL OFFERS IN-GAME
    /// <summary>
    /// All three overloads configure the purchase panel for their kind of purchase, then open it
    /// through SetupGUIForPurchase.
    /// </summary>
    public void ShowItemPurchase(MarketplaceItem marketItem)
    {
        m_inGamePurchasePanel.Setup(marketItem);

        SetupGUIForPurchase();
    }

    public void ShowResourcePurchase(EBattleResource eResource)
    {
        m_inGamePurchasePanel.Setup(eResource);

        SetupGUIForPurchase();
    }

    public void ShowResourcePurchase(MarketplaceItem marketItem, int nRequiredAmount)
    {
        m_inGamePurchasePanel.Setup(marketItem, nRequiredAmount);

        SetupGUIForPurchase();
    }
    
    /// <summary>
    /// Shows the purchase panel and, unless a battle intro is active, freezes the battle. It also
    /// disables input, attacking and the missions button, and hides the top GUI, marketplace and
    /// screenshot button. During an intro the panel appears without any of these changes.
    /// </summary>
    public void SetupGUIForPurchase()
    {
        m_panelManager.ShowPanel(m_inGamePurchasePanel);
        m_battle.Game.SoundPlayer.PlayOneShot(m_sndMenuClick);
        m_relatedButtons.Reset();
        if (!m_battle.HasBattleIntro)
        {
            m_battle.FreezeGame();
            m_battle.BattleInput.Enabled = false;
            AttackEnabled = false;
            // m_btnMissions is null in tutorials.
            if (m_btnMissions != null) m_btnMissions.Active = false;
            // Ignore global not paused state and show buttons 
            m_battle.Overlay.ForceShowBasic = true;
            m_bTopGuiCanBeVisible = false;
            m_bMarketplaceCanBeVisible = false;
            m_bScreenshotBtnCanBeVisible = false;
        }
    }

    /// <summary>
    /// When called from the close button, e is non-null and the pending purchase states are
    /// discarded. Internal calls pass null so the states survive for AfterPurchaseAction.
    /// Everything SetupGUIForPurchase changed is then reversed, again only when there is no battle
    /// intro.
    /// </summary>
    protected void OnInGamePurchasePanelCloseButtonClick(object sender, EventArgs e)
    {
        if (e != null)
        {
            m_battle.BattleInput.InGamePurchaseStates = new InGamePurchaseStates();
        }

        m_panelManager.CloseCurrentPanel();

        m_relatedButtons.Reset();
        if (!m_battle.HasBattleIntro)
        {
            m_battle.UnfreezeGame();
            m_battle.BattleInput.Enabled = true;
            AttackEnabled = true;
            if (m_btnMissions != null) m_btnMissions.Active = true;
            // Stop ignoring global not paused state and return to normal overlay behavior  
            m_battle.Overlay.ForceShowBasic = false;
            m_bTopGuiCanBeVisible = true;
            m_bMarketplaceCanBeVisible = true;
            m_bScreenshotBtnCanBeVisible = true;
        }
    }

    /// <summary>
    /// Confirm 1 buys a permanent unlock when UnlockedItem is set, and otherwise buys
    /// PurchaseAmount1 of the resource. A successful purchase logs a transaction with the price
    /// negated, and a failure, after the shortfall box is shown, plays the menu click.
    /// </summary>
    protected void OnInGamePurchasePanelBtnConfirm1Click(object sender, EventArgs e)
    {
        bool bConfirmSuccess;

        if (m_inGamePurchasePanel.UnlockedItem != EMarketplaceItem.Unknown)
        {
            bConfirmSuccess = PurchaseItemUnlock(m_inGamePurchasePanel.UnlockedItem, m_inGamePurchasePanel.Currency1, m_inGamePurchasePanel.Price1);
            AfterPurchaseAction(bConfirmSuccess);
            if (bConfirmSuccess)
            {
                // Items already unlocked before are logged as Enable rather than Unlock.
                if (m_inGamePurchasePanel.AlreadyUnlocked)
                {
                    m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Enable", m_inGamePurchasePanel.UnlockedItem.ToString(), "-", -m_inGamePurchasePanel.Price1, m_inGamePurchasePanel.Currency1.ToString());
                }
                else
                {
                    m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Unlock", m_inGamePurchasePanel.UnlockedItem.ToString(), "-", -m_inGamePurchasePanel.Price1, m_inGamePurchasePanel.Currency1.ToString());
                }
                OnInGamePurchasePanelCloseButtonClick(this, null);
            }
        }
        else
        {
            bConfirmSuccess = PurchaseResource(m_inGamePurchasePanel.PurchasedResource, m_inGamePurchasePanel.PurchaseAmount1, m_inGamePurchasePanel.Currency1, m_inGamePurchasePanel.Price1);
            AfterPurchaseAction(bConfirmSuccess);
            if (bConfirmSuccess)
            {
                m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Purchase", m_inGamePurchasePanel.PurchasedResource.ToString(), m_inGamePurchasePanel.PurchaseAmount1.ToString(), -m_inGamePurchasePanel.Price1, m_inGamePurchasePanel.Currency1.ToString());
                OnInGamePurchasePanelCloseButtonClick(this, null);
            }
        }

        if (!bConfirmSuccess)
        {
            m_game.SoundPlayer.PlayOneShot(m_battle.m_sndMenuClick);
        }
    }
    /// <summary>
    /// Confirm 2 is the trial option for items, which enables the item for this battle only, or the
    /// second amount for resources.
    /// </summary>
    protected void OnInGamePurchasePanelBtnConfirm2Click(object sender, EventArgs e)
    {
        bool bConfirmSuccess;

        if (m_inGamePurchasePanel.UnlockedItem != EMarketplaceItem.Unknown)
        {
            bConfirmSuccess = PurchaseItemTrial(m_inGamePurchasePanel.UnlockedItem, m_inGamePurchasePanel.Currency2, m_inGamePurchasePanel.Price2);
            AfterPurchaseAction(bConfirmSuccess);
            if (bConfirmSuccess)
            {
                m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Trial", m_inGamePurchasePanel.UnlockedItem.ToString(), "-", -m_inGamePurchasePanel.Price2, m_inGamePurchasePanel.Currency2.ToString());
                OnInGamePurchasePanelCloseButtonClick(this, null);
            }
        }
        else
        {
            bConfirmSuccess = PurchaseResource(m_inGamePurchasePanel.PurchasedResource, m_inGamePurchasePanel.PurchaseAmount2, m_inGamePurchasePanel.Currency2, m_inGamePurchasePanel.Price2);
            AfterPurchaseAction(bConfirmSuccess);
            if (bConfirmSuccess)
            {
                m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Purchase", m_inGamePurchasePanel.PurchasedResource.ToString(), m_inGamePurchasePanel.PurchaseAmount2.ToString(), -m_inGamePurchasePanel.Price2, m_inGamePurchasePanel.Currency2.ToString());
                OnInGamePurchasePanelCloseButtonClick(this, null);
            }
        }

        if (!bConfirmSuccess)
        {
            m_game.SoundPlayer.PlayOneShot(m_battle.m_sndMenuClick);
        }
    }

    /// <summary>
    /// On success, closes the purchase panel with null arguments so the pending input states are
    /// kept. If those states are ready, MakePurchases tells battle input to carry out its queued
    /// purchase. Otherwise the unlock sound plays.
    /// </summary>
    protected void AfterPurchaseAction(bool bSuccess)
    {
        if (bSuccess)
        {
            OnInGamePurchasePanelCloseButtonClick(this, null);

            if (m_battle.BattleInput.InGamePurchaseStates.HasStatesReady)
            {
                m_battle.BattleInput.InGamePurchaseStates.MakePurchases = true;
            }
            else
            {
                m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndUnlockItem);
            }
        }
    }

    /// <summary>
    /// Reuses the trial purchase, which charges the price and enables the item in the marketplace.
    /// On success it also marks the item's ItemData as available.
    /// </summary>
    protected bool PurchaseItemUnlock(EMarketplaceItem eItem, ECurrency eCurrency, int nPrice)
    {
        if (PurchaseItemTrial(eItem, eCurrency, nPrice))
        {
            ItemData itemData = m_battle.Game.SharedState.ItemManager.GetItemData(m_inGamePurchasePanel.UnlockedItem);
            itemData.Available = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Charges the price only when the panel confirms enough currency, then enables the item and
    /// refreshes warrior availability. A shortfall opens the matching out-of-gold or
    /// out-of-diamonds box and returns false.
    /// </summary>
    protected bool PurchaseItemTrial(EMarketplaceItem eItem, ECurrency eCurrency, int nPrice)
    {
        if (m_inGamePurchasePanel.HasEnoughCurrency(eCurrency, nPrice))
        {
            if (eCurrency == ECurrency.Gold)
            {
                m_battle.Game.SharedState.PlayerGold.Dec(nPrice);
                Wrappers.OnSpendingGameCurrency(nPrice, false);
            }
            else
            {
                m_battle.Game.SharedState.PlayerDiamonds.Dec(nPrice);
                Wrappers.OnSpendingGameCurrency(nPrice, false);
            }
            EnableItem(eItem);

            UpdateWarriorAvailability();

            return true;
        }
        else
        {
            if (eCurrency == ECurrency.Gold)
            {
                m_panelManager.ShowPanel(m_messageBoxOutOfGold);
            }
            else
            {
                m_panelManager.ShowPanel(m_messageBoxOutOfDiamonds);
            }
            return false;
        }
    }

    /// <summary>
    /// After the currency check passes, adds nAmount to the battle resource indexed by its enum
    /// value, then deducts the price. A shortfall opens the shortfall box, and neither the resource
    /// nor the currency changes.
    /// </summary>
    protected bool PurchaseResource(EBattleResource eResource, int nAmount, ECurrency eCurrency, int nPrice)
    {
        if (m_inGamePurchasePanel.HasEnoughCurrency(eCurrency, nPrice))
        {
            m_currentResources.AllBattleResources[(int)eResource].Inc(nAmount);

            if (eCurrency == ECurrency.Gold)
            {
                m_battle.Game.SharedState.PlayerGold.Dec(nPrice);
                Wrappers.OnSpendingGameCurrency(nPrice, false);
            }
            else
            {
                m_battle.Game.SharedState.PlayerDiamonds.Dec(nPrice);
                Wrappers.OnSpendingGameCurrency(nPrice, false);
            }

            return true;
        }
        else
        {
            if (eCurrency == ECurrency.Gold)
            {
                m_panelManager.ShowPanel(m_messageBoxOutOfGold);
            }
            else
            {
                m_panelManager.ShowPanel(m_messageBoxOutOfDiamonds);
            }
            return false;
        }
    }

    /// <summary>
    /// Marks every marketplace entry for the item as available, then adds the item to
    /// AvailableItemTypes, which CanAquireWarrior reads.
    /// </summary>
    protected void EnableItem(EMarketplaceItem eItem)
    {
        foreach (MarketplaceItem mItem in m_marketplace.AllItems)
        {
            if (mItem.Item == eItem)
            {
                mItem.Available = true;
                mItem.UpdateItemAvailability();
            }
        }
        m_marketplace.AvailableItemTypes.Add(eItem);
    }

    /// <summary>
    /// Freezes the battle, starts capturing and sets the flash rectangle fully opaque, with one
    /// ignored frame before the fade begins. The button stays inactive until the choice box closes.
    /// </summary>
    protected void OnScreenshotClick(object sender, EventArgs e)
    {
        m_relatedButtons.Reset();
        m_battle.FreezeGame();
        m_battleScreenshot.StartScreenshotCapturing();
        m_bIgnoreFirstFlashUpdate = true;
        m_rectScreenshotFlash.Alpha = FixedPoint.One;
        m_bUpdateFlash = true;
        m_btnScreenshot.Active = false;
    }

    protected void OnScreenshotToFileButtonClick(object sender, EventArgs e)
    {
        m_bSaveScreenshotToFile = true;
        m_bSaveScreenshotToFacebook = false;
        CloseScreenshotBoxButtonAction(this, null);
    }

    /// <summary>
    /// On mobile, the Facebook choice needs publishing rights. Without them the login panel
    /// replaces the choice box and the box stays open underneath. On other platforms it just closes
    /// the box without saving.
    /// </summary>
    protected void OnScreenshotToFacebookButtonClick(object sender, EventArgs e)
    {
        if (Platform.IsUnityAndroid || Platform.IsUnityIPhone)
        {
            if (m_battle.Game.MainServerCommunications.CanPublishOnFacebook())
            {
                m_bSaveScreenshotToFile = false;
                m_bSaveScreenshotToFacebook = true;
            }
            else
            {
                m_loginPanel.Visible = true;
                m_choiceBoxScreenshot.Visible = false;
                return;
            }
        }
        CloseScreenshotBoxButtonAction(this, null);
    }

    /// <summary>
    /// Resumes the battle paused by UpdateFlash and re-enables the screenshot button.
    /// </summary>
    protected void CloseScreenshotBoxButtonAction(object sender, EventArgs e)
    {
        m_choiceBoxScreenshot.Visible = false;
        m_battle.ResumeGame();
        m_relatedButtons.Reset();
        m_btnScreenshot.Active = true;
    }
    #endregion

    protected void OnToggleCombat(object sender, EventArgs e)
    {
        m_battle.ToggleCombat();
        m_relatedButtons.Reset();
    }

    protected void OnDoneShowingLoadingEvent(object sender, EventArgs e)
    {
        m_relatedButtons.Reset();
        m_relatedButtons.Reset();
    }

    protected void SurrenderButtonAction(object sender, EventArgs e)
    {
        m_pauseMissionsPanel.Visible = false;
        m_messageBoxSurrender.Visible = true;
    }

    /// <summary>
    /// In multiplayer the surrender box is the pause screen itself, so closing it resumes play.
    /// Otherwise it returns to the pause panel.
    /// </summary>
    protected void CloseSurrenderBoxButtonAction(object sender, EventArgs e)
    {
        if (m_battle.Multiplayer)
        {
            m_battle.ResumeGame();
        }
        else
        {
            m_pauseMissionsPanel.Visible = true;
        }
        m_messageBoxSurrender.Visible = false;
    }

    /// <summary>
    /// Sets the hidden position 480 scaled units off the visible one on Y before hiding, so the box
    /// slides that way as it goes.
    /// </summary>
    protected void QuitButtonAction(object sender, EventArgs e)
    {
        m_battle.QuitGameplay();
        m_messageBoxSurrender.HiddenPanelPos = m_messageBoxSurrender.VisiblePanelPos + new FixedVector2(0f, -480f * Stage.FixY);
        m_messageBoxSurrender.Visible = false;
    }

    /// <summary>
    /// Handles the pause key or button. In tutorials it toggles the skip message. During a battle
    /// intro it pauses only once the pause panel and surrender box are fully hidden. Multiplayer
    /// toggles pause together with the surrender box. Single player closes the topmost open dialog
    /// in a fixed priority order, and pauses only when none is open.
    /// </summary>
    public void TogglePauseButton()
    {
        if (m_battle.IsTutorialEnabled())
        {
            m_battle.Tutorial.ToggleSkipMessage();
        }
        else
        {
            // The intro branch always returns, even when a dialog is still animating out, so no
            // other pause handling runs during an intro.
            if (m_battle.HasBattleIntro && !this.PauseMissionsPanel.Visible && !MessageBoxSurrender.Visible)
            {
                if (this.PauseMissionsPanel.VisibilityPhase.IsAtMin() && MessageBoxSurrender.VisibilityPhase.IsAtMin())
                {
                    m_battle.BattleIntro.HideIntro();

                    ClickPauseButton();
                    m_inGamePurchasePanel.Visible = false;
                }
                return;
            }

            if (m_battle.Multiplayer)
            {
                if (m_battle.GameState == EGameState.Playing)
                {
                    m_battle.PauseGame();
                    m_messageBoxSurrender.Visible = true;
                }
                else
                {
                    m_battle.ResumeGame();
                    m_messageBoxSurrender.Visible = false;
                }
            }
            else
            {
                // The order sets priority: pause panel, surrender box, screenshot choice, purchase
                // panel, any managed dialog, then the mobile login panel.
                if (this.PauseMissionsPanel.Visible)
                {
                    ClickResumeButton();
                }
                else if (MessageBoxSurrender.Visible)
                {
                    CloseSurrenderBoxButtonAction(this, null);
                }
                else if (ChoiceBoxScreenshot.Visible)
                {
                    CloseScreenshotBoxButtonAction(this, null);
                }
                else if (m_inGamePurchasePanel.Visible)
                {
                    OnInGamePurchasePanelCloseButtonClick(this, null);
                }
                else if (m_panelManager.CurrentPanel != null &&
                            m_panelManager.CurrentPanel.Visible)
                {
                    OnPanelCloseButtonClick(this, null);
                }
                else if (m_loginPanel != null && m_loginPanel.Visible)
                {
                    if (Platform.IsUnityAndroid || Platform.IsUnityIPhone)
                    {
                        if (!Platform.IsUnityEditor)
                        {
                            OnLoginPanelCloseButtonClick(this, null);
                        }
                    }
                }
                else
                {
                    ClickPauseButton();
                }
            }
        }
    }

    /// <summary>
    /// Skipped in tutorials and intros, while a reward box is already current, and at EndGame.
    /// Income fetched while the game is playing pauses it and hides the top GUI, marketplace and
    /// screenshot button, and m_bRewardPausedGame makes OnRewardButtonClick undo exactly that.
    /// </summary>
    private void CheckForRewards()
    {
        bool bTutorial = m_battle.IsTutorialEnabled() || m_battle.HasBattleIntro;
        if (!bTutorial && m_panelManager.CurrentPanel != m_messageReward && m_battle.GameState != EGameState.EndGame)
        {
            IngameResourcesIncome income = m_battle.Game.GetIngameResourcesIncome();
            if (income != null)
            {
                if (m_battle.GameState != EGameState.Paused && m_battle.GameState != EGameState.Frozen)
                {
                    m_battle.PauseGame();
                    m_bRewardPausedGame = true;
                    m_bTopGuiCanBeVisible = false;
                    m_bMarketplaceCanBeVisible = false;
                    m_bScreenshotBtnCanBeVisible = false;
                }
                m_messageReward.Setup(income);
                m_panelManager.ShowPanel(m_messageReward);
                // Also when you close reward window, the game should unpause
            }
        }
    }

    /// <summary>
    /// Pauses only when not already paused and not in a tutorial. At EndGame the game still pauses
    /// but the pause panel stays hidden.
    /// </summary>
    private void ClickPauseButton()
    {
        if (!m_battle.IsGamePaused() && !m_battle.IsTutorialEnabled())
        {
            m_game.SoundPlayer.PlayOneShot(m_sndMenuClick);
            m_battle.PauseGame();

            if (m_battle.GameState != EGameState.EndGame)
            {
                this.PauseMissionsPanel.Visible = true;
            }
        }
    }

    private void ClickResumeButton()
    {
        if (m_battle.IsGamePaused())
        {
            m_game.SoundPlayer.PlayOneShot(m_sndMenuClick);
            ResumeButtonAction(this, null);
        }
    }

    /// <summary>
    /// Both this and ClickResumeButton check IsGamePaused, so a resume while already running does
    /// nothing.
    /// </summary>
    private void ResumeButtonAction(object sender, EventArgs e)
    {
        if (m_battle.IsGamePaused())
        {
            m_battle.ResumeGame();
            m_pauseMissionsPanel.Visible = false;
        }
    }

    private void TogglePauseButtonAction(object sender, EventArgs e)
    {
        m_relatedButtons.Reset();
        TogglePauseButton();
    }

    /// <summary>
    /// Both Chaos resource texts are offsets from the resources panel's current centre, so they
    /// follow it as it slides.
    /// </summary>
    private FixedVector2 GetChaosRes1TextPos()
    {
        return m_resourcesPanel.CenterPos + new FixedVector2(30f * Stage.FixNoStretch, 0f * Stage.FixNoStretch);
    }

    private FixedVector2 GetChaosDivineResTextPos()
    {
        return m_resourcesPanel.CenterPos + new FixedVector2(-90f * Stage.FixNoStretch, 0f * Stage.FixNoStretch);
    }

    /// <summary>
    /// Troop counters, combat button and clock add the troops panel's slide offset, so they leave
    /// with it. The missions button follows the resources panel instead.
    /// </summary>
    private void UpdateChaosGUITextPositions()
    {
        m_resource1ValueText.CenterPos = GetChaosRes1TextPos();
        m_divineResourceValueText.CenterPos = GetChaosDivineResTextPos();

        m_WarriorWeakCountText.CenterPos = new FixedVector2(Stage.ScreenWidth - 128f * Stage.FixNoStretch + GetChaosTroopsPanelOffsetX(), 59f * Stage.FixNoStretch);
        m_WarriorAverageCountText.CenterPos = new FixedVector2(Stage.ScreenWidth - 180f * Stage.FixNoStretch + GetChaosTroopsPanelOffsetX(), 59f * Stage.FixNoStretch);
        m_WarriorStrongCountText.CenterPos = new FixedVector2(Stage.ScreenWidth - 234f * Stage.FixNoStretch + GetChaosTroopsPanelOffsetX(), 59f * Stage.FixNoStretch);

        m_spriteCombatBtn.CenterPos = new FixedVector2(Stage.ScreenWidth - 52f * Stage.FixNoStretch + GetChaosTroopsPanelOffsetX(), 48f * Stage.FixNoStretch);
        m_btnCombat.SetPositionForAllStates(m_spriteCombatBtn.CenterPos);

        FixedVector2 tMissions = GetChaosResourcesPanelPos() + new FixedVector2(107f * Stage.FixNoStretch, -1f * Stage.FixNoStretch);

        if (m_btnMissions != null)
        {
            m_btnMissions.SetPositionForAllStates(tMissions);
            m_btnMissions.UpdateSurface();
        }
        else
        {
            m_spriteMissionsBtn.CenterPos = tMissions;
        }

        m_battleClock.Update(new FixedVector2(Stage.ScreenWidth - 293f * Stage.FixNoStretch + GetChaosTroopsPanelOffsetX(), 26.5f * Stage.FixNoStretch));
    }

    /// <summary>
    /// Only alpha above 0.9 blinks. s = sin(frac(time * speed) * PI) runs from 0 to 1 and back in
    /// each period. At s = 0, alpha drops to 1 - AlphaBlinkingStrength. At s = 1, alpha stays and
    /// scale grows by the full ScaleBlinkingStrength.
    /// </summary>
    protected void UpdateStrengthIndicators(ref FixedPoint rfAlpha, ref FixedPoint rfScale)
    {
        if (rfAlpha > (FixedPoint)0.9f)
        {
            FixedPoint fBlinkingSpeed = Global.Consts.UI.DayNightIcons.BlinkingSpeed;
            FixedPoint fAlphaBlinkingStrength = Global.Consts.UI.DayNightIcons.AlphaBlinkingStrength;
            FixedPoint fScaleBlinkingStrength = Global.Consts.UI.DayNightIcons.ScaleBlinkingStrength;
            FixedPoint fAredyDoneMyJob = MathFixed.Sin((((FixedPoint)UnityEngine.Time.time * fBlinkingSpeed) - ((FixedPoint)MathFixed.FloorToInt((FixedPoint)UnityEngine.Time.time * fBlinkingSpeed))) * MathFixed.PI);
            rfAlpha = rfAlpha - (rfAlpha - (1 - fAlphaBlinkingStrength)) * (1 - fAredyDoneMyJob);
            rfScale = rfScale + fAredyDoneMyJob * fScaleBlinkingStrength;
        }
    }

    /// <summary>
    /// Moves the hit circle to the sprite's current centre, sets the button's Active state, and
    /// picks the texture. Attack art is used while the player's side is spawning warriors and
    /// defense art otherwise, with the inactive variants when disabled.
    /// </summary>
    protected void UpdateCombatButton(bool bShouldBeEnabled)
    {
        ((ScreenAreaCircle)m_spriteCombatBtn.ScreenArea).X = m_spriteCombatBtn.CenterPos.x;
        ((ScreenAreaCircle)m_spriteCombatBtn.ScreenArea).Y = m_spriteCombatBtn.CenterPos.y;

        int iIndexToSwitchValues = 0;
        if (bShouldBeEnabled)
        {
            if (!m_btnCombat.Active)
            {
                m_btnCombat.Active = true;
            }

            if (m_battle.Game.SharedState.Side == ESide.Order)
            {
                iIndexToSwitchValues = !(m_battle.SpawnOrderWarriors) ? ((int)(EOrderGameplayGUIPics.DefenseBtn)) : ((int)(EOrderGameplayGUIPics.AttackBtn));
            }
            else
            {
                iIndexToSwitchValues = !(m_battle.SpawnChaosWarriors) ? ((int)(EChaosGameplayGUIPics.DefenseBtn)) : ((int)(EChaosGameplayGUIPics.AttackBtn));
            }
        }
        else
        {
            if (m_btnCombat.Active)
            {
                m_btnCombat.Active = false;
            }

            if (m_battle.Game.SharedState.Side == ESide.Order)
            {
                iIndexToSwitchValues = !(m_battle.SpawnOrderWarriors) ? ((int)(EOrderGameplayGUIPics.DefenseBtnInactive)) : ((int)(EOrderGameplayGUIPics.AttackBtnInactive));
            }
            else
            {
                iIndexToSwitchValues = !(m_battle.SpawnChaosWarriors) ? ((int)(EChaosGameplayGUIPics.DefenseBtnInactive)) : ((int)(EChaosGameplayGUIPics.AttackBtnInactive));
            }
        }

        m_spriteCombatBtn.Texture = m_battle.m_texAllGUIPics[iIndexToSwitchValues];
    }
    
    /// <summary>
    /// Runs in a fixed order: combat and missions buttons, rewards, top panel layout, the GUI and
    /// pause phases, overlay, counters, screenshot button, marketplace, screenshot saving, the
    /// flash, then every dialog, the objective panel and the radial menu. Setup must have run
    /// first.
    /// </summary>
    public void Update(BattleResources resourcesCurrent, BattleResources resourcesIncome, FixedPoint fDeltaTime, bool bPaused)
    {
        m_bPaused = bPaused || m_battle.GameState == EGameState.EndGame;
        bool bEnabled = (m_battle.GameState == EGameState.Playing || m_battle.GameState == EGameState.Frozen) && m_battle.GUI.AttackEnabled;
        // The GUI counts as blocked by the camera only when it is closer than z 12 and the camera
        // has faded the GUI alpha to zero.
        bool bCameraTooClose = m_battle.Game.World.ActiveCamera.Position.z < 12f && m_battle.Game.World.ActiveCamera.GUIAlphaMult == 0f;

        //-------- COMBAT BUTTON
        UpdateCombatButton(bEnabled);

        // MISSIONS
        if (m_btnMissions != null)
        {
            m_btnMissions.Active = m_battle.GameState == EGameState.Playing && !m_battle.HasBattleIntro && !m_battle.IsTutorialEnabled();
        }

        if (!Platform.IsUnityWebPlayer)
        {
            CheckForRewards();
        }

        //-------- TOP PANE
        if (m_game.SharedState.Side == ESide.Order)
        {
            UpdateOrderTopPanel();
        }

        // The top GUI shows only when allowed, not paused and not blocked by the camera. Showing
        // lowers m_GUIPhase toward its minimum, using the Hide* durations as the step time, and
        // hiding raises it, using the Show* durations.
        m_bTopGuiVisible = m_bTopGuiCanBeVisible && !m_bPaused
            && !bCameraTooClose;
        if (m_bTopGuiVisible)
        {
            if (!m_GUIPhase.IsAtMin())
            {
                FixedPoint fShowTime = m_game.SharedState.Side == ESide.Order ?
                                        Consts.UI.GUIPanels.HideTimeOrder :
                                        Consts.UI.GUIPanels.HideTimeChaos;

                m_GUIPhase.Decrement(fDeltaTime, fShowTime);
            }
        }
        else
        {
            if (!m_GUIPhase.IsAtMax())
            {
                FixedPoint fShowTime = m_game.SharedState.Side == ESide.Order ?
                                        Consts.UI.GUIPanels.ShowTimeOrder :
                                        Consts.UI.GUIPanels.ShowTimeChaos;

                m_GUIPhase.Increment(fDeltaTime, fShowTime);
            }
        }

        //-------- PAUSE
        if (m_bPaused)
        {
            if (!m_pauseMenuPhase.IsAtMax())
            {
                FixedPoint fShowTime = m_game.SharedState.Side == ESide.Order ?
                                        Consts.UI.Pause.ShowTimeOrder :
                                        Consts.UI.Pause.ShowTimeChaos;

                m_pauseMenuPhase.Increment(fDeltaTime, fShowTime);
            }
            // While paused the overlay copies the pause phase every frame. Once unpaused it copies
            // it only while the phase is still falling.
            m_overlayPhase.Value = m_pauseMenuPhase.Value;
        }
        else
        {
            if (!m_pauseMenuPhase.IsAtMin())
            {
                FixedPoint fHideTime = m_game.SharedState.Side == ESide.Order ?
                                        Consts.UI.Pause.HideTimeOrder :
                                        Consts.UI.Pause.HideTimeChaos;

                m_pauseMenuPhase.Decrement(fDeltaTime, fHideTime);
                m_overlayPhase.Value = m_pauseMenuPhase.Value;
            }
        }


        // A visible managed dialog raises the overlay on top of the pause value. A purchase panel
        // in tutorial mode, with the battle overlay hidden, forces it to 1. Otherwise it falls.
        if (m_panelManager.CurrentPanel != null &&
            m_panelManager.CurrentPanel.Visible)
        {
            m_overlayPhase.Increment(fDeltaTime, Consts.UI.Pause.ShowTimeOrder);
        }
        else if (m_inGamePurchasePanel.TutorialMode && !m_battle.Overlay.Visible)
        {
            m_overlayPhase.Value = FixedPoint.One;
        }
        else
        {
            m_overlayPhase.Decrement(fDeltaTime, Consts.UI.Pause.HideTimeOrder);
        }

        if (!m_battle.IsTutorialEnabled())
        {
            m_pauseMissionsPanel.Update(fDeltaTime);
        }

        bool bCanPlayerUseRage, bCanPlayerUseDivineResource;
        if (m_game.SharedState.Side == ESide.Chaos)
        {
            bCanPlayerUseRage = m_battle.CanChaosUseRage;
            if (bCanPlayerUseRage)
            {
                // Rage and faith are rounded up for display, so 12.2 shows as 13. A side that
                // cannot use its divine resource hides the counter.
                m_divineResourceValueText.Value = UnityEngine.Mathf.CeilToInt((float)resourcesCurrent.GetResource(EBattleResource.Rage));
            }
            else
            {
                m_divineResourceValueText.Disable();
            }

            // Chaos panels are repositioned every frame from the current GUI phase before the
            // texts that depend on them are placed.
            m_resourcesPanel.CenterPos = GetChaosResourcesPanelPos();
            m_troopsPanel.CenterPos = GetChaosTroopsPanelPos();
            UpdateChaosGUITextPositions();

            m_resource1ValueText.Value = resourcesCurrent.GetResource(EBattleResource.ChaosFood);

            if (m_bCanPlayerHaveWeakWarriors)
            {
                m_WarriorWeakCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Goblin);
            }
            else
            {
                m_WarriorWeakCountText.Disable();
            }

            if (m_bCanPlayerHaveAverageWarriors)
            {
                m_WarriorAverageCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Orc);
            }
            else
            {
                m_WarriorAverageCountText.Disable();
            }

            if (m_bCanPlayerHaveStrongWarriors)
            {
                m_WarriorStrongCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Mutant);
            }
            else
            {
                m_WarriorStrongCountText.Disable();
            }
        }
        else
        {
            bCanPlayerUseDivineResource = m_battle.CanOrderUseFaith;
            if (bCanPlayerUseDivineResource)
            {
                m_divineResourceValueText.Value = UnityEngine.Mathf.CeilToInt((float)resourcesCurrent.GetResource(EBattleResource.Faith));
            }
            else
            {
                m_divineResourceValueText.Disable();
            }

            m_resource1ValueText.Value = resourcesCurrent.GetResource(EBattleResource.OrderFood);

            if (m_bCanPlayerHaveWeakWarriors)
            {
                m_WarriorWeakCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Mercenary);
            }
            else
            {
                m_WarriorWeakCountText.Disable();
            }

            if (m_bCanPlayerHaveAverageWarriors)
            {
                m_WarriorAverageCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Knight);
            }
            else
            {
                m_WarriorAverageCountText.Disable();
            }

            if (m_bCanPlayerHaveStrongWarriors)
            {
                m_WarriorStrongCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Paladin);
            }
            else
            {
                m_WarriorStrongCountText.Disable();
            }
        }

        // SCREENSHOT BUTTON
        UpdateBtnScreenshot(fDeltaTime);
        //-------- MARKETPLACE
        bool bMarketplaceShouldBeVisible = MarketplaceCanBeVisible && !m_bPaused && m_battle.GameState != EGameState.EndGame
            && !bCameraTooClose;
        m_marketplace.Show(bMarketplaceShouldBeVisible);
        m_marketplace.Update(fDeltaTime);

        m_divineResourceValueText.Update(fDeltaTime);
        m_resource1ValueText.Update(fDeltaTime);
        m_WarriorWeakCountText.Update(fDeltaTime);
        m_WarriorAverageCountText.Update(fDeltaTime);
        m_WarriorStrongCountText.Update(fDeltaTime);

        m_inGamePurchasePanel.Update(fDeltaTime);

        // The save flags wait until the capture has produced an image. Each flag posts or writes
        // once and then clears.
        if (m_bSaveScreenshotToFacebook && m_battleScreenshot.HaveScreenshot())
        {
            Wrappers.OnScreenshotPostToFacebook();
            Facebook.instance.postImage(m_battleScreenshot.GetScreenshotPNG(), string.Empty, null);
            m_bSaveScreenshotToFacebook = false;
        }

        if (m_bSaveScreenshotToFile && m_battleScreenshot.HaveScreenshot())
        {
            m_battleScreenshot.WriteScreenshotToFile(m_battleScreenshot.GetScreenshotPNG());
            m_bSaveScreenshotToFile = false;
        }

        UpdateFlash(fDeltaTime);

        m_loadingToPlay.Update(fDeltaTime);

        m_messageBoxSurrender.Update(fDeltaTime);
        m_choiceBoxScreenshot.Update(fDeltaTime);

        if (m_superOfferPanel != null)
        {
            m_superOfferPanel.Update(fDeltaTime);
        }

        // Once the triple-offer time has passed, the triple offers are switched off in all three
        // places, but not while a currency purchase panel is current.
        if (m_timeTillTrippleOfferIsValid < System.DateTime.Now && m_panelManager.CurrentPanel != m_diamondsPurchasePanel &&
            m_panelManager.CurrentPanel != m_goldPurchasePanel)
        {
            m_goldPurchasePanel.DisableTrippleOffers();
            m_diamondsPurchasePanel.DisableTrippleOffers();
            m_inGamePurchasePanel.InGameCurrencyBoxes.DisableTrippleOffers();
        }

        m_goldPurchasePanel.Update(fDeltaTime);
        m_diamondsPurchasePanel.Update(fDeltaTime);
        m_messageBoxOutOfDiamonds.Update(fDeltaTime);
        m_messageBoxOutOfGold.Update(fDeltaTime);
        m_messageReward.Update(fDeltaTime);

        // Same platform test as in Setup, so the login panel exists whenever it is ticked here.
        if (Platform.IsUnityAndroid || Platform.IsUnityIPhone)
        {
            if (!Platform.IsUnityEditor)
            {
                m_loginPanel.Update(fDeltaTime);
            }
        }

        UpdateObjectivePanel(fDeltaTime);

        // A selected model makes the camera turn toward it, and its world position is projected to
        // the screen for the menu. With no selection, the menu gets a zero position.
        if (m_radialContextMenu != null)
        {
            bool bSelectedModelExists = m_battle.BattleInput.SelectedModel != null;
            bool bIsNewSelection = m_battle.BattleInput.SelectedModel != m_previousSelectedModel;

            if (bSelectedModelExists)
            {
                m_battle.CameraSoul.MoveToLookAtEntity(m_battle.BattleInput.SelectedModel, 0.5f);
            }

            FixedVector3? modelPosition = bSelectedModelExists ? m_game.World.ActiveCamera.GetWorldToScreen(m_battle.BattleInput.SelectedModel.Position) : null;

            FixedVector2 modelPositionOnScreen = modelPosition.HasValue ? new FixedVector2(modelPosition.Value.x, modelPosition.Value.y) : FixedVector2.zero;
            m_radialContextMenu.Update(bSelectedModelExists, bIsNewSelection, modelPositionOnScreen, fDeltaTime);
        }

        // Stored even when there is no radial menu, so the next frame always compares against the
        // latest selection.
        m_previousSelectedModel = m_battle.BattleInput.SelectedModel;
    }
}
