/*
 * Runs an in-battle purchase dialog that offers two priced confirm buttons, for an item, for a
 * bundle of a battle resource, or for a resource that an item needs. Each Setup overload fills the
 * price, currency and amount properties, shows or hides labels by alpha, and records the mode in
 * m_ePanelType. Each then calls UpdateButtonAvailability to pick button and currency textures and
 * SetupButtons to centre each price beside its currency icon on its button. Update runs every
 * frame: it sizes the background to the current content, places the icon, texts and buttons, and
 * refreshes the currency boxes. TutorialMode has to be set before Setup, since Setup reads it for
 * the try price and its label.
 */
using UnityEngine;

public class InGamePurchasePanel : Panel
{
    #region Construction
    /// <summary>
    /// Builds every sprite and text once, in both currency and resource variants; later Setup calls
    /// only retexture, resize and show or hide them. All depths are offsets from nDepth so the
    /// panel's parts layer together, and the panel starts at HiddenPanelPos.
    /// </summary>
    public InGamePurchasePanel(Battle battle, CommonElements commonElements, SharedPanelsElements sharedElements, ShopElements shopElements, int nDepth, bool bTrippleOfferIsValid) :
        base(
            battle,
            commonElements,
            540 * Stage.FixNoStretch, // Width
            170 * Stage.FixNoStretch, // Height
            " ",                      // Title
            commonElements.m_texBtnX, // Button close
            nDepth)                   // Depth
    {
        m_battle = battle;

        // Cached for the many GetText lookups in the Setup overloads.
        m_texts = battle.Game.SharedState.Texts;
        m_commonElements = commonElements;
        m_sharedElements = sharedElements;
        m_shopElements = shopElements;
        m_nDepth = nDepth;

        Color clrTextColour;
        // Label colour depends on which side the player plays, and is used for the "Buy" rows and
        // both purchase option labels.
        if (SharedState.Side == ESide.Order)
        {
            clrTextColour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
        }
        else
        {
            clrTextColour = Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
        }

        // Both rows start with the same placeholder icon and the amounts held at construction; the
        // resource Setup overloads call ReSetup to give them the right icon and count.
        m_purchaseInfo1 = new PurchaseInfo(World, m_texts, m_sharedElements.m_texBattleResourcesPics[2], m_commonElements.FontSmall, clrTextColour, PurchaseAmount1, m_nDepth + 4);
        m_purchaseInfo2 = new PurchaseInfo(World, m_texts, m_sharedElements.m_texBattleResourcesPics[2], m_commonElements.FontSmall, clrTextColour, PurchaseAmount2, m_nDepth + 4);

        // The currency boxes sit three depth levels below the panel's own depth; Update makes them
        // visible only while any currency dialog is shown.
        InGameCurrencyBoxes = new InGameCurrencyBoxes(battle, commonElements, sharedElements, bTrippleOfferIsValid, nDepth - 3);

        // Description block for the Item and Resource modes; it is left-aligned, and Update places
        // it relative to the big icon.
        m_textResourceInfo = new InfoText(World, m_commonElements.FontSmall, 0.9f, nDepth + 4, EHorizontalAlignment.Left);
        // The text box is 0.65 of the background's width and half its height at construction time;
        // later SetText calls keep this box and only change the string.
        m_textResourceInfo.SetText(new FixedVector2(Stage.ScreenWidth/2, Stage.ScreenHeight/2), new FixedVector2(SpritePanelBackground.Width * 0.65f, SpritePanelBackground.Height / 2), string.Empty);
        m_textResourceInfo.SetColour(Global.Consts.UI.FontColour.OrderMoney);
        m_textResourceInfo.RowSpacingMult = 1;
        m_textResourceInfo.SetAlpha(1);

        // Button sprites use depth nDepth + 2, one level below the currency icons and price texts
        // (nDepth + 3) that SetupButtons centres on them.
        m_spriteConfirm1 = battle.Game.World.Sprites.Create();
        m_spriteConfirm1.Texture = m_commonElements.m_texBtnEmpty[3];
        m_spriteConfirm1.ResizeToTextureFixNoStretch();
        m_spriteConfirm1.Depth = nDepth + 2;
        m_spriteConfirm1.Alpha = 1;

        BtnConfirm1 = ButtonFactory.CreateMainMenuButton(m_spriteConfirm1);
        // Both confirm buttons are registered as related buttons of the panel.
        RelatedButtons.Add(BtnConfirm1);

        m_spriteConfirm2 = battle.Game.World.Sprites.Create();
        m_spriteConfirm2.Texture = commonElements.m_texBtnEmpty[3];
        m_spriteConfirm2.ResizeToTextureFixNoStretch();
        m_spriteConfirm2.Depth = nDepth + 2;
        m_spriteConfirm2.Alpha = 1;

        BtnConfirm2 = ButtonFactory.CreateMainMenuButton(m_spriteConfirm2);
        RelatedButtons.Add(BtnConfirm2);

        // Large icon for the item or resource; each Setup overload replaces its texture and scale.
        m_spriteIcon = battle.Game.World.Sprites.Create();
        m_spriteIcon.Texture = commonElements.m_texCurrency[0];
        m_spriteIcon.ResizeToTextureFixNoStretch();
        m_spriteIcon.Depth = nDepth + 2;
        m_spriteIcon.Scale = 0.72f;

        // Small currency icons drawn on the confirm buttons; UpdateButtonAvailability swaps their
        // textures between the diamond and gold variants.
        m_spriteConfirmCurrency1 = battle.Game.World.Sprites.Create();
        m_spriteConfirmCurrency1.Texture = commonElements.m_texCurrency[0];
        m_spriteConfirmCurrency1.ResizeToTextureFixNoStretch();
        m_spriteConfirmCurrency1.Depth = nDepth + 3;
        m_spriteConfirmCurrency1.Scale = 0.4f;

        m_spriteConfirmCurrency2 = battle.Game.World.Sprites.Create();
        m_spriteConfirmCurrency2.Texture = commonElements.m_texCurrency[0];
        m_spriteConfirmCurrency2.ResizeToTextureFixNoStretch();
        m_spriteConfirmCurrency2.Depth = nDepth + 3;
        m_spriteConfirmCurrency2.Scale = 0.4f;

        // Label over confirm button 1 in Item mode; it reads either unlock permanently or enable
        // in battle.
        m_textPurchasePermanently = battle.Game.World.Texts.Create();
        m_textPurchasePermanently.Font = m_commonElements.FontSmall;
        m_textPurchasePermanently.Depth = nDepth + 2;
        m_textPurchasePermanently.Colour = clrTextColour;
        m_textPurchasePermanently.Scale = 0.6f;

        // Label over confirm button 2 in Item mode, hidden when the item is already unlocked.
        m_textPurchaseForOneBattle = battle.Game.World.Texts.Create();
        m_textPurchaseForOneBattle.Font = m_commonElements.FontSmall;
        m_textPurchaseForOneBattle.Depth = nDepth + 2;
        m_textPurchaseForOneBattle.Colour = clrTextColour;
        m_textPurchaseForOneBattle.Scale = 0.6f;

        // Price labels get their colour later in UpdateButtonAvailability, according to currency
        // and tutorial state.
        m_textConfirm1Price = battle.Game.World.Texts.Create();
        m_textConfirm1Price.Font = m_commonElements.FontSmall;
        m_textConfirm1Price.Depth = nDepth + 3;
        m_textConfirm1Price.Scale = 0.9f;

        m_textConfirm2Price = battle.Game.World.Texts.Create();
        m_textConfirm2Price.Font = m_commonElements.FontSmall;
        m_textConfirm2Price.Depth = nDepth + 3;
        m_textConfirm2Price.Scale = 0.9f;

        // When a user tries to purchase an item with a certain number of a resource
        m_spriteResIcon = battle.Game.World.Sprites.Create();
        m_spriteResIcon.Texture = commonElements.m_texCurrency[0];
        m_spriteResIcon.ResizeToTextureFixNoStretch();
        m_spriteResIcon.Depth = nDepth + 2;
        m_spriteResIcon.Scale = 1.0f;

        // The next four elements form the ResourceForItem line: the "you need" text, resource
        // icon, required count, and a reason line under it.
        m_textYouNeedAdditional = battle.Game.World.Texts.Create();
        m_textYouNeedAdditional.Font = m_commonElements.FontSmall;
        m_textYouNeedAdditional.Depth = nDepth + 2;
        m_textYouNeedAdditional.Colour = Global.Consts.UI.FontColour.OrderMoney;

        m_textNeedResCount = battle.Game.World.Texts.Create();
        m_textNeedResCount.Font = m_commonElements.FontSmall;
        m_textNeedResCount.Depth = nDepth + 2;
        m_textNeedResCount.Colour = Global.Consts.UI.FontColour.OrderMoney;

        m_textNeedResReason = battle.Game.World.Texts.Create();
        m_textNeedResReason.Font = m_commonElements.FontSmall;
        m_textNeedResReason.Depth = nDepth + 2;
        m_textNeedResReason.Colour = Global.Consts.UI.FontColour.OrderMoney;

        // These elements appear only in some modes, so they start invisible; each Setup overload
        // sets every one of their alphas again.
        m_spriteConfirmCurrency1.Alpha = 0;
        m_spriteConfirmCurrency2.Alpha = 0;
        m_spriteResIcon.Alpha = 0;
        m_textYouNeedAdditional.Alpha = 0;
        m_textNeedResCount.Alpha = 0;
        m_textNeedResReason.Alpha = 0;

        // The panel sits 245 units down at mid-screen when shown and far outside the screen when
        // hidden; starting at HiddenPanelPos keeps it out of view until it is moved.
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 245 * Stage.FixY);
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, -800 * Stage.FixY);

        CenterPos = HiddenPanelPos;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Set to Unknown in both resource modes, so it is valid only after Setup(MarketplaceItem).
    /// </summary>
    public EMarketplaceItem UnlockedItem { get; private set; }
    /// <summary>
    /// Set to Unknown in Item mode; in ResourceForItem mode it comes from the marketplace item's
    /// Resource.
    /// </summary>
    public EBattleResource PurchasedResource { get; private set; }
    /// <summary>
    /// Price and currency for BtnConfirm1. Every Setup overload sets Currency1 to Diamonds.
    /// </summary>
    public int Price1 { get; private set; }
    public ECurrency Currency1 { get; private set; }

    /// <summary>
    /// Price and currency for BtnConfirm2: Diamonds in Item mode, Gold in both resource modes.
    /// </summary>
    public ECurrency Currency2 { get; private set; }
    public int Price2 { get; private set; }
    /// <summary>
    /// Units of the resource granted by each option; only the resource Setup overloads assign them.
    /// </summary>
    public int PurchaseAmount1 { get; private set; }
    public int PurchaseAmount2 { get; private set; }
    public Button BtnConfirm1 { get; private set; }
    public Button BtnConfirm2 { get; private set; }
    /// <summary>
    /// Read by Setup(MarketplaceItem) to make the try option free, by UpdateButtonAvailability to
    /// disable button 1, and by Update to hide the close button.
    /// </summary>
    public bool TutorialMode { get; set; }
    public InGameCurrencyBoxes InGameCurrencyBoxes { get; private set; }
    /// <summary>
    /// True only for a spell or enchantment that is already available; it collapses the dialog to a
    /// single centred button.
    /// </summary>
    public bool AlreadyUnlocked { get; private set; }

    #endregion

    #region Private Methods

    /// <summary>
    /// Syncs both confirm buttons with the current TutorialMode, currencies and AlreadyUnlocked.
    /// Texture index mapping here: enabled diamonds 0, enabled gold 1, disabled gold 2, disabled
    /// diamonds 3. Every texture swap is followed by a resize because the textures can differ in
    /// size; SetupButtons then uses those widths to centre the prices.
    /// </summary>
    private void UpdateButtonAvailability()
    {
        // In tutorial, button 1 is drawn greyed out and made inactive, which leaves only the try
        // option usable.
        if (TutorialMode)
        {
            m_spriteConfirm1.Texture = m_commonElements.m_texBtnEmptyDisabled[3];

            if (Currency1 == ECurrency.Diamonds)
            {
                m_spriteConfirmCurrency1.Texture = m_commonElements.m_texCurrency[3];
            }
            else
            {
                m_spriteConfirmCurrency1.Texture = m_commonElements.m_texCurrency[2];
            }
            m_textConfirm1Price.Colour = Global.Consts.UI.FontColour.OrderGoldCurrencyDisabled;
            BtnConfirm1.Active = false;
        }
        else
        {
            m_spriteConfirm1.Texture = m_commonElements.m_texBtnEmpty[3];

            if (Currency1 == ECurrency.Diamonds)
            {
                m_spriteConfirmCurrency1.Texture = m_commonElements.m_texCurrency[0];
                m_textConfirm1Price.Colour = Global.Consts.UI.FontColour.OrderDiamondsCurrency;
            }
            else
            {
                m_spriteConfirmCurrency1.Texture = m_commonElements.m_texCurrency[1];
                m_textConfirm1Price.Colour = Global.Consts.UI.FontColour.OrderGoldCurrency;
            }
            BtnConfirm1.Active = true;
        }

        m_spriteConfirm1.ResizeToTextureFixNoStretch();
        m_spriteConfirmCurrency1.ResizeToTextureFixNoStretch();

        // Hiding button 2 means zero alpha on its sprite, currency icon, price and all button
        // states, plus making it inactive. The else branch has to set all of them back to 1
        // because the panel is reused.
        if (AlreadyUnlocked == true)
        {
            m_spriteConfirm2.Alpha = 0;
            m_spriteConfirmCurrency2.Alpha = 0;
            m_textConfirm2Price.Alpha = 0;
            BtnConfirm2.SetAlphaForAllStates(0);

            BtnConfirm2.Active = false;
        }
        else
        {
            m_spriteConfirm2.Alpha = 1;
            m_spriteConfirmCurrency2.Alpha = 1;
            m_textConfirm2Price.Alpha = 1;
            BtnConfirm2.SetAlphaForAllStates(1);

            m_spriteConfirm2.Texture = m_commonElements.m_texBtnEmpty[3];

            if (Currency2 == ECurrency.Diamonds)
            {
                m_spriteConfirmCurrency2.Texture = m_commonElements.m_texCurrency[0];
                m_textConfirm2Price.Colour = Global.Consts.UI.FontColour.OrderDiamondsCurrency;
            }
            else
            {
                m_spriteConfirmCurrency2.Texture = m_commonElements.m_texCurrency[1];
                m_textConfirm2Price.Colour = Global.Consts.UI.FontColour.OrderGoldCurrency;
            }

            BtnConfirm2.Active = true;
        }

        m_spriteConfirm2.ResizeToTextureFixNoStretch();
        m_spriteConfirmCurrency2.ResizeToTextureFixNoStretch();
    }

    #endregion

    #region Implementation

    /// <summary>
    /// Item mode. It computes both prices, sets AlreadyUnlocked, fills the title, icon and
    /// description, and sizes the two option labels to fit their buttons. Currency is Diamonds for
    /// both options.
    /// </summary>
    public void Setup(MarketplaceItem marketItem)
    {
        UnlockedItem = marketItem.Item;
        PurchasedResource = EBattleResource.Unknown;

        EMarketplaceItemType eItemType = Marketplace.GetMarketplaceItemType(marketItem.Item);

        ItemDataManager itemManager = SharedState.ItemManager;
        ItemUpgrade upgrade = new ItemUpgrade(m_texts, marketItem.Item);

        // Spells and enchantments read their unlock state and star price from the item manager;
        // the cast throws if the stored data for such an item is not a SpellItemData.
        bool bIsSpellOrEnchantment = eItemType == EMarketplaceItemType.Spell || eItemType == EMarketplaceItemType.Enchantment;
        if (bIsSpellOrEnchantment)
        {
            SpellItemData spellItem = (SpellItemData)itemManager.GetItemData(marketItem.Item);
            AlreadyUnlocked = spellItem.Available;

            //Buy permanently
            Price1 = AlreadyUnlocked == false ? spellItem.StarsRequired : Global.Consts.Battle.InGamePurchases.SpellEnablePrice;

            //Buy for one battle
            Price2 = Global.Consts.Battle.InGamePurchases.SpellTryPrice;
        }
        else
        {
            // The try price is the unlock price times TryPriceMultiplier, rounded up. With a price
            // of 55 and a multiplier of 0.3, 16.5 becomes 17. In tutorial it is 0, and the label
            // shows "Free" in its place.
            Price1 = upgrade.UnlockPriceDiamonds;
            Price2 = TutorialMode == false
                ? MathFixed.CeilToInt( (FixedPoint) Price1 * Global.Consts.Battle.InGamePurchases.TryPriceMultiplier )
                : 0;

            // Non-spell items are never treated as already unlocked, so both options always show.
            AlreadyUnlocked = false;
        }

        Currency1 = ECurrency.Diamonds;
        Currency2 = ECurrency.Diamonds;

        // Purchase info rows belong to resource modes only; here the option labels take their
        // place.
        m_purchaseInfo1.Visible = false;
        m_purchaseInfo2.Visible = false;

        m_ePanelType = EPanelType.Item;
        // Must run after Currency1/2 and AlreadyUnlocked are set, because it reads them.
        UpdateButtonAvailability();

        Helper.HelperStrings helperStrings = new Helper.HelperStrings(SharedState.Texts, SharedState.Side, marketItem.Item);
        m_textResourceInfo.SetText(helperStrings.StrDescription);

        m_spriteConfirmCurrency1.Alpha = 1;
        m_textPurchasePermanently.Alpha = 1;
        // The one-battle label disappears along with button 2 when the item is already unlocked.
        m_textPurchaseForOneBattle.Alpha = AlreadyUnlocked ? 0 : 1;
        m_spriteResIcon.Alpha = 0;
        m_textYouNeedAdditional.Alpha = 0;
        m_textNeedResCount.Alpha = 0;
        m_textNeedResReason.Alpha = 0;

        // Spells use their own enabled texture at full scale; other items use the shop picture at
        // half scale.
        m_spriteIcon.Texture = bIsSpellOrEnchantment ? marketItem.ItemTexEnabled : Shop.GetItemMainTexture(m_shopElements.m_texShopItemPics, marketItem.Item, true);
        m_spriteIcon.ResizeToTextureFixNoStretch();
        m_spriteIcon.Scale = bIsSpellOrEnchantment ? 1f : 0.5f;

        Title = bIsSpellOrEnchantment ? GetSpellTitle(marketItem.Item) : upgrade.Name;
        m_textPurchasePermanently.Value = !AlreadyUnlocked ? m_texts.GetText("UnlockPermanently") : m_texts.GetText("EnableInBattle");
        m_textPurchasePermanently.ResizeToFitTextFixNoStretch();

        // Limits each option label to 1.2 times its button's width. With button width 120 and
        // label scale 0.6, the unscaled limit is 120 / 0.6 × 1.2 = 240. A label 300 wide gives 300
        // / 1.2 = 250 > 200, so its width is set to 240, which draws as 144.
        FixedPoint fMaxScaleFactor = 1.2f;
        if (m_textPurchasePermanently.Width / fMaxScaleFactor > BtnConfirm1.Entity.Width / m_textPurchasePermanently.Scale)
        {
            m_textPurchasePermanently.Width = BtnConfirm1.Entity.Width / m_textPurchasePermanently.Scale * fMaxScaleFactor;
        }

        m_textPurchaseForOneBattle.Value = m_texts.GetText("TryOnce");
        m_textPurchaseForOneBattle.ResizeToFitTextFixNoStretch();

        if (m_textPurchaseForOneBattle.Width / fMaxScaleFactor > BtnConfirm2.Entity.Width / m_textPurchaseForOneBattle.Scale)
        {
            m_textPurchaseForOneBattle.Width = BtnConfirm2.Entity.Width / m_textPurchaseForOneBattle.Scale * fMaxScaleFactor;
        }

        // Price texts are sized before SetupButtons, which needs their widths to centre them.
        m_textConfirm1Price.Value = Price1.ToString();
        m_textConfirm1Price.ResizeToFitTextFixNoStretch();
        m_textConfirm2Price.Value = TutorialMode == false ? Price2.ToString() : SharedState.Texts.GetText("Free");
        m_textConfirm2Price.ResizeToFitTextFixNoStretch();

        SetupButtons();
    }

    /// <summary>
    /// Looks up the localized name of a spell or enchantment through its text key.
    /// </summary>
    private string GetSpellTitle(EMarketplaceItem eItem)
    {
        var spellTitleKey = GetSpellTitleKey(eItem);
        return m_texts.GetText(spellTitleKey);
    }

    /// <summary>
    /// Maps each spell and enchantment to its title key. Any other item gives string.Empty.
    /// </summary>
    private string GetSpellTitleKey(EMarketplaceItem eItem)
    {
        switch (eItem)
        {
            case EMarketplaceItem.Spell_Berserker: return "BerserkerSpell";
            case EMarketplaceItem.Spell_Duplicate: return "DuplicateSpell";
            case EMarketplaceItem.Spell_Heal: return "HealSpell";
            case EMarketplaceItem.Spell_Invisibility: return "InvisibilitySpell";
            case EMarketplaceItem.Spell_Might: return "MightSpell";
            case EMarketplaceItem.Spell_Reanimate: return "ReanimateSpell";
            case EMarketplaceItem.Spell_Sprint: return "SprintSpell";
            case EMarketplaceItem.Spell_StoneSkin: return "StoneSkinSpell";

            case EMarketplaceItem.Enchantment_Armour: return "ArmourSpell";
            case EMarketplaceItem.Enchantment_DoubleEffort: return "DoubleEffortSpell";
            case EMarketplaceItem.Enchantment_Explosives: return "ExplosivesSpell";
            case EMarketplaceItem.Enchantment_Fear: return "FearSpell";
            case EMarketplaceItem.Enchantment_Overwork: return "OverworkSpell";
            case EMarketplaceItem.Enchantment_PatchUp: return "PatchUpSpell";
            case EMarketplaceItem.Enchantment_Repair: return "RepairSpell";
            case EMarketplaceItem.Enchantment_Spikes: return "SpikesSpell";
            
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Resource mode: a plain offer of two bundles of a battle resource, the first for diamonds and
    /// the second for gold. Prices and unit counts come from per-resource constants. A resource
    /// outside the four cases keeps the title, icon, prices and amounts from the previous setup and
    /// gets an empty description.
    /// </summary>
    public void Setup(EBattleResource eResource)
    {
        AlreadyUnlocked = false;
        Currency1 = ECurrency.Diamonds;
        Currency2 = ECurrency.Gold;
        
        PurchasedResource = eResource;
        UnlockedItem = EMarketplaceItem.Unknown;

        string strDescription = string.Empty;

        m_ePanelType = EPanelType.Resource;

        switch (eResource)
        {
            case EBattleResource.ChaosFood:
            {
                Title = m_texts.GetText("BuyFood");
                m_spriteIcon.Texture = m_battle.m_texBigResourceFood;

                Price1 = Global.Consts.Battle.InGamePurchases.ChaosFood.Price1;
                Price2 = Global.Consts.Battle.InGamePurchases.ChaosFood.Price2;
                PurchaseAmount1 = Global.Consts.Battle.InGamePurchases.ChaosFood.Units1;
                PurchaseAmount2 = Global.Consts.Battle.InGamePurchases.ChaosFood.Units2;

                strDescription = m_texts.GetText("FoodDescription");
                break;
            }
            case EBattleResource.OrderFood:
            {
                Title = m_texts.GetText("BuyFood");
                m_spriteIcon.Texture = m_battle.m_texBigResourceFood;

                Price1 = Global.Consts.Battle.InGamePurchases.OrderFood.Price1;
                Price2 = Global.Consts.Battle.InGamePurchases.OrderFood.Price2;
                PurchaseAmount1 = Global.Consts.Battle.InGamePurchases.OrderFood.Units1;
                PurchaseAmount2 = Global.Consts.Battle.InGamePurchases.OrderFood.Units2;

                strDescription = m_texts.GetText("FoodDescription");
                break;
            }
            case EBattleResource.Faith:
            {
                Title = m_texts.GetText("BuyFaith");
                m_spriteIcon.Texture = m_battle.m_texBigResourceSpell;

                Price1 = Global.Consts.Battle.InGamePurchases.Faith.Price1;
                Price2 = Global.Consts.Battle.InGamePurchases.Faith.Price2;
                PurchaseAmount1 = Global.Consts.Battle.InGamePurchases.Faith.Units1;
                PurchaseAmount2 = Global.Consts.Battle.InGamePurchases.Faith.Units2;

                strDescription = m_texts.GetText("FaithDescription");

                break;
            }
            case EBattleResource.Rage:
            {
                Title = m_texts.GetText("BuyRage");
                m_spriteIcon.Texture = m_battle.m_texBigResourceSpell;

                Price1 = Global.Consts.Battle.InGamePurchases.Rage.Price1;
                Price2 = Global.Consts.Battle.InGamePurchases.Rage.Price2;
                PurchaseAmount1 = Global.Consts.Battle.InGamePurchases.Rage.Units1;
                PurchaseAmount2 = Global.Consts.Battle.InGamePurchases.Rage.Units2;

                strDescription = m_texts.GetText("RageDescription");
                break;
            }
        }

        // The resource enum value is used directly as the index into the resource picture array.
        m_purchaseInfo1.ReSetup(m_sharedElements.m_texBattleResourcesPics[(int) eResource], PurchaseAmount1);
        m_purchaseInfo2.ReSetup(m_sharedElements.m_texBattleResourcesPics[(int) eResource], PurchaseAmount2);

        m_purchaseInfo1.Visible = true;
        m_purchaseInfo2.Visible = true;

        m_spriteConfirmCurrency1.Alpha = 1;
        m_spriteConfirmCurrency2.Alpha = 1;
        // Option labels belong to Item mode; here the purchase info rows ("Buy", icon, amount) sit
        // above the buttons.
        m_textPurchasePermanently.Alpha = 0;
        m_textPurchaseForOneBattle.Alpha = 0;
        m_spriteResIcon.Alpha = 0;
        m_textYouNeedAdditional.Alpha = 0;
        m_textNeedResCount.Alpha = 0;
        m_textNeedResReason.Alpha = 0;

        m_textResourceInfo.SetText(strDescription);
        m_textConfirm1Price.Value = Price1.ToString();
        m_textConfirm1Price.ResizeToFitTextFixNoStretch();
        m_textConfirm2Price.Value = Price2.ToString();
        m_textConfirm2Price.ResizeToFitTextFixNoStretch();

        // Runs after the prices are set; with AlreadyUnlocked false and Currency2 Gold, button 2
        // shows the gold texture and colour.
        UpdateButtonAvailability();

        m_spriteIcon.ResizeToTextureFixNoStretch();
        // Resize before scaling so the icon is 0.8 of its new texture's size and not of the
        // previous texture's.
        m_spriteIcon.Scale = 0.8f;

        SetupButtons();
    }

    /// <summary>
    /// ResourceForItem mode: the same two bundle offers as resource mode, for the resource the item
    /// costs, plus a line telling how much the player needs. nRequiredAmount is only shown, not
    /// checked against a balance. The description block is cleared because the need line takes its
    /// place.
    /// </summary>
    public void Setup(MarketplaceItem marketItem, int nRequiredAmount)
    {
        AlreadyUnlocked = false;
        Currency1 = ECurrency.Diamonds;
        Currency2 = ECurrency.Gold;
        
        // The resource comes from the marketplace item, and UnlockedItem is cleared, so callers
        // see this as a resource purchase.
        PurchasedResource = marketItem.Resource;
        UnlockedItem = EMarketplaceItem.Unknown;

        m_ePanelType = EPanelType.ResourceForItem;

        switch (PurchasedResource)
        {
            case EBattleResource.ChaosFood:
            {
                Title = m_texts.GetText("BuyFood");
                m_spriteIcon.Texture = m_battle.m_texBigResourceFood;

                Price1 = Global.Consts.Battle.InGamePurchases.ChaosFood.Price1;
                Price2 = Global.Consts.Battle.InGamePurchases.ChaosFood.Price2;
                PurchaseAmount1 = Global.Consts.Battle.InGamePurchases.ChaosFood.Units1;
                PurchaseAmount2 = Global.Consts.Battle.InGamePurchases.ChaosFood.Units2;
                break;
            }
            case EBattleResource.OrderFood:
            {
                Title = m_texts.GetText("BuyFood");
                m_spriteIcon.Texture = m_battle.m_texBigResourceFood;

                Price1 = Global.Consts.Battle.InGamePurchases.OrderFood.Price1;
                Price2 = Global.Consts.Battle.InGamePurchases.OrderFood.Price2;
                PurchaseAmount1 = Global.Consts.Battle.InGamePurchases.OrderFood.Units1;
                PurchaseAmount2 = Global.Consts.Battle.InGamePurchases.OrderFood.Units2;
                break;
            }
            case EBattleResource.Faith:
            {
                Title = m_texts.GetText("BuyFaith");
                m_spriteIcon.Texture = m_battle.m_texBigResourceSpell;

                Price1 = Global.Consts.Battle.InGamePurchases.Faith.Price1;
                Price2 = Global.Consts.Battle.InGamePurchases.Faith.Price2;
                PurchaseAmount1 = Global.Consts.Battle.InGamePurchases.Faith.Units1;
                PurchaseAmount2 = Global.Consts.Battle.InGamePurchases.Faith.Units2;

                break;
            }
            case EBattleResource.Rage:
            {
                Title = m_texts.GetText("BuyRage");
                m_spriteIcon.Texture = m_battle.m_texBigResourceSpell;

                Price1 = Global.Consts.Battle.InGamePurchases.Rage.Price1;
                Price2 = Global.Consts.Battle.InGamePurchases.Rage.Price2;
                PurchaseAmount1 = Global.Consts.Battle.InGamePurchases.Rage.Units1;
                PurchaseAmount2 = Global.Consts.Battle.InGamePurchases.Rage.Units2;
                break;
            }
        }

        m_purchaseInfo1.ReSetup(m_sharedElements.m_texBattleResourcesPics[(int) PurchasedResource], PurchaseAmount1);
        m_purchaseInfo2.ReSetup(m_sharedElements.m_texBattleResourcesPics[(int) PurchasedResource], PurchaseAmount2);

        m_purchaseInfo1.Visible = true;
        m_purchaseInfo2.Visible = true;

        m_textResourceInfo.SetText(string.Empty);
        m_spriteConfirmCurrency1.Alpha = 1;
        m_spriteConfirmCurrency2.Alpha = 1;
        m_textPurchasePermanently.Alpha = 0;
        m_textPurchaseForOneBattle.Alpha = 0;
        // Unlike the other modes, the four need-line elements are made visible here.
        m_spriteResIcon.Alpha = 1;
        m_textYouNeedAdditional.Alpha = 1;
        m_textNeedResCount.Alpha = 1;
        m_textNeedResReason.Alpha = 1;

        // The trailing space separates "you need" from the resource icon that Update places right
        // after it.
        m_textYouNeedAdditional.Value = m_texts.GetText( "YouNeed" ) + " ";
        m_textYouNeedAdditional.ResizeToFitTextFixNoStretch();

        m_spriteResIcon.Texture = m_sharedElements.m_texBattleResourcesPics[(int) PurchasedResource];
        m_spriteResIcon.ResizeToTextureFixNoStretch();
        m_spriteResIcon.Scale = 0.8f;

        EMarketplaceItemType eItemType = Marketplace.GetMarketplaceItemType(marketItem.Item);
        string strDescription = string.Empty;
        // Only warriors, buildings, spells and enchantments get a reason; any other item type
        // leaves the reason empty.
        switch (eItemType)
        {
            case EMarketplaceItemType.Warrior:
            {
                strDescription = m_texts.GetText("ToPurchaseThisWarrior");
                break;
            }
            case EMarketplaceItemType.Building:
            {
                strDescription = m_texts.GetText("ToPurchaseThisBuilding");
                break;
            }
            case EMarketplaceItemType.Spell:
            case EMarketplaceItemType.Enchantment:
            {
                strDescription = m_texts.GetText("ToPurchaseThisSpell");
                break;
            }

        }

        m_textNeedResReason.Value = strDescription;
        // A localized reason that starts with a comma has the comma moved onto the count, so it
        // follows the number and the reason line starts clean. For example, ",xyz" with 12 needed
        // gives count "12," and reason "xyz".
        if (strDescription.StartsWith(","))
        {
            m_textNeedResCount.Value = nRequiredAmount + ",";
            m_textNeedResReason.Value = strDescription.Substring(1).Trim();
        }
        else
        {
            m_textNeedResCount.Value = nRequiredAmount.ToString();
            m_textNeedResReason.Value = strDescription;
        }

        m_textNeedResCount.ResizeToFitTextFixNoStretch();
        m_textNeedResReason.ResizeToFitTextFixNoStretch();

        m_textConfirm1Price.Value = Price1.ToString();
        m_textConfirm1Price.ResizeToFitTextFixNoStretch();
        m_textConfirm2Price.Value = Price2.ToString();
        m_textConfirm2Price.ResizeToFitTextFixNoStretch();

        UpdateButtonAvailability();

        m_spriteIcon.ResizeToTextureFixNoStretch();
        m_spriteIcon.Scale = 0.8f;

        SetupButtons();
    }

    /// <summary>
    /// Centres each price with its currency icon as one group on its confirm button. Group width =
    /// icon + 5 + text. The icon's centre is offset by (icon − group) / 2, so its left edge is at
    /// −group / 2. The text's centre is offset by (group − text) / 2, so its right edge is at
    /// +group / 2. With icon 20 and text 30, the group is 55 wide, the icon spans −27.5 to −7.5,
    /// and the text spans −2.5 to 27.5, raised 4 units.
    /// </summary>
    private void SetupButtons()
    {
        FixedPoint fSpriteScaledWidth = m_spriteConfirmCurrency1.Width * m_spriteConfirmCurrency1.Scale;
        FixedPoint fInBetweenWidth = 5 * Stage.FixNoStretch;
        FixedPoint fTextScaledWidth = m_textConfirm1Price.Width * m_textConfirm1Price.Scale;
        FixedPoint fOverallWidth = fSpriteScaledWidth + fInBetweenWidth + fTextScaledWidth;
        m_spriteConfirmCurrency1.CenterPos = BtnConfirm1.Entity.CenterPos + new FixedVector2((fSpriteScaledWidth - fOverallWidth) / 2, 0 * Stage.FixNoStretch);
        m_textConfirm1Price.CenterPos = BtnConfirm1.Entity.CenterPos + new FixedVector2((fOverallWidth - fTextScaledWidth) / 2, 4 * Stage.FixNoStretch);

        // Both elements are unlocked from the lock manager and locked again to the button entity;
        // Update later calls m_lockedEntitiesManager.Update each frame.
        m_lockedEntitiesManager.Unlock(m_spriteConfirmCurrency1);
        m_lockedEntitiesManager.Unlock(m_textConfirm1Price);
        m_lockedEntitiesManager.Lock(m_spriteConfirmCurrency1, BtnConfirm1.Entity);
        m_lockedEntitiesManager.Lock(m_textConfirm1Price, BtnConfirm1.Entity);

        // The same layout is repeated for button 2, whose currency icon and price can be wider or
        // narrower.
        fSpriteScaledWidth = m_spriteConfirmCurrency2.Width * m_spriteConfirmCurrency2.Scale;
        fInBetweenWidth = 5 * Stage.FixNoStretch;
        fTextScaledWidth = m_textConfirm2Price.Width * m_textConfirm2Price.Scale;
        fOverallWidth = fSpriteScaledWidth + fInBetweenWidth + fTextScaledWidth;

        m_lockedEntitiesManager.Unlock(m_spriteConfirmCurrency2);
        m_lockedEntitiesManager.Unlock(m_textConfirm2Price);

        m_spriteConfirmCurrency2.CenterPos = BtnConfirm2.Entity.CenterPos + new FixedVector2((fSpriteScaledWidth - fOverallWidth) / 2, 0 * Stage.FixNoStretch);
        m_textConfirm2Price.CenterPos = BtnConfirm2.Entity.CenterPos + new FixedVector2((fOverallWidth - fTextScaledWidth) / 2, 4 * Stage.FixNoStretch);

        m_lockedEntitiesManager.Lock(m_spriteConfirmCurrency2, BtnConfirm2.Entity);
        m_lockedEntitiesManager.Lock(m_textConfirm2Price, BtnConfirm2.Entity);
    }

    /// <summary>
    /// Checks whether the player's balance covers nPrice in the given currency; an equal balance
    /// counts as enough. Only Gold and Diamonds are checked, so any other currency returns false.
    /// </summary>
    public bool HasEnoughCurrency(ECurrency eCurrency, int nPrice)
    {
        bool bEnoughGold = (eCurrency == ECurrency.Gold && m_battle.Game.SharedState.PlayerGold.Get() >= nPrice);
        bool bEnoughDiamonds = (eCurrency == ECurrency.Diamonds && m_battle.Game.SharedState.PlayerDiamonds.Get() >= nPrice);
        return (bEnoughGold || bEnoughDiamonds);
    }

    /// <summary>
    /// Lays the panel out every frame from the current mode and element sizes, so a later Setup
    /// changes the layout on the next frame. Background width in all modes is five margins + icon +
    /// text area. With a margin of 25, an icon of 64 and text 200 wide, that gives 125 + 264 = 389.
    /// </summary>
    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);

        InGameCurrencyBoxes.Visible = m_battle.GUI.IsAnyCurrencyDialogVisible();

        // In tutorial, the close button is invisible and inactive, so the player has to use the
        // offered option.
        BtnClose.SetAlphaForAllStates(TutorialMode ? 0 : 1);
        BtnClose.Active = TutorialMode == false;

        FixedPoint fMargin = 25f * Stage.FixX;
        FixedPoint fBetweenIconAndTextMargin = 3f * Stage.FixX;

        FixedPoint fIconOffsetX = 0;
        FixedPoint fIconSpriteScaledWidth = m_spriteIcon.Width * m_spriteIcon.Scale;

        FixedPoint fTotalTextsAndIconWidth = 0;
        FixedPoint fTextAreaWidth = 0;
        FixedPoint fMaxTextAreaWidth = 0;

        switch (m_ePanelType)
        {
            case EPanelType.Item:
            {
                // The text width here is the description's own width scaled by both its font scale
                // and overall scale.
                FixedPoint fTextScaledWidth = m_textResourceInfo.GetWidth() * m_textResourceInfo.FontScale * m_textResourceInfo.OverallScale;

                SpritePanelBackground.Width = fMargin * 2 + fIconSpriteScaledWidth + fMargin + fTextScaledWidth + fMargin * 2;
                SpritePanelBackground.Height = 200 * Stage.FixNoStretch;
                UpdateTitleBackgroundWidth();

                fIconOffsetX = SpritePanelBackground.Width / 2;

                // The icon's left edge sits two margins inside the background's left edge (−W/2 +
                // 2m + icon/2). The description starts one margin to the right of the icon.
                m_spriteIcon.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(-fIconOffsetX + fMargin*2 + fIconSpriteScaledWidth / 2, -15 * Stage.FixNoStretch);
                m_textResourceInfo.CenterPos = m_spriteIcon.CenterPos + new FixedVector2(fIconSpriteScaledWidth / 2 + fMargin, 0 * Stage.FixNoStretch);
                break;
            }
            case EPanelType.Resource:
            {
                FixedPoint fTextScaledWidth = m_textResourceInfo.GetWidth() * m_textResourceInfo.FontScale * m_textResourceInfo.OverallScale;

                SpritePanelBackground.Width = fMargin * 2 + fIconSpriteScaledWidth + fMargin + fTextScaledWidth + fMargin * 2;
                SpritePanelBackground.Height = 170 * Stage.FixNoStretch;
                UpdateTitleBackgroundWidth();

                fIconOffsetX = SpritePanelBackground.Width / 2;

                m_spriteIcon.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(-fIconOffsetX + fMargin * 2 + fIconSpriteScaledWidth / 2, -20 * Stage.FixNoStretch);
                m_textResourceInfo.CenterPos = m_spriteIcon.CenterPos + new FixedVector2(fIconSpriteScaledWidth / 2 + fMargin, 0 * Stage.FixNoStretch);
                break;
            }
            case EPanelType.ResourceForItem:
            {
                // Two rows: "you need", resource icon and count on the first, and the reason on
                // the second. The background is sized to the wider of the two rows.
                FixedPoint fTextYouNeedAdditionalScaledWidth = m_textYouNeedAdditional.Width * m_textYouNeedAdditional.Scale;
                FixedPoint fResIconScaledWidth = m_spriteResIcon.Width * m_spriteResIcon.Scale;
                FixedPoint fTextNeedResCountScaledWidth = m_textNeedResCount.Width * m_textNeedResCount.Scale;
                FixedPoint fTextNeedResReasonScaledWidth = m_textNeedResReason.Width * m_textNeedResReason.Scale;

                fTotalTextsAndIconWidth = fTextYouNeedAdditionalScaledWidth + fResIconScaledWidth + fBetweenIconAndTextMargin + fTextNeedResCountScaledWidth;
                fTextAreaWidth = fTextNeedResReasonScaledWidth;
                fMaxTextAreaWidth = (fTotalTextsAndIconWidth > fTextAreaWidth) ? fTotalTextsAndIconWidth : fTextAreaWidth;

                SpritePanelBackground.Width = fMargin * 2 + fIconSpriteScaledWidth + fMargin + fMaxTextAreaWidth + fMargin * 2;
                SpritePanelBackground.Height = 170 * Stage.FixNoStretch;
                UpdateTitleBackgroundWidth();

                fIconOffsetX = SpritePanelBackground.Width / 2;

                // In this mode the icon is placed relative to the panel's CenterPos and not the
                // background's.
                m_spriteIcon.CenterPos = CenterPos + new FixedVector2(-fIconOffsetX + fMargin * 2 + fIconSpriteScaledWidth / 2, -20 * Stage.FixNoStretch);

                // Each element on the first row starts at the previous one's right edge. The
                // resource icon is lowered 7 units and the count raised 7 units back. The reason
                // row is 40 units from the first row (−15 to +25).
                m_textYouNeedAdditional.CenterPos = m_spriteIcon.CenterPos + new FixedVector2(fIconSpriteScaledWidth / 2 + fMargin + fTextYouNeedAdditionalScaledWidth / 2, -15 * Stage.FixNoStretch);
                m_spriteResIcon.CenterPos = m_textYouNeedAdditional.CenterPos + new FixedVector2( fTextYouNeedAdditionalScaledWidth / 2 + fResIconScaledWidth / 2, -7 * Stage.FixNoStretch);
                m_textNeedResCount.CenterPos = m_spriteResIcon.CenterPos + new FixedVector2(fResIconScaledWidth / 2 + fBetweenIconAndTextMargin + fTextNeedResCountScaledWidth / 2, 7 * Stage.FixNoStretch);
                m_textNeedResReason.CenterPos = m_spriteIcon.CenterPos + new FixedVector2(fIconSpriteScaledWidth / 2 + fMargin + fTextNeedResReasonScaledWidth / 2, 25 * Stage.FixNoStretch);
                break;
            }
        }

        // With two options, the buttons sit at a quarter of the background width to each side.
        // When already unlocked, button 1 is centred and button 2 is hidden.
        FixedPoint fOffsetX = AlreadyUnlocked == false
            ? -SpritePanelBackground.Width / 4
            : 0;

        // Buttons go at half the background's height from the panel centre, which is on the
        // panel's edge, so their y position follows the height set above.
        BtnConfirm1.SetPositionForAllStates(CenterPos + new FixedVector2(fOffsetX, SpritePanelBackground.Height / 2));
        BtnConfirm1.UpdateSurface();

        BtnConfirm2.SetPositionForAllStates(CenterPos + new FixedVector2(SpritePanelBackground.Width / 4, SpritePanelBackground.Height / 2));
        BtnConfirm2.UpdateSurface();

        // Update purchase info
        m_purchaseInfo1.CenterPos = BtnConfirm1.Entity.CenterPos +
                                    new FixedVector2(0, -30 * Stage.FixNoStretch);
        m_textPurchasePermanently.CenterPos = m_purchaseInfo1.CenterPos;

        m_purchaseInfo2.CenterPos = BtnConfirm2.Entity.CenterPos +
                                    new FixedVector2(0, -30 * Stage.FixNoStretch);
        m_textPurchaseForOneBattle.CenterPos = m_purchaseInfo2.CenterPos;

        // Runs after the buttons have moved.
        m_lockedEntitiesManager.Update();

        InGameCurrencyBoxes.Update(fDeltaTime);
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Picks the layout used by Update: Item for unlock or try offers, Resource for a plain bundle
    /// purchase, and ResourceForItem when a bundle is offered because an item needs more of that
    /// resource.
    /// </summary>
    protected enum EPanelType
    {
        Item,
        Resource,
        ResourceForItem
    }

    /// <summary>
    /// One "Buy [icon] amount" row drawn over a confirm button. Its three parts are created once
    /// and laid out as a group each time CenterPos is set.
    /// </summary>
    private class PurchaseInfo
    {
        private readonly Text m_textBuy;

        private readonly Sprite2D m_spriteIcon;
        private readonly Text m_textNumber;

        private FixedVector2 m_vCenterPos;
        private bool m_bVisible = true;
        #region Construction

        /// <summary>
        /// The "Buy" text and the number use scale 0.6 and the icon 0.5. Start position is half a
        /// screen height off screen until the panel sets CenterPos.
        /// </summary>
        public PurchaseInfo(World world, Texts texts, FastTexture texIcon, AngelFont font, Color textColour, int nNumber, int nDepth)
        {
            m_textBuy = world.Texts.Create();
            m_textBuy.Font = font;
            m_textBuy.Value = texts.GetText("Buy") + " ";
            m_textBuy.ResizeToFitTextFixNoStretch();
            m_textBuy.Depth = nDepth;
            m_textBuy.Scale = 0.6f;
            m_textBuy.Colour = textColour;

            m_spriteIcon = world.Sprites.Create();
            m_spriteIcon.Texture = texIcon;
            m_spriteIcon.ResizeToTextureFixNoStretch();
            m_spriteIcon.Depth = nDepth;
            m_spriteIcon.Scale = 0.5f;

            m_textNumber = world.Texts.Create();
            m_textNumber.Font = font;
            m_textNumber.Value = nNumber.ToString();
            m_textNumber.ResizeToFitTextFixNoStretch();
            m_textNumber.Depth = nDepth;
            m_textNumber.Scale = 0.6f;
            m_textNumber.Colour = textColour;

            CenterPos = new Vector2(Stage.ScreenWidth / 2, -Stage.ScreenHeight / 2);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Shows or hides all three parts at once through alpha; they are not removed.
        /// </summary>
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;
                FixedPoint fAlpha = value == false ? 0 : 1;

                m_textBuy.Alpha = fAlpha;
                m_spriteIcon.Alpha = fAlpha;
                m_textNumber.Alpha = fAlpha;
            }
        }

        /// <summary>
        /// Lays out the row centred on the given point. Width = buy + icon + margin + number. "Buy"
        /// is left-aligned to −W/2, the number is right-aligned to +W/2, and the icon sits right
        /// after "Buy", with the margin before the number. With buy 40, icon 16, margin 2 and
        /// number 12, W = 70: buy spans −35 to 5, the icon 5 to 21 (3 units lower), and the number
        /// 23 to 35.
        /// </summary>
        public FixedVector2 CenterPos
        {
            get { return m_vCenterPos; }
            set
            {
                m_vCenterPos = value;

                FixedPoint fMargin = 2f * Stage.FixX;

                FixedPoint fTextBuyScaledWidth = m_textBuy.Width * m_textBuy.Scale;
                FixedPoint fSpriteIconScaledWidth = m_spriteIcon.Width * m_spriteIcon.Scale;
                FixedPoint fTextNumberScaledWidth = m_textNumber.Width * m_textNumber.Scale;
                FixedPoint fWidth = fTextBuyScaledWidth + fSpriteIconScaledWidth + fMargin + fTextNumberScaledWidth;

                m_textBuy.CenterPos = m_vCenterPos + new FixedVector2((fTextBuyScaledWidth - fWidth) / 2, 0 );
                m_spriteIcon.CenterPos = m_vCenterPos + new FixedVector2((fWidth - fSpriteIconScaledWidth) / 2 - fTextNumberScaledWidth - fMargin, -3 * Stage.FixNoStretch);
                m_textNumber.CenterPos = m_vCenterPos + new FixedVector2((fWidth - fTextNumberScaledWidth) / 2, 0 );
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Changes icon and amount without moving the row; the new widths apply the next time
        /// CenterPos is set, which Update does every frame.
        /// </summary>
        public void ReSetup(FastTexture texIcon, int nNumber)
        {
            m_spriteIcon.Texture = texIcon;
            m_spriteIcon.ResizeToTextureFixNoStretch();
            m_textNumber.Value = nNumber.ToString();
            m_textNumber.ResizeToFitTextFixNoStretch();
        }
        #endregion
    }

    #endregion

    private readonly Sprite2D m_spriteConfirmCurrency1;
    private readonly Sprite2D m_spriteConfirmCurrency2;

    private readonly Sprite2D m_spriteResIcon;
    /// <summary>
    /// Large icon on the left of the panel.
    /// </summary>
    private readonly Sprite2D m_spriteIcon;

    private readonly Sprite2D m_spriteConfirm1;
    private readonly Sprite2D m_spriteConfirm2;

    private readonly Text m_textPurchasePermanently;
    private readonly Text m_textPurchaseForOneBattle;
    private readonly Text m_textConfirm1Price;
    private readonly Text m_textConfirm2Price;
    private readonly Text m_textYouNeedAdditional;
    private readonly Text m_textNeedResCount;
    private readonly Text m_textNeedResReason;

    private readonly InfoText m_textResourceInfo;

    private readonly Battle m_battle;
    private readonly int m_nDepth;
    private readonly Texts m_texts;
    private readonly CommonElements m_commonElements;
    private readonly SharedPanelsElements m_sharedElements;
    private readonly ShopElements m_shopElements;
    /// <summary>
    /// Set by each Setup overload and read by Update to choose the layout.
    /// </summary>
    protected EPanelType m_ePanelType;
    /// <summary>
    /// Rows used in the two resource modes; row 1 belongs to BtnConfirm1 and row 2 to BtnConfirm2.
    /// </summary>
    private readonly PurchaseInfo m_purchaseInfo1;
    private readonly PurchaseInfo m_purchaseInfo2;
}
