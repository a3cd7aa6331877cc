using System.Collections.Generic;
using UnityEngine;

/************************************************************************************/

public class Enchanter : Strategist
{
	// Private members.
	protected Marketplace m_marketplace; // Reference to the marketplace.
	/// <summary>
	/// Each added enchantment overwrites this, so the side is that of the last enchantment added;
	/// enchantments are assumed to all belong to one side.
	/// </summary>
	protected ESide m_eSide = ESide.Unknown; // What is the side that this AI manages? This is left Unknown until an enchantment is added and its side is known.
	protected List<EnchantmentData> m_allEnchantmentsData = new List<EnchantmentData>(); // A list that holds all the unit data manageable by this class.
	protected FixedPoint m_fTotalImportance = 0f; // How much important are the buildings that might be enchanted?

	// Constructor & destructor.
	public Enchanter()
	{
	}

	// Public methods.
	public void Init(Battle battle, FixedPoint fStrengthOfAI)
	{
		// Inits the class.
		m_battle = battle;
		m_marketplace = battle.GUI.Marketplace;

		// How often to make a decision (don't update too often so that if there's a window of opportunity, the AI will have to decide to take it rather than just instantly purchase it)?
		FixedPoint minInterval = MathFixed.Lerp(6f, 2f, fStrengthOfAI) * (FixedPoint)Random.Range(0.9f, 1.1f);

		// Finally call the base method.
		Init(battle, fStrengthOfAI, minInterval);
	}

	public void AddEnchantment(EEnchantment eEnchantment)
	{
		EnchantmentData newEnchantmentData = new EnchantmentData();

		newEnchantmentData.m_eEnchantment = eEnchantment;
		newEnchantmentData.m_fImportance = 0f;

		m_eSide = ItemDataManager.GetEnchantmentSide(eEnchantment);

		m_allEnchantmentsData.Add(newEnchantmentData);
	}

	protected class EnchantmentData
	{
		public LevelObjModel m_targetBuilding; // Where to make the enchantment?
		public EEnchantment m_eEnchantment; // Which enchantment to purchase?
		public FixedPoint m_fImportance = 0f; // How much the AI wants to purchase the item?
	}

	public class ImprovementOption
	{
		public LevelObjModel m_building;
		public FixedPoint m_fImportance;
	}

	// Non-public methods.
	protected List<ImprovementOption> CollectAllBuildings(EBuildingGroup eBuildingGroup, List<ELevelObjState> validStateList, ImportanceEvaluator[] importanceEvaluatorsArray, FixedPoint[] importanceMultArray, ref FixedPoint rfTotalImportance)
	{
		List<ImprovementOption> resultsList = new List<ImprovementOption>();

		WorldLevelObjManager levelObjs = m_battle.Game.World.LevelObjs;
		// Only buildings of this AI's side are scanned, then filtered by group and state.
		foreach (LevelObjModel building in levelObjs.List(m_eSide))
		{
			// Skip buildings that are already enchanted.
			if (building.Soul.Enchantment != EEnchantment.Unknown)
			{
				continue;
			}

			// Apply specialized filtering (based on building group).
			switch (eBuildingGroup)
			{
				case EBuildingGroup.Order_Production:
					if (!((building.LevelObj == ELevelObj.Cottage) || (building.LevelObj == ELevelObj.Temple) || (building.LevelObj == ELevelObj.Castle)))
					{
						continue;
					}
				break;

				case EBuildingGroup.Order_FiringEnabledBuildings:
					if (!((building.LevelObj == ELevelObj.GuardTower) || (building.LevelObj == ELevelObj.CannonTower)))
					{
						continue;
					}
				break;

				case EBuildingGroup.Order_Any:
					if (!(ItemDataManager.GetLevelObjSide(building.LevelObj) == ESide.Order))
					{
						continue;
					}
				break;

				case EBuildingGroup.Chaos_MainCamp:
					if (building.LevelObj != ELevelObj.MainCamp)
					{
						continue;
					}
				break;

				case EBuildingGroup.Chaos_Production:
					if (!((building.LevelObj == ELevelObj.Slaughterhouse) || (building.LevelObj == ELevelObj.MainCamp)))
					{
						continue;
					}
				break;

				case EBuildingGroup.Chaos_Towers:
					if (!((building.LevelObj == ELevelObj.ScoutTower) || (building.LevelObj == ELevelObj.PoisonTower)))
					{
						continue;
					}
				break;

				case EBuildingGroup.Chaos_Any:
					if (!(ItemDataManager.GetLevelObjSide(building.LevelObj) == ESide.Chaos))
					{
						continue;
					}
				break;
			}

			// Skip buildings whose state is not one of the valid states.
			if (!validStateList.Contains(building.Soul.LevelObjState))
			{
				continue;
			}

			FixedPoint fHighestImportance = 0f; // Initally no importance.

			// Iterate over the importance evaluators (every one may raise the importance a bit higher).
			for (int n = 0; n < importanceEvaluatorsArray.Length; n++)
			{
				FixedPoint fImportance = importanceEvaluatorsArray[n](building) * importanceMultArray[n];
				fHighestImportance = MathFixed.Max(fHighestImportance, fImportance);
			}

			// If it has any relevance, add it to the list.
			if (fHighestImportance > 0)
			{
				ImprovementOption improvementOption = new ImprovementOption();
				improvementOption.m_building = building;
				improvementOption.m_fImportance = fHighestImportance;
				resultsList.Add(improvementOption);
				// The caller's running total is increased in place; the result list and that total
				// must agree for the weighted pick to work.
				rfTotalImportance += fHighestImportance;
			}
		}

		return resultsList;
	}

	protected enum EBuildingGroup
	{
		Order_Production,
		Order_FiringEnabledBuildings,
		Order_Any,
		Chaos_MainCamp,
		Chaos_Production,
		Chaos_Towers,
		Chaos_Any,
	};

	/* Evaluation functions */

	// How much the AI prefers healthy buildings that are under attack?
	protected delegate FixedPoint ImportanceEvaluator(LevelObjModel building);
	protected FixedPoint PreferHealthyAndUnderAttack(LevelObjModel building)
	{
		// Health ratio 0..1; HealthMax is assumed to be nonzero.
		FixedPoint fHealthRatio = building.HealthNow / building.HealthMax;
		// Ratio 0.9 gives 0.5; at 5 or more attackers that squares to 0.25.
		FixedPoint fHealthMult = MathFixed.InverseLerp(0.8f, 1f, fHealthRatio); // Importance is given only for buildings that have health at the range of 80% and up.
		int nAttackers = building.WarriorsAttackingCount;
		// Attackers are capped at five: three attackers give 0.6.
		FixedPoint fMaxAttackers = Mathf.Clamp01(nAttackers / 5f); // Maximum importance will be given only if at least five warriors are attacking the buildings. In case of An Orc Hut that means making 100% damage to its health in no time...
		FixedPoint fImportance = fHealthMult * fMaxAttackers;
		fImportance *= fImportance;
		return fImportance;
	}

	protected FixedPoint PreferDamagedAndUnderAttack(LevelObjModel building)
	{
		FixedPoint fHealthRatio = building.HealthNow / building.HealthMax;
		// Ratio 0.55 maps to 0.5; above 0.8 it gives 0.
		FixedPoint fHealthMult = MathFixed.InverseLerp(0.8f, 0.3f, fHealthRatio); // Importance grows as health drops from 80% down to 30%.
		int nAttackers = building.WarriorsAttackingCount;
		FixedPoint fMaxAttackers = Mathf.Clamp01(nAttackers / 5f); // Maximum importance will be given only if at least five warriors are attacking the buildings. In case of An Orc Hut that means making 100% damage to its health in no time...
		FixedPoint fImportance = fHealthMult * fMaxAttackers;
		fImportance *= fImportance;
		return fImportance;
	}

	protected FixedPoint PreferHealthyBuildings(LevelObjModel building)
	{
		FixedPoint fHealthRatio = building.HealthNow / building.HealthMax;
		FixedPoint fHealthMult = MathFixed.InverseLerp(0.8f, 1f, fHealthRatio); // Importance is given only for buildings that have health at the range of 80% and up.
		FixedPoint fImportance = fHealthMult * fHealthMult;
		return fImportance;
	}

	protected FixedPoint PreferSomewhatHealthyAndUnderAttack(LevelObjModel building)
	{
		FixedPoint fHealthRatio = building.HealthNow / building.HealthMax;
		FixedPoint fHealthMult = MathFixed.InverseLerp(0.5f, 1f, fHealthRatio); // Importance is given only for buildings that have health at the range of 50% and up.
		int nAttackers = building.WarriorsAttackingCount;
		FixedPoint fMaxAttackers = Mathf.Clamp01(nAttackers / 5f); // Maximum importance will be given only if at least five warriors are attacking the buildings. In case of An Orc Hut that means making 100% damage to its health in no time...
		FixedPoint fImportance = fHealthMult * fMaxAttackers;
		fImportance *= fImportance;
		return fImportance;
	}

	protected FixedPoint PreferRescueMainBuilding(LevelObjModel building)
	{
		FixedPoint fImportance = 0f;

		if (building.LevelObj == ELevelObj.MainCamp || building.LevelObj == ELevelObj.Castle)
		{
			if (building.WarriorsAttackingCount > 0)
			{
				FixedPoint fHealthRatio = building.HealthNow / building.HealthMax;
				// Only below half health: ratio 0.25 gives 0.5, cubed to 0.125, so the score
				// climbs steeply as the main building nears destruction.
				FixedPoint fHealthMult = MathFixed.InverseLerp(0.5f, 0f, fHealthRatio);
				fImportance = fHealthMult * fHealthMult * fHealthMult;
			}
		}

		return fImportance;
	}

	protected FixedPoint PreferDamagedMainBuilding(LevelObjModel building)
	{
		FixedPoint fImportance = 0f;

		if (building.LevelObj == ELevelObj.MainCamp || building.LevelObj == ELevelObj.Castle)
		{
			FixedPoint fHealthRatio = building.HealthNow / building.HealthMax;
			// Ratio 0.5 gives 0.5, cubed to 0.125; a full-health main building scores 0.
			FixedPoint fHealthMult = MathFixed.InverseLerp(1f, 0f, fHealthRatio);
			fImportance = fHealthMult * fHealthMult * fHealthMult;
		}

		return fImportance;
	}

	protected FixedPoint PreferDamagedBuildings(LevelObjModel building)
	{
		FixedPoint fHealthRatio = building.HealthNow / building.HealthMax;
		// Ratio 0.35 gives 0.5, squared to 0.25.
		FixedPoint fHealthMult = MathFixed.InverseLerp(0.7f, 0f, fHealthRatio); // Importance is given only for buildings that have health lower than 70%.
		FixedPoint fImportance = fHealthMult * fHealthMult;
		return fImportance;
	}

	/* Main stuff */
	protected List<ImprovementOption> CollectAllImprovementOptions(EEnchantment eEnchantment, ref FixedPoint rfTotalImportance)
	{
		// m_eSide is taken as the enchanting side; this passes its enemy to the territory check as
		// it stands.
		ESide eEnemySide = ItemDataManager.GetEnemySide(m_eSide);
		bool bAreThereEnemyWarriorsInOurTerritory = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory(eEnemySide);

		List<ImprovementOption> improvementList = new List<ImprovementOption>();

		switch (eEnchantment)
		{
			case EEnchantment.Armour:
				if (bAreThereEnemyWarriorsInOurTerritory) // Use this enchantment only on defensive mode.
				{
					// The large weight on the main-building rescue makes it dominate whenever the
					// main building is under attack and below half health.
					improvementList = CollectAllBuildings(EBuildingGroup.Order_Any, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferSomewhatHealthyAndUnderAttack, PreferRescueMainBuilding }, new FixedPoint[] { 600f, 10000f }, ref rfTotalImportance);
				}
			break;

			case EEnchantment.Repair:
				if (!m_battle.ShouldSpawnWarriors(ESide.Chaos)) // Repair is weighted higher when Chaos can no longer spawn warriors.
				{
					// With Chaos unable to spawn, ordinary buildings weigh 400 instead of 75.
					improvementList = CollectAllBuildings(EBuildingGroup.Order_Any, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferDamagedBuildings, PreferDamagedMainBuilding }, new FixedPoint[] { 400f, 5000f }, ref rfTotalImportance);
				}
				else
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Order_Any, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferDamagedBuildings, PreferDamagedMainBuilding }, new FixedPoint[] { 75f, 3000f }, ref rfTotalImportance);
				}
			break;

			case EEnchantment.Explosives:
				if (bAreThereEnemyWarriorsInOurTerritory) // Use this enchantment only on defensive mode.
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Order_FiringEnabledBuildings, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferHealthyAndUnderAttack }, new FixedPoint[] { 400f }, ref rfTotalImportance);
				}
			break;

			case EEnchantment.DoubleEffort:
				if (bAreThereEnemyWarriorsInOurTerritory) // Defensive mode: boost the firing buildings.
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Order_FiringEnabledBuildings, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferHealthyAndUnderAttack }, new FixedPoint[] { 400f }, ref rfTotalImportance);
				}
				else
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Order_Production, new List<ELevelObjState> { ELevelObjState.Building, ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferHealthyBuildings }, new FixedPoint[] { 30f }, ref rfTotalImportance);
				}
			break;

			case EEnchantment.Fear:
				if (bAreThereEnemyWarriorsInOurTerritory) // Craziness...
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Chaos_Any, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferDamagedAndUnderAttack, PreferRescueMainBuilding }, new FixedPoint[] { 100f , 10000f }, ref rfTotalImportance);
				}
			break;

			case EEnchantment.Overwork:
				if (bAreThereEnemyWarriorsInOurTerritory) // Pressure...
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Chaos_Towers, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferHealthyAndUnderAttack }, new FixedPoint[] { 500f }, ref rfTotalImportance);
				}
				else
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Chaos_Production, new List<ELevelObjState> { ELevelObjState.Building, ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferHealthyBuildings }, new FixedPoint[] { 100f }, ref rfTotalImportance);
				}
			break;

			case EEnchantment.PatchUp:
				if (!bAreThereEnemyWarriorsInOurTerritory)
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Chaos_Any, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferDamagedBuildings, PreferDamagedMainBuilding }, new FixedPoint[] { 200f, 1000f }, ref rfTotalImportance);
				}
				else
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Chaos_MainCamp, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferDamagedMainBuilding }, new FixedPoint[] { 300f }, ref rfTotalImportance);
				}
			break;

			case EEnchantment.Spikes:
				if (bAreThereEnemyWarriorsInOurTerritory) // Pressure...
				{
					improvementList = CollectAllBuildings(EBuildingGroup.Chaos_Any, new List<ELevelObjState> { ELevelObjState.Normal }, new ImportanceEvaluator[] { PreferHealthyAndUnderAttack }, new FixedPoint[] { 200f }, ref rfTotalImportance);
				}
			break;
		}

		return improvementList;
	}

	protected void RecalculateImportance()
	{
		m_fTotalImportance = 0f;

		foreach (EnchantmentData enchantmentData in m_allEnchantmentsData)
		{
			enchantmentData.m_fImportance = 0f;
			enchantmentData.m_targetBuilding = null;

			// The enchantment's importance is the sum over all candidate buildings; with no
			// candidates it stays zero and the target stays null.
			List<ImprovementOption> improvementList = CollectAllImprovementOptions(enchantmentData.m_eEnchantment, ref enchantmentData.m_fImportance); // Collect all improvement options.

			// Choose one randomly using the Rule Of Three ("regla de tres simple"): Random in range [0..m_fImportance] determines the building to be improved.
			FixedPoint fRandomRoller = enchantmentData.m_fImportance * (FixedPoint)Random.value; // More important buildings have more chance to be selected than less important ones.
			foreach (ImprovementOption improvementOption in improvementList)
			{
				// The target is set before the check so that rounding leaving the roll just above
				// zero still ends on the last candidate.
				enchantmentData.m_targetBuilding = improvementOption.m_building;
				fRandomRoller -= improvementOption.m_fImportance;
				if (fRandomRoller <= 0f)
				{
					break;
				}
			}

			m_fTotalImportance += enchantmentData.m_fImportance;
		}
	}

	protected override void ChooseWhatToBuyAndWhere()
	{
		// Start with no purchase.
		m_eNextItemToBuy = EMarketplaceItem.Unknown;
		m_keyLevelObj = null;

		// Re-calculate all importance, based on the current situation - Don't start making any decision yet.
		RecalculateImportance();

		// Another layer of indecisiveness: Sometimes the AI would skip improvement altogether.
		if ((FixedPoint)Random.Range(0f, (m_fTotalImportance + Global.Consts.Battle.AI.Improver.IndecisivenessValue).ToFloat()) <= Global.Consts.Battle.AI.Improver.IndecisivenessValue)
		{
			return;
		}

		// Now make a decision: Lets see what to purchase next time and where?
		FixedPoint fRandomRoller = (FixedPoint)Random.Range(0f, m_fTotalImportance.ToFloat());

		// Use Rule Of Three again ("regla de tres simple") to choose the next thing to purchase.
		foreach (EnchantmentData enchantmentData in m_allEnchantmentsData)
		{
			// The item and target are set before the check so the last entry wins if the roll
			// never reaches zero; a zero total picks the first entry.
			m_eNextItemToBuy = Marketplace.GetMarketplaceItem(enchantmentData.m_eEnchantment);
			m_keyLevelObj = enchantmentData.m_targetBuilding;
			fRandomRoller -= enchantmentData.m_fImportance;
			if (fRandomRoller <= 0)
			{
				break;
			}
		}
	}
}
