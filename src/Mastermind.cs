using System.Collections.Generic;
using UnityEngine;

/************************************************************************************/

public class Mastermind : Strategist
{
	// Private members.
	protected List<SubStrategy> m_allSubStrategies = new List<SubStrategy>(); // A list that holds all the sub-strategies manageable by the AI.

	// Constructor & destructor.
	public Mastermind()
	{
	}

	// Public methods.
	public void Init(Battle match, FixedPoint fStrengthOfAI)
	{
		// Inits the class.
		m_battle = match;

		// How often to make a decision (don't update too often so that if there's a window of opportunity, the AI will have to decide to take it rather than just instantly purchase it)?
		FixedPoint minInterval = MathFixed.Lerp(20f, 1.5f, 1f - (1f - fStrengthOfAI) * (1f - fStrengthOfAI)) * (FixedPoint)Random.Range(0.9f, 1.1f);

		// Finally call the base method.
		Init(match, fStrengthOfAI, minInterval);
	}

	/* Sub-strategies */
	public void Add(SubStrategy subStrategy)
	{
		// Order matters: earlier sub-strategies get the first chance to choose.
		m_allSubStrategies.Add(subStrategy);
	}

	// Non-public methods
	protected override void ChooseWhatToBuyAndWhere()
	{
		// Iterate over all sub-strategies and Let each one them have his chance to choose what to buy first and where (based on the sub-strategy's priority in the list).
		foreach (SubStrategy subStrategy in m_allSubStrategies)
		{
			// If the sub-strategy is valid, allow it to make a decision.
			if (subStrategy.IsValid())
			{
				// Output is passed by reference; a sub-strategy that finds nothing must leave the
				// item Unknown for the loop to go on.
				subStrategy.ChooseRandomOption(ref m_eNextItemToBuy, ref m_keyLevelObj);
				if (m_eNextItemToBuy != EMarketplaceItem.Unknown) // If this sub-strategy found something to do, skip the rest of the sub-strategies (as their effect might conflict with this action).
				{
					break; // Skip the rest of evaluations!
				}
			}
		}
	}
}
