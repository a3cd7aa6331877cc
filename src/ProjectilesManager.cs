/*
 * Tower projectiles are kept in one list per projectile type and advanced together by Update each
 * tick. When a projectile reports an impact, ExplodeProjectile picks what it hits. That is the
 * target it was aimed at if that target is still close enough, otherwise the nearest enemy
 * warrior, otherwise the first enemy level object in range. The ApplyProjectileDamage methods then
 * deal the damage, update statistics and achievements, add poison, and spread cannon-ball splash
 * damage. All distance tests compare squared distances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProjectilesManager
{
	private readonly Battle m_battle;
	/// <summary>
	/// Filled by the constructor with an empty list for every EProjectile value, so indexing by a
	/// projectile's Type never hits a missing key.
	/// </summary>
	private readonly Dictionary<EProjectile, List<Projectile>> m_projectilesDict = new Dictionary<EProjectile, List<Projectile>>();

	public Dictionary<EProjectile, List<Projectile>> ProjectilesDict => m_projectilesDict;

	public ProjectilesManager(Battle match)
	{
		m_battle = match;

		foreach (EProjectile eProjectile in Enum.GetValues(typeof(EProjectile)))
		{
			m_projectilesDict.Add(eProjectile, new List<Projectile>());
		}
	}

	/// <summary>
	/// Serves as the RemoveAll predicate in Update: the projectile is advanced, its hit is resolved
	/// on impact, and it is dropped from its list once its ballistics report IsOver, which is
	/// checked separately from Impact.
	/// </summary>
	protected bool UpdateParticleAndRemoveOnImpact(Projectile projectile, FixedPoint fDeltaTime)
	{
		projectile.Update(fDeltaTime);

		if (projectile.Impact())
		{
			// The visual model is destroyed before the hit is resolved; the hit itself uses only
			// the projectile's stored data.
			UnityEngine.Object.Destroy(projectile.ProjectileModel);
			ExplodeProjectile(projectile);
		}

		return projectile.Balistics.IsOver;
	}

	public void FireProjectile(LevelObjModel tower, Model targetModel, FixedPoint fDamage, FixedPoint fPoisonDamage)
	{
		// Speed depends on the tower's level object type; damage values come from the caller.
		FixedPoint fSpeed = ItemDataManager.GetProjectileSpeed(tower.LevelObj);

		Projectile projectile = new Projectile(m_battle.m_prfbTowerProjectiles, tower, targetModel, fSpeed, fDamage, fPoisonDamage);
		// The projectile is filed under the type it reports, not one chosen here.
		m_projectilesDict[projectile.Type].Add(projectile);
	}

	protected void ApplyProjectileDamageToWarrior(
		WarriorModel warrior,
		Projectile projectile)
	{
		WarriorSoul soul = warrior.Soul;

		FixedPoint fDamage = projectile.ImpactDamage;

		// Any active Sprint effect scales this hit. Splash damage below is still computed from the
		// unscaled ImpactDamage.
		if (soul.SpellsManager.GetSpellsEffect(ESpell.Sprint) > FixedPoint.Zero)
		{
			fDamage *= Global.Consts.Battle.Spells.Effect.SprintTowerDamageMult;
		}

		soul.HitOnlyByWeaklings = false;

		bool maxMutantWithMaxHealthIsHit =
						soul.Model.Warrior == EWarrior.Mutant &&
						soul.Level == Global.Consts.Battle.Warriors.LevelCap;

		// Evaluated before TakeDamage so it sees the health the warrior had before this hit: full
		// health, and a hit at least that large.
		bool fullHealthButStillTaken =
			soul.Model.HealthNow >= soul.Model.HealthMax &&
			fDamage >= soul.Model.HealthNow ;

		if (maxMutantWithMaxHealthIsHit)
		{
			if (fullHealthButStillTaken)
			{
				m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.YouShallNotPass).Progress += 1;
			}
		}

		// Counts damage on any warrior not on the player's side, adding the full hit even when it
		// exceeds the remaining health.
		if (warrior.Side != m_battle.Game.SharedState.Side)
		{
			m_battle.Game.SharedState.DamageDoneByPlayerBuildings += fDamage.ToFloat();
		}

		soul.TakeDamage(projectile.Balistics.LaunchPos, fDamage);

		// Poison is never added while a Heal effect is active.
		if (projectile.PoisonDamage > FixedPoint.Zero && soul.SpellsManager.GetSpellsEffect(ESpell.Heal) == FixedPoint.Zero)
		{
			soul.PoisonDamage += projectile.PoisonDamage;

			// After the addition the total equals this projectile's poison only if the warrior
			// carried none before, so this block runs on the first poisoning. That first poisoning
			// changes run speed and resets animation speeds.
			if (soul.PoisonDamage == projectile.PoisonDamage)
			{
				m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.Viperous).Progress += 1;
				soul.UpdateRunSpeed();
				m_battle.God.ResetWarriorAnimationSpeeds(warrior);
			}
		}

		if (projectile.Type == EProjectile.CannonTowerBall)
		{
			// Splash always goes to Chaos warriors around the hit warrior, excluding the warrior
			// itself.
			FixedPoint fSplashDamage = projectile.ImpactDamage * Global.Consts.Battle.LevelObjs.Weapons.CannonBallSplashDamageMult;
			DoSplashDamageToWarriors(
				ESide.Chaos,
				warrior.Position,
				warrior,
				fSplashDamage);
		}
	}

	protected void ApplyProjectileDamageToLevelObj(LevelObjModel levelObj, Projectile projectile)
	{
		levelObj.Soul.TakeDamage(projectile.Balistics.LaunchPos, projectile.ImpactDamage);
		
		// Checked after the damage, so this hit counts toward destroyed buildings.
		if (levelObj.Soul.Model.IsDead)
		{
			m_battle.BattleStatistics.DestroyedBuildingsWithTowers++;

			if (levelObj.LevelObj == ELevelObj.MainCamp)
			{
				m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.TowerDefence).Progress += 1;
			}
		}

		// Same cannon splash as for warriors, centred on the level object; passing the object as
		// modelToIgnore does not exclude any warrior.
		if (projectile.Type == EProjectile.CannonTowerBall)
		{
			FixedPoint fSplashDamage = projectile.ImpactDamage * Global.Consts.Battle.LevelObjs.Weapons.CannonBallSplashDamageMult;
			DoSplashDamageToWarriors(
				ESide.Chaos,
				levelObj.Position,
				levelObj,
				fSplashDamage);
		}
	}

	/// <summary>
	/// Compares squared values to avoid a square root. For example, radius 1 plus add 0.5 gives
	/// 2.25, so a squared distance of 2 hits.
	/// </summary>
	protected bool IsDistanceSqrCloseEnoughToWarrior(WarriorModel warrior, FixedPoint fDistanceSqr, FixedPoint fRadiusAdd)
	{
		FixedPoint fRadiusSqr = MathFixed.Pow(warrior.Radius + fRadiusAdd, (FixedPoint)2);
		return fDistanceSqr < fRadiusSqr;
	}

	protected bool IsDistanceSqrCloseEnoughtToLevelObj(LevelObjModel levelObj, FixedPoint fDistanceSqr)
	{
		FixedPoint fRadius = levelObj.Radius;
		return fDistanceSqr < fRadius * fRadius;
	}

	/// <summary>
	/// Projectiles aimed at this model keep flying but, on impact, fall back to the proximity
	/// search in ExplodeProjectile.
	/// </summary>
	public void MakeSureToNotTarget(Model model)
	{
		foreach (var list in m_projectilesDict.Values)
		{
			foreach (var projectile in list)
			{
				if (projectile.TargetModel == model)
				{
					projectile.TargetModel = null;
				}
			}
		}
	}

	/// <summary>
	/// Every living warrior of the given side is hit whose centre lies within the splash distance
	/// plus its own radius. Each is hit for the full amount, so the returned total is fDamage times
	/// the number hit.
	/// </summary>
	protected FixedPoint DoSplashDamageToWarriors(
		ESide eToSide,
		FixedVector3 vTargetGroundPos,
		Model modelToIgnore,
		FixedPoint fDamage)
	{
		FixedPoint fTotalDamageDone = FixedPoint.Zero;
		FixedPoint fSplashDamageDistance = Global.Consts.Battle.LevelObjs.Weapons.CannonBallSplashDamageDistance;

		foreach (var pWarrior in m_battle.Game.World.Warriors.List(eToSide))
		{
			if (pWarrior.IsAlive && pWarrior != modelToIgnore)
			{
				if ((pWarrior.Position - vTargetGroundPos).SqrMagnitude() < (fSplashDamageDistance + pWarrior.Radius) * (fSplashDamageDistance + pWarrior.Radius))
				{
					pWarrior.Soul.TakeDamage(vTargetGroundPos, fDamage);
					fTotalDamageDone += fDamage;
				}
			}
		}
		return fTotalDamageDone;
	}

	protected void ExplodeProjectile(Projectile projectile)
	{
		// The explosion point is the ballistic target projected onto z = 0, and all distances
		// below are measured from it.
		FixedVector3 vTargetPosOnZPlaneWhereParticleExplodes = new FixedVector3(
			projectile.Balistics.TargetPos.x,
			projectile.Balistics.TargetPos.y,
			FixedPoint.Zero);

		if (projectile.TargetModel != null)
		{
			FixedPoint fTargetedModelDistanceSqr = (projectile.TargetModel.Position - vTargetPosOnZPlaneWhereParticleExplodes).SqrMagnitude();
			WarriorModel targetedWarrior = projectile.TargetModel as WarriorModel;

			if (targetedWarrior != null)
			{
				// A targeted warrior gets the Targeted radius allowance. If it has moved out of
				// range, control falls through to the nearest-enemy search below.
				bool isWarriorCloseToTarget = IsDistanceSqrCloseEnoughToWarrior(targetedWarrior, fTargetedModelDistanceSqr, Global.Consts.Battle.Physics.WarriorHitRadiusAdd.Targeted);

				if (isWarriorCloseToTarget)
				{
					ApplyProjectileDamageToWarrior(targetedWarrior, projectile);
					return;
				}
			}
			else
			{
				// A targeted model that is not a warrior is damaged as a level object with no
				// distance check.
				LevelObjModel targetedLevelObj = projectile.TargetModel as LevelObjModel;

				ApplyProjectileDamageToLevelObj(targetedLevelObj, projectile);

				return;
			}
		}

		ESide eWarriorSideToCheck = ItemDataManager.GetEnemySide(projectile.Side);

		WarriorModel pClosestWarrior = null;
		FixedPoint fClosestWarriorDistanceSqr = FixedPoint.MaxValue;

		// Finds the nearest warrior of the enemy side by squared distance; only that one warrior
		// is tested against its Normal hit radius.
		foreach (var pWarrior in m_battle.Game.World.Warriors.List(eWarriorSideToCheck))
		{
			FixedPoint fWarriorDistanceSqr = (pWarrior.Position - vTargetPosOnZPlaneWhereParticleExplodes).SqrMagnitude();
			if (fWarriorDistanceSqr < fClosestWarriorDistanceSqr)
			{
				fClosestWarriorDistanceSqr = fWarriorDistanceSqr;
				pClosestWarrior = pWarrior;
			}
		}

		if (pClosestWarrior != null && IsDistanceSqrCloseEnoughToWarrior(pClosestWarrior, fClosestWarriorDistanceSqr, Global.Consts.Battle.Physics.WarriorHitRadiusAdd.Normal))
		{
			ApplyProjectileDamageToWarrior(pClosestWarrior, projectile);
			return;
		}

		// Reached only when no warrior was hit: the first enemy level object in list order whose
		// radius contains the point takes the hit. If none does, the projectile deals no damage.
		foreach (var pLevelObject in m_battle.Game.World.LevelObjs.List(eWarriorSideToCheck))
		{
			FixedPoint fLevelObjDistanceSqr = (pLevelObject.Position - vTargetPosOnZPlaneWhereParticleExplodes).SqrMagnitude();
			if (IsDistanceSqrCloseEnoughtToLevelObj(pLevelObject, fLevelObjDistanceSqr))
			{
				ApplyProjectileDamageToLevelObj(pLevelObject, projectile);
				return;
			}
		}
	}

	public void Update(FixedPoint fDeltaTime)
	{
		foreach (var list in m_projectilesDict.Values)
		{
			list.RemoveAll(projectile => UpdateParticleAndRemoveOnImpact(projectile, fDeltaTime));
		}
	}
}
