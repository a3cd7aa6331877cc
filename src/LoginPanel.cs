/*
 * Builds and lays out the social login panel, which offers a Facebook and a Twitter login button,
 * artwork and benefit lines, and the bonus currency amounts for each network. The constructor
 * creates every sprite once and reads the initial connection state. It then calls
 * UpdateConnectionButtons, which decides which elements show and stores the button offsets. Each
 * frame, Update places every element relative to the panel centre using those offsets and the
 * horizontal stretch offset. Once UpdateClosingTimerTrigger sees both networks connected, Update
 * counts time and closes the panel by raising its close button's click.
 */
using System;

public class LoginPanel : Panel
{
	public LoginPanel(Stage stage, CommonElements commonElements, LoginPanelElements loginElements, int nDepth) :
		base(stage, commonElements, 650 * Stage.FixNoStretch, 280 * Stage.FixNoStretch, stage.Game.SharedState.Texts.GetText("BecomeALegend"), commonElements.m_texBtnX, nDepth)
	{
		// The side is read once here, so the text colours chosen below stay fixed for this
		// instance even if the side changes later.
		ESide currentSide = this.SharedState.Side;
		
		// The two login buttons form one related group. Any click on the group resets it through
		// ResetRelatedButtons, and the stage drives its Update every frame.
		m_loginButtons = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
		m_loginButtons.OnClickEvent += this.ResetRelatedButtons;
		stage.UpdateEvent += m_loginButtons.Update;
		
		SpriteWithText btnText = new SpriteWithText(this.World, new FastTexture[] { loginElements.m_texLoginFacebook }, commonElements.FontMain);
		btnText.TextValue = this.SharedState.Texts.GetText("Login");
		btnText.TextScaleMult = 0.6f;
		btnText.TextOffset = new FixedVector2(10 * Stage.FixNoStretch, 0);
		// Button art sits at nDepth + 3, one layer above the panel artwork and texts at nDepth +
		// 2.
		btnText.Depth = nDepth + 3;
		BtnConnectFacebook = ButtonFactory.CreateMainMenuButton(btnText);
		
		m_loginButtons.Add(BtnConnectFacebook);
			
		SpriteWithText twbtnText = new SpriteWithText(this.World, new FastTexture[] { loginElements.m_texLoginTwitter }, commonElements.FontMain);
		twbtnText.TextValue = this.SharedState.Texts.GetText("Login");
		twbtnText.TextScaleMult = 0.6f;
		twbtnText.TextOffset = new FixedVector2(13 * Stage.FixNoStretch, 0);
		twbtnText.Depth = nDepth + 3;				
		BtnConnectTwitter = ButtonFactory.CreateMainMenuButton(twbtnText);
		
		m_loginButtons.Add(BtnConnectTwitter);
		
		m_spriteFConnected = new SpriteWithText(this.World, new FastTexture[] { loginElements.m_texConnectedFacebook }, commonElements.FontSmall);
		m_spriteFConnected.TextValue = this.SharedState.Texts.GetText("Connected");
		m_spriteFConnected.TextScaleMult = 0.6f;
		m_spriteFConnected.TextOffset = new FixedVector2(13 * Stage.FixNoStretch, 3 * Stage.FixNoStretch);
		m_spriteFConnected.Colour = Global.Consts.UI.FontColour.FacebookColour;
		m_spriteFConnected.Depth = nDepth + 3;
		// The "Connected" badges start invisible; UpdateConnectionButtons gives them alpha 1 only
		// for a network that is connected.
		m_spriteFConnected.Alpha = 0.0f;
		
		m_spriteTConnected = new SpriteWithText(this.World, new FastTexture[] { loginElements.m_texConnectedTwitter }, commonElements.FontSmall);
		m_spriteTConnected.TextValue = this.SharedState.Texts.GetText("Connected");
		m_spriteTConnected.TextScaleMult = 0.6f;
		m_spriteTConnected.TextOffset = new FixedVector2(13 * Stage.FixNoStretch, 3 * Stage.FixNoStretch);
		m_spriteTConnected.Colour = Global.Consts.UI.FontColour.TwitterColour;
		m_spriteTConnected.Depth = nDepth + 3;
		m_spriteTConnected.Alpha = 0.0f;
		
		m_spriteGirl = this.World.Sprites.Create();
        m_spriteGirl.Texture = loginElements.m_texPic;
        m_spriteGirl.ResizeToTextureFixNoStretch();
        m_spriteGirl.Depth = nDepth + 2;
		
		m_textBenefits = this.World.Texts.Create();
		m_textBenefits.Font = commonElements.FontSmall;
		m_textBenefits.Value = stage.Game.SharedState.Texts.GetText("Benefits");
		m_textBenefits.ResizeToFitTextFixNoStretch();
		m_textBenefits.Depth = nDepth + 2;
		m_textBenefits.Scale = 0.85f;
		m_textBenefits.Colour = currentSide == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		
		m_spriteDiamond = this.World.Sprites.Create();
        m_spriteDiamond.Texture = loginElements.m_texDiamond;
        m_spriteDiamond.ResizeToTextureFixNoStretch();
        m_spriteDiamond.Depth = nDepth + 2;

		m_textBenefit1 = this.World.Texts.Create();
		m_textBenefit1.Font = commonElements.FontSmall;
		m_textBenefit1.Value = stage.Game.SharedState.Texts.GetText("Bonuses");
		m_textBenefit1.ResizeToFitTextFixNoStretch();
		m_textBenefit1.Depth = nDepth + 2;
		m_textBenefit1.Scale = 0.75f;
		m_textBenefit1.Colour = currentSide == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		
		m_spriteShield = this.World.Sprites.Create();
        m_spriteShield.Texture = loginElements.m_texShield;
        m_spriteShield.ResizeToTextureFixNoStretch();
        m_spriteShield.Depth = nDepth + 2;

		m_textBenefit2 = this.World.Texts.Create();
		m_textBenefit2.Font = commonElements.FontSmall;
		m_textBenefit2.Value = stage.Game.SharedState.Texts.GetText("AutosaveProgress");
		m_textBenefit2.ResizeToFitTextFixNoStretch();
		m_textBenefit2.Depth = nDepth + 2;
		m_textBenefit2.Scale = 0.75f;
		m_textBenefit2.Colour = currentSide == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		// Widens the background when the longest benefit line would not fit. For example, with an
		// old width of 650 and a new width of 750, the offset becomes (650 - 750) / 2 = -50.
		// Update adds this negative offset to the left-hand column, so that column moves left by
		// half of the extra width.
		if (250*Stage.FixX + m_textBenefit2.Width * m_textBenefit2.Scale > SpritePanelBackground.Width)
		{
			// Holds the old width for a moment so the difference can be taken after resizing.
			m_fStretchOffsetX = SpritePanelBackground.Width;
			SpritePanelBackground.Width = m_textBenefit2.Width * m_textBenefit2.Scale + 275 * Stage.FixX;
			m_fStretchOffsetX = (m_fStretchOffsetX - SpritePanelBackground.Width) / 2;
		}
		
		m_spriteSmile = this.World.Sprites.Create();
        m_spriteSmile.Texture = loginElements.m_texSmile;
        m_spriteSmile.ResizeToTextureFixNoStretch();
        m_spriteSmile.Depth = nDepth + 2;
		
		m_textBenefit3 = this.World.Texts.Create();
		m_textBenefit3.Font = commonElements.FontSmall;
		m_textBenefit3.Value = stage.Game.SharedState.Texts.GetText("SupportOfYourFriends");
		m_textBenefit3.ResizeToFitTextFixNoStretch();
		m_textBenefit3.Depth = nDepth + 2;
		m_textBenefit3.Scale = 0.75f;
		m_textBenefit3.Colour = currentSide == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		
		m_textNote = this.World.Texts.Create();
		m_textNote.Font = commonElements.FontSmall;
		m_textNote.Value = stage.Game.SharedState.Texts.GetText("NoteWeNeverPost");
		m_textNote.ResizeToFitTextFixNoStretch();
		m_textNote.Depth = nDepth + 2;
		m_textNote.Scale = 0.63f;
		m_textNote.Colour = currentSide == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

		int FB_DIAMONDS = Global.Consts.SocialBonuses.FacebookLoginDiamonds;
		int FB_GOLD = Global.Consts.SocialBonuses.FacebookLoginGold;
		int TW_DIAMONDS = Global.Consts.SocialBonuses.TwitterLoginDiamonds;
		int TW_GOLD = Global.Consts.SocialBonuses.TwitterLoginGold;
		
		// The bonus amounts use a separate Order colour from the benefit texts above, while Chaos
		// uses the same colour for both.
		UnityEngine.Color bonusTextColor = currentSide == ESide.Order ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour
															: Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

		// Texture index 0 goes with the diamond amounts and index 1 with the gold amounts, for
		// each network.
		m_facebookBonus1 = new BenefitsInfo(World, commonElements.m_texCurrency[0], commonElements.FontSmall, bonusTextColor, FB_DIAMONDS, nDepth + 2);
		m_facebookBonus2 = new BenefitsInfo(World, commonElements.m_texCurrency[1], commonElements.FontSmall, bonusTextColor, FB_GOLD, nDepth + 2);
		
		m_twitterBonus1 = new BenefitsInfo(World, commonElements.m_texCurrency[0], commonElements.FontSmall, bonusTextColor, TW_DIAMONDS, nDepth + 2);
		m_twitterBonus2 = new BenefitsInfo(World, commonElements.m_texCurrency[1], commonElements.FontSmall, bonusTextColor, TW_GOLD, nDepth + 2);
		
		m_facebookBonus1.IconScale = Global.Consts.SocialBonuses.IconsScale;		
		m_facebookBonus2.IconScale = Global.Consts.SocialBonuses.IconsScale;		
		m_twitterBonus1.IconScale  = Global.Consts.SocialBonuses.IconsScale;		
		m_twitterBonus2.IconScale  = Global.Consts.SocialBonuses.IconsScale;		
		
		// The hidden position is one and a half screen widths across, which places the panel off
		// the right edge. The visible position centres it horizontally.
		HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 260 * Stage.FixY);
		VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 260 * Stage.FixY);
		
		// This field is static, so the last panel constructed sets the Y offset of the bonus icons
		// for every instance.
		m_fBonusCurrenciesOffsetY = currentSide == ESide.Order ? -27 * Stage.FixY : -30 * Stage.FixY;

		// Only device builds on Android or iPhone ask the services for their state. The editor and
		// other platforms always start with both networks disconnected.
		if ((Platform.IsUnityAndroid || Platform.IsUnityIPhone) && !Platform.IsUnityEditor)
		{
			ConnectedToFacebook = m_game.MainServerCommunications.CanPublishOnFacebook();
			ConnectedToTwitter = m_game.TwitterWrapper.isLoggedIn();
		}
		else
		{
			ConnectedToFacebook = false;
			ConnectedToTwitter = false;
		}
		// Must run after the connection flags are set, because it reads them to choose visibility
		// and the button offsets used in the first Update.
		UpdateConnectionButtons();
	}

	#region Public methods

	public Button BtnConnectFacebook
	{
		get; private set;
	}

	public Button BtnConnectTwitter
	{
		get; private set;
	}

	/// <summary>
	/// These flags are plain settable properties. After changing them, call UpdateConnectionButtons
	/// to refresh the panel and UpdateClosingTimerTrigger to refresh the auto-close timer.
	/// </summary>
	public bool ConnectedToTwitter
	{
		get; set;
	}

	public bool ConnectedToFacebook
	{
		get; set;
	}
	
	public Button ClickedMissionsPanelButton
	{
		get; set;
	}

	/// <summary>
	/// Attached to the group's click event, so each click resets the whole login button group.
	/// </summary>
	private void ResetRelatedButtons(object sender, System.EventArgs e)
	{
		m_loginButtons.Reset();
	}

	#endregion
	
	#region Overridden methods
	
	/// <summary>
	/// Keeps the login buttons answering input only while the panel is visible.
	/// </summary>
	protected override void OnVisibilityChanged()
	{
		m_loginButtons.Active = Visible;
	}
	
	/// <summary>
	/// Works out each network's display from two flags. A connected network hides and disables its
	/// button, shows its "Connected" badge, and moves down to Y = 110 instead of 135. The bonus
	/// icons show only while the network is not connected and its login reward has not been given.
	/// </summary>
	public void UpdateConnectionButtons()
	{
		FixedPoint TOP = 135 * Stage.FixNoStretch;
		FixedPoint BOTTOM = 110 * Stage.FixNoStretch;

		bool facebookNoLongerAvalible = !ConnectedToFacebook && !this.SharedState.FacebookLoginRewarded;
		bool twitterNoLongerAvalible  = !ConnectedToTwitter  && !this.SharedState.TwitterLoginRewarded;
		
		BtnConnectFacebook.SetAlphaForAllStates(ConnectedToFacebook ? 0 : 1);
		m_spriteFConnected.Alpha = ConnectedToFacebook ? 1 : 0;	
		BtnConnectFacebook.Active = !ConnectedToFacebook;
		m_facebookBonus1.Visible = facebookNoLongerAvalible;
		m_facebookBonus2.Visible = facebookNoLongerAvalible;
		
		BtnConnectTwitter.SetAlphaForAllStates(ConnectedToTwitter ? 0 : 1);
		m_spriteTConnected.Alpha = ConnectedToTwitter ? 1 : 0;	
		m_twitterBonus1.Visible = twitterNoLongerAvalible;
		m_twitterBonus2.Visible = twitterNoLongerAvalible;
		BtnConnectTwitter.Active = !ConnectedToTwitter;
		
		// These offsets are static fields, so they are shared by all instances. Update adds them
		// to the panel centre each frame.
		m_vFacebookBtnOffset = ConnectedToFacebook ? new FixedVector2(-100 * Stage.FixNoStretch, BOTTOM) : new FixedVector2(-100 * Stage.FixNoStretch, TOP);
		m_vTwitterBtnOffset  = ConnectedToTwitter  ? new FixedVector2(100 * Stage.FixNoStretch, BOTTOM)  : new FixedVector2(100 * Stage.FixNoStretch, TOP);
	}
	
	/// <summary>
	/// Starts the auto-close countdown only when both networks are connected; otherwise it stops
	/// the count. The accumulated time is not cleared here.
	/// </summary>
	public void UpdateClosingTimerTrigger()
	{
		m_bStartClosingTimer = ConnectedToFacebook 
							&& ConnectedToTwitter;
	}
		
	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);
		// Every element of the left-hand column adds m_fStretchOffsetX, so a widened background
		// moves the whole column together.
		m_spriteGirl.CenterPos		 = this.CenterPos + new FixedVector2(-185 * Stage.FixNoStretch + m_fStretchOffsetX, -30 * Stage.FixNoStretch);
		m_textBenefits.CenterPos	 = this.CenterPos + new FixedVector2(-100 * Stage.FixNoStretch + m_textBenefits.Width * m_textBenefits.Scale / 2 + m_fStretchOffsetX, -90 * Stage.FixNoStretch);
		m_spriteDiamond.CenterPos	 = this.CenterPos + new FixedVector2( -90 * Stage.FixNoStretch + m_fStretchOffsetX, -60 * Stage.FixNoStretch);
		// Each benefit text is placed against its icon. Half its scaled width is added, so its
		// left edge starts 20 units right of the icon centre.
		m_textBenefit1.CenterPos	 = m_spriteDiamond.CenterPos + new FixedVector2(20 * Stage.FixNoStretch + m_textBenefit1.Width * m_textBenefit1.Scale / 2,  3 * Stage.FixNoStretch);
		m_spriteShield.CenterPos	 = this.CenterPos + new FixedVector2( -90 * Stage.FixNoStretch + m_fStretchOffsetX, -20 * Stage.FixNoStretch);
		m_textBenefit2.CenterPos	 = m_spriteShield.CenterPos + new FixedVector2(20 * Stage.FixNoStretch + m_textBenefit2.Width * m_textBenefit2.Scale / 2,  3 * Stage.FixNoStretch);
		m_spriteSmile.CenterPos	 	 = this.CenterPos + new FixedVector2( -90 * Stage.FixNoStretch + m_fStretchOffsetX,  20 * Stage.FixNoStretch);
		m_textBenefit3.CenterPos	 = m_spriteSmile.CenterPos + new FixedVector2(20 * Stage.FixNoStretch + m_textBenefit3.Width * m_textBenefit3.Scale / 2, 3 * Stage.FixNoStretch);
		
		m_textNote.CenterPos		= this.CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 70 * Stage.FixNoStretch);
		
		BtnConnectFacebook.Entity.CenterPos	= this.CenterPos + m_vFacebookBtnOffset;
		// The "Connected" badge shares the button's centre, so one of the two is seen in the same
		// spot depending on the connection state.
		m_spriteFConnected.CenterPos		= BtnConnectFacebook.Entity.CenterPos;

		BtnConnectTwitter.Entity.CenterPos	= this.CenterPos + m_vTwitterBtnOffset;
		m_spriteTConnected.CenterPos		= BtnConnectTwitter.Entity.CenterPos;
		
		// The diamond and gold amounts sit 45 units left and right of their button's centre, at
		// the side-dependent Y offset.
		m_facebookBonus1.CenterPos			= BtnConnectFacebook.Entity.CenterPos + new FixedVector2(-45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
		m_facebookBonus2.CenterPos			= BtnConnectFacebook.Entity.CenterPos + new FixedVector2( 45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
		
		m_twitterBonus1.CenterPos			= BtnConnectTwitter.Entity.CenterPos + new FixedVector2(-45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
		m_twitterBonus2.CenterPos			= BtnConnectTwitter.Entity.CenterPos + new FixedVector2( 45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
		
		if (m_bStartClosingTimer)
		{
			m_fClosePanelTimer += fDeltaTime;
		}
		
		// With LoginPanelCloseTime of, say, 2 and frames of 0.5, the fourth frame after both
		// networks connect reaches 2. That frame clicks the close button once, then clears the
		// flag and the timer so the click is not repeated.
		if (m_fClosePanelTimer >= Global.Consts.SocialBonuses.LoginPanelCloseTime)
		{
			this.BtnClose.RaiseOnClickEvent();
			m_bStartClosingTimer = false;
			m_fClosePanelTimer = 0;
		}
	}
		
	#endregion
	
	#region Data
	
	readonly RelatedButtons m_loginButtons;
	
	readonly SpriteWithText m_spriteFConnected;
	readonly SpriteWithText m_spriteTConnected;
	readonly Sprite2D m_spriteGirl;
	readonly Sprite2D m_spriteDiamond;
	readonly Sprite2D m_spriteShield;
	readonly Sprite2D m_spriteSmile;
	readonly Text m_textBenefits;
	readonly Text m_textBenefit1;
	readonly Text m_textBenefit2;
	readonly Text m_textBenefit3;
	readonly Text m_textNote;
	readonly BenefitsInfo m_facebookBonus1;
	readonly BenefitsInfo m_facebookBonus2;
	readonly BenefitsInfo m_twitterBonus1;
	readonly BenefitsInfo m_twitterBonus2;
	

	
	bool  m_bStartClosingTimer;
	FixedPoint m_fClosePanelTimer = 0;
	readonly FixedPoint m_fStretchOffsetX = 0;
	
	/// <summary>
	/// The defaults match the disconnected layout: X ±100 and Y = 135 (TOP).
	/// </summary>
	private static FixedVector2 m_vFacebookBtnOffset = new FixedVector2(-100 * Stage.FixNoStretch, 135 * Stage.FixNoStretch);
	private static FixedVector2 m_vTwitterBtnOffset  = new FixedVector2( 100 * Stage.FixNoStretch, 135 * Stage.FixNoStretch);
	
	private static FixedPoint m_fBonusCurrenciesOffsetY;
	
	#endregion
}
