/*
 * Tracks one achievement's progress toward a fixed objective and decides when progress may change
 * and when completion is announced. Static helpers map the ten groups onto two sides, Order and
 * Chaos, with five tiers each, and step forward or back through a side's tiers with wraparound. A
 * Progress set passes through CanIncreaseProgress, is clamped by ForceSilentProgressUpdate, marks
 * the change flag and notifies the owning AchievementsCollection on completion. The collection has
 * to be assigned after construction, because until then every Progress set is ignored.
 */
using System;

[System.Reflection.Obfuscation(ApplyToMembers = false)]
public class Achievement
{
    protected bool m_bWasRecentlyChanged;
    /// <summary>
    /// After any update this is at most m_nObjective, because every write goes through
    /// ForceSilentProgressUpdate; it starts at zero.
    /// </summary>
    protected int m_nProgress;
    private readonly int m_nObjective;

    /// <summary>
    /// An objective of zero or less makes IsCompleted true from the start.
    /// </summary>
    public Achievement(ESide eSide, string strType, EAchievmentGroup eGroup, int nObjective, string strName, string strTask, string strGameCenterID)
    {
        AchievementsCollection = null;
        Side = eSide;
        Type = strType;
        Group = eGroup;
        m_nObjective = nObjective;
        Name = strName;
        Task = strTask;
        GameCenterID = strGameCenterID;
    }

    public AchievementsCollection AchievementsCollection { get; set; }
    public ESide Side { get; protected set; }
    public EAchievmentGroup Group { get; protected set; }

    /// <summary>
    /// Tier index shared by the paired Order and Chaos groups: Novice and Greenhorn give 0, up to
    /// Duelist and Brawler at 4; any other value gives -1.
    /// </summary>
    public static int GetGroupIndex(EAchievmentGroup eGroup)
    {
        switch (eGroup)
        {
            case EAchievmentGroup.Novice:
            case EAchievmentGroup.Greenhorn:
                return 0;
            case EAchievmentGroup.Duke:
            case EAchievmentGroup.Brute:
                return 1;
            case EAchievmentGroup.Emperor:
            case EAchievmentGroup.Warlord:
                return 2;
            case EAchievmentGroup.Crusade:
            case EAchievmentGroup.Carnage:
                return 3;
            case EAchievmentGroup.Duelist:
            case EAchievmentGroup.Brawler:
                return 4;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Next tier on the same side, wrapping from the last tier to the first (Duelist to Novice,
    /// Brawler to Greenhorn); an unlisted group yields Duke.
    /// </summary>
    public static EAchievmentGroup GetNextAchievementsGroup(EAchievmentGroup eGroup)
    {
        switch (eGroup)
        {
            case EAchievmentGroup.Novice: return EAchievmentGroup.Duke;
            case EAchievmentGroup.Duke: return EAchievmentGroup.Emperor;
            case EAchievmentGroup.Emperor: return EAchievmentGroup.Crusade;
            case EAchievmentGroup.Crusade: return EAchievmentGroup.Duelist;
            case EAchievmentGroup.Duelist: return EAchievmentGroup.Novice;
            case EAchievmentGroup.Greenhorn: return EAchievmentGroup.Brute;
            case EAchievmentGroup.Brute: return EAchievmentGroup.Warlord;
            case EAchievmentGroup.Warlord: return EAchievmentGroup.Carnage;
            case EAchievmentGroup.Carnage: return EAchievmentGroup.Brawler;
            case EAchievmentGroup.Brawler: return EAchievmentGroup.Greenhorn;
            default: return EAchievmentGroup.Duke;
        }
    }

    public static ESide GetAchievementsSide(EAchievmentGroup eGroup)
    {
        switch (eGroup)
        {
            case EAchievmentGroup.Novice:
            case EAchievmentGroup.Duke:
            case EAchievmentGroup.Emperor:
            case EAchievmentGroup.Crusade:
            case EAchievmentGroup.Duelist: 
                return ESide.Order;
            case EAchievmentGroup.Greenhorn:
            case EAchievmentGroup.Brute:
            case EAchievmentGroup.Warlord:
            case EAchievmentGroup.Carnage:
            case EAchievmentGroup.Brawler: 
                return ESide.Chaos;
            default: 
                return ESide.Unknown;
        }
    }

    /// <summary>
    /// Steps back with the same wraparound (Novice to Duelist, Greenhorn to Brawler); an unlisted
    /// group yields Duelist.
    /// </summary>
    public static EAchievmentGroup GetPrevAchievementsGroup(EAchievmentGroup eGroup)
    {
        switch (eGroup)
        {
            case EAchievmentGroup.Novice: return EAchievmentGroup.Duelist;
            case EAchievmentGroup.Duke: return EAchievmentGroup.Novice;
            case EAchievmentGroup.Emperor: return EAchievmentGroup.Duke;
            case EAchievmentGroup.Crusade: return EAchievmentGroup.Emperor;
            case EAchievmentGroup.Duelist: return EAchievmentGroup.Crusade;
            case EAchievmentGroup.Greenhorn: return EAchievmentGroup.Brawler;
            case EAchievmentGroup.Brute: return EAchievmentGroup.Greenhorn;
            case EAchievmentGroup.Warlord: return EAchievmentGroup.Brute;
            case EAchievmentGroup.Carnage: return EAchievmentGroup.Warlord;
            case EAchievmentGroup.Brawler: return EAchievmentGroup.Carnage;
            default: return EAchievmentGroup.Duelist;
        }
    }

    public int GetGroupIndex() { return GetGroupIndex(Group); }

    /// <summary>
    /// Gates every Progress set without comparing old and new values, so a lower value also passes.
    /// It fails when detached, when the collection's current side differs from this side, or once
    /// completed; Brawler and Duelist also require the collection to be in automatch.
    /// </summary>
    protected bool CanIncreaseProgress()
    {
        if (AchievementsCollection == null)
            return false;

        bool bTheSameSkin = AchievementsCollection.CurrentSide == Side;
        if (!bTheSameSkin)
            return false;

        if (IsCompleted())
            return false;

        bool bIsPVP = (Group == EAchievmentGroup.Brawler) || (Group == EAchievmentGroup.Duelist);
        bool bCompleteAchievement = !bIsPVP || AchievementsCollection.Automatch;

        return bCompleteAchievement;
    }

    /// <summary>
    /// Read-and-clear: the first read after a change returns true and later reads return false
    /// until the next change, so only one reader sees each change.
    /// </summary>
    public bool WasRecentlyChanged
    {
        get
        {
            bool bResult = m_bWasRecentlyChanged;
            m_bWasRecentlyChanged = false;
            return bResult;
        }
    }

    /// <summary>
    /// Example with objective 10: setting 7 stores 7 and flags a change; setting 15 stores 10 and
    /// raises the new-achievement event. Later sets are rejected because the guard sees completion,
    /// so the event is not raised again unless progress is lowered through
    /// ForceSilentProgressUpdate.
    /// </summary>
    public int Progress
    {
        get { return m_nProgress; }
        set
        {
            if (!CanIncreaseProgress())
                return;

            int nOldValue = m_nProgress;
            ForceSilentProgressUpdate(value);
            if (nOldValue != m_nProgress)
                m_bWasRecentlyChanged = true;
            if (IsCompleted() && (AchievementsCollection != null))
                AchievementsCollection.RaiseOnNewAchievementEvent(this);
        }
    }

    public bool IsCompleted()
    {
        return m_nProgress >= m_nObjective;
    }

    /// <summary>
    /// Example: progress 3 with objective 4 gives 75; since progress is clamped to the objective, a
    /// positive objective keeps this at or below 100.
    /// </summary>
    public float GetPercents()
    {
        return ((float)m_nProgress * 100.0f) / (float)m_nObjective;
    }

    public string Type { get; private set; }
    public string Name { get; private set; }
    public string Task { get; private set; }
    public string GameCenterID { get; private set; }

    /// <summary>
    /// Depends only on the group, not on progress; a new instance is built on each call and
    /// unlisted groups return null.
    /// </summary>
    public Reward GetReward()
    {
        switch (Group)
        {
            case EAchievmentGroup.Novice: return new Reward(ECurrency.Gold, 500);
            case EAchievmentGroup.Duke: return new Reward(ECurrency.Gold, 1000);
            case EAchievmentGroup.Emperor: return new Reward(ECurrency.Diamonds, 1);
            case EAchievmentGroup.Crusade: return new Reward(ECurrency.Diamonds, 1);
            case EAchievmentGroup.Duelist: return new Reward(ECurrency.Diamonds, 2);

            case EAchievmentGroup.Greenhorn: return new Reward(ECurrency.Gold, 1000);
            case EAchievmentGroup.Brute: return new Reward(ECurrency.Diamonds, 1);
            case EAchievmentGroup.Warlord: return new Reward(ECurrency.Diamonds, 2);
            case EAchievmentGroup.Carnage: return new Reward(ECurrency.Diamonds, 2);
            case EAchievmentGroup.Brawler: return new Reward(ECurrency.Diamonds, 3);

            default: return null;
        }
    }

    public class Reward
    {
        public readonly ECurrency Currency;
        public readonly int Amount;

        public Reward(ECurrency eCurrency, int nAmount)
        {
            Currency = eCurrency;
            Amount = nAmount;
        }
    }

    /// <summary>
    /// Skips the side, completion and automatch checks, sets no change flag and raises no event;
    /// values above the objective are clamped to it, lower values, negatives included, are stored
    /// as given.
    /// </summary>
    public void ForceSilentProgressUpdate(int nProgress)
    {
        m_nProgress = Math.Min(nProgress, m_nObjective);
    }
}
