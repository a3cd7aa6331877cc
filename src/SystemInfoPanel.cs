/// <summary>
/// Shows a long text in a scrolling box inside a 650 by 370 panel. The panel is hidden below the
/// screen and shown at y = 280*FixY. Before the text is set, carriage returns become " | ", curly
/// and angle quotes become straight quotes, and non-breaking spaces become plain ones. The box
/// starts four screen widths to the right, and each Update re-centers it on the panel. The panel is
/// marked Fragile.
/// </summary>
public class SystemInfoPanel : Panel
{
	private readonly InfoTextWithScrolling m_infoText;

	public SystemInfoPanel( Stage stage, CommonElements commonElements, string strTitle, string strInfoText, int nDepth )
		: base( stage, commonElements, (FixedPoint)650 * Stage.FixNoStretch, (FixedPoint)370 * Stage.FixNoStretch, strTitle, commonElements.m_texBtnX, nDepth )
	{
		m_infoText = new InfoTextWithScrolling(m_game, commonElements.FontSmall, (FixedPoint)0.5f, commonElements.m_texVerticalScrollBar, commonElements.m_texVerticalScrollBarThumb, nDepth + 2 );
		strInfoText = strInfoText.Replace( "\r", " | " );
		strInfoText = strInfoText.Replace( '“', '"' );
		strInfoText = strInfoText.Replace( '”', '"' );
		strInfoText = strInfoText.Replace( '«', '"' );
		strInfoText = strInfoText.Replace( '»', '"' );
		strInfoText = strInfoText.Replace( '\u00A0', ' ' ); //unbreakable space is included in utf-8 Russian text
		m_infoText.SetText( new FixedVector2( Stage.ScreenWidth * 4, 0 ), new FixedVector2( (FixedPoint)600 * Stage.FixNoStretch, (FixedPoint)320 * Stage.FixNoStretch ), strInfoText );
		Fragile = true;

		HiddenPanelPos = new FixedVector2( Stage.ScreenWidth / 2, Stage.ScreenHeight * (FixedPoint)1.5f );
		VisiblePanelPos = new FixedVector2( Stage.ScreenWidth / 2, (FixedPoint)280 * Stage.FixY );
	}


	public override void Update( FixedPoint fDeltaTime )
	{
		base.Update( fDeltaTime );
		m_infoText.Update( CenterPos );
	}
}
