/*
 * Tracks the souls of dead warriors. It keeps a weighted strength total per side and a count per
 * warrior kind, and draws each live soul as one particle. SpawnNewSoul adds a soul and raises both
 * totals. Update moves the souls, lets buildings check for resurrection and rebuilds the particle
 * buffer. A building first calls ReserveSoulForResurrect, which takes a ready soul out of
 * m_allSouls, and later ResurrectReservedSoul, which hands the warrior back to its home. Totals
 * fall only through RemoveSoulFromLists, so a reserved soul still counts until it is resurrected
 * or its building is dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeadWarriorSoulsManager
{
    private readonly Battle               m_battle;
    private readonly ParticleSystem       m_soulsParticleSystem;

    private readonly List<DeadWarriorSoul>                 m_allSouls              = new List<DeadWarriorSoul>();
    /// <summary>
    /// Souls reserved by a building, at most one per building. They are no longer in m_allSouls, so
    /// they are neither updated nor drawn, but they still count in the totals below.
    /// </summary>
    private readonly Dictionary<LevelObjModel, DeadWarriorSoul> m_soulsForResurrect = new Dictionary<LevelObjModel, DeadWarriorSoul>(2);
    /// <summary>
    /// Weighted sum per side: 1 for Mercenary or Goblin, 2 for Knight or Orc, 4 for Paladin or
    /// Mutant. Two dead Knights and a Mercenary give Order a total of 5.
    /// </summary>
    private readonly Dictionary<ESide,         int>        m_soulsStrengthCount    = new Dictionary<ESide,         int>(2);
    /// <summary>
    /// Number of counted souls per warrior kind; only the six kinds added in the constructor are
    /// keys.
    /// </summary>
    private readonly Dictionary<EWarrior,      int>        m_soulsCount            = new Dictionary<EWarrior,      int>(6);

    #region Init

    /// <summary>
    /// Needs a scene object named Souls. Its particle system is placed 5 units in front of the
    /// active camera and parented to it so it follows the camera. The speed multipliers are set
    /// while no soul exists yet, so their loops over souls do nothing here.
    /// </summary>
    public DeadWarriorSoulsManager(Battle battle)
    {
        m_battle = battle;                    
        var soulGameObj        = GameObject.Find("Souls");
        m_soulsParticleSystem  = soulGameObj.GetComponent<ParticleSystem>();

        var camera             = m_battle.World.ActiveCamera.GameObject;
        soulGameObj.transform.position = camera.transform.position + camera.transform.forward * 5;
        soulGameObj.transform.parent   = camera.transform;

        UpdateMainBuildingLevel(ELevelObj.Castle);
        UpdateMainBuildingLevel(ELevelObj.MainCamp);
        m_soulsStrengthCount.Add(ESide.Order, 0);
        m_soulsStrengthCount.Add(ESide.Chaos, 0);

        m_soulsCount.Add(EWarrior.Mercenary, 0);
        m_soulsCount.Add(EWarrior.Knight,    0);
        m_soulsCount.Add(EWarrior.Paladin,   0);
        m_soulsCount.Add(EWarrior.Goblin,    0);
        m_soulsCount.Add(EWarrior.Orc,       0);
        m_soulsCount.Add(EWarrior.Mutant,    0);
    }
    #endregion

    public List<DeadWarriorSoul> List
    {
        get
        {
            return m_allSouls;
        }
    }

    public int GetSoulStrength(ESide eSide)
    {
        return m_soulsStrengthCount[eSide];
    }

    /// <summary>
    /// Searches only unreserved souls, in list order; a zero vector is returned when no soul of
    /// that kind is present.
    /// </summary>
    public FixedVector3 GetFirstDeadWarriorSoulPos(EWarrior eWarrior)
    {
        foreach (DeadWarriorSoul soul in m_allSouls)
            if (soul.WarriorData.Warrior == eWarrior)
                return soul.Position;

        return (FixedVector3)Vector3.zero;
    }

    public int GetSoulsCount(EWarrior eWarrior)
    {
        // Unknown is not a key in m_soulsCount, so it is answered here. Reserved souls are
        // included in the count.
        if (eWarrior == EWarrior.Unknown)
            return 0;

        return m_soulsCount[eWarrior];
    }

    public void MakeSureToNotUse(WarriorSoul warriorSoul)
    {
        foreach (DeadWarriorSoul soul in m_allSouls)
            soul.MakeSureToNotUse(warriorSoul);
    }

    /// <summary>
    /// Souls dropped here are taken out through RemoveSoulFromLists, so their strength and counts
    /// leave the totals.
    /// </summary>
    public void MakeSureToNotUse(LevelObjModel building)
    {
        if (m_soulsForResurrect.ContainsKey(building))
        {
            RemoveSoulFromLists(m_soulsForResurrect[building]);
            m_soulsForResurrect.Remove(building);
        }

        // Removes every unreserved soul whose home is this building and lowers the totals for each
        // one as it goes.
        m_allSouls.RemoveAll(soul =>
        {
            if (soul.WarriorData.Home != building)
                return false;
            RemoveSoulFromLists(soul);
            return true;
        });
    }

    public WarriorInBuilding GetWarriorAboutToResurrect(LevelObjModel building)
    {
        if (m_soulsForResurrect.ContainsKey(building))
        {
            DeadWarriorSoul soul = m_soulsForResurrect[building];
            return soul.WarriorData;
        }

        return null;
    }

    public bool ReserveSoulForResurrect(LevelObjModel building)
    {
        // A building keeps at most one reservation, so asking again just confirms it.
        if (m_soulsForResurrect.ContainsKey(building))
            return true;

        foreach (DeadWarriorSoul soul in m_allSouls)
        {
            // The first ready soul in list order with this home is taken.
            if (soul.ReadyToResurrect() && soul.WarriorData.Home == building)
            {
                soul.DisposeBody();
                m_soulsForResurrect.Add(building, soul);
                // Removing from m_allSouls inside the foreach works only because the method
                // returns at once; continuing the loop would fail on the changed list. The totals
                // are left alone until the soul is resurrected or dropped.
                m_allSouls.Remove(soul);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reverses the additions made in SpawnNewSoul, using the same weights.
    /// </summary>
    protected void RemoveSoulFromLists(DeadWarriorSoul soul)
    {
        EWarrior eWarrior = soul.WarriorData.Warrior;             
        switch (eWarrior)
        {
            case EWarrior.Mercenary:
                m_soulsStrengthCount[ESide.Order] -= 1;
                break;
            case EWarrior.Knight:
                m_soulsStrengthCount[ESide.Order] -= 2;
                break;
            case EWarrior.Paladin:
                m_soulsStrengthCount[ESide.Order] -= 4;
                break;
            case EWarrior.Goblin:
                m_soulsStrengthCount[ESide.Chaos] -= 1;
                break;
            case EWarrior.Orc:
                m_soulsStrengthCount[ESide.Chaos] -= 2;
                break;
            case EWarrior.Mutant:
                m_soulsStrengthCount[ESide.Chaos] -= 4;
                break;
        }
        m_soulsCount[soul.WarriorData.Warrior]--;
    }

    public void ResurrectReservedSoul(LevelObjModel building)
    {
        // The building must hold a reservation; otherwise this lookup throws.
        DeadWarriorSoul soul = m_soulsForResurrect[building];
        m_soulsForResurrect.Remove(building);

        ESide eSide = ItemDataManager.GetWarriorSide(soul.WarriorData.Warrior);
        // The warrior comes back at full health. The battle decides, per side, whether it is
        // forced to spawn.
        soul.WarriorData.HealthNow = soul.WarriorData.HealthMax;
        bool bForceSpawn = m_battle.ShouldSpawnWarriors(eSide);
        m_battle.God.AddWarriorToBuilding(soul.WarriorData.Home, soul.WarriorData, bForceSpawn);

        if (soul.WarriorData.Home != null)
            m_battle.God.RegisterNewWarriorCreated(soul.WarriorData.Warrior);

        // The totals are lowered only after the warrior has been handed back, which ends the
        // soul's share in them.
        RemoveSoulFromLists(soul);
    }

    public bool NotReady()
    {
        // True when the Souls object has no ParticleSystem; Update and SpawnNewSoul then do
        // nothing.
        if (m_soulsParticleSystem == null)
            return true;

        return false;
    }

    /// <summary>
    /// Soul speed multiplier per side, written only by UpdateMainBuildingLevel. SpawnNewSoul needs
    /// an entry for the warrior's side.
    /// </summary>
    private readonly Dictionary<ESide, FixedPoint> m_soulSpeedMultDict = new Dictionary<ESide, FixedPoint>();

    public void UpdateMainBuildingLevel(ELevelObj eLevelObj)
    {
        // With no building of this kind, the side's multiplier is left as it was, or stays unset
        // if it was never computed.
        if (m_battle.Game.World.LevelObjs.List(eLevelObj).Count == 0)
            return;

        ESide eSide = ItemDataManager.GetLevelObjSide(eLevelObj);
        int nBuildingLevel = m_battle.Game.World.LevelObjs.List(eLevelObj).First.Value.Soul.Level;
        // Level-up factor raised to (level - 1), then multiplied by the side factor. A level 1
        // building gives just the side factor; level 3 gives the level-up factor squared times it.
        // Only the first listed building's level is used.
        FixedPoint fSpeedMult = MathFixed.Pow(Global.Consts.Battle.Warriors.Souls.MainBuildingLevelUpSpeedMult, (FixedPoint)(nBuildingLevel - 1));
        fSpeedMult *= (eSide == ESide.Order) ? Global.Consts.Battle.Warriors.Souls.OrderSoulSpeedMult : Global.Consts.Battle.Warriors.Souls.ChaosSoulSpeedMult;
        m_soulSpeedMultDict[eSide] = fSpeedMult;

        // Souls already in flight are re-speeded too, but only those of this building's side.
        foreach (DeadWarriorSoul soul in m_allSouls)
        {
            EWarrior eWarrior = soul.WarriorData.Warrior;
            ESide eWarriorSide = ItemDataManager.GetWarriorSide(eWarrior);
            if (eWarriorSide == eSide)
                soul.UpdateSpeed(fSpeedMult);
        }
    }

    protected bool CanSpawnNewSoul(WarriorInBuilding warriorData)
    {
        // A soul is made only for a warrior whose home exists and is still alive.
        bool bCanSpawnFromBuilding = warriorData.Home != null && warriorData.Home.IsAlive;
        return bCanSpawnFromBuilding;
    }

    public DeadWarriorSoul SpawnNewSoul(FixedVector3 vVisualPosition, FixedVector3 vPhysicalPosition, WarriorInBuilding warriorData, WarriorSoul deadSoul)
    {
        // When either check fails, null is returned and nothing is counted.
        if (NotReady() || !CanSpawnNewSoul(warriorData))
            return null;

        var soul = new DeadWarriorSoul();
        ESide eSide = ItemDataManager.GetWarriorSide(warriorData.Warrior);
        FixedPoint fSoulSpeedMult = m_soulSpeedMultDict[eSide];
        soul.Init(vVisualPosition, vPhysicalPosition, warriorData, deadSoul, m_battle.ItemManager, fSoulSpeedMult);

        EWarrior eWarrior  = warriorData.Warrior;
        switch (eWarrior)
        {
            case EWarrior.Mercenary:
                m_soulsStrengthCount[ESide.Order] += 1;
                break;
            case EWarrior.Knight:
                m_soulsStrengthCount[ESide.Order] += 2;
                break;
            case EWarrior.Paladin:
                m_soulsStrengthCount[ESide.Order] += 4;
                break;
            case EWarrior.Goblin:
                m_soulsStrengthCount[ESide.Chaos] += 1;
                break;
            case EWarrior.Orc:
                m_soulsStrengthCount[ESide.Chaos] += 2;
                break;
            case EWarrior.Mutant:
                m_soulsStrengthCount[ESide.Chaos] += 4;
                break;
        }
        m_soulsCount[warriorData.Warrior]++;

        m_allSouls.Add(soul);
        return soul;
    }

    public void Update(FixedPoint fDeltaTime)
    {
        if (NotReady())
            return;

        // During their update, souls add the building souls they reach to this list. Each building
        // soul checks for resurrection only after every soul has moved.
        var soulsForResurrection = new List<LevelObjSoul>();
        foreach (DeadWarriorSoul soul in m_allSouls)
            soul.Update(fDeltaTime, soulsForResurrection);

        foreach (LevelObjSoul objSoul in soulsForResurrection)
            objSoul.CheckForPossibilityToResurrect(false);          

        var orderColor   = new Color32(0x20, 0xCD, 0xFF, 0xFF);
        // Both side colours are halved in brightness while the camera dims the GUI.
        var orderColorCD = Global.Math.Dim(orderColor, (FixedPoint)(m_battle.Game.World.ActiveCamera.ForceDimGUI ? 0.5f : 1.0f));
        var chaosColor   = new Color32(0xCD, 0x21, 0x17, 0xFF);
        var chaosColorCD = Global.Math.Dim(chaosColor, (FixedPoint)(m_battle.Game.World.ActiveCamera.ForceDimGUI ? 0.5f : 1.0f));

        // The buffer is rebuilt every frame with one particle per unreserved soul and replaces all
        // the particles the system held.
        var particles = new ParticleSystem.Particle[m_allSouls.Count];
        int i = 0;
        foreach (DeadWarriorSoul soul in m_allSouls)
        {
            // Game y and z are swapped into Unity's axes, the same swizzle Entity3D.Position uses.
            particles[i].position = new FixedVector3(soul.Position.x, soul.Position.z, soul.Position.y).ToVector3();
            particles[i].lifetime = 1.0f;
            ESide eSide = ItemDataManager.GetWarriorSide(soul.WarriorData.Warrior);
            particles[i].color = eSide == ESide.Order ? orderColorCD : chaosColorCD;
            particles[i].size  = soul.Size.ToFloat();
            i++;
        }
        m_soulsParticleSystem.SetParticles(particles, m_allSouls.Count);
    }
}
