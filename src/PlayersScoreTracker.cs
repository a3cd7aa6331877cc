/// <summary>
/// Tracks the country and city scores this player has contributed for the current side. It reads
/// them from, and writes them back to, the player-contribution fields of the shared state. Each
/// added score is saved at once; unlike the global tracker, it has no server refresh and no
/// timestamps.
/// </summary>
public class PlayersScoreTracker : ScoreTracker
{
	public PlayersScoreTracker(SharedState sharedState)
		: base(sharedState,
		sharedState.CurrentSidePlayerContributionCountriesWithScores,
		sharedState.CurrentSidePlayerContributionCountryCitiesWithScores)
	{
	}

	public void AddScoreToCountryAndCity(string strCountry, string strCity, int nScore)
	{
		m_worldScoringData.AddScoreToCountryAndCity(strCountry, strCity, nScore);
		SaveToSharedState();
	}

	private void SaveToSharedState()
	{
		string strSerializedCountriesWithScores;
		string strSerializedCountryCitiesWithScores;
		m_worldScoringData.Serialize(out strSerializedCountriesWithScores, out strSerializedCountryCitiesWithScores);

		m_sharedState.CurrentSidePlayerContributionCountriesWithScores = strSerializedCountriesWithScores;
		m_sharedState.CurrentSidePlayerContributionCountryCitiesWithScores = strSerializedCountryCitiesWithScores;
	}

	public int GetCountryScore(string strCountry)
	{
		return m_worldScoringData.GetCountryScore(strCountry);
	}

	public int GetCountryCityScore(string strCountry, string strCity)
	{
		return m_worldScoringData.GetCityScore(strCountry, strCity);
	}
}
