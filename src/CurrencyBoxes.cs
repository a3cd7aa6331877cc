/*
 * Builds a top-of-screen bar that shows the player's gold, diamonds and stars. Each currency has a
 * background bar, an icon and an animated counter. There is also a shop button, plus buttons
 * beside gold and diamonds, and an info button in the right corner. The constructor creates every
 * sprite and puts the four buttons in one RelatedButtons group, which the stage's update event
 * drives. Update must be called each frame: it feeds the current SharedState amounts into the
 * counters, runs or hides the triple-offer glow, pulses the plus buttons and scales the shop
 * button from its circular highlight. DisableTrippleOffers switches the plus buttons back to the
 * plain texture and lays them out again.
 */
using UnityEngine;

public class CurrencyBoxes
{
    #region instance variables
    protected Game m_game;
    protected Sprite2D m_spriteUpgrades1;
    protected CircularHighlight m_shopBtnHighlight;
    protected Sprite2D m_spriteGradient;
    protected Sprite2D m_spriteGold;
    protected Sprite2D m_spriteDiamond;
    Sprite2D m_spriteStar;
    Sprite2D m_spriteDiamondPlus;
    Sprite2D m_spriteGoldPlus;
    protected Button m_btnGameInsight = null;
    protected bool m_bTrippleOffer;
    protected SharedPanelsElements m_sharedElements;

    protected Phase m_phaseUpgradesScale = new Phase();
    protected Phase m_phaseGoldScale = new Phase();
    protected Phase m_phaseDiamondScale = new Phase();

    protected bool m_bAnimatedButtons = true;

    protected Phase m_phaseUpgradesBtnGlow = new Phase();
    protected bool m_bAnimateUpgradesButton = true;

    protected Sprite2D m_spriteDiamonds3xGlow1;
    protected Sprite2D m_spriteDiamonds3xGlow2;
    protected Sprite2D m_spriteGold3xGlow1;
    protected Sprite2D m_spriteGold3xGlow2;

    /// <summary>
    /// Phase 1 of each glow starts at a random point in [0, 0.5). The constructor sets phase 2 half
    /// a cycle later, so each glow's two layers pulse out of step, and the gold and diamond glows
    /// are not in sync with each other.
    /// </summary>
    protected Phase m_diamonds3xGlowPhase1 = new Phase(UnityEngine.Random.Range(0.0f, 0.5f));
    protected Phase m_gold3xGlowPhase1 = new Phase(UnityEngine.Random.Range(0.0f, 0.5f));
    protected Phase m_diamonds3xGlowPhase2 = new Phase();
    protected Phase m_gold3xGlowPhase2 = new Phase();
    #endregion

    #region construct\destruct
    public CurrencyBoxes(Stage stage, CommonElements commonElements, SharedPanelsElements sharedElements, bool bTrippleOffer, int nDepth)
    {
        // Phase 1 is below 0.5, so phase 2 stays below 1. For example, 0.2 gives 0.7.
        m_diamonds3xGlowPhase2 = new Phase(m_diamonds3xGlowPhase1.Value + 0.5f);
        m_gold3xGlowPhase2 = new Phase(m_gold3xGlowPhase1.Value + 0.5f);
        m_game = stage.Game;
        m_sharedElements = sharedElements;
        m_bTrippleOffer = bTrippleOffer;

        RelatedButtons = new RelatedButtons(stage.Game.Stylus, stage.Game.SoundPlayer);
        // A click on any button in the group resets the whole group through ResetPurchaseButtons.
        RelatedButtons.OnClickEvent += ResetPurchaseButtons;
        // The stage's update event drives the button group, not Update below, so the buttons keep
        // updating even if Update is not called.
        stage.UpdateEvent += RelatedButtons.Update;

        m_spriteGradient = stage.Game.World.Sprites.Create();
        m_spriteGradient.Texture = m_sharedElements.m_texCurrencyBarPics[0];
        m_spriteGradient.Depth = nDepth;
        m_spriteGradient.CenterPos = new FixedVector2(Stage.ScreenWidth / 2, 20 * Stage.FixNoStretch);
        // The bar is widened by one texel's share of the screen width. For example, a 64-wide
        // texture on an 800-wide screen gives 800 * (1 + 1/64) = 812.5.
        m_spriteGradient.Width = Stage.ScreenWidth * (1.0f + 1.0f / m_spriteGradient.Texture.Width);
        m_spriteGradient.Height = 60 * Stage.FixNoStretch;

        //shop button
        m_spriteUpgrades1 = stage.Game.World.Sprites.Create();
        // Indices into m_texCurrencyBarPics used in this class: 0 gradient, 1 currency bar, 2 shop
        // button, 3 star icon, 4 plain plus, 5 info button, 6 triple-offer plus, 7 glow, 8 shop
        // highlight.
        m_spriteUpgrades1.Texture = m_sharedElements.m_texCurrencyBarPics[2]; 
        m_spriteUpgrades1.ResizeToTextureFixNoStretch();
        m_spriteUpgrades1.Depth =  nDepth + 1;
        m_spriteUpgrades1.CenterPos = new FixedVector2(58 * Stage.FixX, 40 * Stage.FixNoStretch);

        // The highlight sits one depth level above the shop sprite.
        m_shopBtnHighlight = new CircularHighlight(stage.Game.World, m_sharedElements.m_texCurrencyBarPics[8], m_spriteUpgrades1.Depth + 1);

        BtnUpgrades = ButtonFactory.CreateMainMenuButton(m_spriteUpgrades1);
        BtnUpgrades.LargerSensitivityArea = 1.5f;
        RelatedButtons.Add(BtnUpgrades);

        //currency boxes
        bool isMobile = Platform.IsUnityAndroid || Platform.IsUnityIPhone;

        // On Android and iPhone the three currency boxes move left and sit closer together.
        FixedPoint goldIconX = !isMobile ? 210 * Stage.FixX : 190 * Stage.FixX;
        FixedPoint diamondIconX = !isMobile ? 435 * Stage.FixX : 400 * Stage.FixX;
        FixedPoint starsIconX = !isMobile ? 660 * Stage.FixX : 610 * Stage.FixX;

        bool bOrderSide = m_game.SharedState.Side == ESide.Order;

        FixedPoint YPosNoOffset = 21 * Stage.FixNoStretch;
        // Bars and icons use YPosNoOffset. The counter text drops a further 1 unit on the Order
        // side and 3 units on any other side.
        FixedPoint YPos = YPosNoOffset + (bOrderSide ? 1 : 3) * Stage.FixNoStretch;

        //first bar for gold amount
        SpriteGoldBar = stage.Game.World.Sprites.Create();
        SpriteGoldBar.Texture = m_sharedElements.m_texCurrencyBarPics[1];
        SpriteGoldBar.ResizeToTextureFixNoStretch();
        SpriteGoldBar.Depth = nDepth + 1;
        SpriteGoldBar.CenterPos = new FixedVector2(goldIconX, YPosNoOffset);

        m_spriteGold = stage.Game.World.Sprites.Create();
        m_spriteGold.Texture = commonElements.m_texCurrency[1];
        m_spriteGold.ResizeToTextureFixNoStretch();
        m_spriteGold.Depth = nDepth + 2;
        m_spriteGold.Scale *= 0.55f;
        // The offset puts the icon's left edge a quarter of the icon's scaled width inside the
        // bar's left edge. For example, with bar width 100 and scaled icon width 40: (60 - 100) *
        // 0.5 = -20, so the icon spans -40..0 and the bar spans -50..50.
        m_spriteGold.CenterPos = SpriteGoldBar.CenterPos + new FixedVector2((m_spriteGold.Width * m_spriteGold.Scale * 1.5f - SpriteGoldBar.Width) * 0.5f + 0 * Stage.FixX, 0 * Stage.FixNoStretch);

        // Currency right-aligns its text to this point, 60 units right of the bar's center.
        CurrencyGold = new Currency(stage.Game.World, commonElements.FontMain,
                    nDepth + 2, new FixedVector2(goldIconX + 60 * Stage.FixX, YPos), m_game.SharedState.PlayerGold.Get(), Global.Consts.UI.FontColour.OrderGoldCurrency, string.Empty);

        //gold plus button
        m_spriteGoldPlus = stage.Game.World.Sprites.Create();
        // Texture 6 is used while the triple offer is on, texture 4 otherwise. The plus sprite's
        // position is set later by UpdatePlusButtonsPositions.
        m_spriteGoldPlus.Texture = m_sharedElements.m_texCurrencyBarPics[(m_bTrippleOffer) ? 6 : 4];
        m_spriteGoldPlus.ResizeToTextureFixNoStretch();
        m_spriteGoldPlus.Depth = nDepth + 4;
        BtnGoldPlus = ButtonFactory.CreateMainMenuButton(m_spriteGoldPlus);
        RelatedButtons.Add(BtnGoldPlus);

        //second bar for diamond amount
        SpriteDiamondBar = stage.Game.World.Sprites.Create();
        SpriteDiamondBar.Texture = m_sharedElements.m_texCurrencyBarPics[1];
        SpriteDiamondBar.ResizeToTextureFixNoStretch();
        SpriteDiamondBar.Depth = nDepth + 1;
        SpriteDiamondBar.CenterPos = new FixedVector2(diamondIconX, YPosNoOffset);

        m_spriteDiamond = stage.Game.World.Sprites.Create();
        m_spriteDiamond.Texture = commonElements.m_texCurrency[0];
        m_spriteDiamond.ResizeToTextureFixNoStretch();
        m_spriteDiamond.Depth = nDepth + 2;
        m_spriteDiamond.Scale *= 0.55f;
        m_spriteDiamond.CenterPos = SpriteDiamondBar.CenterPos + new FixedVector2((m_spriteDiamond.Width * m_spriteDiamond.Scale * 1.5f - SpriteDiamondBar.Width) * 0.5f + 0 * Stage.FixX, 0 * Stage.FixNoStretch);

        CurrencyDiamonds = new Currency(stage.Game.World, commonElements.FontMain,
                    nDepth + 2, new FixedVector2(diamondIconX + 60 * Stage.FixX, YPos), m_game.SharedState.PlayerDiamonds.Get(), Global.Consts.UI.FontColour.OrderDiamondsCurrency, string.Empty);

        //diamond plus button
        m_spriteDiamondPlus = stage.Game.World.Sprites.Create();
        m_spriteDiamondPlus.Texture = m_sharedElements.m_texCurrencyBarPics[(m_bTrippleOffer) ? 6 : 4];
        m_spriteDiamondPlus.ResizeToTextureFixNoStretch();
        m_spriteDiamondPlus.Depth = nDepth + 4;
        BtnDiamondPlus = ButtonFactory.CreateMainMenuButton(m_spriteDiamondPlus);
        RelatedButtons.Add(BtnDiamondPlus);

        //third bar for number of stars
        SpriteStarBar = stage.Game.World.Sprites.Create();
        SpriteStarBar.Texture = m_sharedElements.m_texCurrencyBarPics[1];
        SpriteStarBar.ResizeToTextureFixNoStretch();
        SpriteStarBar.Depth = nDepth + 1;
        SpriteStarBar.CenterPos = new FixedVector2(starsIconX, YPosNoOffset);

        m_spriteStar = stage.Game.World.Sprites.Create();
        m_spriteStar.Texture = m_sharedElements.m_texCurrencyBarPics[3];
        m_spriteStar.ResizeToTextureFixNoStretch();
        m_spriteStar.Depth = nDepth + 2;
        m_spriteStar.Scale *= 0.55f;
        m_spriteStar.CenterPos = SpriteStarBar.CenterPos + new FixedVector2((m_spriteStar.Width * m_spriteStar.Scale * 1.5f - SpriteStarBar.Width) * 0.5f + 0 * Stage.FixX, 0 * Stage.FixNoStretch);

        // The star counter adds a "/limit" suffix, so its right edge is anchored 80 units right of
        // center instead of 60.
        CurrencyStars = new Currency(stage.Game.World, commonElements.FontMain,
                                 nDepth + 2, new FixedVector2(starsIconX + 80 * Stage.FixX, YPos), m_game.SharedState.PlayerStars.Get(),
                                 Global.Consts.UI.FontColour.OrderStarsCurrency, "/" + Global.Consts.Campaign.CurrencyBox.StarsLimit);

        // Must run after both currency bars and both plus buttons exist, because it places the
        // plus buttons relative to the bars and sizes their screen areas from the bars.
        UpdatePlusButtonsPositions();

        //** right corner info button
        Sprite2D rightCornerInfoSprite = stage.Game.World.Sprites.Create();
        rightCornerInfoSprite.Texture = m_sharedElements.m_texCurrencyBarPics[5];
        rightCornerInfoSprite.ResizeToTextureFixNoStretch();
        rightCornerInfoSprite.Depth = nDepth + 2;

        m_btnGameInsight = ButtonFactory.CreateMainMenuButton(rightCornerInfoSprite);
        // The info button is placed through SetPositionForAllStates, not through its sprite's
        // CenterPos.
        m_btnGameInsight.SetPositionForAllStates(new FixedVector2(742 * Stage.FixX, 40 * Stage.FixNoStretch));
        RelatedButtons.Add(m_btnGameInsight);

        //gold glow sprites
        m_spriteGold3xGlow1 = stage.Game.World.Sprites.Create();
        m_spriteGold3xGlow1.Texture = m_sharedElements.m_texCurrencyBarPics[7];
        m_spriteGold3xGlow1.ResizeToTextureFixNoStretch();
        m_spriteGold3xGlow1.Depth = nDepth + 2;
        // The glow sprites copy the plus sprites' centers after UpdatePlusButtonsPositions has
        // run. At depth nDepth + 2 they draw under the plus buttons at nDepth + 4.
        m_spriteGold3xGlow1.CenterPos = m_spriteGoldPlus.CenterPos;

        m_spriteGold3xGlow2 = stage.Game.World.Sprites.Create();
        m_spriteGold3xGlow2.Texture = m_sharedElements.m_texCurrencyBarPics[7];
        m_spriteGold3xGlow2.ResizeToTextureFixNoStretch();
        m_spriteGold3xGlow2.Depth = nDepth + 2;
        m_spriteGold3xGlow2.CenterPos = m_spriteGoldPlus.CenterPos;

        //diamond glow sprites
        m_spriteDiamonds3xGlow1 = stage.Game.World.Sprites.Create();
        m_spriteDiamonds3xGlow1.Texture = m_sharedElements.m_texCurrencyBarPics[7];
        m_spriteDiamonds3xGlow1.ResizeToTextureFixNoStretch();
        m_spriteDiamonds3xGlow1.Depth = nDepth + 2;
        m_spriteDiamonds3xGlow1.CenterPos = m_spriteDiamondPlus.CenterPos;

        m_spriteDiamonds3xGlow2 = stage.Game.World.Sprites.Create();
        m_spriteDiamonds3xGlow2.Texture = m_sharedElements.m_texCurrencyBarPics[7];
        m_spriteDiamonds3xGlow2.ResizeToTextureFixNoStretch();
        m_spriteDiamonds3xGlow2.Depth = nDepth + 2;
        m_spriteDiamonds3xGlow2.CenterPos = m_spriteDiamondPlus.CenterPos;
    }
    #endregion

    #region properties
    public RelatedButtons RelatedButtons { get; protected set; }
    public bool Enabled
    {
        // Enabled is the group's Active flag. While it is false, UpdateButtonScale stops changing
        // the plus buttons' scale.
        get { return RelatedButtons.Active; }
        set { RelatedButtons.Active = value; }
    }

    public bool AnimatedButtons
    {
        get { return m_bAnimatedButtons; }
        set { m_bAnimatedButtons = value; }
    }

    public Currency CurrencyGold { get; protected set; }
    public Currency CurrencyDiamonds { get; protected set; }
    public Currency CurrencyStars { get; protected set; }

    public Sprite2D SpriteGoldBar { get; protected set; }
    public Sprite2D SpriteDiamondBar { get; protected set; }
    public Sprite2D SpriteStarBar { get; protected set; }

    public bool AnimateUpgradesButton
    {
        get { return m_bAnimateUpgradesButton; }
        set { m_bAnimateUpgradesButton = value; }
    }

    public Button BtnUpgrades { get; protected set; }

    public Button BtnGoldPlus { get; protected set; }
    public Button BtnDiamondPlus { get; protected set; }

    public Button BtnGameInsight { get { return m_btnGameInsight; } set { m_btnGameInsight = value; } }
    #endregion

    #region helper methods
    protected void ResetPurchaseButtons(object sender, System.EventArgs e)
    {
        // Resets every button in the group after any one of them is clicked.
        RelatedButtons.Reset();
    }

    protected void UpdatePlusButtonsPositions()
    {
        bool bOrderSide = m_game.SharedState.Side == ESide.Order;
        // The 3-unit drop applies only while the triple offer is on and the side is not Order.
        // Otherwise the offset is 0.
        FixedPoint YPOffset = (bOrderSide || !m_bTrippleOffer ? 0 : 3) * Stage.FixNoStretch;

        m_spriteGoldPlus.CenterPos = SpriteGoldBar.CenterPos + new FixedVector2(82 * Stage.FixX, YPOffset);
        BtnGoldPlus.SetPositionForAllStates(m_spriteGoldPlus.CenterPos);
        BtnGoldPlus.UpdateSurface();
        // The plus button's screen area is a rectangle centered on the whole currency bar and
        // sized from the bar by the sensitivity multipliers, not on the small plus sprite.
        BtnGoldPlus.Entity.ScreenArea = new ScreenAreaRectangle(SpriteGoldBar.CenterPos, SpriteGoldBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult, SpriteGoldBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult);
        m_spriteDiamondPlus.CenterPos = SpriteDiamondBar.CenterPos + new FixedVector2(82 * Stage.FixX, YPOffset);
        BtnDiamondPlus.SetPositionForAllStates(m_spriteDiamondPlus.CenterPos);
        BtnDiamondPlus.UpdateSurface();
        BtnDiamondPlus.Entity.ScreenArea = new ScreenAreaRectangle(SpriteDiamondBar.CenterPos, SpriteDiamondBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult, SpriteDiamondBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult);
    }

    protected void UpdateValues(FixedPoint fDeltaTime)
    {
        CurrencyGold.Update(fDeltaTime, m_game.SharedState.PlayerGold.Get());
        CurrencyDiamonds.Update(fDeltaTime, m_game.SharedState.PlayerDiamonds.Get());
        CurrencyStars.Update(fDeltaTime, m_game.SharedState.PlayerStars.Get());
    }

    protected void UpdateButtonScale(Button button, FixedPoint fDeltaTime, Phase scalePhase, FixedPoint fCycle, FixedPoint fMaxScale)
    {
        // The phase advances even while the buttons are inactive or unanimated. When the pulse is
        // off, the button keeps its last scale instead of returning to 1.
        scalePhase.IncrementCycled(fDeltaTime, fCycle);

        if (RelatedButtons.Active && AnimatedButtons)
        {
            // sin(pi * phase)^4 rises from 0 to 1 and back to 0 once per cycle with a narrow peak.
            // Phase 0.5 gives the full fMaxScale, while phase 0.25 gives 0.707^4 ≈ 0.25 of the way
            // from 1.
            FixedPoint fNewScale = MathFixed.Pow(MathFixed.Sin(scalePhase.Value * MathFixed.PI), 4);
            button.State(Button.EStableState.Normal).Scale = MathFixed.Lerp(1, fMaxScale, fNewScale);
        }
    }

    protected void UpdateUpgradesButtonGlow(FixedPoint fDeltaTime)
    {
        m_phaseUpgradesBtnGlow.IncrementCycled(fDeltaTime, 0.5f);
    }

    public void DisableTrippleOffers()
    {
        // Does nothing if the offer is already off, so repeated calls are harmless.
        if (!m_bTrippleOffer)
            return;

        m_bTrippleOffer = false;
        m_spriteGoldPlus.Texture = m_sharedElements.m_texCurrencyBarPics[4];
        m_spriteGoldPlus.ResizeToTextureFix();
        m_spriteDiamondPlus.Texture = m_sharedElements.m_texCurrencyBarPics[4];
        m_spriteDiamondPlus.ResizeToTextureFix();
        // The plus buttons' Y offset depends on m_bTrippleOffer, so the layout must be redone
        // after the flag is cleared.
        UpdatePlusButtonsPositions();
    }

    protected void UpdateGlow(ref Phase phase, Sprite2D sprite, FixedPoint fDeltaTime)
    {
        // Each time IncrementCycled reports a completed cycle, the glow gets a new random rotation
        // in [0, 2π).
        if (phase.IncrementCycled(fDeltaTime))
            sprite.Rotation = UnityEngine.Random.Range(0.0f, 6.2831855f);

        // Over a cycle the glow follows the phase's InvValue for alpha and grows from scale 1 to 1
        // + Value.
        sprite.Alpha = phase.InvValue;
        sprite.Scale = 1 + phase.Value;
    }

    public void UpdateTrippleOffers(FixedPoint fDeltaTime)
    {
        if (m_bTrippleOffer)
        {
            UpdateGlow(ref m_gold3xGlowPhase1, m_spriteGold3xGlow1, fDeltaTime);
            UpdateGlow(ref m_gold3xGlowPhase2, m_spriteGold3xGlow2, fDeltaTime);
            UpdateGlow(ref m_diamonds3xGlowPhase1, m_spriteDiamonds3xGlow1, fDeltaTime);
            UpdateGlow(ref m_diamonds3xGlowPhase2, m_spriteDiamonds3xGlow2, fDeltaTime);
        }
        else
        {
            // With the offer off, the glow alphas are zeroed every frame. The glow phases stay
            // frozen and resume from there if the offer is ever turned on again.
            m_spriteDiamonds3xGlow1.Alpha = 0;
            m_spriteDiamonds3xGlow2.Alpha = 0;
            m_spriteGold3xGlow1.Alpha = 0;
            m_spriteGold3xGlow2.Alpha = 0;
        }
    }
    #endregion

    #region Update
    public void Update(FixedPoint fDeltaTime)
    {
        // The counters are updated first, then the glow, the plus-button pulse and the shop-button
        // scale. Gold and diamond pulse on different cycles, 0.7 and 0.8.
        UpdateValues(fDeltaTime);
        UpdateTrippleOffers(fDeltaTime);
        UpdateButtonScale(BtnGoldPlus, fDeltaTime, m_phaseGoldScale, 0.7f, Global.Consts.Campaign.CurrencyBox.Buttons.MaxScale.Default);
        UpdateButtonScale(BtnDiamondPlus, fDeltaTime, m_phaseDiamondScale, 0.8f, Global.Consts.Campaign.CurrencyBox.Buttons.MaxScale.Default);

        // The first highlight update advances its animation. Its CurrentScale then sets the shop
        // button's normal-state scale. The second call, with zero time, places the highlight on
        // the button with a radius of half the button's scaled width.
        m_shopBtnHighlight.Update(fDeltaTime, Vector2.zero, 0);
        BtnUpgrades.State(Button.EStableState.Normal).Scale = MathFixed.Lerp(1f, Global.Consts.Campaign.CurrencyBox.Buttons.MaxScale.Upgrades, m_shopBtnHighlight.CurrentScale);
        m_shopBtnHighlight.Update(0, BtnUpgrades.Entity.CenterPos, BtnUpgrades.Entity.Width * BtnUpgrades.Entity.Scale / 2);
    }
    #endregion CurrencyBoxes

    #region Currency
    /// <summary>
    /// Shows one amount as text that counts from the previous target to the new one whenever the
    /// value passed to Update changes.
    /// </summary>
    public class Currency
    {
        protected string m_strSufix;
        protected int m_nOldValue;
        protected int m_nNewValue;
        protected Phase m_phaseValueChangeAnimation;

        protected FixedVector2 m_vPosition;
        protected Text m_text;

        #region construct\destruct
        public Currency(World world, AngelFont font, int nDepth, FixedVector2 vPosition, int nValue, UnityEngine.Color colour, string strSufix)
        {
            m_text = world.Texts.Create();
            m_text.Font = font;
            m_text.Depth = nDepth + 2;
            m_text.Colour = colour;
            m_text.Scale = 0.6f;

            m_nOldValue = nValue;
            m_nNewValue = nValue;
            // Starting at Phase.MAX means no change animation is playing after construction.
            m_phaseValueChangeAnimation = new Phase(Phase.MAX);
            m_strSufix = strSufix;
            m_vPosition = vPosition;

            // Builds and places the text right away, so it is correct before the first frame's
            // Update.
            Update(0, nValue);
        }
        #endregion

        #region properties
        public Text Text
        {
            get { return m_text; }
            set { m_text = value; }
        }
        #endregion

        #region helper methods
        public int GetCurrentValue()
        {
            // The easing is 1 - InvValue^p, with p = 20 when the value rises and p = 1.5 when it
            // falls or stays equal. For example, at InvValue 0.9 a rise gives 1 - 0.12 = 0.88
            // while a fall gives 1 - 0.854 = 0.146. Going from 100 to 200 at InvValue 0.9 then
            // shows 188.
            float fTimeRatio = 1.0f - UnityEngine.Mathf.Pow(m_phaseValueChangeAnimation.InvValue.ToFloat(), m_nNewValue <= m_nOldValue ? 1.5f : 20.0f);
            int nValue = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Lerp((float)m_nOldValue, (float)m_nNewValue, fTimeRatio));
            return nValue;
        }

        public bool IsPlayingAnimation()
        {
            return !m_phaseValueChangeAnimation.IsAtMax();
        }

        protected void UpdateValue(FixedPoint fDeltaTime, int nValue)
        {
            if (nValue != m_nNewValue)
            {
                // The old value becomes the previous target, not the number currently shown. If
                // 100→200 is mid-way at 150 and 300 arrives, counting restarts at 200.
                m_nOldValue = m_nNewValue;
                m_nNewValue = nValue;
                m_phaseValueChangeAnimation.Value = Phase.MIN;
            }

            // The duration is chosen by direction, and equal old and new values count as a
            // decrease.
            FixedPoint fDuration = m_nNewValue <= m_nOldValue ? Global.Consts.Campaign.CurrencyBox.ValueChangeDownAnimationDuration : Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration;
            m_phaseValueChangeAnimation.Increment(fDeltaTime, fDuration);
        }

        public void Update(FixedPoint fDeltaTime, int nValue)
        {
            // Update value
            UpdateValue(fDeltaTime, nValue);
  
            // Update text
            m_text.Value = Global.Helper.GetSeparatedNumbers(GetCurrentValue().ToString() + m_strSufix);
            // The thousands separator is applied to the number plus its suffix. The text is then
            // resized, and its right edge is set at m_vPosition.x, one unit below m_vPosition.y.
            m_text.ResizeToFitTextFixNoStretch();
            m_text.CenterPos = new FixedVector2(m_vPosition.x - m_text.Width / 2 * m_text.Scale, m_vPosition.y + 1);
        }
        #endregion

    }
    #endregion Currency
}
