/// <summary>
/// Base for the score trackers: holds the shared state and builds the scoring data from the two
/// serialized strings that each subclass passes in from its own shared-state fields.
/// </summary>
public abstract class ScoreTracker
{
	protected static readonly ILogger Logger = Loggers.Null; // this is better for TestFlight

	protected readonly SharedState m_sharedState;
	protected readonly WorldScoringData m_worldScoringData;

	protected ScoreTracker(SharedState sharedState, string strSerializedCountriesWithScores, string strSerializedCountryCitiesWithScores)
	{
		m_sharedState = sharedState;
		m_worldScoringData = new WorldScoringData(strSerializedCountriesWithScores, strSerializedCountryCitiesWithScores);
	}
}
