/*
 * Provides fixed per-side lists of marketplace items (spells, warriors, buildings) as static
 * arrays, and hands them out by side and category through small switch lookups. The combined
 * arrays are built once from the smaller ones by Global.Helper.CombineToArray during static
 * initialization, and the count fields are read from the Order arrays. Each lookup returns the
 * shared array itself, so callers must treat the result as read-only: writing into it would change
 * the table for every later caller. Any side or category that no case matches yields the empty
 * array rather than null.
 */
using UnityEngine;

public static class MarketplaceItems
{

	/// <summary>
	/// Shared empty result for unmatched sides and categories, so callers can loop over any result
	/// without a null check.
	/// </summary>
	private static readonly EMarketplaceItem[]				NoItems					= new EMarketplaceItem[] {};
	
	private static readonly EMarketplaceItem[]				OrderSpells				= new EMarketplaceItem[]
	{
		EMarketplaceItem.Spell_Heal,					EMarketplaceItem.Spell_Sprint,				EMarketplaceItem.Spell_Might, EMarketplaceItem.Spell_Duplicate
	};
	private static readonly EMarketplaceItem[]				OrderWarriorsRegular		= new EMarketplaceItem[]
	{
		EMarketplaceItem.Warrior_Mercenary,				EMarketplaceItem.Warrior_Knight,			EMarketplaceItem.Warrior_Paladin
	};
	private static readonly EMarketplaceItem[]				OrderWarriorsGhost			= new EMarketplaceItem[]
	{
		EMarketplaceItem.Warrior_ChiefPaladin
	};
	/// <summary>
	/// Static field initializers run in textual order, so this line must stay below the two arrays
	/// it combines; moved above them, it would read null fields.
	/// </summary>
	private static readonly EMarketplaceItem[]				OrderWarriorsAll			= Global.Helper.CombineToArray(OrderWarriorsRegular, OrderWarriorsGhost);
	private static readonly EMarketplaceItem[]				OrderBuildings				= new EMarketplaceItem[]
	{
		EMarketplaceItem.Building_Castle,				EMarketplaceItem.Building_Cottage,			EMarketplaceItem.Building_Temple,
		EMarketplaceItem.Building_GuardTower,			EMarketplaceItem.Building_CannonTower
	};
	private static readonly EMarketplaceItem[]				OrderBuildingsAndAllWarriors	= Global.Helper.CombineToArray(OrderBuildings, OrderWarriorsAll);

	private static readonly EMarketplaceItem[]				ChaosSpells					= new EMarketplaceItem[]
	{
		EMarketplaceItem.Spell_Berserker,				EMarketplaceItem.Spell_StoneSkin,			EMarketplaceItem.Spell_Reanimate, EMarketplaceItem.Spell_Invisibility
	};
	private static readonly EMarketplaceItem[]				ChaosWarriorsRegular		= new EMarketplaceItem[]
	{
		EMarketplaceItem.Warrior_Goblin,				EMarketplaceItem.Warrior_Orc,				EMarketplaceItem.Warrior_Mutant
	};
	private static readonly EMarketplaceItem[]				ChaosWarriorsGhost			= new EMarketplaceItem[]
	{
		EMarketplaceItem.Warrior_SuperMutant
	};
	private static readonly EMarketplaceItem[]				ChaosWarriorsAll				= Global.Helper.CombineToArray(ChaosWarriorsRegular, ChaosWarriorsGhost);
	private static readonly EMarketplaceItem[]				ChaosBuildings				= new EMarketplaceItem[]
	{
		EMarketplaceItem.Building_MainCamp,				EMarketplaceItem.Building_Butchery,			EMarketplaceItem.Building_Trap,
		EMarketplaceItem.Building_ScoutTower,			EMarketplaceItem.Building_PoisonTower
	};
	private static readonly EMarketplaceItem[]				ChaosBuildingsAndAllWarriors	= Global.Helper.CombineToArray(ChaosBuildings, ChaosWarriorsAll);

	/// <summary>
	/// All these counts come from the Order arrays. The Chaos arrays shown hold the same number of
	/// entries per group (four spells, three regular warriors, one ghost warrior, five buildings),
	/// so the counts fit either side only while the two stay matched.
	/// </summary>
	public static readonly int								SpellsCount				= OrderSpells.Length;
	public static readonly int								WarriorsRegularCount	= OrderWarriorsRegular.Length;
	public static readonly int								WarriorsGhostCount	= OrderWarriorsGhost.Length;
	public static readonly int								WarriorsAllCount		= OrderWarriorsAll.Length;
	public static readonly int								BuildingsCount			= OrderBuildings.Length;

	public static EMarketplaceItem[]						Spells( ESide eSide )
	{
		switch ( eSide )
		{
			case ESide.Order	: return OrderSpells;
			case ESide.Chaos	: return ChaosSpells;
			default				: return NoItems;
		}
	}
	
	/// <summary>
	/// Returns the regular warriors together with the ghost warrior, not the regular ones alone.
	/// </summary>
	public static EMarketplaceItem[]						Warriors( ESide eSide )
	{
		switch ( eSide )
		{
			case ESide.Order	: return OrderWarriorsAll;
			case ESide.Chaos	: return ChaosWarriorsAll;
			default				: return NoItems;
		}
	}
	
	public static EMarketplaceItem[]						Buildings( ESide eSide )
	{
		switch ( eSide )
		{
			case ESide.Order	: return OrderBuildings;
			case ESide.Chaos	: return ChaosBuildings;
			default				: return NoItems;
		}
	}
	
	public static EMarketplaceItem[]						BuildingsAndWarriors( ESide eSide )
	{
		switch ( eSide )
		{
			case ESide.Order	: return OrderBuildingsAndAllWarriors;
			case ESide.Chaos	: return ChaosBuildingsAndAllWarriors;
			default				: return NoItems;
		}
	}

	/// <summary>
	/// No category leads to the buildings-and-warriors arrays, which are reached only through
	/// BuildingsAndWarriors; an unknown category returns the empty array even for a valid side.
	/// </summary>
	public static EMarketplaceItem[]						GetByCategory( EMarketplaceItemCategory eCategory, ESide eSide )
	{
		switch ( eCategory )
		{
			case EMarketplaceItemCategory.Spells	: return Spells( eSide );
			case EMarketplaceItemCategory.Warriors	: return Warriors( eSide );
			case EMarketplaceItemCategory.Buildings	: return Buildings( eSide );
			default									: return NoItems;
		}
	}

}
