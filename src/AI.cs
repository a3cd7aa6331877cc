/*
 * Builds and runs the computer opponents for a battle: each side gets a Mastermind for building
 * and recruiting, a Tactician, and, when the battle allows rage, an Enchanter. Init must store the
 * battle before AddAI, because AddAI and the two Create methods read m_battle straight away. AddAI
 * picks the Order or Chaos mastermind builder by side and puts each controller it makes into its
 * list. Update then ticks every mastermind, then every tactician, then every enchanter, all with
 * the same delta. SetTacticianRules only reaches tacticians that have already been added.
 */
using System.Collections.Generic;
using System;

public class AI
{
	/// <summary>
	/// Set only by Init and null until then. AddAI dereferences it through the Create methods or
	/// CanChaosUseRage, so calling AddAI before Init throws.
	/// </summary>
	protected Battle m_battle;
	/// <summary>
	/// Gets at most one entry per AddAI call, and none when that side's builder returns null or the
	/// side is neither Order nor Chaos.
	/// </summary>
	protected List<Mastermind> m_allMastermindsList = new List<Mastermind>();
	protected List<Enchanter> m_allEnchantersList = new List<Enchanter>();
	/// <summary>
	/// Gets exactly one entry per AddAI call, whatever the side.
	/// </summary>
	protected List<Tactician> m_allTacticiansList = new List<Tactician>();

	public AI() { }

	/// <summary>
	/// Sets the same rules on every tactician present now. Tacticians added by a later AddAI call
	/// are not changed, so call this after all sides are added.
	/// </summary>
	public void SetTacticianRules( Tactician.ERules eRules )
	{
		foreach (Tactician tactician in m_allTacticiansList)
		{
			tactician.Rules = eRules;
		}
	}

	/// <summary>
	/// Builds up to three capped sub-strategies (production, towers, attack) and one uncapped
	/// decision sub-strategy, adding to each only the options whose marketplace item is available.
	/// Example with only castle and mercenary available: production and towers are skipped because
	/// cottage and guard tower are missing; attack gets the mercenary option; decision gets the
	/// castle upgrade and the mercenary recruit. The mastermind then holds two sub-strategies.
	/// </summary>
	protected Mastermind CreateOrderMastermind( FixedPoint fDifficulty )
	{
		bool castleAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_Castle );
		bool cottageAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_Cottage );
		bool templeAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_Temple );
		bool guardTowerAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_GuardTower );
		bool cannonTowerAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_CannonTower );
		bool mercenaryAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Warrior_Mercenary );
		bool knightAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Warrior_Knight );
		bool paladinAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Warrior_Paladin );

		// The castle flag is left out of this test. A battle where only the castle is available
		// therefore gets null, and AddAI adds no mastermind for Order.
		if (!cottageAvailable && !templeAvailable && !guardTowerAvailable && !cannonTowerAvailable && !mercenaryAvailable && !knightAvailable && !paladinAvailable)
			return null;

		Mastermind mm = new Mastermind();
		// Receives the same difficulty that AddAI was given.
		mm.Init( m_battle, fDifficulty );

		// Build Production buildings!
		if (cottageAvailable)
		{
			SubStrategy ss = new SubStrategy( m_battle );
			// Registers ProductionBuildingsValue with a threshold of 3 for this group through
			// InvalidIfMoreThan.
			ss.InvalidIfMoreThan( SubStrategy.EMeasurementType.ProductionBuildingsValue, 3 );
			if (knightAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Knight;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)2 );
				valueList.Add( (FixedPoint)1 );
				valueList.Add( (FixedPoint)0.5f );
				// Each value list goes to AddOption as built. The lists differ in length between
				// options, so keep each one's entries in the order shown when changing them.
				ss.AddOption( o, mi, valueList );
			}
			// Always true inside the enclosing cottage block, so the production group always gets
			// both cottage options.
			if (cottageAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_Cottage;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)7 );
				valueList.Add( (FixedPoint)5 );
				valueList.Add( (FixedPoint)1);
				ss.AddOption( o, mi, valueList );
				mi = EMarketplaceItem.Building_Cottage;
				o = EStrategicOption.UpgradeBuilding;
				// A new list is made instead of clearing the old one, so the list already passed
				// for the construct option stays unchanged.
				valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)1 );
				valueList.Add( (FixedPoint)4 );
				valueList.Add( (FixedPoint)6 );
				ss.AddOption( o, mi, valueList );
			}
			if (guardTowerAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_GuardTower;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)4 );
				valueList.Add( (FixedPoint)3 );
				valueList.Add( (FixedPoint)0.4f );
				ss.AddOption( o, mi, valueList );
			}
			if (templeAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_Temple;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)6 );
				valueList.Add( (FixedPoint)2 );
				valueList.Add( (FixedPoint)0.1f );
				ss.AddOption( o, mi, valueList );
			}

			// Added first, so this group comes before the tower, attack and decision groups in the
			// mastermind.
			mm.Add( ss );
		}

		// Build some towers!
		if (guardTowerAvailable)
		{
			SubStrategy ss = new SubStrategy( m_battle );
			// Uses TowerDefenseValue with a threshold of 1, lower than the production group's 3
			// and the attack group's 5.
			ss.InvalidIfMoreThan( SubStrategy.EMeasurementType.TowerDefenseValue, 1 );
			if (mercenaryAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Mercenary;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)3 );
				valueList.Add( (FixedPoint)1.5f );
				valueList.Add( (FixedPoint)1 );
				ss.AddOption( o, mi, valueList );
			}
			if (knightAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Knight;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)2 );
				valueList.Add( (FixedPoint)1 );
				valueList.Add( (FixedPoint)0.5f );
				ss.AddOption( o, mi, valueList );
			}
			if (paladinAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Paladin;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)0.1f );
				valueList.Add( (FixedPoint)0 );
				// The paladin list here has two entries, 0.1 and 0, unlike the three-entry lists
				// for the mercenary and knight.
				ss.AddOption( o, mi, valueList );
			}
			// Always true inside the guard tower block, so this group always offers guard tower
			// construction.
			if (guardTowerAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_GuardTower;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)7 );
				valueList.Add( (FixedPoint)5 );
				valueList.Add( (FixedPoint)0 );
				ss.AddOption( o, mi, valueList );
			}
			// Cottage construction is offered here too, with a list of 12, 8 and 0. The production
			// group gives the same item 7, 5 and 1.
			if (cottageAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_Cottage;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)12 );
				valueList.Add( (FixedPoint)8 );
				valueList.Add( (FixedPoint)0 );
				ss.AddOption( o, mi, valueList );
			}

			mm.Add( ss );
		}

		// Attack!
		if (mercenaryAvailable || knightAvailable || paladinAvailable)
		{
			SubStrategy ss = new SubStrategy( m_battle );
			// Threshold 5 on WarriorsCombatValue, the highest cap of the three conditional groups.
			ss.InvalidIfMoreThan( SubStrategy.EMeasurementType.WarriorsCombatValue, 5 );
			if (mercenaryAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Mercenary;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)3 );
				valueList.Add( (FixedPoint)2.5f );
				valueList.Add( (FixedPoint)1 );
				ss.AddOption( o, mi, valueList );
			}
			if (knightAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Knight;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)2 );
				valueList.Add( (FixedPoint)1 );
				valueList.Add( (FixedPoint)0.5f );
				ss.AddOption( o, mi, valueList );
			}
			if (paladinAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Paladin;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)0.1f );
				valueList.Add( (FixedPoint)0 );
				ss.AddOption( o, mi, valueList );
			}

			mm.Add( ss );
		}

		// Decision time!
		SubStrategy lastStrategy = new SubStrategy( m_battle );

		// The decision group built from here has no InvalidIfMoreThan call and is always added.
		// Each of the seven items checked at the early return has a block below, so the group
		// always ends with at least one option.
		if (castleAvailable)
		{
			// The castle only gets an upgrade option, with a single value of 3. The construct
			// option is never offered for it.
			EMarketplaceItem mi = EMarketplaceItem.Building_Castle;
			EStrategicOption o = EStrategicOption.UpgradeBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)3 );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (mercenaryAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Warrior_Mercenary;
			EStrategicOption o = EStrategicOption.RecruitWarrior;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)4 );
			valueList.Add( (FixedPoint)4 );
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)1 );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (knightAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Warrior_Knight;
			EStrategicOption o = EStrategicOption.RecruitWarrior;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)1 );

			// The knight's decision list has two entries, 3 and 1. The attack group gives it
			// three.
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (paladinAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Warrior_Paladin;
			EStrategicOption o = EStrategicOption.RecruitWarrior;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)1 );
			valueList.Add( (FixedPoint)0.5f );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (guardTowerAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Building_GuardTower;
			EStrategicOption o = EStrategicOption.ConstructBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)0.2f );
			lastStrategy.AddOption( o, mi, valueList );
			mi = EMarketplaceItem.Building_GuardTower;
			o = EStrategicOption.UpgradeBuilding;
			valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)5 );
			// The guard tower upgrade list follows its construct list. Both go into the same
			// decision group, so both options are offered together.
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (cannonTowerAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Building_CannonTower;
			EStrategicOption o = EStrategicOption.ConstructBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)1.5f );
			valueList.Add( (FixedPoint)1 );
			valueList.Add( (FixedPoint)0.2f );
			// The cannon tower appears only in this decision group. It has a four-entry construct
			// list and a one-entry upgrade list.
			lastStrategy.AddOption( o, mi, valueList );
			mi = EMarketplaceItem.Building_CannonTower;
			o = EStrategicOption.UpgradeBuilding;
			valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)1.5f );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (templeAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Building_Temple;
			EStrategicOption o = EStrategicOption.ConstructBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)7 );
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)0.2f );
			lastStrategy.AddOption( o, mi, valueList );
			mi = EMarketplaceItem.Building_Temple;
			o = EStrategicOption.UpgradeBuilding;
			valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)4 );
			valueList.Add( (FixedPoint)6 );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (cottageAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Building_Cottage;
			EStrategicOption o = EStrategicOption.ConstructBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)10 );
			valueList.Add( (FixedPoint)8 );
			valueList.Add( (FixedPoint)7 );
			valueList.Add( (FixedPoint)3 );
			lastStrategy.AddOption( o, mi, valueList );
			mi = EMarketplaceItem.Building_Cottage;
			o = EStrategicOption.UpgradeBuilding;
			valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)4 );
			valueList.Add( (FixedPoint)4 );
			valueList.Add( (FixedPoint)8 );
			lastStrategy.AddOption( o, mi, valueList );
		}

		// Added last, after whichever of the three capped groups were created.
		mm.Add( lastStrategy );
		return mm;
	}


	/// <summary>
	/// Chaos counterpart of CreateOrderMastermind with the same four-group layout, driven by the
	/// Chaos items. Example with only butchery available: the production group gets the butchery
	/// construct and upgrade; towers are skipped because there is no scout tower, and attack is
	/// skipped because there are no warriors; decision gets the butchery construct and upgrade. The
	/// mastermind then holds two sub-strategies.
	/// </summary>
	protected Mastermind CreateChaosMastermind( FixedPoint fDifficulty )
	{
		bool campAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_MainCamp );
		bool trapAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_Trap );
		bool butcheryAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_Butchery );
		bool scoutTowerAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_ScoutTower );
		bool poisonTowerAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Building_PoisonTower );
		bool goblinAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Warrior_Goblin );
		bool orcAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Warrior_Orc );
		bool mutantAvailable = m_battle.IsMarketplaceItemAvailable( EMarketplaceItem.Warrior_Mutant );

		// The main camp is left out of this test, just as the castle is for Order. A battle where
		// only the camp is available yields null.
		if (!trapAvailable && !butcheryAvailable && !scoutTowerAvailable && !poisonTowerAvailable && !goblinAvailable && !orcAvailable && !mutantAvailable)
			return null;

		Mastermind mm = new Mastermind();
		mm.Init( m_battle, fDifficulty );

		// Build Production buildings!
		if (butcheryAvailable)
		{
			SubStrategy ss = new SubStrategy( m_battle );
			ss.InvalidIfMoreThan( SubStrategy.EMeasurementType.ProductionBuildingsValue, 3 );
			if (goblinAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Goblin;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)3 );
				valueList.Add( (FixedPoint)2 );
				valueList.Add( (FixedPoint)0.5f );
				ss.AddOption( o, mi, valueList );
			}
			if (orcAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Orc;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)2 );
				valueList.Add( (FixedPoint)1 );
				valueList.Add( (FixedPoint)0.5f );
				ss.AddOption( o, mi, valueList );
			}
			// Always true inside the butchery block. Here the butchery upgrade list has two
			// entries, 1 and 3.
			if (butcheryAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_Butchery;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)7 );
				valueList.Add( (FixedPoint)5 );
				valueList.Add( (FixedPoint)1 );
				ss.AddOption( o, mi, valueList );
				mi = EMarketplaceItem.Building_Butchery;
				o = EStrategicOption.UpgradeBuilding;
				valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)1 );
				valueList.Add( (FixedPoint)3 );
				ss.AddOption( o, mi, valueList );
			}
			if (scoutTowerAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_ScoutTower;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)4 );
				valueList.Add( (FixedPoint)3 );
				valueList.Add( (FixedPoint)0.4f );
				ss.AddOption( o, mi, valueList );
			}
			// The trap is offered in the production group. Order has no counterpart here: its
			// temple plays this spot.
			if (trapAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_Trap;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)4 );
				valueList.Add( (FixedPoint)1 );
				valueList.Add( (FixedPoint)0.4f );
				ss.AddOption( o, mi, valueList );
			}

			mm.Add( ss );
		}

		// Build some towers!
		if (scoutTowerAvailable)
		{
			SubStrategy ss = new SubStrategy( m_battle );
			ss.InvalidIfMoreThan( SubStrategy.EMeasurementType.TowerDefenseValue, 1 );
			if (goblinAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Goblin;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)3 );
				valueList.Add( (FixedPoint)1.5f );
				valueList.Add( (FixedPoint)1 );
				ss.AddOption( o, mi, valueList );
			}
			if (orcAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Orc;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)2 );
				valueList.Add( (FixedPoint)0.5f );
				// The orc's tower-group list has two entries, 2 and 0.5. The goblin's has three.
				ss.AddOption( o, mi, valueList );
			}
			if (mutantAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Mutant;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)0.1f );
				valueList.Add( (FixedPoint)0 );
				ss.AddOption( o, mi, valueList );
			}
			// Always true inside the scout tower block.
			if (scoutTowerAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_ScoutTower;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)7 );
				valueList.Add( (FixedPoint)5 );
				valueList.Add( (FixedPoint)0 );
				ss.AddOption( o, mi, valueList );
			}
			// Not implied by the enclosing scout tower check. Butchery construction is offered
			// here only when butchery is also available.
			if (butcheryAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Building_Butchery;
				EStrategicOption o = EStrategicOption.ConstructBuilding;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)12 );
				valueList.Add( (FixedPoint)8 );
				valueList.Add( (FixedPoint)0 );
				ss.AddOption( o, mi, valueList );
			}

			mm.Add( ss );
		}

		// Attack!
		if (goblinAvailable || orcAvailable || mutantAvailable)
		{
			SubStrategy ss = new SubStrategy( m_battle );
			ss.InvalidIfMoreThan( SubStrategy.EMeasurementType.WarriorsCombatValue, 5 );
			if (goblinAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Goblin;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)4 );
				valueList.Add( (FixedPoint)2.5f );
				valueList.Add( (FixedPoint)2 );
				valueList.Add( (FixedPoint)0.5f );
				// The goblin's attack list has four entries; the orc's and mutant's are shorter.
				ss.AddOption( o, mi, valueList );
			}
			if (orcAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Orc;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)3 );
				valueList.Add( (FixedPoint)2 );
				valueList.Add( (FixedPoint)0.5f );
				ss.AddOption( o, mi, valueList );
			}
			if (mutantAvailable)
			{
				EMarketplaceItem mi = EMarketplaceItem.Warrior_Mutant;
				EStrategicOption o = EStrategicOption.RecruitWarrior;
				List<FixedPoint> valueList = new List<FixedPoint>();
				valueList.Add( (FixedPoint)0.1f );
				valueList.Add( (FixedPoint)0 );
				ss.AddOption( o, mi, valueList );
			}

			mm.Add( ss );
		}

		// Decision time!
		SubStrategy lastStrategy = new SubStrategy( m_battle );

		// The main camp only gets an upgrade option, with a single value of 4.
		if (campAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Building_MainCamp;
			EStrategicOption o = EStrategicOption.UpgradeBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)4 );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (goblinAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Warrior_Goblin;
			EStrategicOption o = EStrategicOption.RecruitWarrior;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)8 );
			valueList.Add( (FixedPoint)6 );
			valueList.Add( (FixedPoint)4 );
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)1 );
			valueList.Add( (FixedPoint)0.8f );
			// The goblin's decision list has seven entries, the longest list in either builder.
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (orcAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Warrior_Orc;
			EStrategicOption o = EStrategicOption.RecruitWarrior;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)10 );
			valueList.Add( (FixedPoint)7 );
			valueList.Add( (FixedPoint)4 );
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)1 );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (mutantAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Warrior_Mutant;
			EStrategicOption o = EStrategicOption.RecruitWarrior;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)5 );
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)1 );
			valueList.Add( (FixedPoint)0.5f );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (scoutTowerAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Building_ScoutTower;
			EStrategicOption o = EStrategicOption.ConstructBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)6 );
			valueList.Add( (FixedPoint)5 );
			valueList.Add( (FixedPoint)3.6f );
			valueList.Add( (FixedPoint)1.7f );
			lastStrategy.AddOption( o, mi, valueList );
			mi = EMarketplaceItem.Building_ScoutTower;
			o = EStrategicOption.UpgradeBuilding;
			valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)1 );
			lastStrategy.AddOption( o, mi, valueList );
		}

		// The poison tower appears only in this decision group, like the cannon tower for Order.
		if (poisonTowerAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Building_PoisonTower;
			EStrategicOption o = EStrategicOption.ConstructBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)5 );
			valueList.Add( (FixedPoint)5 );
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)0.5f );
			lastStrategy.AddOption( o, mi, valueList );
			mi = EMarketplaceItem.Building_PoisonTower;
			o = EStrategicOption.UpgradeBuilding;
			valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)0.5f );
			valueList.Add( (FixedPoint)1 );
			valueList.Add( (FixedPoint)0.2f );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (trapAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Building_Trap;
			EStrategicOption o = EStrategicOption.ConstructBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)4 );
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)2 );
			valueList.Add( (FixedPoint)1 );
			valueList.Add( (FixedPoint)0.2f );
			lastStrategy.AddOption( o, mi, valueList );
			mi = EMarketplaceItem.Building_Trap;
			o = EStrategicOption.UpgradeBuilding;
			valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)1 );
			valueList.Add( (FixedPoint)0.5f );
			lastStrategy.AddOption( o, mi, valueList );
		}

		if (butcheryAvailable)
		{
			EMarketplaceItem mi = EMarketplaceItem.Building_Butchery;
			EStrategicOption o = EStrategicOption.ConstructBuilding;
			List<FixedPoint> valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)10 );
			valueList.Add( (FixedPoint)8 );
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)1 );
			lastStrategy.AddOption( o, mi, valueList );
			mi = EMarketplaceItem.Building_Butchery;
			o = EStrategicOption.UpgradeBuilding;
			valueList = new List<FixedPoint>();
			valueList.Add( (FixedPoint)1 );
			valueList.Add( (FixedPoint)3 );
			valueList.Add( (FixedPoint)6 );
			lastStrategy.AddOption( o, mi, valueList );
		}

		// Always added, and never empty, for the same reason as the Order decision group.
		mm.Add( lastStrategy );
		return mm;
	}

	/// <summary>
	/// The only place m_battle is set. It does not clear the lists, so controllers already added
	/// stay in them.
	/// </summary>
	public void Init( Battle battle )
	{
		m_battle = battle;
	}

	/// <summary>
	/// Walks every EEnchantment value, skips those whose side differs from eSide, and returns true
	/// at the first one whose marketplace item is available. It returns false when none match.
	/// AddAI repeats the same filter inline.
	/// </summary>
	protected bool IsAnyEnchantmentEnabled( ESide eSide )
	{
		foreach (EEnchantment eEnchantment in Enum.GetValues( typeof( EEnchantment ) ) )
		{
			if(ItemDataManager.GetEnchantmentSide( eEnchantment ) != eSide)
				continue;
			EMarketplaceItem en = Marketplace.GetMarketplaceItem( eEnchantment );
			if (m_battle.IsMarketplaceItemAvailable( en ))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Calling this twice for the same side adds a second set of controllers, and Update then ticks
	/// both sets.
	/// </summary>
	public void AddAI( ESide eSide, FixedPoint fDifficulty )
	{
		Mastermind m = null;
		switch(eSide)
		{
		case ESide.Order:
			// Can return null when none of the required Order items is available. The null check
			// below then skips adding it.
			m = CreateOrderMastermind( fDifficulty );
			break;
		case ESide.Chaos:
			m = CreateChaosMastermind( fDifficulty );
			break;
		}
		if (m != null)
			m_allMastermindsList.Add( m );

		// Created whether or not a mastermind was made, so every call adds a tactician even for a
		// side with no mastermind.
		Tactician t = new Tactician( m_battle, eSide, fDifficulty );
		if (t != null)
			m_allTacticiansList.Add( t );

		Enchanter e = null;

		// The flag is read from the battle and not from eSide, so an Order AI also gets an
		// enchanter when it is set.
		if (m_battle.CanChaosUseRage)
		{
			e = new Enchanter();
			e.Init( m_battle, fDifficulty );

			// Adds every enchantment of this side whose marketplace item is available. The
			// enchanter is still added if none match.
			foreach(EEnchantment eEnchantment in Enum.GetValues( typeof( EEnchantment ) ) )
			{
				if(ItemDataManager.GetEnchantmentSide( eEnchantment ) != eSide)
					continue;
				EMarketplaceItem en = Marketplace.GetMarketplaceItem( eEnchantment );
				if (m_battle.IsMarketplaceItemAvailable( en ))
					e.AddEnchantment( eEnchantment );
			}
		}

		// Non-null exactly when CanChaosUseRage was true above.
		if (e != null)
			m_allEnchantersList.Add( e );
	}

	/// <summary>
	/// The order is fixed: all masterminds first, then all tacticians, then all enchanters. Within
	/// each list, controllers run in the order AddAI added them.
	/// </summary>
	public void Update( FixedPoint fDeltaTime )
	{
		foreach( Mastermind m in m_allMastermindsList )
			m.Update( fDeltaTime );

		foreach( Tactician t in m_allTacticiansList)
			t.Update( fDeltaTime );

		foreach( Enchanter e in m_allEnchantersList )
			e.Update( fDeltaTime );
	}
}
