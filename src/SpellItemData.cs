/*
 * Holds the store data for one spell or enchantment item. SetupCommonData fixes a star
 * requirement, a gold price and a time-till-free value by item type, and the object also keeps the
 * last time the item was used. Only the last-use time round-trips through GetDataString and
 * SetItemData, as a tick count. The other three values are recomputed by the constructor every
 * time an object is created.
 */
using UnityEngine;
using System;

public class SpellItemData : ItemData
{
    protected int m_nTimeTillFree;
    protected int m_nCostGold;
    protected int m_nStarsRequired;

    /// <summary>
    /// Until saved data is loaded, the last use counts as seven days before the object was created.
    /// </summary>
    protected DateTime m_lastUseDateTime = DateTime.Now - new TimeSpan(7, 0, 0, 0);

    public SpellItemData(EMarketplaceItem eMarketItem)
        : base(eMarketItem)
    {
        SetupCommonData();
    }

    public DateTime LastUseDateTime
    {
        get { return m_lastUseDateTime; }
        set { m_lastUseDateTime = value; }
    }

    /// <summary>
    /// Stored as DateTime ticks so that SetItemData can rebuild the same instant from the string.
    /// </summary>
    public override string GetDataString()
    {
        return m_lastUseDateTime.Ticks.ToString();
    }

    public override void SetItemData(string strData)
    {
        // long.Parse throws on text that is not a whole number, so strData must be a value
        // produced by GetDataString.
        m_lastUseDateTime = new DateTime(long.Parse(strData));
    }

    public int TimeTillFree
    {
        get
        {
            return m_nTimeTillFree;
        }
    }

    public int CostGold
    {
        get
        {
            return m_nCostGold;
        }
    }

    public int StarsRequired
    {
        get
        {
            return m_nStarsRequired;
        }
    }

    /// <summary>
    /// Each case sets three values, and TimeTillFree is the gold cost times a per-item factor times
    /// 0.5, rounded by Mathf.RoundToInt. An item type with no case leaves all three at zero.
    /// </summary>
    protected void SetupCommonData()
    {
        switch (MarketItem)
        {
            case EMarketplaceItem.Spell_Sprint:
                m_nStarsRequired = 3;
                m_nCostGold = 500;
                // 500 times 2.5 times 0.5 gives 625.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 2.5f * 0.5f);
                break;

            case EMarketplaceItem.Spell_Might:
                m_nStarsRequired = 8;
                m_nCostGold = 1000;
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 3.0f * 0.5f);
                break;

            case EMarketplaceItem.Spell_Heal:
                m_nStarsRequired = 16;
                m_nCostGold = 2000;
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 3.5f * 0.5f);
                break;

            case EMarketplaceItem.Spell_Duplicate:
                m_nStarsRequired = 30;
                m_nCostGold = 3000;
                // 3000 times 4.0 times 0.5 gives 6000.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 4.0f * 0.5f);
                break;

            case EMarketplaceItem.Spell_Berserker:
                m_nStarsRequired = 10;
                m_nCostGold = 1500;
                // The factor of 2.0 makes the time equal the price: 1500 times 2.0 times 0.5 is
                // 1500.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 2.0f * 0.5f);
                break;

            case EMarketplaceItem.Spell_StoneSkin:
                m_nStarsRequired = 30;
                m_nCostGold = 2000;
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 2.75f * 0.5f);
                break;

            case EMarketplaceItem.Spell_Invisibility:
                m_nStarsRequired = 40;
                m_nCostGold = 2500;
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 3.5f * 0.5f);
                break;

            case EMarketplaceItem.Spell_Reanimate:
                m_nStarsRequired = 60;
                m_nCostGold = 3000;
                // 3000 times 4.25 times 0.5 gives 6375, the highest time in the table.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 4.25f * 0.5f);
                break;

            case EMarketplaceItem.Enchantment_Repair:
                m_nStarsRequired = 2;
                m_nCostGold = 300;
                // 300 times 2.75 times 0.5 is 412.5. Mathf.RoundToInt rounds a half to the even
                // integer, which gives 412.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 2.75f * 0.5f);
                break;

            case EMarketplaceItem.Enchantment_DoubleEffort:
                m_nStarsRequired = 6;
                m_nCostGold = 800;
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 3.25f * 0.5f);
                break;

            case EMarketplaceItem.Enchantment_Armour:
                m_nStarsRequired = 10;
                m_nCostGold = 1500;
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 3.75f * 0.5f);
                break;

            case EMarketplaceItem.Enchantment_Explosives:
                m_nStarsRequired = 20;
                m_nCostGold = 2500;
                // 2500 times 4.25 times 0.5 is 5312.5, which rounds to the even 5312.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 4.25f * 0.5f);
                break;

            case EMarketplaceItem.Enchantment_PatchUp:
                m_nStarsRequired = 25;
                m_nCostGold = 1000;
                // 1000 times 3.0 times 0.5 gives 1500, the same time as Berserker and Might.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 3.0f * 0.5f);
                break;

            case EMarketplaceItem.Enchantment_Fear:
                m_nStarsRequired = 35;
                m_nCostGold = 1300;
                // 1300 times 3.25 times 0.5 is 2112.5, which rounds to 2112.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 3.25f * 0.5f);
                break;

            case EMarketplaceItem.Enchantment_Spikes:
                m_nStarsRequired = 45;
                m_nCostGold = 1700;
                // 1700 times 3.5 times 0.5 gives 2975.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 3.50f * 0.5f);
                break;

            case EMarketplaceItem.Enchantment_Overwork:
                m_nStarsRequired = 55;
                m_nCostGold = 2000;
                // 2000 times 3.75 times 0.5 gives 3750.
                m_nTimeTillFree = Mathf.RoundToInt(m_nCostGold * 3.75f * 0.5f);
                break;
        }
    }
}
