/// <summary>
/// Shows an income reward. Setup copies reason, amount and currency from an IngameResourcesIncome,
/// picks the currency icon and a title keyed by the reason's name, fills the texts, and widens the
/// background when the reason text is too wide. Update lays out a chained row of "received" text,
/// currency icon and amount, centres the reason text, and places the confirm button near the bottom
/// edge. The panel starts hidden above the screen with its close button invisible and is marked
/// fragile, so Setup must run before it is shown.
/// </summary>
public class RewardMessageBox : Panel
{
	private readonly Sprite2D m_spriteCurrency;
	private readonly Text m_textPurchase;
	private readonly Text m_textReason;
	private readonly Text m_textAmount;
	private readonly Texts m_texts;
	private readonly CommonElements m_commonElements;
	/// <summary>
	/// Horizontal margin added around the reason text when the background is widened.
	/// </summary>
	private readonly FixedPoint m_fBorderOffsetX = 50 * Stage.FixNoStretch;
	/// <summary>
	/// Distance kept from the screen edge when the reason text is clamped.
	/// </summary>
	private readonly FixedPoint m_fOffsetFromBorderX = 50 * Stage.FixNoStretch;

	public IngameResourcesIncome.EReason RewardReason { get; private set; }
	public int Reward { get; private set; }
	public ECurrency Currency { get; private set; }
	public Button BtnConfirm { get; private set; }

	public RewardMessageBox( Stage stage, CommonElements commonElements, int nDepth ) :
		base( stage, commonElements, 540 * Stage.FixNoStretch, 180 * Stage.FixNoStretch, " ", commonElements.m_texBtnX, nDepth )
	{
		m_texts = stage.Game.SharedState.Texts;
		m_commonElements = commonElements;
		var btnConfirm = new DualSpriteWithText(stage.Game.World, m_commonElements.m_texBtnGreat, new FastTexture[] { m_commonElements.m_texBtnEmpty[ 0 ] }, commonElements.FontMain, stage.Game.SharedState.Side );
		btnConfirm.TextValue = stage.Game.SharedState.Texts.GetText( "Great" );
		btnConfirm.TextScaleMult = 0.5f;
		btnConfirm.Depth = nDepth + 2;
		BtnConfirm = ButtonFactory.CreateMainMenuButton( btnConfirm );
		RelatedButtons.Add( BtnConfirm );

		m_spriteCurrency = stage.Game.World.Sprites.Create();
		m_spriteCurrency.Texture = commonElements.m_texCurrency[ 0 ];
		m_spriteCurrency.ResizeToTextureFixNoStretch();
		m_spriteCurrency.Depth = nDepth + 2;
		m_spriteCurrency.Scale = 0.5f;

		m_textPurchase = stage.Game.World.Texts.Create();
		m_textPurchase.Font = commonElements.FontSmall;
		m_textPurchase.Depth = nDepth + 2;
		m_textPurchase.Colour = Global.Consts.UI.FontColour.OrderMoney;
		
		m_textReason = stage.Game.World.Texts.Create();
		m_textReason.Font = commonElements.FontSmall;
		m_textReason.Depth = nDepth + 2;
		m_textReason.Colour = Global.Consts.UI.FontColour.OrderMoney;
		
		m_textAmount = stage.Game.World.Texts.Create();
		m_textAmount.Font = commonElements.FontSmall;
		m_textAmount.Depth = nDepth + 2;
		m_textAmount.Colour = Global.Consts.UI.FontColour.OrderMoney;

		// Hides the close button, so the confirm button is the only visible control.
		BtnClose.SetAlphaForAllStates( 0 );
		VisiblePanelPos = new FixedVector2( Stage.ScreenWidth / 2, 285 * Stage.FixY );
		HiddenPanelPos = new FixedVector2( Stage.ScreenWidth / 2, -800 * Stage.FixY );
		Fragile = true;
		CenterPos = HiddenPanelPos;
		// Starts hidden, and Update(0) places every child at that position at once.
		Update( 0 );
	}

	public void Setup( IngameResourcesIncome income)
	{
		RewardReason = income.Reason;
		Reward = income.Amount;
		Currency = income.Currency;
		// Diamonds use icon 0; any other currency uses icon 1.
		m_spriteCurrency.Texture = m_commonElements.m_texCurrency[ Currency == ECurrency.Diamonds ? 0 : 1 ];

		// The enum name of the reason is used directly as the text key.
		Title = m_texts.GetText( income.Reason.ToString() );
		
		m_textPurchase.Value = m_texts.GetText( "YouHaveReceived" );
		m_textPurchase.ResizeToFitTextFixNoStretch();

		m_textAmount.Value = income.Amount.ToString();
		m_textAmount.ResizeToFitTextFixNoStretch();

		// A reason not listed here keeps whatever reason text a previous Setup left.
		switch( income.Reason )
		{
			case IngameResourcesIncome.EReason.Gift: m_textReason.Value = income.StrInfo; break;
			case IngameResourcesIncome.EReason.Purchase: m_textReason.Value = m_texts.GetText( "PurchaseDescription" ); break;
			case IngameResourcesIncome.EReason.SpecialOffer: m_textReason.Value = m_texts.GetText( "SpecialOfferDescription" ); break;
		}
		m_textReason.ResizeToFitTextFixNoStretch();

		// With a 540 background and a 600 reason text, 650 exceeds 540. The text is clamped to at
		// most screen width minus 100, and the background becomes the text width plus 50. The
		// background is never narrowed again.
		if( m_textReason.Width + m_fBorderOffsetX > SpritePanelBackground.Width)
		{
			m_textReason.Width = MathFixed.Min( m_textReason.Width, Stage.ScreenWidth  - m_fOffsetFromBorderX - m_fBorderOffsetX);
			SpritePanelBackground.Width = m_textReason.Width + m_fBorderOffsetX;
		}
	}

	public override void Update( FixedPoint fDeltaTime )
	{
		base.Update( fDeltaTime );

		// The purchase text is pulled left by half the icon and half the amount widths, and the
		// icon and amount then chain to its right with gaps of 27 and 22.
		m_textPurchase.CenterPos = CenterPos + new FixedVector2( 0 * Stage.FixNoStretch - m_spriteCurrency.Width * m_spriteCurrency.Scale / 2 - m_textAmount.Width * m_textAmount.Scale / 2, -40 * Stage.FixNoStretch );
		m_spriteCurrency.CenterPos = m_textPurchase.CenterPos + new FixedVector2( 27 * Stage.FixNoStretch + m_textPurchase.Width * m_textPurchase.Scale / 2, -7 * Stage.FixNoStretch );
		m_textAmount.CenterPos = m_spriteCurrency.CenterPos + new FixedVector2( 22 * Stage.FixNoStretch + m_textAmount.Width * m_textAmount.Scale / 2, 6 * Stage.FixNoStretch );
		m_textReason.CenterPos = CenterPos + new FixedVector2( 0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch );

		// The button centre sits 35 pixels past the point where its bottom would meet the
		// background's edge, so it hangs over that edge.
		BtnConfirm.SetPositionForAllStates( CenterPos + new FixedVector2( 0 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 - BtnConfirm.Entity.Height / 2 + 35 * Stage.FixNoStretch ) );
		BtnConfirm.UpdateSurface();
	}
}
