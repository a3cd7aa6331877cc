/*
 * Runs one building's life in a fixed-point battle simulation. Update is called each tick and
 * branches on the state field: construction (Building), rising (Raising), normal work, or
 * collapse. In normal work it runs, in order, the sell-button lock, resource production (or
 * warrior resurrection, or prisoner torture), weapon reload and firing, enchantment healing or
 * drain, and warrior spawning. Phase objects hold progress for construction and collapse, reload,
 * aiming, production, enchantment and the sell lock, and UpdateLevelObj turns the construction
 * phase, level and production phase into model position and scale. Damage enters through
 * TakeDamage, which sets back reload and production and, on death, pays out rewards and starts
 * Collapse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Game state and behaviour for a building, kept alongside its LevelObjModel. The GUI is created
/// lazily by ShowGUI and dropped by HideGUI. Random draws that change game state go through
/// Global.NetRandom, while UnityEngine.Random only picks sound clips.
/// </summary>
public class LevelObjSoul : ModelSoul
{
  /// <summary>
  /// Base time for the next reload, before health, enchantment and daytime scaling in
  /// GetEffectiveReloadTime. It switches between the item-manager reload time and the short
  /// RapidReload value as burst shots are counted. While it is zero, UpdateFiringAtEnemies skips
  /// the building entirely.
  /// </summary>
  private FixedPoint m_fReloadTime;
  /// <summary>
  /// Shots fired in the current burst, kept modulo the burst size chosen in UpdateFiringAtEnemies.
  /// It goes back to zero when a shot cycle finds no target.
  /// </summary>
  private int m_nRapidFireCount;
  /// <summary>
  /// Last computed length of a production cycle. It is zero for building types without production,
  /// and a zero value also lets CheckForPossibilityToResurrect run without being forced.
  /// </summary>
  private FixedPoint m_fResourceProductionTime;
  /// <summary>
  /// Running total of resources produced. UpdateLevelObj plays the post-payout bounce only once
  /// this is above zero, so a new building does not bounce before its first payout.
  /// </summary>
  protected uint m_nResourcesProduced;
  protected ELevelObjState m_eLevelObjState;
  /// <summary>
  /// True while a Castle or MainCamp holds a reserved dead soul. Its production cycle then uses the
  /// resurrect time and ends in a resurrection instead of a resource payout.
  /// </summary>
  protected bool m_bResurrectWarriors;

  #region Fields

  private Phase m_aimingPhase = new Phase();
  /// <summary>
  /// Reload starts full, so a finished weapon building can begin aiming at once; TakeDamage and
  /// TrapTorture push it back down.
  /// </summary>
  private Phase m_reloadPhase = new Phase(Phase.MAX);
  private Phase m_resourceProductionPhase = new Phase();
  /// <summary>
  /// Sell-button lock: set to MIN by each hit and refilled over NoSellAfterHitTime by
  /// UpdateSellButton; at MAX the button is enabled again. Being readonly, only its Value ever
  /// changes.
  /// </summary>
  private readonly Phase m_disabledSellButtonPhase = new Phase(Phase.MAX);
  /// <summary>
  /// Construction, rising and collapse progress. It counts up from MIN while Building or Raising
  /// and down from MAX while Collapsing, and UpdateLevelObj reads it to place and scale the model.
  /// </summary>
  protected Phase m_levelObjPhase = new Phase();
  protected EEnchantment m_eEnchantment = EEnchantment.Unknown;
  /// <summary>
  /// Enchantment time left, as a fraction of the enchantment's duration. ApplyEnchantment sets it
  /// to MAX, and Update counts it down to MIN, where the enchantment is removed.
  /// </summary>
  protected Phase m_enchantmentPhase = new Phase(Phase.MIN);
  protected FixedPoint m_fTimeToHealWarrior = 0;
  /// <summary>
  /// Spawn timer: a warrior leaves whenever it is zero or more, and SpawnDelay is then subtracted,
  /// so it stays negative between spawns.
  /// </summary>
  protected FixedPoint m_fTimeToSpawnWarrior = 0;

  /// <summary>
  /// Warriors housed in the building; in a SlavesCage these are prisoners. Training and torture act
  /// on this container.
  /// </summary>
  protected WarriorsInBuildingContainer m_allWarriorsWaiting = new WarriorsInBuildingContainer();
  /// <summary>
  /// Warriors queued to leave the building; UpdateSpawnWarriors releases them one per SpawnDelay
  /// through God.
  /// </summary>
  protected WarriorsInBuildingContainer m_allWarriorsSpawning = new WarriorsInBuildingContainer();

  #endregion

  #region Constructors

  /// <summary>
  /// Only build time comes from the item manager here. Until StartBuilding runs, m_fReloadTime and
  /// m_fResourceProductionTime stay zero, so the firing and production paths in Update skip this
  /// building.
  /// </summary>
  public LevelObjSoul(Game game, Battle battle, LevelObjModel model, God god)
  {
    Game = game;
    Battle = battle;
    Model = model;
    God = god;

    LevelObjPhase.Value = Phase.MIN;
    LevelObjState = ELevelObjState.Unknown;
    AimingPhase.Value = Phase.MIN;
    ReloadPhase.Value = Phase.MAX;

    BuildTime = Game.SharedState.ItemManager.GetConstructionTime(model.LevelObj);
    DamageStrength = 0;
  }

  #endregion

  #region Properties

  public FixedPoint DamageStrength { get; set; }

  public LevelObjGUI GUI { get; set; }

  public Model SelectedTargetModel{ get; set; }

  public Phase AimingPhase
  {
    get { return m_aimingPhase; }
    set { m_aimingPhase = value; }
  }

  public Phase ReloadPhase
  {
    get { return m_reloadPhase; }
    set { m_reloadPhase = value; }
  }

  public Phase ResourceProductionPhase
  {
    get { return m_resourceProductionPhase; }
    set { m_resourceProductionPhase = value; }
  }

  public Phase LevelObjPhase
  {
    get { return m_levelObjPhase; }
    set { m_levelObjPhase = value; }
  }

  public ELevelObjState LevelObjState
  {
    get { return m_eLevelObjState; }
    set { m_eLevelObjState = value; }
  }

  public FixedPoint BuildTime { get; set; }

  /// <summary>
  /// Typed view over the base model. The getter casts with as, so it returns null when the base
  /// holds a model that is not a LevelObjModel.
  /// </summary>
  public new LevelObjModel Model
  {
    get { return base.Model as LevelObjModel; }
    set { base.Model = value; }
  }

  public EEnchantment Enchantment
  {
    get { return m_eEnchantment; }
  }

  public Phase EnchantmentPhase
  {
    get { return m_enchantmentPhase; }
  }

  public WarriorsInBuildingContainer AllWarriorsWaiting
  {
    get { return m_allWarriorsWaiting; }
    set { m_allWarriorsWaiting = value; }
  }

  public WarriorsInBuildingContainer AllWarriorsSpawning
  {
    get { return m_allWarriorsSpawning; }
    set { m_allWarriorsSpawning = value; }
  }

  public bool PlayedBuildingCompleteSound { get; set; }

  #endregion

  #region Public Methods

  public void StartBuilding()
  {
    // Resets the soul to a new level-1 building in the Building state: construction and production
    // phases start from MIN, and experience, produced total, target and resurrection flag are
    // cleared.
    m_levelObjPhase.Value = Phase.MIN;
    m_eLevelObjState = ELevelObjState.Building;
    // The aiming phase is replaced with a new object rather than reset, so a reference taken
    // earlier through AimingPhase no longer follows it.
    m_aimingPhase = new Phase(Phase.MIN);
    m_resourceProductionPhase.Value = Phase.MIN;
    ExperienceNow = 0;
    Level = 1;
    m_nResourcesProduced = 0;
    m_fResourceProductionTime = GetEffectiveResourceProductionTime();
    m_fReloadTime = Game.SharedState.ItemManager.GetBuildingReloadTime(Model.LevelObj);
    SelectedTargetModel = null;
    m_bResurrectWarriors = false;
    PlayedBuildingCompleteSound = false;

    //Set building position to grid so it has a chance to see collisions.
    Game.World.LevelObjs.Grid.UpdateModelPosition(Model);
  }

  public void RaiseFromUnderground()
  {
    // Starts the rising animation from the bottom. Unlike StartBuilding, it leaves level, health,
    // reload and production untouched; Update then advances the phase over BuildTime seconds and
    // switches to Normal at the top.
    m_levelObjPhase.Value = Phase.MIN;
    m_eLevelObjState = ELevelObjState.Raising;
    UpdateLevelObj();
  }

  public bool CanApplyEnchantment(EEnchantment eEnchantment)
  {
    // Only buildings that are under construction or working can be enchanted. Order enchantments
    // need an Order building, Chaos enchantments need a Chaos building, and Explosives depends
    // only on building type (GuardTower, CannonTower or Castle), not on side. Any enchantment not
    // listed is refused.
    if (m_eLevelObjState != ELevelObjState.Building && m_eLevelObjState != ELevelObjState.Normal)
      return false;
    ELevelObj eLevelObj = Model.LevelObj;
    if (eLevelObj == ELevelObj.Unknown || eLevelObj == ELevelObj.BuildingPlace)
      return false;

    switch (eEnchantment)
    {
      case EEnchantment.Armour:
      case EEnchantment.Repair:
      case EEnchantment.DoubleEffort:
        return Model.Side == ESide.Order;
      case EEnchantment.Explosives:
        return eLevelObj == ELevelObj.GuardTower || eLevelObj == ELevelObj.CannonTower || eLevelObj == ELevelObj.Castle;
      case EEnchantment.PatchUp:
      case EEnchantment.Fear:
      case EEnchantment.Spikes:
      case EEnchantment.Overwork:
        return Model.Side == ESide.Chaos;
    }

    return false;
  }

  protected int GetCannonTowersWithExplosivesCount()
  {
    // Counts every cannon tower in the world carrying Explosives, whatever its side.
    int count = 0;
    WorldLevelObjManager worldLevelObjs = Battle.Game.World.LevelObjs;
    foreach (LevelObjModel cannonTower in worldLevelObjs.List(ELevelObj.CannonTower))
    {
      if (cannonTower.Soul.Enchantment == EEnchantment.Explosives)
        ++count;
    }
    return count;
  }

  protected void StartEffectOfEnchantment(EEnchantment eEnchantment)
  {
    switch (eEnchantment)
    {
      case EEnchantment.Explosives:
        // ApplyEnchantment stores the new enchantment before calling this, so the count already
        // includes this tower. For example, enchanting a fifth cannon tower makes the count 5 and
        // advances the achievement, and so does every later one.
        if (Model.LevelObj == ELevelObj.CannonTower && GetCannonTowersWithExplosivesCount() >= 5)
          SharedState.Achievements.Find(EOrderAchievementType.UltimatePower).Progress += 1;

        Battle.UpdateEntitySelection();

        break;
    }

    // Runs after the switch, so any enchantment applied to a MainCamp advances this achievement.
    if (Model.LevelObj == ELevelObj.MainCamp)
      SharedState.Achievements.Find(EChaosAchievementType.Shaman).Progress += 1;
  }

  protected void EndEffectOfEnchantment(EEnchantment eEnchantment)
  {
    switch (eEnchantment)
    {
      case EEnchantment.Explosives:
        Battle.UpdateEntitySelection();
        break;
      case EEnchantment.Fear:
        // When Fear ends, warriors are checked again for attacking this building, but only while
        // it still has a target type.
        if (Model.EffectiveTargetType != ETargetType.None)
          Battle.TargetingManager.CheckForWarriorsToAttackTargetedLevelObjIgnoringAllEnchantments(Model);
        break;
    }
  }

  public void LevelUp()
  {
    // Only the local player's own buildings show the floating text. The text is chosen from the
    // Level current at the time of the call: level 2 gets its own text, and any other level gets
    // the top-level text.
    if (Game.SharedState.Side == Model.Side)
    {
      FlyingResourcesText flyingTextUp = Game.World.FlyingResourcesTexts.Create();
      FixedVector3 position = Model.Position + new FixedVector3(0, Model.Height, 0);
      string text;
      switch (Model.Soul.Level)
      {
        case 2:
          text = SharedState.Texts.GetText("BuildingLevel2");
          break;
        default:
          text = SharedState.Texts.GetText("BuildingTopLevel");
          break;
      }
      flyingTextUp.SetupPositveTextFlyUp(position, text);
    }
  }

  //Ignored if the level object can't yet be enchanted. Replaces old enchantments.
  public void ApplyEnchantment(EEnchantment eEnchantment)
  {
    if (m_eLevelObjState == ELevelObjState.Building || m_eLevelObjState == ELevelObjState.Normal)
    {
      // Re-applying the active enchantment skips the end/start pair and only refreshes the timer
      // and GUI below. A different enchantment ends the old effect before the field changes, so
      // EndEffectOfEnchantment still sees the old one.
      if (m_eEnchantment != eEnchantment)
      {
        if (m_eEnchantment != EEnchantment.Unknown)
          EndEffectOfEnchantment(m_eEnchantment);

        m_eEnchantment = eEnchantment;
        StartEffectOfEnchantment(m_eEnchantment);
      }

      m_enchantmentPhase.Value = Phase.MAX;

      ShowGUI();
    }
  }

  public void RemoveEnchantment()
  {
    // The effect is ended before the field is cleared, so the end handler sees the enchantment
    // being removed. With no enchantment active, only the icon is hidden and the phase reset.
    if (m_eEnchantment != EEnchantment.Unknown)
      EndEffectOfEnchantment(m_eEnchantment);

    if (GUI != null)
      GUI.LevelObjEnchantment.Hide();
    m_eEnchantment = EEnchantment.Unknown;
    // The phase goes back to MAX so the next ApplyEnchantment starts from a full duration; Update
    // skips the countdown while the enchantment is Unknown.
    m_enchantmentPhase.Value = Phase.MAX;
  }

  public void ShowGUI()
  {
    // The GUI is built on first need, so ShowGUI is how the health bar, reload bar and production
    // bar come to exist.
    if (GUI == null)
      GUI = new LevelObjGUI(Battle, Game.World, Model);

    GUI.HealthBar.Show();
    if (m_eEnchantment != EEnchantment.Unknown)
      GUI.LevelObjEnchantment.Show();
  }

  public void HideGUI()
  {
    if (GUI != null)
    {
      GUI.HealthBar.Hide();
      GUI.LevelObjEnchantment.Hide();
      GUI.SellButton.Hide();
      GUI.ReloadBar.Hide();
      GUI.ProductionBar.Hide();
      GUI.SlaveInCage.Hide();
      // Dropping the object means the next ShowGUI builds a fresh GUI.
      GUI = null;
    }
  }

  protected void ForceSpawnAllWarriorsNow()
  {
    // Moves every waiting warrior into the spawning queue, then schedules one later spawn for each
    // entry now in that queue, including warriors that were already queued. Nothing happens when
    // no warrior is waiting.
    if (AllWarriorsWaiting.List.Count > 0)
    {
      StartSpawningAllWaitingWarriors();
      for (int i = 0; i < AllWarriorsSpawning.List.Count; ++i)
        God.SpawnRandomWarriorFromBuildingLater(Model);
    }
  }

  public void Collapse()
  {
    // The enchantment is removed first so its end effect runs, then the GUI goes and the phase is
    // set to MAX, from which the Collapsing state counts down. Selection and the selectable node
    // are cleared, and finally housed warriors are pushed out.
    RemoveEnchantment();
    HideGUI();
    Model.Highlighting = LevelObjModel.EHighlighting.None;
    m_levelObjPhase.Value = Phase.MAX;
    m_eLevelObjState = ELevelObjState.Collapsing;
    UpdateLevelObj();
    Battle.DeselectedIfSelected(Model);
    if (Model.SelectableNode != null)
      Game.World.AllSelectables.Remove(Model.SelectableNode);
    Model.SelectableNode = null;
    ForceSpawnAllWarriorsNow();
  }

  public override void TakeDamage(FixedVector3 vAttackerPosition, FixedPoint fOriginalDamage)
  {
    // Hits on a building that is already dead are ignored, so death rewards and Collapse run once.
    if (Model.IsDead)
      return;

    // Every hit restarts the sell lock, so the button stays disabled until NoSellAfterHitTime
    // passes without damage.
    DisableSellButton();
    FixedPoint damage = fOriginalDamage;
    FixedPoint HPRemaining = Model.HealthNow;
    if (m_eEnchantment == EEnchantment.Armour)
      damage *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Armour, Global.Consts.Battle.Enchantments.Effect.Armour);

    // Stochastic rounding: the integer part is kept, plus one when the fractional part exceeds a
    // NetRandom draw. For example, 7.3 becomes 8 with a draw of 0.2 and 7 with a draw of 0.5.
    damage = MathFixed.FloorToInt(damage) +
             (damage - MathFixed.FloorToInt(damage) > Global.NetRandom.GetValue("WarriorSoul(374).TakeDamage()") ? 1 : 0);
    // Damage is capped at the remaining health, so blood income and statistics count only health
    // actually lost.
    damage = MathFixed.Min(damage, HPRemaining);
    HPRemaining = MathFixed.Max(0, HPRemaining - damage);
    Model.HealthNow = HPRemaining;

    int roundedDamage = MathFixed.RoundToInt(damage);

    // Only a rounded loss above zero reports blood income, so a hit that rounds to 0 earns none.
    if (roundedDamage > 0)
      Battle.NotifyBloodIncomeFromDamage(roundedDamage);

    if (Model.Side == Game.SharedState.Side)
    {
      Battle.BattleStatistics.TotalPlayerBuildingDamageToday += damage;
    }

    DamageStrength = 1;
    // Productivity penalty grows with the hit's share of maximum health:
    // (ProductivityPenaltyDamageAdd + damage) / HealthMax × ProductivityPenaltyMult. The constant
    // term means even tiny hits cost some progress.
    var productivityPenalty = (Global.Consts.Battle.LevelObjs.ProductivityPenaltyDamageAdd + damage) / Model.HealthMax *
                              Global.Consts.Battle.LevelObjs.ProductivityPenaltyMult;

    // The penalty sets back the reload and production phases against their current effective
    // times. The guards skip a phase whose effective time is zero, such as a building with no
    // weapon or no production.
    FixedPoint reloadTime = GetEffectiveReloadTime();
    if (reloadTime > 0)
      m_reloadPhase.Decrement(productivityPenalty, reloadTime);
    FixedPoint resourceProductionTime = GetEffectiveResourceProductionTime();
    if (resourceProductionTime > 0)
      m_resourceProductionPhase.Decrement(productivityPenalty, resourceProductionTime);
    bool bIsOrderSide = Model.Side == ESide.Order;

    if (Model.IsDead)
    {
      // Destroying a building of the side other than the local player's advances both demolition
      // achievements.
      if (Model.Side != Game.SharedState.Side)
      {
        SharedState.Achievements.Find(EChaosAchievementType.Demolisher).Progress += 1;
        SharedState.Achievements.Find(EChaosAchievementType.Demolisher1000).Progress += 1;
      }

      God.NotifyBuildingDestroyed(Model);
      // Faith and Chaos food for destruction both depend on building type and level, and a zero
      // amount skips both the change and the floating text.
      int killedFaith = Battle.ItemManager.GetLevelObjFaithOnDestruction(Model.LevelObj, Level);
      if (killedFaith != 0)
      {
        God.NotifyFaithChange(killedFaith);

        if (BattleResources.IsResourceProductionVisible(EBattleResource.Faith, Game.SharedState.Side))
        {
          FlyingResourcesText flyingText = Game.World.FlyingResourcesTexts.Create();
          FixedVector3 position = Model.Position;
          flyingText.Setup(position, EBattleResource.Faith, killedFaith);
        }
      }

      int destroyedFood = Game.SharedState.ItemManager.GetLevelObjChaosFoodOnDestruction(Model.LevelObj, Level);
      if (destroyedFood != 0)
      {
        Battle.GameResourcesCurrent.IncrementTowardsMax(EBattleResource.ChaosFood, destroyedFood);

        if (BattleResources.IsResourceProductionVisible(EBattleResource.ChaosFood, Game.SharedState.Side))
        {
          FlyingResourcesText flyingText = Game.World.FlyingResourcesTexts.Create();
          FixedVector3 position = Model.Position;
          flyingText.Setup(position, EBattleResource.ChaosFood, destroyedFood);
        }
      }

      AudioClip clip = bIsOrderSide ? Battle.m_sndOrderBuildingDestroyed : Battle.m_sndChaosBuildingDestroyed;
      Game.SoundPlayer.PlayOneShot(clip);

      // A destroyed cage releases the trapped-warrior counters for every prisoner still inside.
      if (Model.LevelObj == ELevelObj.SlavesCage)
      {
        //New achievement progress
        foreach (WarriorInBuilding prisoner in AllWarriorsWaiting.List)
        {
          ESide warriorSide = ItemDataManager.GetWarriorSide(prisoner.Warrior);
          Battle.God.DecrementTrappedWarriorsCounters(prisoner.Warrior, warriorSide);
        }
      }

      // Collapse runs last, after rewards, sounds and counters have used the model's state.
      Collapse();
    }
    else
    {
      // The clip is picked with UnityEngine.Random, which does not touch the simulation's
      // NetRandom draws.
      AudioClip snd = bIsOrderSide ? Battle.m_sndOrderBuildingDamageList[Random.Range(0, Battle.m_sndOrderBuildingDamageList.Length)] : Battle.m_sndChaosBuildingDamageList[Random.Range(0, Battle.m_sndChaosBuildingDamageList.Length)];
      FixedPoint effectVolume;
      // Volume is clamped to BuildingDamageEffectsMin at or below the minimum damage threshold and
      // to the maximum at or above the top threshold, with a linear step between them. For
      // example, damage halfway between the two thresholds gives the volume halfway between the
      // two limits, which is then scaled by the master volume.
      if (fOriginalDamage <= Global.Consts.Audio.Volume.BuildingDamageForEffectsMin)
        effectVolume = Global.Consts.Audio.Volume.BuildingDamageEffectsMin;
      else if (fOriginalDamage >= Global.Consts.Audio.Volume.BuildingDamageForEffectsMax)
        effectVolume = Global.Consts.Audio.Volume.BuildingDamageEffectsMax;
      else
        effectVolume = Global.Consts.Audio.Volume.BuildingDamageEffectsMin +
                       (Global.Consts.Audio.Volume.BuildingDamageEffectsMax -
                        Global.Consts.Audio.Volume.BuildingDamageEffectsMin) * (fOriginalDamage -
                                                                                Global.Consts.Audio.Volume.
                                                                                  BuildingDamageForEffectsMin) /
                       (Global.Consts.Audio.Volume.BuildingDamageForEffectsMax -
                        Global.Consts.Audio.Volume.BuildingDamageForEffectsMin);
      effectVolume *= SharedState.MasterSoundVolume;
      Battle.FrequentSoundsManager.Play(snd, effectVolume);

      // For a cage, a hit while the reload phase is not yet full restarts that phase from MIN.
      if (Model.LevelObj == ELevelObj.SlavesCage && !m_reloadPhase.IsAtMax())
        m_reloadPhase.Value = Phase.MIN;

    }
  }

  #endregion

  #region Internal Methods

  //time it takes to resurrect a dead warrior
  public static FixedPoint GetResurrectTime(LevelObjModel mainBuilding, WarriorInBuilding deadWarrior)
  {
    //from 1x for 1 level to ~0.5x for max level
    FixedPoint buildingLevelSpeedMult = (FixedPoint)(1.0f / (0.5f + 0.5f * mainBuilding.Soul.Level));
    FixedPoint baseResurrectTime = ItemDataManager.GetWarriorResurrectTime(deadWarrior.Warrior);
    int warriorEffectiveLevel = ItemDataManager.GetWarriorEffectiveLevel(deadWarrior.Level);
    // Time = base × ResurrectTimeMult^(effective level − 1) × 1/(0.5 + 0.5 × building level). The
    // building factor is 1 at level 1, about 0.667 at level 2 and 0.5 at level 3. For example, a
    // 30-second warrior at effective level 1 takes 15 seconds in a level-3 building.
    FixedPoint resurrectTime =
      (baseResurrectTime *
       MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.ResurrectTimeMult, warriorEffectiveLevel - 1) *
       buildingLevelSpeedMult);
    return resurrectTime;
  }

  protected FixedPoint GetEffectiveResourceProductionTime()
  {
    FixedPoint fResourceProductionTime = 0;

    // Only the six listed types get a base time; all others keep zero, and since the multipliers
    // below leave zero at zero, they never produce. While m_bResurrectWarriors is set, Castle and
    // MainCamp use the resurrect time of the soul about to rise.
    switch (Model.LevelObj)
    {
      case ELevelObj.Castle:
      case ELevelObj.MainCamp:
        fResourceProductionTime = !m_bResurrectWarriors
                                    ? Game.SharedState.ItemManager.GetBuildingProductionSpeed(Model.LevelObj)
                                    : GetResurrectTime(Model,
                                                       Game.World.DeadWarriorSoulsManager.
                                                         GetWarriorAboutToResurrect(Model));
        break;
      case ELevelObj.Cottage:
      case ELevelObj.Temple:
      case ELevelObj.Slaughterhouse:
      case ELevelObj.SlavesCage:
        fResourceProductionTime = Game.SharedState.ItemManager.GetBuildingProductionSpeed(Model.LevelObj);
        break;
    }

    // Less slowdown when close to full health.
    FixedPoint damageMult = Model.HealthMax != 0 ? MathFixed.Lerp(Global.Consts.Battle.LevelObjs.Production.DamageSlowDownMax, 1, Model.HealthNow / Model.HealthMax) : 1;
    FixedPoint enchantmentBonus = 1;
    switch (Model.Soul.Enchantment)
    {
      case EEnchantment.DoubleEffort:
        enchantmentBonus = Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.DoubleEffort, Global.Consts.Battle.Enchantments.Effect.DoubleEffortTimeMult);
        break;
      case EEnchantment.Overwork:
        enchantmentBonus = Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkEffortTimeMult);
        break;
    }

    // Final cycle length is the base time × damage slowdown × enchantment factor, so DoubleEffort
    // and Overwork change it only through their looked-up effect values.
    FixedPoint fullTime = fResourceProductionTime * damageMult * enchantmentBonus;
    return fullTime;
  }

  protected FixedPoint GetWeaponDamage(FixedPoint fEffectiveness)
  {
    FixedPoint fMin = Battle.ItemManager.GetBuildingDamageMin(Model.LevelObj);
    FixedPoint fMax = Battle.ItemManager.GetBuildingDamageMax(Model.LevelObj);
    // Linear between the building's minimum and maximum damage: effectiveness 0 gives the minimum,
    // 1 gives the maximum, and 0.25 adds a quarter of the span to the minimum.
    FixedPoint damage = fMin + (fMax - fMin) * fEffectiveness;

    return damage;
  }

  public FixedPoint GetEffectiveFireRange()
  {
    FixedPoint range = Battle.ItemManager.GetBuildingFiringRange(Model.LevelObj);
    // Explosives widens the range here, and FireAtEnemies uses this same range for every target
    // check.
    if (Enchantment == EEnchantment.Explosives)
      range *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Explosives, Global.Consts.Battle.Enchantments.Effect.ExplosivesRadiusMult);
    return range;
  }

  protected Model FireAtEnemies(Model selectedTargetModel)
  {
    ESide thisSide = Model.Side;
    // Order buildings shoot at Chaos; any other side shoots at Order.
    ESide unitedEnemySide = thisSide == ESide.Order ? ESide.Chaos : ESide.Order;
    FixedPoint fFireRange = GetEffectiveFireRange();
    // TryFindBetterTarget may replace the passed target through ref. What it leaves decides the
    // checks below.
    Battle.TargetingManager.TryFindBetterTarget(unitedEnemySide, fFireRange, thisSide, Model, ref selectedTargetModel);
    LevelObjModel bestLevelObj = selectedTargetModel as LevelObjModel;
    WarriorModel bestWarrior = selectedTargetModel as WarriorModel;

    // A building picked as target is kept as is; only a warrior target is checked again for range
    // and life.
    if (bestLevelObj == null)
    {
      if (bestWarrior != null)
      {
        FixedVector3 vDisp = ((WarriorModel)selectedTargetModel).Position - Model.Position;
        FixedPoint fDist = vDisp.Magnitude();
        // A warrior out of range, or already dead, is dropped so a fallback search can run.
        if ((fDist > fFireRange) || ((bestWarrior != null) && (bestWarrior.IsDead)))
          bestWarrior = null;
      }

      // The fallback takes any enemy warrior in range, measured on the 2D position.
      if (bestWarrior == null)
        bestWarrior = God.World.Warriors.FindAnyWarriorWithinRange((FixedVector2)Model.Position, fFireRange, unitedEnemySide);
    }

    // As a last resort, the nearest enemy building is taken, and it is kept only if it lies within
    // range.
    if (bestWarrior == null && bestLevelObj == null)
    {
      FixedVector2 vfPosition = (FixedVector2)Model.Position;
      bestLevelObj = God.World.LevelObjs.FindNearestBuilding(vfPosition, unitedEnemySide);
      if (bestLevelObj != null)
      {
        if ((bestLevelObj.Position - Model.Position).Magnitude() > fFireRange)
          bestLevelObj = null;
      }
    }

    if (bestWarrior != null || bestLevelObj != null)
    {
      // Normally it's symmetric, but can be broken when using spells.
      FixedPoint targetMult = Model.DamageMult;
      FixedPoint effectiveness = Battle.GetHitStrengthMult(Model.Side);
      FixedPoint damage = GetWeaponDamage(effectiveness) * targetMult;
      if (m_eEnchantment == EEnchantment.Explosives)
        damage *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Explosives, Global.Consts.Battle.Enchantments.Effect.ExplosivesDamageMult);
      FixedPoint poisonDamage = 0;
      if (bestWarrior != null)
      {
        // Poison is added only for a PoisonTower shooting a warrior, and grows by
        // DamageMult^(Level − 1); a level-1 tower deals exactly PoisonPerDartDamage.
        if (Model.LevelObj == ELevelObj.PoisonTower)
          poisonDamage = Global.Consts.Battle.Warriors.PoisonPerDartDamage * MathFixed.Pow(Global.Consts.Battle.LevelObjs.LevelUp.DamageMult, Level - 1);
        selectedTargetModel = bestWarrior;
      }
      else
      {
        selectedTargetModel = bestLevelObj;
      }
      Battle.ProjectilesManager.FireProjectile(Model, selectedTargetModel, damage, poisonDamage);

      AudioClip effectSnd = GetBuildingFireSound();
      FixedPoint effectsVolume = SharedState.MasterSoundVolume * Global.Consts.Audio.Volume.BuildingFireEffects;
      Battle.FrequentSoundsManager.Play(effectSnd, effectsVolume);
    }

    // Returns the target that was fired at. When nothing was fired, it returns whatever
    // TryFindBetterTarget left in selectedTargetModel.
    return selectedTargetModel;
  }

  private AudioClip GetBuildingFireSound()
  {
    switch (Model.LevelObj)
    {
      case ELevelObj.Castle:
      case ELevelObj.GuardTower:
        return Battle.m_sndGuardTowerFire;
      case ELevelObj.CannonTower:
        return Battle.m_sndCannonTowerFire;
      case ELevelObj.MainCamp:
      case ELevelObj.ScoutTower:
        return Battle.m_sndScoutTowerFire;
      case ELevelObj.PoisonTower:
        return Battle.m_sndPoisonTowerFire;
    }

    // Types not listed have no firing sound and get null.
    return null;
  }

  protected int GetHighProductionButcheriesCount()
  {
    // Estimates each Slaughterhouse's current payout with the formula ProduceResource applies
    // (base quantity plus dead-soul count, scaled by level) and counts those that round to 100 or
    // more.
    int count = 0;
    int deadWarriorsCount = Game.World.DeadWarriorSoulsManager.List.Count;
    FixedPoint foodOnCreation = Game.SharedState.ItemManager.GetBuildingProductionQuantity(ELevelObj.Slaughterhouse);
    FixedPoint foodAddedFromDead = foodOnCreation + deadWarriorsCount;
    foreach (LevelObjModel slaughterhouse in Battle.Game.World.LevelObjs.List(ELevelObj.Slaughterhouse))
    {
      int level = slaughterhouse.Soul.Level;
      int food = MathFixed.RoundToInt(foodAddedFromDead *
                                      (1 + (level - 1) *
                                       Global.Consts.Battle.LevelObjs.LevelUp.ProductionAdd));

      if (food >= 100)
        ++count;
    }
    return count;
  }

  protected int ProduceResource(EBattleResource eResource, FixedPoint fAmount, int nBuildingLevel)
  {
    // Level scaling: amount × (1 + (level − 1) × ProductionAdd), rounded. At level 1 the factor is
    // exactly 1, so 4.6 becomes 5; each level above adds ProductionAdd to the factor once.
    int nFixedAmount = MathFixed.RoundToInt(fAmount * (1 + (nBuildingLevel - 1) * Global.Consts.Battle.LevelObjs.LevelUp.ProductionAdd));
    // The reported amount is what IncrementTowardsMax returns, not nFixedAmount; faith, the flying
    // text and the running total all use it.
    int nAmountProduced = MathFixed.RoundToInt(Battle.GameResourcesCurrent.IncrementTowardsMax(eResource, nFixedAmount));

    if (eResource == EBattleResource.Faith)
      Battle.OnGainFaith(nAmountProduced);

    // Achievement: "Meatlovers" - have at least this many Butcheries which produced at least food on one pay day
    if (eResource == EBattleResource.ChaosFood && nFixedAmount >= 100)
    {
      // The 100 threshold above is tested on the scaled amount before the resource cap, and then
      // every Slaughterhouse is estimated again; five or more at 100+ advance the achievement.
      int count = GetHighProductionButcheriesCount();
      if (count >= 5)
        SharedState.Achievements.Find(EChaosAchievementType.Meatlovers).Progress += 1;
    }
    if (BattleResources.IsResourceProductionVisible(eResource, SharedState.Side))
    {
      FlyingResourcesText flyingText = Battle.Game.World.FlyingResourcesTexts.Create();
      FixedVector3 displacement = new FixedVector3(0, 0, Model.Height * Global.Consts.UI.FlyingResourcesText.InitialLevelObjHeightMult);
      FixedVector3 position = Model.Position + displacement;
      flyingText.Setup(position, eResource, nAmountProduced);
    }

    // Adds to the total that lets UpdateLevelObj start its post-payout bounce.
    m_nResourcesProduced += (uint)nAmountProduced;

    return nAmountProduced;
  }

  protected void ProduceWarrior(EWarrior eWarrior)
  {
    // The warrior is placed in this building and counted as newly created; the true argument is
    // passed to God unchanged.
    God.AddWarriorToBuilding(Model, eWarrior, true);
    God.RegisterNewWarriorCreated(eWarrior);
  }

  protected void TrainWarriorsInBuilding(FixedPoint fGiveXP)
  {
    // Adds rounded XP to each housed warrior. Going strictly above ExperienceMax raises the level,
    // keeps the excess and loads the next threshold: for example, 90/100 plus 25 becomes 15 toward
    // the next level. A warrior gains at most one level per call.
    foreach (WarriorInBuilding warriorInBuilding in m_allWarriorsWaiting.List)
    {
      warriorInBuilding.ExperienceNow += MathFixed.RoundToInt(fGiveXP);
      if (warriorInBuilding.ExperienceNow > warriorInBuilding.ExperienceMax)
      {
        warriorInBuilding.ExperienceNow -= warriorInBuilding.ExperienceMax;
        warriorInBuilding.Level += 1;
        warriorInBuilding.ExperienceMax = ItemDataManager.GetWarriorLevelUpExperience(warriorInBuilding.Warrior, warriorInBuilding.Level - 1);

        // A warrior reaching the level cap is moved to the spawning queue with the first Castle as
        // home. The loop ends right after removing it from the list being iterated, so at most one
        // warrior graduates per call.
        if (warriorInBuilding.Level == Global.Consts.Battle.Warriors.LevelCap)
        {
          m_allWarriorsSpawning.Add(warriorInBuilding);
          m_allWarriorsWaiting.List.Remove(warriorInBuilding);
          LevelObjModel castle = Battle.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
          warriorInBuilding.Home = castle;
          break;
        }
      }
    }
  }

  protected int GetOrderBuildingsCount()
  {
    // Counts only living Order buildings; the Temple adds this count to its faith payout.
    int count = 0;
    LinkedList<LevelObjModel> levelObjs = Game.World.LevelObjs.List(ESide.Order);
    foreach (LevelObjModel building in levelObjs)
    {
      if (building.IsAlive)
        ++count;
    }

    return count;
  }

  protected void ProduceSomeResources()
  {
    FixedPoint quantity = Game.SharedState.ItemManager.GetBuildingProductionQuantity(Model.LevelObj);

    switch (Model.LevelObj)
    {
      // Slaughterhouse output grows with the number of dead souls in the world, and Temple output
      // with the number of living Order buildings. For example, a base quantity of 3 with 4 Order
      // buildings gives 7 before level scaling. Types not listed produce nothing.
      case ELevelObj.MainCamp:
        ProduceResource(EBattleResource.ChaosFood, quantity, Model.Soul.Level);
        break;
      case ELevelObj.Slaughterhouse:
        int deadWarriorsCount = Game.World.DeadWarriorSoulsManager.List.Count;
        ProduceResource(EBattleResource.ChaosFood, quantity + deadWarriorsCount, Model.Soul.Level);
        break;
      case ELevelObj.SlavesCage:
        ProduceResource(EBattleResource.Rage, quantity, Model.Soul.Level);
        break;
      case ELevelObj.Castle:
        ProduceResource(EBattleResource.OrderFood, quantity, Model.Soul.Level);
        break;
      case ELevelObj.Cottage:
        ProduceResource(EBattleResource.OrderFood, quantity, Model.Soul.Level);
        break;
      case ELevelObj.Temple:
        int count = GetOrderBuildingsCount();
        ProduceResource(EBattleResource.Faith, quantity + count, Model.Soul.Level);
        break;
    }
  }

  protected void RepairOverTime(FixedPoint fHealPerSecond, FixedPoint fDeltaTime)
  {
    // Heals a fraction of HealthMax per second, capped at HealthMax. For example, a rate of 0.02
    // over 0.5 seconds on 1000 maximum health adds 10.
    Model.HealthNow = MathFixed.Min(Model.HealthNow + fDeltaTime * fHealPerSecond * Model.HealthMax, Model.HealthMax);
  }

  #endregion

  public void UpdateGUI(FixedPoint fDeltaTime)
  {
    if (GUI != null)
      GUI.Update(fDeltaTime);
  }

  public void MakeSureToNotUse(LevelObjModel levelObj)
  {
    // Clears the target only when it is this exact building object, so a soul never keeps aiming
    // at a building being removed.
    if (SelectedTargetModel == levelObj)
      SelectedTargetModel = null;
  }

  //Not fully symmetric if damageMult != 1.
  protected void TrapTorture()
  {
    // The interval multiplies every damage term below, so Overwork, by scaling it, scales the
    // torture damage as well.
    FixedPoint interval = Global.Consts.Battle.LevelObjs.Weapons.SlavesCageTortureDelay;
    if (m_eEnchantment == EEnchantment.Overwork)
      interval *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkReloadMult);

    //Inflict poison as the heaviest damage type (projectiles apply it as secondary).
    WarriorInBuilding warrior = m_allWarriorsWaiting.TakeRandom();
    // The damage fraction is a NetRandom blend between SlavesCageMin and SlavesCageMax, applied to
    // the prisoner's HealthMax × interval.
    FixedPoint damageMult = MathFixed.Lerp(Global.Consts.Battle.LevelObjs.Weapons.Damage.SlavesCageMin, Global.Consts.Battle.LevelObjs.Weapons.Damage.SlavesCageMax, Global.NetRandom.GetValue("LevelObjSoul(894).TrapTorture()"));
    FixedPoint baseDamage = damageMult * warrior.HealthMax * interval;
    //Normally it's symmetric, but can be broken when using spells.
    baseDamage *= Model.DamageMult;
    // Stored poison deals its full per-interval damage on top of the base torture damage.
    FixedPoint poisonDamage = warrior.PoisonDamage * interval;
    FixedPoint damage = baseDamage + poisonDamage;

    damage = MathFixed.FloorToInt(damage) +
             (damage - MathFixed.FloorToInt(damage) > Global.NetRandom.GetValue("LevelObjSoul(899).TrapTorture()") ? 1 : 0);
    // After stochastic rounding as in TakeDamage, damage is capped at the prisoner's health, so
    // health never goes below zero.
    damage = MathFixed.Min(damage, warrior.HealthNow);
    warrior.HealthNow -= damage;

    // For a summoned prisoner, the extra loss is added only to the reported damage, after the
    // prisoner's health has already been reduced.
    if (warrior.Summoned)
    {
      FixedPoint duplicateHealthLoss = Global.Consts.Battle.Spells.Effect.DuplicateHeathLoss * Model.HealthMax * interval;
      damage += duplicateHealthLoss;
    }

    int roundedDamage = MathFixed.RoundToInt(damage);
    if (roundedDamage > 0)
    {
      // Only the player's own cages count toward the damage-done statistic, but God is notified
      // for any side.
      if (Model.Side == Game.SharedState.Side)
      {
        Game.SharedState.DamageDoneByPlayerBuildings += roundedDamage;
      }
      God.NotifyDamageDoneToWarrior(warrior.Warrior, roundedDamage);
    }

    // TakeRandom removed the prisoner from the container; a survivor is put back, its health shown
    // in the cage GUI, and it yields Rage equal to the cage's base quantity ×
    // SlavesCageWithPrisonerMult, scaled by level.
    if (warrior.IsAlive)
    {
      m_allWarriorsWaiting.Add(warrior);
      GUI.SlaveInCage.Health = warrior.HealthNow / warrior.HealthMax;
      FixedPoint rage = Battle.ItemManager.GetBuildingProductionQuantity(ELevelObj.SlavesCage) * Global.Consts.Battle.LevelObjs.Production.Rage.SlavesCageWithPrisonerMult;
      int gainedRage = ProduceResource(EBattleResource.Rage, rage, Model.Soul.Level);
      //Achievement progress
      SharedState.Achievements.Find(EChaosAchievementType.Inquisitor).Progress += gainedRage;
    }
    else
    {
      // Death path: statistics, achievements, reward, kill registration, GUI reset, soul spawn,
      // counter release and a lure check for another enemy.
      Battle.BattleStatistics.KilledInSlaveCage++;
      //New achievement progress
      if (warrior.Warrior == EWarrior.Paladin && warrior.Level == Global.Consts.Battle.Warriors.LevelCap)
        SharedState.Achievements.Find(EChaosAchievementType.WastedTalent).Progress += 1;

      warrior.PoisonDamage = 0;
      // Summoned prisoners give no food. Others give kill food × the level's death-reward
      // multiplier, rounded; a zero result skips both the payout and the text.
      if (!warrior.Summoned)
      {
        int foodReward = MathFixed.RoundToInt(Battle.ItemManager.GetWarriorChaosFoodOnKill(warrior.Warrior) * ItemDataManager.GetWarriorDeathRewardMult(warrior.Level));
        if (foodReward != 0)
        {
          Battle.GameResourcesCurrent.IncrementTowardsMax(EBattleResource.ChaosFood, foodReward);
          if (BattleResources.IsResourceProductionVisible(EBattleResource.ChaosFood, Game.SharedState.Side))
          {
            FlyingResourcesText flyingText = Game.World.FlyingResourcesTexts.Create();
            FixedVector3 position = Model.Position;
            flyingText.Setup(position, EBattleResource.ChaosFood, foodReward);
          }
        }
      }

      // The kill is registered with God only for a prisoner that has a home building.
      if (warrior.Home != null)
        God.RegisterWarriorKilled(warrior.Warrior);

      GUI.SlaveInCage.Hide();

      //Trap starts back from broken blades with hitpoints at minimum
      m_reloadPhase.Value = Phase.MIN;

      Battle.NotifyWarriorDied(warrior.Warrior);

      // The dead soul appears at the cage position, and can later be counted by Slaughterhouses or
      // reserved for resurrection.
      Game.World.DeadWarriorSoulsManager.SpawnNewSoul(Model.Position, Model.Position, warrior, null);
      //New achievement progress
      ESide warriorSide = ItemDataManager.GetWarriorSide(warrior.Warrior);
      Battle.God.DecrementTrappedWarriorsCounters(warrior.Warrior, warriorSide);
      Battle.NotifyTrapMayLureAnotherEnemyWarrior(Model);
    }
  }

  protected void DisableSellButton()
  {
    // MIN starts the lock, which UpdateSellButton refills while the building is in the Normal
    // state.
    m_disabledSellButtonPhase.Value = Phase.MIN;
    if (GUI != null)
      GUI.SellButton.Enabled = false;
  }

  protected void EnableSellButton()
  {
    m_disabledSellButtonPhase.Value = Phase.MAX;
    if (GUI != null)
      GUI.SellButton.Enabled = true;
  }

  public override void Update(FixedPoint fDeltaTime)
  {
    if (m_eEnchantment != EEnchantment.Unknown)
    {
      FixedPoint duration = Game.SharedState.ItemManager.GetEnchantmentDuration(m_eEnchantment);
      m_enchantmentPhase.Decrement(fDeltaTime, duration);

      if (m_enchantmentPhase.IsAtMin())
        RemoveEnchantment();
      else
      {
        // Time left = duration × phase. For example, a 20-second enchantment at phase 0.1 has 2
        // seconds left; if FadeOutTime were 4, the icon would be drawn at transparency 0.5.
        FixedPoint timeRemaining = duration * m_enchantmentPhase.Value;
        if (timeRemaining < Global.Consts.UI.Enchantment.FadeOutTime)
        {
          FixedPoint transparency = timeRemaining / Global.Consts.UI.Enchantment.FadeOutTime;
          if (GUI != null)
            GUI.LevelObjEnchantment.SetTransparency(transparency);
        }
      }
    }

    switch (m_eLevelObjState)
    {
      // BUILDINGS RAISING:
      case ELevelObjState.Raising:
        // Increment the phase
        FixedPoint fDPProgress = fDeltaTime / BuildTime;
        // Adding fDeltaTime / BuildTime each tick makes the rise take BuildTime seconds from MIN
        // to MAX.
        m_levelObjPhase.Increment(fDPProgress);

        UpdateLevelObj();

        // Check for raised complete
        if (m_levelObjPhase.IsAtMax())
          m_eLevelObjState = ELevelObjState.Normal;
        break;
      // BUILDINGS SPAWNING:
      case ELevelObjState.Building:
        // fSpawnDuration is the share of the build phase before the last JumpToTime seconds. For
        // example, BuildTime 10 and JumpToTime 1 give 0.9, so health is full once the phase passes
        // 0.9.
        FixedPoint fSpawnDuration = (((FixedPoint)1.0f) - (Global.Consts.Battle.LevelObjs.Spawning.JumpToTime) / (BuildTime));
        FixedPoint fOldDelta = MathFixed.InverseLerp(0, fSpawnDuration, m_levelObjPhase.Value);

        FixedPoint fDelta = fDeltaTime / BuildTime;
        // DoubleEffort and Overwork speed construction by their looked-up multipliers, and
        // Overwork also drains health every tick while building.
        if (m_eEnchantment == EEnchantment.DoubleEffort)
          fDelta *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.DoubleEffort, Global.Consts.Battle.Enchantments.Effect.DoubleEffortConstructionSpeedMult);
        if (m_eEnchantment == EEnchantment.Overwork)
        {
          fDelta *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkConstructionSpeedMult);
          TakeDamageFromOverwork(fDeltaTime);
        }
        m_levelObjPhase.Increment(fDelta);

        // Progress through the health-gaining part is measured both before and after this tick's
        // step, so only the difference is added to health.
        FixedPoint fNewDelta = MathFixed.InverseLerp(0, fSpawnDuration, m_levelObjPhase.Value);
        UpdateLevelObj();

        // Update health
        FixedPoint maxHealth = (Game.SharedState.ItemManager.GetLevelObjHealth(Model.LevelObj));

        // Health grows from HealthMax × SpawnHealthMult to full across that part. Adding only the
        // difference keeps damage taken during construction. For example, at half progress an
        // undamaged building has max × (SpawnHealthMult + (1 − SpawnHealthMult) × 0.5).
        fOldDelta = maxHealth * (((FixedPoint)1f) - Global.Consts.Battle.LevelObjs.SpawnHealthMult) * fOldDelta;
        fNewDelta = maxHealth * (((FixedPoint)1f) - Global.Consts.Battle.LevelObjs.SpawnHealthMult) * fNewDelta;

        // Zero previous progress marks the start of building, where health is set to the spawn
        // fraction before the first increment is added.
        if (fOldDelta == 0)
          Model.HealthNow = maxHealth * Global.Consts.Battle.LevelObjs.SpawnHealthMult;

        Model.HealthNow += fNewDelta - fOldDelta;

        // Check for complete
        if (m_levelObjPhase.IsAtMax())
        {
          // Setting the flag on completion stops the leave-ground sound below from also playing on
          // that same tick.
          m_eLevelObjState = ELevelObjState.Normal;
          PlayedBuildingCompleteSound = true;
          if(Battle.SelectingEnabled)
            Battle.UpdateEntitySelection();
        }

        if (!PlayedBuildingCompleteSound)
        {
          // Play sound when the building leaves the ground.
          FixedPoint fTimeLeft = BuildTime * m_levelObjPhase.InvValue;
          // The sound plays once remaining time drops to RaiseToTime, the point where
          // UpdateLevelObj ends the underground rise.
          if (fTimeLeft <= Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime)
          {
            ESide eSide = Model.Side;
            AudioClip audioClip = eSide == ESide.Order ? Battle.m_sndOrderBuildingComplete : Battle.m_sndChaosBuildingComplete;
            Game.SoundPlayer.PlayOneShot(audioClip);
            PlayedBuildingCompleteSound = true;
          }
        }

        break;
      // BUILDINGS FUNCTIONING:
      case ELevelObjState.Normal:
        // The order matters: the sell lock first, then production (which may change the
        // resurrection state), firing, enchantment effects, and spawning last.
        UpdateSellButton(fDeltaTime);
        UpdateResourceProduction(fDeltaTime);
        UpdateFiringAtEnemies(fDeltaTime);
        ApplyUpgradesEffect(fDeltaTime);
        UpdateSpawnWarriors(fDeltaTime);
        break;
      // BUILDINGS COLLAPSING:
      case ELevelObjState.Collapsing:
        // Increment the phase
        FixedPoint fCollapsingDuration = BuildTime * Global.Consts.Battle.LevelObjs.CollapseMult;
        // The collapse lasts BuildTime × CollapseMult, counting the phase down from the MAX set by
        // Collapse.
        m_levelObjPhase.Decrement(fDeltaTime, fCollapsingDuration);

        // Check if we're done.
        if (m_levelObjPhase.IsAtMin())
        {
          // At the bottom, the building is handed to God for flattening and its GUI is dropped.
          God.AddLevelObjForFlattening(Model);

          if (GUI != null)
            HideGUI();
        }
        else
        {
          // As the phase falls, scale blends toward the collapsed values and the model sinks by
          // Height × (1 − phase); at phase 0.5 it sits half its height below ground.
          Model.ScaleUp = MathFixed.Lerp(1, Global.Consts.Battle.LevelObjs.CollapsedScaleUp, 1.0f - m_levelObjPhase.Value);
          Model.ScaleSides = MathFixed.Lerp(1, Global.Consts.Battle.LevelObjs.CollapsedScaleSides, 1.0f - m_levelObjPhase.Value);
          Model.Position = new FixedVector3(Model.Position.x, Model.Position.y, -Model.Height * (1.0f - m_levelObjPhase.Value));
        }
        break;
    }

    // Shading and shake are refreshed in every state, after any state change made above.
    UpdateModel(fDeltaTime);
  }

  protected bool HaveWarriorsReturningHome()
  {
    LinkedList<WarriorModel> allWarriors = Battle.Game.World.Warriors.List(ESide.Order);
    foreach (WarriorModel warrior in allWarriors)
    {
      // Only Order warriors are scanned; the result is true for any living one whose home is this
      // building.
      if (warrior.IsAlive && warrior.Soul.Home == Model)
        return true;
    }
    return false;
  }

  protected void UpdateModel(FixedPoint fDeltaTime)
  {
    if (m_eLevelObjState == ELevelObjState.Collapsing)
    {
      // Shade based on time into animation.
      FixedPoint fCollapsingDuration = BuildTime * Global.Consts.Battle.LevelObjs.CollapseMult;
      // Strength is the fraction of the collapse already elapsed, capped at 1.
      FixedPoint fValue = m_levelObjPhase.InvValue * fCollapsingDuration;
      FixedPoint fStrength = fValue >= fCollapsingDuration ? 1 : (fValue / fCollapsingDuration);

      // Update levelObj
      Model.CollapseShadingStrength = fStrength;
      Model.ShakeStrength = Global.Consts.Battle.LevelObjs.Damage.Shake.DeathShakeStrength;
    }
    else if (DamageStrength > 0)
    {
      // TakeDamage sets DamageStrength to 1, and it decays linearly to 0 over DamageShakeDuration
      // seconds. For example, with a 0.5-second duration, 0.25 seconds later it is 0.5.
      DamageStrength =
          MathFixed.Max(0, DamageStrength - fDeltaTime / Global.Consts.Battle.LevelObjs.Damage.Shake.DamageShakeDuration);

      // Shade based on damage strength.
      FixedPoint fStrength = MathFixed.Min(DamageStrength, 1.0f);

      // Update levelObj
      Model.DamageShadingStrength = fStrength;
      FixedPoint remainingHealthFraction = Model.HealthNow / Model.HealthMax;
      // Shake blends from DamageShakeStrengthMin at zero health to DamageShakeStrengthMax at full
      // health, scaled by the fading damage strength.
      Model.ShakeStrength = fStrength * MathFixed.Lerp(Global.Consts.Battle.LevelObjs.Damage.Shake.DamageShakeStrengthMin, Global.Consts.Battle.LevelObjs.Damage.Shake.DamageShakeStrengthMax, remainingHealthFraction);
    }
    else
    {
      // With no collapse and no recent hit, shading and shake are cleared every tick.
      Model.DamageShadingStrength = 0;
      Model.ShakeStrength = 0;
    }
  }

  protected void ApplyUpgradesEffect(FixedPoint fDeltaTime)
  {
    if (m_eEnchantment == EEnchantment.Repair)
    {
      // Repair heals the Castle at its own rate and other buildings at the normal rate; PatchUp
      // below does the same for the MainCamp. Both heal as a fraction of HealthMax per second.
      FixedPoint healsPerSecondPercentage = Model.LevelObj == ELevelObj.Castle
                                              ? Global.Consts.Battle.Enchantments.Effect.RepairCastle
                                              : Global.Consts.Battle.Enchantments.Effect.RepairNormal;
      FixedPoint healAmount = Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Repair, healsPerSecondPercentage);
      RepairOverTime(healAmount, fDeltaTime);
    }
    if (m_eEnchantment == EEnchantment.PatchUp)
    {
      FixedPoint healsPerSecondPercentage = Model.LevelObj == ELevelObj.MainCamp
                                              ? Global.Consts.Battle.Enchantments.Effect.PatchUpMainCamp
                                              : Global.Consts.Battle.Enchantments.Effect.PatchUpNormal;
      FixedPoint healAmount = Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.PatchUp, healsPerSecondPercentage);
      RepairOverTime(healAmount, fDeltaTime);
    }
    if (m_eEnchantment == EEnchantment.Overwork)
    {
      // Overwork keeps draining health in the Normal state as it does during construction.
      TakeDamageFromOverwork(fDeltaTime);
    }
  }

  protected void UpdateSpawnWarriors(FixedPoint fDeltaTime)
  {
    // Are there warriors to spawn and the timing is right?
    bool spawnSomeWarriors = m_allWarriorsSpawning.List.Count > 0 && Battle.ShouldSpawnWarriors(Model.Side);
    // Spawning also needs Battle to allow it for this side. The timer keeps its value while
    // spawning is paused.
    if (spawnSomeWarriors)
    {
      // Should spawn a warrior?
      m_fTimeToSpawnWarrior += fDeltaTime;
      // Starting from zero, the first warrior leaves on the first allowed tick; later ones leave
      // once SpawnDelay has been made up again. For example, with a 0.1-second tick and a 1-second
      // delay, the timer goes 0.1, then −0.9 after the spawn, and reaches zero ten ticks later.
      if (m_fTimeToSpawnWarrior >= 0)
      {
        God.SpawnRandomWarriorFromBuildingLater(Model);

        // Reset the timing
        m_fTimeToSpawnWarrior -= Global.Consts.Battle.Warriors.SpawnDelay;
      }
    }
  }

  protected FixedPoint GetEffectiveReloadTime()
  {
    // Normally it's symmetric, but can be broken when using spells.
    FixedPoint damageMult = Model.HealthMax != 0 ? MathFixed.Lerp(Global.Consts.Battle.LevelObjs.Weapons.DamageSlowDownReloadMax, 1, Model.HealthNow / Model.HealthMax) : 1; // Less slowdown when close to full health.
    // Damage stretches the reload from × 1 at full health to × DamageSlowDownReloadMax at zero
    // health; Overwork and DoubleEffort then apply their multipliers.
    FixedPoint reloadTime = m_fReloadTime * damageMult;
    if (m_eEnchantment == EEnchantment.Overwork)
      reloadTime *= Global.Consts.Battle.Enchantments.Effect.OverworkReloadMult;
    if (m_eEnchantment == EEnchantment.DoubleEffort)
      reloadTime *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.DoubleEffort, Global.Consts.Battle.Enchantments.Effect.DoubleEffortReloadMult);

    // Level share of the level cap, e.g. level 2 of 3 gives about 0.667, passed to Battle as the
    // building's power.
    FixedPoint buildingLevelPower = new FixedPoint(Level, false) / new FixedPoint(Global.Consts.Battle.LevelObjs.LevelUp.LevelCap, false);
    FixedPoint effectiveness = Battle.GetCombatEffectiveness(Model.Side, buildingLevelPower, false); //from 0 to 1
    // Combat effectiveness from 0 to 1 blends the multiplier from WorstDaytimeReloadMult to
    // BestDaytimeReloadMult.
    FixedPoint reloadFastness = MathFixed.Lerp(Global.Consts.Battle.LevelObjs.Weapons.WorstDaytimeReloadMult, Global.Consts.Battle.LevelObjs.Weapons.BestDaytimeReloadMult, effectiveness);
    reloadTime *= reloadFastness;

    return reloadTime;
  }

  protected void UpdateFiringAtEnemies(FixedPoint fDeltaTime)
  {
    // Buildings without a weapon have zero reload time and never fire. PatchUp also stops firing,
    // as it stops production.
    if (m_fReloadTime > 0 && Enchantment != EEnchantment.PatchUp)
    {
      FixedPoint effectiveReloadTime = GetEffectiveReloadTime();
      // The reload fills over the current effective time, which is recomputed every tick, so
      // health and enchantment changes apply mid-reload.
      m_reloadPhase.Increment(fDeltaTime, effectiveReloadTime);
      if (m_reloadPhase.IsAtMax())
      {
        // Once reloaded, the aiming phase cycles over AimingTimeMax, and each completed cycle is
        // one chance to fire.
        if (m_aimingPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.LevelObjs.Weapons.AimingTimeMax))
        {
          // Allow only one shot per call to UpdateFiringAtEnemies().
          if (SelectedTargetModel != null)
          {
            m_reloadPhase.Value = 0;
            m_aimingPhase.Value = Phase.MAX;
          }
          SelectedTargetModel = FireAtEnemies(SelectedTargetModel);
          if (SelectedTargetModel != null)
          {
            m_reloadPhase.Value = 0;
            m_aimingPhase.Value = Phase.MAX;
            SelectedTargetModel = null;
            int rapidFireCountMax = 1;
            switch (Model.LevelObj)
            {
              case ELevelObj.Castle:
              case ELevelObj.GuardTower:
              case ELevelObj.MainCamp:
              case ELevelObj.ScoutTower:
                // Burst size: Level for these types and Level + 1 for the PoisonTower; every other
                // type fires singly. For example, a level-3 GuardTower counts 1, 2, 0: two
                // RapidReload waits, then a full reload.
                rapidFireCountMax = Level;
                break;
              case ELevelObj.PoisonTower:
                rapidFireCountMax = Level + 1;
                break;
            }
            m_nRapidFireCount = (m_nRapidFireCount + 1)%rapidFireCountMax;
            m_fReloadTime = m_nRapidFireCount != 0
              ? Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.RapidReload
              : Game.SharedState.ItemManager.GetBuildingReloadTime(Model.LevelObj);
          }
          else
          {
            // A cycle with no target restores the full reload time and ends any burst.
            m_fReloadTime = Game.SharedState.ItemManager.GetBuildingReloadTime(Model.LevelObj);
            m_nRapidFireCount = 0;
          }
        }
        GUI.ReloadBar.Hide();
      }
      // Show reload phase.
      if (!m_reloadPhase.IsAtMax())
      {
        // Reload bar opacity fades with remaining time: fully visible at or above FadeOutTime,
        // proportionally below it, e.g. half the fade time left gives half alpha.
        FixedPoint timeRemaining = (((FixedPoint)1) - m_reloadPhase.Value) * m_fReloadTime;
        FixedPoint visibilityAlpha = timeRemaining >= Global.Consts.UI.ReloadWeaponsBar.FadeOutTime ? 1.0f : timeRemaining / Global.Consts.UI.ReloadWeaponsBar.FadeOutTime;
        GUI.ReloadBar.Show();
        GUI.ReloadBar.FrontAlpha = Global.Consts.UI.ReloadWeaponsBar.FrontAlpha * visibilityAlpha;
        GUI.ReloadBar.BackAlpha = Global.Consts.UI.ReloadWeaponsBar.BackAlpha * visibilityAlpha;
        GUI.ReloadBar.Progress = m_reloadPhase.Value;
      }
    }
  }

  public bool IsAbleToResurrect()
  {
    // Only Castle and MainCamp resurrect; CheckForPossibilityToResurrect reserves a soul only for
    // these types.
    switch (Model.LevelObj)
    {
      case ELevelObj.Castle:
      case ELevelObj.MainCamp:
        return true;
    }
    return false;
  }

  public void CheckForPossibilityToResurrect(bool bForceCheck)
  {
    // Runs when no production time is set, or when forced after each completed cycle. Because of
    // the short-circuit, a soul is reserved only when the building type can resurrect.
    if (m_fResourceProductionTime == 0 || bForceCheck)
    {
      m_bResurrectWarriors = IsAbleToResurrect() && Game.World.DeadWarriorSoulsManager.ReserveSoulForResurrect(Model);
      m_fResourceProductionTime = GetEffectiveResourceProductionTime();

      if (GUI != null)
      {
        if (m_bResurrectWarriors)
        {
          // The bar is coloured by side while resurrecting, uses the default colour for an idle
          // Castle or MainCamp, and is hidden for other types.
          GUI.ProductionBar.Colour = Model.Side != ESide.Order ? Global.Consts.UI.ResourceProductionBar.ChaosResurrectColour : Global.Consts.UI.ResourceProductionBar.OrderResurrectColour;
        }
        else if (Model.LevelObj == ELevelObj.Castle || Model.LevelObj == ELevelObj.MainCamp)
        {
          GUI.ProductionBar.Colour = Global.Consts.UI.ResourceProductionBar.DefaultColour;
        }
        else
        {
          GUI.ProductionBar.Hide();
        }
      }
    }
  }

  protected void UpdateResourceProduction(FixedPoint fDeltaTime)
  {
    // Active when the building has a production time or a reserved soul. PatchUp freezes the cycle
    // and its bar.
    if (m_fResourceProductionTime > 0 || m_bResurrectWarriors)
    {
      if (Enchantment != EEnchantment.PatchUp)
      {
        // Recomputed every tick, so damage, resurrection and enchantments change the pace of a
        // cycle already running.
        m_fResourceProductionTime = GetEffectiveResourceProductionTime();
        if (m_resourceProductionPhase.IncrementCycled(fDeltaTime, m_fResourceProductionTime))
        {
          if (m_bResurrectWarriors)
          {
            // After a resurrection the next soul is reserved at once, if any.
            Game.World.DeadWarriorSoulsManager.ResurrectReservedSoul(Model);
            CheckForPossibilityToResurrect(true);
          }
          else if (Model.LevelObj == ELevelObj.SlavesCage && m_allWarriorsWaiting.List.Count > 0)
          {
            // A cage with prisoners tortures one per cycle and does not re-check resurrection; an
            // empty cage pays out Rage through ProduceSomeResources.
            TrapTorture();
          }
          else
          {
            ProduceSomeResources();
            CheckForPossibilityToResurrect(true);
          }
        }

        // The progress bar is shown only on the local player's own buildings.
        if (Model.Side == Game.SharedState.Side && m_fResourceProductionTime > 0)
        {
          GUI.ProductionBar.Show();
          GUI.ProductionBar.Progress = m_resourceProductionPhase.Value;
        }

        // Runs every tick so the production squash and bounce in UpdateLevelObj follow the phase.
        UpdateLevelObj();
      }
    }
  }

  protected void UpdateSellButton(FixedPoint fDeltaTime)
  {
    // While locked, the phase refills over NoSellAfterHitTime, and the button is enabled again
    // when it reaches MAX.
    if (!m_disabledSellButtonPhase.IsAtMax())
    {
      m_disabledSellButtonPhase.Increment(fDeltaTime, Global.Consts.Battle.LevelObjs.NoSellAfterHitTime);
      if (m_disabledSellButtonPhase.IsAtMax())
        EnableSellButton();
    }
  }

  private void TakeDamageFromOverwork(FixedPoint fDeltaTime)
  {
    FixedPoint healthNow = Model.HealthNow;
    // Drain per tick = OverworkDamageMult × HealthMax × fDeltaTime. A drain that would kill is
    // routed through TakeDamage so the death path runs; a smaller drain lowers health directly,
    // without shake or the sell lock.
    if (healthNow > 0)
    {
      FixedPoint healthDrain = Global.Consts.Battle.Enchantments.Effect.OverworkDamageMult * Model.HealthMax * fDeltaTime;
      if (healthDrain >= healthNow)
      {
        SharedState.Achievements.Find(EChaosAchievementType.DeadTired).Progress += 1;
        TakeDamage(Model.Position, healthDrain);
      }
      else
        Model.HealthNow = healthNow - healthDrain;
    }
  }

  public void StartSpawningAllWaitingWarriors()
  {
    // Empties the waiting container in random order, so spawns come out shuffled.
    while (m_allWarriorsWaiting.List.Count > 0)
    {
      WarriorInBuilding warriorInBuilding = m_allWarriorsWaiting.TakeRandom();
      m_allWarriorsSpawning.Add(warriorInBuilding);
    }
  }

  public void UpdateLevelObj()
  {
    Phase fPhase = Model.Soul.LevelObjPhase;
    ELevelObj eLevelObj = Model.LevelObj;
    ESide side = Model.Side;

    // A base health equal to this value of -1 is logged as an error for any building with a side.
    FixedPoint maxHealth = -1;

    FixedPoint baseHealth = Game.SharedState.ItemManager.GetLevelObjHealth(eLevelObj);
    if (side != ESide.Unknown && eLevelObj != ELevelObj.BuildingPlace)
    {
      if (baseHealth == maxHealth)
        Debug.LogError("MaxHealth must be set for important buildings.");
      // HealthMax = base × HealthMaxMult^(Level − 1), and DamageMult = DamageMult^(Level − 1);
      // level 1 gives the base values. Only the maximum changes here, not current health.
      Model.HealthMax = baseHealth * MathFixed.Pow(Global.Consts.Battle.LevelObjs.LevelUp.HealthMaxMult, Model.Soul.Level - 1);
      Model.DamageMult = MathFixed.Pow(Global.Consts.Battle.LevelObjs.LevelUp.DamageMult, Model.Soul.Level - 1);
    }

    // No level object
    if (eLevelObj == ELevelObj.BuildingPlace)
    {
      FixedPoint posZ1 = -Model.Height;
      FixedPoint posZ2 = Global.Consts.Battle.OtherObjects.BuildingPlace.PosZ;
      // A building place blends from −Height to its PosZ by 1 − InvValue², which moves fastest at
      // the start.
      Phase blendPhase = new Phase((((FixedPoint)1.0f) - fPhase.InvValue * fPhase.InvValue));
      FixedPoint posZ = blendPhase.BlendFromTo(posZ1, posZ2);
      Model.Position = new FixedVector3(Model.Position.x, Model.Position.y, posZ);
      Model.Scale = Global.Consts.Battle.OtherObjects.BuildingPlace.Scale;
    }

    // For level objects
    else
    {
      FixedPoint posZ = 0;
      FixedPoint fDuration = Model.Soul.BuildTime;
      // fTime is the build time still left, and the branches below run in order as it falls:
      // underground rise, jump, bounce, and finally the resting or producing pose.
      FixedPoint fTime = fDuration * fPhase.InvValue;

      // Raising
      if (fTime > Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime)
      {
        // The raise phase goes from 0 at the start of construction to 1 when RaiseToTime is left,
        // lifting the model from −Height × RaiseScaleUpMult to ground level.
        Phase raisePhase = new Phase(((FixedPoint)1.0f) - (fTime - Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime) / (fDuration - Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime));
        posZ = raisePhase.BlendFromTo(Model.Height * Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleUpMult * -1.0f, 0.0f);
        Model.ScaleUp = Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleUpMult;
        Model.ScaleSides = Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleSidesMult;
      }

      // Jumping
      else if (fTime > Global.Consts.Battle.LevelObjs.Spawning.JumpToTime)
      {
        Phase jumpPhase = new Phase(((FixedPoint)1.0f) - ((fTime - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime) / (Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime)));
        // The jump arc is JumpHeight × sin(π × phase): zero at both ends and highest halfway,
        // while scale returns from the raise multipliers to 1.
        posZ = Global.Consts.Battle.LevelObjs.Spawning.JumpHeight * MathFixed.Sin(jumpPhase.Value * MathFixed.PI);
        Model.ScaleUp = jumpPhase.BlendFromTo(Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleUpMult, 1.0f);
        Model.ScaleSides = jumpPhase.BlendFromTo(Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleSidesMult, 1.0f);
      }

      // The "bounce"
      else if (fTime > 0)
      {
        Phase bouncePhase = new Phase(((FixedPoint)1.0f) - (fTime / Global.Consts.Battle.LevelObjs.Spawning.JumpToTime));
        Phase bouncePhaseThird = new Phase(((FixedPoint)1.0f) - ((bouncePhase.InvValue * bouncePhase.InvValue) * (FixedPoint)0.7f + ((FixedPoint)0.3f) * bouncePhase.InvValue));
        Phase bounceApexPhase = new Phase(((bouncePhase.InvValue * bouncePhase.InvValue) * (FixedPoint)0.45f) + ((bouncePhase.InvValue * bouncePhase.InvValue * bouncePhase.InvValue) * (FixedPoint)0.55f));
        // A wobble of BounceMax × sin(π(1 + 5t)), where t comes from bouncePhaseThird, weighted by
        // 0.45·i² + 0.55·i³ in InvValue i. The weight is 1 when i is 1 and 0 when i is 0, so the
        // wobble dies out as construction ends.
        Model.ScaleUp = 1.0f + Global.Consts.Battle.LevelObjs.Spawning.BounceMax * (MathFixed.Sin(MathFixed.PI * (1.0f + (bouncePhaseThird.Value * 5)))) * bounceApexPhase.Value;
        Model.ScaleSides = 1.0f;
      }
      else
      {
        // Scale buildings when producing the resource
        FixedPoint fProduceScalingOffset = 0.0f;
        // The producing pose is shown only for the local player's producing buildings with a
        // visible production bar; all others rest at scale 1.
        if (m_fResourceProductionTime > 0 && Model.Side == Game.SharedState.Side && GUI != null && GUI.ProductionBar.IsVisible())
        {
          Model.ScaleUp = 1.0f;
          Model.ScaleSides = 1.0f;

          FixedPoint fCurrentProductionTime = (m_fResourceProductionTime * m_resourceProductionPhase.Value);
          // We need a bounce at the start
          FixedPoint fGUIAlpha = Game.World.ActiveCamera.GUIAlphaMult;
          FixedPoint fBounceMax = Global.Consts.Battle.LevelObjs.Production.VisualBounceMaxBase + Global.Consts.Battle.LevelObjs.Production.VisualBounceMaxHeightMult * Model.Height;

          // For the first VisualBounceTime of each cycle after a payout, the same damped wobble
          // plays, sized by a base plus a share of the model height.
          if (m_nResourcesProduced > 0 && fCurrentProductionTime < Global.Consts.Battle.LevelObjs.Production.VisualBounceTime)
          {
            Phase bouncePhase = new Phase(fCurrentProductionTime / Global.Consts.Battle.LevelObjs.Production.VisualBounceTime);
            Phase bouncePhaseThird = new Phase(((FixedPoint)1.0f) - ((bouncePhase.InvValue * bouncePhase.InvValue) * (FixedPoint)0.7f + ((FixedPoint)0.3f) * bouncePhase.InvValue));
            Phase bounceApexPhase = new Phase(((bouncePhase.InvValue * bouncePhase.InvValue) * (FixedPoint)0.45f) + ((bouncePhase.InvValue * bouncePhase.InvValue * bouncePhase.InvValue) * (FixedPoint)0.55f));

            fProduceScalingOffset += fBounceMax * (MathFixed.Sin(MathFixed.PI * (bouncePhaseThird.Value * 5))) * bounceApexPhase.Value;
          }

          // after the initial bounce we want to compress over time
          Phase compressPhase = new Phase(fCurrentProductionTime / m_fResourceProductionTime);
          // Across the cycle, the building squashes linearly from 0 to −fBounceMax, so it is
          // flattest just before a payout.
          fProduceScalingOffset += compressPhase.BlendFromTo(0, -fBounceMax);

          // The offset is scaled by the camera's GUI alpha and shrinks as shake grows, so a
          // shaking building barely squashes.
          Model.ScaleUp += fProduceScalingOffset * fGUIAlpha * (1 - Model.ShakeStrength);
        }
        else
        {
          Model.ScaleUp = 1.0f;
          Model.ScaleSides = 1.0f;
        }
      }

      // Every pose is then scaled by ScaleMult^(Level − 1), so higher levels draw larger
      // buildings.
      FixedPoint scaleMult = MathFixed.Pow(Global.Consts.Battle.LevelObjs.LevelUp.ScaleMult, Model.Soul.Level - 1);
      Model.ScaleUp *= scaleMult;
      Model.ScaleSides *= scaleMult;

      Model.Position = new FixedVector3(Model.Position.x, Model.Position.y, posZ);
    }
  }
}
