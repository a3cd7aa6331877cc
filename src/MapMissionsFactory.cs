/*
 * Builds the list of missions for a battle map and fills in their display text. CreateMapMissions
 * picks one of two fixed tables by side, and any side other than Order takes the chaos table. It
 * then reads the first MissionsPerBattle entries and gives each a description from
 * GetMissionDescription. Each table maps a map index from 0 to 19 to five missions, each a mission
 * type plus a number, and an index outside that range yields an empty list.
 */
using System;

/// <summary>
/// Map missions factory.
/// </summary>
public static class MapMissionsFactory
{
	/// <summary>
	/// Gets the mission description.
	/// </summary>
	/// <returns>The mission description.</returns>
	/// <param name="texts">Texts.</param>
	/// <param name="eType">E type.</param>
	/// <param name="nObjective">N objective.</param>
	public static string GetMissionDescription(Texts texts, EMission eType, int nObjective)
	{
		// The lookup key is the enum member's name, so renaming an EMission member changes which
		// text entry is fetched; for example EMission.WinFast is looked up under the key WinFast.
		string sDescription = texts.GetText(eType.ToString());
		// An objective of 0 skips substitution, so the text for entries added with 0 is shown
		// exactly as stored, including any {0} it contains. Negative numbers would be substituted
		// with their minus sign.
		if (nObjective != 0) {
			// String.Replace swaps every occurrence, not just the first: with objective 15, each
			// {0} in the text becomes 15. This is plain text replacement, not string.Format, so
			// other braces in the text are left alone.
			sDescription = sDescription.Replace("{0}", nObjective.ToString());
		}

		return sDescription;
	}

	/// <summary>
	/// Creates the order missions.
	/// </summary>
	/// <returns>The order missions.</returns>
	/// <param name="nMap">N map.</param>
	public static MapMissions CreateOrderMissions(int nMap)
	{
		// Each call creates its own MapMissions, so two calls for the same map return separate
		// lists.
		var mapMissions = new MapMissions();

		// This is the same List instance the returned object exposes, so the Add calls below fill
		// mapMissions directly. The order of the Add calls is the order kept in the list, which
		// CreateMapMissions reads by position.
		var allMissionsList = mapMissions.AllMissionsList;

		// Each case adds exactly five missions, and the second argument is the mission's objective
		// number. There is no default case, so any other nMap, including a negative one, returns
		// an empty list.
		switch (nMap)
		{
			// Entries are read by position, so for map 0 with MissionsPerBattle at 3, only
			// BuildCottages, BuyMercenaries and DontLoseBuildings would get descriptions.
			case 0:
                allMissionsList.Add(new Mission(EMission.BuildCottages, 2));
                allMissionsList.Add(new Mission(EMission.BuyMercenaries, 3));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 2));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
				break;
			case 1:
                allMissionsList.Add(new Mission(EMission.RepairBuildings, 4));
                allMissionsList.Add(new Mission(EMission.BuyMercenaries, 5));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
                // The same type can carry different numbers on different maps. KillEnemies is 10
                // here, 15 on maps 3 and 6, 100 on map 13 and 300 on map 19, and each value
                // reaches only that map's description.
                allMissionsList.Add(new Mission(EMission.KillEnemies, 10));
                allMissionsList.Add(new Mission(EMission.WinFast, 5));
				break;
			case 2:
                allMissionsList.Add(new Mission(EMission.BuildTemples, 2));
                // LevelUpCastle is added with 0, so its description is the stored text with no
                // substitution.
                allMissionsList.Add(new Mission(EMission.LevelUpCastle, 0));
                allMissionsList.Add(new Mission(EMission.UseSpells, 3));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
				break;
			case 3:
                allMissionsList.Add(new Mission(EMission.BuildGuardTowers, 2));
                allMissionsList.Add(new Mission(EMission.KillEnemies, 15));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 5));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 2));
                allMissionsList.Add(new Mission(EMission.WinFast, 5));
				break;
			case 4:
                allMissionsList.Add(new Mission(EMission.BuyMercenaries, 10));
                allMissionsList.Add(new Mission(EMission.LevelUpTowers, 2));
                allMissionsList.Add(new Mission(EMission.UseEnchants, 5));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
				break;
			case 5:
                allMissionsList.Add(new Mission(EMission.UseEnchants, 3));
                allMissionsList.Add(new Mission(EMission.UseSpells, 3));
                allMissionsList.Add(new Mission(EMission.LevelUpTemples, 2));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 3));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 5));
				break;
			case 6:
                allMissionsList.Add(new Mission(EMission.LevelUpCottages, 3));
                allMissionsList.Add(new Mission(EMission.KillEnemies, 15));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 3));
                allMissionsList.Add(new Mission(EMission.WinFast, 3));
				break;
			case 7:
                allMissionsList.Add(new Mission(EMission.LevelUpTemples, 2));
                allMissionsList.Add(new Mission(EMission.UseSpells, 10));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                // DontBuyWarriors also carries 0, leaving its text unchanged.
                allMissionsList.Add(new Mission(EMission.DontBuyWarriors, 0));
				break;
			case 8:
                allMissionsList.Add(new Mission(EMission.KillEnemies, 10));
                allMissionsList.Add(new Mission(EMission.UseSpells, 5));
                allMissionsList.Add(new Mission(EMission.DestroyWithTowers, 3));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 2));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 5));
				break;
			case 9:
                allMissionsList.Add(new Mission(EMission.BuyKnights, 3));
                allMissionsList.Add(new Mission(EMission.BuildGuardTowers, 3));
                allMissionsList.Add(new Mission(EMission.UseEnchants, 5));
                allMissionsList.Add(new Mission(EMission.LevelUpTowers, 3));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
				break;
			case 10:
                allMissionsList.Add(new Mission(EMission.LevelUpTemples, 2));
                allMissionsList.Add(new Mission(EMission.UseSpells, 5));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 3));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 3));
				break;
			case 11:
                allMissionsList.Add(new Mission(EMission.UseSpells, 3));
                allMissionsList.Add(new Mission(EMission.LevelUpTemples, 2));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 3));
                // WinWithoutKnights carries 0, like every WinWithout entry in both tables.
                allMissionsList.Add(new Mission(EMission.WinWithoutKnights, 0));
				break;
			case 12:
                allMissionsList.Add(new Mission(EMission.BuildGuardTowers, 3));
                allMissionsList.Add(new Mission(EMission.LevelUpVillage, 0));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 5));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 3));
                allMissionsList.Add(new Mission(EMission.WinFast, 4));
				break;
			case 13:
                allMissionsList.Add(new Mission(EMission.BuyPaladins, 3));
                allMissionsList.Add(new Mission(EMission.LevelUpCottages, 3));
                // With 100 here, every {0} in the KillEnemies text becomes 100 for this map.
                allMissionsList.Add(new Mission(EMission.KillEnemies, 100));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 3));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 5));
				break;
			case 14:
                allMissionsList.Add(new Mission(EMission.LevelUpTowers, 3));
                allMissionsList.Add(new Mission(EMission.UseEnchants, 5));
                allMissionsList.Add(new Mission(EMission.WinWithoutKnights, 0));
                // WinInOneDay carries 0 in each of its entries, in both tables.
                allMissionsList.Add(new Mission(EMission.WinInOneDay, 0));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
				break;
			case 15:
                allMissionsList.Add(new Mission(EMission.LevelUpTowers, 2));
                allMissionsList.Add(new Mission(EMission.BuildTemples, 2));
                allMissionsList.Add(new Mission(EMission.UseSpells, 5));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.WinFast, 3));
				break;
			case 16:
                allMissionsList.Add(new Mission(EMission.BuyPaladins, 5));
                allMissionsList.Add(new Mission(EMission.UseEnchants, 5));
                allMissionsList.Add(new Mission(EMission.KillEnemies, 20));
                allMissionsList.Add(new Mission(EMission.WinWithoutKnights, 0));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
				break;
			case 17:
                allMissionsList.Add(new Mission(EMission.WinWithoutPaladins, 0));
                allMissionsList.Add(new Mission(EMission.UseEnchants, 10));
                allMissionsList.Add(new Mission(EMission.LevelUpVillage, 0));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 5));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 10));
				break;
			case 18:
                allMissionsList.Add(new Mission(EMission.WinWithoutKnights, 0));
                allMissionsList.Add(new Mission(EMission.UseSpells, 20));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 7));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 5));
                allMissionsList.Add(new Mission(EMission.WinFast, 5));
				break;
			case 19:
                // 300 is the largest objective in the order table.
                allMissionsList.Add(new Mission(EMission.KillEnemies, 300));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 10));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.WinFast, 5));
				break;
		}

		// Every nMap reaches this return; an index with no case arrives here with an empty list.
		return mapMissions;
	}

	/// <summary>
	/// Creates the chaos missions.
	/// </summary>
	/// <returns>The chaos missions.</returns>
	/// <param name="nMap">N map.</param>
	public static MapMissions CreateChaosMissions(int nMap)
	{
		// Built the same way as the order table: a fresh MapMissions whose list is filled in
		// place.
		var mapMissions = new MapMissions();

		var allMissionsList = mapMissions.AllMissionsList;

		// The layout matches the order table: indexes 0 to 19, five missions each and no default,
		// so other indexes return an empty list. Several types, such as BuyGoblins,
		// BuildSlaveCages and KillWithSlaveCages, appear only in this table.
		switch (nMap)
		{
			case 0:
                allMissionsList.Add(new Mission(EMission.BuyGoblins, 3));
                allMissionsList.Add(new Mission(EMission.BuildScoutTowers, 2));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 2));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
				break;
			case 1:
                allMissionsList.Add(new Mission(EMission.BuyGoblins, 5));
                allMissionsList.Add(new Mission(EMission.KillEnemies, 10));
                allMissionsList.Add(new Mission(EMission.UseSpells, 2));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.WinFast, 4));
				break;
			case 2:
                allMissionsList.Add(new Mission(EMission.BuildSlaveCages, 2));
                allMissionsList.Add(new Mission(EMission.RepairBuildings, 3));
                allMissionsList.Add(new Mission(EMission.KillEnemies, 15));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 2));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 10));
				break;
			case 3:
                allMissionsList.Add(new Mission(EMission.UseSpells, 5));
                allMissionsList.Add(new Mission(EMission.KillWithSlaveCages, 10));
                allMissionsList.Add(new Mission(EMission.LevelUpMainCamp, 0));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
				break;
			case 4:
                allMissionsList.Add(new Mission(EMission.BuyGoblins, 10));
                allMissionsList.Add(new Mission(EMission.KillEnemies, 20));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 3));
                // BuildLessBuildings takes 3 here, so its text gets 3 in place of each {0}.
                allMissionsList.Add(new Mission(EMission.BuildLessBuildings, 3));
                allMissionsList.Add(new Mission(EMission.WinFast, 3));
				break;
			case 5:
                allMissionsList.Add(new Mission(EMission.UseEnchants, 3));
                allMissionsList.Add(new Mission(EMission.UseSpells, 3));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 3));
                allMissionsList.Add(new Mission(EMission.LevelUpTowers, 2));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
				break;
			case 6:
                allMissionsList.Add(new Mission(EMission.KillWithSlaveCages, 10));
                allMissionsList.Add(new Mission(EMission.KillEnemies, 30));
                allMissionsList.Add(new Mission(EMission.BuildSlaughterhouses, 3));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 3));
                allMissionsList.Add(new Mission(EMission.WinFast, 4));
				break;
			case 7:
                allMissionsList.Add(new Mission(EMission.UseSpells, 5));
                allMissionsList.Add(new Mission(EMission.KillEnemies, 20));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.DontBuyWarriors, 0));
                allMissionsList.Add(new Mission(EMission.WinInOneDay, 0));
				break;
			case 8:
                allMissionsList.Add(new Mission(EMission.UseEnchants, 3));
                allMissionsList.Add(new Mission(EMission.LevelUpSlaveCages, 3));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 4));
                allMissionsList.Add(new Mission(EMission.KillWithSlaveCages, 15));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 5));
				break;
			case 9:
                allMissionsList.Add(new Mission(EMission.BuyOrcs, 5));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.KillWithSlaveCages, 15));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
                allMissionsList.Add(new Mission(EMission.WinInOneDay, 0));
				break;
			case 10:
                allMissionsList.Add(new Mission(EMission.BuyOrcs, 7));
                allMissionsList.Add(new Mission(EMission.LevelUpTowers, 4));
                allMissionsList.Add(new Mission(EMission.UseEnchants, 5));
                // DestroyLessBuildings takes 6 here and 5 on map 13, and each number goes into
                // that map's text.
                allMissionsList.Add(new Mission(EMission.DestroyLessBuildings, 6));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
				break;
			case 11:
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.UseSpells, 5));
                allMissionsList.Add(new Mission(EMission.LevelUpSlaughterhouses, 4));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 3));
                allMissionsList.Add(new Mission(EMission.WinWithoutOrcs, 0));
				break;
			case 12:
                allMissionsList.Add(new Mission(EMission.KillEnemies, 30));
                allMissionsList.Add(new Mission(EMission.LevelUpTowers, 3));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 2));
                allMissionsList.Add(new Mission(EMission.WinFast, 4));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 5));
				break;
			case 13:
                allMissionsList.Add(new Mission(EMission.WinWithoutOrcs, 0));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 3));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 5));
                allMissionsList.Add(new Mission(EMission.WinFast, 2));
                allMissionsList.Add(new Mission(EMission.DestroyLessBuildings, 5));
				break;
			case 14:
                // Map 14 uses 8 for both LevelUpSlaveCages and LevelUpTowers, so both descriptions
                // show 8.
                allMissionsList.Add(new Mission(EMission.KillWithSlaveCages, 25));
                allMissionsList.Add(new Mission(EMission.LevelUpSlaveCages, 8));
                allMissionsList.Add(new Mission(EMission.LevelUpTowers, 8));
                allMissionsList.Add(new Mission(EMission.WinFast, 2));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
				break;
			case 15:
                allMissionsList.Add(new Mission(EMission.BuyMutants, 3));
                allMissionsList.Add(new Mission(EMission.UseEnchants, 5));
                allMissionsList.Add(new Mission(EMission.KillEnemies, 30));
                allMissionsList.Add(new Mission(EMission.LevelUpVillage, 0));
                allMissionsList.Add(new Mission(EMission.DestroyFast, 3));
				break;
			case 16:
                allMissionsList.Add(new Mission(EMission.LevelUpTowers, 4));
                allMissionsList.Add(new Mission(EMission.UseSpells, 10));
                allMissionsList.Add(new Mission(EMission.KillWithSlaveCages, 20));
                allMissionsList.Add(new Mission(EMission.BuyLessWarriors, 10));
                allMissionsList.Add(new Mission(EMission.BuildLessBuildings, 3));
				break;
			case 17:
                allMissionsList.Add(new Mission(EMission.KillEnemies, 40));
                allMissionsList.Add(new Mission(EMission.UseEnchants, 10));
                allMissionsList.Add(new Mission(EMission.LevelUpVillage, 0));
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.WinWithoutMutants, 0));
				break;
			case 18:
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.UseSpells, 15));
                allMissionsList.Add(new Mission(EMission.UseEnchants, 15));
                // 50 is the largest KillWithSlaveCages objective in this table; earlier maps use
                // 10 to 25.
                allMissionsList.Add(new Mission(EMission.KillWithSlaveCages, 50));
                allMissionsList.Add(new Mission(EMission.WinFast, 5));
				break;
			case 19:
                allMissionsList.Add(new Mission(EMission.DestroyAllBuildings, 0));
                allMissionsList.Add(new Mission(EMission.LevelUpWarriors, 15));
                allMissionsList.Add(new Mission(EMission.LevelUpVillage, 0));
                allMissionsList.Add(new Mission(EMission.DontLoseBuildings, 0));
                allMissionsList.Add(new Mission(EMission.WinFast, 5));
				break;
		}

		// As with the order table, unknown indexes return an empty list here.
		return mapMissions;
	}

	/// <summary>
	/// Creates the map missions.
	/// </summary>
	/// <returns>The map missions.</returns>
	/// <param name="texts">Texts.</param>
	/// <param name="eSide">E side.</param>
	/// <param name="nMap">N map.</param>
	public static MapMissions CreateMapMissions(Texts texts, ESide eSide, int nMap)
	{
		// Only ESide.Order selects the order table; every other ESide value gets the chaos table.
		var mapMissions = eSide != ESide.Order
			? MapMissionsFactory.CreateChaosMissions(nMap)
			: MapMissionsFactory.CreateOrderMissions(nMap);

		// Only the first MissionsPerBattle entries get a description, and later entries are
		// returned as they were built. Every listed map holds five entries, so the constant must
		// not exceed five and nMap must be 0 to 19. Otherwise the List indexer throws
		// ArgumentOutOfRangeException on the shorter or empty list.
		for (int i = 0; i < Global.Consts.Battle.Missions.MissionsPerBattle; i++)
		{
			Mission mission = mapMissions.AllMissionsList[i];
			// The description comes from the mission's own Type and Objective. For order map 1 at
			// index 3, if MissionsPerBattle exceeds 3, KillEnemies with 10 gets the KillEnemies
			// text with each {0} replaced by 10.
			mission.Description = MapMissionsFactory.GetMissionDescription(texts, mission.Type, mission.Objective);
		}

		// Returns the whole list in table order, including any entries past MissionsPerBattle.
		return mapMissions;
	}
}
