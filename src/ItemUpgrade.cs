using LevelObjs = Global.Consts.Battle.LevelObjs;
using Warriors = Global.Consts.Battle.Warriors;

/// <summary>
/// The upgrade table of one marketplace item: its four stats (in the order of UpgradableItemData),
/// each stat's base value and per-level change, and the prices of unlocking the item and of each
/// stat level. A stat at level n is worth default * multiplier^n + add * n. Spells and
/// enchantments have no stats, only a name and description.
/// </summary>
public class ItemUpgrade
{
	/// <summary>
	/// Per-level change of each stat, indexed by EStatType. Production time and price shrink; the
	/// production quantity grows by one unit per level.
	/// </summary>
	private static readonly FixedPoint[] ms_afStatMultipliers = { 1.1f, 1.1f, 1, 1.05f, 0.92f, 1.05f, 1.1f, 1.1f, 0.92f };
	private static readonly FixedPoint[] ms_afStatAdds = { 0, 0, 1, 0, 0, 0, 0, 0, 0 };

	/// <summary>
	/// Price and star requirement of each of the five levels, the same for every stat; the star
	/// requirement adds to the item's unlock requirement.
	/// </summary>
	private static readonly int[] ms_anStatPriceGold = { 200, 400, 800, 1600, 3200 };
	private static readonly int[] ms_anStatPriceDiamonds = { 2, 4, 8, 16, 32 };
	private static readonly int[] ms_anStatStarRequirement = { 0, 3, 6, 10, 15 };

	public readonly string Name;
	public readonly string DescriptionsText;
	public EStatType[] StatTypes = new EStatType[0];
	public FixedPoint[] StatDefaultValues = new FixedPoint[0];
	public readonly FixedPoint[] StatMultipliers;
	public readonly FixedPoint[] StatAdds;
	public readonly string[] StatNames;
	public readonly string[] StatTitles;
	public readonly string[] StatDescriptions;
	public readonly string[] StatDescriptionsFinal;
	public readonly int UnlockPriceGold;
	public readonly int UnlockPriceDiamonds;
	public readonly int UnlockStarRequirement;

	/// <summary>
	/// Texts keys: the item's name without its kind ("Castle", "Knight"), that name + "Description";
	/// per stat the EStatType name, + "Title" (level in {0}), + "Description" (current value in
	/// {0}, next in {1}) and + "DescriptionFinal".
	/// </summary>
	public ItemUpgrade( Texts texts, EMarketplaceItem eItem )
	{
		string strItem = eItem.ToString();
		strItem = strItem.Substring( strItem.IndexOf( '_' ) + 1 );
		Name = texts.GetText( strItem );
		DescriptionsText = texts.GetText( strItem + "Description" );

		switch( eItem )
		{
		case EMarketplaceItem.Building_Castle:			SetProducer( LevelObjs.HP.Castle, LevelObjs.Production.OrderFood.Castle, LevelObjs.Production.ResourceProductionTime.Castle, LevelObjs.Cost.Castle ); break;
		case EMarketplaceItem.Building_Cottage:			SetProducer( LevelObjs.HP.Cottage, LevelObjs.Production.OrderFood.Cottage, LevelObjs.Production.ResourceProductionTime.Cottage, LevelObjs.Cost.Cottage ); break;
		case EMarketplaceItem.Building_Temple:			SetProducer( LevelObjs.HP.Temple, LevelObjs.Production.Faith.Temple, LevelObjs.Production.ResourceProductionTime.Temple, LevelObjs.Cost.Temple ); break;
		case EMarketplaceItem.Building_MainCamp:		SetProducer( LevelObjs.HP.MainCamp, LevelObjs.Production.ChaosFood.MainCamp, LevelObjs.Production.ResourceProductionTime.MainCamp, LevelObjs.Cost.MainCamp ); break;
		case EMarketplaceItem.Building_Butchery:		SetProducer( LevelObjs.HP.Slaughterhouse, LevelObjs.Production.ChaosFood.Slaughterhouse, LevelObjs.Production.ResourceProductionTime.Slaughterhouse, LevelObjs.Cost.Slaughterhouse ); break;
		case EMarketplaceItem.Building_Trap:			SetProducer( LevelObjs.HP.SlavesCage, LevelObjs.Production.Rage.SlavesCageNoPrisoner, LevelObjs.Production.ResourceProductionTime.SlavesCage, LevelObjs.Cost.SlavesCage ); break;
		case EMarketplaceItem.Building_GuardTower:		SetTower( LevelObjs.HP.GuardTower, LevelObjs.Weapons.Damage.GuardTowerMax, LevelObjs.Weapons.Range.GuardTower, LevelObjs.Cost.GuardTower ); break;
		case EMarketplaceItem.Building_CannonTower:		SetTower( LevelObjs.HP.CannonTower, LevelObjs.Weapons.Damage.CannonTowerMax, LevelObjs.Weapons.Range.CannonTower, LevelObjs.Cost.CannonTower ); break;
		case EMarketplaceItem.Building_ScoutTower:		SetTower( LevelObjs.HP.ScoutTower, LevelObjs.Weapons.Damage.ScoutTowerMax, LevelObjs.Weapons.Range.ScoutTower, LevelObjs.Cost.ScoutTower ); break;
		case EMarketplaceItem.Building_PoisonTower:		SetTower( LevelObjs.HP.PoisonTower, LevelObjs.Weapons.Damage.PoisonTowerMax, LevelObjs.Weapons.Range.PoisonTower, LevelObjs.Cost.PoisonTower ); break;
		case EMarketplaceItem.Warrior_Mercenary:		SetWarrior( Warriors.HP.Mercenary, Warriors.Weapons.Damage.MercenaryMax, Warriors.Speed.Mercenary, Warriors.Cost.Mercenary ); break;
		case EMarketplaceItem.Warrior_Knight:			SetWarrior( Warriors.HP.Knight, Warriors.Weapons.Damage.KnightMax, Warriors.Speed.Knight, Warriors.Cost.Knight ); break;
		case EMarketplaceItem.Warrior_Paladin:			SetWarrior( Warriors.HP.Paladin, Warriors.Weapons.Damage.PaladinMax, Warriors.Speed.Paladin, Warriors.Cost.Paladin ); break;
		case EMarketplaceItem.Warrior_ChiefPaladin:		SetWarrior( Warriors.HP.ChiefPaladin, Warriors.Weapons.Damage.ChiefPaladinMax, Warriors.Speed.ChiefPaladin, Warriors.Cost.ChiefPaladin ); break;
		case EMarketplaceItem.Warrior_Goblin:			SetWarrior( Warriors.HP.Goblin, Warriors.Weapons.Damage.GoblinMax, Warriors.Speed.Goblin, Warriors.Cost.Goblin ); break;
		case EMarketplaceItem.Warrior_Orc:				SetWarrior( Warriors.HP.Orc, Warriors.Weapons.Damage.OrcMax, Warriors.Speed.Orc, Warriors.Cost.Orc ); break;
		case EMarketplaceItem.Warrior_Mutant:			SetWarrior( Warriors.HP.Mutant, Warriors.Weapons.Damage.MutantMax, Warriors.Speed.Mutant, Warriors.Cost.Mutant ); break;
		case EMarketplaceItem.Warrior_SuperMutant:		SetWarrior( Warriors.HP.SuperMutant, Warriors.Weapons.Damage.SuperMutantMax, Warriors.Speed.SuperMutant, Warriors.Cost.SuperMutant ); break;
		}

		int nStats = StatTypes.Length;
		StatMultipliers = new FixedPoint[nStats];
		StatAdds = new FixedPoint[nStats];
		StatNames = new string[nStats];
		StatTitles = new string[nStats];
		StatDescriptions = new string[nStats];
		StatDescriptionsFinal = new string[nStats];
		for( int nStat = 0; nStat < nStats; nStat++ )
		{
			string strStat = StatTypes[nStat].ToString();
			StatMultipliers[nStat] = ms_afStatMultipliers[(int)StatTypes[nStat]];
			StatAdds[nStat] = ms_afStatAdds[(int)StatTypes[nStat]];
			StatNames[nStat] = texts.GetText( strStat );
			StatTitles[nStat] = texts.GetText( strStat + "Title" );
			StatDescriptions[nStat] = texts.GetText( strStat + "Description" );
			StatDescriptionsFinal[nStat] = texts.GetText( strStat + "DescriptionFinal" );
		}

		// The item's place among its side's buildings (0 to 4) or warriors (0 to 2, the special
		// warriors 3): the first of each is owned from the start, later ones cost more to unlock.
		// Order items are 0 to 15 and Chaos items 16 to 31, each with the warriors from 5.
		int nRank = (int)eItem >= 32 ? 3 : (int)eItem % 16;
		if( nRank >= 5 )
			nRank -= 5;
		UnlockPriceGold = 1000 * nRank;
		UnlockPriceDiamonds = 10 + 5 * nRank;
		UnlockStarRequirement = 5 * nRank;
	}

	void SetStats( EStatType eStat1, FixedPoint fValue1, EStatType eStat2, FixedPoint fValue2, EStatType eStat3, FixedPoint fValue3, FixedPoint fPrice )
	{
		StatTypes = new EStatType[] { eStat1, eStat2, eStat3, EStatType.Price };
		StatDefaultValues = new FixedPoint[] { fValue1, fValue2, fValue3, fPrice };
	}

	void SetProducer( FixedPoint fHealth, FixedPoint fQuantity, FixedPoint fProductionTime, FixedPoint fPrice )
	{
		SetStats( EStatType.BuildingHealth, fHealth, EStatType.ProductionQuantity, fQuantity, EStatType.ProductionSpeed, fProductionTime, fPrice );
	}

	void SetTower( FixedPoint fHealth, FixedPoint fDamage, FixedPoint fRange, FixedPoint fPrice )
	{
		SetStats( EStatType.BuildingHealth, fHealth, EStatType.TowersDamage, fDamage, EStatType.FiringRange, fRange, fPrice );
	}

	void SetWarrior( FixedPoint fHealth, FixedPoint fDamage, FixedPoint fSpeed, FixedPoint fPrice )
	{
		SetStats( EStatType.WarriorHealth, fHealth, EStatType.WarriorsDamage, fDamage, EStatType.WarriorSpeed, fSpeed, fPrice );
	}

	/// <summary>
	/// The stat's index in the Stat* arrays, -1 if the item has no such stat.
	/// </summary>
	public int GetStatNum( EStatType eStat )
	{
		return System.Array.IndexOf( StatTypes, eStat );
	}

	/// <summary>
	/// Price of raising a stat from nLevel (0 to 4) to the next level.
	/// </summary>
	public int GetStatPriceGold( EStatType eStat, int nLevel )
	{
		return ms_anStatPriceGold[nLevel];
	}

	public int GetStatPriceDiamonds( EStatType eStat, int nLevel )
	{
		return ms_anStatPriceDiamonds[nLevel];
	}

	public int GetStatLvlRequirement( EStatType eStat, int nLevel )
	{
		return UnlockStarRequirement + ms_anStatStarRequirement[nLevel];
	}
}
