/*
 * Drives one side's army in a battle as a timed state machine. Update advances an initial wait
 * and, once per action delay, runs one step of the current state. The states gather strength, wait
 * for a good time or for intruders, spawn every warrior, compare recorded damage with the HP noted
 * when the attack began, then pull back and heal. SwitchIntoAttackMode starts each attack and
 * resets the HealthStatistics that the retreat check reads. The SitInCastle and ForceAttacks rules
 * skip the machine and only fix spawning off or on.
 */
using UnityEngine;

public class Tactician
{
    public enum ERules
    {
        NormalAI,
        DefensiveAI,
        ForceAttacks,
        SitInCastle,
    }
    protected enum EState
    {
        WaitForArmyToAssemble,
        WaitToAttack,
        SpawnWarriorsForAttack,
        WaitToRetreat,
        WaitForWarriorsToReturn,
        WaitForWarriorsToHeal,
    }

    protected ERules m_eRules = ERules.NormalAI;

    protected Battle m_battle;
	protected ESide m_eOurSide;
    protected EState m_eState = EState.WaitForArmyToAssemble;
    /// <summary>
    /// Completes one cycle every m_fActionDelay, and each completed cycle runs one state step.
    /// </summary>
    protected Phase m_actionPhase = new Phase();
    protected FixedPoint m_fActionDelay = 1;
    /// <summary>
    /// The retreat threshold, as recorded damage over spawned HP. A value of 1 means retreat only
    /// once the damage reaches the full spawned HP.
    /// </summary>
    protected FixedPoint m_fDamageDoneToRetreat = 1;
    /// <summary>
    /// Fills toward InitialDelay, and attacks that wait for a chosen time stay blocked until it is
    /// full.
    /// </summary>
    protected Phase m_initialWaitPhase = new Phase();

    /// <summary>
    /// fAIStrength moves the action delay from ActionDelayMax toward ActionDelayMin.
    /// </summary>
    public Tactician(Battle match, ESide eOurSide, FixedPoint fAIStrength)
	{
        m_battle = match;
		m_eOurSide = eOurSide;
        m_fActionDelay = MathFixed.Lerp(
            Global.Consts.Battle.AI.Tactician.ActionDelayMax,
            Global.Consts.Battle.AI.Tactician.ActionDelayMin,
            fAIStrength);
	}
    /// <summary>
    /// The setter acts only when the value changes. SitInCastle turns spawning off and ForceAttacks
    /// turns it on. NormalAI and DefensiveAI leave spawning as it is and let Update's state machine
    /// run again.
    /// </summary>
    public ERules Rules
    {
        get { return m_eRules; }
        set
        {
            if (m_eRules != value)
            {
                m_eRules = value;
                switch (m_eRules)
                {
                    case ERules.SitInCastle:
                        m_battle.SetSpawningWarriors(m_eOurSide, false);
                        break;
                    case ERules.ForceAttacks:
                        m_battle.SetSpawningWarriors(m_eOurSide, true);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Sums God's in-building counts for the three warrior types of our side. A result of 0 means
    /// every warrior has left, which ends SpawnWarriorsForAttack.
    /// </summary>
    protected int GetWarriorsAtHome(bool bWaiting)
    {
		int count = 0;

		if (m_eOurSide == ESide.Order)
		{
            count += m_battle.God.GetWarriorsInBuildingsCount(EWarrior.Mercenary);
            count += m_battle.God.GetWarriorsInBuildingsCount(EWarrior.Knight);
            count += m_battle.God.GetWarriorsInBuildingsCount(EWarrior.Paladin);
		}
		else
		{
            count += m_battle.God.GetWarriorsInBuildingsCount(EWarrior.Goblin);
            count += m_battle.God.GetWarriorsInBuildingsCount(EWarrior.Orc);
            count += m_battle.God.GetWarriorsInBuildingsCount(EWarrior.Mutant);
		}

		return count;
    }
    /// <summary>
    /// An Order warrior counts as intruding when x &gt; 0, any other warrior when x &lt; 0. A dead
    /// warrior, or one at exactly x = 0, never counts.
    /// </summary>
    protected bool EnemiesInOurTerritory(ESide eEnemySide)
    {
        var enemys = m_battle.Game.World.Warriors.List(eEnemySide);
		
		foreach (var enemy in enemys)
		{
            if (enemy.IsAlive)
			{
				bool in_territory;
				
                if (eEnemySide == ESide.Order)
					in_territory = enemy.Position.x > 0;
				else
					in_territory = enemy.Position.x < 0;
				
				if (in_territory)
					return true;
			}
		}
		
		return false;
    }
    protected bool HaveOurWarriorsOnField()
    {
        var ours = m_battle.Game.World.Warriors.List(m_eOurSide);
		
		foreach (var our in ours)
		{
            if (our.IsAlive)
				return true;
		}
		
		return false;
    }
    /// <summary>
    /// Checks only our Castle and MainCamp. A waiting warrior is unhealthy when its HP fraction (40
    /// of 100 gives 0.4) is below MinHPForHealthyWarrior and its HealAtHome is above 0. With no
    /// such warrior the result is true.
    /// </summary>
    protected bool AllWarriorsAtHomeHealthy()
    {
        foreach (var lo in m_battle.Game.World.LevelObjs.List(m_eOurSide))
        {
            switch (lo.LevelObj)
            {
                case ELevelObj.Castle:
                case ELevelObj.MainCamp:
                    foreach (var wib in lo.Soul.AllWarriorsWaiting.List)
                    {
                        FixedPoint fHP = wib.HealthNow / wib.HealthMax;
                        if (fHP < Global.Consts.Battle.AI.Tactician.MinHPForHealthyWarrior &&
                            wib.HealAtHome > 0)
                        {
                            return false; // at least one warrior is not healthy
                        }
                    }
                    break;
            }
        }
        return true;
    }
    /// <summary>
    /// Order's home is the Castle and the other side's home is the MainCamp. When no home is found
    /// the result is true, so a missing home counts as low.
    /// </summary>
    protected bool IsHomeLowOnHealth()
    {
        ELevelObj eCastle = (m_eOurSide == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
        LevelObjModel castle = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eCastle);
        if (castle != null)
        {
            // The remaining health fraction, for example 300 of 1000 gives 0.3.
            FixedPoint fHealthRatio = castle.HealthNow / castle.HealthMax;
            return (fHealthRatio <= Global.Consts.Battle.AI.Tactician.HomeLowOnHP);
        }
        return true;
    }
    protected int HaveTotalWarriorsCount()
    {
		int count = 0;
		
		if (m_eOurSide == ESide.Order)
		{
            count += m_battle.God.GetWarriorsTotalCount(EWarrior.Mercenary);
            count += m_battle.God.GetWarriorsTotalCount(EWarrior.Knight);
            count += m_battle.God.GetWarriorsTotalCount(EWarrior.Paladin);
		}
		else
		{
            count += m_battle.God.GetWarriorsTotalCount(EWarrior.Goblin);
            count += m_battle.God.GetWarriorsTotalCount(EWarrior.Orc);
            count += m_battle.God.GetWarriorsTotalCount(EWarrior.Mutant);
		}

		return count;
    }
    /// <summary>
    /// Sums HealthNow over our listed warriors. For Order it also adds each warrior that is waiting
    /// or spawning in every SlavesCage. SwitchIntoAttackMode stores this total as the spawned HP.
    /// </summary>
    protected FixedPoint GetTotalWarriorsOnFieldHP()
    {
		FixedPoint fHP = 0;

        foreach (var our in m_battle.Game.World.Warriors.List(m_eOurSide))
		{
			fHP += our.HealthNow;
		}

        if (m_eOurSide == ESide.Order)
        {
            foreach (var slavescage in m_battle.Game.World.LevelObjs.List(ELevelObj.SlavesCage))
            {
                foreach (var wib in slavescage.Soul.AllWarriorsWaiting.List)
                {
                    fHP += wib.HealthNow;
                }
                foreach (var wib in slavescage.Soul.AllWarriorsSpawning.List)
                {
                    fHP += wib.HealthNow;
                }
            }
        }
		return fHP;
    }
    protected FixedPoint GetTotalEnemyBuildingsHP()
    {
		FixedPoint fHP = 0;
        ESide eEnemySide = ItemDataManager.GetEnemySide(m_eOurSide);

        foreach (var eo in m_battle.Game.World.LevelObjs.List(eEnemySide))
		{
			fHP += eo.HealthNow;
		}
		return fHP;
    }
    /// <summary>
    /// Returns true until m_initialWaitPhase is full, and while it does, both time checks below
    /// fail.
    /// </summary>
    protected bool IsAttackTooSoon()
    {
		return !m_initialWaitPhase.IsAtMax();
    }
    /// <summary>
    /// The best time is Night for Order and Noon for the other side.
    /// </summary>
    protected bool IsNowBestTimeToAttack()
    {
        EDayTime eBestType = (m_eOurSide == ESide.Order) ? EDayTime.Night : EDayTime.Noon;
		bool result = !IsAttackTooSoon() && 
            m_battle.BattleTime.CurrentDayTime == eBestType;
		return result;
    }
    /// <summary>
    /// Morning for Order and Evening otherwise, but only early in that period, while the phase is
    /// below Difficulty × 0.25. Difficulty 2 allows phase values below 0.5, and Difficulty 0 never
    /// allows an attack here.
    /// </summary>
    protected bool IsNowOKTimeToAttack()
    {
        EDayTime eOKType = (m_eOurSide == ESide.Order) ? EDayTime.Morning : EDayTime.Evening;

        bool dawn_or_dusk_and_earlier = (m_battle.BattleTime.CurrentDayTime == eOKType) && 
            (m_battle.BattleTime.DayTimePhase.Value < 
            m_battle.Game.SharedState.Difficulty * 0.25f);

        bool result = !IsAttackTooSoon() && dawn_or_dusk_and_earlier;
		
		return result;
    }
    protected bool IsEnemyWeak()
    {
        FixedPoint fOurHP = GetTotalWarriorsOnFieldHP();
        FixedPoint fEnemyHP = GetTotalEnemyBuildingsHP();
        return fEnemyHP < fOurHP;
    }
    /// <summary>
    /// Keeps the number of effectively targeted enemy buildings near round(sqrt(count) / 3), where
    /// count is our total warriors, less the number of slave cages for Order. For example, 36
    /// warriors give 2 targets and 2 warriors give 0.47, which rounds to 0. While enemies are in
    /// our territory the goal is 0. Each call adds or removes at most one target.
    /// </summary>
    protected void TargetSomeEnemyBuildings()
    {
        if (m_eRules != ERules.NormalAI || m_battle.BattleType != EBattleType.Normal)
            return;

        // set targeting only for normal AI
        ESide eEnemySide = ItemDataManager.GetEnemySide(m_eOurSide);
        int nShouldBeTargetedCount = 0;
		
		if (!m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory(eEnemySide))
		{
            int count = HaveTotalWarriorsCount();
            if (m_eOurSide == ESide.Order)
            {
                count -= m_battle.Game.World.LevelObjs.List(ELevelObj.SlavesCage).Count;
            }
            if (count > 0)
			{
				nShouldBeTargetedCount = Mathf.RoundToInt(Mathf.Pow(count, 0.5f) / 3.0f);
			}
		}

        int actuallyTargetedCount = m_battle.TargetingManager.EffectivellyRegularlyTargetedModelsCount(eEnemySide);

		if (nShouldBeTargetedCount > actuallyTargetedCount)
		{
            ELevelObj eCastle = (m_eOurSide == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
            LevelObjModel castle = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eCastle);
            if (castle != null)
            {
                LevelObjModel loThreatened = m_battle.World.LevelObjs.ChooseTargetBuilding(castle.Position, eEnemySide, null, false);
                if (loThreatened != null && loThreatened.EffectiveTargeted == false)
                {
                    m_battle.TargetingManager.SetEffectiveTargeting(loThreatened, true);
                    actuallyTargetedCount++;
                }
            }
        }
		if (actuallyTargetedCount > nShouldBeTargetedCount)
		{
            LevelObjModel loClosest = m_battle.TargetingManager.GetFirstTargetedModel(eEnemySide) as LevelObjModel;
            if (loClosest != null)
            {
                m_battle.TargetingManager.SetEffectiveTargeting((Model)loClosest, false);
                actuallyTargetedCount--;
            }
		}
    }
    /// <summary>
    /// Does nothing under SitInCastle or ForceAttacks. The initial wait advances on every call, but
    /// the state step runs only when the action phase completes a cycle.
    /// </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        if (m_eRules == ERules.SitInCastle || m_eRules == ERules.ForceAttacks)
            return;

		m_initialWaitPhase.Increment(
			fDeltaTime,
			Global.Consts.Battle.AI.Tactician.InitialDelay);
		
        if (m_actionPhase.IncrementCycled(fDeltaTime, m_fActionDelay))
		{
            var eEnemySide = ItemDataManager.GetEnemySide(m_eOurSide);
			
			switch (m_eState)
			{
                // Moves on when our living strength exceeds the soul strength of our dead
                // warriors, or when enemies intrude and we have any living strength.
                case EState.WaitForArmyToAssemble:
				{
					bool enemies_at_camp = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory(eEnemySide);
                    int dm = m_battle.God.GetLiveWarriorsTotalStrength(m_eOurSide);
                    int dmreferent = m_battle.Game.World.DeadWarriorSoulsManager.GetSoulStrength(m_eOurSide);
                    if (dm > dmreferent || (enemies_at_camp && dm > 0))
					{
                        m_eState = EState.WaitToAttack;
                    }
                    break;
				}
                // Attacks only while the enemy has buildings left, and then because enemies
                // intrude or, for NormalAI alone, because it is a best or OK time. DefensiveAI
                // therefore attacks only in response to intruders.
                case EState.WaitToAttack:
				{
					bool have_buildings = m_battle.Game.World.LevelObjs.HasBuildingsLeft(eEnemySide);
                    bool enemies = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory(eEnemySide);
					
                    bool now_is_time = IsNowBestTimeToAttack() || IsNowOKTimeToAttack();
					
                    bool should_attack = (!enemies && (!now_is_time || m_eRules != ERules.NormalAI)) ? false : have_buildings;
					if (should_attack)
                        SwitchIntoAttackMode(now_is_time);
						
                    break;
				}
                // Stays in this state until no warrior is left in our buildings, retargeting on
                // each step.
                case EState.SpawnWarriorsForAttack:
				{
					int at_camp = GetWarriorsAtHome(false);
					if (at_camp == 0)
					{
                        m_battle.BattleStatistics.PoisonedEnemiesOnThisAttack = 0;
                        m_eState = EState.WaitToRetreat;
					}
                    TargetSomeEnemyBuildings();
                    break;
                }
                case EState.WaitToRetreat:
				{
                    // A spawned HP of 0 returns the army to gathering, which also keeps the ratio
                    // below from dividing by zero.
                    if (m_battle.God.HealthStatistics(m_eOurSide).m_fSpawnedHP == 0)
                    {
                        m_eState = EState.WaitForArmyToAssemble;
                    }
                    else
                    {

                        // For example, 600 damage of 1000 spawned HP gives 0.6, which triggers a
                        // retreat when the threshold is 0.6 or lower.
                        FixedPoint fDamageRatio = m_battle.God.HealthStatistics(m_eOurSide).m_fDamageHP /
								m_battle.God.HealthStatistics(m_eOurSide).m_fSpawnedHP;
						
                        bool bRetreat = (fDamageRatio >= m_fDamageDoneToRetreat);
						
                        bool enemies = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory(eEnemySide);
                        bool retreat_emergency = (IsHomeLowOnHealth() && enemies);
						
                        bool now_is_time = (IsNowBestTimeToAttack() || IsNowOKTimeToAttack());

                        bool enemyWeak = IsEnemyWeak();
						
						// An emergency, meaning our home is low while enemies are present, keeps
						// the attack going even after the threshold is reached.
						bool keepAttacking = ((m_eRules == ERules.NormalAI && now_is_time) ||
							(enemies || enemyWeak)) && !bRetreat;
						
						bool shouldReturn = !keepAttacking && 
								!retreat_emergency;
						
						if (!shouldReturn)
						{
                            TargetSomeEnemyBuildings();
                        }
                        else
                        {
                            // A retreat caused by the threshold first waits for the warriors to
                            // come back, and any other stop goes straight to healing.
                            m_battle.SetSpawningWarriors(m_eOurSide, false);
                            if (bRetreat && !retreat_emergency)
                            {
                                m_eState = EState.WaitForWarriorsToReturn;
                            }
                            else
                            {
                                m_eState = EState.WaitForWarriorsToHeal;
                            }
                        }
                    }
                    break;
                }
                case EState.WaitForWarriorsToReturn:
                    if (!HaveOurWarriorsOnField())
                    {
                        m_eState = EState.WaitForWarriorsToHeal;
                    }
                    break;
                // An emergency starts a new attack with threshold 1. That threshold is set after
                // SwitchIntoAttackMode, so it replaces the value chosen there.
                case EState.WaitForWarriorsToHeal:
                    {
                        bool enemies = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory(eEnemySide);
                        bool home_is_low_on_health = (IsHomeLowOnHealth() && enemies);
                        if (home_is_low_on_health)
                        {
                            SwitchIntoAttackMode(true);
                            m_fDamageDoneToRetreat = 1;
                        }
                        else if (!HaveOurWarriorsOnField() && AllWarriorsAtHomeHealthy())
                        {
                            m_eState = EState.WaitForArmyToAssemble;
                        }
                        break;
                    }
			}
		}
	}
    /// <summary>
    /// Records the current field HP as the spawned HP and resets the damage to 0, the baseline
    /// WaitToRetreat divides by. When the argument is true, the threshold depends on how many
    /// warriors are at home: up to 4 uses Low, 5 to 7 uses High, and 8 or more uses a random value
    /// between Low and 1. Otherwise it uses Default.
    /// </summary>
    protected void SwitchIntoAttackMode(bool bNowIsBestTimeToAttack)
    {
        m_battle.SetSpawningWarriors(m_eOurSide, true);
        m_eState = EState.SpawnWarriorsForAttack;
        m_battle.God.HealthStatistics(m_eOurSide).m_fSpawnedHP = GetTotalWarriorsOnFieldHP();
        m_battle.God.HealthStatistics(m_eOurSide).m_fDamageHP = 0;
        if (bNowIsBestTimeToAttack)
        {
            int at_home = GetWarriorsAtHome(true);
            if (at_home <= 4)
            {
                m_fDamageDoneToRetreat = Global.Consts.Battle.AI.Tactician.DamageDoneToRetreatLow;
            }
            else if (at_home <= 7)
            {
                m_fDamageDoneToRetreat = Global.Consts.Battle.AI.Tactician.DamageDoneToRetreatHigh; 
            }
            else
            {
                m_fDamageDoneToRetreat = (FixedPoint)UnityEngine.Random.Range(
                    Global.Consts.Battle.AI.Tactician.DamageDoneToRetreatLow.ToFloat(),
                    1f);
            }
        }
        else
        {
            m_fDamageDoneToRetreat = Global.Consts.Battle.AI.Tactician.DamageDoneToRetreatDefault;
        }
    }
}
