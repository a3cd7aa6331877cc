/*
 * Runs the pre-game panel for the global mode. It shows a list of countries with scores, a list of
 * cities for the selected country, a status line for device location detection, a row of victory
 * rewards and a Play button. DeviceLocationRefresher events drive the status text and supply the
 * detected location, while GlobalScoreTracker events set flags once the country list and the
 * device country's city list have refreshed. Each Update may show the location settings dialog,
 * auto-selects the detected country and adds the detected country and city to the tracker. It then
 * lays everything out and enables Play only once the location and both lists are ready.
 */
using System;
using System.Collections.Generic;
using AudioClip = UnityEngine.AudioClip;

public class GlobalGamePanel : Panel
{
	/// <summary>
	/// The title comes from the static GetCurrentSideText because an instance method cannot be
	/// called inside the base constructor's arguments. The Order and Chaos sides use different
	/// title keys.
	/// </summary>
	public GlobalGamePanel(Stage stage, CommonElements commonElements, ShopElements shopElements,
							MissionsPanelElements missionsPanelElements, int nDepth, AudioClip sndClick)
		: base(stage, commonElements, (FixedPoint)780 * Stage.FixNoStretch, (FixedPoint)348 * Stage.FixNoStretch,
			   GetCurrentSideText(stage.Game, "GlobalOrder", "GlobalChaos"), commonElements.m_texBtnX, nDepth)
	{
		m_commonElements = commonElements;

		// Play button
		m_spriteVerticalDashedLine = World.Sprites.Create();
		m_spriteVerticalDashedLine.Texture = shopElements.m_texShopTextures[8];
		m_spriteVerticalDashedLine.ResizeToTextureFixNoStretch();
		m_spriteVerticalDashedLine.Depth = nDepth + 2;
		m_spriteVerticalDashedLine.Height *= (FixedPoint)0.8f;

		m_spritePlay = new SpriteWithText(World, commonElements.m_texBtnEmptyDisabled[2], commonElements.FontMain);
		// m_detectedDeviceLocation is still null at this point, so IsPlayButtonActive returns
		// false before it touches m_globalScoreTracker, which is assigned later. The text
		// therefore starts in its inactive form, and UpdateControls rebuilds it every frame.
		m_spritePlay.TextValue = FormatPlayText(m_game);
		m_spritePlay.TextScaleMult = (FixedPoint)0.6f;
		m_spritePlay.Depth = nDepth + 2;
		m_spritePlay.Colour = GetCurrentSideTitleTextColor();
		m_spritePlay.Alpha = (FixedPoint)0;

		// World Text
		m_textWorld = World.Texts.Create();
		m_textWorld.Font = commonElements.FontSmall;
		m_textWorld.Value = "World:";
		m_textWorld.ResizeToFitTextFixNoStretch();
		m_textWorld.Depth = nDepth + 2;
		m_textWorld.Scale = (FixedPoint)1f;
		m_textWorld.Colour = GetCurrentSideInfoTextColor();

		// Country Text
		m_textSelectedCountry = World.Texts.Create();
		m_textSelectedCountry.Font = commonElements.FontSmall;
		m_textSelectedCountry.Depth = nDepth + 2;
		m_textSelectedCountry.Scale = (FixedPoint)1f;
		m_textSelectedCountry.Colour = GetCurrentSideInfoTextColor();

		// Loading Countries Text
		m_textLoadingCountries = World.Texts.Create();
		m_textLoadingCountries.Font = commonElements.FontSmall;
		m_textLoadingCountries.Value = SharedState.Texts.GetText("Loading");
		m_textLoadingCountries.ResizeToFitTextFixNoStretch();
		m_textLoadingCountries.Depth = nDepth + 2;
		m_textLoadingCountries.Scale = (FixedPoint)0.8f;
		m_textLoadingCountries.Colour = GetCurrentSideInfoTextColor();

		// Loading Cities Text
		m_textLoadingCities = World.Texts.Create();
		m_textLoadingCities.Font = commonElements.FontSmall;
		m_textLoadingCities.Value = SharedState.Texts.GetText("Loading");
		m_textLoadingCities.ResizeToFitTextFixNoStretch();
		m_textLoadingCities.Depth = nDepth + 2;
		m_textLoadingCities.Scale = (FixedPoint)0.8f;
		m_textLoadingCities.Colour = GetCurrentSideInfoTextColor();

		// Location Detection Status Text
		m_textLocationDetectionStatus = World.Texts.Create();
		m_textLocationDetectionStatus.Font = commonElements.FontSmall;
		m_textLocationDetectionStatus.Value = string.Empty;
		m_textLocationDetectionStatus.ResizeToFitTextFixNoStretch();
		m_textLocationDetectionStatus.Depth = nDepth + 2;
		m_textLocationDetectionStatus.Scale = (FixedPoint)0.8f;
		m_textLocationDetectionStatus.Colour = GetCurrentSideInfoTextColor();

		// Rewards text
		m_textRewardsForVictory = World.Texts.Create();
		m_textRewardsForVictory.Font = commonElements.FontSmall;
		m_textRewardsForVictory.Value = SharedState.Texts.GetText("RewardsForVictory");
		m_textRewardsForVictory.ResizeToFitTextFixNoStretch();
		m_textRewardsForVictory.Depth = nDepth + 2;
		m_textRewardsForVictory.Scale = (FixedPoint)0.8f;
		m_textRewardsForVictory.Colour = GetCurrentSideInfoTextColor();

		// Reward bar
		m_spriteRewardsBar = World.Sprites.Create();
		m_spriteRewardsBar.Texture = missionsPanelElements.m_texMissionsPanelPics[(int)EMissionsPanelPic.RewardBar];
		m_spriteRewardsBar.ResizeToTextureFixNoStretch();
		m_spriteRewardsBar.Width *= (FixedPoint)1.3f;
		m_spriteRewardsBar.Depth = nDepth + 2;

		// Reward values
		m_rowOfRewardValues = new RowOfEntities2D();

		// Reward pieces are added left to right: the "You" label and 8, a spacer, the country
		// label and 1, a spacer, then the city label and 1. Only the country and city labels are
		// kept in fields, because SetRewardValuesText renames them once the location is known.
		CreateRewardText(commonElements, SharedState.Texts.GetText("You") + ": ");
		CreateRewardNumber(commonElements, 8);
		CreateRewardText(commonElements, "   ");
		m_textCountry = CreateRewardText(commonElements, "Country: ");
		CreateRewardNumber(commonElements, 1);
		CreateRewardText(commonElements, "   ");
		m_textCity = CreateRewardText(commonElements, "City: ");
		CreateRewardNumber(commonElements, 1);

		m_rowOfRewardValues.Depth = nDepth + 3;

		// Only the country list reports clicks, through NameSelected. The city list has no handler
		// and does not emphasise a selected item.
		m_countryWithScoreListBox = new NameWithScoreListBox(m_game, commonElements, CountryListBoxPos,
															 (FixedPoint)356 * Stage.FixNoStretch, (FixedPoint)210 * Stage.FixNoStretch, nDepth + 2,
															 (FixedPoint)30 * Stage.FixNoStretch, (FixedPoint)1, (FixedPoint)1, true /* bEmphasizeSelectedItem */);
		m_countryWithScoreListBox.NameSelected += OnPlayerSelectsCountry;

		m_cityWithScoreListBox = new NameWithScoreListBox(m_game, commonElements, CityListBoxPos,
														  (FixedPoint)356 * Stage.FixNoStretch, (FixedPoint)210 * Stage.FixNoStretch, nDepth + 2,
														  (FixedPoint)30 * Stage.FixNoStretch, (FixedPoint)1, (FixedPoint)1, false /* bEmphasizeSelectedItem */);

		// Panel positions
		HiddenPanelPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth * 1.5f), (FixedPoint)270 * Stage.FixY);
		VisiblePanelPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth / 2), (FixedPoint)270 * Stage.FixY);

		// Controls
		BtnPlay = ButtonFactory.CreateMainMenuButton(m_spritePlay);
		BtnPlay.Active = false;
		RelatedButtons.Add(BtnPlay);

		BtnClose.ClickSound = sndClick;
		BtnPlay.ClickSound = sndClick;
		m_sndCountrySelectedClick = sndClick;

		// Device Location Refresher
		DeviceLocationRefresher deviceLocationRefresher = m_game.DeviceLocationRefresher;
		// Detection events arrive through these handlers. The start and progress handlers refresh
		// the countdown text, OnLocationRefreshEnded stores the location, and OnErrorOccured
		// requests a retry.
		deviceLocationRefresher.CoordinateDetectionStarted += OnCoordinateDetectionStarted;
		deviceLocationRefresher.CoordinateDetectionProgressTick += OnCoordinateDetectionProgressTick;
		deviceLocationRefresher.LocationResolutionStarted += OnLocationResolutionStarted;
		deviceLocationRefresher.LocationResolutionProgressTick += OnLocationResolutionProgressTick;
		deviceLocationRefresher.LocationRefreshEnded += OnLocationRefreshEnded;
		deviceLocationRefresher.ErrorOccured += OnErrorOccured;

		// Global Score Tracker
		m_globalScoreTracker = m_game.GlobalScoreTracker;
		m_globalScoreTracker.CountriesWithScoresRefreshEnded += OnCountriesWithScoresRefreshEnded;
		m_globalScoreTracker.CountryCitiesWithScoresRefreshEnded += OnCountryCitiesWithScoresRefreshEnded;

		// Empty means no country has been chosen yet, and TryAutoSelectCountry relies on this to
		// fill in the detected country.
		m_strSelectedCountry = string.Empty;
	}

	public Button BtnPlay { get; private set; }

	readonly CommonElements m_commonElements;
	readonly Sprite2D m_spriteVerticalDashedLine;
	readonly SpriteWithText m_spritePlay;
	readonly Text m_textLoadingCountries;
	readonly Text m_textLoadingCities;
	readonly Text m_textLocationDetectionStatus;
	readonly Sprite2D m_spriteRewardsBar;
	readonly Text m_textRewardsForVictory;
	readonly RowOfEntities2D m_rowOfRewardValues;
	readonly Text m_textCountry;
	readonly Text m_textCity;
	readonly Text m_textWorld;
	readonly Text m_textSelectedCountry;
	readonly NameWithScoreListBox m_countryWithScoreListBox;
	readonly NameWithScoreListBox m_cityWithScoreListBox;
	readonly AudioClip m_sndCountrySelectedClick;

	readonly GlobalScoreTracker m_globalScoreTracker;
	/// <summary>
	/// These flags are set by the tracker events and gate TryAddCurrentLocationCountryAndCity.
	/// </summary>
	bool m_bCountriesWithScoresRefreshed;
	bool m_bDeviceCountryCitiesWithScoresRefreshed;

	/// <summary>
	/// Null before the first refresh ends and again whenever coordinate detection restarts. The
	/// per-frame checks that use it test it for null first.
	/// </summary>
	Location m_detectedDeviceLocation;
	string m_strSelectedCountry;
	/// <summary>
	/// The dialog flag follows panel visibility, and the error flag is set by a coordinate failure.
	/// TryShowLocationSettingsDialog needs both to be true and clears both after showing the
	/// dialog.
	/// </summary>
	bool m_bShowLocationDialogOnError;
	bool m_bDeviceCoordinateRetrievalErrorOccured;

	/// <summary>
	/// With FixNoStretch at 1, two 356-wide lists centred 192 units either side of CenterPos leave
	/// a 28-unit gap in the middle, where the dashed line is drawn.
	/// </summary>
	FixedVector2 CountryListBoxPos { get { return CenterPos + new FixedVector2((FixedPoint)(-192) * Stage.FixNoStretch, -((FixedPoint)24 * Stage.FixNoStretch)); } }
	FixedVector2 CityListBoxPos { get { return CenterPos + new FixedVector2((FixedPoint)192 * Stage.FixNoStretch, -((FixedPoint)24 * Stage.FixNoStretch)); } }

	/// <summary>
	/// Adds a gold-coloured label to the reward row and returns it, so callers can keep the labels
	/// that are renamed later.
	/// </summary>
	Text CreateRewardText(CommonElements commonElements, string strText)
	{
		Text text = World.Texts.Create();
		text.Font = commonElements.FontSmall;
		text.Scale = (FixedPoint)0.8f;
		text.Value = strText;
		text.ResizeToFitTextFixNoStretch();
		text.Colour = Global.Consts.UI.FontColour.OrderGoldCurrency;
		m_rowOfRewardValues.Add(text);
		return text;
	}

	/// <summary>
	/// Adds a number in the diamonds colour. The value is fixed for the panel's lifetime and is not
	/// kept in a field.
	/// </summary>
	void CreateRewardNumber(CommonElements commonElements, int nNumber)
	{
		Text text = World.Texts.Create();
		text.Font = commonElements.FontSmall;
		text.Scale = (FixedPoint)0.8f;
		text.Value = Texts.FormatAndReplaceSpecialCharacters("[D]{0}", nNumber);
		text.ResizeToFitTextFixNoStretch();
		text.Colour = Global.Consts.UI.FontColour.OrderDiamondsCurrency;
		m_rowOfRewardValues.Add(text);
	}

	static string GetCurrentSideText(Game game, string strOrderKey, string strChaosKey)
	{
		string strKey = (game.SharedState.Side == ESide.Order) ? strOrderKey : strChaosKey;
		return game.SharedState.Texts.GetText(strKey);
	}

	UnityEngine.Color GetCurrentSideTitleTextColor()
	{
		return (SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
	}

	UnityEngine.Color GetCurrentSideInfoTextColor()
	{
		return (SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
	}

	/// <summary>
	/// Called from the constructor and on every frame from UpdateControls, so the digit prefix
	/// follows IsPlayButtonActive.
	/// </summary>
	string FormatPlayText(Game game)
	{
		string strDigitPrefix = IsPlayButtonActive() ? "[D]" : "[d]";
		return Texts.FormatAndReplaceSpecialCharacters("{0}{1} {2}", strDigitPrefix, 5, game.SharedState.Texts.GetText("Play"));
	}

	void OnCountriesWithScoresRefreshEnded(object sender, EventArgs e)
	{
		m_bCountriesWithScoresRefreshed = true;
	}

	/// <summary>
	/// Only a refresh of the device's own country counts. Refreshes for other countries the player
	/// browses leave the flag unchanged.
	/// </summary>
	void OnCountryCitiesWithScoresRefreshEnded(object sender, CountryCitiesWithScoresRefreshEndedEventArgs e)
	{
		if (m_detectedDeviceLocation != null && e.Country == m_detectedDeviceLocation.Country)
		{
			m_bDeviceCountryCitiesWithScoresRefreshed = true;
		}
	}

	/// <summary>
	/// Renames the country and city labels to the detected names and caps each at 300 units. It
	/// then re-lays the row and sets the bar to the row width plus 50 units of margin; for example,
	/// a 400-wide row gives a 450-wide bar at FixNoStretch 1.
	/// </summary>
	void SetRewardValuesText(string strCountry, string strCity)
	{
		m_textCountry.Value = strCountry + ": ";
		m_textCountry.ResizeToFitTextFixNoStretch();
		m_textCountry.Width = MathFixed.Min(m_textCountry.Width, (FixedPoint)300 * Stage.FixNoStretch);

		m_textCity.Value = strCity + ": ";
		m_textCity.ResizeToFitTextFixNoStretch();
		m_textCity.Width = MathFixed.Min(m_textCity.Width, (FixedPoint)300 * Stage.FixNoStretch);

		m_rowOfRewardValues.UpdateSpritePositions();

		m_spriteRewardsBar.Width = m_rowOfRewardValues.Width + (FixedPoint)50 * Stage.FixNoStretch;
	}

	/// <summary>
	/// Player clicks play the click sound; automatic selection calls OnCountrySelected directly,
	/// without it.
	/// </summary>
	void OnPlayerSelectsCountry(string strCountry)
	{
		m_game.SoundPlayer.PlayOneShot(m_sndCountrySelectedClick);
		OnCountrySelected(strCountry);
	}

	/// <summary>
	/// Requests the new country's cities and resets the city list's scrolling, since the old scroll
	/// state belonged to another country's list.
	/// </summary>
	void OnCountrySelected(string strCountry)
	{
		m_strSelectedCountry = strCountry;
		m_globalScoreTracker.StartRefreshingCountryCitiesWithScores(strCountry);
		m_cityWithScoreListBox.ResetScrolling();
		m_textSelectedCountry.Value = m_strSelectedCountry + ":";
		m_textSelectedCountry.ResizeToFitTextFixNoStretch();
	}

	/// <summary>
	/// A new detection forgets the previous location. This disables Play and pauses auto-selection
	/// and the tracker additions until the refresh ends.
	/// </summary>
	void OnCoordinateDetectionStarted(FixedPoint fRemainingWaitTime)
	{
		SetLocationDetectionStatus("DeterminingDeviceCoordinates", fRemainingWaitTime);
		m_detectedDeviceLocation = null;
	}

	void OnCoordinateDetectionProgressTick(FixedPoint fRemainingWaitTime)
	{
		SetLocationDetectionStatus("DeterminingDeviceCoordinates", fRemainingWaitTime);
	}

	void OnLocationResolutionStarted(FixedPoint fRemainingWaitTime)
	{
		SetLocationDetectionStatus("ResolvingDeviceLocation", fRemainingWaitTime);
	}

	void OnLocationResolutionProgressTick(FixedPoint fRemainingWaitTime)
	{
		SetLocationDetectionStatus("ResolvingDeviceLocation", fRemainingWaitTime);
	}

	/// <summary>
	/// Clearing the status with string.Empty brings the rewards back into view. The reward labels
	/// are renamed before the location is stored.
	/// </summary>
	void OnLocationRefreshEnded(Location location, ERefreshedLocationState refreshedLocationState)
	{
		SetLocationDetectionStatus(string.Empty);
		SetRewardValuesText(location.Country, location.City);
		m_detectedDeviceLocation = location;
	}

	/// <summary>
	/// Tracks visibility so the settings dialog appears only while the panel is shown. An error
	/// raised while the panel is hidden waits until it becomes visible.
	/// </summary>
	protected override void OnVisibilityChanged()
	{
		m_bShowLocationDialogOnError = Visible;
	}

	/// <summary>
	/// Every error shows the failure text and requests another refresh after
	/// DelayBeforeLocationRefreshRetry, but only FailedToDetermineDeviceCoordinates arms the
	/// settings dialog.
	/// </summary>
	void OnErrorOccured(EDeviceLocationRefreshError eLocationRefreshError, string strErrorMessage)
	{
		string strErrorStatus = SharedState.Texts.GetText("FailedToDetermineYourLocation");
		SetLocationDetectionStatus(strErrorStatus);

		m_bDeviceCoordinateRetrievalErrorOccured = (eLocationRefreshError == EDeviceLocationRefreshError.FailedToDetermineDeviceCoordinates);

		Logger.LogError("GlobalGamePanel --> OnErrorOccured(eLocationRefreshError = " + eLocationRefreshError + ", strErrorMessage = " + strErrorMessage + ")");

		m_game.DeviceLocationRefresher.TryStartLocationRefresh(Global.Consts.Multiplayer.GlobalGame.DelayBeforeLocationRefreshRetry);
	}

	/// <summary>
	/// Looks up the message by its key and replaces its {Seconds} token with
	/// fRemainingTime.ToInt().
	/// </summary>
	void SetLocationDetectionStatus(string strStatusMessageKey, FixedPoint fRemainingTime)
	{
		string strStatusMessage = SharedState.Texts.GetText(strStatusMessageKey);
		string strFormattedStatusMessage = strStatusMessage.Replace("{Seconds}", fRemainingTime.ToInt().ToString());
		SetLocationDetectionStatus(strFormattedStatusMessage);
	}

	/// <summary>
	/// The status line and the rewards take turns. A non-empty message shows the status and hides
	/// the rewards text, bar and row, while null or empty does the reverse.
	/// </summary>
	void SetLocationDetectionStatus(string strStatusMessage)
	{
		m_textLocationDetectionStatus.Value = strStatusMessage;
		m_textLocationDetectionStatus.ResizeToFitTextFixNoStretch();

		bool bShowStatusMessage = !string.IsNullOrEmpty(strStatusMessage);

		m_textLocationDetectionStatus.Alpha = bShowStatusMessage ? FixedPoint.One : FixedPoint.Zero;
		m_textRewardsForVictory.Alpha = bShowStatusMessage ? FixedPoint.Zero : FixedPoint.One;
		m_spriteRewardsBar.Alpha = bShowStatusMessage ? FixedPoint.Zero : FixedPoint.One;
		m_rowOfRewardValues.Alpha = bShowStatusMessage ? FixedPoint.Zero : FixedPoint.One;
	}

	bool AreCountriesAvailable()
	{
		return m_globalScoreTracker.AreCountriesAvailable();
	}

	bool AreSelectedCountryCitiesAvailable()
	{
		return m_globalScoreTracker.AreCountryCitiesAvailable(m_strSelectedCountry);
	}

	/// <summary>
	/// Order matters here: a country auto-selected this frame already has its cities requested and
	/// its label set before UpdateControls draws the lists.
	/// </summary>
	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		TryShowLocationSettingsDialog();
		TryAutoSelectCountry();
		TryAddCurrentLocationCountryAndCity();
		UpdateControls(fDeltaTime);
	}

	void TryShowLocationSettingsDialog()
	{
		if (m_bShowLocationDialogOnError && m_bDeviceCoordinateRetrievalErrorOccured)
		{
			Logger.Log("GlobalGamePanel --> Game.Wrappers.ShowLocationSettingsDialog()");

			Game.Wrappers.ShowLocationSettingsDialog(SharedState.Texts.GetText("LocationServicesDisabled"),
													 SharedState.Texts.GetText("BattleTowers1NeedsYourLocation"),
													 SharedState.Texts.GetText("Cancel"),
													 SharedState.Texts.GetText("Settings"));

			m_bShowLocationDialogOnError = false;
			m_bDeviceCoordinateRetrievalErrorOccured = false;
		}
	}

	/// <summary>
	/// Runs only while no country is set. Once m_strSelectedCountry is non-empty, a later detection
	/// never replaces a country the player picked.
	/// </summary>
	void TryAutoSelectCountry()
	{
		if (string.IsNullOrEmpty(m_strSelectedCountry) && m_globalScoreTracker.AreCountriesAvailable() && m_detectedDeviceLocation != null)
		{
			OnCountrySelected(m_detectedDeviceLocation.Country);
		}
	}

	/// <summary>
	/// Runs on every frame where the conditions hold, so EnsureCountryExists receives the detected
	/// country repeatedly. The city is added only after the device country's city list has
	/// refreshed.
	/// </summary>
	void TryAddCurrentLocationCountryAndCity()
	{
		if (m_detectedDeviceLocation != null && m_bCountriesWithScoresRefreshed)
		{
			m_globalScoreTracker.EnsureCountryExists(m_detectedDeviceLocation.Country);

			if (m_bDeviceCountryCitiesWithScoresRefreshed)
			{
				m_globalScoreTracker.EnsureCountryAndCityExists(m_detectedDeviceLocation.Country, m_detectedDeviceLocation.City);
			}
		}
	}

	void UpdateControls(FixedPoint fDeltaTime)
	{
		//Lines
		m_spriteVerticalDashedLine.CenterPos = CenterPos + new FixedVector2(0, (FixedPoint)(-30) * Stage.FixNoStretch);

		//Countries and cities info
		FixedPoint fQuarterPanelWidth = SpritePanelBackground.Width / 4;
		// With a 780-wide background the quarter width is 195, which puts each loading text near
		// the centre of its list at ±192.
		m_textLoadingCountries.CenterPos =	CenterPos + new FixedVector2(-fQuarterPanelWidth, (FixedPoint)(-20) * Stage.FixNoStretch);
		m_textLoadingCities.CenterPos =		CenterPos + new FixedVector2(fQuarterPanelWidth, (FixedPoint)(-20) * Stage.FixNoStretch);
		// Each loading text hides once its data is available. The cities text checks the selected
		// country, not the detected one.
		m_textLoadingCountries.Alpha = AreCountriesAvailable() ? FixedPoint.Zero : FixedPoint.One;
		m_textLoadingCities.Alpha = AreSelectedCountryCitiesAvailable() ? FixedPoint.Zero : FixedPoint.One;

		//Rewards
		FixedPoint fHalfPanelHeight = SpritePanelBackground.Height / 2;
		// Suppose the background is 348 high and FixNoStretch is 1. Half the height is 174, so the
		// rewards text, bar and row sit at 104, 132 and 134 on y, the status text midway at 118,
		// and Play at 174 on the background's edge.
		m_textRewardsForVictory.CenterPos =			CenterPos + new FixedVector2(0, fHalfPanelHeight - (FixedPoint)70 * Stage.FixNoStretch);
		m_spriteRewardsBar.CenterPos =				CenterPos + new FixedVector2(0, fHalfPanelHeight - (FixedPoint)42 * Stage.FixNoStretch);
		m_rowOfRewardValues.CenterPos =				CenterPos + new FixedVector2(0, fHalfPanelHeight - (FixedPoint)40 * Stage.FixNoStretch);
		m_textLocationDetectionStatus.CenterPos =	(m_textRewardsForVictory.CenterPos + m_spriteRewardsBar.CenterPos) / 2;

		//Lists
		UpdateCountriesWithScores(fDeltaTime);
		UpdateCitiesWithScores(fDeltaTime);

		//Buttons
		FixedVector2 playButtonCenterPos = CenterPos + new FixedVector2(0, fHalfPanelHeight);
		BtnPlay.SetPositionForAllStates(playButtonCenterPos);
		BtnPlay.UpdateSurface();
		// Play needs the detected location, the country list and the cities of the detected
		// country, whichever country is currently selected in the list.
		bool bIsPlayButtonActive = IsPlayButtonActive();
		m_spritePlay.MainTexture = bIsPlayButtonActive ? m_commonElements.m_texBtnEmpty[2] : m_commonElements.m_texBtnEmptyDisabled[2];
		m_spritePlay.TextValue = FormatPlayText(m_game);
		BtnPlay.Active = bIsPlayButtonActive;
	}

	bool IsPlayButtonActive()
	{
		return (m_detectedDeviceLocation != null) && m_globalScoreTracker.AreCountriesAvailable() &&
			   m_globalScoreTracker.AreCountryCitiesAvailable(m_detectedDeviceLocation.Country);
	}

	void UpdateCountriesWithScores(FixedPoint fDeltaTime)
	{
		// The selected country is passed in so that the country list can emphasise it.
		List<NameWithScore> countriesWithScores = m_globalScoreTracker.GetCountriesWithScores();
		m_countryWithScoreListBox.Update(fDeltaTime, CountryListBoxPos, countriesWithScores, m_strSelectedCountry);

		//World text position
		m_textWorld.CenterPos = m_countryWithScoreListBox.CenterPos - new FixedVector2(0, (FixedPoint)115 * Stage.FixNoStretch);
	}

	void UpdateCitiesWithScores(FixedPoint fDeltaTime)
	{
		List<NameWithScore> citiesWithScores = m_globalScoreTracker.GetCitiesWithScores(m_strSelectedCountry);
		m_cityWithScoreListBox.Update(fDeltaTime, CityListBoxPos, citiesWithScores);

		//Country text position
		m_textSelectedCountry.CenterPos = m_cityWithScoreListBox.CenterPos - new FixedVector2(0, (FixedPoint)115 * Stage.FixNoStretch);
	}

	private static readonly ILogger Logger = Loggers.Null;
}
