/// <summary>
/// Builds and animates one purchasable powerup slot in a panel: a picture sprite with a two-part
/// banner, a disabled banner, a lock, a star count, a coin-and-price row, an info label, a check
/// mark and rotating selection effects. The constructor creates all of these, runs Setup to lay
/// them out around the picture, then locks the banners, lock, check, coin and texts to the picture
/// so they follow it when Update moves the picture into its panel slot each frame. The gold price
/// falls linearly over a cooldown. The constructor and UpdateTimer turn elapsed seconds into a
/// whole price plus a phase, and Update takes one gold off each time that phase completes a step.
/// Unlocked, Selected, Sold and CostGold decide which parts show, through UpdateLockedState and
/// UpdateTextInfo.
/// </summary>
public class Powerup
{
    private readonly World                 m_world;
    private readonly Texts                 m_texts;
    /// <summary>
    /// Holds the entities locked to the powerup picture. Its Update is called at the end of Setup
    /// and in every Update, so the locked children follow the picture.
    /// </summary>
    private readonly LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();
    private readonly PowerupsPanel         m_powerupsPanel;
    private readonly Sprite2D              m_spritePowerup;
    private readonly Sprite2D              m_spriteLock;
    private readonly Sprite2D              m_spriteBannerFront;
    private readonly Sprite2D              m_spriteBannerRear;
    private readonly Sprite2D              m_spriteBannerDisabled;
    private readonly Sprite2D              m_spriteNowGold;
    private readonly Sprite2D              m_spriteCheck;
    private readonly Sprite2D              m_spriteSelectionGlowyOutline;
    private readonly Sprite2D              m_spriteSelectionParticle1;
    private readonly Sprite2D              m_spriteSelectionParticle2;
    private readonly Text                  m_textNowPrice;
    private readonly Text                  m_textUnlockStars;
    private readonly Text                  m_textInfo;
    /// <summary>
    /// Side of the marketplace item. Setup uses it to choose between the Order layout offsets and
    /// the offsets for every other side.
    /// </summary>
    private readonly ESide                 m_eSide;
    /// <summary>
    /// Offset of the button's screen rectangle from the picture centre. Setup sets it and Update
    /// reapplies it each frame.
    /// </summary>
    private          FixedVector2          m_vScreenAreaRectOffset;
    /// <summary>
    /// Cooldown in seconds for the price to fall to zero. It is stored here and refreshed by
    /// UpdateTimer.
    /// </summary>
    private          int                   m_nTimeTillFree;
    /// <summary>
    /// Fraction of the current one-gold price step that has already passed. It times the price drop
    /// and also sets the angle of the selection effects.
    /// </summary>
    private readonly Phase                 m_priceDropPhase = new Phase();

    private readonly Button m_btnPowerup;
    /// <summary>
    /// Seconds per gold of price drop, or FixedPoint.MaxValue when there is no gold cost.
    /// </summary>
    private FixedPoint m_fPriceDropDuration;

    public Powerup(Game game, CommonElements commonElements, PowerupsPanel powerupsPanel, 
                   EMarketplaceItem eMarketItem, int nPowerupNum, 
                   int nStarsRequired, int nCostGold, int nCostDiamonds, int nTimeTillFree, FixedPoint fSecondsSinceLastUse, int nDepth)
    {
        m_world = game.World;
        m_texts = game.SharedState.Texts;

        Sold               = false;

        m_powerupsPanel    = powerupsPanel;
        EMarketItem        = eMarketItem;
        PowerupNum         = nPowerupNum;
        m_nTimeTillFree    = nTimeTillFree;
        StarsRequired      = nStarsRequired;
        CostDiamonds       = nCostDiamonds;

        // The price falls linearly from nCostGold to zero over nTimeTillFree seconds, and elapsed
        // time is clamped to the cooldown. A zero or negative cooldown makes the slot free.
        // Example: 10 gold, a 100 s cooldown and 25 s elapsed give 10 * (1 - 0.25) = 7.5.
        FixedPoint fCostGold = (nTimeTillFree <= 0
                                ? 0
                                : nCostGold * (1 - MathFixed.Min(fSecondsSinceLastUse, nTimeTillFree) / nTimeTillFree));
        // The shown price is the floor, so 7.5 becomes 7.
        CostGold = MathFixed.FloorToInt(fCostGold);

        // The leftover fraction (0.5 in the example) is the part of the next gold not yet lost, so
        // the phase starts at 1 - 0.5 = 0.5 of its step. A whole price such as 7.0 gives a phase
        // of 1.
        m_priceDropPhase.Value = 1f - (fCostGold - CostGold);
        // Each gold takes nTimeTillFree / nCostGold seconds, which is 100 / 10 = 10 s in the
        // example. MaxValue is used as the step length when there is no gold cost, which also
        // avoids dividing by zero.
        m_fPriceDropDuration = (nCostGold <= 0 ? FixedPoint.MaxValue : (FixedPoint)nTimeTillFree / nCostGold);

        // This writes the field, not the Unlocked property, because the property setter calls
        // UpdateTextInfo and m_textInfo is only created further down.
        m_bUnlocked        = (nStarsRequired == 0);

        m_eSide = Marketplace.GetMarketplaceItemSide(eMarketItem);

        #region Setup the sprites
        
        m_spritePowerup              = m_world.Sprites.Create();
        // The picture is chosen by powerup index from the panel's textures.
        m_spritePowerup.Texture      = powerupsPanel.TexPowerupPics[nPowerupNum];
        m_spritePowerup.ResizeToTextureFixNoStretch();
        m_spritePowerup.Scale        = 0.91f;
        // Relative depths: rear banner at nDepth, picture +1, glow +2, disabled banner and
        // particles +3, lock and front banner +4, and texts, coin and check +5.
        m_spritePowerup.Depth        = nDepth + 1;

        m_spriteBannerDisabled       = m_world.Sprites.Create();
        m_spriteBannerDisabled.Texture = powerupsPanel.TexPowerupsPanelPics[0];
        m_spriteBannerDisabled.ResizeToTextureFixNoStretch();
        m_spriteBannerDisabled.Depth = nDepth + 3;

        m_spriteLock                 = m_world.Sprites.Create();
        m_spriteLock.Texture         = powerupsPanel.TexPowerupsPanelPics[1];
        m_spriteLock.ResizeToTextureFixNoStretch();
        m_spriteLock.Depth           = nDepth + 4;

        m_textUnlockStars            = m_world.Texts.Create();
        m_textUnlockStars.Font       = commonElements.FontSmall;
        m_textUnlockStars.Value      = StarsRequired.ToString();
        m_textUnlockStars.Scale      = Global.Consts.Campaign.PowerupsPanel.StarsRequiredTextScale;
        m_textUnlockStars.Colour     = Global.Consts.UI.FontColour.OrderStarsRequired;
        m_textUnlockStars.ResizeToFitTextFixNoStretch();
        m_textUnlockStars.Depth      = nDepth + 5;
        
        // Banner is divided into front & rear to make jiggling animation look neat
        m_spriteBannerRear           = m_world.Sprites.Create();
        // Only the front banner layers above the picture; the rear half sits below it.
        m_spriteBannerRear.Texture   = powerupsPanel.TexPowerupsPanelPics[3];
        m_spriteBannerRear.ResizeToTextureFixNoStretch();
        m_spriteBannerRear.Depth     = nDepth;

        m_spriteSelectionGlowyOutline  = m_world.Sprites.Create();
        m_spriteSelectionGlowyOutline.Texture = powerupsPanel.TexPowerupsPanelPics[5];
        m_spriteSelectionGlowyOutline.ResizeToTextureFixNoStretch();
        m_spriteSelectionGlowyOutline.Depth = nDepth + 2;
        
        m_spriteSelectionParticle1  = m_world.Sprites.Create();
        // Both particles share one texture. UpdateSelectionFX spins them in opposite directions at
        // different rates.
        m_spriteSelectionParticle1.Texture = powerupsPanel.TexPowerupsPanelPics[6];
        m_spriteSelectionParticle1.ResizeToTextureFixNoStretch();
        m_spriteSelectionParticle1.Depth = nDepth + 3;

        m_spriteSelectionParticle2  = m_world.Sprites.Create();
        m_spriteSelectionParticle2.Texture = powerupsPanel.TexPowerupsPanelPics[6];
        m_spriteSelectionParticle2.ResizeToTextureFixNoStretch();
        m_spriteSelectionParticle2.Depth = nDepth + 3;

        m_spriteBannerFront          = m_world.Sprites.Create();
        m_spriteBannerFront.Texture  = powerupsPanel.TexPowerupsPanelPics[2];
        m_spriteBannerFront.ResizeToTextureFixNoStretch();
        m_spriteBannerFront.Depth    = nDepth + 4;

        m_spriteCheck                = m_world.Sprites.Create();
        m_spriteCheck.Texture        = powerupsPanel.TexPowerupsPanelPics[4];
        m_spriteCheck.ResizeToTextureFixNoStretch();
        m_spriteCheck.Depth          = nDepth + 5;

        m_spriteNowGold              = m_world.Sprites.Create();
        m_spriteNowGold.Texture      = commonElements.m_texCurrency[(int)ECurrencyPic.GoldEnabled];
        m_spriteNowGold.ResizeToTextureFixNoStretch();
        m_spriteNowGold.Scale        = Global.Consts.Campaign.PowerupsPanel.GoldIconScale;
        m_spriteNowGold.Depth        = nDepth + 5;

        m_textNowPrice               = m_world.Texts.Create();
        m_textNowPrice.Font          = commonElements.FontSmall;
        // Shows the initial whole price computed above.
        m_textNowPrice.Value         = CostGold.ToString();
        m_textNowPrice.Scale         = Global.Consts.Campaign.PowerupsPanel.GoldTextScale;
        m_textNowPrice.Colour        = Global.Consts.UI.FontColour.OrderGoldCurrency;
        m_textNowPrice.ResizeToFitTextFixNoStretch();
        m_textNowPrice.Depth         = nDepth + 5;

        m_textInfo                   = m_world.Texts.Create();
        m_textInfo.Font              = commonElements.FontSmall;
        m_textInfo.Scale             = Global.Consts.Campaign.PowerupsPanel.SpellTextScale;
        m_textInfo.Depth             = nDepth + 5;
        
        // Sets the label's colour, text and width from the lock and selection state, now that
        // m_textInfo exists.
        UpdateTextInfo();
        #endregion

        // The button takes the picture sprite, and Setup replaces its hit area. FloatValue carries
        // the powerup index, and the button is registered in the panel's PowerupButtons list.
        m_btnPowerup              = ButtonFactory.CreatePowerupButton(m_spritePowerup);
        m_btnPowerup.FloatValue = PowerupNum;
        m_powerupsPanel.PowerupButtons.Add(m_btnPowerup);

        // Setup runs before the Lock calls, so the children already sit at their layout offsets
        // from the picture when they are locked to it.
        Setup();

        #region Lock sprites and text to parent sprite
        // The glow outline and the two particles are not locked, because UpdateSelectionFX places
        // them every frame.
        m_lockedEntitiesManager.Lock(m_spriteBannerFront,     m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteBannerRear,      m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteBannerDisabled,  m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteCheck,           m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_textUnlockStars,       m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteNowGold,         m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteLock,            m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_textNowPrice,          m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_textInfo,              m_spritePowerup);
        #endregion
    }

    public  EMarketplaceItem EMarketItem    { get; private set; }
    public  int              StarsRequired  { get; private set; }

    private bool             m_bSelected    = false;
    /// <summary>
    /// Setting Selected switches the info label between Free and Taken. Update also reads it to
    /// decide whether the check mark shows.
    /// </summary>
    public  bool             Selected       
    { 
        get { return m_bSelected; }
        set
        {
            m_bSelected = value;

            UpdateTextInfo();
        }
    }
    public  int              PowerupNum     { get; private set; }
    public  int              CostGold       { get; private set; }
    public  int              CostDiamonds   { get; set; }

    private bool             m_bUnlocked    = false;
    /// <summary>
    /// Setting Unlocked refreshes only the label. Sprite visibility changes on the next
    /// UpdateLockedState call, which Update and both unlock methods make.
    /// </summary>
    public  bool             Unlocked       
    {    
        get { return m_bUnlocked; } 
        set
        {
            m_bUnlocked = value;

            UpdateTextInfo();
        }
    }
    /// <summary>
    /// A sold slot fails GoldPriceCanDrop, which stops the price drop and hides the price row.
    /// </summary>
    public  bool             Sold           { get; set; }

    public string GetName()
    {
        // The item type picks whether the name comes from the spell type or the enchantment type.
        // Any type other than Spell is read as an enchantment.
        EMarketplaceItemType eMarketItemType = Marketplace.GetMarketplaceItemType(EMarketItem);

        string strName = 
            (eMarketItemType == EMarketplaceItemType.Spell
            ? Marketplace.GetSpellType(EMarketItem).ToString()
            : Marketplace.GetEnchantmentType(EMarketItem).ToString());

        return strName;
    }

    protected void UpdateTextInfo()
    {
        // A locked slot shows Unlock in the diamond colour. An unlocked slot shows Taken when
        // selected and Free otherwise, in the gold colour.
        m_textInfo.Colour = (m_bUnlocked 
                             ? Global.Consts.UI.FontColour.OrderGoldCurrency
                             : Global.Consts.UI.FontColour.OrderDiamondsCurrency);

        m_textInfo.Value  = (m_bUnlocked 
                             ? (m_bSelected 
                                ? m_texts.GetText("Taken")
                                : m_texts.GetText("Free"))
                             : m_texts.GetText("Unlock"));

        // The width is refit to the new string, then capped at SpellTextMaxWidth scaled by
        // Stage.FixX.
        m_textInfo.ResizeToFitTextFixNoStretch();
        m_textInfo.Width = MathFixed.Min(m_textInfo.Width, Global.Consts.Campaign.PowerupsPanel.SpellTextMaxWidth * Stage.FixX);
    }

    /// <summary>
    /// Recomputes the price from a fresh cost, cooldown and elapsed time, using the constructor's
    /// linear formula written as (T - min(elapsed, T)) / T. Example: 12 gold, a 60 s cooldown and
    /// 45 s elapsed give 12 * 15 / 60 = 3.0, so the price is 3 and the phase is 1.
    /// </summary>
    public void UpdateTimer(int nItemGoldCost, int nTimeTillFree, FixedPoint fSecondsSinceLastUse)
    {
        m_nTimeTillFree = nTimeTillFree;

        FixedPoint fCostGold = (nTimeTillFree <= 0 
                                ? 0 
                                : nItemGoldCost * ((nTimeTillFree - MathFixed.Min(fSecondsSinceLastUse, nTimeTillFree)) / (FixedPoint)nTimeTillFree));

        CostGold = MathFixed.FloorToInt(fCostGold);
        m_textNowPrice.Value = CostGold.ToString();
        m_textNowPrice.ResizeToFitTextFixNoStretch();
        // The price text may have changed width, so the coin and text are re-centred and relocked
        // to keep the new offsets.
        UpdateGoldPricePositionsWithRelock();

        m_priceDropPhase.Value = 1f - (fCostGold - CostGold);
        // The step length uses the new cost, for example 60 / 12 = 5 s per gold.
        m_fPriceDropDuration = (nItemGoldCost <= 0 ? FixedPoint.MaxValue : (FixedPoint)m_nTimeTillFree / nItemGoldCost);
    }

    /// <summary>
    /// Every alpha is 0 or 1. A locked slot shows the disabled banner, lock and star count; an
    /// unlocked slot shows both banner halves. The coin, price, glow and particles show only while
    /// GoldPriceCanDrop holds, and the info label then hides, so an unlocked slot shows either the
    /// price row or the label.
    /// </summary>
    protected void UpdateLockedState()
    {
        FixedPoint fLockedAlpha   = (!Unlocked ? 1 : 0);
        FixedPoint fUnlockedAlpha = (!Unlocked ? 0 : 1);

        m_spriteBannerDisabled.Alpha = fLockedAlpha;
        m_spriteLock.Alpha           = fLockedAlpha;
        m_textUnlockStars.Alpha      = fLockedAlpha;

        m_spriteBannerRear.Alpha     = fUnlockedAlpha;
        m_spriteBannerFront.Alpha    = fUnlockedAlpha;

        m_spriteNowGold.Alpha        = (GoldPriceCanDrop() ? fUnlockedAlpha : 0);
        m_textNowPrice.Alpha         = (GoldPriceCanDrop() ? fUnlockedAlpha : 0);

        // A locked slot always shows the label (reading Unlock). An unlocked slot shows it only
        // when the price cannot drop.
        m_textInfo.Alpha             = (!Unlocked ? fLockedAlpha : (GoldPriceCanDrop() ? 0 : fUnlockedAlpha));

        m_spriteSelectionGlowyOutline.Alpha = (GoldPriceCanDrop() ? fUnlockedAlpha : 0);
        m_spriteSelectionParticle1.Alpha    = (GoldPriceCanDrop() ? fUnlockedAlpha : 0);
        m_spriteSelectionParticle2.Alpha    = (GoldPriceCanDrop() ? fUnlockedAlpha : 0);
    }

    /// <summary>
    /// Makes the slot free. With CostGold at 0, GoldPriceCanDrop is false, so the price row and
    /// selection effects hide and the label shows.
    /// </summary>
    public void UnlockAndZeroOutCost()
    {
        Unlocked      = true;
        StarsRequired = 0;
        CostGold      = 0;

        UpdateLockedState();
    }

    /// <summary>
    /// Unlocks the slot but keeps CostGold, so a price above zero keeps showing and dropping.
    /// </summary>
    public void UnlockWithNoCostChange()
    {
        Unlocked      = true;
        StarsRequired = 0;

        UpdateLockedState();
    }

    /// <summary>
    /// Lays out the children around the picture while it is parked at (-1000, -1000). Only the
    /// offsets matter, because Update later moves the picture into its slot. Several offsets differ
    /// for the Order side.
    /// </summary>
    public void Setup()
    {
        m_spritePowerup.CenterPos          = new UnityEngine.Vector2(-1000, -1000);
        m_spriteCheck.CenterPos            = m_spritePowerup.CenterPos + new FixedVector2( 30 * Stage.FixNoStretch, -19 * Stage.FixNoStretch);
        m_spriteBannerDisabled.CenterPos   = m_spritePowerup.CenterPos + (m_eSide != ESide.Order ? new FixedVector2(2 * Stage.FixNoStretch, 29 * Stage.FixNoStretch) : new FixedVector2(2 * Stage.FixNoStretch, 16 * Stage.FixNoStretch));
        m_spriteBannerRear.CenterPos       = m_spritePowerup.CenterPos + new FixedVector2(2 * Stage.FixNoStretch, 11 * Stage.FixNoStretch);
        m_spriteBannerFront.CenterPos      = m_spritePowerup.CenterPos + (m_eSide != ESide.Order ? new FixedVector2(1 * Stage.FixNoStretch, 50 * Stage.FixNoStretch) : new FixedVector2(0 * Stage.FixNoStretch, 52 * Stage.FixNoStretch));
        
        // This runs after the front banner is placed because the coin and price are centred on it.
        UpdateGoldPricePositions();

        // The label is placed relative to the front banner, so this must follow the banner's
        // placement above.
        m_textInfo.CenterPos               = m_spriteBannerFront.CenterPos + (m_eSide != ESide.Order ? new FixedVector2(0 * Stage.FixNoStretch,  0 * Stage.FixNoStretch) : new FixedVector2(0 * Stage.FixNoStretch, -2 * Stage.FixNoStretch));

        m_spriteLock.CenterPos             = m_spritePowerup.CenterPos + new FixedVector2(0 * Stage.FixNoStretch, -5 * Stage.FixNoStretch);
        m_textUnlockStars.CenterPos        = m_spritePowerup.CenterPos + new FixedVector2(0 * Stage.FixNoStretch,  1 * Stage.FixNoStretch);

        m_vScreenAreaRectOffset            = new FixedVector2(0, 12 * Stage.FixNoStretch);
        // The hit area is 140 by 108 scaled pixels, centred 12 scaled pixels along y from the
        // picture. Update moves only its centre.
        m_btnPowerup.Entity.ScreenArea     = new ScreenAreaRectangle(m_spritePowerup.CenterPos + m_vScreenAreaRectOffset, 140 * Stage.FixNoStretch, 108 * Stage.FixNoStretch);

        m_lockedEntitiesManager.Update();
    }

    /// <summary>
    /// Centres the coin, a 3-unit gap and the price text as one row on the front banner. Example: a
    /// coin 20 wide and text 17 wide make a 40-wide row. The coin centre sits at (20 - 40) / 2 =
    /// -10, spanning -20 to 0, and the text centre at (40 - 17) / 2 = 11.5, spanning 3 to 20,
    /// before the 2-pixel nudge.
    /// </summary>
    protected void UpdateGoldPricePositions()
    {
        FixedPoint fNowGoldCoinsWidth = m_spriteNowGold.Width * m_spriteNowGold.Scale;
        FixedPoint fNowGoldGap        = 3f;
        FixedPoint fNowGoldTextWidth  = m_textNowPrice.Width * m_textNowPrice.Scale;
        FixedPoint fNowGoldColTotalWidth = fNowGoldCoinsWidth + fNowGoldGap + fNowGoldTextWidth;

        // NOTE: Gold Price children alpha should be 0 if it's free 
        m_spriteNowGold.CenterPos       = m_spriteBannerFront.CenterPos + new FixedVector2(((fNowGoldCoinsWidth - fNowGoldColTotalWidth) / 2) - 0 * Stage.FixNoStretch, -6 * Stage.FixNoStretch);
        m_textNowPrice.CenterPos        = m_spriteBannerFront.CenterPos + new FixedVector2(((fNowGoldColTotalWidth - fNowGoldTextWidth) / 2) + 2 * Stage.FixNoStretch, -1 * Stage.FixNoStretch);
    }

    protected void UpdateSelectionFX()
    {
        // The effects are 1.1 times the picture's scale. The angle turns once per gold step,
        // because the phase runs from 0 to 1 over one step.
        FixedPoint fCurrScale = m_spritePowerup.Scale * 1.1f;

        FixedPoint fCurrAngle = m_priceDropPhase.Value * MathFixed.PI * 2;

        // Setup the glowy outline
        m_spriteSelectionGlowyOutline.CenterPos = m_spritePowerup.CenterPos + new FixedVector2(0 * Stage.FixNoStretch,  0 * Stage.FixNoStretch);
        m_spriteSelectionGlowyOutline.Rotation  = fCurrAngle + 1.9f;
        m_spriteSelectionGlowyOutline.Scale     = fCurrScale;

        FixedPoint fParticleDistFromCenterPx = 46;

        // Direction at the current angle, pointing along +y at phase 0. The particle rides a
        // circle of 46 times the effect scale around the picture centre.
        FixedVector2 vDir = new FixedVector2(
            -MathFixed.Sin(fCurrAngle) * Stage.FixNoStretch,
             MathFixed.Cos(fCurrAngle) * Stage.FixNoStretch);

        FixedVector2 vParticlePos = m_spritePowerup.CenterPos + (vDir) * (fParticleDistFromCenterPx * fCurrScale);

        // Setup the glowy particles
        m_spriteSelectionParticle1.CenterPos = vParticlePos;
        // Over one phase cycle, particle 1 spins 5 turns (10π) and particle 2 spins 4 turns the
        // other way (-8π).
        m_spriteSelectionParticle1.Rotation = m_priceDropPhase.Value * MathFixed.PI * 10;
        m_spriteSelectionParticle1.Scale = fCurrScale;

        m_spriteSelectionParticle2.CenterPos = vParticlePos;
        m_spriteSelectionParticle2.Rotation = -m_priceDropPhase.Value * MathFixed.PI * 8;
        m_spriteSelectionParticle2.Scale = fCurrScale;
    }

    /// <summary>
    /// Unlocks the coin, re-centres the row and locks the coin again, so the lock is taken from its
    /// new position rather than the old one.
    /// </summary>
    protected void UpdateGoldPricePositionsWithRelock()
    {
        m_lockedEntitiesManager.Unlock(m_spriteNowGold);
        m_lockedEntitiesManager.Unlock(m_spriteLock);

        UpdateGoldPricePositions();

        m_lockedEntitiesManager.Lock(m_spriteNowGold, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteLock,    m_spritePowerup);
    }

    protected bool GoldPriceCanDrop()
    {
        // True only when the slot is unlocked, priced above zero and not sold. It gates the price
        // drop, the price row and the selection effects.
        bool bGoldPriceCanDrop = m_bUnlocked && CostGold > 0 && !Sold;

        return bGoldPriceCanDrop;
    }

    /// <summary>
    /// Called each frame with the panel position. It places the picture in its slot from
    /// PowerupsPos indexed by PowerupNum, sets visibility, moves the locked children, animates the
    /// effects, then advances the price timer.
    /// </summary>
    public void Update(FixedVector2 vPanelPos, FixedPoint fDeltaTime)
    {
        // Update the powerup pivot position
        FixedVector2 vPowerupRelativePos = new FixedVector2(
            (FixedPoint)(Global.Consts.Campaign.PowerupsPanel.PowerupsPos[PowerupNum].x) * Stage.FixNoStretch,
            (FixedPoint)(Global.Consts.Campaign.PowerupsPanel.PowerupsPos[PowerupNum].y) * Stage.FixNoStretch);
        m_spritePowerup.CenterPos = vPanelPos + vPowerupRelativePos;

        #region Work out if the locked sprite should be visible
        // With no stars required, the lock and star count hide and the check shows only when
        // selected. Otherwise the lock shows and the price row and check hide.
        if (StarsRequired == 0)
        {
            m_spriteLock.Alpha = 0f;
            m_textUnlockStars.Alpha = 0f;
            m_spriteCheck.Alpha = !m_bSelected ? 0f : 1f;
            m_textNowPrice.Colour = Global.Consts.UI.FontColour.CampaignMapOrderText;
            m_spriteNowGold.Scale = Global.Consts.Campaign.PowerupsPanel.GoldTextScale;
        }
        else
        {
            m_spriteLock.Alpha = 1f;
            m_textUnlockStars.Alpha = 1f;
            m_spriteNowGold.Alpha = 0f;
            m_textNowPrice.Alpha = 0f;
            m_spriteCheck.Alpha = 0f;
        }
        #endregion

        ((ScreenAreaRectangle)m_btnPowerup.Entity.ScreenArea).CenterPos = m_spritePowerup.CenterPos + m_vScreenAreaRectOffset;

        // This runs after the block above, so for the lock, star count, coin and price, its
        // Unlocked-based alphas are the ones left for this frame.
        UpdateLockedState();
        
        // Update the locked entities manager to recalculate its offsets from parent
        m_lockedEntitiesManager.Update();

        // Runs after the picture has moved, so the glow and particles use this frame's position
        // and the phase from before this frame's increment.
        UpdateSelectionFX();

        // IncrementCycled gets the delta time and the per-gold step length. When it reports a
        // completed step and the price can still drop, one gold is taken off and the row is
        // re-centred for the new text width. In the constructor example, 7 becomes 6 when the
        // phase, started at 0.5, completes its step.
        if (m_priceDropPhase.IncrementCycled(fDeltaTime, m_fPriceDropDuration) && GoldPriceCanDrop())
        {
            --CostGold;
            m_textNowPrice.Value = CostGold.ToString();
            m_textNowPrice.ResizeToFitTextFixNoStretch();
            
            UpdateGoldPricePositionsWithRelock();
        }
    }
}
