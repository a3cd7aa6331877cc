/*
 * Lays out three rows of upgrade buttons, for spells, warriors and buildings, under heading texts.
 * Each row holds the marketplace items of that category for the current side. A click on any
 * button is forwarded as MarketplaceItemSelected with its category and item. Buttons keep fixed
 * offsets from the panel center that are applied on each Update, so headings and buttons follow
 * the panel between its hidden and visible positions.
 */
using System;
using System.Collections.Generic;

public class UpgradesPanel : Panel
{
	private readonly Text m_textSpells;
	private readonly Text m_textWarriors;
	private readonly Text m_textBuildings;
	private readonly List<UpgradeButton> m_upgradeButtons;

	public event Action<EMarketplaceItemCategory, EMarketplaceItem> MarketplaceItemSelected;

	public UpgradesPanel( Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelsElements, FastTexture texBtnClose, int nDepth ) : base( stage, commonElements,
		(FixedPoint)680 * Stage.FixNoStretch, (FixedPoint)350 * Stage.FixNoStretch, "Upgrades", texBtnClose, nDepth )
	{
		m_textSpells = World.Texts.Create();
		m_textSpells.Font = commonElements.FontSmall;
		m_textSpells.Value = "Spells";
		m_textSpells.ResizeToFitTextFixNoStretch();
		m_textSpells.Depth = nDepth + 2;
		m_textSpells.Scale = 0.8f;
		// The Order side gets the OrderMoney colour; any other side gets the Chaos info colour.
		m_textSpells.Colour = SharedState.Side != ESide.Order ? Global.Consts.UI.FontColour.ChaosMenuInfoTextColour : Global.Consts.UI.FontColour.OrderMoney;

		m_textWarriors = World.Texts.Create();
		m_textWarriors.Font = commonElements.FontSmall;
		m_textWarriors.Value = "Warriors";
		m_textWarriors.ResizeToFitTextFixNoStretch();
		m_textWarriors.Depth = nDepth + 2;
		m_textWarriors.Scale = 0.8f;
		m_textWarriors.Colour = SharedState.Side != ESide.Order ? Global.Consts.UI.FontColour.ChaosMenuInfoTextColour : Global.Consts.UI.FontColour.OrderMoney;

		m_textBuildings = World.Texts.Create();
		m_textBuildings.Font = commonElements.FontSmall;
		m_textBuildings.Value = "Buildings";
		m_textBuildings.ResizeToFitTextFixNoStretch();
		m_textBuildings.Depth = nDepth + 2;
		m_textBuildings.Scale = 0.8f;
		m_textBuildings.Colour = SharedState.Side != ESide.Order ? Global.Consts.UI.FontColour.ChaosMenuInfoTextColour : Global.Consts.UI.FontColour.OrderMoney;

		m_upgradeButtons = new List<UpgradeButton>();

		FastTexture texIcon = sharedPanelsElements.m_texCurrencyBarPics[2]; //lightning bolt thing

		// Rows sit 100 units apart at -90, 10 and 110. Each heading in Update is 45 units above
		// its row.
		AddUpgradeButtons( texIcon, nDepth + 1, -90 * Stage.FixNoStretch, EMarketplaceItemCategory.Spells );
		AddUpgradeButtons( texIcon, nDepth + 1, 10 * Stage.FixNoStretch, EMarketplaceItemCategory.Warriors );
		AddUpgradeButtons( texIcon, nDepth + 1, 110 * Stage.FixNoStretch, EMarketplaceItemCategory.Buildings );

		HiddenPanelPos = new FixedVector2( Stage.ScreenWidth / 2, (FixedPoint)(1.5*Stage.ScreenHeight) );
		VisiblePanelPos = new FixedVector2( Stage.ScreenWidth / 2, 260 * Stage.FixY );
	}

	private void AddUpgradeButtons( FastTexture texIcon, int nDepth, FixedPoint fY, EMarketplaceItemCategory eMarketplaceItemCategory )
	{
		EMarketplaceItem[] arrMarketplaceItems = MarketplaceItems.GetByCategory( eMarketplaceItemCategory, SharedState.Side );
		int nMarketplaceItems = arrMarketplaceItems.Length;
		FixedPoint fXOffsetBetweenButtons = 90 * Stage.FixNoStretch;
		// Centers the row on the panel. With three items the offsets sum to 180, so buttons land
		// at -90, 0 and 90; one item sits at 0, and no items adds no buttons.
		FixedPoint fXOffsetSum = fXOffsetBetweenButtons * (nMarketplaceItems - 1);
		FixedPoint fXOffsetMin = -fXOffsetSum / 2;

		for ( int n = 0; n < nMarketplaceItems; ++n )
		{
			FixedPoint fX = fXOffsetMin + n * fXOffsetBetweenButtons;
			UpgradeButton upgradeButton = new UpgradeButton( World, RelatedButtons, new FixedVector2( fX, fY ), texIcon, nDepth, eMarketplaceItemCategory, arrMarketplaceItems[n] );
			// Each button's click is routed through this panel so listeners subscribe only to
			// MarketplaceItemSelected.
			upgradeButton.Clicked += OnUpgradeButtonClicked;
			m_upgradeButtons.Add( upgradeButton );
		}
	}

	private void OnUpgradeButtonClicked( EMarketplaceItemCategory eMarketplaceItemCategory, EMarketplaceItem eMarketplaceItem )
	{
		MarketplaceItemSelected.SafeRaise( eMarketplaceItemCategory, eMarketplaceItem );
	}

	public override void Update( FixedPoint fDeltaTime )
	{
		base.Update( fDeltaTime );

		m_textSpells.CenterPos = CenterPos + new FixedVector2( 0, -135 * Stage.FixNoStretch );
		m_textWarriors.CenterPos = CenterPos + new FixedVector2( 0, -35 * Stage.FixNoStretch );
		m_textBuildings.CenterPos = CenterPos + new FixedVector2( 0, 65 * Stage.FixNoStretch );

		foreach ( UpgradeButton upgradeButton in m_upgradeButtons )
		{
			upgradeButton.Update( CenterPos );
		}
	}

	/// <summary>
	/// Wraps an icon sprite as a main-menu button registered with the panel's related buttons.
	/// Clicked reports the category and item this button was made for.
	/// </summary>
	private class UpgradeButton
	{
		private readonly FixedVector2 m_vOffsetFromParentPanelCenter;
		private readonly Sprite2D m_spriteIcon;
		private readonly EMarketplaceItemCategory m_eMarketplaceItemCategory;
		private readonly EMarketplaceItem m_eMarketplaceItem;

		public UpgradeButton( World world, RelatedButtons relatedButtons, FixedVector2 vOffsetFromParentPanelCenter, FastTexture texIcon, int nDepth, EMarketplaceItemCategory eMarketplaceItemCategory, EMarketplaceItem eMarketplaceItem )
		{
			m_vOffsetFromParentPanelCenter = vOffsetFromParentPanelCenter;

			m_spriteIcon = world.Sprites.Create();
			m_spriteIcon.Texture = texIcon;
			m_spriteIcon.ResizeToTextureFixNoStretch();
			m_spriteIcon.Depth = nDepth + 1;

			Button button = ButtonFactory.CreateMainMenuButton( m_spriteIcon );
			button.OnClickEvent += OnButtonClick;
			relatedButtons.Add( button );

			m_eMarketplaceItemCategory = eMarketplaceItemCategory;
			m_eMarketplaceItem = eMarketplaceItem;
		}

		public event Action<EMarketplaceItemCategory, EMarketplaceItem> Clicked;

		private void OnButtonClick( object sender, EventArgs e )
		{
			Clicked.SafeRaise( m_eMarketplaceItemCategory, m_eMarketplaceItem );
		}

		public void Update( FixedVector2 vParentPanelCenterPos )
		{
			// The offset is fixed at construction, so the button moves only as the parent center
			// moves.
			m_spriteIcon.CenterPos = vParentPanelCenterPos + m_vOffsetFromParentPanelCenter;
		}
	}
}
