/// <summary>
/// Shows a modal panel whose message is laid out by MessageBox: a centred InfoText plus a confirm
/// button with its label locked to the button sprite. Each Update re-places the message and button
/// after the base panel moves, then refreshes the locked entities. InsufficientResourcesMessageBox
/// passes an empty message to the base and instead builds one row from a resource icon and its own
/// message text, centred on the background. It locks both to the background, starts hidden above
/// the screen, and is marked fragile.
/// </summary>
public class InsufficientResourcesMessageBox : MessageBox
{
	private readonly Sprite2D m_spriteResource;
	private readonly Text m_textMessage;
	public InsufficientResourcesMessageBox( Stage stage, CommonElements commonElements,
	                                        FastTexture texResource, string strTitle, string strMessage, string strConfirm, int nDepth ) :
		base( stage, commonElements, 500 * Stage.FixNoStretch, 120 * Stage.FixNoStretch, commonElements.m_texBtnEmpty[ 5 ], commonElements.m_texBtnX, nDepth, strTitle, string.Empty, strConfirm )
	{
		m_spriteResource = stage.Game.World.Sprites.Create();
		m_spriteResource.Texture = texResource;
		m_spriteResource.ResizeToTextureFixNoStretch();
		m_spriteResource.Depth = nDepth + 2;
		m_spriteResource.Scale = 0.95f;

		m_textMessage = stage.Game.World.Texts.Create();
		m_textMessage.Font = commonElements.FontSmall;
		m_textMessage.Depth = nDepth + 2;
		m_textMessage.Scale = (FixedPoint)0.75f;
		m_textMessage.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
		m_textMessage.Value = strMessage;
		m_textMessage.ResizeToFitTextFixNoStretch();

		// Row width is icon + 20-pixel gap + text. With an icon of 40 and a text of 200, the total
		// is 260. The icon centre sits at -110 (left edge plus half its width) and the text centre
		// at +30 (right edge minus half its width), which leaves exactly 20 between them.
		FixedPoint fResourceWidth = m_spriteResource.Width * m_spriteResource.Scale;
		FixedPoint fMaxSpace = 20 * Stage.FixNoStretch;
		FixedPoint fTextWidth = m_textMessage.Width * m_textMessage.Scale;
		FixedPoint fTotalWidth = fResourceWidth + fMaxSpace + fTextWidth;

		m_spriteResource.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2( ( fResourceWidth - fTotalWidth ) / 2, -2 * Stage.FixY);
		m_textMessage.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2( ( fTotalWidth - fTextWidth ) / 2, 1 * Stage.FixY);

		// Locking keeps both pieces at their offsets from the background as the panel slides in
		// and out.
		m_lockedEntitiesManager.Lock( m_textMessage, SpritePanelBackground );
		m_lockedEntitiesManager.Lock( m_spriteResource, SpritePanelBackground ) ;

		HiddenPanelPos = new FixedVector2( Stage.ScreenWidth / 2, -800 * Stage.FixY );
		// Starts at the hidden position, and Update(0) places every child there at once.
		CenterPos = HiddenPanelPos;
		Update( 0 );
		
		Fragile = true;
	}
}

public class MessageBox : Panel
{
	private readonly Sprite2D m_spriteConfirm;
	public MessageBox( Stage stage, CommonElements commonElements, FixedPoint fWidth, FixedPoint fHeight,
	                   FastTexture texButton, FastTexture texBack, int nDepth, string strTitle, string strMessage, string strBtnConfirm ) :
		base( stage, commonElements, fWidth, fHeight, strTitle, texBack, nDepth )
	{
		// The message area is the panel size less 80 in width and 30 in height.
		FixedVector2 vSize = new FixedVector2( fWidth - 80 * Stage.FixNoStretch, fHeight - 30 * Stage.FixNoStretch );
		FixedVector2 vPos = CenterPos + new FixedVector2( 0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch );

		Message = new InfoText( World, commonElements.FontSmall, (FixedPoint)0.75f, nDepth + 2, EHorizontalAlignment.Center );
		Message.SetText( vPos, vSize, strMessage );
		Message.SetColour( Global.Consts.UI.FontColour.OrderMenuInfoTextColour );
		Message.RowSpacingMult = (FixedPoint)1.1f;
		
		m_spriteConfirm = World.Sprites.Create();
		m_spriteConfirm.Texture = texButton;
		m_spriteConfirm.ResizeToTextureFixNoStretch();
		m_spriteConfirm.Depth = nDepth + 2;
		m_spriteConfirm.Alpha = 0;

		BtnConfirm = ButtonFactory.CreateMainMenuButton( m_spriteConfirm );
		RelatedButtons.Add( BtnConfirm );

		TextConfirm = World.Texts.Create();
		TextConfirm.Font = commonElements.FontMain;
		TextConfirm.Depth = nDepth + 3;
		TextConfirm.Scale = (FixedPoint)0.6f;
		// The label colour follows the player's side: Order gets one title colour and any other
		// side gets the Chaos one.
		TextConfirm.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		TextConfirm.Value = strBtnConfirm;
		TextConfirm.ResizeToFitTextFixNoStretch();
		TextConfirm.CenterPos = BtnConfirm.Entity.CenterPos + new FixedVector2( 0 * Stage.FixNoStretch, 2 * Stage.FixNoStretch );
		TextConfirm.Alpha = 1;
		// The label is locked to the button sprite, so it follows the button when UpdatePositions
		// moves it.
		m_lockedEntitiesManager.Lock( TextConfirm, m_spriteConfirm );
	}

	public Text TextConfirm
	{
		get;
		private set;
	}
	public InfoText Message
	{
		get;
		private set;
	}
	public Button BtnConfirm
	{
		get;
		private set;
	}

	private void UpdatePositions()
	{
		Message.CenterPos = CenterPos;
		// Centres the button horizontally on the background's edge, half the background height
		// from the panel centre.
		BtnConfirm.SetPositionForAllStates( CenterPos + new FixedVector2( 0 * Stage.FixNoStretch, SpritePanelBackground.Height / 2) );
		BtnConfirm.UpdateSurface();
	}

	public override void Update( FixedPoint fDeltaTime )
	{
		base.Update( fDeltaTime );
		UpdatePositions();

		// Runs after UpdatePositions so locked followers use this frame's positions.
		m_lockedEntitiesManager.Update();
	}
}
