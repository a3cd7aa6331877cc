using System.Collections.Generic;
using UnityEngine;

/************************************************************************************/

public class Militarist : Strategist
{
	// Private members.
	protected Marketplace m_marketplace; // Reference to the marketplace.
	protected List<WarriorData> m_allWarriorsData = new List<WarriorData>(); // A list that holds all the unit data manageable by this class.
	protected FixedPoint m_fTotalImportance = 0f; // How much important are the unit types that might be purchased?

	// Constructor & destructor.
	public Militarist()
	{
	}

	// Public methods.
	public void Init(Battle match, FixedPoint fStrengthOfAI)
	{
		// Inits the class.
		m_battle = match;
		m_marketplace = match.GUI.Marketplace;

		// How often to make a decision (don't update too often so that if there's a window of opportunity, the AI will have to decide to take it rather than just instantly purchase it)?
		FixedPoint fMinInterval = MathFixed.Lerp(20f, 10f, fStrengthOfAI) * (FixedPoint)Random.Range(0.9f, 1.1f);

		// Finally call the base method.
		Init(match, fStrengthOfAI, fMinInterval);
	}

	/* Warriors */
	public void AddWarrior(EMarketplaceItem eWarrior, FixedPoint fImportance)
	{
		WarriorData newWarriorData = new WarriorData();

		newWarriorData.m_eWarrior = eWarrior;
		newWarriorData.m_fImportance = fImportance;

		m_allWarriorsData.Add(newWarriorData);

		// The total must track the sum of importances for the weighted pick below to cover every
		// entry.
		m_fTotalImportance += fImportance;
	}

	protected class WarriorData
	{
		public EMarketplaceItem m_eWarrior; // Which warrior to purchase?
		public FixedPoint m_fImportance; // How much the AI wants to purchase the unit?
	}

	// Non-public methods
	protected override void ChooseWhatToBuyAndWhere()
	{
		// Pick one randomly using the Rule Of Three ("regla de tres simple"): Random in range [0..m_fTotalImportance] determines the warrior to purchase.
		FixedPoint fRandomRoller = (FixedPoint)Random.Range(0f, m_fTotalImportance.ToFloat()); // More important warrior-types have more chance to be selected than less important ones.

		// Weighted pick: importances 3 and 1 give the first warrior a three-in-four chance; the
		// last entry stays chosen if rounding leaves the roll above zero.
		foreach (WarriorData warriorData in m_allWarriorsData)
		{
			m_eNextItemToBuy = warriorData.m_eWarrior;
			fRandomRoller -= warriorData.m_fImportance;
			if (fRandomRoller <= 0f)
			{
				break;
			}
		}

		// Where to spawn the warrior?
		EWarrior eWarrior = Marketplace.GetWarriorType(m_eNextItemToBuy);
		ESide eWarriorSide = ItemDataManager.GetWarriorSide(eWarrior);
		// The purchased warrior is sent to the leader building of its side: MainCamp for Order,
		// Castle otherwise.
		ELevelObj eMainCampLevelObj = (eWarriorSide == ESide.Order) ? ELevelObj.MainCamp : ELevelObj.Castle;
		m_keyLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eMainCampLevelObj);
	}
}
