/*
 * Keeps upgrade levels for a marketplace item's stats. The constructor picks four stats by item
 * category: buildings, towers or warriors. Any other item gets no stats. The stats are saved as
 * ":Type,Level" pairs by GetDataString and restored in place by SetItemData, so both sides rely on
 * the same count and order.
 */
using System;
using System.Collections.Generic;

public class UpgradableItemData : ItemData
{
	public class Stat
	{
		public EStatType Type
		{
			get;
			set;
		}

		public int Level
		{
			get;
			set;
		}

		public Stat(EStatType eType)
		{
			Type = eType;
			Level = 0;
		}
	}

	private readonly List<Stat> m_stats;

	public ItemUpgrade Upgrades
	{
		get;
		private set;
	}

	public UpgradableItemData(Texts texts, EMarketplaceItem eMarketItem)
		: base(eMarketItem)
	{
		m_stats = new List<Stat>();
		// Item kinds not listed here leave m_stats empty.
		switch (eMarketItem)
		{
		case EMarketplaceItem.Building_Castle:
		case EMarketplaceItem.Building_Cottage:
		case EMarketplaceItem.Building_Temple:
		case EMarketplaceItem.Building_MainCamp:
		case EMarketplaceItem.Building_Butchery:
		case EMarketplaceItem.Building_Trap:
			m_stats.Add(new Stat(EStatType.BuildingHealth));
			m_stats.Add(new Stat(EStatType.ProductionQuantity));
			m_stats.Add(new Stat(EStatType.ProductionSpeed));
			m_stats.Add(new Stat(EStatType.Price));
			break;
		case EMarketplaceItem.Building_GuardTower:
		case EMarketplaceItem.Building_CannonTower:
		case EMarketplaceItem.Building_ScoutTower:
		case EMarketplaceItem.Building_PoisonTower:
			m_stats.Add(new Stat(EStatType.BuildingHealth));
			m_stats.Add(new Stat(EStatType.TowersDamage));
			m_stats.Add(new Stat(EStatType.FiringRange));
			m_stats.Add(new Stat(EStatType.Price));
			break;
		case EMarketplaceItem.Warrior_Mercenary:
		case EMarketplaceItem.Warrior_Knight:
		case EMarketplaceItem.Warrior_Paladin:
		case EMarketplaceItem.Warrior_Goblin:
		case EMarketplaceItem.Warrior_Orc:
		case EMarketplaceItem.Warrior_Mutant:
		case EMarketplaceItem.Warrior_ChiefPaladin:
		case EMarketplaceItem.Warrior_SuperMutant:
			m_stats.Add(new Stat(EStatType.WarriorHealth));
			m_stats.Add(new Stat(EStatType.WarriorsDamage));
			m_stats.Add(new Stat(EStatType.WarriorSpeed));
			m_stats.Add(new Stat(EStatType.Price));
			break;
		}
		Upgrades = new ItemUpgrade(texts, eMarketItem);
	}

	public Stat GetStat(int nStat)
	{
		return m_stats[nStat];
	}

	/// <summary>
	/// Returns the first stat of that type, or null when the item has none.
	/// </summary>
	public Stat GetStat(EStatType eStat)
	{
		foreach (Stat stat in m_stats)
		{
			if (stat.Type == eStat)
			{
				return stat;
			}
		}
		return null;
	}

	/// <summary>
	/// Sum of all stat levels; e.g. levels 2, 0, 1, 3 give 6.
	/// </summary>
	public int GetTotalUpgradesCount()
	{
		int nTotalUpgrades = 0;
		foreach (Stat stat in m_stats)
		{
			nTotalUpgrades += stat.Level;
		}
		return nTotalUpgrades;
	}

	public override string GetDataString()
	{
		string strData = string.Empty;
		foreach (Stat stat in m_stats)
		{
			// Each stat adds ":Type,Level", e.g. ":Price,2", so the string starts with ':'.
			strData = strData + ":" + stat.Type;
			strData = strData + "," + stat.Level;
		}
		return strData;
	}

	public override void SetItemData(string strData)
	{
		// Expects at least four entries in both the string and m_stats, and overwrites types as
		// well as levels.
		for (int i = 0; i < 4; i++)
		{
			string[] aStatStrings = strData.Split(':');
			// The leading ':' makes element 0 empty, hence i + 1.
			string strStat = aStatStrings[i + 1];
			int nSeparator = strStat.LastIndexOf(',') + 1;
			string strStatType = strStat.Substring(0, nSeparator - 1);
			m_stats[i].Type = (EStatType)Enum.Parse(typeof(EStatType), strStatType);
			// Only the single character after the last comma is read, so the level is expected to
			// be one digit.
			m_stats[i].Level = int.Parse(string.Empty + strStat[nSeparator]);
		}
	}
}
