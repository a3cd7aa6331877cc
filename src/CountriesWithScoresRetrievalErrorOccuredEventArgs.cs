/*
 * Event data for a failed retrieval of countries with scores: it holds the error text and the
 * ESide value passed to the constructor and exposes them read-only, storing nulls as given.
 */
using System;

public class CountriesWithScoresRetrievalErrorOccuredEventArgs : EventArgs
{
    private readonly String m_strError;
    readonly private ESide m_eSide;

    //-------------------------------------------
    public CountriesWithScoresRetrievalErrorOccuredEventArgs(String strError, ESide eSide)
    {
        m_strError  = strError;
        m_eSide = eSide;
    }

    //-------------------------------------------
    public String Error
    {
        get { return m_strError; }
    }

    //-------------------------------------------
    public ESide Side
    {
        get { return m_eSide; }
    }
}
