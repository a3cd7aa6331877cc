/*
 * Adds a player-name text field, drawn with Unity's immediate-mode GUI, on top of a titled message
 * box with an empty message. The constructor sizes the field to twelve 'W' characters of the small
 * font. Update, after the base layout, moves the field with the panel, enables the confirm button
 * only for names of 3 to 20 characters and shifts the message. OnGUI draws the field and stores
 * the input in SharedState.TempPlayerName.
 */
using UnityEngine;

public class PlayerNameDialog : MessageBox
{
	private const int PlayerNameMinLength = 3;
	private const int PlayerNameMaxLength = 20;
	private readonly CommonElements m_commonElements;
	private readonly Text m_textChangeText;

	public Rect RectPlayerName { get; private set; }
	public PlayerNameDialog( Stage stage, CommonElements commonElements, int nDepth )
		: base( stage, commonElements, 500 * Stage.FixNoStretch, 100 * Stage.FixNoStretch, commonElements.m_texBtnEmpty[ 3 ],
		        commonElements.m_texBtnX, nDepth, stage.Game.SharedState.Texts.GetText( "ChangePlayerName" ), string.Empty, stage.Game.SharedState.Texts.GetText( "OK" ) )
	{
		m_commonElements = commonElements;
		// Hidden off the right side of the screen; visible centred horizontally at 40% of screen
		// height.
		HiddenPanelPos = new FixedVector2( Stage.ScreenWidth * 1.5f, Stage.ScreenHeight * 0.4f );
		VisiblePanelPos = new FixedVector2( Stage.ScreenWidth * 0.5f, Stage.ScreenHeight * 0.4f );

		m_textChangeText = stage.Game.World.Texts.Create();
		m_textChangeText.Font = commonElements.FontSmall;
		m_textChangeText.Value = stage.Game.SharedState.Texts.GetText( "PlayerName" ) + ": ";
		m_textChangeText.ResizeToFitTextFixNoStretch();
		m_textChangeText.Depth = nDepth + 2;
		m_textChangeText.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;

		FixedPoint fPlayerNameWidth;
		FixedPoint fPlayerNameHeight;
		// The field is as wide as twelve 'W's, although input may run to 20 characters.
		commonElements.FontSmall.GetTextSize( out fPlayerNameWidth, out fPlayerNameHeight, new string('W', 12) );
		fPlayerNameWidth *= Stage.FixNoStretch;
		fPlayerNameHeight *= Stage.FixNoStretch;

		RectPlayerName = new Rect( 0, 0, fPlayerNameWidth.ToFloat(), fPlayerNameHeight.ToFloat() );
		UpdateTextRect();
		// Puts the "PlayerName:" label to the left of the field.
		m_textChangeText.CenterPos = CenterPos + new FixedVector2( -fPlayerNameWidth * 0.5f, -2 * Stage.FixNoStretch );

		m_lockedEntitiesManager.Lock( m_textChangeText, SpritePanelBackground );
	}

	private void UpdateTextRect()
	{
		// Moving the field right by half the label width centres the label and field together; the
		// field sits 5 pixels off the centre vertically.
		RectPlayerName = new Rect( ( CenterPos.x - RectPlayerName.width * 0.5f + m_textChangeText.Width * 0.5f ).ToFloat(),
		                         ( CenterPos.y - RectPlayerName.height * 0.5f - 5 * Stage.FixNoStretch ).ToFloat(),
		                         RectPlayerName.width,
		                         RectPlayerName.height );
	}

	public bool IsPlayerNameValid()
	{
		// Both bounds are inclusive; the text field itself stops input at the maximum.
		return ( PlayerNameMinLength <= SharedState.TempPlayerName.Length && SharedState.TempPlayerName.Length <= PlayerNameMaxLength );
	}

	private void UpdateConfirmButton()
	{
		var isValid = IsPlayerNameValid();
		( ( Sprite2D ) BtnConfirm.Entity ).Texture = isValid ? m_commonElements.m_texBtnEmpty[ 0 ] : m_commonElements.m_texBtnEmptyDisabled[ 0 ];
		BtnConfirm.Active = isValid;
	}

	public override void Update( FixedPoint fDeltaTime )
	{
		base.Update( fDeltaTime );
		UpdateTextRect();
		UpdateConfirmButton();
		// The offset reuses the max-length constant as a pixel distance (20). base.Update resets
		// the position each frame, so it does not accumulate.
		Message.CenterPos += new FixedVector2( 0, PlayerNameMaxLength * Stage.FixNoStretch ); // move message a bit higher to have space for text field
	}

	public void OnGUI()
	{
		// The skin's shared textField style is changed in place, so the changes apply to every
		// later field drawn with it.
		var labelStyle = GUI.skin.textField;
		labelStyle.alignment = TextAnchor.MiddleCenter;
		labelStyle.fontSize = 28;
		labelStyle.fontStyle = FontStyle.Bold;
		SharedState.TempPlayerName = GUI.TextField( RectPlayerName, SharedState.TempPlayerName, PlayerNameMaxLength, labelStyle );
	}
}
