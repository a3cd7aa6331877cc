/// <summary>
/// Abstract base for an AI that buys one marketplace item at a time. On each think cycle, Update
/// lets a subclass's ChooseWhatToBuyAndWhere set the pending item and its target object. Update
/// then looks up the item's price and resource, and TryToBuyNextItem attempts the purchase once the
/// resource suffices. Buildings are built on the target and warriors are bought in it. Enchantments
/// are placed by ApplyEnchantAroundBuilding at the probed spot that covers the most eligible
/// objects. Init supplies the battle and the think delay before Update runs.
/// </summary>
public abstract class Strategist
{
	/// <summary>
	/// Price and resource kind of the pending item, filled in by Update once a choice is made.
	/// </summary>
	protected int m_nNextItemPrice;

	protected EBattleResource m_eNextItemNeedsGameResource;

	protected EMarketplaceItem m_eNextItemToBuy = EMarketplaceItem.Unknown;

	protected Battle m_battle;

	/// <summary>
	/// Target of the pending purchase; it is cleared together with the item after every attempt and
	/// by MakeSureNoOneTargets.
	/// </summary>
	protected LevelObjModel m_keyLevelObj;

	protected FixedPoint m_fThinkDelay = 0;

	protected Phase m_thinkPhase = new Phase();

	protected FixedPoint m_fStrengthOfAI;

	protected Strategist()
	{
	}

	protected abstract void ChooseWhatToBuyAndWhere();

	/// <summary>
	/// Drops a pending purchase aimed at the given object, so a later attempt cannot act on it.
	/// </summary>
	public void MakeSureNoOneTargets(LevelObjModel building)
	{
		if (m_keyLevelObj == building)
		{
			m_keyLevelObj = null;
			m_eNextItemToBuy = EMarketplaceItem.Unknown;
		}
	}

	protected bool ApplyEnchantAroundBuilding(LevelObjModel building, EEnchantment eEnchant)
	{
		ESide eEnchantmentSide = ItemDataManager.GetEnchantmentSide(eEnchant);
		FixedPoint fEnchantmentArea = m_battle.ItemManager.GetEnchantmentArea(eEnchant);
		FixedPoint fEnchantRangeSqr = fEnchantmentArea * fEnchantmentArea;
		// Candidates are gathered within twice the enchantment radius of the building, because a
		// centre up to one radius away can still cover objects a further radius out; squared
		// lengths are compared throughout.
		FixedPoint fDoubleEnchantRangeSqr = 4 * fEnchantRangeSqr;
		FixedPoint fProbeRadius = fEnchantmentArea - Global.Consts.Battle.AI.Improver.ReduceEnchantRange;
		FixedVector3 vBestPosition = building.Position;
		// Starting at 1 means a probed spot replaces the building's own position only if it covers
		// at least two candidates.
		int nMostBuildingsGoodForEnchant = 1;
		System.Collections.Generic.List<LevelObjModel> allPotentialBuildings = new System.Collections.Generic.List<LevelObjModel>();
		System.Collections.Generic.LinkedList<LevelObjModel>.Enumerator levelObjEnumerator = m_battle.Game.World.LevelObjs.List(eEnchantmentSide).GetEnumerator();
		try
		{
			while (levelObjEnumerator.MoveNext())
			{
				LevelObjModel levelObjModel = levelObjEnumerator.Current;
				if (levelObjModel.Soul.CanApplyEnchantment(eEnchant) && (building.Position - levelObjModel.Position).SqrMagnitude() <= fDoubleEnchantRangeSqr)
				{
					allPotentialBuildings.Add(levelObjModel);
				}
			}
		}
		finally
		{
			((System.IDisposable)levelObjEnumerator).Dispose();
		}
		// Walks once around the building in random angle steps of up to
		// EnchantProbingAngleStepDeg, so the probed directions differ on each call; with a step
		// constant of 30 a probe falls every 15 degrees on average.
		for (FixedPoint fAngleDeg = (FixedPoint)UnityEngine.Random.value * Global.Consts.Battle.AI.Improver.EnchantProbingAngleStepDeg; fAngleDeg < 360; fAngleDeg += (FixedPoint)UnityEngine.Random.value * Global.Consts.Battle.AI.Improver.EnchantProbingAngleStepDeg)
		{
			FixedPoint fAngleRad = fAngleDeg * MathFixed.Deg2Rad;
			// Probe point on a circle of fProbeRadius around the building in the x-y plane, with z
			// left unchanged.
			FixedVector3 vTestPosition = building.Position + new FixedVector3(MathFixed.Sin(fAngleRad) * fProbeRadius, MathFixed.Cos(fAngleRad) * fProbeRadius, 0);
			int nBuildingsGoodForEnchant = GetBuildingsGoodForEnchant(allPotentialBuildings, fEnchantRangeSqr, vTestPosition, eEnchant);
			// A strict comparison keeps the first spot found with the highest count.
			if (nBuildingsGoodForEnchant > nMostBuildingsGoodForEnchant)
			{
				nMostBuildingsGoodForEnchant = nBuildingsGoodForEnchant;
				vBestPosition = vTestPosition;
			}
		}
		bool bApplied = m_battle.ApplyEnchantAtPosition(vBestPosition, eEnchant);
		return bApplied;
	}

	/// <summary>
	/// Counts candidates strictly inside the squared range of the test position.
	/// </summary>
	protected int GetBuildingsGoodForEnchant(System.Collections.Generic.List<LevelObjModel> allPotentialBuildings, FixedPoint fEnchantRangeSqr, FixedVector3 vTestPosition, EEnchantment eEnchant)
	{
		int nBuildingsGoodForEnchant = 0;
		System.Collections.Generic.List<LevelObjModel>.Enumerator buildingEnumerator = allPotentialBuildings.GetEnumerator();
		try
		{
			while (buildingEnumerator.MoveNext())
			{
				if ((buildingEnumerator.Current.Position - vTestPosition).SqrMagnitude() < fEnchantRangeSqr)
				{
					nBuildingsGoodForEnchant++;
				}
			}
		}
		finally
		{
			((System.IDisposable)buildingEnumerator).Dispose();
		}
		return nBuildingsGoodForEnchant;
	}

	protected void TryToBuyNextItem()
	{
		// While the resource is short, the choice is kept and retried on later think cycles.
		if (m_battle.GameResourcesCurrent.GetResource(m_eNextItemNeedsGameResource) < m_nNextItemPrice)
		{
			return;
		}
		// Without a target, the choice is dropped below without spending anything.
		if (m_keyLevelObj != null)
		{
			bool bPurchased = false;
			switch (Marketplace.GetMarketplaceItemType(m_eNextItemToBuy))
			{
			case EMarketplaceItemType.Building:
			{
				ELevelObj eLevelObjType = Marketplace.GetLevelObjType(m_eNextItemToBuy);
				bPurchased = m_battle.TryBuild(m_battle.GetLevelObjPrefab(eLevelObjType), m_keyLevelObj);
				break;
			}
			case EMarketplaceItemType.Warrior:
				switch (m_eNextItemToBuy)
				{
				case EMarketplaceItem.Warrior_Mercenary:
					bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Mercenary);
					break;
				case EMarketplaceItem.Warrior_Knight:
					bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Knight);
					break;
				case EMarketplaceItem.Warrior_Paladin:
					bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Paladin);
					break;
				case EMarketplaceItem.Warrior_Goblin:
					bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Goblin);
					break;
				case EMarketplaceItem.Warrior_Orc:
					bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Orc);
					break;
				case EMarketplaceItem.Warrior_Mutant:
					bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Mutant);
					break;
				}
				break;
			case EMarketplaceItemType.Enchantment:
				// An enchantment is only attempted while the target is alive.
				if (m_keyLevelObj.IsAlive)
				{
					switch (m_eNextItemToBuy)
					{
					case EMarketplaceItem.Enchantment_Armour:
						bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Armour);
						break;
					case EMarketplaceItem.Enchantment_Repair:
						bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Repair);
						break;
					case EMarketplaceItem.Enchantment_Explosives:
						bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Explosives);
						break;
					case EMarketplaceItem.Enchantment_DoubleEffort:
						bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.DoubleEffort);
						break;
					case EMarketplaceItem.Enchantment_Fear:
						bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Fear);
						break;
					case EMarketplaceItem.Enchantment_Overwork:
						bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Overwork);
						break;
					case EMarketplaceItem.Enchantment_PatchUp:
						bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.PatchUp);
						break;
					case EMarketplaceItem.Enchantment_Spikes:
						bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Spikes);
						break;
					}
				}
				break;
			}
			// The resource is deducted only on success; either way the choice is cleared below, so
			// the next cycle picks anew.
			if (bPurchased)
			{
				m_battle.GameResourcesCurrent.DecrementTowardsZero(m_eNextItemNeedsGameResource, m_nNextItemPrice);
			}
		}
		m_eNextItemToBuy = EMarketplaceItem.Unknown;
		m_keyLevelObj = null;
	}

	public void Init(Battle match, FixedPoint fStrengthOfAI, FixedPoint fThinkDelay)
	{
		m_battle = match;
		m_fStrengthOfAI = fStrengthOfAI;
		m_fThinkDelay = fThinkDelay;
	}

	public void Update(FixedPoint fDeltaTime)
	{
		if (!m_thinkPhase.IncrementCycled(fDeltaTime, m_fThinkDelay))
		{
			return;
		}
		// A new choice is made only when none is pending, so its price is looked up once per
		// choice.
		if (m_eNextItemToBuy == EMarketplaceItem.Unknown)
		{
			ChooseWhatToBuyAndWhere();
			if (m_eNextItemToBuy != EMarketplaceItem.Unknown)
			{
				// GetItemPriceForAI also writes the resource kind through the ref parameter.
				m_nNextItemPrice = m_battle.ItemManager.GetItemPriceForAI(m_eNextItemToBuy, ref m_eNextItemNeedsGameResource);
			}
		}
		// The purchase attempt follows in the same cycle as the choice.
		if (m_eNextItemToBuy != EMarketplaceItem.Unknown)
		{
			TryToBuyNextItem();
		}
	}
}
