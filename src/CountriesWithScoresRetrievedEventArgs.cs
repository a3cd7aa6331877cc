/*
 * Event data for a successful retrieval of countries and their scores on one ESide; the
 * constructor stores both arrays and the side as given, and the properties return them unchanged.
 */
using System;

public class CountriesWithScoresRetrievedEventArgs : EventArgs
{
    private readonly String[] m_strCountries;
    private readonly Int32[]  m_nCountryScores;
    private readonly ESide    m_eSide;

    //-------------------------------------------
    public CountriesWithScoresRetrievedEventArgs(String[] strCountries, Int32[] nCountryScores, ESide eSide)
    {
        // The arrays are kept by reference, not copied, so later changes by the caller or a
        // handler show through Countries and CountryScores; equal lengths are not checked.
        m_strCountries  = strCountries;
        m_nCountryScores = nCountryScores;
        m_eSide         = eSide;
    }

    //-------------------------------------------
    public String[] Countries
    {
        get { return m_strCountries; }
    }

    //-------------------------------------------
    public Int32[] CountryScores
    {
        get { return m_nCountryScores; }
    }

    //-------------------------------------------
    public ESide Side
    {
        get { return m_eSide; }
    }
}
