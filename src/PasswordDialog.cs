/*
 * Adds a masked password field, drawn with Unity's immediate-mode GUI, on top of a message box.
 * The constructor sizes the field to ten 'Z' characters of the small font. Update, after the base
 * layout, moves the field with the panel, enables the confirm button only for a valid length and
 * shifts the message. OnGUI draws the field and writes the input straight into
 * SharedState.PrivatePassword.
 */
using UnityEngine;

public class PasswordDialog : MessageBox
{
	private const string InitialTitle = " "; // Title cannot be empty because of the background. The title only corrupts the layout.
	private readonly CommonElements m_commonElements;
	private readonly Text m_textEnterPassword;

	public Rect RectPassword { get; private set; }
	public PasswordDialog( Stage stage, CommonElements commonElements, int nDepth )
		: base( stage, commonElements, 640 * Stage.FixNoStretch, 180 * Stage.FixNoStretch, commonElements.m_texBtnEmpty[ 3 ],
		        commonElements.m_texBtnX, nDepth, InitialTitle, stage.Game.SharedState.Texts.GetText( "PrivateMultiplayerInfo" ), stage.Game.SharedState.Texts.GetText( "OK" ) )
	{
		m_commonElements = commonElements;
		// Hidden off the right side of the screen; visible centred horizontally at 40% of screen
		// height.
		HiddenPanelPos = new FixedVector2( Stage.ScreenWidth * 1.5f, Stage.ScreenHeight * 0.4f );
		VisiblePanelPos = new FixedVector2( Stage.ScreenWidth * 0.5f, Stage.ScreenHeight * 0.4f );

		m_textEnterPassword = stage.Game.World.Texts.Create();
		m_textEnterPassword.Font = commonElements.FontSmall;
		m_textEnterPassword.Value = stage.Game.SharedState.Texts.GetText( "Password" ) + ": ";
		m_textEnterPassword.ResizeToFitTextFixNoStretch();
		m_textEnterPassword.Depth = nDepth + 2;
		m_textEnterPassword.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;

		FixedPoint fPasswordWidth;
		FixedPoint fPasswordHeight;
		commonElements.FontSmall.GetTextSize( out fPasswordWidth, out fPasswordHeight, "ZZZZZZZZZZ" );
		fPasswordWidth *= Stage.FixNoStretch;
		fPasswordHeight *= Stage.FixNoStretch;

		RectPassword = new Rect( 0, 0, fPasswordWidth.ToFloat(), fPasswordHeight.ToFloat() );
		UpdatePasswordRect();
		// Puts the "Password:" label to the left of the field, above the panel centre.
		m_textEnterPassword.CenterPos = CenterPos + new FixedVector2( -fPasswordWidth * 0.5f, -45 * Stage.FixNoStretch );

		m_lockedEntitiesManager.Lock( m_textEnterPassword, SpritePanelBackground );
	}

	private void UpdatePasswordRect()
	{
		// Moving the field right by half the label width centres the label and field together; the
		// field sits 48 pixels off the centre vertically. This runs each Update because the panel
		// slides.
		RectPassword = new Rect( ( CenterPos.x - RectPassword.width * 0.5f + m_textEnterPassword.Width * 0.5f ).ToFloat(),
		                         ( CenterPos.y - RectPassword.height * 0.5f - 48 * Stage.FixNoStretch ).ToFloat(),
		                         RectPassword.width,
		                         RectPassword.height );
	}

	public bool IsPasswordValid()
	{
		// Length 3 to 12 inclusive. The field caps input at 12, so in practice only the lower
		// bound rejects.
		return ( 3 <= SharedState.PrivatePassword.Length && SharedState.PrivatePassword.Length <= 12 );
	}

	private void UpdateConfirmButton()
	{
		var isValid = IsPasswordValid();
		( ( Sprite2D ) BtnConfirm.Entity ).Texture = isValid ? m_commonElements.m_texBtnEmpty[ 0 ] : m_commonElements.m_texBtnEmptyDisabled[ 0 ];
		BtnConfirm.Active = isValid;
	}

	public override void Update( FixedPoint fDeltaTime )
	{
		base.Update( fDeltaTime );
		UpdatePasswordRect();
		UpdateConfirmButton();
		// base.Update resets Message.CenterPos each frame, so this offset is reapplied rather than
		// accumulated.
		Message.CenterPos += new FixedVector2( 0, 20 * Stage.FixNoStretch ); // move message a bit higher to have space for password field
	}

	public void OnGUI()
	{
		// The skin's shared textField style is changed in place, so the changes apply to every
		// later field drawn with it.
		var labelStyle = GUI.skin.textField;
		labelStyle.alignment = TextAnchor.MiddleCenter;
		labelStyle.fontSize = 28;
		labelStyle.fontStyle = FontStyle.Bold;
		// Masks with '*' and accepts at most 12 characters.
		SharedState.PrivatePassword = GUI.PasswordField( RectPassword, SharedState.PrivatePassword, '*', 12, labelStyle );
	}
}
