/*
 * Pairs a fixed name with an integer score that can grow, and orders such pairs by score
 * descending, then by name ascending.
 */
using System;
using System.Collections.Generic;

public class NameWithScore
{
	private readonly string m_strName;
	private int m_nScore;

	public NameWithScore(string strName, int nScore)
	{
		m_strName = strName;
		m_nScore = nScore;
	}

	public string Name
	{
		get { return m_strName; }
	}

	public int Score
	{
		get { return m_nScore; }
	}

	public void AddScore(int nScore)
	{
		m_nScore += nScore;
	}
}

public class NameWithScoreComparer : IComparer<NameWithScore>
{
	public static readonly NameWithScoreComparer Default = new NameWithScoreComparer();

	private NameWithScoreComparer()
	{
	}

	/// <summary>
	/// Example: for scores 5 and 3, CompareTo gives 1 and the negation gives -1, so the 5 sorts
	/// first.
	/// </summary>
	public int Compare(NameWithScore x, NameWithScore y)
	{
		int nResult = -x.Score.CompareTo(y.Score); // request highest score first
		if(nResult == 0)
			nResult = x.Name.CompareTo(y.Name); // then names in ascending order
		return nResult;
	}
}
