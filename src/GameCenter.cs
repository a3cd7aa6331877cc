using System.Collections.Generic;

/// <summary>
/// Stand-in for the Game Center service, which does not exist here: it only logs what it is given.
/// </summary>
public static class GameCenter
{
	public static void Login()
	{
		Global.Log( "GameCenter.Login" );
	}

	public static void UpdateLeaderboards( int nPlayerStars )
	{
		Global.Log( "GameCenter.UpdateLeaderboards stars: " + nPlayerStars );
	}

	public static void UpdateAchievements( Dictionary<string, float> achievementPercents )
	{
		List<string> listEntries = new List<string>();
		foreach( KeyValuePair<string, float> pair in achievementPercents )
			if( pair.Value > 0 )
				listEntries.Add( pair.Key + " " + pair.Value + "%" );
		Global.Log( "GameCenter.UpdateAchievements " + achievementPercents.Count + " achievements, begun: " + string.Join( ", ", listEntries ) );
	}
}
