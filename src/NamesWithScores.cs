/*
 * Keeps a list of named scores sorted highest first, with ties ordered by name, and sorts it again
 * after each bulk set or single addition. Lookups by name scan the list in order. GetNames and
 * GetScores return parallel arrays in sorted order, and SetScores accepts arrays in that same
 * form.
 */
using System.Collections.Generic;

public class NamesWithScores
{
    private readonly List<NameWithScore> m_innerNamesWithScores;

    public NamesWithScores()
    {
        m_innerNamesWithScores = new List<NameWithScore>();
    }

    public NamesWithScores(string[] strNames, int[] nScores)
        : this()
    {
        SetScores(strNames, nScores);
    }

    /// <summary>
    /// Returns the inner list itself rather than a copy, so it reflects later additions and
    /// re-sorts.
    /// </summary>
    public List<NameWithScore> All
    {
        get { return m_innerNamesWithScores; }
    }

    public int Count
    {
        get { return m_innerNamesWithScores.Count; }
    }

    /// <summary>
    /// An unknown name gives 0, the same as a name stored with a zero score.
    /// </summary>
    public int GetScore(string strName)
    {
        NameWithScore NameWithScore = FindByName(strName);
        return NameWithScore == null ? 0 : NameWithScore.Score;
    }

    private NameWithScore FindByName(string strName)
    {
        foreach(NameWithScore NameWithScore in m_innerNamesWithScores)
        {
            if(NameWithScore.Name == strName)
            {
                return NameWithScore;
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces all entries. Names and scores are paired by index, so nScores needs at least as
    /// many elements as strNames. Duplicate names become separate entries, and lookups find the
    /// first one after sorting.
    /// </summary>
    public void SetScores(string[] strNames, int[] nScores)
    {
        Clear();
        for(int i = 0; i < strNames.Length; i++)
        {
            m_innerNamesWithScores.Add(new NameWithScore(strNames[i], nScores[i]));
        }
        Sort();
    }

    /// <summary>
    /// Returns true only when a new entry was created for the name; for an existing entry the score
    /// is added to it instead.
    /// </summary>
    public bool AddScore(string strName, int nScore)
    {
        bool bIsNewName = false;
        NameWithScore NameWithScore = FindByName(strName);
        if(NameWithScore == null)
        {
            NameWithScore = new NameWithScore(strName, nScore);
            m_innerNamesWithScores.Add(NameWithScore);
            bIsNewName = true;
        }
        else
        {
            NameWithScore.AddScore(nScore);
        }
        Sort();
        return bIsNewName;
    }

    private void Sort()
    {
        m_innerNamesWithScores.Sort(NameWithScoreComparer.Default);
    }

    private void Clear()
    {
        m_innerNamesWithScores.Clear();
    }

    public string[] GetNames()
    {
        string[] strNames = new string[m_innerNamesWithScores.Count];
        for(int i = 0; i < m_innerNamesWithScores.Count; i++)
        {
            strNames[i] = m_innerNamesWithScores[i].Name;
        }
        return strNames;
    }

    public int[] GetScores()
    {
        int[] nScores = new int[m_innerNamesWithScores.Count];
        for(int i = 0; i < m_innerNamesWithScores.Count; i++)
        {
            nScores[i] = m_innerNamesWithScores[i].Score;
        }
        return nScores;
    }
}
