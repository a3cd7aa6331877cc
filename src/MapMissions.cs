using System.Collections.Generic;

/// <summary>
/// The map missions.
/// </summary>
public class MapMissions
{
	/// <summary>
	/// All missions list.
	/// </summary>
	protected List<Mission> m_allMissionsList = new List<Mission>();

	/// <summary>
	/// Returns the live list; the factory fills it in place.
	/// </summary>
	public List<Mission> AllMissionsList
	{
		get { return m_allMissionsList; }
	}
}
