/// <summary>
/// A weighted set of purchase options for one side, with caps that switch the whole set off.
/// InvalidIfMoreThan adds measurements and AddOption adds options, taking the side from the first
/// option that maps to a known side. IsValid fails once any measurement exceeds its cap or when no
/// option exists. ChooseRandomOption recomputes each option's importance from the current counts
/// and draws one with a probability proportional to it. It then finds the object to act on: a
/// building place, an object to upgrade, or the main building for recruits.
/// </summary>
public class SubStrategy
{
	public enum EMeasurementType
	{
		TowerDefenseValue = 0,
		WarriorsCombatValue = 1,
		ProductionBuildingsValue = 2
	}

	protected class Measurement
	{
		public EMeasurementType m_eMeasurementType;

		public int m_nMinValue;

		public Measurement(EMeasurementType eMeasurementType, int nMinValue)
		{
			m_eMeasurementType = eMeasurementType;
			m_nMinValue = nMinValue;
		}

		/// <summary>
		/// Sums a weighted count and reports whether it is strictly above m_nMinValue. GuardTower
		/// or ScoutTower count 1 each and CannonTower or PoisonTower count 2. Warriors count 1, 2
		/// or 4 by type, plus the dead warriors' soul strength. For example, 2 guard towers and 1
		/// cannon tower score 4, which exceeds a cap of 3.
		/// </summary>
		public bool IsMoreThanValue(Battle match, ESide eSide)
		{
			int nValue = 0;
			switch (m_eMeasurementType)
			{
			case EMeasurementType.TowerDefenseValue:
				if (eSide == ESide.Order)
				{
					nValue += match.Game.World.LevelObjs.List(ELevelObj.GuardTower).Count;
					nValue += match.Game.World.LevelObjs.List(ELevelObj.CannonTower).Count * 2;
				}
				else
				{
					nValue += match.Game.World.LevelObjs.List(ELevelObj.ScoutTower).Count;
					nValue += match.Game.World.LevelObjs.List(ELevelObj.PoisonTower).Count * 2;
				}
				break;
			case EMeasurementType.ProductionBuildingsValue:
				if (eSide == ESide.Order)
				{
					nValue += match.Game.World.LevelObjs.List(ELevelObj.Cottage).Count;
				}
				else
				{
					nValue += match.Game.World.LevelObjs.List(ELevelObj.Slaughterhouse).Count;
				}
				break;
			case EMeasurementType.WarriorsCombatValue:
				if (eSide == ESide.Order)
				{
					nValue += match.God.GetWarriorsTotalCount(EWarrior.Mercenary);
					nValue += match.God.GetWarriorsTotalCount(EWarrior.Knight) * 2;
					nValue += match.God.GetWarriorsTotalCount(EWarrior.Paladin) * 4;
				}
				else
				{
					nValue += match.God.GetWarriorsTotalCount(EWarrior.Goblin);
					nValue += match.God.GetWarriorsTotalCount(EWarrior.Orc) * 2;
					nValue += match.God.GetWarriorsTotalCount(EWarrior.Mutant) * 4;
				}
				nValue += match.Game.World.DeadWarriorSoulsManager.GetSoulStrength(eSide);
				break;
			}
			return nValue > m_nMinValue;
		}
	}

	protected class Option
	{
		public EStrategicOption m_eStrategicOption;

		public EMarketplaceItem m_eMarketplaceItem;

		/// <summary>
		/// Importance by count: the entry at the current count is used, and counts beyond the list
		/// reuse the last entry.
		/// </summary>
		public System.Collections.Generic.List<FixedPoint> m_importanceList;

		/// <summary>
		/// Importance from the latest UpdateImportancesAndGetTotal, read by the weighted draw.
		/// </summary>
		public FixedPoint m_fLastImportance;

		public Option(EStrategicOption eStrategicOption, EMarketplaceItem eMarketplaceItem, System.Collections.Generic.List<FixedPoint> importanceList)
		{
			m_eStrategicOption = eStrategicOption;
			m_eMarketplaceItem = eMarketplaceItem;
			m_importanceList = importanceList;
		}
	}

	protected Battle m_battle;

	protected ESide m_eSide;

	protected System.Collections.Generic.List<Measurement> m_allMeasurementsList = new System.Collections.Generic.List<Measurement>();

	protected System.Collections.Generic.List<Option> m_allOptionsList = new System.Collections.Generic.List<Option>();

	public SubStrategy(Battle match)
	{
		m_battle = match;
	}

	public void InvalidIfMoreThan(EMeasurementType eMeasurementType, int nValue)
	{
		m_allMeasurementsList.Add(new Measurement(eMeasurementType, nValue));
	}

	public void AddOption(EStrategicOption eStrategicOption, EMarketplaceItem eMarketplaceItem, System.Collections.Generic.List<FixedPoint> importanceList)
	{
		m_allOptionsList.Add(new Option(eStrategicOption, eMarketplaceItem, importanceList));
		// The side is derived from the warrior or building type; other options leave it Unknown.
		ESide levelObjSide = ESide.Unknown;
		switch (eStrategicOption)
		{
		case EStrategicOption.RecruitWarrior:
		{
			EWarrior warriorType = Marketplace.GetWarriorType(eMarketplaceItem);
			levelObjSide = ItemDataManager.GetWarriorSide(warriorType);
			break;
		}
		case EStrategicOption.ConstructBuilding:
		case EStrategicOption.UpgradeBuilding:
		{
			ELevelObj levelObjType = Marketplace.GetLevelObjType(eMarketplaceItem);
			levelObjSide = ItemDataManager.GetLevelObjSide(levelObjType);
			break;
		}
		}
		// Only the first known side is kept; later options do not change it.
		if (m_eSide == ESide.Unknown)
		{
			m_eSide = levelObjSide;
		}
	}

	public bool IsValid()
	{
		System.Collections.Generic.List<Measurement>.Enumerator measurementEnumerator = m_allMeasurementsList.GetEnumerator();
		try
		{
			while (measurementEnumerator.MoveNext())
			{
				Measurement measurement = measurementEnumerator.Current;
				if (measurement.IsMoreThanValue(m_battle, m_eSide))
				{
					return false;
				}
			}
		}
		finally
		{
			((System.IDisposable)measurementEnumerator).Dispose();
		}
		// A sub-strategy with no options is also invalid.
		if (m_allOptionsList.Count == 0)
		{
			return false;
		}
		return true;
	}

	protected FixedPoint UpdateImportancesAndGetTotal()
	{
		FixedPoint fTotalImportance = 0;
		System.Collections.Generic.List<Option>.Enumerator optionEnumerator = m_allOptionsList.GetEnumerator();
		try
		{
			while (optionEnumerator.MoveNext())
			{
				Option option = optionEnumerator.Current;
				EMarketplaceItem marketplaceItem = option.m_eMarketplaceItem;
				// Reset to zero, so an option whose conditions fail adds nothing to the total.
				option.m_fLastImportance = (FixedPoint)0f;
				int nCount = 0;
				switch (option.m_eStrategicOption)
				{
				case EStrategicOption.ConstructBuilding:
				{
					ELevelObj levelObjType = Marketplace.GetLevelObjType(marketplaceItem);
					FixedPoint fUsedBuildingSlots = 0;
					nCount = m_battle.GetLevelObjTotalCount(levelObjType, m_eSide, ref fUsedBuildingSlots);
					// A building is only weighted while the side has a free building place;
					// importance is then indexed by the count the call returns.
					if (fUsedBuildingSlots < (FixedPoint)1f)
					{
						if (nCount < option.m_importanceList.Count)
						{
							option.m_fLastImportance = option.m_importanceList[nCount];
						}
						else if (option.m_importanceList.Count > 0)
						{
							option.m_fLastImportance = option.m_importanceList[option.m_importanceList.Count - 1];
						}
					}
					break;
				}
				case EStrategicOption.UpgradeBuilding:
				{
					ELevelObj levelObjType = Marketplace.GetLevelObjType(marketplaceItem);
					nCount = m_battle.GetUpgradableLevelObjTotalCount(levelObjType, m_eSide);
					// Upgrades index the list from one: with 1 upgradable object entry 0 is used,
					// and with none the importance stays zero.
					if (nCount > 0)
					{
						if (nCount <= option.m_importanceList.Count)
						{
							option.m_fLastImportance = option.m_importanceList[nCount - 1];
						}
						else if (option.m_importanceList.Count > 0)
						{
							option.m_fLastImportance = option.m_importanceList[option.m_importanceList.Count - 1];
						}
					}
					break;
				}
				case EStrategicOption.RecruitWarrior:
				{
					EWarrior warriorType = Marketplace.GetWarriorType(marketplaceItem);
					// Living warriors and dead souls of the type both count, so 2 alive and 1 soul
					// select entry 3.
					nCount = m_battle.God.GetWarriorsTotalCount(warriorType) + m_battle.Game.World.DeadWarriorSoulsManager.GetSoulsCount(warriorType);
					if (nCount < option.m_importanceList.Count)
					{
						option.m_fLastImportance = option.m_importanceList[nCount];
					}
					else if (option.m_importanceList.Count > 0)
					{
						option.m_fLastImportance = option.m_importanceList[option.m_importanceList.Count - 1];
					}
					break;
				}
				}
				fTotalImportance += option.m_fLastImportance;
			}
		}
		finally
		{
			((System.IDisposable)optionEnumerator).Dispose();
		}
		return fTotalImportance;
	}

	public void ChooseRandomOption(ref EMarketplaceItem reMarketplaceItem, ref LevelObjModel rLevelObj)
	{
		// Without a known side, the ref arguments are left unchanged.
		if (m_eSide == ESide.Unknown)
		{
			return;
		}
		reMarketplaceItem = EMarketplaceItem.Unknown;
		rLevelObj = null;
		FixedPoint fTotalImportance = UpdateImportancesAndGetTotal();
		Option option = null;
		// Draws a point between 0 and the total, then subtracts importances in list order. For
		// importances 2 and 1 with a draw of 2.5 the point becomes 0.5 and then -0.5, so the
		// second option is chosen. When all importances are zero the draw is 0 and the first
		// option is taken.
		FixedPoint fRemainingImportance = (FixedPoint)UnityEngine.Random.Range(0f, fTotalImportance.ToFloat());
		System.Collections.Generic.List<Option>.Enumerator optionEnumerator = m_allOptionsList.GetEnumerator();
		try
		{
			while (optionEnumerator.MoveNext())
			{
				Option candidateOption = optionEnumerator.Current;
				option = candidateOption;
				reMarketplaceItem = candidateOption.m_eMarketplaceItem;
				fRemainingImportance -= candidateOption.m_fLastImportance;
				if (fRemainingImportance <= (FixedPoint)0f)
				{
					break;
				}
			}
		}
		finally
		{
			((System.IDisposable)optionEnumerator).Dispose();
		}
		switch (option.m_eStrategicOption)
		{
		case EStrategicOption.ConstructBuilding:
		{
			ELevelObj levelObjType = Marketplace.GetLevelObjType(reMarketplaceItem);
			rLevelObj = m_battle.Game.World.LevelObjs.FindNiceBuildingPlaceFor(levelObjType, m_eSide);
			break;
		}
		case EStrategicOption.UpgradeBuilding:
		{
			ELevelObj levelObjType = Marketplace.GetLevelObjType(reMarketplaceItem);
			rLevelObj = m_battle.Game.World.LevelObjs.FindRandomLevelObjForUpgrading(levelObjType, m_eSide);
			break;
		}
		case EStrategicOption.RecruitWarrior:
		{
			// Recruits are bought at the side's main building, Castle for Order and MainCamp
			// otherwise, taking the first one found.
			ELevelObj levelObj = ((m_eSide != ESide.Order) ? ELevelObj.MainCamp : ELevelObj.Castle);
			rLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj(levelObj);
			break;
		}
		}
		// If no object to act on is found, the item is reported as Unknown.
		if (rLevelObj == null)
		{
			reMarketplaceItem = EMarketplaceItem.Unknown;
		}
	}
}
