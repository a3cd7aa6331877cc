/*
 * Event data for a failed retrieval of one country's cities with scores, carrying the error text,
 * the country it concerns and the ESide, all stored as given and exposed read-only.
 */
using System;

public class CountryCitiesWithScoresRetrievalErrorOccuredEventArgs : EventArgs
{
    private readonly String m_strError;
    private readonly String m_strCountry;
    readonly private ESide m_eSide;

    //-------------------------------------------
    public CountryCitiesWithScoresRetrievalErrorOccuredEventArgs(String strError, String strCountry, ESide eSide)
    {
        m_strError   = strError;
        m_strCountry = strCountry;
        m_eSide      = eSide;
    }

    //-------------------------------------------
    public String Error
    {
        get { return m_strError; }
    }

    //-------------------------------------------
    public String Country
    {
        get { return m_strCountry; }
    }

    //-------------------------------------------
    public ESide Side
    {
        get { return m_eSide; }
    }
}
