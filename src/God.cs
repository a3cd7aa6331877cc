/*
 * Runs a battle's world-level bookkeeping. It creates buildings and swaps their models by level,
 * and turns destroyed buildings into replacement objects. It counts warriors by type, in total,
 * while housed in buildings and while trapped. It spawns warriors from buildings or onto the
 * field, disposes of warriors, and sets warrior animation speeds from their stats. Three queues
 * (buildings to flatten, buildings to spawn from, warriors to dispose) collect requests and are
 * drained in batches: Update disposes first and then spawns, while FlattenOldLevelObjs is called
 * separately. The per-type counters and per-side health statistics are shared state, changed by
 * purchase, spawn, return-home, trap and kill calls.
 */
using System;
using System.Collections.Generic;

public class God {
    readonly Game m_game;
    readonly ItemDataManager m_itemManager;
    readonly Battle m_battle;

    /// <summary>
    /// Warriors queued for removal on the next Update; RegisterWarriorForDisposal's Contains check
    /// keeps each one in the list at most once per batch.
    /// </summary>
    readonly LinkedList<WarriorModel> m_disposableWarriors = new LinkedList<WarriorModel>();
    /// <summary>
    /// Buildings queued to spawn one warrior each on the next Update; nothing deduplicates entries,
    /// so a building queued twice spawns twice.
    /// </summary>
    readonly LinkedList<LevelObjModel> m_spawnWarriorsBuildingsList = new LinkedList<LevelObjModel>();
    /// <summary>
    /// Buildings queued for FlattenOldLevelObjs; AddLevelObjForFlattening keeps each one in the
    /// list at most once.
    /// </summary>
    readonly LinkedList<LevelObjModel> m_allLevelObjsForFlattening = new LinkedList<LevelObjModel>();
    /// <summary>
    /// Warriors per type held in building containers (waiting or spawning). AddWarriorToBuilding
    /// raises it, and a spawn from an ordinary building lowers it.
    /// </summary>
    readonly Dictionary<EWarrior, int> m_warriorsInBuildingsCount = new Dictionary<EWarrior, int>(8);
    /// <summary>
    /// Warriors per type counted as existing. RegisterNewWarriorCreated raises it,
    /// RegisterWarriorKilled lowers it, and returning home leaves it unchanged.
    /// </summary>
    readonly Dictionary<EWarrior, int> m_warriorsTotalCount = new Dictionary<EWarrior, int>(8);
    /// <summary>
    /// Holds only Order and Chaos entries, so HealthStatistics throws KeyNotFoundException for any
    /// other side value.
    /// </summary>
    readonly Dictionary<ESide, God.HealthStatisticsData> m_allHealthStatistics = new Dictionary<ESide, God.HealthStatisticsData>(2);

    /// <summary>
    /// Trapped warriors per side, all types included; changed only through
    /// ChangeTrapperWarriorsCounters.
    /// </summary>
    readonly Dictionary<ESide, int> TrappedAllWarriorsCount;
    /// <summary>
    /// Trapped ChiefPaladin and SuperMutant warriors per side; always a subset of
    /// TrappedAllWarriorsCount.
    /// </summary>
    readonly Dictionary<ESide, int> TrappedSpecialWarriorsCount;


    public God (Game game, Battle battle, World world) {
        m_game = game;
        m_itemManager = game.SharedState.ItemManager;
        m_battle = battle;
        World = world;

        // Seeds every integer from 0 to MAX-1, cast to EWarrior, with zero, so the later ++, --
        // and reads never hit a missing key.
        for (int i = 0; i < (int)EWarrior.MAX; i++) {
            m_warriorsInBuildingsCount[(EWarrior)i] = 0;
            m_warriorsTotalCount[(EWarrior)i] = 0;
        }

        m_allHealthStatistics.Add(ESide.Order, new HealthStatisticsData());
        m_allHealthStatistics.Add(ESide.Chaos, new HealthStatisticsData());
        TrappedAllWarriorsCount = new Dictionary<ESide, int> { { ESide.Order, 0 }, { ESide.Chaos, 0 } };
        TrappedSpecialWarriorsCount = new Dictionary<ESide, int> { { ESide.Order, 0 }, { ESide.Chaos, 0 } };
    }

    public World World { get; private set; }

    /// <summary>
    /// Returns the shared instance rather than a copy, so callers add to its fields in place, as
    /// NotifyDamageDoneToWarrior does.
    /// </summary>
    public HealthStatisticsData HealthStatistics (ESide eSide) {
        return m_allHealthStatistics [eSide];
    }

    //создание камеры
    public SmartCamera CreateSmartCamera () {
        // The camera is built only once; later calls return the existing World.ActiveCamera
        // unchanged.
        if (World.ActiveCamera == null) {
            World.ActiveCamera = new SmartCamera();
            // Unity's GameObject.Find looks the object up by the name "Main Camera" and yields
            // null when no active object has that name.
            World.ActiveCamera.GameObject = UnityEngine.GameObject.Find("Main Camera");

            // The soul gets both the camera and the game, and is attached to the camera so each
            // can reach the other.
            CameraSoul cameraSoul = new CameraSoul();
            cameraSoul.Camera = World.ActiveCamera;
            cameraSoul.Game = m_game;

            World.ActiveCamera.Soul = cameraSoul;
        }
        return World.ActiveCamera;
    }

    //Обновление модельки и текстуры
    public void UpdateModelAndTexture (LevelObjModel levelObjModel) {
        // Soul.Level 1 to 3 maps to array index 0 to 2. For example, a level 2 Castle gives index
        // 1 and so Castle_Level2. Any other level returns without changing the model.
        int nLevelIdx = levelObjModel.Soul.Level - 1;
        if (nLevelIdx < 0 || nLevelIdx > 2) {
            return;
        }

        UnityEngine.GameObject prfbModel = null;
        // Only Order uses the Order prefab table; every other side falls into the Chaos branch.
        if (levelObjModel.Side == ESide.Order) {
            EOrderLevelObjModels eOrderModel = EOrderLevelObjModels.Unknown;
            // Building types not listed here keep Unknown, so no prefab is chosen and the model is
            // left as it is.
            switch (levelObjModel.LevelObj) {
            case ELevelObj.Castle:
                eOrderModel = new EOrderLevelObjModels[] { EOrderLevelObjModels.Castle_Level1, EOrderLevelObjModels.Castle_Level2, EOrderLevelObjModels.Castle_Level3 } [nLevelIdx];
                break;
            case ELevelObj.Cottage:
                eOrderModel = new EOrderLevelObjModels[] { EOrderLevelObjModels.Cottage_Level1, EOrderLevelObjModels.Cottage_Level2, EOrderLevelObjModels.Cottage_Level3 } [nLevelIdx];
                break;
            case ELevelObj.Temple:
                eOrderModel = new EOrderLevelObjModels[] { EOrderLevelObjModels.Temple_Level1, EOrderLevelObjModels.Temple_Level2, EOrderLevelObjModels.Temple_Level3 } [nLevelIdx];
                break;
            case ELevelObj.GuardTower:
                eOrderModel = new EOrderLevelObjModels[] { EOrderLevelObjModels.GuardTower_Level1, EOrderLevelObjModels.GuardTower_Level2, EOrderLevelObjModels.GuardTower_Level3 } [nLevelIdx];
                break;
            case ELevelObj.CannonTower:
                eOrderModel = new EOrderLevelObjModels[] { EOrderLevelObjModels.CannonTower_Level1, EOrderLevelObjModels.CannonTower_Level2, EOrderLevelObjModels.CannonTower_Level3 } [nLevelIdx];
                break;
            }
            if (eOrderModel != EOrderLevelObjModels.Unknown) {
                // The enum value doubles as the index into the battle's Order prefab array, so the
                // array order must match the enum.
                prfbModel = m_battle.m_prfbOrderLevelObjs [(int)eOrderModel];
            }
        } else {
            EChaosLevelObjModels eChaosModel = EChaosLevelObjModels.Unknown;
            switch (levelObjModel.LevelObj) {
            case ELevelObj.MainCamp:
                eChaosModel = new EChaosLevelObjModels[] { EChaosLevelObjModels.MainCamp_Level1, EChaosLevelObjModels.MainCamp_Level2, EChaosLevelObjModels.MainCamp_Level3 } [nLevelIdx];
                break;
            case ELevelObj.Slaughterhouse:
                eChaosModel = new EChaosLevelObjModels[] { EChaosLevelObjModels.Slaughterhouse_Level1, EChaosLevelObjModels.Slaughterhouse_Level2, EChaosLevelObjModels.Slaughterhouse_Level3 } [nLevelIdx];
                break;
            case ELevelObj.SlavesCage:
                eChaosModel = new EChaosLevelObjModels[] { EChaosLevelObjModels.SlavesCage_Level1, EChaosLevelObjModels.SlavesCage_Level2, EChaosLevelObjModels.SlavesCage_Level3 } [nLevelIdx];
                break;
            case ELevelObj.ScoutTower:
                eChaosModel = new EChaosLevelObjModels[] { EChaosLevelObjModels.ScoutTower_Level1, EChaosLevelObjModels.ScoutTower_Level2, EChaosLevelObjModels.ScoutTower_Level3 } [nLevelIdx];
                break;
            case ELevelObj.PoisonTower:
                eChaosModel = new EChaosLevelObjModels[] { EChaosLevelObjModels.PoisonTower_Level1, EChaosLevelObjModels.PoisonTower_Level2, EChaosLevelObjModels.PoisonTower_Level3 } [nLevelIdx];
                break;
            }
            if (eChaosModel != EChaosLevelObjModels.Unknown) {
                // Same enum-as-index rule as the Order table, applied to the Chaos prefab array.
                prfbModel = m_battle.m_prfbChaosLevelObjs [(int)eChaosModel];
            }
        }

        // The new instance takes the old object's local position, rotation and scale. The old
        // GameObject is only read for that transform before the model's reference is replaced.
        if (prfbModel != null) {
            UnityEngine.GameObject gameObjOld = levelObjModel.GameObject;
            levelObjModel.GameObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prfbModel);
            levelObjModel.GameObject.transform.localPosition = gameObjOld.transform.localPosition;
            levelObjModel.GameObject.transform.localRotation = gameObjOld.transform.localRotation;
            levelObjModel.GameObject.transform.localScale = gameObjOld.transform.localScale;

            // The soul refresh runs after the new GameObject is attached, so it works on the
            // swapped model.
            levelObjModel.Soul.UpdateLevelObj();
        }
    }

    //создание здания
    public LevelObjModel CreateLevelObj (UnityEngine.GameObject prfbObj, int nLevel, FixedVector3 vPosition, FixedPoint fRotation) {
        // Stays null, and is returned as null, when the prefab has no LevelObjData component.
        LevelObjModel levelObj = null;

        LevelObjData levelObjData = prfbObj.GetComponent<LevelObjData>();
        if (levelObjData != null) {
            ELevelObj eLevelObj = levelObjData.m_levelObj;
            levelObj = World.LevelObjs.Create(prfbObj);
            levelObj.Position = vPosition;
            levelObj.Rotation = fRotation;

            LevelObjSoul soul = levelObj.Soul;
            // StartBuilding runs first, and the phase is then forced to MAX, so the object skips
            // gradual construction.
            soul.StartBuilding();
            soul.LevelObjPhase.Value = Phase.MAX;
            // A building place starts Normal; every other object stays Building, and as its phase is
            // already at MAX its first update makes it Normal.
            soul.LevelObjState = (eLevelObj == ELevelObj.BuildingPlace) ? ELevelObjState.Normal : ELevelObjState.Building;
            // Level must be set before UpdateModelAndTexture, which reads Soul.Level to pick the
            // prefab; level 0 or above 3 keeps the Create model.
            soul.Level = nLevel;

            UpdateModelAndTexture(levelObj);

            soul.UpdateLevelObj();

            // Health is filled only after the model swap and soul update, so it takes HealthMax as
            // it stands once level and model are in place.
            levelObj.HealthNow = levelObj.HealthMax;
        }

        return levelObj;
    }

    /// <summary>
    /// Forwards straight to the battle; this class keeps no record of the destroyed building
    /// itself.
    /// </summary>
    public void NotifyBuildingDestroyed (LevelObjModel model) {
        m_battle.NotifyLevelObjDestroyed(model);
    }

    /// <summary>
    /// The Contains scan is linear in the queue length but prevents flattening the same building
    /// twice in one batch.
    /// </summary>
    public void AddLevelObjForFlattening (LevelObjModel buildingModel) {
        if (!m_allLevelObjsForFlattening.Contains(buildingModel)) {
            m_allLevelObjsForFlattening.AddLast(buildingModel);
        }
    }

    /// <summary>
    /// Removes the enchantment, then optionally places the prefab's replacement object in the
    /// building's spot, then notifies the battle and destroys the original model.
    /// </summary>
    protected void FlattenLevelObj (LevelObjModel buildingModel) {
        LevelObjSoul levelObjSoul = buildingModel.Soul;
        levelObjSoul.RemoveEnchantment();

        UnityEngine.GameObject levelObjGameObject = buildingModel.GameObject;
        LevelObjData levelObjData = levelObjGameObject.GetComponent<LevelObjData>();
        UnityEngine.GameObject prfbReplace = levelObjData.m_prfbReplaceOnDestruction;
        if (prfbReplace != null) {
            // Keeps the building's x and y but forces z to the constant level-object height, so
            // the replacement sits at the standard depth.
            FixedVector3 vNewBuildingPosition = new FixedVector3(buildingModel.Position.x, buildingModel.Position.y, Global.Consts.Battle.LevelObjs.PosZ);
            // The replacement always starts at level 1 with the old rotation and goes through the
            // full CreateLevelObj setup, including phase MAX and full health.
            LevelObjModel newModel = CreateLevelObj(prfbReplace, 1, vNewBuildingPosition, buildingModel.Rotation);
            if (newModel != null) {
                // Only a replacement that is a building place is raised from underground.
                if (newModel.LevelObj == ELevelObj.BuildingPlace) {
                    newModel.Soul.RaiseFromUnderground();
                }

                // The AI tower value carries over so the site keeps its weight for the AI after
                // the swap.
                newModel.AITowerValue = buildingModel.AITowerValue;
            }
        }

        // The battle is notified while the model is still in World.LevelObjs; Destroy follows.
        m_battle.NotifyLevelObjIsDisposed(buildingModel);
        World.LevelObjs.Destroy(buildingModel);
    }

    /// <summary>
    /// Replaces a building place with a new building at the same position, rotation and AI value.
    /// Unlike CreateLevelObj it leaves phase and level as Create and StartBuilding set them.
    /// </summary>
    public LevelObjModel BuildAtBuildingPlace (LevelObjModel buildingPlace, UnityEngine.GameObject prfbLevelObj) {
        LevelObjModel model = World.LevelObjs.Create(prfbLevelObj);
        // The model swap runs before Position is set, so the new GameObject copies the transform
        // of the one Create made.
        UpdateModelAndTexture(model);
        model.Position = buildingPlace.Position;
        model.Rotation = buildingPlace.Rotation;
        model.Scale = FixedPoint.One;
        model.TintColor = UnityEngine.Color.white;
        model.AITowerValue = buildingPlace.AITowerValue;

        LevelObjSoul soul = model.Soul;
        soul.StartBuilding();
        soul.UpdateLevelObj();

        // Highlighting is cleared before the building place is destroyed.
        buildingPlace.Highlighting = LevelObjModel.EHighlighting.None;
        World.LevelObjs.Destroy(buildingPlace);

        return model;
    }

    /// <summary>
    /// Builds with no building place to inherit from. Order buildings are turned to face the Castle
    /// when one exists; other sides keep rotation zero, and the AI value is zero.
    /// </summary>
    public LevelObjModel BuildAtGivenPlace (UnityEngine.Vector3 vGroundPosition, UnityEngine.GameObject prfbLevelObj) {
        LevelObjModel model = World.LevelObjs.Create(prfbLevelObj);
        UpdateModelAndTexture(model);

        model.Position = (FixedVector3)vGroundPosition;
        model.Rotation = FixedPoint.Zero;
        if (model.Side == ESide.Order) {
            LevelObjModel castle = World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
            if (castle != null) {
                // Rotation about Z from the new building's ground position toward the castle's
                // position.
                model.Rotation = Global.Math.FindRotationAroundZ((FixedVector3)vGroundPosition, castle.Position);
            }
        }
        model.Scale = FixedPoint.One;
        model.TintColor = UnityEngine.Color.white;
        model.AITowerValue = FixedPoint.Zero;

        LevelObjSoul soul = model.Soul;
        soul.StartBuilding();
        soul.UpdateLevelObj();

        return model;
    }

    //урон, нанесённый воину
    public void NotifyDamageDoneToWarrior (EWarrior eWarrior, FixedPoint fDamage) {
        // The damage is credited to the damaged warrior's own side, so m_fDamageHP per side is
        // damage that side has taken.
        ESide side = ItemDataManager.GetWarriorSide(eWarrior);
        HealthStatistics(side).m_fDamageHP += fDamage;

        // The reward is the damage rounded to an integer; for example, 2.6 becomes 3 blood.
        int nDamageReward = MathFixed.RoundToInt(fDamage);
        m_battle.NotifyBloodIncomeFromDamage(nDamageReward);
    }

    //уведомление об изменении веры
    public void NotifyFaithChange (int nFaith) {
        m_battle.NotifyFaithChange(nFaith);
    }

    //уведомление об изменении еды
    public void NotifyOrderFoodChange (int nOrderFood) {
        m_battle.NotifyOrderFoodChange(nOrderFood);
    }

    //проверяем разрушенные здания
    public void FlattenOldLevelObjs () {
        // Flattens the queued buildings in the order they were added, then empties the queue.
        foreach (LevelObjModel levelObj in m_allLevelObjsForFlattening) {
            FlattenLevelObj(levelObj);
        }
        m_allLevelObjsForFlattening.Clear();
    }

    //задаем анимации двигаться
    public void ResetWarriorAnimationSpeeds (WarriorModel warriorModel) {
        // Run speed works out to soul Speed / coefficient / scale, because the base speed cancels
        // against the speed multiplier. For example, Speed 6, coefficient 3, scale 1 and debug
        // multiplier 1 give a Run speed of 2.
        FixedPoint fWarriorBaseSpeed = m_itemManager.GetWarriorSpeed(warriorModel.Warrior);
        FixedPoint fWarriorAttackNormal1Duration = m_itemManager.GetWarriorNormalAttackDuration(warriorModel.Warrior, EAttackType.Normal1);
        FixedPoint fWarriorAttackNormal2Duration = m_itemManager.GetWarriorNormalAttackDuration(warriorModel.Warrior, EAttackType.Normal2);
        FixedPoint fWarriorAttackRareDuration = m_itemManager.GetWarriorRareAttackDuration(warriorModel.Warrior);
        // With no soul, both multipliers are 1, so the animations play at base rates.
        FixedPoint fWarriorAttackMult = (warriorModel.Soul == null) ? FixedPoint.One : warriorModel.Soul.AttackSpeedMultEffective;
        FixedPoint fWarriorSpeedMult = (warriorModel.Soul == null) ? FixedPoint.One : warriorModel.Soul.Speed / fWarriorBaseSpeed;
        // The battle's DebugTimeMult scales both attack and movement animations.
        fWarriorAttackMult *= m_battle.DebugTimeMult;
        fWarriorSpeedMult *= m_battle.DebugTimeMult;

        //set animation speed
        FixedPoint fRunAnimationSpeedCoefficient = GetRunAnimationSpeedCoeficient(warriorModel.Warrior);
        UnityEngine.Animation animations = warriorModel.GameObject.animation;
        animations ["Run"].speed = (fWarriorBaseSpeed / fRunAnimationSpeedCoefficient / warriorModel.Scale * fWarriorSpeedMult).ToFloat();
        // Flee always mirrors Run's computed speed.
        animations ["Flee"].speed = animations ["Run"].speed;
        // normalizedSpeed = attack multiplier / duration, so one clip plays in duration /
        // multiplier seconds. For example, a 0.5 s attack with multiplier 2 plays in 0.25 s.
        animations ["AttackNormal1"].normalizedSpeed = ((FixedPoint)1 / (fWarriorAttackNormal1Duration / fWarriorAttackMult)).ToFloat();
        animations ["AttackNormal2"].normalizedSpeed = ((FixedPoint)1 / (fWarriorAttackNormal2Duration / fWarriorAttackMult)).ToFloat();
        animations ["AttackRare"].normalizedSpeed = ((FixedPoint)1 / (fWarriorAttackRareDuration / fWarriorAttackMult)).ToFloat();
        // Death clips depend only on scale and the debug multiplier, not on the soul's speed or
        // attack stats.
        animations ["Death1"].speed = ((FixedPoint)1f / warriorModel.Scale * m_battle.DebugTimeMult).ToFloat();
        animations ["Death2"].speed = ((FixedPoint)1f / warriorModel.Scale * m_battle.DebugTimeMult).ToFloat();
        // The release clips also take the DeathReleaseAnimationSpeed constant.
        animations ["DeathRelease1"].speed = ((FixedPoint)1f / warriorModel.Scale * m_battle.DebugTimeMult * Global.Consts.Battle.Warriors.DeathReleaseAnimationSpeed).ToFloat();
        animations ["DeathRelease2"].speed = ((FixedPoint)1f / warriorModel.Scale * m_battle.DebugTimeMult * Global.Consts.Battle.Warriors.DeathReleaseAnimationSpeed).ToFloat();

        // The soul's AnimationSpeedMult is applied on top of the absolute speeds just set. Reset
        // always rebuilds from base values first, so repeated calls do not compound.
        FixedPoint fWarriorAnimatioSpeedMult = (warriorModel.Soul == null) ? FixedPoint.One : warriorModel.Soul.AnimationSpeedMult;
        MultiplyWarriorAnimationSpeeds(warriorModel, fWarriorAnimatioSpeedMult);
    }

    /// <summary>
    /// Gives the divisor that turns movement speed into Run clip speed; any warrior type not listed
    /// gets zero.
    /// </summary>
    private FixedPoint GetRunAnimationSpeedCoeficient (EWarrior eWarrior) {
        switch (eWarrior) {
        case EWarrior.Mercenary:
        case EWarrior.Knight:
        case EWarrior.Goblin:
        case EWarrior.Orc:
            return 3;
        case EWarrior.Mutant:
            return 4;
        case EWarrior.Paladin:
        case EWarrior.ChiefPaladin:
        case EWarrior.SuperMutant:
            return (FixedPoint)4.8f;
        }
        return FixedPoint.Zero;
    }

    //задаем анимации не двигаться
    public void PauseWarriorAnimations (WarriorModel warriorModel) {
        // Zero times any later multiplier stays zero, so the clips stay frozen until
        // ResetWarriorAnimationSpeeds recomputes absolute speeds.
        MultiplyWarriorAnimationSpeeds(warriorModel, FixedPoint.Zero);
    }

    //умножаем скорость анимации
    private void MultiplyWarriorAnimationSpeeds (WarriorModel warriorModel, FixedPoint fMult) {
        // In Unity, normalizedSpeed is speed divided by clip length, so multiplying speed here
        // also scales the attack clips' normalizedSpeed.
        float fMultF = fMult.ToFloat();
        UnityEngine.Animation animations = warriorModel.GameObject.animation;
        animations ["Run"].speed *= fMultF;
        animations ["Flee"].speed *= fMultF;
        animations ["AttackNormal1"].speed *= fMultF;
        animations ["AttackNormal2"].speed *= fMultF;
        animations ["AttackRare"].speed *= fMultF;
        animations ["Death1"].speed *= fMultF;
        animations ["Death2"].speed *= fMultF;
        animations ["DeathRelease1"].speed *= fMultF;
        animations ["DeathRelease2"].speed *= fMultF;
    }

    public int GetWarriorsInBuildingsCount (EWarrior eWarrior) {
        return m_warriorsInBuildingsCount [eWarrior];
    }

    /// <summary>
    /// For example, with 10 live Order warriors and 3 trapped, 1 of them a ChiefPaladin, the result
    /// is 10 - (3 - 1) = 8.
    /// </summary>
    public int GetLiveAndFreeWarriorsTotalCount (ESide eSide) {
        int nLiveWarriors = GetLiveWarriorsTotalCount(eSide);
        // Trapped special warriors are excluded from the subtraction because
        // GetLiveWarriorsTotalCount never includes ChiefPaladin or SuperMutant, so subtracting
        // them would undercount.
        int nTrappedWarriors = TrappedAllWarriorsCount [eSide] - TrappedSpecialWarriorsCount [eSide];

        return nLiveWarriors - nTrappedWarriors;
    }

    /// <summary>
    /// Sums only the three basic types of the given side; any side other than Order is counted as
    /// Chaos.
    /// </summary>
    private int GetLiveWarriorsTotalCount (ESide eSide) {
        int nResult = 0;
        if (eSide == ESide.Order) {
            nResult += GetWarriorsTotalCount(EWarrior.Mercenary);
            nResult += GetWarriorsTotalCount(EWarrior.Knight);
            nResult += GetWarriorsTotalCount(EWarrior.Paladin);
        } else {
            nResult += GetWarriorsTotalCount(EWarrior.Goblin);
            nResult += GetWarriorsTotalCount(EWarrior.Orc);
            nResult += GetWarriorsTotalCount(EWarrior.Mutant);
        }

        return nResult;
    }

    /// <summary>
    /// Weighs the basic types 1, 2 and 4. For example, 3 Mercenaries, 2 Knights and 1 Paladin give
    /// 3 + 4 + 4 = 11.
    /// </summary>
    public int GetLiveWarriorsTotalStrength (ESide eSide) {
        int nResult = 0;
        if (eSide == ESide.Order) {
            nResult += GetWarriorsTotalCount(EWarrior.Mercenary);
            nResult += GetWarriorsTotalCount(EWarrior.Knight) * 2;
            nResult += GetWarriorsTotalCount(EWarrior.Paladin) * 4;
        } else {
            nResult += GetWarriorsTotalCount(EWarrior.Goblin) * 1;
            nResult += GetWarriorsTotalCount(EWarrior.Orc) * 2;
            nResult += GetWarriorsTotalCount(EWarrior.Mutant) * 4;
        }

        return nResult;
    }

    public int GetWarriorsTotalCount (EWarrior eWarrior) {
        return m_warriorsTotalCount [eWarrior];
    }

    /// <summary>
    /// Each overload builds a WarriorInBuilding through the item manager from different inputs and
    /// passes it to the core AddWarriorToBuilding. Only overloads taking bSpawnNow can use the
    /// spawning container; the others use waiting.
    /// </summary>
    public WarriorInBuilding AddWarriorToBuilding (LevelObjModel building, EWarrior eWarrior, bool bSpawnNow) {
        WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building);
        AddWarriorToBuilding(building, warriorInBuilding, bSpawnNow);
        return warriorInBuilding;
    }

    public WarriorInBuilding AddWarriorToBuilding (LevelObjModel building, EWarrior eWarrior, int nLevel) {
        WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building, nLevel);
        AddWarriorToBuilding(building, warriorInBuilding, false);
        return warriorInBuilding;
    }

    public WarriorInBuilding AddWarriorToBuilding (LevelObjModel building, EWarrior eWarrior, bool bAlmostLeveled, int nLevel) {
        WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building, nLevel, bAlmostLeveled);
        AddWarriorToBuilding(building, warriorInBuilding, false);
        return warriorInBuilding;
    }

    public WarriorInBuilding AddWarriorToBuilding (LevelObjModel building, EWarrior eWarrior, int nLevel, bool bSpawnNow) {
        WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building, nLevel);
        AddWarriorToBuilding(building, warriorInBuilding, bSpawnNow);
        return warriorInBuilding;
    }

    /// <summary>
    /// Rebuilds the building entry from an existing warrior model and always places it in the
    /// waiting container.
    /// </summary>
    protected WarriorInBuilding AddWarriorToBuilding (LevelObjModel building, WarriorModel warrior) {
        WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(warrior);
        AddWarriorToBuilding(building, warriorInBuilding, false);
        return warriorInBuilding;
    }

    /// <summary>
    /// Trap entries go straight into the trap's waiting container rather than through
    /// AddWarriorToBuilding, so m_warriorsInBuildingsCount stays unchanged while the trapped
    /// counters rise.
    /// </summary>
    public void AddWarriorToTrap (LevelObjModel trap, WarriorModel warrior) {
        WarriorInBuilding warriorData = m_itemManager.GetWarriorData(warrior);

        trap.Soul.AllWarriorsWaiting.Add(warriorData);
        // The battle makes sure no model keeps targeting the trapped warrior.
        m_battle.MakeSureNoOneTargetsWarrior(warrior);

        IncrementTrappedWarriorsCounters(warrior.Warrior, warrior.Side);
    }

    private void IncrementTrappedWarriorsCounters (EWarrior eWarrior, ESide eWarriorSide) {
        ChangeTrapperWarriorsCounters(eWarrior, eWarriorSide, 1);
    }

    /// <summary>
    /// Public counterpart of the increment, so code that frees a trapped warrior can undo the
    /// count.
    /// </summary>
    public void DecrementTrappedWarriorsCounters (EWarrior eWarrior, ESide eWarriorSide) {
        ChangeTrapperWarriorsCounters(eWarrior, eWarriorSide, -1);
    }

    private void ChangeTrapperWarriorsCounters (EWarrior eWarrior, ESide eWarriorSide, int nCounterDelta) {
        // The all-warriors count always changes; the special count changes only for ChiefPaladin
        // and SuperMutant, keeping it a subset.
        TrappedAllWarriorsCount [eWarriorSide] += nCounterDelta;

        if (eWarrior == EWarrior.ChiefPaladin || eWarrior == EWarrior.SuperMutant) {
            TrappedSpecialWarriorsCount [eWarriorSide] += nCounterDelta;
        }
    }

    public void RegisterNewWarriorCreated (EWarrior eWarrior) {
        // The total rises for every type, but only the six basic types trigger a GUI zoom.
        m_warriorsTotalCount [eWarrior]++;

        ESide warriorSide = ItemDataManager.GetWarriorSide(eWarrior);
        BattleGUI gui = m_battle.GUI;
        // The zoom plays only when a GUI exists and the warrior belongs to the local player's
        // side.
        if (gui != null && warriorSide == m_game.SharedState.Side) {
            switch (eWarrior) {
            case EWarrior.Mercenary:
            case EWarrior.Goblin:
                gui.WarriorWeakCountText.PlayZoomAnimation();
                break;
            case EWarrior.Knight:
            case EWarrior.Orc:
                gui.WarriorAverageCountText.PlayZoomAnimation();
                break;
            case EWarrior.Paladin:
            case EWarrior.Mutant:
                gui.WarriorStrongCountText.PlayZoomAnimation();
                break;
            }
        }
    }

    //регистрируем убийство
    public void RegisterWarriorKilled (EWarrior eWarrior) {
        // Within this class it is used when a freshly spawned warrior loses its home because its
        // building is dead or not Normal.
        m_warriorsTotalCount [eWarrior] = m_warriorsTotalCount [eWarrior] - 1;
    }

    public void AddWarriorToBuilding (LevelObjModel building, WarriorInBuilding warriorInBuilding, bool bSpawnNow) {
        // Spawning entries are drawn from by SpawnRandomWarriorFromBuildingNow; waiting entries
        // are not drawn from there.
        WarriorsInBuildingContainer warriorsContainer = bSpawnNow ? building.Soul.AllWarriorsSpawning : building.Soul.AllWarriorsWaiting;
        warriorsContainer.Add(warriorInBuilding);
        m_warriorsInBuildingsCount [warriorInBuilding.Warrior]++;
    }

    //пытаемся купить воина в доме
    public bool TryPurchaseWarriorInMainBuilding (EWarrior eWarrior) {
        ESide warriorSide = ItemDataManager.GetWarriorSide(eWarrior);
        // Order buys from the Castle; any other side buys from the MainCamp.
        ELevelObj eLevelObj = (warriorSide == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
        LevelObjModel mainBuilding = m_game.World.LevelObjs.FindFirstLevelObj(eLevelObj);
        // The && short-circuits, so nothing is added or counted unless the main building is alive
        // and in the Normal state.
        return mainBuilding.IsAlive && mainBuilding.Soul.LevelObjState == ELevelObjState.Normal && TryPurchaseWarriorInBuilding(mainBuilding, eWarrior);
    }

    //пытаемся купить воина в доме
    public bool TryPurchaseWarriorInBuilding (LevelObjModel building, EWarrior eWarriorToBuy, int nCount) {
        // The single purchase below always returns true, so this buys exactly nCount warriors; a
        // count of zero or less buys none and returns true.
        while (nCount-- > 0) {
            bool ok = TryPurchaseWarriorInBuilding(building, eWarriorToBuy);
            if (!ok) {
                return false;
            }
        }
        return true;
    }

    //пытаемся купить воина в доме
    public bool TryPurchaseWarriorInBuilding (LevelObjModel building, EWarrior eWarriorToBuy) {
        ESide warriorSide = ItemDataManager.GetWarriorSide(eWarriorToBuy);
        // The battle decides whether the new warrior goes to the spawning or waiting container;
        // the purchase always succeeds.
        bool bSpawnNow = m_battle.ShouldSpawnWarriors(warriorSide);
        AddWarriorToBuilding(building, eWarriorToBuy, bSpawnNow);
        RegisterNewWarriorCreated(eWarriorToBuy);
        return true;
    }

    public void RegisterWarriorForDisposal (WarriorModel warriorModel) {
        // The Contains check keeps a warrior from being processed twice in one disposal batch.
        if (!m_disposableWarriors.Contains(warriorModel)) {
            m_disposableWarriors.AddLast(warriorModel);
        }
    }

    protected void RemoveDisposableWarriors (FixedPoint fDeltaTime) {
        foreach (WarriorModel warriorModel in m_disposableWarriors) {
            WarriorSoul warriorSoul = warriorModel.Soul;
            // Only warriors that are neither prisoners nor dead are sent home before removal.
            if (warriorSoul.State != EWarriorState.Prisoner && warriorSoul.State != EWarriorState.Dead) {
                TryReturnWarriorHome(warriorModel, warriorSoul);
            }

            // Health is zeroed only after TryReturnWarriorHome has built the home entry from the
            // model, then the GUI is hidden, the battle notified and the model destroyed.
            warriorModel.HealthNow = FixedPoint.Zero;
            warriorModel.Soul.HideGUI();
            m_battle.NotifyWarriorIsDisposed(warriorModel);
            World.Warriors.Destroy(warriorModel);
        }
        // The queue is emptied after every entry is processed, so each registration is handled
        // once.
        m_disposableWarriors.Clear();
    }

    private void TryReturnWarriorHome (WarriorModel warriorModel, WarriorSoul warriorSoul) {
        RemovePoisonFromWarriorAtHome(warriorSoul);
        TryAddWarriorToHomeBuilding(warriorModel, warriorSoul);
    }

    private void RemovePoisonFromWarriorAtHome (WarriorSoul warriorSoul) {
        // Counts every poisoned warrior healed at home. From the 20th on, each one adds 1 to the
        // Antidote achievement's progress.
        if (warriorSoul.PoisonDamage > FixedPoint.Zero) {
            m_battle.BattleStatistics.HealedPoisonedUnits++;

            if (m_battle.BattleStatistics.HealedPoisonedUnits >= 20) {
                m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Antidote).Progress += 1;
            }
        }

        // Poison is cleared whether or not the warrior actually gets back into a building.
        warriorSoul.PoisonDamage = FixedPoint.Zero;
    }

    private void TryAddWarriorToHomeBuilding (WarriorModel warriorModel, WarriorSoul warriorSoul) {
        // A warrior with no home, or one no longer alive, is not re-housed.
        if (warriorSoul.Home != null && warriorModel.IsAlive) {
            bool bSpawnNow = m_battle.ShouldSpawnWarriors(warriorModel.Side);
            WarriorInBuilding warriorData = m_itemManager.GetWarriorData(warriorModel);
            // Goes through the core AddWarriorToBuilding, so the in-building count rises while the
            // total count stays the same.
            AddWarriorToBuilding(warriorSoul.Home, warriorData, bSpawnNow);

            m_battle.NotifyWarriorReturnedHome(warriorModel);
        }
    }

    public void SpawnRandomWarriorFromBuildingLater (LevelObjModel building) {
        // Only queues the request; SpawnNewWarriors performs it on the next Update.
        m_spawnWarriorsBuildingsList.AddLast(building);
    }

    /// <summary>
    /// Turns a building entry into a live warrior model: copies health, radius, height, experience,
    /// level and multipliers, and sets facing and poison.
    /// </summary>
    protected WarriorModel SpawnWarriorModelFromData (WarriorInBuilding warriorInBuilding, FixedVector3 vSpawnPosition, FixedVector3 vLookAtPosition) {
        WarriorModel warriorModel = World.Warriors.Create(warriorInBuilding.Warrior);
        warriorModel.HealthMax = warriorInBuilding.HealthMax;
        warriorModel.HealthNow = warriorInBuilding.HealthNow;
        warriorModel.Radius = ItemDataManager.GetWarriorDefaultRadius(warriorInBuilding.Warrior);
        warriorModel.Height = m_itemManager.GetWarriorDefaultHeight(warriorInBuilding.Warrior);
        warriorModel.Summoned = warriorInBuilding.Summoned;
        // The shield is ready only when the warrior leaves at full health.
        warriorModel.ShieldReady = (warriorInBuilding.HealthNow == warriorInBuilding.HealthMax);

        // Animation speeds are set before the soul's level stats are applied below, from whatever
        // soul state exists at this point.
        ResetWarriorAnimationSpeeds(warriorModel);

        warriorModel.Position = vSpawnPosition;

        WarriorSoul warriorSoul = warriorModel.Soul;
        warriorSoul.Home = warriorInBuilding.Home;
        warriorSoul.ExperienceNow = warriorInBuilding.ExperienceNow;
        warriorSoul.ExperienceMax = warriorInBuilding.ExperienceMax;
        warriorSoul.Level = warriorInBuilding.Level;
        warriorSoul.CustomDamageMult = warriorInBuilding.CustomDamageMult;
        warriorSoul.CustomHealthMult = warriorInBuilding.CustomHealthMult;
        warriorSoul.CustomScaleMult = warriorInBuilding.CustomScaleMult;
        warriorSoul.HealAtHome = warriorInBuilding.HealAtHome;
        warriorSoul.UpdateLevelStats();

        warriorSoul.ShowGUI();

        warriorSoul.LookAtPosition(vLookAtPosition, 1);

        warriorSoul.PoisonDamage = warriorInBuilding.PoisonDamage;

        // Homeless warriors are forced to attack.
        warriorSoul.ForceAttack = (warriorSoul.Home == null);

        // ChiefPaladin and SuperMutant always become homeless, forced attackers, summoned and
        // ghost. Their level stats are recomputed after Home is cleared.
        if (warriorInBuilding.Warrior == EWarrior.ChiefPaladin || warriorInBuilding.Warrior == EWarrior.SuperMutant) {
            warriorSoul.Home = null; // чтобы не ставил щит после смерти
            warriorSoul.ForceAttack = true;
            warriorSoul.UpdateLevelStats();
            warriorModel.Summoned = true;
            warriorModel.Ghost = true;
        }

        return warriorModel;
    }

    protected void SpawnRandomWarriorFromBuildingNow (LevelObjModel building) {
        // TakeRandom takes an entry from the spawning container; when it gives null there is
        // nothing to spawn.
        WarriorInBuilding warriorInBuilding = building.Soul.AllWarriorsSpawning.TakeRandom();
        if (warriorInBuilding == null) {
            return;
        }

        ESide warriorSide = ItemDataManager.GetWarriorSide(warriorInBuilding.Warrior);
        ELevelObj eLevelObj = (warriorSide == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
        LevelObjModel mainBuilding = m_game.World.LevelObjs.FindFirstLevelObj(eLevelObj);
        // No warrior spawns while its side's main building is missing, dead or not Normal; the
        // warrior taken above (TakeRandom) has already been removed from the spawning container
        // and is not put back.
        if (mainBuilding == null || mainBuilding.IsDead || mainBuilding.Soul.LevelObjState != ELevelObjState.Normal) { //проверяем, жив ли замок, живы ли порталы земли
            return;
        }

        // The last argument is true when the warrior has a home.
        Model warriorTarget = m_battle.TargetingManager.FindRandomModelToAttack(building.Position, warriorSide, null, !(warriorInBuilding.Home == null));
        // Slave cage spawns do not touch m_warriorsInBuildingsCount and always spawn, with or
        // without a target.
        if (building.LevelObj == ELevelObj.SlavesCage) {
            // The angle is a fraction of a full turn from the networked random source.
            FixedPoint fRandomAngle = Global.NetRandom.GetValue("God(758).SpawnRandomWarriorFromBuildingNow()") * MathFixed.PI * 2;
            FixedPoint fNewPositionOffset = building.Radius + ItemDataManager.GetWarriorDefaultRadius(warriorInBuilding.Warrior);
            // Places the warrior on a ring just outside both radii. For example, an angle of 0
            // gives (sin 0, cos 0) = (0, 1), straight along +y at that distance.
            FixedVector3 vNewPositionRelative = new FixedVector3(MathFixed.Sin(fRandomAngle), MathFixed.Cos(fRandomAngle), FixedPoint.Zero);
            FixedVector3 vNewPosition = building.Position + vNewPositionRelative * fNewPositionOffset;

            WarriorModel warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vNewPosition, building.Position);
            if (warriorInBuilding.Summoned) {
                warriorModel.Ghost = true;
            }
            WarriorSoul warriorSoul = warriorModel.Soul;
            warriorSoul.HitOnlyByWeaklings = false;

            // Rescue statistics and achievements count only when the local player is Order.
            // Liberator gains 1 per rescue, and Savior gains 1 per rescue from the 10th on.
            if (m_game.SharedState.Side == ESide.Order) {
                m_battle.BattleStatistics.RescuedSlaves++;
                m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Liberator).Progress += 1;

                if (m_battle.BattleStatistics.RescuedSlaves >= 10) {
                    m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Savior).Progress += 1;
                }
            }

            if (warriorTarget != null) {
                warriorSoul.RunToAttackModelNow(warriorTarget);
                warriorSoul.ReturnHomeLater();
                warriorSoul.LookForEnemyWarriorsToAttack();
            } else {
                // With nothing to attack, the freed warrior heads home at once.
                warriorSoul.ReturnHomeNow();
            }
        } else { //Обычное здание
            // Ordinary buildings lower the housed count before deciding; the no-target path below
            // raises it again.
            m_warriorsInBuildingsCount [warriorInBuilding.Warrior]--;

            if (warriorTarget == null) {
                // With no target, the warrior is not spawned but returns to the waiting container.
                AddWarriorToBuilding(building, warriorInBuilding, bSpawnNow: false);
            } else {
                int nSpawnedWarriors;
                FixedPoint fRandomAngle;
                if (m_battle.IsTutorialEnabled() || m_battle.HasBattleIntro) {
                    // In tutorial or intro battles the spawn angle comes from a fixed table
                    // indexed by how many warriors of this type are still housed (after the
                    // decrement above), so spawn placement repeats between runs; the table must
                    // have an entry for every count reachable here or the index goes out of range.
                    nSpawnedWarriors = m_warriorsInBuildingsCount [warriorInBuilding.Warrior];
                    fRandomAngle = ((warriorSide == ESide.Order) ? Global.Consts.Tutorial.DefaultSpawningAnglesOrder [nSpawnedWarriors] : Global.Consts.Tutorial.DefaultSpawningAnglesChaos [nSpawnedWarriors]) * MathFixed.Deg2Rad;
                } else {
                    fRandomAngle = Global.NetRandom.GetValue("God(829).SpawnRandomWarriorFromBuildingNow()") * MathFixed.PI * 2;
                }

                // Same ring placement as the slave cage, around this building.
                FixedVector3 vSpawnRelative = new FixedVector3(MathFixed.Sin(fRandomAngle), MathFixed.Cos(fRandomAngle), FixedPoint.Zero);
                FixedPoint fSpawnOffset = building.Radius + ItemDataManager.GetWarriorDefaultRadius(warriorInBuilding.Warrior);
                FixedVector3 vSpawnPosition = building.Position + vSpawnRelative * fSpawnOffset;

                WarriorModel warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, warriorTarget.Position);
                WarriorSoul warriorSoul = warriorModel.Soul;

                // Adds a constant fraction of HealthMax on spawn, capped at HealthMax.
                warriorModel.HealthNow = MathFixed.Min(warriorModel.HealthNow + warriorModel.HealthMax * Global.Consts.Battle.Warriors.HealOnSpawn, warriorModel.HealthMax);
                if (warriorModel.HealthNow == warriorModel.HealthMax) {
                    // A warrior leaving at full health is marked HitOnlyByWeaklings.
                    warriorSoul.HitOnlyByWeaklings = true;
                }

                warriorSoul.RunToAttackModelNow(warriorTarget);
                warriorSoul.ReturnHomeLater();
                warriorSoul.LookForEnemyWarriorsToAttack();

                // A warrior spawned from a dead or non-Normal building becomes a homeless forced
                // attacker and is removed from the totals at once.
                if (building.IsDead || building.Soul.LevelObjState != ELevelObjState.Normal) {
                    warriorSoul.ForceAttack = true;
                    if (warriorSoul.Home != null) {
                        warriorSoul.Home = null;
                        RegisterWarriorKilled(warriorModel.Warrior);
                    }
                }

                // Adds the post-heal health to the side's spawned-HP statistic.
                m_allHealthStatistics [warriorModel.Side].m_fSpawnedHP += warriorModel.HealthNow;
            }
        }
    }

    protected void SpawnNewWarriors () {
        // Each queued entry spawns at most one warrior, and the marketplace's warrior-spell
        // availability is rechecked after each entry.
        foreach (LevelObjModel levelObjModel in m_spawnWarriorsBuildingsList) {
            SpawnRandomWarriorFromBuildingNow(levelObjModel);
            m_battle.GUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
        }

        m_spawnWarriorsBuildingsList.Clear();
    }

    /// <summary>
    /// Spawns a warrior at a given point from data built for the side's main building. Neither
    /// warrior counter is changed here.
    /// </summary>
    public WarriorModel SpawnWarriorInFieldNow (EWarrior eWarrior, FixedVector3 vSpawnPosition) {
        ESide warriorSide = ItemDataManager.GetWarriorSide(eWarrior);
        LevelObjModel building = (warriorSide == ESide.Order) ? m_game.World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle) : m_game.World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
        WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building);
        Model warriorTarget = m_battle.TargetingManager.FindRandomModelToAttack(vSpawnPosition, warriorSide, null, !(warriorInBuilding.Home == null));

        WarriorModel warriorCreated;
        if (warriorTarget != null) {
            warriorCreated = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, warriorTarget.Position);
            WarriorSoul warriorSoul = warriorCreated.Soul;

            warriorSoul.RunToAttackModelNow(warriorTarget);
            warriorSoul.ReturnHomeLater();
            warriorSoul.LookForEnemyWarriorsToAttack();
        } else {
            // With no target, the warrior faces the world origin and heads home.
            warriorCreated = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, (FixedVector3)UnityEngine.Vector3.zero);
            WarriorSoul warriorSoul = warriorCreated.Soul;

            warriorSoul.ReturnHomeNow();
            warriorSoul.LookForEnemyWarriorsToAttack();
        }
        return warriorCreated;
    }

    //обновление
    public void Update (FixedPoint fDeltaTime) {
        // Disposal runs before spawning in each update.
        RemoveDisposableWarriors(fDeltaTime);
        SpawnNewWarriors();
    }

    /// <summary>
    /// Per-side totals: damage taken by that side's warriors and health they brought into battle on
    /// spawn.
    /// </summary>
    public class HealthStatisticsData {
        public FixedPoint m_fDamageHP = 0f;
        public FixedPoint m_fSpawnedHP = 0f;
    }
}
