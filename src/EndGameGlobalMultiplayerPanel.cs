/*
 * Shows, on the end-of-game panel, the global scores of the device's last known country and city
 * beside the player's own contribution to each. The constructor builds two headings and four
 * two-part rows, and takes the global and per-player score trackers from the game. On every frame,
 * Update reads the location from SharedState and asks both trackers for scores. It then formats
 * the scores and lays every row out again from the panel's current CenterPos, so the labels follow
 * the panel wherever it is placed.
 */
using UnityEngine;

public class EndGameGlobalMultiplayerPanel : EndGameMissionsPanel
{
	public EndGameGlobalMultiplayerPanel(EndGame stage, MissionsPanelElements missionPanelElements, CommonElements commonElements, FastTexture texBtnClose, int nDepth)
		: base(stage, missionPanelElements, commonElements, texBtnClose, nDepth)
	{
		// Kept so that Update can read the last known device country and city on every frame.
		m_sharedState = stage.Game.SharedState;

		//Results
		m_textResults = stage.Game.World.Texts.Create();
		m_textResults.Font = commonElements.FontSmall;
		m_textResults.Value = stage.Game.SharedState.Texts.GetText("Results") + ":";
		m_textResults.ResizeToFitTextFixNoStretch();
		m_textResults.Depth = nDepth + 4;
		m_textResults.Colour = (stage.Game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		m_textResults.CenterPos = YourContributionsTextCenterPos;

		// Each DualText row gets its place name and formatted score from Update on every frame, so
		// the position passed here is only a starting point.
		m_textCountryWithTotalScore = new DualText(stage.Game, commonElements, CountryWithTotalScoreTextCenterPos,
													TextWidth, TextHeight, (FixedPoint)0.6f, nDepth + 4 /* depth */);

		m_textCityWithTotalScore = new DualText(stage.Game, commonElements, CityWithTotalScoreTextCenterPos,
													TextWidth, TextHeight, (FixedPoint)0.6f, nDepth + 4 /* depth */);

		//Your Contribution
		m_textYourContribution = stage.Game.World.Texts.Create();
		m_textYourContribution.Font = commonElements.FontSmall;
		m_textYourContribution.Value = stage.Game.SharedState.Texts.GetText("YourContribution") + ":";
		m_textYourContribution.ResizeToFitTextFixNoStretch();
		m_textYourContribution.Depth = nDepth + 4;
		m_textYourContribution.Colour = (stage.Game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		m_textYourContribution.CenterPos = YourContributionsTextCenterPos;

		m_textCountryWithContributedScore = new DualText(stage.Game, commonElements, CountryWithContributedScoreTextCenterPos,
													TextWidth, TextHeight, (FixedPoint)0.6f, nDepth + 4 /* depth */);

		m_textCityWithContributedScore = new DualText(stage.Game, commonElements, CityWithContributedScoreTextCenterPos,
													TextWidth, TextHeight, (FixedPoint)0.6f, nDepth + 4 /* depth */);

		//Trackers
		m_globalScoreTracker = stage.Game.GlobalScoreTracker;
		m_playersScoreTracker = stage.Game.PlayersScoreTracker;
	}

	readonly SharedState m_sharedState;
	readonly Text m_textResults;
	readonly DualText m_textCountryWithTotalScore;
	readonly DualText m_textCityWithTotalScore;
	readonly Text m_textYourContribution;
	readonly DualText m_textCountryWithContributedScore;
	readonly DualText m_textCityWithContributedScore;

	readonly GlobalScoreTracker m_globalScoreTracker;
	readonly PlayersScoreTracker m_playersScoreTracker;

	/// <summary>
	/// The row height is also the vertical step in GetRowCenterPos, so rows sit exactly one text
	/// height apart.
	/// </summary>
	FixedPoint TextWidth { get { return (FixedPoint)340 * Stage.FixNoStretch; } }
	FixedPoint TextHeight { get { return (FixedPoint)37 * Stage.FixNoStretch; } }

	FixedVector2 ResultsTextCenterPos { get { return GetRowCenterPos(-3); } }
	FixedVector2 CountryWithTotalScoreTextCenterPos { get { return GetRowCenterPos(-2); } }
	FixedVector2 CityWithTotalScoreTextCenterPos { get { return GetRowCenterPos(-1); } }
	FixedVector2 YourContributionsTextCenterPos { get { return GetRowCenterPos(0); } }
	FixedVector2 CountryWithContributedScoreTextCenterPos { get { return GetRowCenterPos(1); } }
	FixedVector2 CityWithContributedScoreTextCenterPos { get { return GetRowCenterPos(2); } }

	/// <summary>
	/// Row 0 is the contribution heading. Negative rows lie on one side of a base offset of -30
	/// units from CenterPos and positive rows on the other. With FixNoStretch at 1 the offset is
	/// -30 + row * 37: row -3 gives -141, row 0 gives -30 and row 2 gives 44.
	/// </summary>
	FixedVector2 GetRowCenterPos(int nRowIndex)
	{
		return CenterPos + new FixedVector2(FixedPoint.Zero, (FixedPoint)(-30) * Stage.FixNoStretch + ((FixedPoint)nRowIndex * TextHeight));
	}

	/// <summary>
	/// This panel shows score rows instead of mission bars, so no MissionBars object is created.
	/// </summary>
	protected override MissionBars CreateMissionBars(Game game, FastTexture[] texMissionsPanelPics, AngelFont font,
													 MissionBars.ESpacing eSpacing, int nBarsDepth)
	{
		return null;
	}

	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		string strSelectedCountry = m_sharedState.LastKnownDeviceLocationCountry;
		string strSelectedCity = m_sharedState.LastKnownDeviceLocationCity;

		// Global totals come from GlobalScoreTracker, and the same country and city keys are
		// looked up in PlayersScoreTracker for the player's share. City lookups also take the
		// country, so a city is always found within its country.
		int nCountryScore = m_globalScoreTracker.GetCountryScore(strSelectedCountry);
		int nCityScore = m_globalScoreTracker.GetCityScore(strSelectedCountry, strSelectedCity);

		int nPlayersCountryScore = m_playersScoreTracker.GetCountryScore(strSelectedCountry);
		int nPlayersCityScore = m_playersScoreTracker.GetCountryCityScore(strSelectedCountry, strSelectedCity);

		// Each score is turned to text, passed through Global.Helper.GetSeparatedNumbers and
		// wrapped in the same [D]{0} format that the other panels use for numbers.
		string strTotalCountryScore = Texts.FormatAndReplaceSpecialCharacters("[D]{0}", Global.Helper.GetSeparatedNumbers(nCountryScore.ToString()));
		string strTotalCityScore = Texts.FormatAndReplaceSpecialCharacters("[D]{0}", Global.Helper.GetSeparatedNumbers(nCityScore.ToString()));

		string strContributedCountryScore = Texts.FormatAndReplaceSpecialCharacters("[D]{0}", Global.Helper.GetSeparatedNumbers(nPlayersCountryScore.ToString()));
		string strContributeCityScore = Texts.FormatAndReplaceSpecialCharacters("[D]{0}", Global.Helper.GetSeparatedNumbers(nPlayersCityScore.ToString()));

		// Update Labels
		m_textResults.CenterPos = ResultsTextCenterPos;
		// Positions depend on CenterPos, so they are recomputed every frame from the row helpers.
		// This also moves the results heading to its own row, -3.
		m_textCountryWithTotalScore.Update(CountryWithTotalScoreTextCenterPos, strSelectedCountry, strTotalCountryScore);
		m_textCityWithTotalScore.Update(CityWithTotalScoreTextCenterPos, strSelectedCity, strTotalCityScore);

		m_textYourContribution.CenterPos = YourContributionsTextCenterPos;
		m_textCountryWithContributedScore.Update(CountryWithContributedScoreTextCenterPos, strSelectedCountry, strContributedCountryScore);
		m_textCityWithContributedScore.Update(CityWithContributedScoreTextCenterPos, strSelectedCity, strContributeCityScore);
	}
}
