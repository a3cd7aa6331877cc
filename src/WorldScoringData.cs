/*
 * Holds country scores and, per country code, city scores, and converts both to and from a pair of
 * serialized strings. The constructor deserializes the country list first, then splits the city
 * string by country and deserializes each part into its own table. Scores are changed by setting
 * or adding, and adding to a city creates that country's city table on first use. Serialization
 * walks the country list, so only countries in that list have their city tables written out.
 */
using System.Collections.Generic;

/// <summary>
/// Representation of all scoring data regarding countries, cities, and city rankings in countries
/// </summary>
public class WorldScoringData
{
    /// <summary>
    /// Separator used when serializing country city data. The separator is used to split serialized country data
    /// so that data can be distributed per country.
    /// </summary>
    private const string CountryDataSerializationSeparator = "}{";

    /// <summary>
    /// Names of countries with scores.
    /// </summary>
    private readonly NamesWithScores m_countriesWithScores;
    
    /// <summary>
    /// Names of cities with scores per country code.
    /// </summary>
    private readonly Dictionary<string, NamesWithScores> m_citiesWithScoresByCountries;

    /// <summary>
    /// Creates the scoring data from serialized country scores and serialized city scores per country.
    /// </summary>
    public WorldScoringData(string strSerializedCountriesWithScores, string strSerializedCountryCitiesWithScores)
    {
        // Each string is decoded independently: nothing checks that the country codes in the city
        // data match the names in the country list.
        m_countriesWithScores = DeserializeCountriesWithScores(strSerializedCountriesWithScores);
        m_citiesWithScoresByCountries = DeserializeSerializedCountryCitiesWithScores(strSerializedCountryCitiesWithScores);
    }

    /// <summary>
    /// Shared empty results returned for unknown countries, so lookups never allocate and never
    /// return null.
    /// </summary>
    private static readonly List<NameWithScore> EmptyNamesWithScores = new List<NameWithScore>();
    private static readonly string[] NoCities = new string[0];
    private static readonly int[] NoScores = new int[0];

    #region Countries

    private NamesWithScores DeserializeCountriesWithScores(string strSerializedData)
    {
        // The country string decodes into two parallel arrays, names and scores, with int.Parse
        // converting each score.
        Serializer.Deserialize(strSerializedData, int.Parse, out string[] strCountryNames, out int[] countryScores);
        return new NamesWithScores(strCountryNames, countryScores);
    }
    
    /// <summary>
    /// Deserialize serialized country city data, which contains all cities and their scores per country code.
    /// </summary>
    private Dictionary<string, NamesWithScores> DeserializeSerializedCountryCitiesWithScores(string strSerializedData)
    {
        Dictionary<string, NamesWithScores> dictCountriesWithScore = new Dictionary<string, NamesWithScores>();
        
        // The outer layer pairs each country code with a still-serialized chunk of its city data,
        // using the separator to divide the chunks.
        Serializer.Deserialize(strSerializedData, CountryDataSerializationSeparator, out string[] countryCodes, out string[] serializedCityData);
        int count = countryCodes.Length;
        // The loop is bounded by the code count, so it relies on the chunk array being at least as
        // long as the code array.
        for (int i = 0; i < count; i++)
        {
            string strCountryCode = countryCodes[i];
            string strSerializedCityScores = serializedCityData[i];

            Serializer.Deserialize(strSerializedCityScores, int.Parse, out string[] cities, out int[] scores);
            // Dictionary.Add throws on a repeated key, so the same country code appearing twice in
            // the input fails construction.
            dictCountriesWithScore.Add(strCountryCode, new NamesWithScores(cities, scores));
        }
        return dictCountriesWithScore;
    }

    public void Serialize(out string strSerializedCountriesWithScores, out string strSerializedCountryCitiesWithScores)
    {
        strSerializedCountriesWithScores = SerializeCountriesWithScores();
        strSerializedCountryCitiesWithScores = SerializeCountryCitiesWithScores();
    }
    
    private string SerializeCountriesWithScores()
    {
        string[] countryNames = m_countriesWithScores.GetNames();
        int[] countryScores = m_countriesWithScores.GetScores();
        return Serializer.Serialize(countryNames, countryScores);
    }
    
    private string SerializeCountryCitiesWithScores()
    {
        // Country names drive this loop, so a city table kept under a code missing from the
        // country list is not written. A country with no city table is written with empty city and
        // score arrays.
        string[] countryNames = m_countriesWithScores.GetNames();

        string[] serializedCountryCityScoringData = new string[countryNames.Length];
        for (int i = 0; i < countryNames.Length; i++)
        {
            string strCountry = countryNames[i];
            string[] cities = GetCities(strCountry);
            int[] cityScores = GetCityScores(strCountry);
            string serializedCityScoredData = Serializer.Serialize(cities, cityScores);
            serializedCountryCityScoringData[i] = serializedCityScoredData;
        }

        // The same separator is used here and during deserialization, so the output of this method
        // can be read back by the constructor.
        return Serializer.Serialize(CountryDataSerializationSeparator, countryNames, serializedCountryCityScoringData);
    }

    private string[] GetCities(string strCountry)
    {
        return !m_citiesWithScoresByCountries.ContainsKey(strCountry)
            ? NoCities
            : m_citiesWithScoresByCountries[strCountry].GetNames();
    }

    private int[] GetCityScores(string strCountry)
    {
        return !m_citiesWithScoresByCountries.ContainsKey(strCountry)
            ? NoScores
            : m_citiesWithScoresByCountries[strCountry].GetScores();
    }
    
    public void SetCountryScores(string[] strCountries, int[] nScores)
    {
        m_countriesWithScores.SetScores(strCountries, nScores);
    }

    public bool AddScoreToCountryAndCity(string strCountry, string strCity, int nScore)
    {
        bool bResult = true;
        // The &= operator does not short-circuit, so the city is always updated even when the
        // country update returns false. For example, false from the country and true from the city
        // gives false overall.
        bResult &= AddScoreToCountry(strCountry, nScore);
        bResult &= AddScoreToCity(strCountry, strCity, nScore);
        return bResult;
    }

    public bool AddScoreToCountry(string strCountry, int nScore)
    {
        return m_countriesWithScores.AddScore(strCountry, nScore);
    }

    private bool AddScoreToCity(string strCountry, string strCity, int nScore)
    {
        NamesWithScores cityScores = GetOrCreateCitiesWithScores(strCountry);
        return cityScores.AddScore(strCity, nScore);
    }

    public void SetCityScores(string strCountry, string[] strCities, int[] nScores)
    {
        NamesWithScores cityScores = GetOrCreateCitiesWithScores(strCountry);
        cityScores.SetScores(strCities, nScores);
    }

    private NamesWithScores GetOrCreateCitiesWithScores(string strCountry)
    {
        if (!m_citiesWithScoresByCountries.ContainsKey(strCountry))
        {
            // First use of a country creates an empty city table, so adding or setting city scores
            // registers the country here even if it has no country score.
            m_citiesWithScoresByCountries.Add(strCountry, new NamesWithScores());
        }

        return m_citiesWithScoresByCountries[strCountry];
    }
    
    #endregion

    // ----------------------------------------------------------------------

    #region Getters

    public int GetCountryScore(string strCountry)
    {
        return m_countriesWithScores.GetScore(strCountry);
    }

    public int GetCityScore(string strCountry, string strCity)
    {
        // An unknown country gives 0 rather than throwing, and no empty table is created for it.
        return !m_citiesWithScoresByCountries.ContainsKey(strCountry)
            ? 0
            : m_citiesWithScoresByCountries[strCountry].GetScore(strCity);
    }

    public int GetCountryCount()
    {
        return m_countriesWithScores.Count;
    }

    public int GetCityCount(string strCountry)
    {
        // A country without a city table counts as having zero cities.
        return !m_citiesWithScoresByCountries.ContainsKey(strCountry)
            ? 0
            : m_citiesWithScoresByCountries[strCountry].Count;
    }

    public List<NameWithScore> GetCountriesWithScores()
    {
        return m_countriesWithScores.All;
    }

    public List<NameWithScore> GetCitiesWithScores(string strCountry)
    {
        // Unknown countries get the single shared static empty list, so every such call returns
        // the same instance.
        return !m_citiesWithScoresByCountries.ContainsKey(strCountry)
            ? EmptyNamesWithScores
            : m_citiesWithScoresByCountries[strCountry].All;
    }
    
    #endregion
}
