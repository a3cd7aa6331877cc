/*
 * Builds the options panel: a notifications checkbox, music and sound options, an optional
 * player-name editor, privacy policy, terms of service and about buttons, and Facebook and Twitter
 * login buttons with bonus displays. Build defines and platform choose which parts appear:
 * ShowSocialControls decides whether the social block is on screen and how the layout is sized,
 * and IsBattleTowers1 picks checkbox or slider volume options and drops the name editor. The
 * constructor creates all elements, then UpdateConnectionButtons sets login-related visibility and
 * the button offsets that Update reads. Update re-places everything around the panel centre each
 * frame and writes the music and sound values back to SharedState and the audio players.
 */
using System;
using UnityEngine;

public class OptionsPanel: Panel
{
	private readonly CheckBoxOption m_notificationsOption;
	private readonly FloatValueOption m_musicOption;
	private readonly FloatValueOption m_soundOption;
	private readonly Option m_playerNameOption;
	
	private readonly Sprite2D m_spritePicture;
	
	private readonly SpriteWithText m_spriteFConnected;
	private readonly SpriteWithText m_spriteTConnected;
	private readonly Text m_textNote;
	
	// These are the FB and Twitter bonuses available for the particular player
	private readonly BenefitsInfo m_facebookBonus1;
	private readonly BenefitsInfo m_facebookBonus2;
	private readonly BenefitsInfo m_twitterBonus1;
	private readonly BenefitsInfo m_twitterBonus2;

	/// <summary>
	/// Written by UpdateConnectionButtons and read by Update to place the login buttons; being
	/// static, they are shared by all OptionsPanel instances.
	/// </summary>
	private static FixedVector2 m_vFacebookBtnOffset;
	private static FixedVector2 m_vTwitterBtnOffset;
	private static FixedPoint m_fBonusCurrenciesOffsetY;

	public OptionsPanel(CampaignMap stage, CommonElements commonElements, LoginPanelElements loginElements, int nDepth) : base(stage, commonElements,
	                                                                                                                           520 * Stage.FixNoStretch,
	                                                                                                                           260 *
	                                                                                                                           Stage.FixNoStretch,
	                                                                                                                           stage.Game.SharedState.
	                                                                                                                           	Texts.GetText(
	                                                                                                                           		"Options"),
	                                                                                                                           commonElements.m_texBtnX,
	                                                                                                                           nDepth)
	{
		// All option rows start from this offset and step 35 units down in y; with social controls
		// the notifications row lands at (75, -85) and the name row at (75, 20), without them at
		// (40, -55) and (40, 50), all times FixNoStretch.
		FixedVector2 vBeginningOffset = ShowSocialControls
											? new FixedVector2(0 * Stage.FixNoStretch, -50 * Stage.FixNoStretch)
											: new FixedVector2(-35 * Stage.FixNoStretch, -20 * Stage.FixNoStretch);
		FixedVector2 vOffsetNotifications = vBeginningOffset + new FixedVector2(75 * Stage.FixNoStretch, -35 * Stage.FixNoStretch);
		FixedVector2 vOffsetMusic = vBeginningOffset + new FixedVector2(75 * Stage.FixNoStretch, 0 * Stage.FixNoStretch);
		FixedVector2 vOffsetSound = vBeginningOffset + new FixedVector2(75 * Stage.FixNoStretch, 35 * Stage.FixNoStretch);
		FixedVector2 vOffsetPlayerName = vBeginningOffset + new FixedVector2(75 * Stage.FixNoStretch, 70 * Stage.FixNoStretch);
		m_notificationsOption = new CheckBoxOption(World, RelatedButtons, stage.m_texOptionsCheckbox, stage.m_texOptionsCheck,
												   commonElements.FontSmall, nDepth + 2, vOffsetNotifications,
												   SharedState.Texts.GetText("Notifications"), SharedState.NotificationsEnabled);
		// Subscribed after construction, so the checkbox's initial state set from
		// SharedState.NotificationsEnabled triggers no wrapper calls here.
		m_notificationsOption.CheckChanged += OnOptionNotificationsCheckboxClick;
		AngelFont fontTextsForOptions = commonElements.FontSmall;
		m_musicOption = CreateSoundOrMusicOption(stage, fontTextsForOptions, nDepth + 2, vOffsetMusic, SharedState.Texts.GetText("Music"),
												 SharedState.MasterMusicVolume);
		m_soundOption = CreateSoundOrMusicOption(stage, fontTextsForOptions, nDepth + 2, vOffsetSound, SharedState.Texts.GetText("Sound"),
												 SharedState.MasterSoundVolume);
		m_playerNameOption = CreatePlayerNameOption(commonElements.m_texBtnEmpty[4], fontTextsForOptions, nDepth + 2, vOffsetPlayerName);

		m_spritePicture = World.Sprites.Create();
		m_spritePicture.Texture = stage.m_texOptionsPic;
		m_spritePicture.ResizeToTextureFixNoStretch();
		m_spritePicture.Depth = nDepth + 2;

		Sprite2D spritePrivacyPolicy = World.Sprites.Create();
		spritePrivacyPolicy.Texture = commonElements.m_texBtnEmpty[1];
		spritePrivacyPolicy.ResizeToTextureFixNoStretch();
		spritePrivacyPolicy.Depth = nDepth + 2;
		// The button sprite is invisible; only the label drawn above it at nDepth + 3 shows, while
		// the sprite still backs the button.
		spritePrivacyPolicy.Alpha = 0f;
		BtnPrivacyPolicy = ButtonFactory.CreateOptionsPanelSpecialButton(spritePrivacyPolicy);
		RelatedButtons.Add(BtnPrivacyPolicy);

		Text textPrivacyPolicy = World.Texts.Create();
		textPrivacyPolicy.Font = commonElements.FontSmall;
		textPrivacyPolicy.Depth = nDepth + 3;
		textPrivacyPolicy.Scale = 0.55f;
		textPrivacyPolicy.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		textPrivacyPolicy.Value = SharedState.Texts.GetText("PrivacyPolicy");
		textPrivacyPolicy.ResizeToFitTextFixNoStretch();
		// The labels are placed once from the sprite positions here; afterwards each label is
		// paired with its sprite in m_lockedEntitiesManager, whose Update runs at the end of
		// Update after the buttons have been moved.
		textPrivacyPolicy.CenterPos = spritePrivacyPolicy.CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 2 * Stage.FixNoStretch);
		textPrivacyPolicy.Alpha = 1;
		
		Sprite2D spriteTermsOfService = World.Sprites.Create();
		spriteTermsOfService.Texture = commonElements.m_texBtnEmpty[1];
		spriteTermsOfService.ResizeToTextureFixNoStretch();
		spriteTermsOfService.Depth = nDepth + 2;
		spriteTermsOfService.Alpha = 0f;
		
		BtnTermsOfService = ButtonFactory.CreateOptionsPanelSpecialButton(spriteTermsOfService);
		RelatedButtons.Add(BtnTermsOfService);
		
		Text textTermsOfService = World.Texts.Create();
		textTermsOfService.Font = commonElements.FontSmall;
		textTermsOfService.Depth = nDepth + 3;		
		textTermsOfService.Scale = 0.55f;
		textTermsOfService.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		textTermsOfService.Value = SharedState.Texts.GetText("TermsOfService");
		textTermsOfService.ResizeToFitTextFixNoStretch();
		textTermsOfService.CenterPos = spriteTermsOfService.CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 2 * Stage.FixNoStretch);
		textTermsOfService.Alpha = 1;
		
		m_lockedEntitiesManager.Lock(textPrivacyPolicy, spritePrivacyPolicy);
		m_lockedEntitiesManager.Lock(textTermsOfService, spriteTermsOfService);

		var spriteFConnect = new SpriteWithText(World, new FastTexture[] {loginElements.m_texLoginFacebook},
		                                        commonElements.FontMain);
		spriteFConnect.TextValue = SharedState.Texts.GetText("Login");
		spriteFConnect.TextScaleMult = 0.6f;
		spriteFConnect.TextOffset = new FixedVector2(10 * Stage.FixNoStretch, 0);
		spriteFConnect.Depth = nDepth + 3;
		BtnConnectFacebook = ButtonFactory.CreateMainMenuButton(spriteFConnect);
		RelatedButtons.Add(BtnConnectFacebook);
		var spriteTConnect = new SpriteWithText(World, new FastTexture[] {loginElements.m_texLoginTwitter},
		                                        commonElements.FontMain);
		spriteTConnect.TextValue = SharedState.Texts.GetText("Login");
		spriteTConnect.TextScaleMult = 0.6f;
		spriteTConnect.TextOffset = new FixedVector2(13 * Stage.FixNoStretch, 0);
		spriteTConnect.Depth = nDepth + 3;		
		BtnConnectTwitter = ButtonFactory.CreateMainMenuButton(spriteTConnect);
		RelatedButtons.Add(BtnConnectTwitter);
		
		var spriteAbout = new SpriteWithText(World, commonElements.m_texBtnEmpty[3], commonElements.FontSmall);
		spriteAbout.TextValue = SharedState.Texts.GetText("About");
		spriteAbout.TextScaleMult = 0.55f;
		spriteAbout.TextOffset = new FixedVector2(0, 2 * Stage.FixY);
		spriteAbout.Depth = nDepth + 2;
		// The About button's sprite is transparent from the start; its text is set separately
		// through SpriteWithText.
		spriteAbout.Alpha = 0f;
		BtnAbout = ButtonFactory.CreateMainMenuButton(spriteAbout);
		RelatedButtons.Add(BtnAbout);
		
		m_spriteFConnected = new SpriteWithText(World, new FastTexture[] {loginElements.m_texConnectedFacebook},
		                                        commonElements.FontSmall);
		m_spriteFConnected.TextValue = SharedState.Texts.GetText("Connected");
		m_spriteFConnected.TextScaleMult = 0.6f;
		m_spriteFConnected.TextOffset = new FixedVector2(13 * Stage.FixNoStretch, 3 * Stage.FixNoStretch);
		m_spriteFConnected.Colour = Global.Consts.UI.FontColour.FacebookColour;
		m_spriteFConnected.Depth = nDepth + 3;
		// The "Connected" badges start hidden; UpdateConnectionButtons shows them only for
		// networks that are connected.
		m_spriteFConnected.Alpha = 0;
		m_spriteTConnected = new SpriteWithText(World, new FastTexture[] {loginElements.m_texConnectedTwitter},
		                                        commonElements.FontSmall);
		m_spriteTConnected.TextValue = SharedState.Texts.GetText("Connected");
		m_spriteTConnected.TextScaleMult = 0.6f;
		m_spriteTConnected.TextOffset = new FixedVector2(13 * Stage.FixNoStretch, 3 * Stage.FixNoStretch);
		m_spriteTConnected.Colour = Global.Consts.UI.FontColour.TwitterColour;
		m_spriteTConnected.Depth = nDepth + 3;		
		m_spriteTConnected.Alpha = 0;

		m_textNote = World.Texts.Create();
		m_textNote.Font = commonElements.FontSmall;
		m_textNote.Value = SharedState.Texts.GetText("NoteWeNeverPost");
		m_textNote.ResizeToFitTextFixNoStretch();
		m_textNote.Depth = nDepth + 2;
		m_textNote.Scale = 0.63f;
		m_textNote.Colour = SharedState.Side == ESide.Order
								? Global.Consts.UI.FontColour.OrderMoney
								: Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

		int nFacebookVictoryBonusD = Global.Consts.SocialBonuses.FacebookLoginDiamonds;
		int nFacebookVictoryBonusG = Global.Consts.SocialBonuses.FacebookLoginGold;
		int nTwitterVictoryBonusD = Global.Consts.SocialBonuses.TwitterLoginDiamonds;
		int nTwitterVictoryBonusG = Global.Consts.SocialBonuses.TwitterLoginGold;
		Color benefitsTextColour = SharedState.Side == ESide.Order
										? Global.Consts.UI.FontColour.OrderMenuInfoTextColour
										: Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		m_facebookBonus1 = new BenefitsInfo(World, commonElements.m_texCurrency[0], commonElements.FontSmall, benefitsTextColour, nFacebookVictoryBonusD, nDepth + 2);
		m_facebookBonus2 = new BenefitsInfo(World, commonElements.m_texCurrency[1], commonElements.FontSmall, benefitsTextColour, nFacebookVictoryBonusG, nDepth + 2);
		m_twitterBonus1 = new BenefitsInfo(World, commonElements.m_texCurrency[0], commonElements.FontSmall, benefitsTextColour, nTwitterVictoryBonusD, nDepth + 2);
		m_twitterBonus2 = new BenefitsInfo(World, commonElements.m_texCurrency[1], commonElements.FontSmall, benefitsTextColour, nTwitterVictoryBonusG, nDepth + 2);
		m_facebookBonus1.IconScale = Global.Consts.SocialBonuses.IconsScale;
		m_facebookBonus2.IconScale = Global.Consts.SocialBonuses.IconsScale;
		m_twitterBonus1.IconScale = Global.Consts.SocialBonuses.IconsScale;
		m_twitterBonus2.IconScale = Global.Consts.SocialBonuses.IconsScale;

		HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 260 * Stage.FixY);
		VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 260 * Stage.FixY);

		// Vertical offset of the bonus icons from each login button: -27 units for Order, -30
		// otherwise.
		m_fBonusCurrenciesOffsetY = SharedState.Side == ESide.Order ? -27 * Stage.FixNoStretch : -30 * Stage.FixNoStretch;

		// In the Unity editor both networks always count as not connected, so the login buttons
		// and any unclaimed bonuses show.
		ConnectedToFacebook = !Platform.IsUnityEditor && m_game.MainServerCommunications.CanPublishOnFacebook();
		ConnectedToTwitter = !Platform.IsUnityEditor && m_game.TwitterWrapper.isLoggedIn();

		// Fit higher contents
		if (ShowSocialControls)
		{
			// With social controls the background is widened, if needed, to the scaled note width
			// plus a 50 * FixX margin; a note 400 units wide at scale 0.63 needs 252 plus the
			// margin.
			SpritePanelBackground.Width = MathFixed.Max(SpritePanelBackground.Width, m_textNote.Width*m_textNote.Scale + 50*Stage.FixX);
		}
		else
		{
			// Without social controls only the option rows and the link buttons remain, so the
			// background is shortened to 180 units.
			SpritePanelBackground.Height = 180 * Stage.FixNoStretch;
		}

		// Must run after the login buttons, badges and bonus entries exist, since it writes to all
		// of them and sets the offsets Update relies on.
		UpdateConnectionButtons();	// Affects visibility of above benefits
	}

	public Button BtnPrivacyPolicy { get; private set; }
	public Button BtnTermsOfService { get; private set; }
	public Button BtnConnectFacebook { get; private set; }
	public Button BtnConnectTwitter { get; private set; }
	public Button BtnAbout { get; private set; }

	/// <summary>
	/// Setting these only changes what the next UpdateConnectionButtons call shows; nothing else
	/// here reads them except Update for the note's visibility.
	/// </summary>
	public bool ConnectedToTwitter { get; set; }
	public bool ConnectedToFacebook { get; set; }

	private bool ShowSocialControls
	{
		// Social controls show only on Android or iPhone builds of BattleTowers1; anywhere else
		// Update moves them off screen.
		get { return Global.Defines.IsBattleTowers1 && (Platform.IsUnityAndroid || Platform.IsUnityIPhone); }
	}

	private FloatValueOption CreateSoundOrMusicOption(CampaignMap stage, AngelFont font, int nDepth, FixedVector2 vOffset, string strOption, FixedPoint fValue)
	{
		FloatValueOption option;
		// Both branches return a FloatValueOption, so Update and UpdateOptions treat the music and
		// sound options the same way in either build.
		if (Global.Defines.IsBattleTowers1)
		{
			option = new CheckBoxOption(World, font, nDepth, vOffset, strOption, fValue, RelatedButtons, stage.m_texOptionsCheckbox, stage.m_texOptionsCheck);
		}
		else
		{
			option = new SliderOption(m_game, font, nDepth, vOffset, strOption, fValue);
		}
		return option;
	}

	private Option CreatePlayerNameOption(FastTexture texButton, AngelFont font, int nDepth, FixedVector2 vPosOffset)
	{
		// For BattleTowers1 builds there is no name editor and null is returned, which Update
		// checks before updating it.
		if (!Global.Defines.IsBattleTowers1)
		{
			var option = new PlayerNameEditOption(m_game, RelatedButtons, texButton, font, nDepth, vPosOffset);
		    option.PlayerNameChangeClick += OnPlayerNameChangeClick;
			return option;
		}

		return null;
	}

	private void OnPlayerNameChangeClick(object sender, EventArgs e)
	{
		PlayerNameChangeClick.SafeRaise(this);
	}

	public event EventHandler PlayerNameChangeClick;

	protected override void OnVisibilityChanged()
	{
		// Keeps every button of the panel inactive while the panel is hidden.
		RelatedButtons.Active = Visible;
	}

	private void OnOptionNotificationsCheckboxClick(object sender, EventArgs e)
	{
		// The new checkbox state is saved first, then the matching pair of wrapper calls is made
		// with the same on or off value.
		SharedState.NotificationsEnabled = m_notificationsOption.Checked;

		if (SharedState.NotificationsEnabled)
		{
			Wrappers.OnNotificationsEnabled();
			Wrappers.OnInsightCenterGlobalNotificationsEnabled(true);
		}
		else
		{
			Wrappers.OnNotificationsDisabled();
			Wrappers.OnInsightCenterGlobalNotificationsEnabled(false);
		}
	}

	public void UpdateConnectionButtons()
	{
		// Bonuses are shown for a network only while it is not connected and its login reward has
		// not yet been granted.
		bool facebookBonusesAvailable = !ConnectedToFacebook && !SharedState.FacebookLoginRewarded;
		bool twitterBonusesAvailable = !ConnectedToTwitter && !SharedState.TwitterLoginRewarded;

		// A connected network hides and deactivates its login button and shows the badge in its
		// place.
		BtnConnectFacebook.SetAlphaForAllStates(ConnectedToFacebook ? 0 : 1);
		BtnConnectFacebook.Active = !ConnectedToFacebook;
		m_spriteFConnected.Alpha = ConnectedToFacebook ? 1 : 0;
		m_facebookBonus1.Visible = facebookBonusesAvailable;
		m_facebookBonus2.Visible = facebookBonusesAvailable;

		BtnConnectTwitter.SetAlphaForAllStates(ConnectedToTwitter ? 0 : 1);
		BtnConnectTwitter.Active = !ConnectedToTwitter;
		m_spriteTConnected.Alpha = ConnectedToTwitter ? 1 : 0;
		m_twitterBonus1.Visible = twitterBonusesAvailable;
		m_twitterBonus2.Visible = twitterBonusesAvailable;

		// A connected network's button position moves from 130 to 105 units in y; x stays at -100
		// for Facebook and 100 for Twitter.
		m_vFacebookBtnOffset = !ConnectedToFacebook
								? new FixedVector2(-100 * Stage.FixNoStretch, 130 * Stage.FixNoStretch)
		                       	: new FixedVector2(-100 * Stage.FixNoStretch, 105 * Stage.FixNoStretch);
		m_vTwitterBtnOffset = !ConnectedToTwitter
								? new FixedVector2(100 * Stage.FixNoStretch, 130 * Stage.FixNoStretch)
		                       	: new FixedVector2(100 * Stage.FixNoStretch, 105 * Stage.FixNoStretch);
	}

	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		// When social controls are hidden, everything placed from vActualCenterPos is shifted five
		// screen widths right, off screen, instead of being removed.
		FixedVector2 vSocialControlsOffset = ShowSocialControls
												 ? FixedVector2.zero
												 : new FixedVector2(5 * Stage.ScreenWidth, 0);
		FixedVector2 vActualCenterPos = CenterPos + vSocialControlsOffset;
		
		// The note is shown unless both networks are connected.
		m_textNote.Alpha = ConnectedToFacebook && ConnectedToTwitter ? 0 : 1;
		m_textNote.CenterPos = vActualCenterPos + new FixedVector2(0 * Stage.FixNoStretch, 75 * Stage.FixNoStretch);

		BtnConnectFacebook.Entity.CenterPos = vActualCenterPos + m_vFacebookBtnOffset;
		BtnConnectTwitter.Entity.CenterPos = vActualCenterPos + m_vTwitterBtnOffset;

		// Badges take the login button position so they appear where the hidden button was.
		m_spriteFConnected.CenterPos = BtnConnectFacebook.Entity.CenterPos;
		m_spriteTConnected.CenterPos = BtnConnectTwitter.Entity.CenterPos;

		m_facebookBonus1.CenterPos = BtnConnectFacebook.Entity.CenterPos + new FixedVector2(-45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
		m_facebookBonus2.CenterPos = BtnConnectFacebook.Entity.CenterPos + new FixedVector2(45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
		m_twitterBonus1.CenterPos = BtnConnectTwitter.Entity.CenterPos + new FixedVector2(-45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
		m_twitterBonus2.CenterPos = BtnConnectTwitter.Entity.CenterPos + new FixedVector2(45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);

		m_spritePicture.CenterPos = ShowSocialControls
										? CenterPos + new FixedVector2(-135 * Stage.FixNoStretch, -50 * Stage.FixNoStretch)
										: CenterPos + new FixedVector2(-170 * Stage.FixNoStretch, -5 * Stage.FixNoStretch);

		FixedPoint fOffsetX = 110 * Stage.FixNoStretch;
		// The privacy and terms buttons sit 110 units left and right of centre, 40 units down with
		// social controls or 67 without.
		FixedPoint fOffsetY = ShowSocialControls ? 40 * Stage.FixNoStretch : 67 * Stage.FixNoStretch;
		BtnPrivacyPolicy.SetPositionForAllStates(vActualCenterPos + new FixedVector2(-fOffsetX, fOffsetY));
		BtnPrivacyPolicy.UpdateSurface();

		BtnTermsOfService.SetPositionForAllStates(vActualCenterPos + new FixedVector2(fOffsetX, fOffsetY));
		BtnTermsOfService.UpdateSurface();
		
		FixedPoint fPanelSocialControlsOffset = !ShowSocialControls ? 0 : 5 * Stage.ScreenWidth;
		// The About button is the reverse of the social block: on the background's edge at half
		// its height when social controls are hidden, and five screen widths off screen when they
		// are shown.
		BtnAbout.SetPositionForAllStates(CenterPos + new FixedVector2(fPanelSocialControlsOffset, SpritePanelBackground.Height / 2));
		BtnAbout.UpdateSurface();

		// Update options + keep in sync
		m_notificationsOption.Update(CenterPos);
		m_musicOption.Update(CenterPos);
		m_soundOption.Update(CenterPos);
		if (m_playerNameOption != null)
		{
			m_playerNameOption.Update(CenterPos);
		}
		m_lockedEntitiesManager.Update();
		// Runs last each frame so volume changes made through the options this frame are applied
		// right away.
		UpdateOptions();
	}

	private void UpdateOptions()
	{
		// The fixed-point value is kept in SharedState and converted to float for the audio
		// players.
		SharedState.MasterMusicVolume = m_musicOption.Value;
		m_game.MusicPlayer.volume = m_musicOption.Value.ToFloat();
		SharedState.MasterSoundVolume = m_soundOption.Value;
		m_game.SoundPlayer.volume = m_soundOption.Value.ToFloat();
	}
}
