/*
 * Holds every Achievement in two dictionaries keyed by the Order and Chaos enums and ties them to
 * a running game. The factory fills it through Add. Init then binds the Game, the current side and
 * an unlock handler, and Cleanup flushes pending changes for that side and unbinds the handler.
 * RaiseOnNewAchievementEvent notifies listeners, credits the reward and reports the unlock, while
 * UpdateGameCenter and the progress array methods work per side by enumerating that side's
 * dictionary values.
 */
using System;
using System.Collections.Generic;

public class AchievementsCollection
{
    /// <summary>
    /// Carries the unlocked achievement to the handlers subscribed through Init.
    /// </summary>
    public class NewAchievementEventArgs : EventArgs
    {
        public NewAchievementEventArgs(Achievement achievement)
        {
            Achievement = achievement;
        }

        public Achievement Achievement { get; private set; }
    }

    private Game m_game;
    private EventHandler m_eventOnNewAchievement;

    private readonly Dictionary<EOrderAchievementType, Achievement> m_allOrderAchievements = new Dictionary<EOrderAchievementType, Achievement>();
    private readonly Dictionary<EChaosAchievementType, Achievement> m_allChaosAchievements = new Dictionary<EChaosAchievementType, Achievement>();

    //////////////////////////////////////////////////////////////////////////
    // Initialization
    public void Init(Game game, ESide eCurrentSide, bool bAutomatch, EventHandler onNewAchievementEventHandler)
    {
        m_game = game;
        CurrentSide = eCurrentSide;
        Automatch = bAutomatch;

        // Handlers are combined with +=, so calling Init again without Cleanup keeps the earlier
        // handler subscribed as well.
        if (onNewAchievementEventHandler != null)
        {
            m_eventOnNewAchievement += onNewAchievementEventHandler;
        }
    }

    public void Cleanup()
    {
        // Update game center if needed.
        UpdateGameCenter(CurrentSide, false);

        // The side is reset only after the push above; with ESide.Unknown, UpdateGameCenter
        // matches no case and would send nothing.
        CurrentSide = ESide.Unknown;
        m_eventOnNewAchievement = null;
    }

    public void RaiseOnNewAchievementEvent(Achievement achievement)
    {
        if (m_eventOnNewAchievement != null)
        {
            NewAchievementEventArgs eventArgs = new NewAchievementEventArgs(achievement);
            m_eventOnNewAchievement(this, eventArgs);
        }

        // The reward is credited after the handlers run, and any currency other than Diamonds is
        // added to gold. This needs the Game stored by Init; if m_game is still null, this throws
        // NullReferenceException.
        Achievement.Reward reward = achievement.GetReward();
        if (reward.Currency == ECurrency.Diamonds)
        {
            m_game.SharedState.PlayerDiamonds.Inc(reward.Amount);
        }
        else
        {
            m_game.SharedState.PlayerGold.Inc(reward.Amount);
        }

        // The unlock is reported with the reward amount and the currency's enum name, for example
        // "Diamonds".
        m_game.MainServerCommunications.SendIngameTransactionMessage("Game", "Unlock", "Achievement", achievement.Type, reward.Amount, reward.Currency.ToString());
    }

    //////////////////////////////////////////////////////////////////////////
    // Public methods and properties
    public ESide CurrentSide { get; private set; }
    public bool Automatch { get; private set; }

    public void Add<TAchievementType>(TAchievementType eType, Achievement achievement) where TAchievementType : struct
    {
        // The back-reference is set before the type check, so it stays set even when the key type
        // matches neither enum or Dictionary.Add throws on a duplicate. Casting through object is
        // needed because a generic struct cannot be cast directly to a specific enum type.
        achievement.AchievementsCollection = this;
        if (eType.GetType() == typeof(EOrderAchievementType))
        {
            m_allOrderAchievements.Add((EOrderAchievementType)(object)eType, achievement);
        }
        else if (eType.GetType() == typeof(EChaosAchievementType))
        {
            m_allChaosAchievements.Add((EChaosAchievementType)(object)eType, achievement);
        }
    }

    /// <summary>
    /// Returns null rather than throwing when the value was never added.
    /// </summary>
    public Achievement Find(EOrderAchievementType eAchievement)
    {
        if (!m_allOrderAchievements.ContainsKey(eAchievement))
        {
            return null;
        }

        return m_allOrderAchievements[eAchievement];
    }

    public Achievement Find(EChaosAchievementType eAchievement)
    {
        if (!m_allChaosAchievements.ContainsKey(eAchievement))
        {
            return null;
        }

        return m_allChaosAchievements[eAchievement];
    }

    public List<Achievement> FindAllAchievements(EAchievmentGroup eGroup)
    {
        List<Achievement> allAchievements = new List<Achievement>();

        // The side is derived from the group, and any group not mapped to Order is searched in the
        // Chaos dictionary.
        ESide eSide = Achievement.GetAchievementsSide(eGroup);
        if (eSide == ESide.Order)
        {
            foreach (Achievement achievement in m_allOrderAchievements.Values)
            {
                if (achievement.Group == eGroup)
                {
                    allAchievements.Add(achievement);
                }
            }
        }
        else
        {
            foreach (Achievement achievement in m_allChaosAchievements.Values)
            {
                if (achievement.Group == eGroup)
                {
                    allAchievements.Add(achievement);
                }
            }
        }

        return allAchievements;
    }

    public void UpdateGameCenter(ESide eSide, bool bForceUpdateAll)
    {
        // Keys are ID strings, so two achievements of one side that share an ID would make Add
        // throw once both are sent.
        Dictionary<string, float> percents = new Dictionary<string, float>();

        switch (eSide)
        {
        case ESide.Order:
            foreach (Achievement achievement in m_allOrderAchievements.Values)
            {
                if (achievement.WasRecentlyChanged || bForceUpdateAll)
                {
                    percents.Add(achievement.GameCenterID, achievement.GetPercents());
                }
            }
            break;

        case ESide.Chaos:
            foreach (Achievement achievement in m_allChaosAchievements.Values)
            {
                if (achievement.WasRecentlyChanged || bForceUpdateAll)
                {
                    percents.Add(achievement.GameCenterID, achievement.GetPercents());
                }
            }
            break;
        }

        // No call is made for an empty batch, which includes every side other than Order or Chaos.
        if (percents.Count > 0)
        {
            GameCenter.UpdateAchievements(percents);
        }
    }

    // Save and load from data storage
    // Achievements can only increase, never decrease, so it is safe to use arrays as storage for achievements
    public int[] GetProgressValues(ESide eSide)
    {
        List<int> entries;
        // Any side other than Order, including Unknown, reads the Chaos dictionary. The array has
        // one entry per achievement in enumeration order, and SetProgressValues relies on that
        // same order.
        if (eSide == ESide.Order)
        {
            entries = new List<int>(m_allOrderAchievements.Count);
            foreach (Achievement achievement in m_allOrderAchievements.Values)
            {
                entries.Add(achievement.Progress);
            }
        }
        else
        {
            entries = new List<int>(m_allChaosAchievements.Count);
            foreach (Achievement achievement in m_allChaosAchievements.Values)
            {
                entries.Add(achievement.Progress);
            }
        }

        return entries.ToArray();
    }

    public void SetProgressValues(ESide eSide, int[] allValues)
    {
        int nIndex = 0;
        if (eSide == ESide.Order)
        {
            foreach (Achievement achievement in m_allOrderAchievements.Values)
            {
                // A shorter array updates only the first achievements and leaves the rest
                // unchanged, while extra values are ignored; with 50 achievements and 48 values,
                // the last two keep their current progress.
                if (nIndex < allValues.Length)
                {
                    achievement.ForceSilentProgressUpdate(allValues[nIndex++]);
                }
            }
        }
        else
        {
            foreach (Achievement achievement in m_allChaosAchievements.Values)
            {
                if (nIndex < allValues.Length)
                {
                    achievement.ForceSilentProgressUpdate(allValues[nIndex++]);
                }
            }
        }
    }
}
