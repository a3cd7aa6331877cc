/*
 * Event data for a successful retrieval of a country's cities with scores on one ESide, holding
 * the country name, a cities array, a scores array and the side.
 */
using System;

public class CountryCitiesWithScoresRetrievedEventArgs : EventArgs
{
    private readonly String m_strCountry;
    private readonly String[] m_strCities;
    private readonly Int32[] m_nCityScores;
    private readonly ESide m_eSide;

    //-------------------------------------------
    public CountryCitiesWithScoresRetrievedEventArgs(String strCountry, String[] strCities, Int32[] nCityScores, ESide eSide)
    {
        m_strCountry = strCountry;
        // Both arrays are stored by reference, with no copy and no length check, so changes made
        // after construction are visible to every handler that reads Cities or CityScores.
        m_strCities  = strCities;
        m_nCityScores = nCityScores;
        m_eSide      = eSide;
    }

    //-------------------------------------------
    public String Country
    {
        get { return m_strCountry; }
    }

    //-------------------------------------------
    public String[] Cities
    {
        get { return m_strCities; }
    }

    //-------------------------------------------
    public Int32[] CityScores
    {
        get { return m_nCityScores; }
    }

    //-------------------------------------------
    public ESide Side
    {
        get { return m_eSide; }
    }
}
