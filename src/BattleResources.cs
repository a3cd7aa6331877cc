/*
 * Keeps a battle's current resource amounts and the running totals gathered of each kind. Current
 * amounts sit in one MaskedInt per EBattleResource value, read and written by enum index.
 * Increment and IncrementTowardsMax also add to the totals, while SetResource,
 * DecrementTowardsZero and Pay change only the current amount. Static flags, shared by every
 * instance, decide whether Faith and Rage production is shown.
 */
using System;
using System.Collections.Generic;

public class BattleResources
{
    /// <summary>
    /// Paying or setting a resource does not change these totals.
    /// </summary>
    public int TotalAcquiredOrderFood = 0;
    public int TotalAcquiredChaosFood = 0;
    public int TotalAcquiredFaith = 0;
    public int TotalAcquiredRage = 0;

    /// <summary>
    /// There is one masked slot per EBattleResource value up to MAX, so every lookup by enum index
    /// stays in range.
    /// </summary>
    readonly List<MaskedInt> m_allBattleResources = new List<MaskedInt>((int)EBattleResource.MAX);


    public BattleResources()
    {
        for (int i = 0; i < (int)EBattleResource.MAX; i++)
        {
            m_allBattleResources.Add(new MaskedInt());
        }
    }

    static bool ms_bShowFaith = true;
    static bool ms_bShowRage = true;

    public static bool ShowFaith { get { return ms_bShowFaith; } set { ms_bShowFaith = value; } }
    public static bool ShowRage { get { return ms_bShowRage; } set { ms_bShowRage = value; } }


    public List<MaskedInt> AllBattleResources { get { return m_allBattleResources; } }


    public int GetResource(EBattleResource eBattleResource)
    {
        return m_allBattleResources[(int)eBattleResource].Get();
    }

    /// <summary>
    /// Resources other than the four listed here are not totalled.
    /// </summary>
    public void IncTotalAcquiredResource(EBattleResource eResource, int nAmount)
    {
        switch (eResource)
        {
            case EBattleResource.OrderFood: TotalAcquiredOrderFood += nAmount; break;
            case EBattleResource.ChaosFood: TotalAcquiredChaosFood += nAmount; break;
            case EBattleResource.Faith: TotalAcquiredFaith += nAmount; break;
            case EBattleResource.Rage: TotalAcquiredRage += nAmount; break;
        }
    }

    public int GetTotalAcquiredFood(ESide side)
    {
        return side == ESide.Order ? TotalAcquiredOrderFood : TotalAcquiredChaosFood;
    }

    public int GetTotalAcquiredMana(ESide side)
    {
        return side == ESide.Order ? TotalAcquiredFaith : TotalAcquiredRage;
    }


    /// <summary>
    /// A side always sees its own food and sees its own mana only when its flag is set; the other
    /// side's resources and any other side value are never shown.
    /// </summary>
    public static bool IsResourceProductionVisible(EBattleResource eResource, ESide eSide)
    {
        switch (eSide)
        {
            case ESide.Order:
                switch (eResource)
                {
                    case EBattleResource.OrderFood: return true;
                    case EBattleResource.Faith: return ms_bShowFaith;
                    default: return false;
                }

            case ESide.Chaos:
                switch (eResource)
                {
                    case EBattleResource.ChaosFood: return true;
                    case EBattleResource.Rage: return ms_bShowRage;
                    default: return false;
                }

            default: return false;
        }
    }

    //Accessors
    public void SetResource(EBattleResource eGameResource, int nValue)
    {
        m_allBattleResources[(int)eGameResource].Set(nValue);
    }

    /// <summary>
    /// Clamps at zero: 3 minus 5 leaves 0.
    /// </summary>
    public void DecrementTowardsZero(EBattleResource eGameResource, int nDecrement)
    {
        m_allBattleResources[(int)eGameResource].Set(Math.Max(0, m_allBattleResources[(int)eGameResource].Get() - nDecrement));
    }

    public void Increment(EBattleResource eGameResource, int nIncrement)
    {
        m_allBattleResources[(int)eGameResource].Inc(nIncrement);

        IncTotalAcquiredResource(eGameResource, nIncrement);
    }

    public static int GetMaxLimit(EBattleResource eGameResource)
    {
        switch (eGameResource)
        {
            case EBattleResource.Rage:
            case EBattleResource.Faith:
                return Global.Consts.Battle.Resources.MaxLimit.Divine;
            default:
                return Global.Consts.Battle.Resources.MaxLimit.Production;
        }
    }

    /// <summary>
    /// Adds at most up to the limit and returns the amount actually added: with a limit of 100, a
    /// current 90 and a request of 25, it adds 10. If the current value is already above the limit,
    /// the increment comes out negative, lowers the value to the limit, and reduces the total by
    /// the same amount.
    /// </summary>
    public int IncrementTowardsMax(EBattleResource eGameResource, int nDesiredIncrement)
    {
        int nMax = GetMaxLimit(eGameResource);

        int nMaxIncrement = nMax - m_allBattleResources[(int)eGameResource].Get();
        int nActualIncrement = Math.Min(nDesiredIncrement, nMaxIncrement);

        m_allBattleResources[(int)eGameResource].Inc(nActualIncrement);

        IncTotalAcquiredResource(eGameResource, nActualIncrement);

        return nActualIncrement;
    }

    /// <summary>
    /// All or nothing: holding 5, paying 5 succeeds and leaves 0, while paying 6 returns false and
    /// changes nothing.
    /// </summary>
    public bool Pay(EBattleResource eResource, int nAmount)
    {
        if (m_allBattleResources[(int)eResource].Get() >= nAmount)
        {
            m_allBattleResources[(int)eResource].Dec(nAmount);

            return true;
        }

        return false;
    }
}
