/*
 * Keeps the current side's country and city scores in the shared state and fetches them again from
 * the main server when nothing is cached or the cached data is older than a set caching duration.
 * Each Start method either sends a server request or, if the cache is still fresh, raises its
 * RefreshEnded event at once. The server's success and error handlers raise the same event, so
 * callers wait on a single event in every case. Refresh times are kept for all countries together
 * and for each country, and are saved beside the scores when scores change or new data arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalScoreTracker : ScoreTracker
{
	private readonly MainServerCommunications m_mainServerCommunications;

	/// <summary>
	/// Restored from its ToBinary form in the shared state, and compared with DateTime.Now by
	/// IsCacheRefreshNeeded.
	/// </summary>
	private DateTime m_lastRefreshTimeForAllCountries;
	/// <summary>
	/// Holds the time of the last city retrieval for each country. A country without an entry is
	/// added with DateTime.MinValue, so its first request goes to the server.
	/// </summary>
	private readonly Dictionary<string /*strCountry*/, DateTime> m_lastRefreshTimesByCountries;

	/// <summary>
	/// The base constructor has already rebuilt the scoring data from the two serialized strings
	/// passed here. This constructor subscribes to both success and error events for countries and
	/// cities, then restores the timestamps from their own shared-state fields.
	/// </summary>
	public GlobalScoreTracker(SharedState sharedState, MainServerCommunications mainServerCommunications)
		: base(sharedState,
			sharedState.CurrentSideLastKnownCountriesWithScores,
			sharedState.CurrentSideLastKnownCountryCitiesWithScores)
	{
        Logger.Log("Creating GlobalScoreTracker!!!");
        m_mainServerCommunications = mainServerCommunications;
		m_mainServerCommunications.CountryCitiesWithScoresRetrieved += OnCountryCitiesWithScoresRetrieved;
		m_mainServerCommunications.CountryCitiesWithScoresRetrievalErrorOccured += OnCountryCitiesWithScoresRetrievalErrorOccured;
		m_mainServerCommunications.CountriesWithScoresRetrieved += OnCountriesWithScoresRetrieved;
		m_mainServerCommunications.CountriesWithScoresRetrievalErrorOccured += OnCountriesWithScoresRetrievalErrorOccured;

		m_lastRefreshTimeForAllCountries = DateTime.FromBinary(m_sharedState.CurrentSideLastRefreshTimeForAllCountries);
		Serializer.Deserialize(
			m_sharedState.CurrentSideLastRefreshTimesByCountries,
			strCountry => strCountry,
			Global.Helper.BinaryStringToDateTime,
			out m_lastRefreshTimesByCountries);
	}

	public event EventHandler CountriesWithScoresRefreshEnded;
	public event EventHandler<CountryCitiesWithScoresRefreshEndedEventArgs> CountryCitiesWithScoresRefreshEnded;

	public void StartRefreshingCountriesWithScores()
	{
		if(!AreCountriesAvailable() || IsCacheRefreshNeeded(m_lastRefreshTimeForAllCountries))
		{
			m_mainServerCommunications.StartGetCountriesWithScores(m_sharedState.Side);
		}
		else
		{
			RaiseCountriesWithScoresRefreshEnded();
		}
	}

	public void StartRefreshingCountryCitiesWithScores(string strCountry)
	{
		// Registers the country first, so the dictionary lookup in the condition below cannot
		// throw for a country never seen before.
		AddCountryLastRefreshTimeIfNotExists(strCountry);

		if(!AreCountryCitiesAvailable(strCountry) || IsCacheRefreshNeeded(m_lastRefreshTimesByCountries[strCountry]))
		{
			m_mainServerCommunications.StartGetCountryCitiesWithScores(strCountry, m_sharedState.Side);
		}
		else
		{
			RaiseCountryCitiesWithScoresRefreshEnded(strCountry);
		}
	}

	/// <summary>
	/// Example: with a ten-minute caching duration, a refresh made eleven minutes ago gives a gap
	/// of at least the duration, so a refresh is needed.
	/// </summary>
	private bool IsCacheRefreshNeeded(DateTime lastRefreshTime)
	{
		TimeSpan timeSinceLastRefresh = DateTime.Now - lastRefreshTime;
		bool bIsCacheRefreshNeeded = timeSinceLastRefresh >= Global.Consts.Multiplayer.GlobalGame.ScoreDataCachingDuration;
		return bIsCacheRefreshNeeded;
	}
	
	private void OnCountriesWithScoresRetrieved(object sender, CountriesWithScoresRetrievedEventArgs e)
	{
		Logger.Log("OnCountriesWithScoresRetrieved");

		// Responses for the other side are ignored, because the shared-state fields written here
		// are the current side's.
		if(e.Side == m_sharedState.Side)
		{
			m_worldScoringData.SetCountryScores(e.Countries, e.CountryScores);
			// The timestamp moves only on success, so after an error the next Start call still
			// finds the cache stale.
			m_lastRefreshTimeForAllCountries = DateTime.Now;
			SaveToSharedState();
			RaiseCountriesWithScoresRefreshEnded();
		}
	}

	private void OnCountriesWithScoresRetrievalErrorOccured(object sender, CountriesWithScoresRetrievalErrorOccuredEventArgs e)
	{
		Logger.Log("OnCountriesWithScoresRetrievalErrorOccured(strError = " + e.Error + ")");
		
		// An error still raises the completion event, so waiting callers carry on; the cached
		// scores and timestamp stay unchanged.
		if(e.Side == m_sharedState.Side)
		{
			RaiseCountriesWithScoresRefreshEnded();
		}
	}

	private void OnCountryCitiesWithScoresRetrieved(object sender, CountryCitiesWithScoresRetrievedEventArgs e)
	{
		Logger.Log("OnCountryCitiesWithScoresRetrieved");

		if(e.Side == m_sharedState.Side)
		{
			m_worldScoringData.SetCityScores(e.Country, e.Cities, e.CityScores);
			m_lastRefreshTimesByCountries[e.Country] = DateTime.Now;
			SaveToSharedState();
			RaiseCountryCitiesWithScoresRefreshEnded(e.Country);
		}
	}

	private void OnCountryCitiesWithScoresRetrievalErrorOccured(object sender, CountryCitiesWithScoresRetrievalErrorOccuredEventArgs e)
	{
		Logger.Log("OnCountryCitiesWithScoresRetrievalErrorOccured(strError = " + e.Error + ")");

		if(e.Side == m_sharedState.Side)
		{
			RaiseCountryCitiesWithScoresRefreshEnded(e.Country);
		}
	}

	private void RaiseCountriesWithScoresRefreshEnded()
	{
		CountriesWithScoresRefreshEnded.SafeRaise(this);
	}

	private void RaiseCountryCitiesWithScoresRefreshEnded(string strCountry)
	{
		CountryCitiesWithScoresRefreshEnded.SafeRaise(this, new CountryCitiesWithScoresRefreshEndedEventArgs(strCountry));
	}

	/// <summary>
	/// Adding zero leaves an existing country's score as it is. Saving happens only when the
	/// country is new, and the timestamp entry is added without a save.
	/// </summary>
	public void EnsureCountryExists(string strCountry)
	{
		bool bIsNewCountry = m_worldScoringData.AddScoreToCountry(strCountry, 0);
		if(bIsNewCountry)
		{
			SaveToSharedState();
		}
		AddCountryLastRefreshTimeIfNotExists(strCountry);
	}

    public void EnsureCountryAndCityExists(string strCountry, string strCity)
    {
        bool bIsNewCity = m_worldScoringData.AddScoreToCountryAndCity(strCountry, strCity, 0);
        if(bIsNewCity)
        {
            SaveToSharedState();
        }
		AddCountryLastRefreshTimeIfNotExists(strCountry);
    }

	/// <summary>
	/// Entries added here are stored only when SaveToSharedState next runs.
	/// </summary>
	private void AddCountryLastRefreshTimeIfNotExists(string strCountry)
	{
		if(!m_lastRefreshTimesByCountries.ContainsKey(strCountry))
		{
			m_lastRefreshTimesByCountries.Add(strCountry, DateTime.MinValue);
		}
	}

	public void AddScoreToCountryAndCity(string strCountry, string strCity, int nScore)
	{
		m_worldScoringData.AddScoreToCountryAndCity(strCountry, strCity, nScore);
		SaveToSharedState();
	}

	/// <summary>
	/// The per-country times are written with DateTimeToBinaryString, the partner of the
	/// BinaryStringToDateTime helper that the constructor uses to read them back.
	/// </summary>
	private void SaveToSharedState()
	{
		string strSerializedCountriesWithScores;
		string strSerializedCountryCitiesWithScores;
		m_worldScoringData.Serialize(out strSerializedCountriesWithScores, out strSerializedCountryCitiesWithScores);

		m_sharedState.CurrentSideLastKnownCountriesWithScores = strSerializedCountriesWithScores;
		m_sharedState.CurrentSideLastKnownCountryCitiesWithScores = strSerializedCountryCitiesWithScores;
		m_sharedState.CurrentSideLastRefreshTimeForAllCountries = m_lastRefreshTimeForAllCountries.ToBinary();
		m_sharedState.CurrentSideLastRefreshTimesByCountries = Serializer.Serialize(m_lastRefreshTimesByCountries, Global.Helper.DateTimeToBinaryString);
	}

	/// <summary>
	/// An empty list counts as not cached, which makes the Start methods send a server request.
	/// </summary>
	public bool AreCountriesAvailable()
	{
		return m_worldScoringData.GetCountryCount() > 0;
	}

	public bool AreCountryCitiesAvailable(string strCountry)
	{
		return m_worldScoringData.GetCityCount(strCountry) > 0;
	}

	public List<NameWithScore> GetCountriesWithScores()
	{
		return m_worldScoringData.GetCountriesWithScores();
	}

	public List<NameWithScore> GetCitiesWithScores(string strCountry)
	{
		return m_worldScoringData.GetCitiesWithScores(strCountry);
	}

	public int GetCountryScore(string strCountry)
	{
		return m_worldScoringData.GetCountryScore(strCountry);
	}

	public int GetCityScore(string strCountry, string strCity)
	{
		return m_worldScoringData.GetCityScore(strCountry, strCity);
	}
}

/// <summary>
/// Carries the country whose city refresh ended, whether it ended with new data, an error or a
/// still-valid cache.
/// </summary>
public class CountryCitiesWithScoresRefreshEndedEventArgs : EventArgs
{
	private readonly string m_strCountry;

	public CountryCitiesWithScoresRefreshEndedEventArgs(string strCountry)
	{
		m_strCountry = strCountry;
	}

	public string Country
	{
		get { return m_strCountry; }
	}
}
