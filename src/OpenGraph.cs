/*
 * Turns game events into Open Graph story messages and posts them through the Prime31 Facebook
 * wrapper. The Post methods of RealOpenGraph send nothing themselves: each builds a parameter
 * dictionary whose object URL is a per-item address plus a locale query suffix, wraps it in an
 * OpenGraphMessage tagged with an aggregation, and appends it to
 * sharedState.UnsentOpenGraphMessages. SendMessage posts one such message to the action path
 * picked by its aggregation, and the completion callback sets the delivery flag in
 * MainServerCommunications. NullOpenGraph implements the same interface with empty bodies, so it
 * can stand in for RealOpenGraph and every call becomes a no-op.
 */
using System.Collections.Generic;
using static Global;
using Prime31;

public class NullOpenGraph : IOpenGraph
{
    public NullOpenGraph() { }
    public void SendMessage(OpenGraphMessage message) { }
    public void PostFavouriteSpell(EMarketplaceItem eItem, int nUseCount, SharedState sharedState) { }
    public void PostRecruitedWarriors(EMarketplaceItem eItem, int nRecruitCount, SharedState sharedState) { }
    public void PostConstructedBuildings(EMarketplaceItem eItem, int nBuildCount, SharedState sharedState) { }
    public void PostUnlockedItem(EMarketplaceItem eItem, SharedState sharedState) { }
    public void PostUpgradedItems(OpenGraphItemUpgrade itemUpgrade, SharedState sharedState) { }
    public void PostCollectedStars(int nCollectedStars, SharedState sharedState) { }
}

/// <summary>
/// Snapshot of one stat upgrade for PostUpgradedItems; the stat's type and level are copied out of
/// the Stat at construction, and ItemData is later asked for the total upgrade count.
/// </summary>
public class OpenGraphItemUpgrade
{
    public readonly EMarketplaceItem Item;
    public readonly EStatType StatType;
    public readonly int UpgradeLvl;
    public readonly int MoneyPaid;
    public readonly bool PaidGold;
    public readonly UpgradableItemData ItemData;

    public OpenGraphItemUpgrade(EMarketplaceItem eItem, UpgradableItemData.Stat stat, int moneyPaid, bool bPaidGold, UpgradableItemData itemData)
    {
        Item = eItem;
        StatType = stat.Type;
        UpgradeLvl = stat.Level;
        MoneyPaid = moneyPaid;
        PaidGold = bPaidGold;
        ItemData = itemData;
    }
}

/// <summary>
/// The dictionary is stored as passed, not copied, so changes made to it after construction appear
/// in the message.
/// </summary>
public class OpenGraphMessage
{
    public readonly EAggregation Aggregation;
    public readonly Dictionary<string, object> Parameters;

    public OpenGraphMessage(EAggregation eAggregation, Dictionary<string, object> parameters)
    {
        Aggregation = eAggregation;
        Parameters = parameters;
    }
}

public class RealOpenGraph : IOpenGraph
{
    /// <summary>
    /// Single shared object for collected-stars stories; unlike the other story types it has no
    /// per-item address.
    /// </summary>
    private const string strStarUrl = @"http://www.game-publisher.example/btog/star.php";
    /// <summary>
    /// Query suffix appended to every object URL so the object is described in the player's locale;
    /// a locale missing from this table makes every Post method throw KeyNotFoundException from the
    /// indexer.
    /// </summary>
    private static readonly Dictionary<EGameLocale, string> m_localeUrls = new Dictionary<EGameLocale, string>()
    {
        { EGameLocale.EN, "?fb_locale=en_US" },
        { EGameLocale.LT, "?fb_locale=lt_LT" },
        { EGameLocale.RU, "?fb_locale=ru_RU" },
        { EGameLocale.DE, "?fb_locale=de_DE" },
        { EGameLocale.FR, "?fb_locale=fr_FR" },
        { EGameLocale.IT, "?fb_locale=it_IT" },
        { EGameLocale.ES, "?fb_locale=es_ES" },
    };

    /// <summary>
    /// Action path per aggregation; SendMessage indexes this by the message's aggregation, so a
    /// message with an aggregation not listed here throws when sent.
    /// </summary>
    protected static Dictionary<EAggregation, string> m_postToUrls = new Dictionary<EAggregation, string>()
    {
        { EAggregation.FavouriteSpells, "me/battletowers:use"},
        { EAggregation.RecruitedWarriors, "me/battletowers:recruit"},
        { EAggregation.ConstructedBuildings, "me/battletowers:construct"},
        { EAggregation.UnlockedItems, "me/battletowers:unlock"},
        { EAggregation.UpgradedItems, "me/battletowers:upgrade"},
        { EAggregation.CollectedStars, "me/battletowers:collect"},
    };

    /// <summary>
    /// Object table for unlock and upgrade stories; it covers buildings, warriors, enchantments and
    /// spells together, whereas the three tables below split items by kind.
    /// </summary>
    private static readonly Dictionary<EMarketplaceItem, string> m_shopItemUrls = new Dictionary<EMarketplaceItem, string>()
    {
        {EMarketplaceItem.Building_Castle, "http://www.game-publisher.example/btog/item/castle.php"},
        {EMarketplaceItem.Building_Cottage, "http://www.game-publisher.example/btog/item/cottages.php"},
        {EMarketplaceItem.Building_Temple, "http://www.game-publisher.example/btog/item/temples.php"},
        {EMarketplaceItem.Building_GuardTower, "http://www.game-publisher.example/btog/item/guardtowers.php"},
        {EMarketplaceItem.Building_CannonTower, "http://www.game-publisher.example/btog/item/cannontowers.php"},
        {EMarketplaceItem.Warrior_Mercenary, "http://www.game-publisher.example/btog/item/mercenaries.php"},
        {EMarketplaceItem.Warrior_Knight, "http://www.game-publisher.example/btog/item/knights.php"},
        {EMarketplaceItem.Warrior_Paladin, "http://www.game-publisher.example/btog/item/paladins.php"},
        {EMarketplaceItem.Enchantment_Armour, "http://www.game-publisher.example/btog/item/armor.php"},
        {EMarketplaceItem.Enchantment_Repair, "http://www.game-publisher.example/btog/item/repair.php"},
        {EMarketplaceItem.Enchantment_Explosives, "http://www.game-publisher.example/btog/item/explosives.php"},
        {EMarketplaceItem.Enchantment_DoubleEffort, "http://www.game-publisher.example/btog/item/doubleeffort.php"},
        {EMarketplaceItem.Spell_Heal, "http://www.game-publisher.example/btog/item/heal.php"},
        {EMarketplaceItem.Spell_Sprint, "http://www.game-publisher.example/btog/item/sprint.php"},
        {EMarketplaceItem.Spell_Might, "http://www.game-publisher.example/btog/item/might.php"},
        {EMarketplaceItem.Spell_Duplicate, "http://www.game-publisher.example/btog/item/duplicate.php"},
        {EMarketplaceItem.Building_MainCamp, "http://www.game-publisher.example/btog/item/maincamp.php"},
        {EMarketplaceItem.Building_Butchery, "http://www.game-publisher.example/btog/item/butcheries.php"},
        {EMarketplaceItem.Building_Trap, "http://www.game-publisher.example/btog/item/traps.php"},
        {EMarketplaceItem.Building_ScoutTower, "http://www.game-publisher.example/btog/item/scouttowers.php"},
        {EMarketplaceItem.Building_PoisonTower, "http://www.game-publisher.example/btog/item/poisontowers.php"},
        {EMarketplaceItem.Warrior_Goblin, "http://www.game-publisher.example/btog/item/goblins.php"},
        {EMarketplaceItem.Warrior_Orc, "http://www.game-publisher.example/btog/item/orcs.php"},
        {EMarketplaceItem.Warrior_Mutant, "http://www.game-publisher.example/btog/item/mutants.php"},
        {EMarketplaceItem.Enchantment_PatchUp, "http://www.game-publisher.example/btog/item/patchup.php"},
        {EMarketplaceItem.Enchantment_Fear, "http://www.game-publisher.example/btog/item/fear.php"},
        {EMarketplaceItem.Enchantment_Overwork, "http://www.game-publisher.example/btog/item/overwork.php"},
        {EMarketplaceItem.Enchantment_Spikes, "http://www.game-publisher.example/btog/item/spikes.php"},
        {EMarketplaceItem.Spell_Berserker, "http://www.game-publisher.example/btog/item/berserk.php"},
        {EMarketplaceItem.Spell_StoneSkin, "http://www.game-publisher.example/btog/item/stoneskin.php"},
        {EMarketplaceItem.Spell_Reanimate, "http://www.game-publisher.example/btog/item/reanimate.php"},
        {EMarketplaceItem.Spell_Invisibility, "http://www.game-publisher.example/btog/item/invisibility.php"},
        {EMarketplaceItem.Warrior_ChiefPaladin, "http://www.game-publisher.example/btog/item/chiefpaladins.php"},
        {EMarketplaceItem.Warrior_SuperMutant, "http://www.game-publisher.example/btog/item/supermutants.php"},
    };

    /// <summary>
    /// Used only by PostConstructedBuildings; passing a non-building item throws
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<EMarketplaceItem, string> m_buildingUrls = new Dictionary<EMarketplaceItem, string>()
    {
        {EMarketplaceItem.Building_Castle, "http://www.game-publisher.example/btog/buildings/castle.php"},
        {EMarketplaceItem.Building_Cottage, "http://www.game-publisher.example/btog/buildings/cottages.php"},
        {EMarketplaceItem.Building_Temple, "http://www.game-publisher.example/btog/buildings/temples.php"},
        {EMarketplaceItem.Building_GuardTower, "http://www.game-publisher.example/btog/buildings/guardtowers.php"},
        {EMarketplaceItem.Building_CannonTower, "http://www.game-publisher.example/btog/buildings/cannontowers.php"},
        {EMarketplaceItem.Building_MainCamp, "http://www.game-publisher.example/btog/buildings/maincamp.php"},
        {EMarketplaceItem.Building_Butchery, "http://www.game-publisher.example/btog/buildings/butcheries.php"},
        {EMarketplaceItem.Building_Trap, "http://www.game-publisher.example/btog/buildings/traps.php"},
        {EMarketplaceItem.Building_ScoutTower, "http://www.game-publisher.example/btog/buildings/scouttowers.php"},
        {EMarketplaceItem.Building_PoisonTower, "http://www.game-publisher.example/btog/buildings/poisontowers.php"},
    };

    /// <summary>
    /// Used only by PostRecruitedWarriors and holds the warriors of both sides.
    /// </summary>
    private static readonly Dictionary<EMarketplaceItem, string> m_warriorUrls = new Dictionary<EMarketplaceItem, string>()
    {
        {EMarketplaceItem.Warrior_Mercenary, "http://www.game-publisher.example/btog/warriors/mercenaries.php"},
        {EMarketplaceItem.Warrior_Knight, "http://www.game-publisher.example/btog/warriors/knights.php"},
        {EMarketplaceItem.Warrior_Paladin, "http://www.game-publisher.example/btog/warriors/paladins.php"},
        {EMarketplaceItem.Warrior_ChiefPaladin, "http://www.game-publisher.example/btog/warriors/chiefpaladins.php"},
        {EMarketplaceItem.Warrior_Goblin, "http://www.game-publisher.example/btog/warriors/goblins.php"},
        {EMarketplaceItem.Warrior_Orc, "http://www.game-publisher.example/btog/warriors/orcs.php"},
        {EMarketplaceItem.Warrior_Mutant, "http://www.game-publisher.example/btog/warriors/mutants.php"},
        {EMarketplaceItem.Warrior_SuperMutant, "http://www.game-publisher.example/btog/warriors/supermutants.php"},
    };

    /// <summary>
    /// Used only by PostFavouriteSpell and holds enchantments as well as spells, so both are
    /// reported as spell stories.
    /// </summary>
    private static readonly Dictionary<EMarketplaceItem, string> m_spellUrls = new Dictionary<EMarketplaceItem, string>()
    {
        {EMarketplaceItem.Spell_Heal, "http://www.game-publisher.example/btog/spells/heal.php"},
        {EMarketplaceItem.Spell_Sprint, "http://www.game-publisher.example/btog/spells/sprint.php"},
        {EMarketplaceItem.Spell_Might, "http://www.game-publisher.example/btog/spells/might.php"},
        {EMarketplaceItem.Spell_Duplicate, "http://www.game-publisher.example/btog/spells/duplicate.php"},
        {EMarketplaceItem.Enchantment_Armour, "http://www.game-publisher.example/btog/spells/armor.php"},
        {EMarketplaceItem.Enchantment_Repair, "http://www.game-publisher.example/btog/spells/repair.php"},
        {EMarketplaceItem.Enchantment_Explosives, "http://www.game-publisher.example/btog/spells/explosives.php"},
        {EMarketplaceItem.Enchantment_DoubleEffort, "http://www.game-publisher.example/btog/spells/doubleeffort.php"},
        {EMarketplaceItem.Enchantment_PatchUp, "http://www.game-publisher.example/btog/spells/patchup.php"},
        {EMarketplaceItem.Enchantment_Fear, "http://www.game-publisher.example/btog/spells/fear.php"},
        {EMarketplaceItem.Enchantment_Overwork, "http://www.game-publisher.example/btog/spells/overwork.php"},
        {EMarketplaceItem.Enchantment_Spikes, "http://www.game-publisher.example/btog/spells/spikes.php"},
        {EMarketplaceItem.Spell_Berserker, "http://www.game-publisher.example/btog/spells/berserk.php"},
        {EMarketplaceItem.Spell_StoneSkin, "http://www.game-publisher.example/btog/spells/stoneskin.php"},
        {EMarketplaceItem.Spell_Reanimate, "http://www.game-publisher.example/btog/spells/reanimate.php"},
        {EMarketplaceItem.Spell_Invisibility, "http://www.game-publisher.example/btog/spells/invisibility.php"},
    };

    /// <summary>
    /// Resolves the stat's slot once and reads the default, multiplier and additive from three
    /// parallel arrays at that same index, so those arrays must stay aligned with what GetStatNum
    /// returns.
    /// </summary>
    private FixedPoint GetStatValue(ItemUpgrade itemUpgrade, EStatType eStatType, int nLevel)
    {
        int nStatIndex = itemUpgrade.GetStatNum(eStatType);
        FixedPoint fDefault = itemUpgrade.StatDefaultValues[nStatIndex];
        FixedPoint fStatMult = itemUpgrade.StatMultipliers[nStatIndex];
        FixedPoint fStatAdd = itemUpgrade.StatAdds[nStatIndex];

        return GetModifiedStatValue(fDefault, fStatMult, fStatAdd, nLevel);
    }

    /// <summary>
    /// Stat after nLevel upgrades: the default times Pow(mult, level) plus add times level.
    /// Example: default 10, mult 2, add 3, level 2 gives 10 * 4 + 6 = 46.
    /// </summary>
    private FixedPoint GetModifiedStatValue(FixedPoint fDefaultValue, FixedPoint fMult, FixedPoint fAdd, int nLevel)
    {
        FixedPoint fTotalMult = MathFixed.Pow(fMult, (FixedPoint)nLevel);
        FixedPoint fTotalAdd = fAdd * (FixedPoint)nLevel;
        FixedPoint fStatValue = fDefaultValue * fTotalMult + fTotalAdd;
        return fStatValue;
    }

    /// <summary>
    /// The message's parameter dictionary becomes the POST body, and OnGraphRequestCompleted is
    /// passed as the completion callback.
    /// </summary>
    public void SendMessage(OpenGraphMessage message)
    {
        Facebook.instance.graphRequest(m_postToUrls[message.Aggregation], HTTPVerb.POST, message.Parameters, OnGraphRequestCompleted);
    }

    /// <summary>
    /// Both the response text and the result object are ignored; the delivery flag is set on every
    /// completion.
    /// </summary>
    private void OnGraphRequestCompleted(string str, object obj)
    {
        MainServerCommunications.ms_bOpenGraphMessageDelivered = true;
    }

    /// <summary>
    /// The locale is read when the message is queued, not when it is sent, so a later locale change
    /// does not alter stories already queued. The use count goes out as a string.
    /// </summary>
    public void PostFavouriteSpell(EMarketplaceItem eItem, int nUseCount, SharedState sharedState)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("spell", m_spellUrls[eItem] + m_localeUrls[Global.Helper.GetCurrentGameLocale()]);
        parameters.Add("spellnumber", nUseCount.ToString());
        OpenGraphMessage message = new OpenGraphMessage(EAggregation.FavouriteSpells, parameters);
        sharedState.UnsentOpenGraphMessages.Add(message);
    }

    /// <summary>
    /// Same shape as the spell story, with the warrior object and the recruited count.
    /// </summary>
    public void PostRecruitedWarriors(EMarketplaceItem eItem, int nRecruitCount, SharedState sharedState)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("warrior", m_warriorUrls[eItem] + m_localeUrls[Global.Helper.GetCurrentGameLocale()]);
        parameters.Add("warriorscount", nRecruitCount.ToString());
        OpenGraphMessage message = new OpenGraphMessage(EAggregation.RecruitedWarriors, parameters);
        sharedState.UnsentOpenGraphMessages.Add(message);
    }

    /// <summary>
    /// Same shape again, with the building object and the number built.
    /// </summary>
    public void PostConstructedBuildings(EMarketplaceItem eItem, int nBuildCount, SharedState sharedState)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("building", m_buildingUrls[eItem] + m_localeUrls[Global.Helper.GetCurrentGameLocale()]);
        parameters.Add("buildingscount", nBuildCount.ToString());
        OpenGraphMessage message = new OpenGraphMessage(EAggregation.ConstructedBuildings, parameters);
        sharedState.UnsentOpenGraphMessages.Add(message);
    }

    /// <summary>
    /// Carries only the object URL, with no count.
    /// </summary>
    public void PostUnlockedItem(EMarketplaceItem eItem, SharedState sharedState)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("item", m_shopItemUrls[eItem] + m_localeUrls[Global.Helper.GetCurrentGameLocale()]);
        OpenGraphMessage message = new OpenGraphMessage(EAggregation.UnlockedItems, parameters);
        sharedState.UnsentOpenGraphMessages.Add(message);
    }

    /// <summary>
    /// Unpacks the snapshot into the private overload, which does the work.
    /// </summary>
    public void PostUpgradedItems(OpenGraphItemUpgrade itemUpgrade, SharedState sharedState)
    {
        PostUpgradedItems(itemUpgrade.Item, itemUpgrade.StatType, itemUpgrade.UpgradeLvl, itemUpgrade.MoneyPaid, itemUpgrade.PaidGold, itemUpgrade.ItemData, sharedState);
    }

    /// <summary>
    /// Builds the fullest story: money paid with the localized currency name, the stat's localized
    /// name, the new level, the stat value at that level and the item's total upgrade count. A
    /// false bPaidGold selects the diamonds text.
    /// </summary>
    private void PostUpgradedItems(EMarketplaceItem eItem, EStatType eStatType, int nUpgradeLvl, int nMoneyPaid, bool bPaidGold, UpgradableItemData itemData, SharedState sharedState)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        string currency = !bPaidGold ? sharedState.Texts.GetText("Diamonds") : sharedState.Texts.GetText("Gold");
        int totalUpgrades = itemData.GetTotalUpgradesCount();

        // A fresh ItemUpgrade for the item supplies the stat tables and names; statNum indexes
        // StatNames the same way GetStatValue indexes the value arrays.
        ItemUpgrade itemUpgrade = new ItemUpgrade(sharedState.Texts, eItem);
        int statNum = itemUpgrade.GetStatNum(eStatType);
        // Computed at the new level through GetModifiedStatValue, so the posted efficiency is the
        // value after this upgrade.
        FixedPoint fNewValue = GetStatValue(itemUpgrade, eStatType, nUpgradeLvl);

        parameters.Add("item", m_shopItemUrls[eItem] + m_localeUrls[Global.Helper.GetCurrentGameLocale()]);
        parameters.Add("money", nMoneyPaid.ToString());
        parameters.Add("currency", currency);
        parameters.Add("skill", itemUpgrade.StatNames[statNum]);
        parameters.Add("upgrade", nUpgradeLvl.ToString());
        // Text comes from FixedPoint.ToString, so the posted precision is whatever that method
        // produces.
        parameters.Add("efficiency", fNewValue.ToString());
        parameters.Add("totalupgrades", totalUpgrades.ToString());

        OpenGraphMessage message = new OpenGraphMessage(EAggregation.UpgradedItems, parameters);
        sharedState.UnsentOpenGraphMessages.Add(message);
    }

    /// <summary>
    /// Star stories point at one shared object and carry the collected count separately.
    /// </summary>
    public void PostCollectedStars(int nCollectedStars, SharedState sharedState)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("stars", strStarUrl + m_localeUrls[Global.Helper.GetCurrentGameLocale()]);
        parameters.Add("starscount", nCollectedStars.ToString());
        OpenGraphMessage message = new OpenGraphMessage(EAggregation.CollectedStars, parameters);
        sharedState.UnsentOpenGraphMessages.Add(message);
    }
}
