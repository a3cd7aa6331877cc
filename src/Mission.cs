/*
 * Holds one mission: its type, a numeric objective, a completed flag and a display description,
 * all readable and writable through properties.
 */
using UnityEngine;
using System;

public class Mission
{
	private EMission	m_eType				= EMission.Unknown;
	protected int		m_nObjective		= 0;
	protected bool		m_bCompleted		= false;
	/// <summary>
	/// Stays null until Description is set, so readers get null before then.
	/// </summary>
	protected String	m_strDescription	= null;

	/////////////////////////////////////////////////////////////////////////

	public Mission( EMission type, int objective )
	{
		m_eType			= type;
		m_nObjective	= objective;
	}

	/////////////////////////////////////////////////////////////////////////

	public EMission Type
	{
		get { return m_eType; }
		set { m_eType = value; }
	}
	
	public int Objective
	{
		get { return m_nObjective; }
		set { m_nObjective = value; }
	}

	public bool Completed
	{
		get { return m_bCompleted; }
		set { m_bCompleted = value; }
	}

	public String Description
	{
		get { return m_strDescription; }
		set { m_strDescription = value; }
	}
}
