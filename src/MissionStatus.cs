/*
 * Reports, for one mission slot of the current map and side, whether the mission is met, failed or
 * still open, computed on each call from the battle's statistics, time and world state.
 * GetCurrentMission picks the mission by slot, GetStatus switches on its type, and
 * GetActiveMissionsCount gives how many slots apply at the last difficulty. Goal missions return
 * DoableOrLose until their counter reaches the objective, then Success. Restriction missions
 * return DoableOrWin while the limit holds and Failed once it is broken. Nothing is stored, so a
 * result can change between calls when the underlying state changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MissionStatus
{
	public enum EStatus
	{
		Failed,
		DoableOrLose,
		DoableOrWin,
		Success
	};

	protected Battle			m_battle			= null;

	/////////////////////////////////////////////////////////////////////////

	public MissionStatus( Battle battle )
	{
		m_battle = battle;
	}

	/////////////////////////////////////////////////////////////////////////

	public Mission GetCurrentMission( int nMission )
	{
		int nCurrentMap				= m_battle.Game.SharedState.MapNumber;
		// Any side other than Order reads the Chaos lists. nMission indexes the list directly, so
		// it must be within the list's range.
		List< Mission > missionList = m_battle.Game.SharedState.Side == ESide.Order
			? m_battle.Game.SharedState.OrderMissionLists[ nCurrentMap ].AllMissionsList
			: m_battle.Game.SharedState.ChaosMissionLists[ nCurrentMap ].AllMissionsList;
		return missionList[ nMission ];
	}

	public int GetActiveMissionsCount()
	{
		int nCount = 0;
		// Difficulties without a case leave the count at 0.
		switch ( m_battle.Game.SharedState.LastDifficulty )
		{
			case EDifficulty.Easy:
				nCount = Global.Consts.Battle.Missions.EasyMissions;
				break;

			case EDifficulty.Hard:
				nCount = Global.Consts.Battle.Missions.HardMissions;
				break;

			// Unfair and Impossible share one count.
			case EDifficulty.Unfair:
			case EDifficulty.Impossible:
				nCount = Global.Consts.Battle.Missions.UnfairMissions;
				break;
		}
		return nCount;
	}

	public bool IsFastDestructionTime()
	{
		// DaysInGame counts from zero, so adding 1 turns it into the current day number. With a
		// timer of 2, days 0 and 1 fall inside the window and day 2 does not.
		bool bFastDestroyTime	= m_battle.BattleTime.DaysInGame + 1 <= Global.Consts.Battle.Missions.DestroyFastMissionTimer;
		return bFastDestroyTime;
	}

	public MissionStatus.EStatus GetStatus( int nMission )
	{
		// Each case compares a live value with the mission's Objective; the status is recomputed
		// on every call, not latched.
		Mission currentMission = GetCurrentMission( nMission );
		switch ( currentMission.Type )
		{
			case EMission.DestroyAllBuildings:
				ESide esideEnemy = ItemDataManager.GetEnemySide( m_battle.Game.SharedState.Side );
				// Success holds only while the enemy side has no building standing; if one stands
				// again, the result returns to DoableOrLose.
				return m_battle.Game.World.LevelObjs.AnyBuildingsStanding( esideEnemy )
						? MissionStatus.EStatus.DoableOrLose
						: MissionStatus.EStatus.Success;

			// Reaching the objective exactly counts as met: with an objective of 3, a value of 3
			// gives Success and 2 gives DoableOrLose.
			case EMission.LevelUpWarriors:			return ( m_battle.BattleStatistics.MaxLvlWarriors < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;

			case EMission.BuyMercenaries:			return ( m_battle.BattleStatistics.PurchasedMercenaries < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuyKnights:				return ( m_battle.BattleStatistics.PurchasedKnights < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuyPaladins:				return ( m_battle.BattleStatistics.PurchasedPaladins < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuyGoblins:				return ( m_battle.BattleStatistics.PurchasedGoblins < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuyOrcs:					return ( m_battle.BattleStatistics.PurchasedOrcs < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuyMutants:				return ( m_battle.BattleStatistics.PurchasedMutants < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;

			case EMission.BuildCottages:			return ( m_battle.BattleStatistics.PurchasedCottages < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuildTemples:				return ( m_battle.BattleStatistics.PurchasedTemples < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuildGuardTowers:			return ( m_battle.BattleStatistics.PurchasedGuardTowers < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuildSlaughterhouses:		return ( m_battle.BattleStatistics.PurchasedButcheries < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuildSlaveCages:			return ( m_battle.BattleStatistics.PurchasedSlaveCages < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.BuildScoutTowers:			return ( m_battle.BattleStatistics.PurchasedScoutTowers < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;

			// Here the objective is an upper limit: with an objective of 2, destroying 2 enemy
			// buildings still gives DoableOrWin and a third gives Failed.
			case EMission.DestroyLessBuildings:		return ( m_battle.BattleStatistics.DestroyedEnemyBuildings > currentMission.Objective )
														? MissionStatus.EStatus.Failed
														: MissionStatus.EStatus.DoableOrWin;
			case EMission.LevelUpCottages:			return ( m_battle.BattleStatistics.MaxLvlCottages < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.LevelUpTemples:			return ( m_battle.BattleStatistics.MaxLvlTemples < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.LevelUpTowers:			return ( m_battle.BattleStatistics.MaxLvlTowers < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.LevelUpSlaughterhouses:	return ( m_battle.BattleStatistics.MaxLvlSlaughterhouses < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.LevelUpSlaveCages:		return ( m_battle.BattleStatistics.MaxLvlSlaveCages < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.UseSpells:				return ( m_battle.BattleStatistics.UsedSpells < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			case EMission.UseEnchants:				return ( m_battle.BattleStatistics.UsedEnchants < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			// Checked against the world on each call rather than a statistic: Success only when
			// AllBuildingsMaxLevel is true for the player's side.
			case EMission.LevelUpVillage:			return ( !m_battle.Game.World.LevelObjs.AllBuildingsMaxLevel( m_battle.Game.SharedState.Side ) )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;

			// These restriction cases allow zero only: the first lost building, or the first
			// purchase of the named warrior, gives Failed.
			case EMission.DontLoseBuildings:		return ( m_battle.BattleStatistics.DestroyedPlayerBuildings == 0 )
														? MissionStatus.EStatus.DoableOrWin
														: MissionStatus.EStatus.Failed;
			case EMission.WinWithoutMercenaries:	return ( m_battle.BattleStatistics.PurchasedMercenaries == 0 )
														? MissionStatus.EStatus.DoableOrWin
														: MissionStatus.EStatus.Failed;
			case EMission.WinWithoutKnights:		return ( m_battle.BattleStatistics.PurchasedKnights == 0 )
														? MissionStatus.EStatus.DoableOrWin
														: MissionStatus.EStatus.Failed;
			case EMission.WinWithoutPaladins:		return ( m_battle.BattleStatistics.PurchasedPaladins == 0 )
														? MissionStatus.EStatus.DoableOrWin
														: MissionStatus.EStatus.Failed;
			case EMission.WinWithoutGoblins:		return ( m_battle.BattleStatistics.PurchasedGoblins == 0 )
														? MissionStatus.EStatus.DoableOrWin
														: MissionStatus.EStatus.Failed;
			case EMission.WinWithoutOrcs:			return ( m_battle.BattleStatistics.PurchasedOrcs == 0 )
														? MissionStatus.EStatus.DoableOrWin
														: MissionStatus.EStatus.Failed;
			case EMission.WinWithoutMutants:		return ( m_battle.BattleStatistics.PurchasedMutants == 0 )
														? MissionStatus.EStatus.DoableOrWin
														: MissionStatus.EStatus.Failed;


			// Counts only the three warrior kinds of the player's own side, and equalling the
			// objective is still allowed. With an objective of 5, buying 2 + 2 + 1 = 5 gives
			// DoableOrWin, and one more gives Failed.
			case EMission.BuyLessWarriors:
				int nNumBought = 0;
				if ( m_battle.Game.SharedState.Side == ESide.Order )
				{
					nNumBought = m_battle.BattleStatistics.PurchasedMercenaries + m_battle.BattleStatistics.PurchasedKnights + m_battle.BattleStatistics.PurchasedPaladins;
				}
				else
				{
					nNumBought = m_battle.BattleStatistics.PurchasedGoblins + m_battle.BattleStatistics.PurchasedOrcs + m_battle.BattleStatistics.PurchasedMutants;
				}
				return nNumBought > currentMission.Objective
							? MissionStatus.EStatus.Failed
							: MissionStatus.EStatus.DoableOrWin;

			// An inclusive limit, like BuyLessWarriors: building exactly the objective still gives
			// DoableOrWin.
			case EMission.BuildLessBuildings:
				return ( m_battle.BattleStatistics.BuiltPlayerBuildings <= currentMission.Objective )
							? MissionStatus.EStatus.DoableOrWin
							: MissionStatus.EStatus.Failed;

			// Fails as soon as DaysInGame moves past 0.
			case EMission.WinInOneDay:
				return ( m_battle.BattleTime.DaysInGame > 0 )
						? MissionStatus.EStatus.Failed
						: MissionStatus.EStatus.DoableOrWin;

			// Uses the same day arithmetic as IsFastDestructionTime: with an objective of 3, days
			// 0 to 2 give DoableOrWin and day 3 gives Failed.
			case EMission.WinFast:
				return ( m_battle.BattleTime.DaysInGame + 1 <= currentMission.Objective )
						? MissionStatus.EStatus.DoableOrWin
						: MissionStatus.EStatus.Failed;

			case EMission.KillWithSlaveCages:		return ( m_battle.BattleStatistics.KilledInSlaveCage < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
			// Success is checked first, so enough buildings destroyed before the timer still give
			// Success after the window closes. Otherwise the window decides between DoableOrLose
			// and Failed.
			case EMission.DestroyFast:
				if ( m_battle.BattleStatistics.DestroyedBuildingsBeforeTimer >= currentMission.Objective )
				{
					return MissionStatus.EStatus.Success;
				}
				return		IsFastDestructionTime()
							? MissionStatus.EStatus.DoableOrLose
							: MissionStatus.EStatus.Failed;
			
			// This case and LevelUpMainCamp ignore the objective: any upgrade count above zero
			// gives Success.
			case EMission.LevelUpCastle:			return ( m_battle.BattleStatistics.UpgradedCastle <= 0 )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;

			case EMission.LevelUpMainCamp:			return ( m_battle.BattleStatistics.UpgradedMainCamp <= 0 )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;

			case EMission.LevelUpBuildings:		return ( m_battle.BattleStatistics.LeveledBuildings < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;

			case EMission.KillEnemies:		return ( m_battle.BattleStatistics.KilledEnemies < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;

			case EMission.RepairBuildings:		return ( m_battle.BattleStatistics.RepairedBuildings < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;

			// Fails on any warrior purchase at all, whatever the kind.
			case EMission.DontBuyWarriors:			return ( m_battle.BattleStatistics.PurchasedWarriors == 0 )
														? MissionStatus.EStatus.DoableOrWin
														: MissionStatus.EStatus.Failed;


			case EMission.DestroyWithTowers:		return ( m_battle.BattleStatistics.DestroyedBuildingsWithTowers < currentMission.Objective )
														? MissionStatus.EStatus.DoableOrLose
														: MissionStatus.EStatus.Success;
		}
		// Mission types without a case fall through to Failed.
		return MissionStatus.EStatus.Failed;
	}

}
