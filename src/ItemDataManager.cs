/*
 * Keeps the list of marketplace items for a battle and answers stat queries for buildings,
 * warriors, enchantments and spells. Base values come from Global.Consts, and many of them pass
 * through GetModifiedItemStat so that upgrade levels apply. The constructor creates one ItemData
 * per building, warrior, enchantment or spell value of EMarketplaceItem, in enum order, and marks
 * each side's default items available. GetDataString and SetItemsData turn that list into
 * checksummed text and back, pairing entries by position and then by name. The upgrade math reads
 * three static fields shared by all instances, and when NetworkItemManager is set, queries about
 * the other side's items go to that second manager with the static side swapped for the duration
 * of the call.
 */
using System;
using System.Collections.Generic;

// ========================================================================= //

public class ItemDataManager
{
    /// <summary>
    /// Shared by every instance, not per manager. GetModifiedItemStat compares each item's side
    /// against it: a match means the item's own upgrade level applies, and a mismatch means either
    /// forwarding to NetworkItemManager or using the AI shop level. During a forwarded call it
    /// holds the item's side and is restored afterwards, so code running inside that call sees the
    /// item's side here.
    /// </summary>
    public static ESide ms_ePlayersSide;
    
    /// <summary>
    /// Upgrade level used for items whose side differs from ms_ePlayersSide. It is only reached
    /// when NetworkItemManager is null, because a set NetworkItemManager answers those items first.
    /// At 0 the add term is zero and the multiplier is raised to the power 0.
    /// </summary>
    public static int ms_nAIShopLevel = 0;

    /// <summary>
    /// The item equal to this value is computed at level 5 in GetModifiedItemStat, whichever side
    /// owns it and whatever level was bought. The check runs before the side test, so it also holds
    /// inside a forwarded call.
    /// </summary>
    public static EMarketplaceItem ms_eSuperchargedItem = EMarketplaceItem.Unknown;
    

    /////////////////////////////////////////////////////////////////
    // public

    public ItemDataManager NetworkItemManager
    {
        // A second manager holding the other side's upgrade levels. When it is set,
        // GetModifiedItemStat forwards queries for items not on ms_ePlayersSide to it. When it is
        // null, those items use ms_nAIShopLevel instead.
        set;
        get;
    }

    /// <summary>
    /// Holds one entry per EMarketplaceItem value whose type is Building, Warrior, Enchantment or
    /// Spell, in ascending enum order. GetItemData searches it linearly, and SetItemsData pairs it
    /// by index with the entries of a serialized string. Reordering the list, or replacing it
    /// through the public setter, breaks that pairing.
    /// </summary>
    public List<ItemData> ItemsData
    {
        get;
        set;
    }

    // ------------------------------------------------------------------------------------ //

    public ItemDataManager(Texts texts)
    {
        // Builds the item list first and only then marks starting items available, because the
        // availability loops look entries up in this list. texts is only handed to the upgradable
        // items.
        ItemsData = new List<ItemData>();

        // Enum values 0 to 33 are walked in order, so the position of each entry in ItemsData
        // follows enum order. SetItemsData depends on that order.
        int nTotalItems = (int)EMarketplaceItem.MAX;
        
        for (int i = 0; i < nTotalItems; i++)
        {
            EMarketplaceItem eItem = (EMarketplaceItem)i;
            EMarketplaceItemType eItemType = Marketplace.GetMarketplaceItemType(eItem);

            // Values whose type matches none of the four cases get no entry. ItemsData can
            // therefore hold fewer than MAX items, and an index into it need not equal the enum
            // value.
            switch (eItemType)
            {
                case EMarketplaceItemType.Building:
                case EMarketplaceItemType.Warrior:
                    // Buildings and warriors get UpgradableItemData, the only kind
                    // GetModifiedItemStat reads upgrade levels from. Enchantments and spells get
                    // SpellItemData, so their values pass through that method unchanged.
                    ItemsData.Add(new UpgradableItemData(texts, eItem));
                    break;

                case EMarketplaceItemType.Enchantment:
                case EMarketplaceItemType.Spell:
                    ItemsData.Add(new SpellItemData(eItem));
                    break;
            }
        }

        // Each default item must be one the loop above created. GetItemData returns null for any
        // other value, and setting Available on null throws NullReferenceException. Availability
        // is only switched on here; SetItemsData can later switch it off.
        foreach (EMarketplaceItem eItem in Global.Consts.Battle.Marketplace.OrderDefaultItems)
        {
            GetItemData(eItem).Available = true;
        }

        // Both sides' defaults are enabled in the same manager, so GetValidOrderItemArray and
        // GetValidChaosItemArray each start with their own side's list.
        foreach (EMarketplaceItem eItem in Global.Consts.Battle.Marketplace.ChaosDefaultItems)
        {
            GetItemData(eItem).Available = true;
        }
    }

    // ------------------------------------------------------------------------------------ //
    
    public ItemData GetItemData(EMarketplaceItem eMarketItem)
    {
        // Scans ItemsData in list order and returns the first entry whose MarketItem matches. Each
        // call costs up to one pass over the list, and each call of GetModifiedItemStat that is
        // not forwarded makes one such call.
        foreach (ItemData item in ItemsData)
        {
            if (item.MarketItem == eMarketItem)
            {
                return item;
            }
        }

        // Returns null for Unknown and for any value the constructor did not create. A caller that
        // dereferences the result must handle this case.
        return null;
    }

    // ------------------------------------------------------------------------------------ //

    public FixedPoint GetModifiedItemStat(FixedPoint fStatValue, EMarketplaceItem eMarketItem, EStatType eStat)
    {
        // Computes fStatValue × multiplier^level + add × level. The multiplier and add come from
        // the item's upgrade table for eStat, and the level depends on the side. Example: base
        // 100, multiplier 1.1, add 5 and level 2 give 100 × 1.21 + 10 = 131. Because the values
        // start at 1 and 0, any path that skips the upgrade block returns fStatValue unchanged.
        FixedPoint fMultiply = 1;
        FixedPoint fAdd = 0;
        ESide eItemSide = Marketplace.GetMarketplaceItemSide(eMarketItem);

        // The network manager answers for items of the other side. Inside that call
        // ms_ePlayersSide equals the item's side, so the nested call takes its own stat.Level
        // branch and cannot forward again.
        if ((eItemSide != ms_ePlayersSide) && (NetworkItemManager != null))
        {
            // The side is swapped in the static field rather than passed as an argument, because
            // the nested method reads only the static field.
            ESide ePlayersSide = ms_ePlayersSide;
            ms_ePlayersSide = eItemSide;

            FixedPoint fResult = NetworkItemManager.GetModifiedItemStat(fStatValue, eMarketItem, eStat);

            // Puts the shared side back before returning, so later queries on this manager use the
            // original side again.
            ms_ePlayersSide = ePlayersSide;

            return fResult;
        }

        // The as cast yields null both for SpellItemData entries and for items missing from the
        // list. Both cases fall through and return the base value.
        UpgradableItemData upgradableItem = GetItemData(eMarketItem) as UpgradableItemData;
        
        if (upgradableItem != null)
        {
            UpgradableItemData.Stat stat = upgradableItem.GetStat(eStat);
            // Gives the index into the parallel StatMultipliers and StatAdds arrays for this stat.
            // It is read before the null check but used only after it.
            int nUpgradeIndex = upgradableItem.Upgrades.GetStatNum(eStat);

            // An item with no stat entry for eStat keeps multiplier 1 and add 0, so its base value
            // comes back unchanged.
            if (stat != null)
            {
				int nLevel = 0;
				
				// The supercharged check comes first, so level 5 overrides both the bought level
				// and ms_nAIShopLevel.
				if(eMarketItem == ms_eSuperchargedItem)
				{
					nLevel = 5;
				}
				else
				{
					// The other-side branch here only runs when NetworkItemManager is null,
					// because otherwise the method returned above.
					nLevel = (eItemSide == ms_ePlayersSide) ? (stat.Level) : ms_nAIShopLevel;
				}
                
                // The multiplier compounds per level while the add grows linearly. With multiplier
                // 1.2 and add 3 at level 3, fMultiply is 1.728 and fAdd is 9.
                fMultiply = MathFixed.Pow(upgradableItem.Upgrades.StatMultipliers[nUpgradeIndex], nLevel);
                fAdd = upgradableItem.Upgrades.StatAdds[nUpgradeIndex] * nLevel;
            }
        }

        // The multiply happens before the add, so the add term is never scaled by the multiplier.
        return (fStatValue * fMultiply) + fAdd;
    }

    // ------------------------------------------------------------------------------------ //
    
    public EMarketplaceItem[] GetValidOrderItemArray()
    {
        // Collects available Order-side items in ItemsData order, which is enum order. The array
        // is empty when none are available.
        List<EMarketplaceItem> orderItems = new List<EMarketplaceItem>();

        foreach (ItemData itemData in ItemsData)
        {
            if (itemData.Available && 
                Marketplace.GetMarketplaceItemSide(itemData.MarketItem) == ESide.Order)
            {
                orderItems.Add(itemData.MarketItem);
            }
        }

        return orderItems.ToArray();
    }

    // ------------------------------------------------------------------------------------ //
    
    public EMarketplaceItem[] GetValidChaosItemArray()
    {
        // Mirrors the Order version using ESide.Chaos. Items of any other side appear in neither
        // array.
        List<EMarketplaceItem> chaosItems = new List<EMarketplaceItem>();

        foreach (ItemData itemData in ItemsData)
        {
            if (itemData.Available &&
                Marketplace.GetMarketplaceItemSide(itemData.MarketItem) == ESide.Chaos)
            {
                chaosItems.Add(itemData.MarketItem);
            }
        }

        return chaosItems.ToArray();
    }

    // ------------------------------------------------------------------------------------ //

    public string GetDataString()
    {
        // Writes one line per item: '|', the enum name, '?', availability as 1 or 0, then the
        // item's own data string and a newline. It ends with '=' and an MD5 of everything before
        // it. SetItemsData reads this layout back.
        string str = String.Empty;

        foreach (ItemData itemData in ItemsData)
        {
            str += "|";
            str += itemData.MarketItem;
            str += "?";
            // The int from the conditional is appended as the single digit 1 or 0. SetItemsData
            // reads it back as a one-character substring.
            str += (itemData.Available) ? (1) : (0);
            
            // No separator follows the availability digit, so SetItemsData treats everything after
            // that digit as the item's own data.
            str += itemData.GetDataString();

            str += "\n";
        }

        // The checksum covers only the body built so far, so it must be computed before the '='
        // suffix is appended.
        str += "=" + Global.Helper.GetMd5Sum(str);

        return str;
       
    }

    // ------------------------------------------------------------------------------------ //

    public void SetItemsData(string strDatasString)
    {
        // Restores availability and item data from text produced by GetDataString. Entries are
        // matched by position first and name second, so the text and ItemsData must list items in
        // the same order.
        string strInData;

        // On a failed check the method returns before touching any item, so the previous
        // availability and data stay in place.
        if(Global.Helper.FailedChecksumCheck(strDatasString, out strInData))
            return;

        // Each entry starts with '|', so element 0 holds whatever precedes the first entry and
        // item i is at element i + 1.
        string[] itemDataStrings = strInData.Split('|');

        // The loop runs over ItemsData.Count, not the split length, so the text must hold at least
        // as many entries as the list. With fewer entries, itemDataStrings[i + 1] throws
        // IndexOutOfRangeException.
        for (int i = 0; i < ItemsData.Count; i++)
        {
            // Finds the position of the availability digit, just after the last '?'. Example: in
            // 'Building_Castle?1xyz' the last '?' is at index 15, so nSeparator is 16. Because the
            // last '?' is used, the item's own data must not contain a '?'.
            int nSeparator = itemDataStrings[i + 1].LastIndexOf('?') + 1;
            // Takes the text before the '?', which is 'Building_Castle' in the example. A segment
            // with no '?' gives nSeparator 0 and a length of -1, and Substring then throws
            // ArgumentOutOfRangeException.
            string strItemData = itemDataStrings[i+1].Substring(0, nSeparator -1);

            // If the name differs from the entry at the same index, that item is left untouched
            // and no error is raised.
            if (ItemsData[i].MarketItem.ToString() == strItemData)
            {
                // Reads the one character at the digit position, '1' in the example. Any character
                // other than '1' counts as unavailable.
                string strAvailable = itemDataStrings[i + 1].Substring(nSeparator, 1);
                ItemsData[i].Available = (strAvailable == "1");

                // Takes everything after the digit: 'xyz' in the example, a length of 20 minus 17.
                // It is passed unchanged to the item's own parser.
                string strItemDataString = itemDataStrings[i + 1].Substring(nSeparator + 1, itemDataStrings[i + 1].Length - (nSeparator + 1));
                ItemsData[i].SetItemData(strItemDataString);
            }
        }
    }

    // ------------------------------------------------------------------------------------ //
    
	public FixedPoint GetLevelObjHealth(ELevelObj eLevelObj)
	{
		// Base hit points come from the tuning constants, with Default for any object not listed,
		// such as BuildingPlace.
		FixedPoint hp;
		switch(eLevelObj)
		{
			case ELevelObj.MainCamp: 	hp = Global.Consts.Battle.LevelObjs.HP.MainCamp; break;
			case ELevelObj.SlavesCage: 	hp = Global.Consts.Battle.LevelObjs.HP.SlavesCage; break;
            case ELevelObj.Slaughterhouse: hp = Global.Consts.Battle.LevelObjs.HP.Slaughterhouse; break;
            case ELevelObj.ScoutTower: 	hp = Global.Consts.Battle.LevelObjs.HP.ScoutTower; break;
            case ELevelObj.PoisonTower: hp = Global.Consts.Battle.LevelObjs.HP.PoisonTower; break;
			case ELevelObj.Castle: 		hp = Global.Consts.Battle.LevelObjs.HP.Castle; break;
			case ELevelObj.Cottage: 	hp = Global.Consts.Battle.LevelObjs.HP.Cottage; break;
			case ELevelObj.Temple: 		hp = Global.Consts.Battle.LevelObjs.HP.Temple; break;
			case ELevelObj.GuardTower: 	hp = Global.Consts.Battle.LevelObjs.HP.GuardTower; break;
			case ELevelObj.CannonTower: hp = Global.Consts.Battle.LevelObjs.HP.CannonTower; break;
			case ELevelObj.Prop: 		hp = Global.Consts.Battle.LevelObjs.HP.Prop; break;
			default: 					hp = Global.Consts.Battle.LevelObjs.HP.Default; break;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eLevelObj);
		// Only objects that map to a marketplace item are upgraded through the BuildingHealth
		// stat. The rest return the raw constant.
		if(marketplaceItem != EMarketplaceItem.Unknown)
		{
			return GetModifiedItemStat(hp, marketplaceItem, EStatType.BuildingHealth);
		}

		return hp;
	}

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetBuildingProductionQuantity(ELevelObj eLevelObj)
    {
        // Objects not listed keep 0. That base still goes through GetModifiedItemStat when the
        // object has an item, so a nonzero add can make the result positive: 0 × multiplier + add
        // 2 × level 3 = 6.
        FixedPoint fQuantity = 0.0f;

        switch (eLevelObj)
        {
            case ELevelObj.MainCamp: fQuantity = Global.Consts.Battle.LevelObjs.Production.ChaosFood.MainCamp; break;
            case ELevelObj.SlavesCage: fQuantity = Global.Consts.Battle.LevelObjs.Production.Rage.SlavesCageNoPrisoner; break;
            case ELevelObj.Slaughterhouse: fQuantity = Global.Consts.Battle.LevelObjs.Production.ChaosFood.Slaughterhouse; break;
            case ELevelObj.Castle: fQuantity = Global.Consts.Battle.LevelObjs.Production.OrderFood.Castle; break;
            case ELevelObj.Cottage: fQuantity = Global.Consts.Battle.LevelObjs.Production.OrderFood.Cottage; break;
            case ELevelObj.Temple: fQuantity = Global.Consts.Battle.LevelObjs.Production.Faith.Temple; break;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if(marketplaceItem != EMarketplaceItem.Unknown)
		
		{
			return GetModifiedItemStat(fQuantity, marketplaceItem, EStatType.ProductionQuantity);
		}

		return fQuantity;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetBuildingProductionSpeed(ELevelObj eLevelObj)
    {
        // Reads the production time per object from the constants and upgrades it with the
        // ProductionSpeed stat. Objects without a case keep a base of 0.
        FixedPoint nProductionSpeed = 0.0f;

        switch (eLevelObj)
        {
            case ELevelObj.MainCamp: nProductionSpeed = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.MainCamp; break;
            case ELevelObj.Castle: nProductionSpeed = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Castle; break;
            case ELevelObj.SlavesCage: nProductionSpeed = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.SlavesCage; break;
            case ELevelObj.Slaughterhouse: nProductionSpeed = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Slaughterhouse; break;
            case ELevelObj.Cottage: nProductionSpeed = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Cottage; break;
            case ELevelObj.Temple: nProductionSpeed = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Temple; break;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if(marketplaceItem != EMarketplaceItem.Unknown)
		{
			return GetModifiedItemStat(nProductionSpeed, marketplaceItem, EStatType.ProductionSpeed);
		}

		return nProductionSpeed;
    }

    // ------------------------------------------------------------------------------------ //
    
    public int GetBuildingCost(ELevelObj eLevelObj)
    {
        // The integer price is widened to FixedPoint for the Price stat and rounded back with
        // RoundToInt. Example: cost 100, multiplier 0.9, add 0 and level 2 give 81.
        int nCost = 0;

        switch (eLevelObj)
        {
            case ELevelObj.MainCamp: nCost = Global.Consts.Battle.LevelObjs.Cost.MainCamp; break;
            case ELevelObj.SlavesCage:  nCost = Global.Consts.Battle.LevelObjs.Cost.SlavesCage; break;
            case ELevelObj.Slaughterhouse: nCost = Global.Consts.Battle.LevelObjs.Cost.Slaughterhouse; break;
            case ELevelObj.ScoutTower: nCost = Global.Consts.Battle.LevelObjs.Cost.ScoutTower; break;
            case ELevelObj.PoisonTower: nCost = Global.Consts.Battle.LevelObjs.Cost.PoisonTower; break;
            case ELevelObj.Castle: nCost = Global.Consts.Battle.LevelObjs.Cost.Castle; break;
            case ELevelObj.Cottage: nCost = Global.Consts.Battle.LevelObjs.Cost.Cottage; break;
            case ELevelObj.Temple: nCost = Global.Consts.Battle.LevelObjs.Cost.Temple; break;
            case ELevelObj.GuardTower: nCost = Global.Consts.Battle.LevelObjs.Cost.GuardTower; break;
            case ELevelObj.CannonTower: nCost = Global.Consts.Battle.LevelObjs.Cost.CannonTower; break;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if(marketplaceItem != EMarketplaceItem.Unknown)
		{
			return MathFixed.RoundToInt(GetModifiedItemStat(nCost, marketplaceItem, EStatType.Price));
   		}

		return nCost;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetBuildingReloadTime(ELevelObj eLevelObj)
    {
        // Returned without any upgrade step, unlike damage and range. Objects without a case get
        // 0.
        FixedPoint nReloadTime = 0;
        
        switch (eLevelObj)
        {
            case ELevelObj.Castle: nReloadTime = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.Castle; break;
            case ELevelObj.GuardTower: nReloadTime = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.GuardTower; break;
            case ELevelObj.CannonTower: nReloadTime = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.CannonTower; break;
            case ELevelObj.MainCamp: nReloadTime = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.MainCamp; break;
            case ELevelObj.ScoutTower: nReloadTime = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.ScoutTower; break;
            case ELevelObj.PoisonTower: nReloadTime = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.PoisonTower; break;
        }

        return nReloadTime;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetBuildingDamageMin(ELevelObj eLevelObj)
    {
        // Minimum and maximum damage both use the TowersDamage stat, so the same multiplier and
        // add apply to both ends of the range.
        FixedPoint nDamageMin = 0;

        switch (eLevelObj)
        {
            case ELevelObj.Castle: nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.CastleMin; break;
            case ELevelObj.GuardTower: nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.GuardTowerMin; break;
            case ELevelObj.CannonTower: nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.CannonTowerMin; break;
            case ELevelObj.MainCamp: nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.MainCampMin; break;
            case ELevelObj.ScoutTower: nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.ScoutTowerMin; break;
            case ELevelObj.PoisonTower: nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.PoisonTowerMin; break;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if(marketplaceItem != EMarketplaceItem.Unknown)
		{
			return GetModifiedItemStat(nDamageMin, marketplaceItem, EStatType.TowersDamage);
		}
		
		return nDamageMin;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetBuildingDamageMax(ELevelObj eLevelObj)
    {
        // Uses the same upgrade as the minimum, so an add term raises both ends by the same amount
        // and keeps the gap scaled only by the multiplier.
        FixedPoint nDamageMax = 0;
        
        switch (eLevelObj)
        {
            case ELevelObj.Castle: nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.CastleMax; break;
            case ELevelObj.GuardTower: nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.GuardTowerMax; break;
            case ELevelObj.CannonTower: nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.CannonTowerMax; break;
            case ELevelObj.MainCamp: nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.MainCampMax; break;
            case ELevelObj.ScoutTower: nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.ScoutTowerMax; break;
            case ELevelObj.PoisonTower: nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.PoisonTowerMax; break;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if(marketplaceItem != EMarketplaceItem.Unknown)
		{
			return GetModifiedItemStat(nDamageMax, marketplaceItem, EStatType.TowersDamage);
		}

		return nDamageMax;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetBuildingFiringRange(ELevelObj eLevelObj)
    {
        // The explicit default case is needed because the variable has no initializer and must be
        // definitely assigned. Unlisted objects then enter the FiringRange upgrade with a base of
        // 0.
        FixedPoint nFiringRange;
        
        switch (eLevelObj)
        {
            case ELevelObj.Castle: nFiringRange = Global.Consts.Battle.LevelObjs.Weapons.Range.Castle; break;
            case ELevelObj.GuardTower: nFiringRange = Global.Consts.Battle.LevelObjs.Weapons.Range.GuardTower; break;
            case ELevelObj.CannonTower: nFiringRange = Global.Consts.Battle.LevelObjs.Weapons.Range.CannonTower; break;
            case ELevelObj.MainCamp: nFiringRange = Global.Consts.Battle.LevelObjs.Weapons.Range.MainCamp; break;
            case ELevelObj.ScoutTower: nFiringRange = Global.Consts.Battle.LevelObjs.Weapons.Range.ScoutTower; break;
            case ELevelObj.PoisonTower: nFiringRange = Global.Consts.Battle.LevelObjs.Weapons.Range.PoisonTower; break;
		 	default: nFiringRange = 0; break;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if(marketplaceItem != EMarketplaceItem.Unknown)
		{
			return GetModifiedItemStat(nFiringRange, marketplaceItem, EStatType.FiringRange);
		}

		return nFiringRange;
    }

    // ------------------------------------------------------------------------------------ //
    
    public static FixedPoint GetWarriorResurrectTime(EWarrior eWarrior)
    {
        // Static and not upgraded. Warriors without a case, ChiefPaladin and SuperMutant among
        // them, get 1.0.
        switch (eWarrior)
        {
            case EWarrior.Mercenary: return Global.Consts.Battle.Warriors.ResurrectTime.Mercenary;
            case EWarrior.Knight: return Global.Consts.Battle.Warriors.ResurrectTime.Knight;
            case EWarrior.Paladin: return Global.Consts.Battle.Warriors.ResurrectTime.Paladin;
            case EWarrior.Goblin: return Global.Consts.Battle.Warriors.ResurrectTime.Goblin;
            case EWarrior.Orc: return Global.Consts.Battle.Warriors.ResurrectTime.Orc;
            case EWarrior.Mutant: return Global.Consts.Battle.Warriors.ResurrectTime.Mutant;
        }

        return 1.0f;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetWarriorHealth(EWarrior eWarrior, int nLevel)
    {
        // The upgraded base health is scaled by HealthMaxMult^nLevel, where nLevel is the level
        // index that GetWarriorData passes as Level - 1. Example: an upgraded base of 200 with
        // multiplier 1.2 and nLevel 2 gives 200 × 1.44 = 288.
        FixedPoint nWarriorHealth = 0;

        switch (eWarrior)
        {
            case EWarrior.Mercenary: nWarriorHealth = Global.Consts.Battle.Warriors.HP.Mercenary; break;
            case EWarrior.Knight: nWarriorHealth = Global.Consts.Battle.Warriors.HP.Knight; break;
            case EWarrior.Paladin: nWarriorHealth = Global.Consts.Battle.Warriors.HP.Paladin; break;
            case EWarrior.ChiefPaladin: nWarriorHealth = Global.Consts.Battle.Warriors.HP.ChiefPaladin; break;
            case EWarrior.Goblin: nWarriorHealth = Global.Consts.Battle.Warriors.HP.Goblin; break;
            case EWarrior.Orc: nWarriorHealth = Global.Consts.Battle.Warriors.HP.Orc; break;
            case EWarrior.Mutant: nWarriorHealth = Global.Consts.Battle.Warriors.HP.Mutant; break;
            case EWarrior.SuperMutant: nWarriorHealth = Global.Consts.Battle.Warriors.HP.SuperMutant; break;
        }

        var marketplaceItem = Marketplace.GetMarketplaceItem(eWarrior);
        if (marketplaceItem != EMarketplaceItem.Unknown)
        {
            nWarriorHealth = GetModifiedItemStat(nWarriorHealth, marketplaceItem, EStatType.WarriorHealth);
        }

        // Level scaling is applied after the upgrade step, so any upgrade add is scaled by the
        // level factor too.
        return nWarriorHealth * MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.HealthMaxMult, nLevel);
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetWarriorDamageMin(EWarrior eWarrior)
    {
        FixedPoint nWarriorDamageMin;

        switch (eWarrior)
        {
            case EWarrior.Mercenary: nWarriorDamageMin = Global.Consts.Battle.Warriors.Weapons.Damage.MercenaryMin; break;
            case EWarrior.Knight: nWarriorDamageMin = Global.Consts.Battle.Warriors.Weapons.Damage.KnightMin; break;
            case EWarrior.Paladin: nWarriorDamageMin = Global.Consts.Battle.Warriors.Weapons.Damage.PaladinMin; break;
            case EWarrior.ChiefPaladin: nWarriorDamageMin = Global.Consts.Battle.Warriors.Weapons.Damage.ChiefPaladinMin; break;
            case EWarrior.Goblin: nWarriorDamageMin = Global.Consts.Battle.Warriors.Weapons.Damage.GoblinMin; break;
            case EWarrior.Orc: nWarriorDamageMin = Global.Consts.Battle.Warriors.Weapons.Damage.OrcMin; break;
            case EWarrior.Mutant: nWarriorDamageMin = Global.Consts.Battle.Warriors.Weapons.Damage.MutantMin; break;
            case EWarrior.SuperMutant: nWarriorDamageMin = Global.Consts.Battle.Warriors.Weapons.Damage.SuperMutantMin; break;
            // Unknown warriors return 0 at once, skipping the upgrade step, so no add term can
            // make their damage positive.
            default: return 0;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eWarrior);
		if(marketplaceItem != EMarketplaceItem.Unknown)
		{
			return GetModifiedItemStat(nWarriorDamageMin, marketplaceItem, EStatType.WarriorsDamage);
		}

		return nWarriorDamageMin;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetWarriorDamageMax(EWarrior eWarrior)
    {
        FixedPoint nWarriorDamageMax;
        
        switch (eWarrior)
        {
            case EWarrior.Mercenary: nWarriorDamageMax = Global.Consts.Battle.Warriors.Weapons.Damage.MercenaryMax; break;
            case EWarrior.Knight: nWarriorDamageMax = Global.Consts.Battle.Warriors.Weapons.Damage.KnightMax; break;
            case EWarrior.Paladin: nWarriorDamageMax = Global.Consts.Battle.Warriors.Weapons.Damage.PaladinMax; break;
            case EWarrior.ChiefPaladin: nWarriorDamageMax = Global.Consts.Battle.Warriors.Weapons.Damage.ChiefPaladinMax; break;
            case EWarrior.Goblin: nWarriorDamageMax = Global.Consts.Battle.Warriors.Weapons.Damage.GoblinMax; break;
            case EWarrior.Orc: nWarriorDamageMax = Global.Consts.Battle.Warriors.Weapons.Damage.OrcMax; break;
            case EWarrior.Mutant: nWarriorDamageMax = Global.Consts.Battle.Warriors.Weapons.Damage.MutantMax; break;
            case EWarrior.SuperMutant: nWarriorDamageMax = Global.Consts.Battle.Warriors.Weapons.Damage.SuperMutantMax; break;
            // Matches the minimum: unknown warriors return 0 before any upgrade, and known ones
            // use the WarriorsDamage stat.
            default: return 0;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eWarrior);
		if(marketplaceItem != EMarketplaceItem.Unknown)
		{
			return GetModifiedItemStat(nWarriorDamageMax, marketplaceItem, EStatType.WarriorsDamage);
		}
		
		return nWarriorDamageMax;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetWarriorSpeed(EWarrior eWarrior)
    {
        // Movement speed is upgraded with WarriorSpeed. An unlisted warrior keeps a base of 0,
        // which can still gain an add term.
        FixedPoint nWarriorSpeed = 0.0f;
        
        switch (eWarrior)
        {
            case EWarrior.Knight: nWarriorSpeed = Global.Consts.Battle.Warriors.Speed.Knight; break;
            case EWarrior.Mercenary: nWarriorSpeed = Global.Consts.Battle.Warriors.Speed.Mercenary; break;
            case EWarrior.Paladin: nWarriorSpeed = Global.Consts.Battle.Warriors.Speed.Paladin; break;
            case EWarrior.ChiefPaladin: nWarriorSpeed = Global.Consts.Battle.Warriors.Speed.ChiefPaladin; break;
            case EWarrior.Orc: nWarriorSpeed = Global.Consts.Battle.Warriors.Speed.Orc; break;
            case EWarrior.Goblin: nWarriorSpeed = Global.Consts.Battle.Warriors.Speed.Goblin; break;
            case EWarrior.Mutant: nWarriorSpeed = Global.Consts.Battle.Warriors.Speed.Mutant; break;
            case EWarrior.SuperMutant: nWarriorSpeed = Global.Consts.Battle.Warriors.Speed.SuperMutant; break;
        }

		var marketplaceItem = Marketplace.GetMarketplaceItem(eWarrior);
		if(marketplaceItem != EMarketplaceItem.Unknown)
		{
			return GetModifiedItemStat(nWarriorSpeed, marketplaceItem, EStatType.WarriorSpeed);
		}
    
		return nWarriorSpeed;
    }

    // ------------------------------------------------------------------------------------ //
    
    public int GetWarriorCost(EMarketplaceItem eMarketItem)
    {
        // Looks up cost by marketplace item rather than by EWarrior, so callers pass items such as
        // Warrior_Knight.
        int nWarriorCost = 0;

        switch (eMarketItem)
        {
            case EMarketplaceItem.Warrior_Mercenary: nWarriorCost = Global.Consts.Battle.Warriors.Cost.Mercenary; break;
            case EMarketplaceItem.Warrior_Knight: nWarriorCost = Global.Consts.Battle.Warriors.Cost.Knight; break;
            case EMarketplaceItem.Warrior_Paladin: nWarriorCost = Global.Consts.Battle.Warriors.Cost.Paladin; break;
            case EMarketplaceItem.Warrior_ChiefPaladin: nWarriorCost = Global.Consts.Battle.Warriors.Cost.ChiefPaladin; break;
            case EMarketplaceItem.Warrior_Goblin: nWarriorCost = Global.Consts.Battle.Warriors.Cost.Goblin; break;
            case EMarketplaceItem.Warrior_Orc: nWarriorCost = Global.Consts.Battle.Warriors.Cost.Orc; break;
            case EMarketplaceItem.Warrior_Mutant: nWarriorCost = Global.Consts.Battle.Warriors.Cost.Mutant; break;
            case EMarketplaceItem.Warrior_SuperMutant: nWarriorCost = Global.Consts.Battle.Warriors.Cost.SuperMutant; break;
        }

        // The guard tests eMarketItem itself, so every item except Unknown passes through
        // GetModifiedItemStat with the Price stat. That includes items whose base stayed 0 above.
        if (eMarketItem != EMarketplaceItem.Unknown)
        {
            return MathFixed.RoundToInt(GetModifiedItemStat(nWarriorCost, eMarketItem, EStatType.Price));
        }

        return nWarriorCost;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetEnchantmentDuration(EEnchantment eEnchantment)
    {
        // Enchantment duration and area come straight from the constants with no upgrade step.
        // Unlisted values give 0.
        FixedPoint nEnchantmentDuration = 0.0f;
        
        switch (eEnchantment)
        {
            case EEnchantment.Armour: nEnchantmentDuration = Global.Consts.Battle.Enchantments.Duration.Armour; break;
            case EEnchantment.Repair: nEnchantmentDuration = Global.Consts.Battle.Enchantments.Duration.Repair; break;
            case EEnchantment.Explosives: nEnchantmentDuration = Global.Consts.Battle.Enchantments.Duration.Explosives; break;
            case EEnchantment.DoubleEffort: nEnchantmentDuration = Global.Consts.Battle.Enchantments.Duration.DoubleEffort; break;
            case EEnchantment.PatchUp: nEnchantmentDuration = Global.Consts.Battle.Enchantments.Duration.PatchUp; break;
            case EEnchantment.Fear: nEnchantmentDuration = Global.Consts.Battle.Enchantments.Duration.Fear; break;
            case EEnchantment.Overwork: nEnchantmentDuration = Global.Consts.Battle.Enchantments.Duration.Overwork; break;
            case EEnchantment.Spikes: nEnchantmentDuration = Global.Consts.Battle.Enchantments.Duration.Spikes; break;
        }
        
        return nEnchantmentDuration;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetEnchantmentArea(EEnchantment eEnchantment)
    {
        FixedPoint nEnchantmentArea = 0.0f;
        
        switch (eEnchantment)
        {
            case EEnchantment.Armour: nEnchantmentArea = Global.Consts.Battle.Enchantments.Range.Armour; break;
            case EEnchantment.Repair: nEnchantmentArea = Global.Consts.Battle.Enchantments.Range.Repair; break;
            case EEnchantment.Explosives: nEnchantmentArea = Global.Consts.Battle.Enchantments.Range.Explosives; break;
            case EEnchantment.DoubleEffort: nEnchantmentArea = Global.Consts.Battle.Enchantments.Range.DoubleEffort; break;
            case EEnchantment.PatchUp: nEnchantmentArea = Global.Consts.Battle.Enchantments.Range.PatchUp; break;
            case EEnchantment.Fear: nEnchantmentArea = Global.Consts.Battle.Enchantments.Range.Fear; break;
            case EEnchantment.Overwork: nEnchantmentArea = Global.Consts.Battle.Enchantments.Range.Overwork; break;
            case EEnchantment.Spikes: nEnchantmentArea = Global.Consts.Battle.Enchantments.Range.Spikes; break;
        }
        
        return nEnchantmentArea;
    }

    public FixedPoint GetEnchantmentEffect(EEnchantment eEnchantment, FixedPoint fBaseEffect)
    {
        return fBaseEffect;
    }

    /// <summary>
    /// Integer enchantment cost with no upgrade. GetItemPriceForAI uses it as the AI's price for
    /// enchantments.
    /// </summary>
    public int GetEnchantmentCost(EMarketplaceItem eMarketItem)
    {
        int nEnchantmentCost = 0;

        switch (eMarketItem)
        {
            case EMarketplaceItem.Enchantment_Armour: nEnchantmentCost = Global.Consts.Battle.Enchantments.Cost.Armour; break;
            case EMarketplaceItem.Enchantment_Repair: nEnchantmentCost = Global.Consts.Battle.Enchantments.Cost.Repair; break;
            case EMarketplaceItem.Enchantment_Explosives: nEnchantmentCost = Global.Consts.Battle.Enchantments.Cost.Explosives; break;
            case EMarketplaceItem.Enchantment_Fear: nEnchantmentCost = Global.Consts.Battle.Enchantments.Cost.Fear; break;
            case EMarketplaceItem.Enchantment_Overwork: nEnchantmentCost = Global.Consts.Battle.Enchantments.Cost.Overwork; break;
            case EMarketplaceItem.Enchantment_PatchUp: nEnchantmentCost = Global.Consts.Battle.Enchantments.Cost.PatchUp; break;
            case EMarketplaceItem.Enchantment_DoubleEffort: nEnchantmentCost = Global.Consts.Battle.Enchantments.Cost.DoubleEffort; break;
            case EMarketplaceItem.Enchantment_Spikes: nEnchantmentCost = Global.Consts.Battle.Enchantments.Cost.Spikes; break;
        }
        
        return nEnchantmentCost;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetSpellDuration(ESpell eSpell)
    {
        // The spell duration and area lookups are plain reads of the constants with no upgrade.
        // Unlisted spells give 0.
        FixedPoint nDuration = 0;

        switch (eSpell)
        {
            case ESpell.Heal: nDuration = Global.Consts.Battle.Spells.Duration.Heal; break;
            case ESpell.Sprint: nDuration = Global.Consts.Battle.Spells.Duration.Sprint; break;
            case ESpell.Might: nDuration = Global.Consts.Battle.Spells.Duration.Might; break;
            case ESpell.Duplicate: nDuration = Global.Consts.Battle.Spells.Duration.Duplicate; break;
            case ESpell.Berserker: nDuration = Global.Consts.Battle.Spells.Duration.Berserker; break;
            case ESpell.StoneSkin: nDuration = Global.Consts.Battle.Spells.Duration.StoneSkin; break;
            case ESpell.Reanimate: nDuration = Global.Consts.Battle.Spells.Duration.Reanimate; break;
            case ESpell.Invisibility: nDuration = Global.Consts.Battle.Spells.Duration.Invisibility; break;
        }

        return nDuration;
    }

    public FixedPoint GetSpellArea(ESpell eSpell)
    {
        FixedPoint nArea = 0;

        switch (eSpell)
        {
            case ESpell.Heal: nArea = Global.Consts.Battle.Spells.Range.Heal; break;
            case ESpell.Sprint: nArea = Global.Consts.Battle.Spells.Range.Sprint; break;
            case ESpell.Might: nArea = Global.Consts.Battle.Spells.Range.Might; break;
            case ESpell.Duplicate: nArea = Global.Consts.Battle.Spells.Range.Duplicate; break;
            case ESpell.Berserker: nArea = Global.Consts.Battle.Spells.Range.Berserker; break;
            case ESpell.StoneSkin: nArea = Global.Consts.Battle.Spells.Range.StoneSkin; break;
            case ESpell.Reanimate: nArea = Global.Consts.Battle.Spells.Range.Reanimate; break;
            case ESpell.Invisibility: nArea = Global.Consts.Battle.Spells.Range.Invisibility; break;
        }

        return nArea;
    }

    /// <summary>
    /// Only Heal and Sprint have a base effect value; every other spell returns 0.
    /// </summary>
    public FixedPoint GetSpellBaseEffect(ESpell eSpell)
    {
        switch (eSpell)
        {
            case ESpell.Heal: return Global.Consts.Battle.Spells.Effect.Heal;
            case ESpell.Sprint: return Global.Consts.Battle.Spells.Effect.SprintRunSpeedMult;
        }

        return 0;
    }

    /// <summary>
    /// Spell cost is a FixedPoint, unlike the int costs of buildings, warriors and enchantments,
    /// and it gets no upgrade.
    /// </summary>
    public FixedPoint GetSpellCost(EMarketplaceItem eMarketItem)
    {
        FixedPoint nSpellCost;

        switch (eMarketItem)
        {
            case EMarketplaceItem.Spell_Heal: nSpellCost = Global.Consts.Battle.Spells.Cost.Heal; break;
            case EMarketplaceItem.Spell_Sprint: nSpellCost = Global.Consts.Battle.Spells.Cost.Sprint; break;
            case EMarketplaceItem.Spell_Might: nSpellCost = Global.Consts.Battle.Spells.Cost.Might; break;
            case EMarketplaceItem.Spell_Duplicate: nSpellCost = Global.Consts.Battle.Spells.Cost.Duplicate; break;
            case EMarketplaceItem.Spell_Berserker: nSpellCost = Global.Consts.Battle.Spells.Cost.Berserker; break;
            case EMarketplaceItem.Spell_StoneSkin: nSpellCost = Global.Consts.Battle.Spells.Cost.StoneSkin; break;
            case EMarketplaceItem.Spell_Reanimate: nSpellCost = Global.Consts.Battle.Spells.Cost.Reanimate; break;
            case EMarketplaceItem.Spell_Invisibility: nSpellCost = Global.Consts.Battle.Spells.Cost.Invisibility; break;
            default: nSpellCost = 0; break;
        }
        
        return nSpellCost;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetConstructionTime(ELevelObj eBuilding)
    {
        // Objects without a case, such as MainCamp and Castle, fall through to the Default build
        // time.
        switch (eBuilding)
        {
            case ELevelObj.BuildingPlace: return Global.Consts.Battle.LevelObjs.BuildTime.BuildingPlace;
            case ELevelObj.SlavesCage: return Global.Consts.Battle.LevelObjs.BuildTime.SlavesCage;
            case ELevelObj.Slaughterhouse: return Global.Consts.Battle.LevelObjs.BuildTime.Slaughterhouse;
            case ELevelObj.ScoutTower: return Global.Consts.Battle.LevelObjs.BuildTime.ScoutTower;
            case ELevelObj.PoisonTower: return Global.Consts.Battle.LevelObjs.BuildTime.PoisonTower;
            case ELevelObj.Cottage: return Global.Consts.Battle.LevelObjs.BuildTime.Cottage;
            case ELevelObj.Temple: return Global.Consts.Battle.LevelObjs.BuildTime.Temple;
            case ELevelObj.GuardTower: return Global.Consts.Battle.LevelObjs.BuildTime.GuardTower;
            case ELevelObj.CannonTower: return Global.Consts.Battle.LevelObjs.BuildTime.CanonTower;
        }

        return Global.Consts.Battle.LevelObjs.BuildTime.Default ;
    }

    // ------------------------------------------------------------------------------------ //

    public FixedPoint GetLevelObjHeight(ELevelObj eLevelObj)
    {
        // Every ELevelObj value gets a height; unlisted ones, including Prop, take Default.
        switch(eLevelObj)
        {
            case ELevelObj.BuildingPlace: 	return Global.Consts.Battle.LevelObjs.Height.BuildingPlace;
            case ELevelObj.MainCamp: 		return Global.Consts.Battle.LevelObjs.Height.MainCamp;
            case ELevelObj.SlavesCage: 	    return Global.Consts.Battle.LevelObjs.Height.SlavesCage;
            case ELevelObj.Slaughterhouse:  return Global.Consts.Battle.LevelObjs.Height.Slaughterhouse;
            case ELevelObj.ScoutTower: 	    return Global.Consts.Battle.LevelObjs.Height.ScoutTower;
            case ELevelObj.PoisonTower: 	return Global.Consts.Battle.LevelObjs.Height.PoisonTower;
            case ELevelObj.Castle: 			return Global.Consts.Battle.LevelObjs.Height.Castle;
            case ELevelObj.Cottage: 		return Global.Consts.Battle.LevelObjs.Height.Cottage;
            case ELevelObj.Temple: 			return Global.Consts.Battle.LevelObjs.Height.Temple;
            case ELevelObj.GuardTower: 		return Global.Consts.Battle.LevelObjs.Height.GuardTower;
            case ELevelObj.CannonTower: 	return Global.Consts.Battle.LevelObjs.Height.CannonTower;
            default: 						return Global.Consts.Battle.LevelObjs.Height.Default;
        }
    }

    // ------------------------------------------------------------------------------------ //
    
    public int GetLevelObjFaithOnDestruction(ELevelObj eLevelObj, int nLevel)
    {
        // Faith for destroying a Chaos object is the upgraded building cost × nLevel ×
        // OrderFaithOnDestructionCostMult, rounded. Example: cost 100, nLevel 2 and multiplier 0.5
        // give 100. MainCamp returns 0 before any lookup, and objects of Order or Unknown side
        // also give 0.
        if (eLevelObj == ELevelObj.MainCamp)
        {
            return 0;
        }

        int nFaithValue = 0;

        ESide eSide = GetLevelObjSide(eLevelObj);

        if (eSide == ESide.Chaos)
        {
            // The cost comes from GetBuildingCost, so the Price upgrade for the current static
            // side settings changes this reward as well.
            FixedPoint fCost = GetBuildingCost(eLevelObj) * nLevel;
            nFaithValue = MathFixed.RoundToInt(fCost * Global.Consts.Battle.LevelObjs.OrderFaithOnDestructionCostMult);
        }

        return nFaithValue;
    }

    public int GetLevelObjChaosFoodOnDestruction(ELevelObj eLevelObj, int nLevel)
    {
        // Mirrors the faith reward for Order objects, using FoodOnDestructionCostMult. Castle is
        // excluded up front, and Chaos or Unknown objects give 0.
        if (eLevelObj == ELevelObj.Castle)
        {
            return 0;
        }

        int nChaosFoodValue = 0;

        ESide eSide = GetLevelObjSide(eLevelObj);

        if (eSide == ESide.Order)
        {
            FixedPoint fCost = GetBuildingCost(eLevelObj) * nLevel;
            nChaosFoodValue = MathFixed.RoundToInt(fCost * Global.Consts.Battle.LevelObjs.FoodOnDestructionCostMult);
        }

        return nChaosFoodValue;
    }

    // ------------------------------------------------------------------------------------ //

    public FixedPoint GetWarriorDefaultHeight(EWarrior eWarrior)
    {
        // Height per warrior type; unknown values give 0.
        switch (eWarrior)
        {
            case EWarrior.Mercenary: return Global.Consts.Battle.Warriors.Height.Mercenary;
            case EWarrior.Knight: return Global.Consts.Battle.Warriors.Height.Knight;
            case EWarrior.Paladin: return Global.Consts.Battle.Warriors.Height.Paladin;
            case EWarrior.ChiefPaladin: return Global.Consts.Battle.Warriors.Height.ChiefPaladin;
            case EWarrior.Goblin: return Global.Consts.Battle.Warriors.Height.Goblin;
            case EWarrior.Orc: return Global.Consts.Battle.Warriors.Height.Orc;
            case EWarrior.Mutant: return Global.Consts.Battle.Warriors.Height.Mutant;
            case EWarrior.SuperMutant: return Global.Consts.Battle.Warriors.Height.SuperMutant;
        }

        return 0;
    }

    // ------------------------------------------------------------------------------------ //

    public static FixedPoint GetProjectileSpeed(ELevelObj eLevelObj)
    {
        // Static projectile speed for the six objects that have weapon constants; any other object
        // gets 0.
        switch (eLevelObj)
        {
            case ELevelObj.Castle: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.Castle;
            case ELevelObj.GuardTower: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.GuardTower;
            case ELevelObj.CannonTower: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.CannonTower;
            case ELevelObj.MainCamp: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.MainCamp;
            case ELevelObj.ScoutTower: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.ScoutTower;
            case ELevelObj.PoisonTower: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.PoisonTower;
        }

        return 0.0f;
    }

    // ------------------------------------------------------------------------------------ //

    public static FixedPoint GetWarriorMass(EWarrior eWarrior)
    {
        // Static mass lookup with no upgrade; unknown warriors return 0.
        FixedPoint nWarriorMass;

        switch (eWarrior)
        {
            case EWarrior.Knight: nWarriorMass = Global.Consts.Battle.Warriors.Mass.Knight; break;
            case EWarrior.Mercenary: nWarriorMass = Global.Consts.Battle.Warriors.Mass.Mercenary; break;
            case EWarrior.Paladin: nWarriorMass = Global.Consts.Battle.Warriors.Mass.Paladin; break;
            case EWarrior.ChiefPaladin: nWarriorMass = Global.Consts.Battle.Warriors.Mass.ChiefPaladin; break;
            case EWarrior.Orc: nWarriorMass = Global.Consts.Battle.Warriors.Mass.Orc; break;
            case EWarrior.Goblin: nWarriorMass = Global.Consts.Battle.Warriors.Mass.Goblin; break;
            case EWarrior.Mutant: nWarriorMass = Global.Consts.Battle.Warriors.Mass.Mutant; break;
            case EWarrior.SuperMutant: nWarriorMass = Global.Consts.Battle.Warriors.Mass.SuperMutant; break;
            default: return 0;
        }

        return nWarriorMass;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetWarriorNormalAttackDuration(EWarrior eWarrior, EAttackType eAttackType)
    {
        // Normal1 selects the first duration table, and every other attack type, Rare included,
        // selects the second.
        FixedPoint nDuration;

        switch (eWarrior)
        {
            case EWarrior.Knight:
                nDuration = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Knight :
                                                                   Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Knight;
                break;

            case EWarrior.Mercenary:
                nDuration = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Mercenary :
                                                                   Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Mercenary;
                break;

            case EWarrior.Paladin:
                nDuration = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Paladin :
                                                                   Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Paladin;
                break;

            case EWarrior.ChiefPaladin:
                nDuration = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.ChiefPaladin :
                                                                   Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.ChiefPaladin;
                break;

            case EWarrior.Orc:
                nDuration = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Orc :
                                                                   Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Orc;
                break;

            case EWarrior.Goblin:
                nDuration = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Goblin :
                                                                   Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Goblin;
                break;

            case EWarrior.Mutant:
                nDuration = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Mutant :
                                                                   Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Mutant;
                break;

            case EWarrior.SuperMutant:
                nDuration = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.SuperMutant :
                                                                   Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.SuperMutant;
                break;
            default: return 0;
        }

        return nDuration;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetWarriorRareAttackDuration(EWarrior eWarrior)
    {
        // Duration of the rare attack per warrior, with no upgrade; unknown warriors return 0.
        FixedPoint nDuration;

        switch (eWarrior)
        {
            case EWarrior.Knight: nDuration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Knight; break;
            case EWarrior.Mercenary: nDuration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mercenary; break;
            case EWarrior.Paladin: nDuration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Paladin; break;
            case EWarrior.ChiefPaladin: nDuration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.ChiefPaladin; break;
            case EWarrior.Orc: nDuration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Orc; break;
            case EWarrior.Goblin: nDuration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Goblin; break;
            case EWarrior.Mutant: nDuration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mutant; break;
            case EWarrior.SuperMutant: nDuration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.SuperMutant; break;
            default: return 0;
        }

        return nDuration;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetWarriorNormalHitAtPhase(EWarrior eWarrior, EAttackType eAttackType)
    {
        // Uses the same table choice as the durations: Normal1 reads the first hit-phase table,
        // and any other type reads the second.
        FixedPoint nHitAtPhase;

        switch (eWarrior)
        {
            case EWarrior.Knight:
                nHitAtPhase = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Knight :
                                                                     Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Knight;
                break;

            case EWarrior.Mercenary:
                nHitAtPhase = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Mercenary :
                                                                     Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Mercenary;
                break;

            case EWarrior.Paladin:
                nHitAtPhase = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Paladin :
                                                                     Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Paladin;
                break;

            case EWarrior.ChiefPaladin:
                nHitAtPhase = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.ChiefPaladin :
                                                                     Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.ChiefPaladin;
                break;

            case EWarrior.Orc:
                nHitAtPhase = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Orc :
                                                                     Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Orc;
                break;

            case EWarrior.Goblin:
                nHitAtPhase = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Goblin :
                                                                     Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Goblin;
                break;

            case EWarrior.Mutant:
                nHitAtPhase = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Mutant :
                                                                     Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Mutant;
                break;

            case EWarrior.SuperMutant:
                nHitAtPhase = (eAttackType == EAttackType.Normal1) ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.SuperMutant :
                                                                     Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.SuperMutant;
                break;

            default: return 0;
        }

        return nHitAtPhase;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetWarriorSecondHitAtPhase(EWarrior eWarrior, EAttackType eAttackType)
    {
        // Phase of a second hit within one attack. Only Orc, Mutant and SuperMutant on Normal1,
        // Knight on Normal2 and Goblin on Rare have one, the same pairs for which
        // GetWarriorAttackCount returns 2. All other pairs return FixedPoint.MaxValue.
        FixedPoint nSecondHitMaxPhase = FixedPoint.MaxValue;

        switch (eAttackType)
        {
            case EAttackType.Normal1:
                switch (eWarrior)
                {
                    case EWarrior.Orc: nSecondHitMaxPhase = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Orc2; break;
                    case EWarrior.Mutant: nSecondHitMaxPhase = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Mutant2; break;
                    case EWarrior.SuperMutant: nSecondHitMaxPhase = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.SuperMutant2; break;
                }
                break;

            case EAttackType.Normal2:
                switch (eWarrior)
                {
                    case EWarrior.Knight: nSecondHitMaxPhase = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Knight2; break;
                }
                break;

            case EAttackType.Rare:
                switch (eWarrior)
                {
                    case EWarrior.Goblin: nSecondHitMaxPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Goblin2; break;
                }
                break;
        }

        return nSecondHitMaxPhase;
    }

    // ------------------------------------------------------------------------------------ //

    public int GetWarriorAttackCount(EWarrior eWarrior, EAttackType eAttackType)
    {
        // Hits per attack: 2 for the pairs that have a second hit phase, 1 for the other attacks
        // of known warriors, and 0 for unknown warriors.
        int nAttackCount = 0;

        switch (eWarrior)
        {
            case EWarrior.Mercenary:
            case EWarrior.Paladin:
            case EWarrior.ChiefPaladin:
                nAttackCount = 1;
                break;

            case EWarrior.Knight:
                nAttackCount = (eAttackType == EAttackType.Normal2) ? (2) : (1);
                break;

            case EWarrior.Orc:
            case EWarrior.Mutant:
            case EWarrior.SuperMutant:
                nAttackCount = (eAttackType == EAttackType.Normal1) ? (2) : (1);
                break;

            case EWarrior.Goblin:
                nAttackCount = (eAttackType == EAttackType.Rare) ? (2) : (1);
                break;
        }

        return nAttackCount;
    }

    // ------------------------------------------------------------------------------------ //
    
    public FixedPoint GetWarriorRareHitAtPhase(EWarrior eWarrior)
    {
        // Phase of the first hit in a rare attack; Goblin's second rare hit comes from
        // GetWarriorSecondHitAtPhase.
        FixedPoint nHitAtPhase;

        switch (eWarrior)
        {
            case EWarrior.Knight: nHitAtPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Knight; break;
            case EWarrior.Mercenary: nHitAtPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Mercenary; break;
            case EWarrior.Paladin: nHitAtPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Paladin; break;
            case EWarrior.ChiefPaladin: nHitAtPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.ChiefPaladin; break;
            case EWarrior.Orc: nHitAtPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Orc; break;
            case EWarrior.Goblin: nHitAtPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Goblin; break;
            case EWarrior.Mutant: nHitAtPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Mutant; break;
            case EWarrior.SuperMutant: nHitAtPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.SuperMutant; break;
            default: return 0;
        }

        return nHitAtPhase;
    }

    // ------------------------------------------------------------------------------------ //

    public static int GetWarriorLevelUpExperience(EWarrior eWarrior, int nLevel)
    {
        // Experience needed to level up is the base × ExperienceMaxMult^nLevel, rounded. Example:
        // base 100, multiplier 1.5 and nLevel 2 give 225. ChiefPaladin, SuperMutant and any other
        // unlisted warrior use the Default base.
        int nExperience;

        switch (eWarrior)
        {
            case EWarrior.Knight: nExperience = Global.Consts.Battle.Warriors.LevelUpExperience.Knight; break;
            case EWarrior.Mercenary: nExperience = Global.Consts.Battle.Warriors.LevelUpExperience.Mercenary; break;
            case EWarrior.Paladin: nExperience = Global.Consts.Battle.Warriors.LevelUpExperience.Paladin; break;
            case EWarrior.Orc: nExperience = Global.Consts.Battle.Warriors.LevelUpExperience.Orc; break;
            case EWarrior.Goblin: nExperience = Global.Consts.Battle.Warriors.LevelUpExperience.Goblin; break;
            case EWarrior.Mutant: nExperience = Global.Consts.Battle.Warriors.LevelUpExperience.Mutant; break;
            default: nExperience = Global.Consts.Battle.Warriors.LevelUpExperience.Default; break;
        }

        return MathFixed.RoundToInt(((FixedPoint)nExperience) * MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.ExperienceMaxMult, nLevel));;
    }

    /// <summary>
    /// Only the three Order warriors have their own value; every other warrior gets Default.
    /// </summary>
    public int GetWarriorChaosFoodOnKill(EWarrior eWarrior)
    {
        int nChaosFoodOnKill;

        switch (eWarrior)
        {
            case EWarrior.Mercenary: nChaosFoodOnKill = Global.Consts.Battle.Warriors.ChaosFoodOnKill.Mercenary; break;
			case EWarrior.Knight: nChaosFoodOnKill = Global.Consts.Battle.Warriors.ChaosFoodOnKill.Knight; break;
			case EWarrior.Paladin: nChaosFoodOnKill = Global.Consts.Battle.Warriors.ChaosFoodOnKill.Paladin; break;

            default: nChaosFoodOnKill = Global.Consts.Battle.Warriors.ChaosFoodOnKill.Default; break;
        }

        return nChaosFoodOnKill;
    }

	/// <summary>
	/// Goblin, Orc and Mutant have their own faith reward; every other warrior gets Default.
	/// </summary>
	public int GetWarriorFaithOnKill(EWarrior eWarrior)
	{
		int nFaithOnKill;
		
		switch (eWarrior)
		{
			case EWarrior.Goblin: nFaithOnKill = Global.Consts.Battle.Warriors.FaithOnKill.Goblin; break;
			case EWarrior.Orc: nFaithOnKill = Global.Consts.Battle.Warriors.FaithOnKill.Orc; break;
			case EWarrior.Mutant: nFaithOnKill = Global.Consts.Battle.Warriors.FaithOnKill.Mutant; break;
			default: nFaithOnKill = Global.Consts.Battle.Warriors.FaithOnKill.Default; break;
		}
		
		return nFaithOnKill;
	}

	/// <summary>
	/// Follows the same pattern as the faith reward, with its own values for Goblin, Orc and Mutant
	/// and Default for the rest.
	/// </summary>
	public int GetWarriorOrderFoodOnKill(EWarrior eWarrior, int nLevel)
	{
		int nOrderFoodOnKill;

		switch (eWarrior)
		{
			case EWarrior.Goblin: nOrderFoodOnKill = Global.Consts.Battle.Warriors.OrderFoodOnKill.Goblin; break;
			case EWarrior.Orc: nOrderFoodOnKill = Global.Consts.Battle.Warriors.OrderFoodOnKill.Orc; break;
			case EWarrior.Mutant: nOrderFoodOnKill = Global.Consts.Battle.Warriors.OrderFoodOnKill.Mutant; break;
			default: nOrderFoodOnKill = Global.Consts.Battle.Warriors.OrderFoodOnKill.Default; break;
		}

		return nOrderFoodOnKill;
	}

    // ------------------------------------------------------------------------------------ //
    
    public WarriorInBuilding GetWarriorData(EWarrior eWarrior, LevelObjModel home)
    {
        // Creates a fresh level 1 warrior record with no experience, full health, no poison and
        // custom multipliers of 1.
        WarriorInBuilding data = new WarriorInBuilding();
        
        data.Warrior = eWarrior;
        data.Level = 1;
        data.ExperienceNow = 0;
        data.ExperienceMax = ItemDataManager.GetWarriorLevelUpExperience(eWarrior, data.Level);
        // Passing Level - 1 gives exponent 0 in GetWarriorHealth, so health is the upgraded base
        // with no level scaling.
        data.HealthMax = GetWarriorHealth(eWarrior, data.Level - 1);
        data.HealthNow = data.HealthMax;
        
        data.Home = home;
        data.PoisonDamage = 0;
        data.Summoned = false;
        data.CustomDamageMult = 1;
        data.CustomHealthMult = 1;
        data.CustomScaleMult = 1;
        // Healing at home starts from the shared constant for all warriors, not from a per-type
        // value.
        data.HealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;

        return data;
    }

    /// <summary>
    /// Works like the level 1 overload but at nLevel. Experience and health both use exponent
    /// nLevel - 1, so nLevel 3 gives exponent 2 in each.
    /// </summary>
    public WarriorInBuilding GetWarriorData(EWarrior eWarrior, LevelObjModel home, int nLevel)
    {
        WarriorInBuilding data = new WarriorInBuilding();

        data.Warrior = eWarrior;
        data.Level = nLevel;
        data.ExperienceNow = 0;
        data.ExperienceMax = ItemDataManager.GetWarriorLevelUpExperience(eWarrior, data.Level - 1);
        data.HealthMax = GetWarriorHealth(eWarrior, data.Level - 1);
        data.HealthNow = data.HealthMax;

        data.Home = home;
        data.PoisonDamage = 0;
        data.Summoned = false;
        data.CustomDamageMult = 1;
        data.CustomHealthMult = 1;
        data.CustomScaleMult = 1;
        data.HealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;

        return data;
    }

    /// <summary>
    /// Works like the previous overload. With bAlmostLeveled, the warrior starts one point below
    /// its level-up threshold; for example, ExperienceMax 225 gives ExperienceNow 224.
    /// </summary>
    public WarriorInBuilding GetWarriorData(EWarrior eWarrior, LevelObjModel home, int nLevel, bool bAlmostLeveled)
    {
        WarriorInBuilding data = new WarriorInBuilding();

        data.Warrior = eWarrior;
        data.Level = nLevel;
        data.ExperienceNow = (bAlmostLeveled) ? (ItemDataManager.GetWarriorLevelUpExperience(eWarrior, data.Level - 1) - 1) : (0);
        data.ExperienceMax = ItemDataManager.GetWarriorLevelUpExperience(eWarrior, data.Level - 1);
        data.HealthMax = GetWarriorHealth(eWarrior, data.Level - 1);
        data.HealthNow = data.HealthMax;

        data.Home = home;
        data.PoisonDamage = 0;
        data.Summoned = false;
        data.CustomDamageMult = 1;
        data.CustomHealthMult = 1;
        data.CustomScaleMult = 1;
        data.HealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;

        return data;
    }

    /// <summary>
    /// Copies the current state of a live warrior, including damage taken and experience gained,
    /// instead of recomputing values from constants.
    /// </summary>
    public WarriorInBuilding GetWarriorData(WarriorModel warrior)
    {
        WarriorInBuilding data = new WarriorInBuilding();
        
        data.Warrior = warrior.Warrior;
        data.Level = warrior.Soul.Level;
        data.ExperienceNow = warrior.Soul.ExperienceNow;
        data.ExperienceMax = warrior.Soul.ExperienceMax;
        data.HealthMax = warrior.HealthMax;
        data.HealthNow = warrior.HealthNow;

        data.Home = warrior.Soul.Home;
        data.PoisonDamage = warrior.Soul.PoisonDamage;
        data.Summoned = warrior.Summoned;
        data.CustomDamageMult = (warrior.Soul == null) ? (1) : (warrior.Soul.CustomDamageMult);
        data.CustomHealthMult = (warrior.Soul == null) ? (1) : (warrior.Soul.CustomHealthMult);
        data.CustomScaleMult = (warrior.Soul == null) ? (1) : (warrior.Soul.CustomScaleMult);
        data.HealAtHome = (warrior.Soul == null) ? (Global.Consts.Battle.Warriors.AllWarriorsHealHP) : (warrior.Soul.HealAtHome);

        return data;
    }

    /// <summary>
    /// Returns the price the AI pays for eItem and writes the resource it pays in through
    /// reGameResource. Items without a case, spells among them, return 0 and leave reGameResource
    /// as the caller passed it.
    /// </summary>
    public int GetItemPriceForAI(EMarketplaceItem eItem, ref EBattleResource reGameResource)
    {
        int prize = 0;

        switch (eItem)
        {
            case EMarketplaceItem.Building_Castle:
            case EMarketplaceItem.Building_Cottage:
            case EMarketplaceItem.Building_Temple:
            case EMarketplaceItem.Building_GuardTower:
            case EMarketplaceItem.Building_CannonTower:
                // Building prices come from GetBuildingCost, so they include the Price upgrade for
                // the current static side settings.
                prize = GetBuildingCost(Marketplace.GetLevelObjType(eItem));
                reGameResource = EBattleResource.OrderFood;
                break;

            case EMarketplaceItem.Building_MainCamp:
            case EMarketplaceItem.Building_Butchery:
            case EMarketplaceItem.Building_Trap:
            case EMarketplaceItem.Building_ScoutTower:
            case EMarketplaceItem.Building_PoisonTower:
                prize = GetBuildingCost(Marketplace.GetLevelObjType(eItem));
                reGameResource = EBattleResource.ChaosFood;
                break;

            case EMarketplaceItem.Warrior_Goblin:
            case EMarketplaceItem.Warrior_Orc:
            case EMarketplaceItem.Warrior_Mutant:
                // Warrior prices go through GetWarriorCost and so carry the same Price upgrade as
                // player purchases.
                prize = GetWarriorCost(eItem);
                reGameResource = EBattleResource.ChaosFood;
                break;

            case EMarketplaceItem.Warrior_Mercenary:
            case EMarketplaceItem.Warrior_Knight:
            case EMarketplaceItem.Warrior_Paladin:
                prize = GetWarriorCost(eItem);
                reGameResource = EBattleResource.OrderFood;
                break;

            case EMarketplaceItem.Enchantment_Armour:
            case EMarketplaceItem.Enchantment_Repair:
            case EMarketplaceItem.Enchantment_Explosives:
            case EMarketplaceItem.Enchantment_DoubleEffort:
                // Order enchantments are paid in faith and Chaos enchantments, below, in rage,
                // matching the split in GetEnchantmentSide.
                prize = GetEnchantmentCost(eItem);
                reGameResource = EBattleResource.Faith;
                break;

            case EMarketplaceItem.Enchantment_PatchUp:
            case EMarketplaceItem.Enchantment_Fear:
            case EMarketplaceItem.Enchantment_Overwork:
            case EMarketplaceItem.Enchantment_Spikes:
                prize = GetEnchantmentCost(eItem);
                reGameResource = EBattleResource.Rage;
                break;
        }

        return prize;
    }
    
    // ------------------------------------------------------------------------------------ //

    public static ESide GetWarriorSide(EWarrior eWarrior)
    {
        // Maps each of the eight warrior types to a side; any other value gives ESide.Unknown.
        switch (eWarrior)
        {
            case EWarrior.Mercenary:
            case EWarrior.Knight:
            case EWarrior.Paladin:
            case EWarrior.ChiefPaladin:
                return ESide.Order;

            case EWarrior.Goblin:
            case EWarrior.Orc:
            case EWarrior.Mutant:
            case EWarrior.SuperMutant:
                return ESide.Chaos;
        }

        return ESide.Unknown;
    }
    
    /// <summary>
    /// Splits enchantments into four per side; any other value stays ESide.Unknown.
    /// </summary>
    public static ESide GetEnchantmentSide(EEnchantment eEnchantment)
    {
        ESide eSide = ESide.Unknown;
        
        switch (eEnchantment)
        {
            case EEnchantment.Armour:
            case EEnchantment.Repair:
            case EEnchantment.Explosives:
            case EEnchantment.DoubleEffort:
                eSide = ESide.Order;
                break;
            
            case EEnchantment.PatchUp:
            case EEnchantment.Fear:
            case EEnchantment.Spikes:
            case EEnchantment.Overwork:
                eSide = ESide.Chaos;
                break;
        }
        
        return eSide;
    }

    // ------------------------------------------------------------------------------------ //

    public static ESide GetLevelObjSide(ELevelObj eLevelObj)
    {
        // BuildingPlace and unlisted objects are Unknown, which makes both destruction reward
        // methods return 0 for them.
        ESide eSide = ESide.Unknown;

        switch (eLevelObj)
        {
            case ELevelObj.BuildingPlace: eSide = ESide.Unknown; break;
            
            case ELevelObj.Castle:
            case ELevelObj.Cottage:
            case ELevelObj.Temple:
            case ELevelObj.GuardTower:
            case ELevelObj.CannonTower:
                eSide = ESide.Order; 
                break;
            
            case ELevelObj.MainCamp:
            case ELevelObj.Slaughterhouse:
            case ELevelObj.SlavesCage:
            case ELevelObj.ScoutTower:
            case ELevelObj.PoisonTower:
                eSide = ESide.Chaos; 
                break;
        }

        return eSide;
    }
    
    // ------------------------------------------------------------------------------------ //

    public static ESide GetEnemySide(ESide eSide)
    {
        // Swaps Order and Chaos; Unknown and any other value map to Unknown.
        switch (eSide)
        {
            case ESide.Order:
                return ESide.Chaos;

            case ESide.Chaos:
                return ESide.Order;
        }

        return ESide.Unknown;
    }

    // ------------------------------------------------------------------------------------ //

    public static ESide GetSpellSide(ESpell eSpell)
    {
        switch (eSpell)
        {
            
            case ESpell.Heal:
            case ESpell.Sprint:
            case ESpell.Might:
            case ESpell.Duplicate:
                return ESide.Order;

            case ESpell.Berserker:
            case ESpell.StoneSkin:
            case ESpell.Invisibility:
            case ESpell.Reanimate:
                return ESide.Chaos;

        }

        return ESide.Unknown;
    }
    
    // ------------------------------------------------------------------------------------ //
    
    public static ELevelObjType GetLevelObjType(ELevelObj eLevelObj)
    {
        // Classifies objects as producers or defenses, with SlavesCage counted as Defense.
        // BuildingPlace has its own type, and anything else is Unknown.
        switch (eLevelObj)
        {
            case ELevelObj.BuildingPlace: return ELevelObjType.BuildingPlace;

            case ELevelObj.MainCamp: 
            case ELevelObj.Slaughterhouse: return ELevelObjType.Production;

            case ELevelObj.SlavesCage:
            case ELevelObj.ScoutTower: 
            case ELevelObj.PoisonTower: return ELevelObjType.Defense;

            case ELevelObj.Castle:
            case ELevelObj.Cottage:
            case ELevelObj.Temple:
                return ELevelObjType.Production;

            case ELevelObj.GuardTower: 
            case ELevelObj.CannonTower: return ELevelObjType.Defense;
        }

        return ELevelObjType.Unknown;
    }

    // ------------------------------------------------------------------------------------ //

    public static FixedPoint GetBoundingRadius(ELevelObj eLevelObj, ESide eSide, FixedPoint fRadius)
    {
        // Combines a building radius with the largest warrior radius. MainCamp, Castle and Prop
        // use the radius the caller gives; other objects use their side's maximum building radius,
        // where any side other than Order takes the Chaos value.
        FixedPoint fBoundingRadius = 0;
        
        if ((eLevelObj == ELevelObj.MainCamp) || (eLevelObj == ELevelObj.Castle) || 
			(eLevelObj == ELevelObj.Prop))
        {
            fBoundingRadius = fRadius;
        }
        else
        {
            fBoundingRadius = (eSide == ESide.Order) ? (Global.Consts.Battle.LevelObjs.MaxOrderBuildingRadius) : 
				                                       (Global.Consts.Battle.LevelObjs.MaxChaosBuildingRadius);
        }

        FixedPoint fMaxRadius = 0;

        // The loop assumes the first EWarrior values up to MAX are the eight warrior types.
        for (int i = 0; i < (int)EWarrior.MAX; i++)
        {
            // Because of the <= test, ties just reassign the same value, and the loop ends with
            // the largest radius among the warrior types.
            if (fMaxRadius <= ItemDataManager.GetWarriorDefaultRadius((EWarrior)i))
            {
                fMaxRadius = ItemDataManager.GetWarriorDefaultRadius((EWarrior)i);
            }
        }
        
        // Multiplies by 1 + (ScaleMult - 1) × 3. Example: ScaleMult 1.1 gives a factor of 1.3, so
        // a largest radius of 0.5 becomes 0.65.
        fMaxRadius *= 1.0f + ((Global.Consts.Battle.Warriors.LevelUp.ScaleMult - 1.0f) * 3.0f);

        // Adds half of the scaled warrior radius, 0.325 in the example, to the building radius.
        fBoundingRadius += fMaxRadius / 2.0f;

        return fBoundingRadius;
    }

    // ------------------------------------------------------------------------------------ //
    
    public static FixedPoint GetWarriorDefaultRadius(EWarrior eWarrior)
    {
        // Static radius per warrior; unknown values give 0, which cannot raise the maximum in
        // GetBoundingRadius.
        switch (eWarrior)
        {
            case EWarrior.Mercenary: return Global.Consts.Battle.Warriors.Radius.Mercenary;
            case EWarrior.Knight: return Global.Consts.Battle.Warriors.Radius.Knight;
            case EWarrior.Paladin: return Global.Consts.Battle.Warriors.Radius.Paladin;
            case EWarrior.ChiefPaladin: return Global.Consts.Battle.Warriors.Radius.ChiefPaladin;
            case EWarrior.Goblin: return Global.Consts.Battle.Warriors.Radius.Goblin;
            case EWarrior.Orc: return Global.Consts.Battle.Warriors.Radius.Orc;
            case EWarrior.Mutant: return Global.Consts.Battle.Warriors.Radius.Mutant;
            case EWarrior.SuperMutant: return Global.Consts.Battle.Warriors.Radius.SuperMutant;
        }

        return 0;
    }

    // ------------------------------------------------------------------------------------ //
    
    public static FixedPoint GetWarriorScale(EWarrior eWarrior)
    {
        // Static display scale per warrior, with no upgrade; unknown values give 0.
        FixedPoint nScale = 0;
        
        switch (eWarrior)
        {
            case EWarrior.Knight: nScale = Global.Consts.Battle.Warriors.Scale.Knight; break;
            case EWarrior.Mercenary: nScale = Global.Consts.Battle.Warriors.Scale.Mercenary; break;
            case EWarrior.Paladin: nScale = Global.Consts.Battle.Warriors.Scale.Paladin; break;
            case EWarrior.ChiefPaladin: nScale = Global.Consts.Battle.Warriors.Scale.ChiefPaladin; break;
            case EWarrior.Orc: nScale = Global.Consts.Battle.Warriors.Scale.Orc; break;
            case EWarrior.Goblin: nScale = Global.Consts.Battle.Warriors.Scale.Goblin; break;
            case EWarrior.Mutant: nScale = Global.Consts.Battle.Warriors.Scale.Mutant; break;
            case EWarrior.SuperMutant: nScale = Global.Consts.Battle.Warriors.Scale.SuperMutant; break;
        }
        
        return nScale;
    }

    // ------------------------------------------------------------------------------------ //

    public static int GetWarriorEffectiveLevel(int nLevel)
    {
        // Moves a warrior at the level cap one step higher, and any other level passes through.
        // Example: with LevelCap 5, level 5 becomes 6 and level 4 stays 4.
        int nEffectiveLevel = (nLevel != Global.Consts.Battle.Warriors.LevelCap) ? (nLevel) : (nLevel + 1);

        return nEffectiveLevel;
    }

    public static FixedPoint GetWarriorDeathRewardMult(int nLevel)
    {
        int nEffectiveLevel = GetWarriorEffectiveLevel(nLevel);
        
        // Example with DeathRewardMult 1.2 and LevelCap 5: level 1 gives 1.2^0 = 1, level 4 gives
        // 1.2^3 ≈ 1.73, and level 5 is treated as 6 and gives 1.2^5 ≈ 2.49.
        FixedPoint fRewardMult = MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.DeathRewardMult, nEffectiveLevel - 1);

        return fRewardMult;
    }
}
