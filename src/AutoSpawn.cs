using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/************************************************************************************/

[Obfuscation(ApplyToMembers = false)]
public class AutoSpawn
{
	// Private members.
	protected Battle m_battle; // Reference to the battle controller.
	/// <summary>
	/// Filled once by Init from the scene; Update changes each entry's counters in place, so the
	/// list holds live countdown state, not a fixed config.
	/// </summary>
	protected List<SpawnData> m_allSpawnData = new List<SpawnData>(); // A list that holds all the spawn data manageable by this class.

	// Constructor & destructor.
	public AutoSpawn()
	{
	}

	/************************************************************************************/
	protected class SpawnData
	{
		public EWarrior m_eWarrior = EWarrior.Unknown; // Which warrior to spawn?
		public ESide m_eSide = ESide.Unknown; // Which side to make the warrior join (or Unknown if don't change the side the warrior choose).
		public FixedPoint m_fDelayBeforeSpawning = 0.5f; // How much time to wait after the match has started before spawning the first warrior?
		public FixedPoint m_fSpawnFrequency = 1f; // How much time to wait between spawn cycles?
		public FixedPoint m_fSpawnDuration = 0f; // How much time to spawn (as long as there are troops, of course)? 0 = no limit.
		public FixedVector3 m_vSpawnFrom; // In world coordinates.
		public FixedVector3 m_vSpawnTo; // In world coordinates.
		public int m_nLevel = 1; // The level of the warrior.
		public Phase m_spawnPhase = new Phase();
		public FixedPoint m_fScaleMult = 1f;
		public FixedPoint m_fHealthMult = 1f;
		public FixedPoint m_fDamageMult = 1f;
		public FixedPoint m_fHealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP; // How much the warrior heal himself when he's at his Home (his leader building).
		public Texture2D m_customSkinTexture; // May be null.
		public Material m_customMaterial; // May be null.
		public bool m_bForceAttack = true;
	}

	// Public methods.
	public void Init(Battle match)
	{
		// Inits the class.
		m_battle = match;

		// Search the scene hierarchy for GameObjects with tag "AutoSpawn".
		GameObject[] taggedObjectsArray = GameObject.FindGameObjectsWithTag("AutoSpawn");
		if (taggedObjectsArray.Length == 0)
		{
			return;
		}

		// Process each one of them: Get its component(s), fill the fields and append it to the list of data.
		foreach (GameObject taggedGameObj in taggedObjectsArray)
		{
			AutoSpawnWarriors[] autoSpawnWarriorsScriptsArray = taggedGameObj.GetComponents<AutoSpawnWarriors>();
			foreach (AutoSpawnWarriors autoSpawnWarriorsScript in autoSpawnWarriorsScriptsArray)
			{
				if (autoSpawnWarriorsScript.m_Warrior == EWarrior.Unknown) // No warrior was chosen in the Editor -> Ignore this script.
				{
					continue;
				}

				SpawnData newSpawnData = new SpawnData();
				newSpawnData.m_eSide = ItemDataManager.GetWarriorSide(autoSpawnWarriorsScript.m_Warrior);
				newSpawnData.m_eWarrior = autoSpawnWarriorsScript.m_Warrior;
				// Inspector values are scaled by 1000 here and Update scales its step by 1000 too,
				// so both sides count in the same unit; e.g. a delay of 2 becomes 2000.
				newSpawnData.m_fDelayBeforeSpawning = autoSpawnWarriorsScript.m_DelayBeforeSpawning * 1000;
				newSpawnData.m_fSpawnFrequency = autoSpawnWarriorsScript.m_SpawnFrequency * 1000;
				// A zero duration in the editor means no limit, stored as MaxValue so the
				// countdown in Update never reaches zero.
				newSpawnData.m_fSpawnDuration = (autoSpawnWarriorsScript.m_SpawnDuration != 0) ? (autoSpawnWarriorsScript.m_SpawnDuration * 1000) : FixedPoint.MaxValue;
				// The two ends lie on the marker's local z axis, half the width to each side, so a
				// width of 10 gives a 10-unit spawn line centred on the marker.
				newSpawnData.m_vSpawnFrom = taggedGameObj.transform.TransformPoint(0f, 0f, autoSpawnWarriorsScript.m_SpawnWidth / 2);
				newSpawnData.m_vSpawnFrom.y = 0; // Project the "from" point onto the ground.
				newSpawnData.m_vSpawnTo = taggedGameObj.transform.TransformPoint(0f, 0f, -autoSpawnWarriorsScript.m_SpawnWidth / 2);
				newSpawnData.m_vSpawnTo.y = 0; // Project the "to" point onto the ground.
				// Level is clamped to 1..4 before rounding, so an editor value of 0 or 7 still
				// yields a valid level.
				newSpawnData.m_nLevel = Mathf.RoundToInt(Mathf.Clamp(autoSpawnWarriorsScript.m_Level, 1, Global.Consts.Battle.Warriors.LevelCap));
				newSpawnData.m_fScaleMult = autoSpawnWarriorsScript.m_ScaleMult;
				newSpawnData.m_fHealthMult = autoSpawnWarriorsScript.m_HealthMult;
				newSpawnData.m_fDamageMult = autoSpawnWarriorsScript.m_DamageMult;
				newSpawnData.m_fHealAtHome = autoSpawnWarriorsScript.m_HealAtHome;
				newSpawnData.m_customMaterial = autoSpawnWarriorsScript.m_customMaterial;
				newSpawnData.m_customSkinTexture = autoSpawnWarriorsScript.m_CustomSkinTexture;
				newSpawnData.m_bForceAttack = autoSpawnWarriorsScript.m_ForceAttack;

				m_allSpawnData.Add(newSpawnData);
			}
		}
	}

	// Is there any spawner in the scene which makes the specified warrior spawn?
	public bool CanSpawn(EWarrior eWarrior)
	{
		// Check each spawner in the scene.
		foreach (SpawnData spawnData in m_allSpawnData)
		{
			// Does this spawner creates the specified warrior?
			if (spawnData.m_eWarrior == eWarrior)
			{
				return true; // Yes, so just report true.
			}
		}
		return false; // If we got here, we found no warrior of the specified type.
	}

	// Advances all auto-spawners by the given time step and spawns warriors when a cycle completes.
	public void Update(FixedPoint fDeltaTime)
	{
		// Calculate how much the spawn phases advance during this time step.
		FixedPoint phaseIncrement = (fDeltaTime * 1000f) / (Global.Consts.Battle.Time.DayTimesPerDay * Global.Consts.Battle.Time.DayTimeDuration);

		// Handle all auto-spawns.
		foreach (SpawnData spawnData in m_allSpawnData)
		{
			bool bWasSpawnCycle = false;

			// Once the duration reaches zero this entry never spawns again; the Min below keeps it
			// from dropping past zero.
			if (spawnData.m_fSpawnDuration > 0) // Still need to spawn?
			{
				spawnData.m_fSpawnDuration -= MathFixed.Min(spawnData.m_fSpawnDuration, phaseIncrement); // Decrement the duration of spawning.

				if (spawnData.m_fDelayBeforeSpawning > 0)
				{
					// The Min makes the delay land exactly on zero, which is what the equality
					// test below relies on; the first spawn fires on that step and cycles start
					// from the next one.
					spawnData.m_fDelayBeforeSpawning -= MathFixed.Min(spawnData.m_fDelayBeforeSpawning, phaseIncrement);
					if (spawnData.m_fDelayBeforeSpawning == 0)
					{
						bWasSpawnCycle = true;
					}
				}
				else if (spawnData.m_spawnPhase.IncrementCycled(phaseIncrement, spawnData.m_fSpawnFrequency))
				{
					bWasSpawnCycle = true;
				}
			}

			if (bWasSpawnCycle)
			{
				// Init always fills the side from the warrior type, so the fallback only matters
				// for entries whose side is still Unknown.
				ESide eSide = (spawnData.m_eSide != ESide.Unknown) ? spawnData.m_eSide : ItemDataManager.GetWarriorSide(spawnData.m_eWarrior); // Choose the correct side: Either specified by the spawn-point's script or from the warrior-type's logic.
				ELevelObj eLevelObj = (eSide == ESide.Order) ? ELevelObj.MainCamp : ELevelObj.Castle; // We're going to use the main-camp/castle as a main reference based on the spawning side.
				LevelObjModel leader = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eLevelObj); // Find the required leader.
				if (leader == null || leader.HealthNow <= 0)
				{
					// This returns from the whole Update, not just this entry, so spawners later
					// in the list are also skipped on this step.
					return; // Can't continue it this side has not leader to support it.
				}

				// Calculate the spawn point.
				FixedVector3 vSpawnPoint = FixedVector3.Lerp(spawnData.m_vSpawnFrom, spawnData.m_vSpawnTo, UnityEngine.Random.value);
				// The spawn line's height was zeroed on y; the spawn call receives it in z, so the
				// two are swapped.
				FixedPoint z = vSpawnPoint.z; vSpawnPoint.z = vSpawnPoint.y; vSpawnPoint.y = z; // Swap y and z.

				// Spawn the new warrior.
				WarriorModel warrior = m_battle.God.SpawnWarriorInFieldNow(spawnData.m_eWarrior, vSpawnPoint);

				// Apply custom behavior for this auto-spawner.
				WarriorSoul warriorSoul = warrior.Soul;

				warriorSoul.ForceAttack = spawnData.m_bForceAttack;

				// A warrior that is forced to attack gets no home; otherwise it is counted as a
				// normal spawn and may be sent home if its side may no longer spawn.
				if (warriorSoul.ForceAttack)
				{
					warriorSoul.Home = null;
				}
				else
				{
					m_battle.God.RegisterNewWarriorCreated(spawnData.m_eWarrior); // Required to perform all spawn logic (e.g. limit number of genetrations, etc.).

					if (!m_battle.ShouldSpawnWarriors(warrior.Side)) // Can this side still spawn troops?
					{
						warriorSoul.ReturnHomeNow(); // It can't, so force him to go home or kill him in the spot if his owner has been killed.
					}

				}

				// Update the custom stats.
				warriorSoul.Level = spawnData.m_nLevel; // This will auto-update the stats (prev/next level, health-max, armor, etc.).
				warriorSoul.CustomScaleMult = spawnData.m_fScaleMult;
				warriorSoul.CustomDamageMult = spawnData.m_fDamageMult;
				warriorSoul.CustomHealthMult = spawnData.m_fHealthMult;
				warriorSoul.HealAtHome = spawnData.m_fHealAtHome;
				// The multipliers and level must all be set before this recalculation, and health
				// is then refilled to the new maximum.
				warriorSoul.UpdateLevelStats();
				warrior.HealthNow = warrior.HealthMax;
				m_battle.God.ResetWarriorAnimationSpeeds(warrior);

				// Apply custom appearance for this auto-spawner.
				if (spawnData.m_customMaterial != null)
				{
					warrior.SetMaterial(spawnData.m_customMaterial);
				}
				if (spawnData.m_customSkinTexture != null)
				{
					warrior.SetTexture(spawnData.m_customSkinTexture);
				}

				// Make the animation random start time offset.
				warrior.GameObject.animation["Run"].normalizedTime = Random.value;
				warrior.GameObject.animation["Flee"].normalizedTime = Random.value;
			}
		}
	}
}
