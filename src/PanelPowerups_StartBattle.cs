/*
 * Builds the three battle-start buttons of the powerups panel in two variants derived from
 * PowerupsPanel, one for campaign and one for multiplayer. Each constructor creates, for every
 * option, a button sprite, a Button from ButtonFactory and a label. It adds every button to the
 * shared StartGameplayButtons list, pairs labels and icons with their button sprite in
 * m_lockedEntitiesManager, and calls Update once so the layout exists before the first frame.
 * Update runs base.Update first, then refreshes which buttons are enabled and moves them relative
 * to the panel's CenterPos. It ends with m_lockedEntitiesManager.Update so the paired elements see
 * the new button positions.
 */
using UnityEngine;
using Color = UnityEngine.Color;

/// <summary>
/// Campaign variant: a plain Play button plus two paid starts that show a diamond price and start
/// bonuses. Every value that differs by side is picked once from SharedState.Side during
/// construction.
/// </summary>
public class PowerupsPanelForCampaign : PowerupsPanel
{
    #region Fields

    /// <summary>
    /// Backgrounds of the three start buttons. UpdatePlayButtonsAvailability swaps them between the
    /// normal and disabled textures at index 2.
    /// </summary>
    private readonly Sprite2D m_spriteNormalStart;
    private readonly Sprite2D m_spriteBetterStart;
    private readonly Sprite2D m_spriteBestStart;

    /// <summary>
    /// Diamond icons on the two paid buttons, drawn one depth layer above the button sprites.
    /// </summary>
    private readonly Sprite2D m_spriteBetterStartCurrency;
    private readonly Sprite2D m_spriteBestStartCurrency;


    /// <summary>
    /// Labels of the three buttons, all carrying the same localized Play text.
    /// </summary>
    private readonly Text m_textNormalStart;
    private readonly Text m_textBetterStart;
    private readonly Text m_textBestStart;

    /// <summary>
    /// Price labels beside the currency icons, filled once from the constant diamond prices and
    /// never refreshed.
    /// </summary>
    private readonly Text m_textBetterStartPrice;
    private readonly Text m_textBestStartPrice;

    /// <summary>
    /// Bonus displays under the paid buttons. They are not locked to a sprite, so Update places
    /// them each frame at a fixed offset from their button. The best start's second bonus is plain
    /// text rather than a BenefitsInfo.
    /// </summary>
    private readonly BenefitsInfo m_betterStartBonus1;
    private readonly BenefitsInfo m_betterStartBonus2;
    private readonly BenefitsInfo m_bestStartBonus1;
    private readonly Text m_bestStartBonus2;

    #endregion

    #region Constructors

    public PowerupsPanelForCampaign(Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelElements, int nDepth)
        : base(stage, commonElements, sharedPanelElements, nDepth)
    {
        // Creating components

        bool playingOrder = SharedState.Side == ESide.Order;

        m_spriteNormalStart = World.Sprites.Create();
        // The initial texture and Active state follow ForceRepairSelect, but
        // UpdatePlayButtonsAvailability overwrites both on every Update, starting with the call at
        // the end of this constructor.
        m_spriteNormalStart.Texture = !ForceRepairSelect ? commonElements.m_texBtnEmpty[2] : m_commonElements.m_texBtnEmptyDisabled[2];
        m_spriteNormalStart.ResizeToTextureFixNoStretch();
        // Stretched after sizing to the texture, which makes the button 25% taller than its image.
        m_spriteNormalStart.Height *= 1.25f;
        // Depth order: bonus displays at nDepth + 2, button sprites at + 3, and labels and icons
        // at + 4 so they draw over the buttons.
        m_spriteNormalStart.Depth = nDepth + 3;

        BtnNormalStart = ButtonFactory.CreateMainMenuButton(m_spriteNormalStart);
        BtnNormalStart.Active = !ForceRepairSelect;

        // Joins the base class's StartGameplayButtons list, as every start button here does.
        StartGameplayButtons.Add(BtnNormalStart);

        m_spriteBetterStart = World.Sprites.Create();
        m_spriteBetterStart.Texture = !ForceRepairSelect ? commonElements.m_texBtnEmpty[2] : m_commonElements.m_texBtnEmptyDisabled[2];
        m_spriteBetterStart.ResizeToTextureFixNoStretch();
        m_spriteBetterStart.Height *= 1.25f;
        m_spriteBetterStart.Depth = nDepth + 3;

        BtnBetterStart = ButtonFactory.CreateMainMenuButton(m_spriteBetterStart);
        BtnBetterStart.Active = !ForceRepairSelect;

        StartGameplayButtons.Add(BtnBetterStart);

        m_spriteBestStart = World.Sprites.Create();
        m_spriteBestStart.Texture = !ForceRepairSelect ? commonElements.m_texBtnEmpty[2] : m_commonElements.m_texBtnEmptyDisabled[2];
        m_spriteBestStart.ResizeToTextureFixNoStretch();
        m_spriteBestStart.Height *= 1.25f;
        m_spriteBestStart.Depth = nDepth + 3;

        BtnBestStart = ButtonFactory.CreateMainMenuButton(m_spriteBestStart);
        BtnBestStart.Active = !ForceRepairSelect;

        StartGameplayButtons.Add(BtnBestStart);

        m_spriteBetterStartCurrency = World.Sprites.Create();
        // Currency texture index is 0 while the buttons are enabled and 3 while disabled, the same
        // mapping UpdatePlayButtonsAvailability applies later.
        m_spriteBetterStartCurrency.Texture = m_commonElements.m_texCurrency[!ForceRepairSelect ? 0 : 3];
        m_spriteBetterStartCurrency.ResizeToTextureFixNoStretch();
        // The scale is applied after resizing to the texture, so the icon draws at 45% of the
        // texture-sized rectangle.
        m_spriteBetterStartCurrency.Scale = 0.45f;
        m_spriteBetterStartCurrency.Depth = nDepth + 4;

        m_spriteBestStartCurrency = World.Sprites.Create();
        m_spriteBestStartCurrency.Texture = m_commonElements.m_texCurrency[!ForceRepairSelect ? 0 : 3];
        m_spriteBestStartCurrency.ResizeToTextureFixNoStretch();
        m_spriteBestStartCurrency.Scale = 0.45f;
        m_spriteBestStartCurrency.Depth = nDepth + 4;

        m_textNormalStart = World.Texts.Create();
        m_textNormalStart.Font = commonElements.FontSmall;
        m_textNormalStart.Value = SharedState.Texts.GetText("Play");
        m_textNormalStart.Depth = nDepth + 4;
        // Title colour follows the player's side; any side other than Order gets the chaos colour.
        m_textNormalStart.Colour = !playingOrder ? Global.Consts.UI.FontColour.ChaosPanelTitleTextColour : Global.Consts.UI.FontColour.OrderPanelTitleTextColour;
        // Sized to the text before scaling; the layout below multiplies Width by Scale to get the
        // label's drawn width.
        m_textNormalStart.ResizeToFitTextFixNoStretch();
        m_textNormalStart.Scale = 0.8f;

        m_textBetterStart = World.Texts.Create();
        m_textBetterStart.Font = commonElements.FontSmall;
        m_textBetterStart.Value = SharedState.Texts.GetText("Play");
        m_textBetterStart.Depth = nDepth + 4;
        m_textBetterStart.Colour = !playingOrder ? Global.Consts.UI.FontColour.ChaosPanelTitleTextColour : Global.Consts.UI.FontColour.OrderPanelTitleTextColour;
        m_textBetterStart.ResizeToFitTextFixNoStretch();
        m_textBetterStart.Scale = 0.8f;

        m_textBestStart = World.Texts.Create();
        m_textBestStart.Font = commonElements.FontSmall;
        m_textBestStart.Value = SharedState.Texts.GetText("Play");
        m_textBestStart.Depth = nDepth + 4;
        m_textBestStart.Colour = !playingOrder ? Global.Consts.UI.FontColour.ChaosPanelTitleTextColour : Global.Consts.UI.FontColour.OrderPanelTitleTextColour;
        m_textBestStart.ResizeToFitTextFixNoStretch();
        m_textBestStart.Scale = 0.8f;

        m_textBetterStartPrice = World.Texts.Create();
        m_textBetterStartPrice.Font = commonElements.FontSmall;
        // The price is read once from the constant and is not refreshed later.
        m_textBetterStartPrice.Value = Global.Consts.Battle.StartBonuses.Better.PriceDiamonds.ToString();
        m_textBetterStartPrice.Depth = nDepth + 4;
        m_textBetterStartPrice.ResizeToFitTextFixNoStretch();
        // The Order diamond colour is used for both sides.
        m_textBetterStartPrice.Colour = Global.Consts.UI.FontColour.OrderDiamondsCurrency;
        m_textBetterStartPrice.Scale = 0.8f;

        m_textBestStartPrice = World.Texts.Create();
        m_textBestStartPrice.Font = commonElements.FontSmall;
        m_textBestStartPrice.Value = Global.Consts.Battle.StartBonuses.Best.PriceDiamonds.ToString();
        m_textBestStartPrice.Depth = nDepth + 4;
        m_textBestStartPrice.ResizeToFitTextFixNoStretch();
        m_textBestStartPrice.Colour = Global.Consts.UI.FontColour.OrderDiamondsCurrency;
        m_textBestStartPrice.Scale = 0.8f;

        // panels

        FastTexture buildingTexture = !playingOrder ? sharedPanelElements.m_texBattleResourcesPics[1] : sharedPanelElements.m_texBattleResourcesPics[3];
        // Resource pictures by side: Chaos takes entries 1 and 0 for the building and food
        // pictures, Order takes entries 3 and 2.
        FastTexture foodTexture = !playingOrder ? sharedPanelElements.m_texBattleResourcesPics[0] : sharedPanelElements.m_texBattleResourcesPics[2];

        // Bonus amounts by side: the better start shows a Rage or Faith amount plus a food amount,
        // and the best start shows a food amount.
        int betterStartBonus1 = !playingOrder ? Global.Consts.Battle.StartBonuses.Better.Rage : Global.Consts.Battle.StartBonuses.Better.Faith;
        int betterStartBonus2 = !playingOrder ? Global.Consts.Battle.StartBonuses.Better.ChaosFood : Global.Consts.Battle.StartBonuses.Better.OrderFood;
        int bestStartBonus1 = !playingOrder ? Global.Consts.Battle.StartBonuses.Best.ChaosFood : Global.Consts.Battle.StartBonuses.Best.OrderFood;

        var color = !playingOrder ? Global.Consts.UI.FontColour.ChaosMenuInfoTextColour : Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
        m_betterStartBonus1 = new BenefitsInfo(World, buildingTexture, commonElements.FontSmall, color, betterStartBonus1, nDepth + 2);
        m_betterStartBonus2 = new BenefitsInfo(World, foodTexture, commonElements.FontSmall, color, betterStartBonus2, nDepth + 2);
        m_bestStartBonus1 = new BenefitsInfo(World, foodTexture, commonElements.FontSmall, color, bestStartBonus1, nDepth + 2);

        m_bestStartBonus2 = World.Texts.Create();
        m_bestStartBonus2.Font = commonElements.FontSmall;
        // A plus sign followed by the localized unit name for the side: Orc for Chaos, Knight for
        // Order.
        m_bestStartBonus2.Value = !playingOrder ? "+" + SharedState.Texts.GetText("Orc") : "+" + SharedState.Texts.GetText("Knight");
        m_bestStartBonus2.ResizeToFitTextFixNoStretch();
        m_bestStartBonus2.Depth = nDepth + 2;
        m_bestStartBonus2.Scale = 0.7f;
        m_bestStartBonus2.Colour = !playingOrder ? Global.Consts.UI.FontColour.ChaosMenuInfoTextColour : Global.Consts.UI.FontColour.OrderMenuInfoTextColour;

        // Layout

        FixedPoint playTextY = !playingOrder ? 4 * Stage.FixNoStretch : 4 * Stage.FixNoStretch;

        // Labels are placed from the button centres as they stand at this point, before Update has
        // moved the buttons. Each label is offset vertically by playTextY, 4 FixNoStretch units.
        // The paid-button labels are also shifted 30 units left.
        m_textNormalStart.CenterPos = BtnNormalStart.Entity.CenterPos + new FixedVector2(0 * Stage.FixNoStretch, playTextY);

        m_textBetterStart.CenterPos = BtnBetterStart.Entity.CenterPos + new FixedVector2(-30 * Stage.FixNoStretch, playTextY);
        // The icon's x offset is half the label's drawn width minus 2 units. For example, a label
        // 50 wide at scale 0.8 puts the icon 20 - 2 * FixNoStretch right of the button centre.
        m_spriteBetterStartCurrency.CenterPos = BtnBetterStart.Entity.CenterPos + new FixedVector2(-2 * Stage.FixNoStretch + m_textBetterStart.Width * m_textBetterStart.Scale / 2, -0 * Stage.FixNoStretch);
        // The price sits 27 units right of the icon centre and 4 units off it vertically, scaled
        // by FixNoStretch.
        m_textBetterStartPrice.CenterPos = m_spriteBetterStartCurrency.CenterPos + (!playingOrder ? new FixedVector2(27 * Stage.FixNoStretch, 4 * Stage.FixNoStretch) : new FixedVector2(27 * Stage.FixNoStretch, 4 * Stage.FixNoStretch));

        m_textBestStart.CenterPos = BtnBestStart.Entity.CenterPos + new FixedVector2(-30 * Stage.FixNoStretch, playTextY);
        m_spriteBestStartCurrency.CenterPos = BtnBestStart.Entity.CenterPos + new FixedVector2(-2 * Stage.FixNoStretch + m_textBestStart.Width * m_textBestStart.Scale / 2, 0 * Stage.FixNoStretch);
        m_textBestStartPrice.CenterPos = m_spriteBestStartCurrency.CenterPos + (!playingOrder ? new FixedVector2(27 * Stage.FixNoStretch, 4 * Stage.FixNoStretch) : new FixedVector2(27 * Stage.FixNoStretch, 4 * Stage.FixNoStretch));

        // Each Lock pairs an element with its button sprite. The pairings are applied by
        // m_lockedEntitiesManager.Update, which Update calls last.
        m_lockedEntitiesManager.Lock(m_textNormalStart, m_spriteNormalStart);

        m_lockedEntitiesManager.Lock(m_textBetterStart, m_spriteBetterStart);
        m_lockedEntitiesManager.Lock(m_spriteBetterStartCurrency, m_spriteBetterStart);
        m_lockedEntitiesManager.Lock(m_textBetterStartPrice, m_spriteBetterStart);

        m_lockedEntitiesManager.Lock(m_textBestStart, m_spriteBestStart);
        m_lockedEntitiesManager.Lock(m_spriteBestStartCurrency, m_spriteBestStart);
        m_lockedEntitiesManager.Lock(m_textBestStartPrice, m_spriteBestStart);

        // One Update pass gives the buttons, bonuses and locked elements their positions and
        // enabled state right away; the 0.01 delta is passed on to base.Update.
        Update(0.01f);
    }

    #endregion

    #region Properties
    /// <summary>
    /// Start buttons are set only in the constructor, and their Entity centre is rewritten on every
    /// Update.
    /// </summary>
    public Button BtnNormalStart
    {
        get;
        private set;
    }

    public Button BtnBetterStart
    {
        get;
        private set;
    }

    public Button BtnBestStart
    {
        get;
        private set;
    }
    #endregion

    #region  Private methods

    /// <summary>
    /// Applies one enabled state to all three buttons and both currency icons, using the disabled
    /// textures when active is false. It runs on every Update, so any other change to these
    /// textures is overwritten on the next frame.
    /// </summary>
    private void UpdatePlayButtonsAvailability(bool active)
    {
        m_spriteNormalStart.Texture = !active ? m_commonElements.m_texBtnEmptyDisabled[2] : m_commonElements.m_texBtnEmpty[2];
        BtnNormalStart.Active = active;

        m_spriteBetterStart.Texture = !active ? m_commonElements.m_texBtnEmptyDisabled[2] : m_commonElements.m_texBtnEmpty[2];
        BtnBetterStart.Active = active;

        m_spriteBestStart.Texture = !active ? m_commonElements.m_texBtnEmptyDisabled[2] : m_commonElements.m_texBtnEmpty[2];
        BtnBestStart.Active = active;

        m_spriteBetterStartCurrency.Texture = m_commonElements.m_texCurrency[!active ? 3 : 0];
        m_spriteBestStartCurrency.Texture = m_commonElements.m_texCurrency[!active ? 3 : 0];
    }



    #endregion

    #region Public methods
    /// <summary>
    /// Order matters: base.Update runs first, then availability and button positions, then the
    /// locked elements, which have to move after their buttons.
    /// </summary>
    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);

        // With ForceRepairSelect set, the buttons stay disabled until IsRepairSelected returns
        // true. Without it they are always enabled.
        if (ForceRepairSelect)
        {
            UpdatePlayButtonsAvailability(IsRepairSelected());
        }
        else
        {
            UpdatePlayButtonsAvailability(true);
        }

        // Buttons sit 210 units left of the panel centre, on it, and 210 units right of it, all
        // 165 units off vertically, with every offset scaled by FixNoStretch.
        BtnNormalStart.Entity.CenterPos = CenterPos + new FixedVector2(-210 * Stage.FixNoStretch, 165 * Stage.FixNoStretch);
        BtnBetterStart.Entity.CenterPos = CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 165 * Stage.FixNoStretch);
        BtnBestStart.Entity.CenterPos = CenterPos + new FixedVector2(210 * Stage.FixNoStretch, 165 * Stage.FixNoStretch);

        // Bonus displays sit 45 units to either side of their button and 30 units off it
        // vertically.
        m_betterStartBonus1.CenterPos = BtnBetterStart.Entity.CenterPos + new FixedVector2(-45 * Stage.FixNoStretch, -30 * Stage.FixNoStretch);
        m_betterStartBonus2.CenterPos = BtnBetterStart.Entity.CenterPos + new FixedVector2(45 * Stage.FixNoStretch, -30 * Stage.FixNoStretch);
        m_bestStartBonus1.CenterPos = BtnBestStart.Entity.CenterPos + new FixedVector2(-45 * Stage.FixNoStretch, -30 * Stage.FixNoStretch);
        m_bestStartBonus2.CenterPos = BtnBestStart.Entity.CenterPos + new FixedVector2(45 * Stage.FixNoStretch, -30 * Stage.FixNoStretch);

        // Copies the moved entity position into every button state and then redraws the surface,
        // so each state draws at the new position.
        BtnNormalStart.SetPositionForAllStates(BtnNormalStart.Entity.CenterPos);
        BtnNormalStart.UpdateSurface();

        BtnBetterStart.SetPositionForAllStates(BtnBetterStart.Entity.CenterPos);
        BtnBetterStart.UpdateSurface();

        BtnBestStart.SetPositionForAllStates(BtnBestStart.Entity.CenterPos);
        BtnBestStart.UpdateSurface();

        // Runs last so the locked labels, icons and prices use the button positions just set.
        m_lockedEntitiesManager.Update();
    }
    #endregion
}

/// <summary>
/// Multiplayer variant: three buttons for a friend duel, an automatch and a global game. They are
/// enabled only while action-server info is available, and a connecting notice or an average
/// waiting time is shown below them.
/// </summary>
public class PowerupsPanelForMultiplayer : PowerupsPanel
{
    #region Fields

    /// <summary>
    /// Texture index used for every button in both the normal and disabled texture arrays.
    /// </summary>
    private const int ImageIndexForButtons = 2;

    private readonly Sprite2D m_spritePrivateStart;
    private readonly Sprite2D m_spritePublicStart;
    private readonly Sprite2D m_spriteGlobalStart;

    private readonly Text m_textPrivateStart;
    private readonly Text m_textPublicStart;
    private readonly Text m_textGlobalStart;
    /// <summary>
    /// Shown only while no action-server info is available; it starts hidden with Alpha 0.
    /// </summary>
    private readonly Text m_textConnecting;

    /// <summary>
    /// Average-wait text. Its value stays unset until UpdateWaitingTime fills it, and it starts
    /// hidden.
    /// </summary>
    private readonly Text m_textWaitingTime;

    #endregion

    #region Constructors

    public PowerupsPanelForMultiplayer(Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelElements, int nDepth)
        : base(stage, commonElements, sharedPanelElements, nDepth)
    {
        // Creating components

        m_spritePrivateStart = World.Sprites.Create();
        // The starting state follows ForceRepairSelect. Once the panel is Visible, Update sets
        // availability from server info alone and does not consult ForceRepairSelect.
        m_spritePrivateStart.Texture = !ForceRepairSelect ? commonElements.m_texBtnEmpty[ImageIndexForButtons] : m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons];
        m_spritePrivateStart.ResizeToTextureFixNoStretch();
        m_spritePrivateStart.Height *= 1.25f;
        m_spritePrivateStart.Depth = nDepth + 3;

        BtnPrivateStart = ButtonFactory.CreateMainMenuButton(m_spritePrivateStart);
        BtnPrivateStart.Active = !ForceRepairSelect;

        StartGameplayButtons.Add(BtnPrivateStart);

        m_spritePublicStart = World.Sprites.Create();
        m_spritePublicStart.Texture = !ForceRepairSelect ? commonElements.m_texBtnEmpty[ImageIndexForButtons] : m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons];
        m_spritePublicStart.ResizeToTextureFixNoStretch();
        m_spritePublicStart.Height *= 1.25f;
        m_spritePublicStart.Depth = nDepth + 3;

        BtnPublicStart = ButtonFactory.CreateMainMenuButton(m_spritePublicStart);
        BtnPublicStart.Active = !ForceRepairSelect;

        StartGameplayButtons.Add(BtnPublicStart);

        m_spriteGlobalStart = World.Sprites.Create();
        m_spriteGlobalStart.Texture = !ForceRepairSelect ? commonElements.m_texBtnEmpty[ImageIndexForButtons] : m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons];
        m_spriteGlobalStart.ResizeToTextureFixNoStretch();
        m_spriteGlobalStart.Height *= 1.25f;
        m_spriteGlobalStart.Depth = nDepth + 3;

        BtnGlobalStart = ButtonFactory.CreateMainMenuButton(m_spriteGlobalStart);
        BtnGlobalStart.Active = !ForceRepairSelect;

        StartGameplayButtons.Add(BtnGlobalStart);

        m_textPrivateStart = World.Texts.Create();
        m_textPrivateStart.Font = commonElements.FontSmall;
        m_textPrivateStart.Value = SharedState.Texts.GetText("DuelVsFriend");
        m_textPrivateStart.Depth = nDepth + 4;
        m_textPrivateStart.Colour = SharedState.Side != ESide.Order ? Global.Consts.UI.FontColour.ChaosPanelTitleTextColour : Global.Consts.UI.FontColour.OrderPanelTitleTextColour;
        m_textPrivateStart.ResizeToFitTextFixNoStretch();
        m_textPrivateStart.Scale = 0.7f;

        m_textPublicStart = World.Texts.Create();
        m_textPublicStart.Font = commonElements.FontSmall;
        m_textPublicStart.Value = SharedState.Texts.GetText("Automatch");
        m_textPublicStart.Depth = nDepth + 4;
        m_textPublicStart.Colour = SharedState.Side != ESide.Order ? Global.Consts.UI.FontColour.ChaosPanelTitleTextColour : Global.Consts.UI.FontColour.OrderPanelTitleTextColour;
        m_textPublicStart.ResizeToFitTextFixNoStretch();
        m_textPublicStart.Scale = 0.7f;

        m_textGlobalStart = World.Texts.Create();
        m_textGlobalStart.Font = commonElements.FontSmall;
        m_textGlobalStart.Value = SharedState.Texts.GetText("GlobalGame");
        m_textGlobalStart.Depth = nDepth + 4;
        m_textGlobalStart.Colour = SharedState.Side != ESide.Order ? Global.Consts.UI.FontColour.ChaosPanelTitleTextColour : Global.Consts.UI.FontColour.OrderPanelTitleTextColour;
        m_textGlobalStart.ResizeToFitTextFixNoStretch();
        m_textGlobalStart.Scale = 0.7f;

        m_textConnecting = World.Texts.Create();
        m_textConnecting.Font = commonElements.FontSmall;
        m_textConnecting.Value = SharedState.Texts.GetText("ConnectingToServer");
        m_textConnecting.Depth = nDepth + 2;
        m_textConnecting.Colour = SharedState.Side != ESide.Order ? Global.Consts.UI.FontColour.ChaosMenuInfoTextColour : Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
        m_textConnecting.ResizeToFitTextFixNoStretch();
        m_textConnecting.Scale = 0.6f;
        m_textConnecting.Alpha = 0f;

        m_textWaitingTime = World.Texts.Create();
        m_textWaitingTime.Font = commonElements.FontSmall;
        m_textWaitingTime.Depth = nDepth + 2;
        m_textWaitingTime.Colour = SharedState.Side != ESide.Order ? Global.Consts.UI.FontColour.ChaosMenuInfoTextColour : Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
        m_textWaitingTime.Scale = 0.6f;
        m_textWaitingTime.Alpha = 0;

        // Layout
        m_textPrivateStart.CenterPos = BtnPrivateStart.Entity.CenterPos + new FixedVector2(0 * Stage.FixX, 2 * Stage.FixY);
        // Labels sit 2 units off the button centre vertically, scaled by FixX and FixY instead of
        // FixNoStretch as the rest of the layout is.
        m_textPublicStart.CenterPos = BtnPublicStart.Entity.CenterPos + new FixedVector2(0 * Stage.FixX, 2 * Stage.FixY);
        m_textGlobalStart.CenterPos = BtnGlobalStart.Entity.CenterPos + new FixedVector2(0 * Stage.FixX, 2 * Stage.FixY);

        // Autoresizing
        m_lockedEntitiesManager.Lock(m_textPrivateStart, m_spritePrivateStart);
        // The pairings are applied when Update calls m_lockedEntitiesManager.Update at its end.
        m_lockedEntitiesManager.Lock(m_textPublicStart, m_spritePublicStart);
        m_lockedEntitiesManager.Lock(m_textGlobalStart, m_spriteGlobalStart);

        // Initial layout pass; the server checks inside it run only if the panel is already
        // Visible.
        Update(0.01f);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Multiplayer start buttons, set only in the constructor and repositioned on every Update.
    /// </summary>
    public Button BtnPrivateStart
    {
        get;
        private set;
    }

    public Button BtnPublicStart
    {
        get;
        private set;
    }

    public Button BtnGlobalStart
    {
        get;
        private set;
    }

    #endregion

    #region  Private methods
    /// <summary>
    /// Splits whole seconds into minutes and remaining seconds and passes them as format arguments
    /// 0 and 1 to the localized AverageWaitingTime string; 125 gives 2 and 5. The text is then
    /// resized to fit the new value.
    /// </summary>
    private void UpdateWaitingTime(int nSeconds)
    {
        int nMinutes = nSeconds / 60;
        nSeconds = nSeconds - nMinutes * 60;

        string waitingText = SharedState.Texts.GetText("AverageWaitingTime");
        m_textWaitingTime.Value = string.Format(waitingText, nMinutes, nSeconds);
        m_textWaitingTime.ResizeToFitTextFixNoStretch();
    }

    /// <summary>
    /// Enables or disables all three buttons together, switching each sprite between the normal and
    /// disabled texture at ImageIndexForButtons.
    /// </summary>
    private void UpdatePlayButtonsAvailability(bool bActive)
    {
        m_spritePrivateStart.Texture = !bActive ? m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons] : m_commonElements.m_texBtnEmpty[ImageIndexForButtons];
        BtnPrivateStart.Active = bActive;

        m_spritePublicStart.Texture = !bActive ? m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons] : m_commonElements.m_texBtnEmpty[ImageIndexForButtons];
        BtnPublicStart.Active = bActive;

        m_spriteGlobalStart.Texture = !bActive ? m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons] : m_commonElements.m_texBtnEmpty[ImageIndexForButtons];
        BtnGlobalStart.Active = bActive;
    }
    #endregion

    #region Public methods

    /// <summary>
    /// While the panel is hidden, the server is not queried and availability and texts keep their
    /// last state, but the positions below are still updated.
    /// </summary>
    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);

        if (Visible)
        {
            // A null result counts as no server connection: the buttons are disabled, the
            // connecting text is shown and the waiting time is hidden.
            MainServerCommunications.ActionServerInfo actionServerInfo = m_game.MainServerCommunications.GetActionServerInfo();
            bool serverConnected = actionServerInfo != null;
            UpdatePlayButtonsAvailability(serverConnected);

            bool bActionServerInfoIsNull = actionServerInfo == null;
            m_textConnecting.Alpha = bActionServerInfoIsNull ? 1 : 0;

            int nWaitingTime = 0;
            if (actionServerInfo != null)
            {
                // Wait time for the player's side; any side other than Order reads the Chaos
                // value.
                nWaitingTime = SharedState.Side != ESide.Order ? actionServerInfo.ChaosWaitTime : actionServerInfo.OrderWaitTime;
            }

            // Shown only for 1 to 3599 seconds, so minutes stay under 60; 0 and 3600 or more hide
            // it. A null server info leaves the wait at 0, so the connecting and waiting texts are
            // never shown together.
            if (nWaitingTime > 0 && nWaitingTime < 3600)
            {
                UpdateWaitingTime(nWaitingTime);
                m_textWaitingTime.Alpha = 1;
            }
            else
            {
                m_textWaitingTime.Alpha = 0;
            }
        }

        // Buttons sit 215 units left of the panel centre, on it, and 215 units right of it, all
        // 165 units off vertically.
        BtnPrivateStart.Entity.CenterPos = CenterPos + new FixedVector2(-215 * Stage.FixNoStretch, 165 * Stage.FixNoStretch);
        BtnPublicStart.Entity.CenterPos = CenterPos + new FixedVector2(0, 165 * Stage.FixNoStretch);
        BtnGlobalStart.Entity.CenterPos = CenterPos + new FixedVector2(215 * Stage.FixNoStretch, 165 * Stage.FixNoStretch);

        // Copies each moved entity position into all button states before redrawing the surface.
        BtnPrivateStart.SetPositionForAllStates(BtnPrivateStart.Entity.CenterPos);
        BtnPrivateStart.UpdateSurface();

        BtnPublicStart.SetPositionForAllStates(BtnPublicStart.Entity.CenterPos);
        BtnPublicStart.UpdateSurface();

        BtnGlobalStart.SetPositionForAllStates(BtnGlobalStart.Entity.CenterPos);
        BtnGlobalStart.UpdateSurface();

        // The x position is the midpoint of the public and global buttons, 107.5 units right of
        // the panel centre with the offsets above. Vertically it sits half the background height
        // minus 40 units from the panel centre.
        m_textWaitingTime.CenterPos = CenterPos + new FixedVector2((BtnPublicStart.Entity.CenterPos.x + BtnGlobalStart.Entity.CenterPos.x) / 2 - CenterPos.x, SpritePanelBackground.Height * 0.5f - 40 * Stage.FixNoStretch);
        // The connecting text shares this spot; at most one of the two is visible.
        m_textConnecting.CenterPos = m_textWaitingTime.CenterPos;

        // Runs after the buttons move so the locked labels use the new positions.
        m_lockedEntitiesManager.Update();
    }

    #endregion
}
