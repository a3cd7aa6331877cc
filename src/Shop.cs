/*
 * Drives a shop panel where the player unlocks items and buys stat upgrades with gold or diamonds.
 * Selecting an item through SelectedItem or ShopInput loads its upgrade table, and UpdateUpgrades
 * repaints the four stat rows, the prices, any discount markings and the level-requirement badge.
 * The two buy handlers charge the player, raise a stat level or unlock the item, log the
 * transaction, and queue the event; the queue is posted when the panel is hidden. Update runs
 * every frame: it follows a master panel or reads input, refreshes any special-offer banner,
 * re-applies the selection, and lays out every element relative to the panel background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[Obfuscation(ApplyToMembers = false)]
public class Shop : Panel
{
	/// <summary>
	/// Special-offer banner parts; they are shown only while m_shopOffer refers to an offer that
	/// has not expired.
	/// </summary>
	Sprite2D m_spriteShopOfferBanner = null;
	Sprite2D m_spriteShopOfferCurrency;
	Text m_textShopOfferTimer;
	/// <summary>
	/// Writes the offer's remaining time into m_textShopOfferTimer as hours, minutes and seconds
	/// each frame.
	/// </summary>
	TimerTextUpdater m_textShopOfferTimerUpdater;
	Text m_textShopOfferDiscount;

	readonly SharedPanelsElements m_sharedElements;
	readonly CommonElements m_commonElements;

	readonly FastTexture[] m_texCurrency;
	readonly FastTexture[] m_texShopTextures;
	readonly FastTexture[] m_texBigUpgradeIcons;
	readonly FastTexture[] m_texSmallUpgradeIcons;
	readonly FastTexture[] m_texItemPics;

	readonly AudioClip m_sndUpgrade;
	readonly AudioClip m_sndUnlock;

	ButtonWithPrice m_btnBuyWithGold;
	ButtonWithPrice m_btnBuyWithDiamonds;

	/// <summary>
	/// Struck-through old gold price (icon, amount and cross); shown only when an offer changes the
	/// gold price.
	/// </summary>
	Sprite2D m_spriteCrossGold;
	Sprite2D m_spriteOldGold;
	Text m_textOldGold;

	Sprite2D m_spriteCrossDiamonds;
	Sprite2D m_spriteOldDiamonds;
	Text m_textOldDiamonds;

	Sprite2D m_spriteItem;
	Sprite2D m_spriteNextUpgrade;
	/// <summary>
	/// One icon and one name-and-value text per stat; the shop always shows four stats.
	/// </summary>
	Sprite2D[] m_spriteUpgrades;
	/// <summary>
	/// Indexed [stat, level], four stats by five levels; a bar's texture marks that level as
	/// bought, affordable or out of reach.
	/// </summary>
	Sprite2D[,] m_spriteUpgradeBars;
	Sprite2D m_spriteUpgradeSelection;
	Sprite2D m_spriteUnlockNow;

	InfoText m_textNextUpgradeDescription;
	Text m_textNextUpgradeTitle;
	Text[] m_textUpgrades;

	Sprite2D m_spriteStarsReq;
	Text m_textLvlRequirementNumber;

	readonly ItemDataManager m_itemManager;
	/// <summary>
	/// Upgrade table of the selected item: names, prices, star requirements and the value formulas
	/// for each stat.
	/// </summary>
	ItemUpgrade m_selectedItemUpgrades;

	/// <summary>
	/// Click areas of the four stat rows; sized once in the constructor and recentred on the rows
	/// by UpdateSelectableRectangles.
	/// </summary>
	readonly FixedRect[] m_rectUpgradeAreas;

	/// <summary>
	/// Starts at -1, which matches no item, so the first UpdateSelectedItem always loads the
	/// upgrade table.
	/// </summary>
	int m_nSelectedItemNum = -1;
	EMarketplaceItem m_eSelectedItem = EMarketplaceItem.Unknown;
	/// <summary>
	/// Starts at Unknown, so the first UpdateUpgrades after a selection always looks up a special
	/// offer.
	/// </summary>
	EMarketplaceItem m_ePreviousSelectedItem = EMarketplaceItem.Unknown;
	/// <summary>
	/// True while the selected item still has to be unlocked; the buy handlers use it to choose
	/// between unlock and upgrade.
	/// </summary>
	bool m_bSelectedItemLocked;
	UpgradableItemData.Stat m_selectedItemStat;
	/// <summary>
	/// Price of the last buy attempt, discount already applied; the handlers compare it with the
	/// player's balance and then charge it.
	/// </summary>
	int m_nItemPrice;

	/// <summary>
	/// Turned into panel-relative, stage-scaled positions in SetupPanel; one entry per big upgrade
	/// icon.
	/// </summary>
	FixedVector2[] m_vNextUpgradePicOffsets;
	/// <summary>
	/// False until the first UpdatePanel call, which runs the one-time reveal of the description
	/// and selection before layout starts.
	/// </summary>
	bool m_bPostUpdateDone = false;

	FixedVector2 m_vLockOffset;

	/// <summary>
	/// When set by LockToMasterPanel, this panel follows the master panel at m_vLockOffset and
	/// ignores its own input.
	/// </summary>
	Panel m_masterPanel = null;

	/// <summary>
	/// Offer for the selected item, or null; set when the selection changes and cleared again once
	/// it expires.
	/// </summary>
	ShopOffer m_shopOffer = null;


	/// <summary>
	/// Items unlocked and stats upgraded while the panel is open; reset on show and posted on hide.
	/// </summary>
	List<EMarketplaceItem> m_eUnlockedItems = new List<EMarketplaceItem>();
	protected List<OpenGraphItemUpgrade> m_openGraphItemUpgrades = new List<OpenGraphItemUpgrade>();
	readonly AudioClip m_sndMenuClick;

	/// <summary>
	/// The base panel gets a 680 by 290 size scaled by Stage.FixNoStretch, a single-space title and
	/// the close-button texture.
	/// </summary>
	public Shop(Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelsElements, int nDepth, ShopElements shopElements, AudioClip sndMenuClick)
		: base(stage, commonElements, 680 * Stage.FixNoStretch, 290 * Stage.FixNoStretch, " ", commonElements.m_texBtnX, nDepth)
	{
		m_itemManager = stage.Game.SharedState.ItemManager;
		m_sharedElements = sharedPanelsElements;
		m_commonElements = commonElements;
		m_sndMenuClick = sndMenuClick;

		m_texCurrency = commonElements.m_texCurrency;
		m_texShopTextures = shopElements.m_texShopTextures;
		m_texSmallUpgradeIcons = shopElements.m_texSmallUpgradeIcons;
		m_texBigUpgradeIcons = shopElements.m_texBigUpgradeIcons;
		m_texItemPics = shopElements.m_texShopItemPics;
		m_sndUnlock = sharedPanelsElements.m_sndUnlock;
		m_sndUpgrade = sharedPanelsElements.m_sndUpgrade;

		// Must run before the loop below, which sizes the click areas from
		// m_spriteUpgradeSelection created here.
		SetupPanel(stage, nDepth + 2);

		m_rectUpgradeAreas = new FixedRect[4];
		for (int i = 0; i < 4; i++)
		{
			// Each area is as tall as the selection sprite and StatsSelectorWidthMult times its
			// width; its centre is set later.
			m_rectUpgradeAreas[i] = new FixedRect(0, 0,
				m_spriteUpgradeSelection.Width * Global.Consts.Shop.StatsSelectorWidthMult, m_spriteUpgradeSelection.Height);
		}

		// The panel rests at the horizontal screen centre when visible.
		VisiblePanelPos = GetOriginalCenterPos();
	}

	#region Properties

	public UpgradableItemData SelectedItemData
	{
		get;
		private set;
	}

	public int SelectedStatNum
	{
		get;
		set;
	}

	public ShopInput ShopInput
	{
		get;
		private set;
	}

	public ShopNavigation ShopNavigation
	{
		get;
		private set;
	}

	public EventHandler OutOfGoldEvent
	{
		get;
		set;
	}

	public EventHandler OutOfDiamondsEvent
	{
		get;
		set;
	}

	/// <summary>
	/// Setting this loads the item's data, moves the navigation dots to the item, stores that index
	/// per side in SharedState, and applies the new selection at once.
	/// </summary>
	public EMarketplaceItem SelectedItem
	{
		get { return m_eSelectedItem; }
		set
		{
			m_eSelectedItem = value;

			// The as-cast leaves SelectedItemData null for items whose data is not an
			// UpgradableItemData.
			SelectedItemData = SharedState.ItemManager.GetItemData(m_eSelectedItem) as UpgradableItemData;

			// ShopNavigation is null after LockToMasterPanel, so a locked shop does not touch the
			// stored index.
			if (ShopNavigation != null)
			{
				int nSelectedNavNum = ShopInput.GetIndexOfItem(m_eSelectedItem);
				ShopNavigation.SelectedItem = nSelectedNavNum;
				if (SharedState.Side == ESide.Order)
				{
					SharedState.OrderUpgradesItemIndex = nSelectedNavNum;
				}
				else
				{
					SharedState.ChaosUpgradesItemIndex = nSelectedNavNum;
				}
			}

			UpdateSelectedItem();
		}
	}

	#endregion

	public void PlayClickSound()
	{
		m_game.SoundPlayer.PlayOneShot(m_sndMenuClick);
	}

	/// <summary>
	/// Creates every sprite and text of the panel at depths from nDepth to nDepth + 5, mostly
	/// invisible, and wires the two buy buttons; positions come later from UpdatePanelPositions.
	/// </summary>
	protected void SetupPanel(Stage stage, int nDepth)
	{
		World world = stage.Game.World;

		//selection sprite
		m_spriteUpgradeSelection = world.Sprites.Create();
		m_spriteUpgradeSelection.Texture = m_texShopTextures[0];
		m_spriteUpgradeSelection.ResizeToTextureFixNoStretch();
		// The selection highlight is widened beyond its texture so it covers the whole stat row.
		m_spriteUpgradeSelection.Width *= Global.Consts.Shop.StatsSelectorWidthMult;
		m_spriteUpgradeSelection.Depth = nDepth;
		// Hidden until UpdatePanel's first run or a stat selection makes it visible.
		m_spriteUpgradeSelection.Alpha = 0;

		//advice text 
		m_spriteUnlockNow = world.Sprites.Create();
		m_spriteUnlockNow.Texture = m_texShopTextures[9];
		m_spriteUnlockNow.ResizeToTextureFixNoStretch();
		m_spriteUnlockNow.Depth = nDepth + 1;
		m_spriteUnlockNow.Alpha = 0;

		//upgrade bars
		m_spriteUpgradeBars = new Sprite2D[4, 5];
		m_spriteUpgrades = new Sprite2D[4];
		m_textUpgrades = new Text[4];
		// Builds four stat rows, each with an icon, a text and five level bars; UpdateUpgrades
		// sets the real textures and values.
		for (int i = 0; i < 4; i++)
		{
			m_spriteUpgrades[i] = world.Sprites.Create();
			m_spriteUpgrades[i].Texture = m_texSmallUpgradeIcons[0];
			m_spriteUpgrades[i].ResizeToTextureFixNoStretch();
			m_spriteUpgrades[i].Depth = nDepth + 1;

			m_textUpgrades[i] = world.Texts.Create();
			m_textUpgrades[i].Font = m_commonElements.FontSmall;
			m_textUpgrades[i].Depth = nDepth + 1;
			m_textUpgrades[i].Scale = 0.75f;
			m_textUpgrades[i].Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
			m_textUpgrades[i].Value = string.Empty;
			m_textUpgrades[i].ResizeToFitTextFixNoStretch();

			for (int n = 0; n < 5; n++)
			{
				m_spriteUpgradeBars[i, n] = world.Sprites.Create();
				m_spriteUpgradeBars[i, n].Texture = m_texShopTextures[1];
				m_spriteUpgradeBars[i, n].ResizeToTextureFixNoStretch();
				m_spriteUpgradeBars[i, n].Depth = nDepth + 1;
			}
		}

		//right panel
		m_textNextUpgradeTitle = world.Texts.Create();
		m_textNextUpgradeTitle.Font = m_commonElements.FontSmall;
		m_textNextUpgradeTitle.Depth = nDepth + 1;
		m_textNextUpgradeTitle.Scale = 0.8f;
		m_textNextUpgradeTitle.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
		m_textNextUpgradeTitle.Value = string.Empty;

		FixedVector2 vInfoTextSize = new FixedVector2(SpritePanelBackground.Width / 3.3f, 180 * Stage.FixNoStretch);
		m_textNextUpgradeDescription = new InfoText(
			world, m_commonElements.FontSmall, Global.Consts.UI.Helper.Scale.OrderDescFinal, nDepth, EHorizontalAlignment.Center);
		m_textNextUpgradeDescription.RowSpacingMult = .92f;
		// Placeholder text sets the box size and font layout; the real description replaces it in
		// UpdatePanel.
		m_textNextUpgradeDescription.SetText(Vector2.zero, vInfoTextSize, "test");
		m_textNextUpgradeDescription.SetColour(Global.Consts.UI.FontColour.OrderMenuInfoTextColour);
		// Kept hidden until UpdatePanel first runs, so the placeholder never shows.
		m_textNextUpgradeDescription.SetAlpha(0);

		m_spriteNextUpgrade = world.Sprites.Create();
		m_spriteNextUpgrade.Texture = m_texBigUpgradeIcons[0];
		m_spriteNextUpgrade.ResizeToTextureFixNoStretch();
		m_spriteNextUpgrade.Depth = nDepth + 1;
		m_spriteNextUpgrade.Scale = 0.9f;

		m_spriteItem = world.Sprites.Create();
		m_spriteItem.Texture = m_texItemPics[0];
		m_spriteItem.ResizeToTextureFixNoStretch();
		m_spriteItem.Depth = nDepth;

		//offsets for faking pixel perfect upgrade pics positioning
		m_vNextUpgradePicOffsets = new FixedVector2[] {
			new FixedVector2(645, 273.5f), 
			new FixedVector2(645, 273.5f), 
			new FixedVector2(645, 273.5f), 
			new FixedVector2(645, 273.5f),
			new FixedVector2(645, 273.5f),
		    new FixedVector2(645, 267.5f),
			new FixedVector2(645, 267.5f), 
			new FixedVector2(645, 267.5f), 
			new FixedVector2(645, 267.5f), 
			new FixedVector2(645, 267.5f),
			new FixedVector2(642, 275.5f), 
			new FixedVector2(648, 273), 
			new FixedVector2(648, 273.5f), 
			new FixedVector2(648, 273.5f), 
			new FixedVector2(649.5f, 271.5f),
			new FixedVector2(642, 273.5f), 
			new FixedVector2(654, 273.5f), 
			new FixedVector2(647.5f, 273.5f),  
			new FixedVector2(643, 273.5f), 
			new FixedVector2(647, 273.5f),
			new FixedVector2(631, 281), 
			new FixedVector2(631, 277), 
			new FixedVector2(634.5f, 271), 
			new FixedVector2(634.5f, 271), 
			new FixedVector2(636.5f, 268.5f),
			new FixedVector2(644.5f, 279), 
			new FixedVector2(644.5f, 274.5f), 
			new FixedVector2(644.5f, 272.5f), 
			new FixedVector2(644.5f, 270.5f),
			new FixedVector2(647.5f, 267), 
			new FixedVector2(644.5f, 268.5f), 
			new FixedVector2(642.5f, 269), 
			new FixedVector2(645.5f, 270), 
			new FixedVector2(648, 268.5f),
			new FixedVector2(645, 264.5f), 
			new FixedVector2(649, 275.5f), 
			new FixedVector2(649, 275.5f), 
			new FixedVector2(649, 275.5f), 
			new FixedVector2(649, 275.5f),
			new FixedVector2(642, 268), 
			new FixedVector2(649, 286), 
			new FixedVector2(649, 279), 
			new FixedVector2(649, 273.5f), 
			new FixedVector2(649, 273.5f),
			new FixedVector2(647, 256), 
			new FixedVector2(646, 277.5f), 
			new FixedVector2(646, 277.5f), 
			new FixedVector2(646, 277.5f), 
			new FixedVector2(646, 270),
			new FixedVector2(649, 276), 
			new FixedVector2(657.5f, 265), 
			new FixedVector2(645, 268), 
			new FixedVector2(653, 268.5f),
			new FixedVector2(651, 269.5f), 
			new FixedVector2(652, 267.5f),
			new FixedVector2(643.5f, 278), 
			new FixedVector2(641, 271), 
			new FixedVector2(643.5f, 270.5f), 
			new FixedVector2(644, 271.5f), 
			new FixedVector2(650.5f, 272)
		};

		//apply stage occupancies
		for (int i = 0; i < m_vNextUpgradePicOffsets.Length; i++)
		{
			m_vNextUpgradePicOffsets[i].x = m_vNextUpgradePicOffsets[i].x * Stage.FixNoStretch;
			m_vNextUpgradePicOffsets[i].y = (m_vNextUpgradePicOffsets[i].y - Global.Consts.Shop.Panel.FinalPosY) * Stage.FixNoStretch;
		}

		//button
		m_btnBuyWithGold = new ButtonWithPrice(
			world, RelatedButtons, m_texShopTextures[5], m_texCurrency[1],
			m_commonElements.FontMain, Global.Consts.UI.FontColour.OrderGoldCurrency, 0.8f, nDepth);
		// Only the gold button has a disabled look; UpdateLvlRequirement disables it when the
		// player lacks the stars.
		m_btnBuyWithGold.SetupDisabledState(m_texShopTextures[6], m_texCurrency[2], Global.Consts.UI.FontColour.OrderGoldCurrencyDisabled);
		m_btnBuyWithGold.Button.OnClickEvent += BuyWithGoldAction;

		m_btnBuyWithDiamonds = new ButtonWithPrice(
			world, RelatedButtons, m_texShopTextures[4], m_texCurrency[0],
			 m_commonElements.FontMain, Global.Consts.UI.FontColour.OrderDiamondsCurrency, 0.8f, nDepth);
		m_btnBuyWithDiamonds.Button.OnClickEvent += BuyWithDiamondsAction;

		//level requirements
		m_spriteStarsReq = world.Sprites.Create();
		m_spriteStarsReq.Texture = m_texShopTextures[7];
		m_spriteStarsReq.ResizeToTextureFixNoStretch();
		m_spriteStarsReq.Depth = nDepth + 2;

		m_textLvlRequirementNumber = world.Texts.Create();
		m_textLvlRequirementNumber.Font = m_commonElements.FontSmall;
		m_textLvlRequirementNumber.Depth = nDepth + 3;
		m_textLvlRequirementNumber.Scale = 0.6f;
		m_textLvlRequirementNumber.Colour = Global.Consts.UI.FontColour.OrderStarsRequired;
		m_textLvlRequirementNumber.Value = "10";
		m_textLvlRequirementNumber.ResizeToFitTextFixNoStretch();

		//locked images
		Sprite2D spriteStatsLock = world.Sprites.Create();
		spriteStatsLock.Texture = m_texShopTextures[8];
		spriteStatsLock.ResizeToTextureFixNoStretch();
		spriteStatsLock.Depth = nDepth + 1;
		spriteStatsLock.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(-SpritePanelBackground.Width / 6, 0);
		m_lockedEntitiesManager.Lock(spriteStatsLock, SpritePanelBackground);

		Sprite2D spriteItemLock = world.Sprites.Create();
		spriteItemLock.Texture = m_texShopTextures[8];
		spriteItemLock.ResizeToTextureFixNoStretch();
		spriteItemLock.Depth = nDepth + 1;
		spriteItemLock.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(SpritePanelBackground.Width / 6, 0);
		m_lockedEntitiesManager.Lock(spriteItemLock, SpritePanelBackground);

		// Input and navigation cover the buildings and warriors of the player's current side.
		ShopInput = new ShopInput(this, stage.Game, stage.Game.Stylus, MarketplaceItems.BuildingsAndWarriors(SharedState.Side));

		ShopNavigation = new ShopNavigation(stage.Game.World, m_texShopTextures, nDepth + 1);
		// Special offer
		m_spriteShopOfferBanner = World.Sprites.Create();
		m_spriteShopOfferBanner.Texture = m_sharedElements.m_texSpecialOfferTimerBox;
		// Banner is squashed to 60% height; its width is recomputed each frame in
		// UpdateSpecialOfferTimer to fit its contents.
		m_spriteShopOfferBanner.ResizeToTextureFix();
		m_spriteShopOfferBanner.Height *= 0.6f;
		m_spriteShopOfferBanner.Width = m_spriteShopOfferBanner.Width + 120 * Stage.FixX;
		m_spriteShopOfferBanner.Depth = nDepth + 3;

		m_spriteShopOfferCurrency = World.Sprites.Create();
		m_spriteShopOfferCurrency.Texture = m_commonElements.m_texCurrency[(int)EShopOfferCurrency.Gold];
		m_spriteShopOfferCurrency.ResizeToTextureFix();
		m_spriteShopOfferCurrency.Width = m_spriteShopOfferCurrency.Width + 120 * Stage.FixX;
		m_spriteShopOfferCurrency.Depth = nDepth + 4;
		m_spriteShopOfferCurrency.Scale = 0.45f;

		m_textShopOfferDiscount = World.Texts.Create();
		m_textShopOfferDiscount.Font = m_commonElements.FontMain;
		// Offer texts take the title colour of the player's side, Order or the other side.
		m_textShopOfferDiscount.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textShopOfferDiscount.Value = string.Empty;
		m_textShopOfferDiscount.ResizeToFitTextFix();
		m_textShopOfferDiscount.Depth = nDepth + 4;
		m_textShopOfferDiscount.Scale = 0.75f;

		m_textShopOfferTimer = World.Texts.Create();
		m_textShopOfferTimer.Font = m_commonElements.FontMain;
		m_textShopOfferTimer.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textShopOfferTimer.Value = string.Empty;
		m_textShopOfferTimer.ResizeToFitTextFix();
		m_textShopOfferTimer.Depth = nDepth + 4;
		m_textShopOfferTimer.Scale = 0.75f;

		m_textShopOfferTimerUpdater = new TimerTextUpdater(m_textShopOfferTimer, TimerTextUpdater.TimeFormat.HoursMinutesSeconds);

		// Old price
		m_textOldGold = World.Texts.Create();
		m_textOldGold.Font = m_commonElements.FontSmall;
		m_textOldGold.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
		m_textOldGold.Value = string.Empty;
		m_textOldGold.ResizeToFitTextFix();
		m_textOldGold.Depth = nDepth + 4;
		m_textOldGold.Scale = 0.72f;

		m_spriteOldGold = World.Sprites.Create();
		m_spriteOldGold.Texture = m_commonElements.m_texCurrency[(int)EShopOfferCurrency.Gold];
		m_spriteOldGold.ResizeToTextureFix();
		m_spriteOldGold.Depth = nDepth + 4;
		m_spriteOldGold.Scale = 0.32f;

		m_spriteCrossGold = World.Sprites.Create();
		m_spriteCrossGold.Texture = m_sharedElements.m_texPurchasePanelPics[3];
		m_spriteCrossGold.ResizeToTextureFix();
		m_spriteCrossGold.Depth = nDepth + 5;

		// Diamonds
		m_textOldDiamonds = World.Texts.Create();
		m_textOldDiamonds.Font = m_commonElements.FontSmall;
		m_textOldDiamonds.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
		m_textOldDiamonds.Value = string.Empty;
		m_textOldDiamonds.ResizeToFitTextFix();
		m_textOldDiamonds.Depth = nDepth + 4;
		m_textOldDiamonds.Scale = 0.72f;

		m_spriteOldDiamonds = World.Sprites.Create();
		m_spriteOldDiamonds.Texture = m_commonElements.m_texCurrency[(int)EShopOfferCurrency.Diamonds];
		m_spriteOldDiamonds.ResizeToTextureFix();
		m_spriteOldDiamonds.Depth = nDepth + 4;
		m_spriteOldDiamonds.Scale = 0.32f;

		m_spriteCrossDiamonds = World.Sprites.Create();
		m_spriteCrossDiamonds.Texture = m_sharedElements.m_texPurchasePanelPics[3];
		m_spriteCrossDiamonds.ResizeToTextureFix();
		m_spriteCrossDiamonds.Depth = nDepth + 5;
	}

	/// <summary>
	/// Both the constructor and callers use this as the on-screen resting position: horizontal
	/// centre, 260 stage-Y units down.
	/// </summary>
	public FixedVector2 GetOriginalCenterPos()
	{
		return new FixedVector2(Stage.ScreenWidth / 2, 260 * Stage.FixY);
	}

	/// <summary>
	/// Refreshes the upgrade display and either starts new unlock and upgrade logs when shown or
	/// posts the collected ones when hidden.
	/// </summary>
	protected override void OnVisibilityChanged()
	{
		UpdateUpgrades();

		if (Visible)
		{
			m_eUnlockedItems = new List<EMarketplaceItem>();
			m_openGraphItemUpgrades = new List<OpenGraphItemUpgrade>();
		}
		else
		{
			PostOpenGraph();
		}
	}

	/// <summary>
	/// True when the point lies strictly inside the item picture's unscaled bounds, measured from
	/// its centre.
	/// </summary>
	public bool IsClickOnPicture(FixedVector2 vClickPos)
	{
		FixedVector2 vRelativeClickPos = vClickPos - m_spriteItem.CenterPos;

		bool bIsClickOnPicture =
			MathFixed.Abs(vRelativeClickPos.x) < m_spriteItem.Width / 2 &&
			MathFixed.Abs(vRelativeClickPos.y) < m_spriteItem.Height / 2;
		return bIsClickOnPicture;
	}

	/// <summary>
	/// Returns the index of the stat row whose area holds the point, or -1 if none does; where
	/// areas overlap, the one with the nearest vertical centre wins.
	/// </summary>
	public int GetClickedOnRectangleNum(FixedVector2 vClickPos)
	{
		int nRectangleNum = -1;
		FixedPoint fMinVertDistToCenter = FixedPoint.MaxValue;

		for (int i = 0; i < m_rectUpgradeAreas.Length; i++)
		{
			FixedPoint fVertDistToCenter = MathFixed.Abs(m_rectUpgradeAreas[i].center.y - vClickPos.y);
			if (m_rectUpgradeAreas[i].Contains(vClickPos) && fVertDistToCenter < fMinVertDistToCenter)
			{
				nRectangleNum = i;
				fMinVertDistToCenter = fVertDistToCenter;
			}
		}

		return nRectangleNum;
	}

	/// <summary>
	/// Buys the unlock or the next level of the selected stat with gold, with any offer discount
	/// applied. Stars are not checked here; UpdateLvlRequirement disables the gold button instead.
	/// </summary>
	void BuyWithGoldAction(object sender, EventArgs e)
	{
		// With no stat selected nothing is bought, but the related buttons are still reset below.
		if (m_selectedItemStat != null)
		{
			if (m_bSelectedItemLocked)
			{
				m_nItemPrice = m_selectedItemUpgrades.UnlockPriceGold;
				m_nItemPrice = m_shopOffer == null ? m_nItemPrice : m_shopOffer.GetDiscountedGoldPrice(m_nItemPrice);
			}
			else if (m_selectedItemStat.Level < 5)
			{
				m_nItemPrice = m_selectedItemUpgrades.GetStatPriceGold(m_selectedItemStat.Type, m_selectedItemStat.Level);
				m_nItemPrice = m_shopOffer == null ? m_nItemPrice : m_shopOffer.GetDiscountedGoldPrice(m_nItemPrice);
			}
			else
			{
				m_btnBuyWithGold.Visible = false;
			}

			// Balance is checked against the discounted price; e.g. base price 200 with a 25%
			// offer needs only 150 gold if the offer rounds that way.
			if (SharedState.PlayerGold.Get() >= m_nItemPrice)
			{
				if (m_bSelectedItemLocked)
				{
					// Marks the item available before UnlockItem, so the UpdateUpgrades calls that
					// follow draw it as unlocked with stat 0 selected.
					SelectedItemData.Available = true;
					UnlockItem();
					// Logged so PostOpenGraph can publish it when the panel closes.
					m_eUnlockedItems.Add(m_eSelectedItem);
					m_game.SoundPlayer.PlayOneShot(m_sndUnlock);
					PayGold(m_nItemPrice);
					// Transaction messages carry the price as a negative amount plus the currency
					// name.
					m_game.MainServerCommunications.SendIngameTransactionMessage("Shop", "Unlock",
						 m_eSelectedItem.ToString(), "-", -m_nItemPrice, "Gold");
				}
				else if (m_selectedItemStat.Level < 5)
				{
					// Level is raised before the log entry and message, so both report the level
					// just bought, e.g. 3 after buying from level 2.
					m_selectedItemStat.Level += 1;
					m_openGraphItemUpgrades.Add(new OpenGraphItemUpgrade(
						m_eSelectedItem, m_selectedItemStat, m_nItemPrice, true, SelectedItemData));
					m_game.SoundPlayer.PlayOneShot(m_sndUpgrade);
					PayGold(m_nItemPrice);
					m_game.MainServerCommunications.SendIngameTransactionMessage("Shop", "Upgrade",
						m_eSelectedItem.ToString(), m_selectedItemStat.Type + " upgrade " + m_selectedItemStat.Level, -m_nItemPrice, "Gold");
				}

				UpdateUpgrades();
			}
			else
			{
				m_game.SoundPlayer.PlayOneShot(m_sndMenuClick);
				// Lets the owner react, e.g. by offering more gold; the buy buttons are hidden
				// until the selection logic shows them again.
				OutOfGoldEvent(this, null);
				HideBuyButtonsAndPrice();
			}
		}

		RelatedButtons.Reset();
	}

	/// <summary>
	/// Diamond counterpart of BuyWithGoldAction; unlike it, there is no star requirement and no
	/// check for a selected stat before reading its level.
	/// </summary>
	void BuyWithDiamondsAction(object sender, EventArgs e)
	{
		if (m_bSelectedItemLocked)
		{
			m_nItemPrice = m_selectedItemUpgrades.UnlockPriceDiamonds;
			m_nItemPrice = m_shopOffer == null ? m_nItemPrice : m_shopOffer.GetDiscountedDiamondsPrice(m_nItemPrice);
		}
		else if (m_selectedItemStat.Level < 5)
		{
			m_nItemPrice = m_selectedItemUpgrades.GetStatPriceDiamonds(m_selectedItemStat.Type, m_selectedItemStat.Level);
			m_nItemPrice = m_shopOffer == null ? m_nItemPrice : m_shopOffer.GetDiscountedDiamondsPrice(m_nItemPrice);
		}
		else
		{
			m_btnBuyWithDiamonds.Visible = false;
		}

		if (SharedState.PlayerDiamonds.Get() >= m_nItemPrice)
		{
			if (m_bSelectedItemLocked)
			{
				SelectedItemData.Available = true;
				UnlockItem();
				m_eUnlockedItems.Add(m_eSelectedItem);
				m_game.SoundPlayer.PlayOneShot(m_sndUnlock);
				PayDiamonds(m_nItemPrice);
				m_game.MainServerCommunications.SendIngameTransactionMessage("Shop", "Unlock",
						m_eSelectedItem.ToString(), "-", -m_nItemPrice, "Diamonds");
			}
			else if (m_selectedItemStat.Level < 5)
			{
				m_selectedItemStat.Level += 1;
				m_openGraphItemUpgrades.Add(new OpenGraphItemUpgrade(
					m_eSelectedItem, m_selectedItemStat, m_nItemPrice, false, SelectedItemData));
				m_game.SoundPlayer.PlayOneShot(m_sndUpgrade);
				PayDiamonds(m_nItemPrice);
				m_game.MainServerCommunications.SendIngameTransactionMessage("Shop", "Upgrade",
						m_eSelectedItem.ToString(), m_selectedItemStat.Type + " upgrade " + m_selectedItemStat.Level, -m_nItemPrice, "Diamonds");
			}

			UpdateUpgrades();
			// Buttons are shown again right after a purchase; UpdateSelectedItem hides them on the
			// next frame if the stat is now at level 5.
			ShowBuyButtonsAndPrice();
			RelatedButtons.Reset();
		}
		else
		{
			m_game.SoundPlayer.PlayOneShot(m_sndMenuClick);
			OutOfDiamondsEvent(this, null);
		}
	}

	/// <summary>
	/// Vertical centre of a stat row: rows are spaced at a fifth-and-a-half of the background
	/// height, the first sitting 1.35 spacings below the top edge. With height 290, spacing is
	/// about 52.7, so row 0 is about -73.8 and row 3 about +84.4 from the centre.
	/// </summary>
	FixedVector2 GetUpgradeBarCenterPos(int nStatNum)
	{
		FixedPoint fUpgradeBarVerticalSpacing = SpritePanelBackground.Height / 5.5f;
		FixedPoint fUpgradeYOffsetFromCenter = fUpgradeBarVerticalSpacing * (nStatNum + 1.35f) - SpritePanelBackground.Height / 2;
		FixedVector2 vUpgradeBarCenterPos = SpritePanelBackground.CenterPos +
			new FixedVector2(0, fUpgradeYOffsetFromCenter);
		return vUpgradeBarCenterPos;
	}

	/// <summary>
	/// Lays out every element each frame from the background's current centre, so all of them
	/// follow the panel as it slides in and out.
	/// </summary>
	void UpdatePanelPositions()
	{
		//right panel
		if (!SelectedItemData.Available || SelectedStatNum == -1)
		{
			// The title sits midway between the background's top edge and the item picture's top
			// edge, 12 stage-Y units lower.
			FixedPoint fTitlePosY = 12 * Stage.FixY +
				(SpritePanelBackground.CenterPos.y - SpritePanelBackground.Height / 2 +
				m_spriteItem.CenterPos.y - m_spriteItem.Height / 2) / 2;

			m_textNextUpgradeTitle.CenterPos = new FixedVector2(
				SpritePanelBackground.CenterPos.x - SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, fTitlePosY);

			m_btnBuyWithGold.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(-SpritePanelBackground.Width / 3 + 54 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 + 0 * Stage.FixNoStretch);
			m_btnBuyWithDiamonds.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(-SpritePanelBackground.Width / 3 - 58 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 + 0 * Stage.FixNoStretch);

			m_textNextUpgradeDescription.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch);

			m_spriteUnlockNow.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(-SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, 
                                 SpritePanelBackground.Height / 2 - m_spriteUnlockNow.Height * m_spriteUnlockNow.Scale / 2 - 20 * Stage.FixNoStretch);
		}
		else
		{
			// A stat is selected: title, big upgrade icon, buttons and description stack in the
			// right third.
			m_textNextUpgradeTitle.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch,
					0 * Stage.FixNoStretch - SpritePanelBackground.Height / 4);
			m_spriteNextUpgrade.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch,
					0 * Stage.FixNoStretch + SpritePanelBackground.Height / 8 - m_spriteNextUpgrade.Height * m_spriteNextUpgrade.Scale / 2);

			m_btnBuyWithGold.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 50 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 + 0 * Stage.FixNoStretch);
			m_btnBuyWithDiamonds.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 - 62 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 + 0 * Stage.FixNoStretch);

			m_textNextUpgradeDescription.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, 80 * Stage.FixNoStretch);
		}

		// The star count sits on the gold button with a small nudge that differs by side.
		m_textLvlRequirementNumber.CenterPos = m_btnBuyWithGold.CenterPos + 
            (SharedState.Side != ESide.Order ? 
             new FixedVector2(-1 * Stage.FixNoStretch, 4 * Stage.FixNoStretch) : 
             new FixedVector2(1 * Stage.FixNoStretch, 1 * Stage.FixNoStretch));

		m_spriteStarsReq.CenterPos = m_btnBuyWithGold.CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch);

		//left panel
		m_spriteItem.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(-SpritePanelBackground.Width / 3, 0);

		//shop offers
		FixedPoint fGoldPriceWidth = m_spriteOldGold.Width * m_spriteOldGold.Scale;
		FixedPoint fOldGoldTextWidth = m_textOldGold.Width * m_textOldGold.Scale;
		FixedPoint fGoldSignSpace = 2 * Stage.FixNoStretch;
		// Shifting the icon left by half of gap plus text width centres the icon-and-text pair on
		// the button.
		FixedPoint fOffsetOfGoldSignAndText = -(fGoldSignSpace + fOldGoldTextWidth) / 2;

		m_spriteOldGold.CenterPos = m_btnBuyWithGold.CenterPos +
			new FixedVector2(fOffsetOfGoldSignAndText, -30 * Stage.FixNoStretch);
		m_textOldGold.CenterPos = m_spriteOldGold.CenterPos +
			new FixedVector2(fGoldPriceWidth / 2 + fGoldSignSpace + fOldGoldTextWidth / 2, 4 * Stage.FixNoStretch);
		m_spriteCrossGold.Width = fGoldPriceWidth + fOldGoldTextWidth + fGoldSignSpace;
		m_spriteCrossGold.CenterPos = m_spriteOldGold.CenterPos +
			new FixedVector2(-fGoldPriceWidth / 2 + m_spriteCrossGold.Width / 2, 0);

		// Diamonds
		FixedPoint fDiamondsPriceWidth = m_spriteOldDiamonds.Width * m_spriteOldDiamonds.Scale;
		FixedPoint fOldDiamondsTextWidth = m_textOldDiamonds.Width * m_textOldDiamonds.Scale;
		FixedPoint fOffsetOfDiamondsSignAndText = -(fGoldSignSpace + fOldDiamondsTextWidth) / 2;

		m_spriteOldDiamonds.CenterPos = m_btnBuyWithDiamonds.CenterPos +
			new FixedVector2(fOffsetOfDiamondsSignAndText, -30 * Stage.FixNoStretch);
		m_textOldDiamonds.CenterPos = m_spriteOldDiamonds.CenterPos +
			new FixedVector2(fDiamondsPriceWidth / 2 + fGoldSignSpace + fOldDiamondsTextWidth / 2, 4 * Stage.FixNoStretch);
		m_spriteCrossDiamonds.Width = fDiamondsPriceWidth + fOldDiamondsTextWidth + fGoldSignSpace;
		m_spriteCrossDiamonds.CenterPos = m_spriteOldDiamonds.CenterPos +
			new FixedVector2(-fDiamondsPriceWidth / 2 + m_spriteCrossDiamonds.Width / 2, 0);


		//upgrades
		FixedPoint fUpgradeBarWidth = m_spriteUpgradeBars[0, 0].Width * m_spriteUpgradeBars[0, 0].Scale;
		for (int i = 0; i < 4; i++)
		{
			FixedPoint fUpgradeIconWidth = m_spriteUpgrades[i].Width * m_spriteUpgrades[i].Scale;
			FixedPoint fUpgredeIconBarSpacing = 2.5f * Stage.FixNoStretch;
			FixedPoint fUpgradeIconBarFirstBarSpasing = 3 * Stage.FixNoStretch;
			FixedPoint fDescTextWidth = m_textUpgrades[i].Width * m_textUpgrades[i].Scale;

			FixedPoint fStatIconAndBarsWidth = fUpgradeIconWidth + fUpgradeIconBarFirstBarSpasing +
				fUpgradeBarWidth * 5 + fUpgredeIconBarSpacing * 4;

			FixedVector2 vUpgradeBarCenterPos = GetUpgradeBarCenterPos(i);

			m_textUpgrades[i].CenterPos = vUpgradeBarCenterPos +
				new FixedVector2((fDescTextWidth - fStatIconAndBarsWidth) / 2 + fUpgradeIconWidth + fUpgradeIconBarFirstBarSpasing, -4 * Stage.FixNoStretch);
			m_spriteUpgrades[i].CenterPos = vUpgradeBarCenterPos +
				new FixedVector2((fUpgradeIconWidth - fStatIconAndBarsWidth) / 2, 2 * Stage.FixNoStretch);

			for (int nUpgradeLevelNum = 0; nUpgradeLevelNum < 5; nUpgradeLevelNum++)
			{
				m_spriteUpgradeBars[i, nUpgradeLevelNum].CenterPos = vUpgradeBarCenterPos +
					new FixedVector2((fUpgradeBarWidth - fStatIconAndBarsWidth) / 2 + fUpgradeIconWidth + fUpgradeIconBarFirstBarSpasing + nUpgradeLevelNum * (fUpgradeBarWidth + fUpgredeIconBarSpacing), 11 * Stage.FixNoStretch);
			}
		}

		//point navigation
		if (ShopNavigation != null)
		{
			ShopNavigation.CenterPos = new FixedVector2((Stage.ScreenWidth / 2), CenterPos.y + 180 * Stage.FixY);
		}
	}

	/// <summary>
	/// True when the value is within 0.001 of the nearest integer.
	/// </summary>
	bool CloseToInt(FixedPoint fValue)
	{
		return MathFixed.Abs(fValue - MathFixed.RoundToInt(fValue)) < 0.001f;
	}

	/// <summary>
	/// Stat value at a level: default times mult to the power of level, plus add times level. Two
	/// decimals are shown unless value, mult and add are all whole, e.g. 10, 1.1, 0, level 2 gives
	/// "12.10", while 10, 1, 5, level 3 gives "25".
	/// </summary>
	string GetModifiedValue(FixedPoint fDefaultValue, FixedPoint fMult, FixedPoint fAdd, int nLevel)
	{
		FixedPoint fModifiedValue =
			fDefaultValue * MathFixed.Pow(fMult, nLevel) + fAdd * nLevel;

		string sModifiedValue = fModifiedValue.ToString("0.00");
		if (CloseToInt(fModifiedValue) && CloseToInt(fMult) && CloseToInt(fAdd))
			sModifiedValue = fModifiedValue.ToString("0");

		return sModifiedValue;
	}

	/// <summary>
	/// Looks up the selected item's formula for stat nStatNum; m_selectedItemUpgrades must already
	/// be loaded.
	/// </summary>
	string GetStatValue(int nStatNum, int nLevel)
	{
		FixedPoint fStatDefaultValue = m_selectedItemUpgrades.StatDefaultValues[nStatNum];
		FixedPoint fStatMult = m_selectedItemUpgrades.StatMultipliers[nStatNum];
		FixedPoint fStatAdd = m_selectedItemUpgrades.StatAdds[nStatNum];

		string sStatValue = GetModifiedValue(fStatDefaultValue, fStatMult, fStatAdd, nLevel);
		return sStatValue;
	}

	/// <summary>
	/// Locked item or no stat: the item's general description. Otherwise the stat's text with {0}
	/// set to the current value and, below level 5, {1} set to the next level's value, e.g. at
	/// level 2 the values for levels 2 and 3.
	/// </summary>
	string GetUpgradeDescription()
	{
		if (!SelectedItemData.Available || SelectedStatNum == -1)
		{
			return m_selectedItemUpgrades.DescriptionsText;
		}

		int nCurrentLevel = m_selectedItemStat.Level;
		// Level 5 is the last; at that level the final text is used and there is no next value.
		bool bLastLevel = nCurrentLevel == 5;
		string sUpgradeDescription = bLastLevel ?
			m_selectedItemUpgrades.StatDescriptionsFinal[SelectedStatNum] :
			m_selectedItemUpgrades.StatDescriptions[SelectedStatNum];

		string sCurrentStatValue = GetStatValue(SelectedStatNum, nCurrentLevel);
		sUpgradeDescription = sUpgradeDescription.Replace("{0}", sCurrentStatValue);

		if (!bLastLevel)
		{
			int nNextLevel = nCurrentLevel + 1;
			string sNextStatValue = GetStatValue(SelectedStatNum, nNextLevel);
			sUpgradeDescription = sUpgradeDescription.Replace("{1}", sNextStatValue);
		}

		return sUpgradeDescription;
	}

	/// <summary>
	/// Called every frame from Update; the first call reveals the description and selection
	/// highlight, pixel-aligns the background and repaints, later calls only lay out.
	/// </summary>
	void UpdatePanel()
	{
		if (!m_bPostUpdateDone)
		{
			m_textNextUpgradeDescription.SetText(GetUpgradeDescription());
			m_textNextUpgradeDescription.SetAlpha(1);

			SpritePanelBackground.AllignPositionToPixels();

			m_spriteUpgradeSelection.Alpha = 1;

			m_bPostUpdateDone = true;

			UpdateUpgrades();
		}

		UpdatePanelPositions();
	}

	/// <summary>
	/// Takes the amount from the player's balance and reports the spending to Wrappers; the second
	/// argument is false for both currencies.
	/// </summary>
	void PayGold(int nItemPrice)
	{
		SharedState.PlayerGold.Dec(nItemPrice);
		Wrappers.OnSpendingGameCurrency(nItemPrice, false);
	}

	void PayDiamonds(int nItemPrice)
	{
		SharedState.PlayerDiamonds.Dec(nItemPrice);
		Wrappers.OnSpendingGameCurrency(nItemPrice, false);
	}

	/// <summary>
	/// Unlocking also selects the first stat so the panel goes straight to upgrade mode.
	/// </summary>
	void UnlockItem()
	{
		m_bSelectedItemLocked = false;
		SelectedStatNum = 0;

		UpdateUpgrades();
	}

	void LockItem()
	{
		m_bSelectedItemLocked = true;

	}

	void HideBuyButtonsAndPrice()
	{
		m_btnBuyWithGold.Visible = false;
		m_btnBuyWithDiamonds.Visible = false;
	}

	void ShowBuyButtonsAndPrice()
	{
		m_btnBuyWithDiamonds.Visible = true;
		m_btnBuyWithGold.Visible = true;
	}

	/// <summary>
	/// Repaints the stat rows, old-price markings, buy prices, titles and requirement badge for the
	/// current item and stat, then re-lays out; callable at any time after an item is loaded.
	/// </summary>
	public void UpdateUpgrades()
	{
		// Old-price markings start hidden on every pass and are shown below only when an offer
		// changes a price.
		m_spriteCrossGold.Alpha = 0;
		m_spriteOldGold.Alpha = 0;
		m_textOldGold.Alpha = 0;

		m_spriteCrossDiamonds.Alpha = 0;
		m_spriteOldDiamonds.Alpha = 0;
		m_textOldDiamonds.Alpha = 0;

		// Widest upgrade text, starting from a 100-unit floor, used below to decide on shrinking.
		FixedPoint fMaxUpgradeNameWidth = 100 * Stage.FixNoStretch;

		for (int nStatNum = 0; nStatNum < 4; nStatNum++)
		{
			int nCurrentLevel = SelectedItemData.GetStat(nStatNum).Level;
			m_textUpgrades[nStatNum].Value = m_selectedItemUpgrades.StatNames[nStatNum] + ": " + GetStatValue(nStatNum, nCurrentLevel);
			m_spriteUpgrades[nStatNum].Texture = m_texSmallUpgradeIcons[(int)m_selectedItemUpgrades.StatTypes[nStatNum]];
			m_spriteUpgrades[nStatNum].ResizeToTextureFixNoStretch();

			// For an unlocked item, bars below the current level show as bought, and each later
			// level is marked affordable against a running balance, so the marks show how many
			// levels in a row the player could buy now.
			if (SelectedItemData.Available)
			{
				// Balances are copied fresh for each stat, so each row is judged on the full
				// balance on its own.
				int nPlayerStars = SharedState.PlayerStars.Get();
				int nPlayerGold = SharedState.PlayerGold.Get();
				int nPlayerDiamonds = SharedState.PlayerDiamonds.Get();

				for (int nSubLevel = 0; nSubLevel < 5; nSubLevel++)
				{
					if (nSubLevel < nCurrentLevel)
					{
						m_spriteUpgradeBars[nStatNum, nSubLevel].Texture = m_texShopTextures[2];
					}
					else
					{
						EStatType eStat = m_selectedItemUpgrades.StatTypes[nStatNum];
						int nStarsRequirement = SelectedItemData.Upgrades.GetStatLvlRequirement(eStat, nSubLevel);
						int nGoldRequirement = SelectedItemData.Upgrades.GetStatPriceGold(eStat, nSubLevel);
						int nDiamondsRequirement = SelectedItemData.Upgrades.GetStatPriceDiamonds(eStat, nSubLevel);

						if (m_shopOffer != null)
						{
							nGoldRequirement = m_shopOffer.GetDiscountedGoldPrice(nGoldRequirement);
							nDiamondsRequirement = m_shopOffer.GetDiscountedDiamondsPrice(nDiamondsRequirement);
						}


						// Gold counts only if the star requirement is met; the diamond path has no
						// star check. E.g. 100 gold with level prices 40 and 50 marks both,
						// leaving 10, then a 60 level falls back to diamonds.
						if (nPlayerStars >= nStarsRequirement && nPlayerGold >= nGoldRequirement)
						{
							nPlayerGold -= nGoldRequirement;
							m_spriteUpgradeBars[nStatNum, nSubLevel].Texture = m_texShopTextures[3];
						}
						else if (nPlayerDiamonds >= nDiamondsRequirement)
						{
							nPlayerDiamonds -= nDiamondsRequirement;
							m_spriteUpgradeBars[nStatNum, nSubLevel].Texture = m_texShopTextures[3];
						}
						else
						{
							m_spriteUpgradeBars[nStatNum, nSubLevel].Texture = m_texShopTextures[1];
						}
					}

				}

				m_textUpgrades[nStatNum].Alpha = 1;
				m_spriteUpgrades[nStatNum].Alpha = 1;
				for (int n = 0; n < 5; n++)
				{
					m_spriteUpgradeBars[nStatNum, n].Alpha = 1;
				}

				if (Visible)
				{
					m_spriteUpgradeSelection.Alpha = 1;
				}
			}
			else
			{
				for (int nSubLevel = 0; nSubLevel < 5; nSubLevel++)
				{
					m_spriteUpgradeBars[nStatNum, nSubLevel].Texture = m_texShopTextures[1];
				}

				m_textUpgrades[nStatNum].Alpha = Global.Consts.Shop.FadeAlpha;
				m_spriteUpgrades[nStatNum].Alpha = Global.Consts.Shop.FadeAlpha;
				for (int n = 0; n < 5; n++)
				{
					m_spriteUpgradeBars[nStatNum, n].Alpha = Global.Consts.Shop.FadeAlpha;
				}

				m_spriteUpgradeSelection.Alpha = 0;
			}

			m_textUpgrades[nStatNum].ResizeToFitTextFixNoStretch();
			fMaxUpgradeNameWidth = MathFixed.Max(fMaxUpgradeNameWidth, m_textUpgrades[nStatNum].Width);
		}

		FixedPoint fMaxAllowedUpgradeNameWidth = 200 * Stage.FixNoStretch;
		// If any text is wider than 200 units all four shrink by the same ratio, e.g. a widest 250
		// gives 0.8, so the rows stay alike.
		if (fMaxUpgradeNameWidth > fMaxAllowedUpgradeNameWidth)
		{
			FixedPoint fWidthRatio = fMaxAllowedUpgradeNameWidth / fMaxUpgradeNameWidth;
			for (int nUpgradeNum = 0; nUpgradeNum < 4; nUpgradeNum++)
			{
				m_textUpgrades[nUpgradeNum].Width *= fWidthRatio;
			}
		}

		// Refreshes the selected stat from the current data; null when no stat is chosen.
		m_selectedItemStat = SelectedStatNum == -1 ? null : SelectedItemData.GetStat(SelectedStatNum);

		// Locked item: unlock prices, the star requirement for unlocking and a Locked title; the
		// unlock hint shows only when no offer changes either price.
		if (!SelectedItemData.Available)
		{
			m_spriteNextUpgrade.Alpha = 0;
			UpdateLvlRequirement(m_selectedItemUpgrades.UnlockStarRequirement);

			int nPriceGold = m_selectedItemUpgrades.UnlockPriceGold;
			int nPriceDiamonds = m_selectedItemUpgrades.UnlockPriceDiamonds;
			int nDiscountedGoldPrice = nPriceGold;
			int nDiscountedDiamondsPrice = nPriceDiamonds;
			bool bPriceDiscounted = false;

			if (m_shopOffer != null)
			{
				nDiscountedGoldPrice = m_shopOffer.GetDiscountedGoldPrice(nPriceGold);
				nDiscountedDiamondsPrice = m_shopOffer.GetDiscountedDiamondsPrice(nPriceDiamonds);

				bPriceDiscounted = nPriceDiamonds != nDiscountedDiamondsPrice || nPriceGold != nDiscountedGoldPrice;
			}
			if (nPriceGold != nDiscountedGoldPrice)
			{
				// Old gold price shows only while the gold button is enabled, i.e. when the star
				// requirement is met.
				m_spriteCrossGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
				m_spriteOldGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
				m_textOldGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
				m_textOldGold.Value = nPriceGold.ToString();
				m_textOldGold.ResizeToFitTextFixNoStretch();
				nPriceGold = nDiscountedGoldPrice;
			}
			else
			{
				m_spriteCrossGold.Alpha = 0;
				m_spriteOldGold.Alpha = 0;
				m_textOldGold.Alpha = 0;
			}

			// Diamonds
			if (nPriceDiamonds != nDiscountedDiamondsPrice)
			{
				m_spriteCrossDiamonds.Alpha = 1;
				m_spriteOldDiamonds.Alpha = 1;
				m_textOldDiamonds.Alpha = 1;
				m_textOldDiamonds.Value = nPriceDiamonds.ToString();
				m_textOldDiamonds.ResizeToFitTextFixNoStretch();
				nPriceDiamonds = nDiscountedDiamondsPrice;
			}
			else
			{
				m_spriteCrossDiamonds.Alpha = 0;
				m_spriteOldDiamonds.Alpha = 0;
				m_textOldDiamonds.Alpha = 0;
			}

			m_spriteUnlockNow.Alpha = bPriceDiscounted ? 0 : 1;


			m_btnBuyWithGold.Price = nPriceGold;
			m_btnBuyWithDiamonds.Price = nPriceDiamonds;
			m_textNextUpgradeTitle.Value = SharedState.Texts.GetText("Locked");
			m_textNextUpgradeTitle.ResizeToFitTextFixNoStretch();
			ShowBuyButtonsAndPrice();
		}
		else if (SelectedStatNum == -1)
		{
			m_spriteNextUpgrade.Alpha = 0;
			HideBuyButtonsAndPrice();
			m_textNextUpgradeTitle.Alpha = 0;
			m_spriteUnlockNow.Alpha = 0;
		}
		else
		{
			// A stat is selected: the big icon, title and prices refer to the next level, or to
			// the current one at level 5.
			int nNextUpgradeIconNum;

			if (m_selectedItemStat.Level < 5)
			{
				// Big icons run five per stat type, e.g. type 2 at level 3 uses icon 13; at level
				// 5 the last icon of the type, 14, is used.
				nNextUpgradeIconNum = (int)m_selectedItemStat.Type * 5 + m_selectedItemStat.Level;
				UpdateLvlRequirement(m_selectedItemUpgrades.GetStatLvlRequirement(m_selectedItemStat.Type, m_selectedItemStat.Level));

                int nPriceGold = m_selectedItemUpgrades.GetStatPriceGold(m_selectedItemStat.Type, m_selectedItemStat.Level);
                int nPriceDiamonds = m_selectedItemUpgrades.GetStatPriceDiamonds(m_selectedItemStat.Type, m_selectedItemStat.Level);
                int nDiscountedGoldPrice = nPriceGold;
                int nDiscountedDiamondsPrice = nPriceDiamonds;

                if (m_shopOffer != null)
                {
                    nDiscountedGoldPrice = m_shopOffer.GetDiscountedGoldPrice(nPriceGold);
                    nDiscountedDiamondsPrice = m_shopOffer.GetDiscountedDiamondsPrice(nPriceDiamonds);
                }
                if (nPriceGold != nDiscountedGoldPrice)
                {
                    m_spriteCrossGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
                    m_spriteOldGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
                    m_textOldGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
                    m_textOldGold.Value = nPriceGold.ToString();
                    m_textOldGold.ResizeToFitTextFixNoStretch();
                    nPriceGold = nDiscountedGoldPrice;
                }
                else
                {
                    m_spriteCrossGold.Alpha = 0;
                    m_spriteOldGold.Alpha = 0;
                    m_textOldGold.Alpha = 0;
                }

                if (nPriceDiamonds != nDiscountedDiamondsPrice)
                {
                    m_spriteCrossDiamonds.Alpha = 1;
                    m_spriteOldDiamonds.Alpha = 1;
                    m_textOldDiamonds.Alpha = 1;
                    m_textOldDiamonds.Value = nPriceDiamonds.ToString();
                    m_textOldDiamonds.ResizeToFitTextFixNoStretch();
                    nPriceDiamonds = nDiscountedDiamondsPrice;
                }
                else
                {
                    m_spriteCrossDiamonds.Alpha = 0;
                    m_spriteOldDiamonds.Alpha = 0;
                    m_textOldDiamonds.Alpha = 0;
                }

                m_btnBuyWithGold.Price = nPriceGold;
                m_btnBuyWithDiamonds.Price = nPriceDiamonds;
                // The stat title is a format string; the level about to be bought (current + 1)
                // fills {0}.
                m_textNextUpgradeTitle.Value = string.Format(m_selectedItemUpgrades.StatTitles[SelectedStatNum], m_selectedItemStat.Level + 1);
			}
			else
			{
				nNextUpgradeIconNum = (int)m_selectedItemStat.Type * 5 + m_selectedItemStat.Level - 1;
				m_textNextUpgradeTitle.Value = m_selectedItemUpgrades.StatNames[SelectedStatNum];
				HideLvlRequirements();
			}

			m_textNextUpgradeTitle.ResizeToFitTextFixNoStretch();

			FixedPoint fMaxNextUpgradeNameWidth = 240 * Stage.FixNoStretch;
			m_textNextUpgradeTitle.Width = MathFixed.Min(m_textNextUpgradeTitle.Width, fMaxNextUpgradeNameWidth);

			m_spriteNextUpgrade.Texture = m_texBigUpgradeIcons[nNextUpgradeIconNum];
			m_spriteNextUpgrade.ResizeToTextureFixNoStretch();
			m_textNextUpgradeDescription.SetText(GetUpgradeDescription());

			m_spriteUnlockNow.Alpha = 0;
		}

		// The offer is looked up only when the selected item changes; offers whose TimeValidUntil
		// has passed are treated as none.
		if (m_ePreviousSelectedItem != m_eSelectedItem)
		{
			m_shopOffer = SharedState.ShopOffers.GetShopOffer(m_eSelectedItem);
			if (m_shopOffer != null && m_shopOffer.TimeValidUntil > DateTime.Now)
			{
				m_spriteShopOfferBanner.Alpha = 1;
				m_textShopOfferTimer.Alpha = 1;
				m_textShopOfferDiscount.Alpha = 1;
				m_spriteShopOfferCurrency.Texture = m_commonElements.m_texCurrency[(int)m_shopOffer.GetCurrencyPic()];
				m_spriteShopOfferCurrency.ResizeToTextureFix();
				// An offer on all currencies shows no currency icon in the banner.
				m_spriteShopOfferCurrency.Alpha = m_shopOffer.Currency == EShopOfferCurrency.All ? 0: 1;
			}
			else
			{
				m_shopOffer = null;
				m_spriteShopOfferBanner.Alpha = 0;
				m_textShopOfferTimer.Alpha = 0;
				m_textShopOfferDiscount.Alpha = 0;
				m_spriteShopOfferCurrency.Alpha = 0;
			}
		}
		m_ePreviousSelectedItem = m_eSelectedItem;

		UpdatePanelPositions();
	}

	void HideLvlRequirements()
	{
		m_textLvlRequirementNumber.Alpha = (0);
		m_spriteStarsReq.Alpha = (0);
	}

	void ShowLvlRequirements(int nLvlRequirement)
	{
		m_textLvlRequirementNumber.Alpha = (1);
		m_textLvlRequirementNumber.Value = nLvlRequirement.ToString();
		m_textLvlRequirementNumber.ResizeToFitTextFixNoStretch();

		m_spriteStarsReq.Alpha = 1;
	}

	/// <summary>
	/// Shows the star badge and disables the gold button when the player has fewer stars than
	/// required; otherwise hides the badge and enables it.
	/// </summary>
	void UpdateLvlRequirement(int nLvlRequirement)
	{
		if (SharedState.PlayerStars.Get() >= nLvlRequirement)
		{
			HideLvlRequirements();
			m_btnBuyWithGold.Enabled = true;
		}
		else
		{
			ShowLvlRequirements(nLvlRequirement);
			m_btnBuyWithGold.Enabled = false;
		}
	}

	/// <summary>
	/// Brings m_bSelectedItemLocked in line with the item's availability; for an available item
	/// this also selects stat 0 and repaints.
	/// </summary>
	void UpdateBuyButton()
	{
		if (SelectedItemData.Available)
		{
			UnlockItem();
		}
		else
		{
			LockItem();
		}
	}

	/// <summary>
	/// Publishes the logged unlocks and upgrades through m_game.OpenGraph when the server allows
	/// publishing; if not, they are dropped on the next show.
	/// </summary>
	void PostOpenGraph()
	{
		if (m_game.MainServerCommunications.CanPublishOnFacebook())
		{
			foreach (EMarketplaceItem eItem in m_eUnlockedItems)
			{
				m_game.OpenGraph.PostUnlockedItem(eItem, SharedState);
			}

			foreach (OpenGraphItemUpgrade itemUpgrade in m_openGraphItemUpgrades)
			{
				m_game.OpenGraph.PostUpgradedItems(itemUpgrade, SharedState);
			}
		}
	}

	/// <summary>
	/// Moves the four click areas onto the current row centres; called each frame, so clicks track
	/// the panel as it moves.
	/// </summary>
	void UpdateSelectableRectangles()
	{
		for (int nStatNum = 0; nStatNum < 4; nStatNum++)
		{
			FixedVector2 vUpgradeBarCenterPos = GetUpgradeBarCenterPos(nStatNum);
			m_rectUpgradeAreas[nStatNum].center = vUpgradeBarCenterPos;
		}
	}

	/// <summary>
	/// Maps an item to its picture; both sides share slots 0 to 8 and use slots from 9 up for
	/// locked variants. Items not listed get null.
	/// </summary>
	public static FastTexture GetItemMainTexture(FastTexture[] texItemPics, EMarketplaceItem eItem, bool bLocked)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Building_Castle: return texItemPics[0];
			case EMarketplaceItem.Building_Cottage: return texItemPics[1];
			case EMarketplaceItem.Building_Temple: return bLocked ? texItemPics[9] : texItemPics[2];
			case EMarketplaceItem.Building_GuardTower: return texItemPics[3];
			case EMarketplaceItem.Building_CannonTower: return bLocked ? texItemPics[10] : texItemPics[4];
			case EMarketplaceItem.Warrior_Mercenary: return texItemPics[5];
			case EMarketplaceItem.Warrior_Knight: return bLocked ? texItemPics[11] : texItemPics[6];
			case EMarketplaceItem.Warrior_Paladin: return bLocked ? texItemPics[12] : texItemPics[7];
			case EMarketplaceItem.Warrior_ChiefPaladin: return texItemPics[8];

			case EMarketplaceItem.Building_MainCamp: return bLocked ? texItemPics[9] : texItemPics[0];
			case EMarketplaceItem.Building_Butchery: return bLocked ? texItemPics[10] : texItemPics[1];
			case EMarketplaceItem.Building_Trap: return bLocked ? texItemPics[11] : texItemPics[2];
			case EMarketplaceItem.Building_ScoutTower: return texItemPics[3];
			case EMarketplaceItem.Building_PoisonTower: return bLocked ? texItemPics[12] : texItemPics[4];
			case EMarketplaceItem.Warrior_Goblin: return texItemPics[5];
			case EMarketplaceItem.Warrior_Orc: return bLocked ? texItemPics[13] : texItemPics[6];
			case EMarketplaceItem.Warrior_Mutant: return bLocked ? texItemPics[14] : texItemPics[7];
			case EMarketplaceItem.Warrior_SuperMutant: return texItemPics[8];
			default: return null;
		}
	}

	/// <summary>
	/// Applies the current selection every frame: click areas, item picture, highlight and title
	/// visibility, and on an item change loads its upgrade table and repaints.
	/// </summary>
	void UpdateSelectedItem()
	{
		UpdateSelectableRectangles();

		// The enum value serves as the change check against m_nSelectedItemNum.
		int nSelectedItemNum = (int)SelectedItemData.MarketItem;
		m_spriteItem.Texture = GetItemMainTexture(m_texItemPics, SelectedItemData.MarketItem, m_bSelectedItemLocked);
		m_spriteItem.ResizeToTextureFixNoStretch();

		//positioning upgrade descriptions and selection
		if (!SelectedItemData.Available)
		{
			ShowBuyButtonsAndPrice();

			if (m_selectedItemUpgrades != null)
			{
				UpdateLvlRequirement(m_selectedItemUpgrades.UnlockStarRequirement);
			}
		}
		else if (SelectedStatNum != -1)
		{
			m_selectedItemStat = SelectedItemData.GetStat(SelectedStatNum);

			// The highlight centres on the selected row's click area, which was just recentred
			// above.
			m_spriteUpgradeSelection.CenterPos = m_rectUpgradeAreas[SelectedStatNum].center;
			m_spriteUpgradeSelection.Alpha = 1;
			m_textNextUpgradeTitle.Alpha = 1;
			m_spriteNextUpgrade.Alpha = 1;
		}
		else
		{
			m_selectedItemStat = null;

			m_spriteUpgradeSelection.Alpha = 0;
			m_textNextUpgradeTitle.Alpha = 0;
			m_spriteNextUpgrade.Alpha = 0;
			HideLvlRequirements();
			m_textNextUpgradeDescription.SetText(GetUpgradeDescription());
		}

		//updating upgrade values
		if (nSelectedItemNum != m_nSelectedItemNum)
		{
			UpgradableItemData itemData = (UpgradableItemData)m_itemManager.GetItemData(SelectedItemData.MarketItem);

			m_selectedItemUpgrades = itemData.Upgrades;
			m_nSelectedItemNum = nSelectedItemNum;

			UpdateUpgrades();
			UpdateBuyButton();
			Title = m_selectedItemUpgrades.Name;
			m_textNextUpgradeDescription.SetText(GetUpgradeDescription());
		}

		// Buttons hide for an unlocked item with no stat selected or a stat at level 5, where
		// there is nothing to buy.
		if (SelectedItemData.Available && (m_selectedItemStat == null || m_selectedItemStat.Level >= 5))
		{
			HideBuyButtonsAndPrice();
		}
		else
		{
			ShowBuyButtonsAndPrice();
		}
	}

	/// <summary>
	/// Fixes this shop to another panel at an offset; the navigation dots are destroyed and
	/// ShopNavigation becomes null, which later code checks for.
	/// </summary>
	public void LockToMasterPanel(Panel masterPanel, FixedVector2 vLockOffset)
	{
		m_masterPanel = masterPanel;
		m_vLockOffset = vLockOffset;

		ShopNavigation.DestroyDots();
		ShopNavigation = null;
	}

	private void UpdateSpecialOfferTimer(FixedPoint fDeltaTime)
	{
		// Negative once the offer has expired.
		var remainingTime = m_shopOffer.TimeValidUntil - DateTime.Now;
		// While the panel is at least partly shown, the banner is rebuilt and resized around its
		// contents each frame; when fully hidden it is hidden, and an expired offer is dropped.
		if (!m_visibilityPhase.IsAtMin())
		{
			m_spriteShopOfferBanner.CenterPos = CenterPos + new FixedVector2(0, -SpritePanelBackground.Height / 2 + 15 * Stage.FixY);
			m_textShopOfferDiscount.Value = "-" + m_shopOffer.PercentDiscount + "%";
			m_textShopOfferDiscount.ResizeToFitTextFix();
			m_spriteShopOfferBanner.Alpha = 1;
			m_textShopOfferTimerUpdater.Update(remainingTime, fDeltaTime);
			m_textShopOfferTimer.ResizeToFitTextFix();
			m_spriteShopOfferCurrency.Alpha = m_shopOffer.Currency == EShopOfferCurrency.All ? 0 : 1;
			m_textShopOfferDiscount.Alpha = 1;

			// Banner width is two borders, discount, one border, optional currency icon plus a
			// border, timer, two borders; contents are placed left to right from its left edge.
			FixedPoint fBorderWidth = 15f * Stage.FixX;
			FixedPoint fCurrencyPicWidth = m_spriteShopOfferCurrency.Alpha == 0 ? 0 : m_spriteShopOfferCurrency.Width * m_spriteShopOfferCurrency.Scale;
			FixedPoint fDiscountWidth = m_textShopOfferDiscount.Width * m_textShopOfferDiscount.Scale;

			FixedPoint fTimerWidth = m_textShopOfferTimer.Width * m_textShopOfferTimer.Scale;

			if (fCurrencyPicWidth == 0)
			{
				m_spriteShopOfferBanner.Width = fBorderWidth * 2 + fDiscountWidth + fBorderWidth + fTimerWidth + fBorderWidth * 2;
				FixedPoint fSpriteHalfWidth = m_spriteShopOfferBanner.Width / 2;

				m_textShopOfferDiscount.CenterPos = m_spriteShopOfferBanner.CenterPos
													+ new FixedVector2(-fSpriteHalfWidth + fBorderWidth * 2 + fDiscountWidth / 2, 2f * Stage.FixY);
				m_textShopOfferTimer.CenterPos = m_textShopOfferDiscount.CenterPos
												 + new FixedVector2(fDiscountWidth / 2 + fBorderWidth + fTimerWidth / 2, 0);
			}
			else
			{
				m_spriteShopOfferBanner.Width = fBorderWidth * 2 + fDiscountWidth + fBorderWidth + fCurrencyPicWidth + fBorderWidth + fTimerWidth + fBorderWidth * 2;
				FixedPoint fSpriteHalfWidth = m_spriteShopOfferBanner.Width / 2;

				m_textShopOfferDiscount.CenterPos = m_spriteShopOfferBanner.CenterPos
													+ new FixedVector2(-fSpriteHalfWidth + fBorderWidth * 2 + fDiscountWidth / 2, 2f * Stage.FixY);
				m_spriteShopOfferCurrency.CenterPos = m_textShopOfferDiscount.CenterPos
														+ new FixedVector2(fDiscountWidth / 2 + fCurrencyPicWidth / 2, -2f * Stage.FixY);
				m_textShopOfferTimer.CenterPos = m_spriteShopOfferCurrency.CenterPos
													+ new FixedVector2(fCurrencyPicWidth / 2 + fBorderWidth + fTimerWidth / 2, 2f * Stage.FixY);
			}
		}
		else
		{
			if (remainingTime.TotalMilliseconds < 0.0)
			{
				m_shopOffer = null;
			}
			m_spriteShopOfferBanner.Alpha = 0;
			m_textShopOfferTimer.Alpha = 0;
			m_spriteShopOfferCurrency.Alpha = 0;
			m_textShopOfferDiscount.Alpha = 0;
		}
	}

	/// <summary>
	/// Per frame: follow the master panel or read input, run the base panel update, refresh the
	/// offer banner, then apply the selection before the layout in UpdatePanel.
	/// </summary>
	public override void Update(FixedPoint fDeltaTime)
	{
		if (m_masterPanel != null)
		{
			// A locked shop is driven only by the master panel's position and gets no input of its
			// own.
			OffscreenState = Panel.EOffscreenState.CustomPos;
			CustomPanelPos = m_masterPanel.CenterPos + m_vLockOffset;
		}
		else if (Visible)
		{
			ShopInput.Update(fDeltaTime);
		}

		base.Update(fDeltaTime);

		if (m_shopOffer != null)
		{
			UpdateSpecialOfferTimer(fDeltaTime);
		}

		// Selection runs before UpdatePanel so the layout uses this frame's item and stat.
		UpdateSelectedItem();
		UpdatePanel();

		m_lockedEntitiesManager.Update();
	}
}
