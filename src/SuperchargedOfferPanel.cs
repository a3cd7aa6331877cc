/*
 * Builds a panel that offers one upgradable marketplace item for diamonds. It shows the item's
 * picture, a description, and four stat rows, each with an icon, a name and five level bars. The
 * constructor creates every sprite and text once through SetupPanel. The SelectedItem setter and
 * each Update reload the item data through UpdateSelectedItem, which rebuilds the stat rows with
 * UpdateUpgrades only when the item number changes. UpdatePanel then aligns the background to
 * pixels once. On every frame it places every element relative to the background, so everything
 * follows the panel wherever it is drawn.
 */
using System.Collections.Generic;

[System.Reflection.ObfuscationAttribute(ApplyToMembers = false)]
public class SuperchargedOfferPanel : Panel
{
	public ButtonWithPrice BtnBuyWithDiamonds { get; private set; }

	private readonly Stage m_stage;
	private Sprite2D m_spriteItem;
	private Sprite2D m_spriteMax;
	private Sprite2D[] m_spriteUpgrades;
	private Sprite2D[,] m_spriteUpgradeBars; //[stat #, bar #]
	private Text[] m_textUpgrades;
	private InfoText m_textDescription;
	private readonly AngelFont m_fontMain;
	private readonly AngelFont m_fontSmall;
	private readonly FastTexture[] m_texCurrency;
	private readonly FastTexture[] m_texShopTextures;
	private readonly FastTexture[] m_texSmallUpgradeIcons;
	private readonly FastTexture[] m_texItemPics;
	private readonly ItemDataManager m_itemManager;
	private ItemUpgrade m_selectedItemUpgrades;
	private UpgradableItemData m_selectedItemData;
	/// <summary>
	/// Number of the item whose upgrades are loaded into the stat rows; UpdateSelectedItem compares
	/// against it so the rows are rebuilt on a change rather than every frame.
	/// </summary>
	private int m_nSelectedItemNum = -1;
	private EMarketplaceItem m_eSelectedItem = EMarketplaceItem.Unknown;
	/// <summary>
	/// Set by the first UpdatePanel call so the pixel alignment and initial stat refresh run once.
	/// </summary>
	private bool m_bPostUpdateDone = false;
	/// <summary>
	/// Scaled width of one level bar, measured once in SetupPanel from the bar texture at index 1
	/// and reused for every row's layout.
	/// </summary>
	private FixedPoint m_fBarWidth;

	public EMarketplaceItem SelectedItem
	{
		get
		{
			return m_eSelectedItem;
		}
		set
		{
			m_eSelectedItem = value;
			// The explicit cast requires the item data for this item to be an UpgradableItemData,
			// or it throws InvalidCastException.
			m_selectedItemData = (UpgradableItemData)m_stage.Game.SharedState.ItemManager.GetItemData( m_eSelectedItem );
			UpdateSelectedItem();
		}
	}


	/// <summary>
	/// Stores only the item enum; the item data and upgrades are filled in when SelectedItem is
	/// assigned. The hidden position doubles the visible x at the same y, e.g. 590*FixX visible
	/// becomes 1180*FixX hidden, so the panel moves horizontally between them.
	/// </summary>
	public SuperchargedOfferPanel( Stage stage, CommonElements commonElements, int nDepth, ShopElements shopElements, EMarketplaceItem eSelectedItem ) :
		base( stage, commonElements, (FixedPoint)370 * Stage.FixNoStretch, (FixedPoint)350 * Stage.FixNoStretch, " ", commonElements.m_texBtnX, nDepth )
	{
		m_itemManager = stage.Game.SharedState.ItemManager;
		m_stage = stage;
		m_texCurrency = commonElements.m_texCurrency;
		m_texShopTextures = shopElements.m_texShopTextures;
		m_texSmallUpgradeIcons = shopElements.m_texSmallUpgradeIcons;
		m_texItemPics = shopElements.m_texShopItemPics;

		m_fontMain = commonElements.FontMain;
		m_fontSmall = commonElements.FontSmall;

		m_eSelectedItem = eSelectedItem;
		
		// Children are drawn from nDepth + 2 up: the item picture at that depth and all other
		// sprites and texts one above it.
		SetupPanel( stage, commonElements, nDepth + 2 );

		VisiblePanelPos = GetOriginalCenterPos();
		HiddenPanelPos = new FixedVector2( VisiblePanelPos.x * 2, VisiblePanelPos.y );
	}

	private void SetupPanel( Stage stage, CommonElements commonElements, int nDepth )
	{
		World world = stage.Game.World;

		// Four stat rows of five bars each; every loop below uses these same counts.
		m_spriteUpgradeBars = new Sprite2D[4, 5];
		m_spriteUpgrades = new Sprite2D[4];
		m_textUpgrades = new Text[4];

		for ( int nStat = 0; nStat < 4; nStat++ )
		{
			m_spriteUpgrades[nStat] = world.Sprites.Create();
			m_spriteUpgrades[nStat].Texture = m_texSmallUpgradeIcons[0];
			m_spriteUpgrades[nStat].ResizeToTextureFixNoStretch();
			m_spriteUpgrades[nStat].Depth = nDepth + 1;

			m_textUpgrades[nStat] = world.Texts.Create();
			m_textUpgrades[nStat].Font = m_fontSmall;
			m_textUpgrades[nStat].Depth = nDepth + 1;
			m_textUpgrades[nStat].Scale = (FixedPoint)0.75f;
			m_textUpgrades[nStat].Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
			m_textUpgrades[nStat].Value = string.Empty;
			m_textUpgrades[nStat].ResizeToFitTextFixNoStretch();

			for ( int i = 0; i < 5; i++ )
			{
				m_spriteUpgradeBars[nStat, i] = world.Sprites.Create();
				m_spriteUpgradeBars[nStat, i].Texture = m_texShopTextures[1];
				m_spriteUpgradeBars[nStat, i].ResizeToTextureFixNoStretch();
				m_spriteUpgradeBars[nStat, i].Depth = nDepth + 1;
			}
		}

		m_fBarWidth = m_spriteUpgradeBars[0, 0].Width * m_spriteUpgradeBars[0, 0].Scale;

		m_spriteItem = world.Sprites.Create();
		m_spriteItem.Texture = m_texItemPics[0];
		m_spriteItem.ResizeToTextureFixNoStretch();
		m_spriteItem.Depth = nDepth;
		m_spriteItem.Scale = (FixedPoint)0.8f;

		m_spriteMax = world.Sprites.Create();
		m_spriteMax.Texture = m_texShopTextures[16];
		m_spriteMax.ResizeToTextureFixNoStretch();
		m_spriteMax.Depth = nDepth + 1;

		// The description box is as wide as the background minus 30 units and half its height.
		m_textDescription = new InfoText( world, m_fontSmall, (FixedPoint)0.8f, nDepth + 1, EHorizontalAlignment.Center );
		m_textDescription.SetText( SpritePanelBackground.CenterPos, new FixedVector2( SpritePanelBackground.Width - 30 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 ),
									m_stage.Game.SharedState.Texts.GetText( "TryMaxUpgradesForOneBattle" ) );
		m_textDescription.SetColour( Global.Consts.UI.FontColour.OrderMenuInfoTextColour );
		m_textDescription.RowSpacingMult = (FixedPoint)1f;
		m_textDescription.SetAlpha( 1f );

		// The buy button is created here but its price is only set in UpdateUpgrades.
		BtnBuyWithDiamonds = new ButtonWithPrice( world, RelatedButtons, commonElements.m_texBtnEmpty[4], m_texCurrency[0], m_fontMain, Global.Consts.UI.FontColour.OrderDiamondsCurrency, (FixedPoint)0.8f, nDepth );
	}

	private FixedVector2 GetOriginalCenterPos()
	{
		return new FixedVector2( (FixedPoint)590 * Stage.FixX, (FixedPoint)260 * Stage.FixY );
	}


	protected override void OnVisibilityChanged()
	{
		UpdateUpgrades();
	}

	private FixedVector2 GetUpgradeBarCenterPos( int nStatNum )
	{
		// Rows are spaced at 1/7.5 of the background height. For height H, stat 0 sits at
		// H/7.5*1.35 - H/2 = -0.32H and stat 3 at H/7.5*4.35 - H/2 = +0.08H. The anchor is then
		// moved 30 units right and 10 up.
		FixedPoint panelDistanceBetweenStats = SpritePanelBackground.Height / 7.5f;
		FixedPoint fUpgradeYOffsetFromCenter = panelDistanceBetweenStats * (nStatNum + 1.35f) - SpritePanelBackground.Height / 2;
		FixedVector2 anchorPoint = SpritePanelBackground.CenterPos + new FixedVector2( 30 * Stage.FixNoStretch, fUpgradeYOffsetFromCenter - 10 * Stage.FixNoStretch );
		return anchorPoint;
	}

	private void UpdatePanelPositions()
	{
		// Centers the buy button on the bottom edge of the background.
		BtnBuyWithDiamonds.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2( (FixedPoint)0, SpritePanelBackground.Height / 2 + 0 * Stage.FixNoStretch );
		m_spriteItem.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2( -85 * Stage.FixNoStretch, -60 * Stage.FixNoStretch );
		// Its left edge lands at -W/2 - 20, 20 units past the background's left edge.
		m_spriteMax.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2( -SpritePanelBackground.Width * (FixedPoint)0.5f + m_spriteMax.Width * (FixedPoint)0.5f - 20 * Stage.FixNoStretch, 35 * Stage.FixNoStretch );

		m_textDescription.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2( (FixedPoint)0, 100 * Stage.FixNoStretch );

		for ( int nStat = 0; nStat < 4; nStat++ )
		{
			FixedPoint fIconWidth = m_spriteUpgrades[nStat].Width * m_spriteUpgrades[nStat].Scale;
			FixedPoint fBarSpacing = 2.5f * Stage.FixNoStretch;
			FixedPoint fIconSpacing = 3 * Stage.FixNoStretch;
			FixedPoint fTextWidth = m_textUpgrades[nStat].Width * m_textUpgrades[nStat].Scale;
			// One row spans five bars plus four gaps.
			FixedPoint fTotalBarWidth = m_fBarWidth * 5 + fBarSpacing * 4;
			FixedVector2 vAnchorPoint = GetUpgradeBarCenterPos( nStat );

			// The text's left edge sits at anchor + iconWidth/2 + iconSpacing, just right of the
			// icon.
			m_textUpgrades[nStat].CenterPos = vAnchorPoint + new FixedVector2( fTextWidth / 2 + fIconWidth / 2 + fIconSpacing, -4 * Stage.FixNoStretch );
			m_spriteUpgrades[nStat].CenterPos = vAnchorPoint + new FixedVector2( -10 * Stage.FixNoStretch, -10 * Stage.FixNoStretch );

			for ( int i = 0; i < 5; i++ )
			{
				// The first term centers the row on the anchor, and the icon width plus spacing
				// shift it right. Example with bar width 10 and gap 2.5: the row is 60 wide, so
				// bar 0 sits at -25 and bar 4 at -25 + 4*12.5 = +25 before the shift.
				m_spriteUpgradeBars[nStat, i].CenterPos = vAnchorPoint + new FixedVector2( ( m_fBarWidth - fTotalBarWidth ) / 2 + fIconWidth + fIconSpacing + i * (m_fBarWidth + fBarSpacing), 11 * Stage.FixNoStretch );
			}
		}
	}

	//make all calcs once on first update cycle, then do consts to allow repositioning in-game
	private void UpdatePanel()
	{
		if ( !m_bPostUpdateDone )
		{
			SpritePanelBackground.AllignPositionToPixels();
			m_bPostUpdateDone = true;
			// Runs the stat refresh once here so the rows are filled even if visibility never
			// changed.
			UpdateUpgrades();
		}
		// Recomputed every call from the background's current center, so moving the panel moves
		// all children.
		UpdatePanelPositions();
	}

	private void ShowBuyButtonsAndPrice()
	{
		BtnBuyWithDiamonds.Visible = true;
	}

	private void UpdateUpgrades()
	{
		//find biggest text width
		FixedPoint fMaxTextWidth = 0;
		for ( int nStat = 0; nStat < 4; nStat++ )
		{
			// Bars with index below the level get texture 2 and the rest texture 17. A level of 5
			// or more fills all five bars; 0 or less fills none.
			int nLevel = m_selectedItemData.GetStat( nStat ).Level;

			m_textUpgrades[nStat].Value = m_selectedItemUpgrades.StatNames[nStat];
			// The stat type enum value is used directly as the icon index.
			m_spriteUpgrades[nStat].Texture = m_texSmallUpgradeIcons[(int)m_selectedItemUpgrades.StatTypes[nStat]];
			m_spriteUpgrades[nStat].ResizeToTextureFixNoStretch();

			for ( int i = 0; i < 5; i++ )
			{
				if ( i < nLevel )
				{
					m_spriteUpgradeBars[nStat, i].Texture = m_texShopTextures[2];
					m_spriteUpgradeBars[nStat, i].ResizeToTextureFixNoStretch();
				}
				else
				{
					m_spriteUpgradeBars[nStat, i].Texture = m_texShopTextures[17];
					m_spriteUpgradeBars[nStat, i].ResizeToTextureFixNoStretch();
				}
			}

			m_textUpgrades[nStat].Alpha = 1;
			m_spriteUpgrades[nStat].Alpha = 1;
			for ( int i = 0; i < 5; i++ )
			{
				m_spriteUpgradeBars[nStat, i].Alpha = 1;
			}

			m_textUpgrades[nStat].ResizeToFitTextFixNoStretch();
			// The widest row uses the unscaled Width, before any shrinking.
			fMaxTextWidth = MathFixed.Max( fMaxTextWidth, m_textUpgrades[nStat].Width );
		}

		//shrink wider texts so they stay aligned
		FixedPoint fMaxWidth = 150 * Stage.FixNoStretch;
		// Every row is shrunk by the same factor so the rows stay proportional. Example: a widest
		// text of 200 against a 150 limit gives 0.75 for all four.
		if ( fMaxTextWidth > fMaxWidth )
		{
			FixedPoint fScaleMult = fMaxWidth / fMaxTextWidth;
			for ( int nStat = 0; nStat < 4; nStat++ )
			{
				m_textUpgrades[nStat].Width *= fScaleMult;
			}
		}

		//button and pos
		BtnBuyWithDiamonds.Price = Global.Consts.SuperOfferPanel.PriceDiamonds;
		ShowBuyButtonsAndPrice();
		UpdatePanelPositions();
	}

	private void UpdateSelectedItem()
	{
		// The enum value as an int, kept for change detection against m_nSelectedItemNum.
		int nSelectedItemNum = (int)m_selectedItemData.MarketItem;

		m_spriteItem.Texture = Shop.GetItemMainTexture( m_texItemPics, m_selectedItemData.MarketItem, false );
		m_spriteItem.ResizeToTextureFixNoStretch();

		if ( !m_selectedItemData.Available )
		{
			ShowBuyButtonsAndPrice();
		}

		if ( nSelectedItemNum != m_nSelectedItemNum ) //different item or first update
		{
			UpgradableItemData itemData = (UpgradableItemData)m_itemManager.GetItemData( m_selectedItemData.MarketItem );
			m_selectedItemUpgrades = itemData.Upgrades;
			m_nSelectedItemNum = nSelectedItemNum;

			UpdateUpgrades();

			// The panel title comes from the upgrade set's name.
			Title = m_selectedItemUpgrades.Name;
		}

		ShowBuyButtonsAndPrice();
	}

	/// <summary>
	/// Fades every element this panel owns, plus the base panel's title and close button, to one
	/// alpha.
	/// </summary>
	public void SetAlpha( FixedPoint fAlpha )
	{
		m_spriteItem.Alpha = fAlpha;
		m_spriteMax.Alpha = fAlpha;
		SpritePanelBackground.Alpha = fAlpha;
		m_spriteTitleBackground.Alpha = fAlpha;
		SetEntityAlphas( m_spriteUpgradeBars, fAlpha );
		SetEntityAlphas( m_spriteUpgrades, fAlpha );
		m_textDescription.SetAlpha( fAlpha );
		m_textTitle.Alpha = fAlpha;
		SetEntityAlphas( m_textUpgrades, fAlpha );
		BtnBuyWithDiamonds.Button.SetAlphaForAllStates( fAlpha );
		BtnClose.SetAlphaForAllStates( fAlpha );
	}

	/// <summary>
	/// Takes a non-generic IEnumerable so both the 1-D and 2-D arrays fit. A foreach over the 2-D
	/// bar array visits every bar, and each element is cast to Entity2D.
	/// </summary>
	private void SetEntityAlphas( System.Collections.IEnumerable entities, FixedPoint fAlpha )
	{
		foreach ( Entity2D entity in entities )
		{
			entity.Alpha = fAlpha;
		}
	}

	public override void Update( FixedPoint fDeltaTime )
	{
		base.Update( fDeltaTime );
		// The item is refreshed before the layout pass so positions use the current textures and
		// text widths.
		UpdateSelectedItem();
		UpdatePanel();
		m_lockedEntitiesManager.Update();
	}
}
