/*
 * Tracks which models each side has targeted, both as an effective list that steers warriors and
 * as visible marker models that are animated each frame. Public setters such as
 * SetEffectiveTargeting and SetVisualTargeting check CanTargetModel, change the list or the
 * markers, and then react. Effective changes make warriors of the opposing side run to a newly
 * targeted model or move off an untargeted one. Any change on a Chaos level object also
 * re-evaluates the automatic targeting of slaves cages, which follow the main camp. Choices of
 * targets and attackers are weighted random picks based on distance, drawn from Global.NetRandom.
 * Init must run before any other call, because almost every method reads m_battle.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetingManager
{
  /// <summary>
  /// One entry per model that shows a marker, in insertion order. Each model keeps its own node in
  /// VisualTargetingNode, so removal needs no search.
  /// </summary>
  protected readonly LinkedList<VisualTarget> m_visualTargets =
    new LinkedList<VisualTarget>();
  // separated for performance optimization
  protected readonly LinkedList<Model> m_targetedOrderModels =
    new LinkedList<Model>();
  /// <summary>
  /// Chaos list. TargetedModels hands this list out for every side other than Order, Neutral
  /// included. A model's EffectiveTargetingNode points into whichever of the two lists holds it.
  /// </summary>
  protected readonly LinkedList<Model> m_targetedChaosModels =
    new LinkedList<Model>();

  /// <summary>
  /// Stays null until Init is called. Nearly every query and setter dereferences it.
  /// </summary>
  protected Battle m_battle;

  public TargetingManager()
  {
  }
  public void Init(Battle battle)
  {
    m_battle = battle;
  }

  public int TargetedModelsCount(ESide eSide)
  {
    return TargetedModels(eSide).Count;
  }
  /// <summary>
  /// Counts only models whose effective type is Regular. Auto-targeted models in the same list are
  /// left out, so the result can be smaller than TargetedModelsCount.
  /// </summary>
  public int EffectivellyRegularlyTargetedModelsCount(ESide eSide)
  {
    int iCount = 0;
    LinkedList<Model> targetList = TargetedModels(eSide);
    foreach (Model model in targetList)
    {
      // Auto are traps and not visuallz selectable
      if (model.EffectiveTargetType == ETargetType.Regular)
      {
        ++iCount;
      }
    }
    return iCount;
  }
  /// <summary>
  /// Returns the earliest model added that is still in the list, or null when the list is empty.
  /// </summary>
  public Model GetFirstTargetedModel(ESide eSide)
  {
    LinkedList<Model> targetList = TargetedModels(eSide);
    if (targetList.Count == 0)
    {
      return null;
    }
    return targetList.First.Value;
  }
  public bool IsAnyTargetNotYetFighting(ESide eSide,
                                        ETargetType eTargetType)
  {
    return NotYetFightingTargetsCount(eSide, eTargetType) > 0;
  }
  /// <summary>
  /// A model counts only if it is alive, has exactly the requested effective type, and is not yet
  /// participating in a fight. CreateTargetFilter relies on this count to decide which kind of
  /// target to prefer.
  /// </summary>
  private int NotYetFightingTargetsCount(ESide eSide,
                                         ETargetType eTargetType)
  {
    int iCount = 0;
    foreach (Model model in TargetedModels(eSide))
    {
      if (model.IsAlive &&
          model.EffectiveTargetType == eTargetType &&
          !model.IsParticipatingInFight)
      {
        ++iCount;
      }
    }
    return iCount;
  }
  /// <summary>
  /// Counts live targeted models that pass CanPassTargetFilter. Example: with filter None and
  /// bCheckIfHasNoAttackers false, every live model in the side's list is counted.
  /// </summary>
  public int TargetedLiveFilteredModelsCount(ESide eSide,
                                             ETargetType eTargetTypeFilter,
                                             bool bCheckIfHasNoAttackers)
  {
    int iCount = 0;
    foreach (Model model in TargetedModels(eSide))
    {
      if (model.IsAlive && CanPassTargetFilter(model,
                                               eTargetTypeFilter,
                                               bCheckIfHasNoAttackers))
      {
        ++iCount;
      }
    }
    return iCount;
  }
  /// <summary>
  /// A None filter accepts any effective type, and a false check flag accepts models that already
  /// have attackers. Example: filter Auto with the flag true accepts a model only if its type is
  /// Auto and HasNoAttackers is true.
  /// </summary>
  public bool CanPassTargetFilter(Model model,
                                  ETargetType eTargetTypeFilter,
                                  bool bCheckIfHasNoAttackers)
  {
    bool bTypeCondition = model.EffectiveTargetType == eTargetTypeFilter ||
      eTargetTypeFilter == ETargetType.None;
    bool bAttackersCondition = model.HasNoAttackers || !bCheckIfHasNoAttackers;
    return bTypeCondition && bAttackersCondition;
  }

  protected bool IsMainCampEffectivellyTargeted()
  {
    // If no main camp exists the result is false. UpdateTrapsEffectiveAutoTargeting then clears
    // automatic targeting on the cages.
    LevelObjModel mainCamp = m_battle.World.LevelObjs.FindFirstLevelObj(
      ELevelObj.MainCamp
    );
    bool bIsMainCampEffectivellyTargeted = mainCamp != null &&
      mainCamp.IsAlive && mainCamp.EffectiveTargetType == ETargetType.Regular;
    return bIsMainCampEffectivellyTargeted;
  }
  protected bool IsMainCampVisuallyTargeted()
  {
    LevelObjModel mainCamp = m_battle.World.LevelObjs.FindFirstLevelObj(
      ELevelObj.MainCamp
    );
    bool bIsMainCampVisuallyTargeted = mainCamp != null && mainCamp.IsAlive &&
      mainCamp.VisualTargetType == ETargetType.Regular;
    return bIsMainCampVisuallyTargeted;
  }

  protected bool IsAnyLiveChaosBuildingEffectivellyTargeted()
  {
    // Scans only the Chaos effective list, so a Chaos building counts only while it is in that
    // list with type Regular.
    foreach (Model targetModel in TargetedModels(ESide.Chaos))
    {
      if (targetModel.IsAlive &&
          targetModel.EffectiveTargetType == ETargetType.Regular &&
          targetModel is LevelObjModel)
      {
        return true;
      }
    }
    return false;
  }
  protected bool IsAnyLiveChaosBuildingVisuallyTargeted()
  {
    // Reads the marker list rather than a per-side list, so the side has to be checked on every
    // entry.
    foreach (VisualTarget visualTarget in m_visualTargets)
    {
      Model targetModel = visualTarget.TargetModel;
      if (targetModel.Side == ESide.Chaos &&
          targetModel.IsAlive &&
          targetModel.VisualTargetType == ETargetType.Regular &&
          targetModel is LevelObjModel)
      {
        return true;
      }
    }
    return false;
  }

  public int VisuallyTargetedLiveBuildingsCount(ESide eSide,
                                                ETargetType eTargetType)
  {
    int iCount = 0;
    // Counts markers on level objects of the given side whose visual type matches exactly, so
    // Regular and Auto markers are counted separately.
    foreach (VisualTarget visualTarget in m_visualTargets)
    {
      Model targetModel = visualTarget.TargetModel;
      if (targetModel.Side == eSide &&
          targetModel.VisualTargetType == eTargetType &&
          targetModel is LevelObjModel)
      {
        ++iCount;
      }
    }
    return iCount;
  }

  public LinkedList<Model> TargetedModels(ESide eSide)
  {
    // Any side other than Order, Neutral included, maps to the Chaos list.
    return (eSide == ESide.Order) ? m_targetedOrderModels : m_targetedChaosModels;
  }

  public bool IsAnyModelTargeted(ESide eSide)
  {
    return TargetedModelsCount(eSide) > 0;
  }
  public bool IsVisuallyTargeted(Model targetModel)
  {
    // Linear scan over all markers. A model carrying a marker of either visual type returns true.
    foreach (VisualTarget visualTarget in m_visualTargets)
    {
      if (visualTarget.TargetModel == targetModel)
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Every check must pass. A zero SelectingThisBuildingPos means there is no position restriction.
  /// A nonzero value allows only the building standing exactly at that position. Orc-only selection
  /// mode rejects every building.
  /// </summary>
  public bool CanTargetLevelObj(LevelObjModel targetModel)
  {
    if (!m_battle.TargetingEnabled)
    {
      return false;
    }
    if (targetModel == null)
    {
      return false;
    }
    if (targetModel.Soul == null)
    {
      return false;
    }
    if (targetModel.LevelObj == ELevelObj.BuildingPlace)
    {
      return false;
    }
    if (targetModel.Soul.LevelObjState != ELevelObjState.Building &&
        targetModel.Soul.LevelObjState != ELevelObjState.Normal)
    {
      return false;
    }
    if (targetModel.IsDead)
    {
      return false;
    }

    if (!targetModel.Destructable)
    {
      return false;
    }

    if (m_battle.SelectingThisBuildingPos != (FixedVector3)Vector3.zero &&
        targetModel.Position != m_battle.SelectingThisBuildingPos)
    {
      return false;
    }
    if (m_battle.SelectingOnlyOrcsEnabled)
    {
      return false;
    }
    return true;
  }
  /// <summary>
  /// Only visible, live warriors that are Moving or Attacking qualify. Any building-position
  /// restriction rejects all warriors. A warrior-position restriction allows warriors within 1 unit
  /// of that point. Example: restriction at (5,5,0) and warrior at (5.6,5.8,0) gives distance 1.0,
  /// which is not greater than 1, so the warrior is accepted.
  /// </summary>
  public bool CanTargetWarrior(WarriorModel targetModel)
  {
    if (!m_battle.TargetingEnabled)
    {
      return false;
    }
    if (targetModel == null)
    {
      return false;
    }
    if (targetModel.IsDead)
    {
      return false;
    }
    if (!targetModel.Visible)
    {
      return false;
    }
    if (targetModel.Soul == null)
    {
      return false;
    }
    if (targetModel.Soul.State != EWarriorState.Moving &&
        targetModel.Soul.State != EWarriorState.Attacking)
    {
      return false;
    }
    if (m_battle.SelectingThisBuildingPos != (FixedVector3)Vector3.zero)
    {
      return false;
    }
    if (m_battle.SelectingOnlyOrcsEnabled &&
        targetModel.Warrior != EWarrior.Orc)
    {
      return false;
    }
    if (m_battle.SelectingThisWarriorPos != (FixedVector3)Vector3.zero)
    {
      if ((targetModel.Position - m_battle.SelectingThisWarriorPos).Magnitude() > 1f)
      {
        return false;
      }
    }

    return true;
  }
  public bool CanTargetModel(Model targetModel)
  {
    // Anything that is not a LevelObjModel is cast to WarriorModel. A model of another type
    // becomes null there, and CanTargetWarrior rejects it.
    return (targetModel is LevelObjModel) ?
      this.CanTargetLevelObj(targetModel as LevelObjModel) :
      this.CanTargetWarrior(targetModel as WarriorModel);
  }

  /// <summary>
  /// Targeting must pass CanTargetModel, but untargeting never checks it. That way a model that
  /// became untargetable can still be removed. Setting the type it already has returns early, so
  /// warriors are not re-dispatched.
  /// </summary>
  public void SetEffectiveTargeting(Model targetModel, bool bShouldTarget)
  {
    if (bShouldTarget)
    {
      if (!CanTargetModel(targetModel))
      {
        return;
      }
    }

    ETargetType eNewEffectiveTargetType = bShouldTarget ?
      ETargetType.Regular : ETargetType.None;
    if (targetModel.EffectiveTargetType == eNewEffectiveTargetType)
    {
      return;
    }

    // The list and EffectiveTargetType must be updated before warriors react.
    // TryFindMainAttackingWarrior and IsWarriorFreeFromTarget read the new type.
    SetEffectiveTargeting(targetModel, eNewEffectiveTargetType);
    CheckWarriorsTargeting(bShouldTarget, targetModel);
    // Cage auto-targeting depends on the main camp's effective state, so it is recomputed after
    // any Chaos building change.
    if (targetModel.Side == ESide.Chaos && targetModel is LevelObjModel)
    {
      UpdateTrapsEffectiveAutoTargeting();
    }
  }
  /// <summary>
  /// Works like SetEffectiveTargeting but only for the marker. It does not change the effective
  /// lists and does not move any warriors.
  /// </summary>
  public void SetVisualTargeting(Model targetModel, bool bShouldTarget)
  {
    if (bShouldTarget)
    {
      if (!CanTargetModel(targetModel))
      {
        return;
      }
    }

    ETargetType eNewVisualTargetType = bShouldTarget ?
      ETargetType.Regular : ETargetType.None;
    if (targetModel.VisualTargetType == eNewVisualTargetType)
    {
      return;
    }

    SetTargetingMarker(targetModel, eNewVisualTargetType);
    if (targetModel.Side == ESide.Chaos && targetModel is LevelObjModel)
    {
      UpdateTrapsVisualAutoTargeting();
    }
  }

  /// <summary>
  /// The old marker is always destroyed first, because CreateTargetingMarker does nothing while a
  /// node exists. A change from Auto to Regular therefore rebuilds the marker with the prefab for
  /// the new type.
  /// </summary>
  protected void SetTargetingMarker(Model targetModel, 
                                    ETargetType eTargetType)
  {
    DestroyTargetingMarker(targetModel);
    if (eTargetType != ETargetType.None)
    {
      CreateTargetingMarker(targetModel, eTargetType);
    }
  }
  /// <summary>
  /// The marker is placed over the target's x and y at a fixed depth. Its scale is the target's
  /// radius times a constant, and Update later overrides both every frame.
  /// </summary>
  protected void CreateTargetingMarker(Model targetModel, 
                                       ETargetType eTargetType)
  {
    if (targetModel.VisualTargetingNode == null)
    {
      VisualTarget visualTarget = new VisualTarget();
      visualTarget.TargetModel = targetModel;
      visualTarget.MarkerModel = m_battle.Game.World.Models.Create(
        m_battle.GetTargetPrefab(eTargetType)
      );
      visualTarget.MarkerModel.Position = new FixedVector3(
        targetModel.Position.x,
        targetModel.Position.y,
        Global.Consts.Battle.OtherObjects.TargetingMarker.PosZ
      );
      visualTarget.MarkerModel.Scale = targetModel.Radius *
        Global.Consts.Battle.OtherObjects.TargetingMarker.Scale;
      targetModel.VisualTargetingNode = m_visualTargets.AddLast(visualTarget);
      targetModel.VisualTargetType = eTargetType;
    }
  }
  /// <summary>
  /// Destroys the marker model, drops the node from m_visualTargets and resets the model's visual
  /// fields. A model without a marker is left unchanged.
  /// </summary>
  protected void DestroyTargetingMarker(Model targetModel)
  {
    if (targetModel.VisualTargetingNode != null)
    {
      VisualTarget visualTarget = targetModel.VisualTargetingNode.Value;
      m_battle.Game.World.Models.Destroy(visualTarget.MarkerModel);
      m_visualTargets.Remove(targetModel.VisualTargetingNode);
      targetModel.VisualTargetingNode = null;
      targetModel.VisualTargetType = ETargetType.None;
    }
  }

  /// <summary>
  /// None removes the model if it is present. Regular and Auto check CanTargetModel again and do
  /// nothing when it fails. A model already in the list keeps its node and position, and only its
  /// type changes, so the list never holds duplicates.
  /// </summary>
  protected void SetEffectiveTargeting(Model targetModel,
                                       ETargetType eNewEffectiveTargetType)
  {
    LinkedList<Model> targetList = TargetedModels(targetModel.Side);
    switch (eNewEffectiveTargetType)
    {
      case ETargetType.None:
        {
          if (targetModel.EffectiveTargetingNode != null)
          {
            targetList.Remove(targetModel.EffectiveTargetingNode);
            targetModel.EffectiveTargetingNode = null;
            targetModel.EffectiveTargetType = ETargetType.None;
          }
        }
        break;
      case ETargetType.Regular:
      case ETargetType.Auto:
        {
          bool bIsTargetable = CanTargetModel(targetModel);
          if (bIsTargetable)
          {
            if (targetModel.EffectiveTargetingNode == null)
            {
              targetModel.EffectiveTargetingNode = targetList.AddLast(
                targetModel
              );
            }
            targetModel.EffectiveTargetType = eNewEffectiveTargetType;
          }
        }
        break;
    }
  }

  public void Update(FixedPoint fDeltaTime)
  {
    // Markers are drawn darker, with grey 0.125 instead of 0.25, while the active camera forces a
    // dimmed GUI.
    FixedPoint fGreyIntensity = m_battle.Game.World.ActiveCamera.ForceDimGUI ? 0.125f : 0.25f;
    Color tintColor = new Color(fGreyIntensity.ToFloat(), fGreyIntensity.ToFloat(), fGreyIntensity.ToFloat());
    
    foreach (VisualTarget visualTarget in m_visualTargets)
    {
      // The phase advances by the frame time and wraps around once per SizeAnimationDuration.
      visualTarget.SizePhase.IncrementCycled(
        fDeltaTime,
        Global.Consts.Battle.OtherObjects.TargetingMarker.SizeAnimationDuration
      );
      // The scale pulses around 1 with an amplitude of SizeAnimationScale. Example: a phase of
      // 0.25 gives sin(π/2) = 1, so the factor is 1 + SizeAnimationScale. A phase of 0.75 gives 1
      // − SizeAnimationScale.
      FixedPoint fScaleFactor = (FixedPoint)1.0f + MathFixed.Sin(visualTarget.SizePhase.Value * MathFixed.PI * (FixedPoint)2) *
        Global.Consts.Battle.OtherObjects.TargetingMarker.SizeAnimationScale;
      
      // Rewritten each frame so the marker follows a moving target.
      visualTarget.MarkerModel.Position = new FixedVector3(
        visualTarget.TargetModel.Position.x,
        visualTarget.TargetModel.Position.y,
        Global.Consts.Battle.OtherObjects.TargetingMarker.PosZ
      );
      visualTarget.MarkerModel.Scale = visualTarget.TargetModel.Radius *
        Global.Consts.Battle.OtherObjects.TargetingMarker.Scale * fScaleFactor;
      visualTarget.MarkerModel.Rotation += fDeltaTime *
        Global.Consts.Battle.OtherObjects.TargetingMarker.RotationSpeed;
      visualTarget.MarkerModel.TintColor = tintColor;
    }
  }

  /// <summary>
  /// Both casts are attempted. The one that does not match yields null, and its method then does
  /// nothing.
  /// </summary>
  public void CheckForWarriorsToNotAttackUntargetedModel(Model untargetModel)
  {
    CheckForWarriorsToNotAttackUntargetedLevelObj(
      untargetModel as LevelObjModel
    );
    CheckForWarriorsToNotAttackUntargetedWarrior(
      untargetModel as WarriorModel
    );
  }
  public void CheckForWarriorsToNotAttackUntargetedLevelObj(
    LevelObjModel untargetLevelObj)
  {
    if (untargetLevelObj != null && untargetLevelObj.Soul != null)
    {
      EncourageWarriorsToAvoidAttackLevelObj(untargetLevelObj);
    }
  }
  public void EncourageWarriorsToAvoidAttackLevelObj(
    LevelObjModel untargetedBuilding)
  {
    // Warriors of the side opposing the building react. For a Neutral building that is the local
    // side from SharedState.
    ESide eWarriorSide = untargetedBuilding.Side == ESide.Neutral ?
      m_battle.SharedState.Side :
      ItemDataManager.GetEnemySide(untargetedBuilding.Side);
    LevelObjSoul buildingSoul = untargetedBuilding.Soul;
    if (buildingSoul == null)
    {
      return;
    }

    foreach (WarriorModel warriorModel in m_battle.Warriors.List(
               eWarriorSide
             ))
    {
      if (warriorModel.IsAlive)
      {
        WarriorSoul warriorSoul = warriorModel.Soul;
        if (warriorSoul != null)
        {
          // Berserker warriors are left on their current course.
          if (warriorSoul.SpellsManager.GetSpellsEffect((ESpell.Berserker)) > 0)
          {
            continue;
          }
          AttackWaypoint attackWaypoint = warriorSoul.Waypoint as AttackWaypoint;
          if (attackWaypoint != null)
          {
            LevelObjSoul attackedBuilding = attackWaypoint.Target as LevelObjSoul;
            // Only warriors whose attack waypoint points at this building's soul are affected.
            // Setting BadBuilding makes later target searches exclude the building.
            if (attackedBuilding == buildingSoul)
            {
              // avoid attacking this
              warriorSoul.BadBuilding = untargetedBuilding;
              // Warriors already in the Attacking state only get BadBuilding set. Only Moving
              // warriors are redirected now.
              if (warriorSoul.State == EWarriorState.Moving)
              {
                bool bFocusOnTargeted = warriorSoul.SpellsManager.GetSpellsEffect(
                  ESpell.Berserker
                ) == 0;
                // The search excludes the building just stored in BadBuilding, except when it is
                // the only targeted model, as FindRandomTargetedModelToAttack explains.
                Model newBuilding = FindRandomModelToAttack(
                  warriorModel.Position,
                  warriorModel.Side,
                  warriorSoul.BadBuilding,
                  bFocusOnTargeted
                );
                // if no other modelsliving, don't attack dead thing
                if (newBuilding == null)
                {
                  warriorSoul.ReturnHomeNow();
                  continue;
                }
                // if there are models, but the are not this , change target
                bool bShouldChange = newBuilding != untargetedBuilding;
                if (bShouldChange)
                {
                  warriorSoul.RunToAttackModelNow(newBuilding);
                  warriorSoul.ReturnHomeLater();
                  warriorSoul.LookForEnemyWarriorsToAttack();
                }
              }
            }
          }
        }
      }
    }
  }
  public void CheckForWarriorsToNotAttackUntargetedWarrior(
    WarriorModel untargetWarrior)
  {
    if (untargetWarrior != null && untargetWarrior.Soul != null)
    {
      EncourageWarriorsToAvoidAttackWarrior(untargetWarrior);
    }
  }
  public void EncourageWarriorsToAvoidAttackWarrior(
    WarriorModel untargetedWarrior)
  {
    // Uses the same side rule as for buildings: the enemy of the warrior's side, or the local side
    // for Neutral.
    ESide eWarriorSide = untargetedWarrior.Side == ESide.Neutral ?
      m_battle.SharedState.Side :
      ItemDataManager.GetEnemySide(untargetedWarrior.Side);
    WarriorSoul untargetedWarriorSoul = untargetedWarrior.Soul;
    if (untargetedWarriorSoul == null)
    {
      return;
    }

    foreach (WarriorModel warriorModel in m_battle.Warriors.List(eWarriorSide))
    {
      if (warriorModel.IsAlive)
      {
        WarriorSoul warriorSoul = warriorModel.Soul;
        if (warriorSoul != null)
        {
          if (warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Berserker) > 0)
          {
            continue;
          }
          // A warrior taking revenge on this warrior drops that grudge even when its waypoint
          // points elsewhere.
          if (warriorSoul.VengeanceModel == untargetedWarrior)
          {
            warriorSoul.VengeanceModel = null;
          }

          AttackWaypoint attackWaypoint =
            warriorSoul.Waypoint as AttackWaypoint;
          if (attackWaypoint != null)
          {
            WarriorSoul attackedWarriorSoul =
              attackWaypoint.Target as WarriorSoul;
            bool bIsTargetedWarrior = attackedWarriorSoul ==
              untargetedWarriorSoul;
            if (bIsTargetedWarrior && warriorSoul.State == EWarriorState.Moving)
            {
              bool bFocusOnTargeted = warriorSoul.SpellsManager.GetSpellsEffect(
                ESpell.Berserker
              ) == 0;
              // Passes the warrior's existing BadBuilding, because untargeting a warrior does not
              // mark anything as bad.
              Model newBuilding = FindRandomModelToAttack(
                warriorModel.Position,
                warriorModel.Side,
                warriorSoul.BadBuilding,
                bFocusOnTargeted
              );
              warriorSoul.RunToAttackModelNow(newBuilding);
              warriorSoul.ReturnHomeLater();
              warriorSoul.LookForEnemyWarriorsToAttack();
            }
          }
        }

      }
    }
  }
  /// <summary>
  /// When bFocusOnTargeted is set, the enemy side's targeted list is tried first.
  /// ChooseTargetBuilding is the fallback when that yields nothing or focusing is off.
  /// </summary>
  public Model FindRandomModelToAttack(FixedVector3 vWarriorPosition,
                                       ESide eWarriorSide,
                                       LevelObjModel badBuilding,
                                       bool bFocusOnTargeted)
  {
    ESide eEnemySide = ItemDataManager.GetEnemySide(eWarriorSide);
    Model selectedTargetModel = null;
    if (bFocusOnTargeted)
    {
      // badBuilding is passed by reference. If the helper clears it, the fallback below also stops
      // excluding that building.
      selectedTargetModel = FindRandomTargetedModelToAttack(
        vWarriorPosition,
        eWarriorSide,
        eEnemySide,
        ref badBuilding
      );
    }

    if (selectedTargetModel == null)
    {
      selectedTargetModel = m_battle.World.LevelObjs.ChooseTargetBuilding(
        vWarriorPosition,
        eEnemySide,
        badBuilding,
        bFocusOnTargeted
      );
    }
    return selectedTargetModel;
  }
  private Model FindRandomTargetedModelToAttack(FixedVector3 vWarriorPosition,
                                                ESide eWarriorSide, 
                                                ESide eEnemySide,
                                                ref LevelObjModel badBuilding)
  {
    // With exactly one targeted model there is nothing to exclude in favour of. Clearing
    // badBuilding lets that sole target be chosen even if it was marked bad.
    LinkedList<Model> targetList = TargetedModels(eEnemySide);
    if (targetList.Count == 1)
    {
      badBuilding = null;
    }

    ETargetType eTargetTypeFilter;
    bool bCheckIfHasNoAttackers;
    CreateTargetFilter(eEnemySide, out eTargetTypeFilter, out bCheckIfHasNoAttackers);

    TargetWeights targetWeights = new TargetWeights();
    Model selectedTargetModel = null;
    // Running weighted pick. Each passing candidate replaces the current choice when a draw over
    // the running total falls below its own weight. Example: weights 2 then 6 give totals 2 then
    // 8, so the second replaces the first when the draw is below 6.
    foreach (Model targetModel in targetList)
    {
      if (CanTargetModel(
            targetModel, eWarriorSide, badBuilding, eTargetTypeFilter,
            bCheckIfHasNoAttackers
      ))
      {
        // Distances under 1 are clamped to 1, which prevents division by zero. Example: weight 10
        // at distance 4 gives 2.5, and at distance 0.3 it gives 10.
        FixedPoint fDistance = (vWarriorPosition - targetModel.Position).Magnitude();
        FixedPoint fMinDistance = MathFixed.Max((FixedPoint)1.0f, fDistance);
        FixedPoint fDistanceBasedTargetSelectionWeight = targetModel.TargetSelectionWeight /
          fMinDistance;
        targetWeights.Increment(
          targetModel.EffectiveTargetType,
          fDistanceBasedTargetSelectionWeight
        );
        // The total used is the one for the filter type. A typed filter admits only targets of
        // that type, so the total matches the weights added so far.
        if (
          IsBetterTarget(
            targetWeights,
            eTargetTypeFilter,
            fDistanceBasedTargetSelectionWeight
          )
        )
        {
          selectedTargetModel = targetModel;
        }
      }
    }

    return selectedTargetModel;
  }
  /// <summary>
  /// Priority order: Regular targets not yet fighting, then Auto targets not yet fighting, with
  /// both requiring no attackers. Otherwise any live target is accepted, whatever its type and
  /// attackers.
  /// </summary>
  private void CreateTargetFilter(ESide eEnemySide,
                                  out ETargetType eTargetTypeFilter,
                                  out bool bCheckIfHasNoAttackers)
  {
    if (IsAnyTargetNotYetFighting(eEnemySide, ETargetType.Regular))
    {
      eTargetTypeFilter = ETargetType.Regular;
      bCheckIfHasNoAttackers = true;
    }
    else if (IsAnyTargetNotYetFighting(eEnemySide, ETargetType.Auto))
    {
      eTargetTypeFilter = ETargetType.Auto;
      bCheckIfHasNoAttackers = true;
    }
    else
    {
      eTargetTypeFilter = ETargetType.None;
      bCheckIfHasNoAttackers = false;
    }
  }
  private bool CanTargetModel(Model targetModel,
                              ESide eWarriorSide,
                              LevelObjModel badBuilding,
                              ETargetType eTargetTypeFilter,
                              bool bCheckIfHasNoAttackers)
  {
    // The enemy side is checked per model, the filter comes from CreateTargetFilter, and the model
    // must be a usable level object or pass the public CanTargetWarrior.
    return targetModel.IsAlive &&
      targetModel.Side != eWarriorSide &&
      CanPassTargetFilter(
        targetModel, eTargetTypeFilter, bCheckIfHasNoAttackers
    ) && (
        CanTargetLevelObj(targetModel as LevelObjModel, badBuilding) ||
        CanTargetWarrior(targetModel as WarriorModel)
      );
  }
  private bool CanTargetLevelObj(LevelObjModel levelObjModel,
                                 LevelObjModel badBuilding)
  {
    // Excludes the bad building, indestructible objects, objects without a soul and objects
    // enchanted with Fear. Unlike the public overload, it ignores building state and battle
    // selection modes.
    return levelObjModel != null &&
      levelObjModel != badBuilding &&
      levelObjModel.Destructable &&
      levelObjModel.Soul != null &&
      levelObjModel.Soul.Enchantment != EEnchantment.Fear;
  }
  private bool IsBetterTarget(TargetWeights targetWeights,
                              ETargetType eTargetTypeFilter,
                              FixedPoint fDistanceBasedTargetSelectionWeight)
  {
    FixedPoint fTotalWeight = targetWeights.ByTargetType(eTargetTypeFilter);
    // True when a draw over the filter type's running total is below this candidate's weight. This
    // is the replacement test of the running pick.
    return Global.NetRandom.Range(
             0f, fTotalWeight, "TargetingManager(564).IsBetterTarget()"
    ) < fDistanceBasedTargetSelectionWeight;
  }
  /// <summary>
  /// Called after the effective type has been set. Targeting sends attackers, and untargeting
  /// redirects them.
  /// </summary>
  public void CheckWarriorsTargeting(bool bShouldTargetModel,
                                     Model model)
  {
    if (bShouldTargetModel)
    {
      CheckForWarriorsToAttackTargetedModel(model);
    }
    else
    {
      CheckForWarriorsToNotAttackUntargetedModel(model);
    }
  }
  private void CheckForWarriorsToAttackTargetedModel(Model targetModel)
  {
    CheckForWarriorsToAttackTargetedLevelObj(targetModel as LevelObjModel);
    CheckForWarriorsToAttackTargetedWarrior(targetModel as WarriorModel);
  }
  /// <summary>
  /// Level objects enchanted with Fear do not attract attackers here. The overload below skips that
  /// check.
  /// </summary>
  public void CheckForWarriorsToAttackTargetedLevelObj(LevelObjModel targetModel)
  {
    if (targetModel != null && targetModel.Soul != null &&
        targetModel.Soul.Enchantment != EEnchantment.Fear)
    {
      ForceNearbyWarriorsToAttackTarget(targetModel);
    }
  }
  public void CheckForWarriorsToAttackTargetedLevelObjIgnoringAllEnchantments(LevelObjModel targetModel)
  {
    if (targetModel != null && targetModel.Soul != null)
    {
      ForceNearbyWarriorsToAttackTarget(targetModel);
    }
  }
  private void CheckForWarriorsToAttackTargetedWarrior(WarriorModel targetModel)
  {
    if (targetModel != null && targetModel.Soul != null)
    {
      ForceNearbyWarriorsToAttackTarget(targetModel);
    }
  }

  private void ForceNearbyWarriorsToAttackTarget(Model targetModel)
  {
    // The attackers belong to the side opposing the target, or to the local side from SharedState
    // when the target is Neutral. eEnemySide is derived back from them.
    ESide eWarriorSide = targetModel.Side == ESide.Neutral ?
    m_battle.SharedState.Side :
    ItemDataManager.GetEnemySide(targetModel.Side);

    ESide eEnemySide = ItemDataManager.GetEnemySide(eWarriorSide);

    // first assign warrior to target
    TryAssignMainAttackingWarrior(targetModel, eWarriorSide, eEnemySide);
    // then warriors to be in a defense party
    TryAssignAdditionalAttackingWarriors(targetModel, eWarriorSide,
      eEnemySide);
  }

  private void TryAssignMainAttackingWarrior(Model targetModel,
                                             ESide eWarriorSide,
                                             ESide eEnemySide)
  {
    // A null result means the target already has attackers or no warrior qualified.
    WarriorModel warriorModel = TryFindMainAttackingWarrior(
      targetModel, eWarriorSide, eEnemySide
    );
    if (warriorModel != null)
    {
      WarriorSoul warriorSoul = warriorModel.Soul;
      warriorSoul.RunToAttackModelNow(targetModel);
      warriorSoul.ReturnHomeLater();
    }
  }
  public WarriorModel TryFindMainAttackingWarrior(Model targetModel,
                                                  ESide eWarriorSide,
                                                  ESide eEnemySide)
  {
    // Only targets without attackers get a main attacker. Three sources are tried in turn:
    // warriors free from any binding target, then, for Regular targets only, warriors pulled off
    // Auto targets, then warriors already bound to a target of the same type.
    if (targetModel.HasNoAttackers)
    {
      WarriorModel selectedWarrior =
        SelectWarrior(targetModel, eWarriorSide,
                      IsWarriorFreeFromTarget);

      if (targetModel.EffectiveTargetType == ETargetType.Regular)
      {
        selectedWarrior = selectedWarrior ??
          SelectWarrior(targetModel, eWarriorSide,
                        IsWarriorTargetingAutoTarget);
      }
      selectedWarrior = selectedWarrior ??
        TrySelectAssignedWarriorOfSameEffectiveTargetType(
          targetModel, eWarriorSide, eEnemySide
        );
      return selectedWarrior;
    }
    return null;
  }
  /// <summary>
  /// A warrior counts as free when it has no target, its target is not effectively targeted, or its
  /// target has more than one attacker. In the last case leaving still leaves at least one attacker
  /// behind.
  /// </summary>
  private bool IsWarriorFreeFromTarget(WarriorModel warrior)
  {
    return warrior.Soul.Target == null ||
         warrior.Soul.Target.EffectiveTargetType == ETargetType.None ||
         warrior.Soul.Target.WarriorsAttackingCount > 1;
  }
  private bool IsWarriorTargetingAutoTarget(WarriorModel warrior)
  {
    return warrior.Soul.Target != null &&
         warrior.Soul.Target.EffectiveTargetType == ETargetType.Auto;
  }
  /// <summary>
  /// Weighted running pick over the side's warriors that can do targeting and satisfy the
  /// predicate. Closer warriors carry more weight. Returns null when none qualify.
  /// </summary>
  private WarriorModel SelectWarrior(Model targetModel,
                                     ESide eWarriorSide,
                                     System.Predicate<WarriorModel>
                                       isWarriorTargetable)
  {
    WarriorModel selectedWarrior = null;
    FixedPoint fTotalTargetWeight = 0;
    foreach (WarriorModel warrior in m_battle.Warriors.List(eWarriorSide))
    {
      if (CanWarriorDoTargeting(warrior) && isWarriorTargetable(warrior))
      {
        TrySelectWarriorIfBetterTarget(targetModel, warrior,
                                       ref fTotalTargetWeight,
                                       ref selectedWarrior);
      }
    }
    return selectedWarrior;
  }

  private void TrySelectWarriorIfBetterTarget(Model targetModel,
                                              WarriorModel warrior,
                                              ref FixedPoint fTotalTargetWeight,
                                              ref WarriorModel selectedWarrior)
  {
    FixedPoint fDistanceBasedTargetSelectionWeight =
      DistanceBasedTargetSelectionWeight(targetModel, warrior);
    // The total grows before the draw. The first eligible warrior is therefore selected whenever
    // the draw falls below the total.
    fTotalTargetWeight += fDistanceBasedTargetSelectionWeight;
    FixedPoint fWeight = Global.NetRandom.Range(
      0f, fTotalTargetWeight,
      "TargetingManager(681).TrySelectWarriorIfBetterTarget()"
    );
    bool isWarriorGoodTarget = fWeight < fDistanceBasedTargetSelectionWeight;
    if (isWarriorGoodTarget)
    {
      selectedWarrior = warrior;
    }
  }

  /// <summary>
  /// Returns the first warrior, in list order, whose current target has the same effective type and
  /// that passes a random test in CanSelectWarrior. Later warriors are not considered once one
  /// passes.
  /// </summary>
  private WarriorModel TrySelectAssignedWarriorOfSameEffectiveTargetType(
    Model targetModel,
    ESide eWarriorSide,
    ESide eEnemySide)
  {
    foreach (WarriorModel warrior in m_battle.Warriors.List(eWarriorSide))
    {
      if (CanWarriorDoTargeting(warrior) &&
          warrior.Soul.Target != null &&
          warrior.Soul.Target.EffectiveTargetType ==
            targetModel.EffectiveTargetType &&
          CanSelectWarrior(targetModel, warrior, eEnemySide))
      {
        return warrior;
      }
    }
    return null;
  }
  private bool CanSelectWarrior(Model targetModel,
                                WarriorModel warrior,
                                ESide eEnemySide)
  {
    // The chance is roughly this target's weight divided by the sum over all enemy targeted level
    // objects of the same effective type, as seen from this warrior.
    FixedPoint fTotalTargetWeight =
      CalculateTotalTargetingWeightOfAllTargets(
        warrior,
        eEnemySide,
        eEffectiveTargetType =>
          eEffectiveTargetType == targetModel.EffectiveTargetType
      );
    FixedPoint fDistanceBasedTargetSelectionWeight =
      DistanceBasedTargetSelectionWeight(targetModel, warrior);
    bool isWarriorGoodTarget = Global.NetRandom.Range(
                                 0f, fTotalTargetWeight,
                                 "TargetingManager(709).CanSelectWarrior()"
                               )
      < fDistanceBasedTargetSelectionWeight;
    return isWarriorGoodTarget;
  }
  /// <summary>
  /// Only live level objects without a Fear enchantment contribute. Warriors in the targeted list
  /// add nothing to the sum.
  /// </summary>
  private FixedPoint CalculateTotalTargetingWeightOfAllTargets(
    WarriorModel warrior,
    ESide eEnemySide,
    System.Predicate<ETargetType> isValidEffectiveTargetType)
  {
    FixedPoint fTotalTargetWeight = 0;
    foreach (Model model in TargetedModels(eEnemySide))
    {
      LevelObjModel targetModel = model as LevelObjModel;
      if (targetModel != null && targetModel.IsAlive &&
          targetModel.Soul.Enchantment != EEnchantment.Fear &&
          isValidEffectiveTargetType(targetModel.EffectiveTargetType))
      {
        FixedPoint fDistanceBasedTargetSelectionWeight =
          DistanceBasedTargetSelectionWeight(targetModel, warrior);
        fTotalTargetWeight += fDistanceBasedTargetSelectionWeight;
      }
    }

    return fTotalTargetWeight;
  }

  public FixedPoint DistanceBasedTargetSelectionWeight(Model targetedModel,
                                                       Model attackingModel)
  {
    // Both the targeted and the attacking model may be any Model, so towers and warriors share
    // this measure.
    FixedPoint fDistance = (attackingModel.Position - targetedModel.Position)
      .Magnitude();
    FixedPoint fMinDistance = MathFixed.Max((FixedPoint)1.0f, fDistance);
    FixedPoint fDistanceBasedTargetSelectionWeight =
      targetedModel.TargetSelectionWeight
      / fMinDistance;
    return fDistanceBasedTargetSelectionWeight;
  }

  private void TryAssignAdditionalAttackingWarriors(Model targetModel,
                                                    ESide eWarriorSide,
                                                    ESide eEnemySide)
  {
    // Each free warrior decides independently. Any number of warriors, including none, may join in
    // addition to the main attacker.
    foreach (WarriorModel warrior in m_battle.Warriors.List(eWarriorSide))
    {
      if (CanWarriorDoTargeting(warrior) && IsWarriorFreeFromTarget(warrior))
      {
        FixedPoint fTotalTargetWeight =
          CalculateTotalTargetingWeightOfAllTargets(
            warrior, eEnemySide, IsRegularOrAutoTargetType
          );
        FixedPoint fDistanceBasedTargetSelectionWeight =
          DistanceBasedTargetSelectionWeight(targetModel, warrior);
        // The probability is this target's weight over the summed weight of all Regular and Auto
        // targeted level objects. Example: weights 4 and 12 give this target, weighted 4, a
        // one-in-four chance per warrior.
        bool isWarriorGoodTarget = Global.NetRandom.Range(
                                     0f, fTotalTargetWeight,
                                     "TargetingManager(747).TryAssignAdditionalAttackingWarriors()"
                                   )
          < fDistanceBasedTargetSelectionWeight;
        if (isWarriorGoodTarget)
        {
          WarriorSoul warriorSoul = warrior.Soul;
          warriorSoul.RunToAttackModelNow(targetModel);
          warriorSoul.ReturnHomeLater();
        }
      }
    }
  }

  /// <summary>
  /// Berserker warriors are excluded from every targeting-driven assignment.
  /// </summary>
  private bool CanWarriorDoTargeting(WarriorModel warrior)
  {
    return warrior.IsAlive && warrior.Soul != null &&
         warrior.Soul.SpellsManager.GetSpellsEffect(ESpell.Berserker) <= 0;
  }
  protected bool IsRegularOrAutoTargetType(ETargetType eTargetType)
  {
    return eTargetType == ETargetType.Regular ||
         eTargetType == ETargetType.Auto;
  }

  public void UpdateTrapsEffectiveAutoTargeting()
  {
    bool bIsMainCampEffectivellyTargeted = IsMainCampEffectivellyTargeted();

    // Cages are auto-targeted while the main camp is effectively targeted as Regular, and cleared
    // otherwise.
    ETargetType eNewEffectiveTargetType = bIsMainCampEffectivellyTargeted ?
      ETargetType.Auto : ETargetType.None;
    foreach (LevelObjModel slavesCage in m_battle.World.LevelObjs.List(
               ELevelObj.SlavesCage
             ))
    {
      if (slavesCage.EffectiveTargetType == ETargetType.Regular)
      {
        // cage was set regularly targeted by region, skip it
        continue;
      }
      // The targetability check applies only when switching on. When switching off, every cage not
      // set to Regular is cleared, even an untargetable one.
      if (bIsMainCampEffectivellyTargeted && !CanTargetLevelObj(slavesCage))
      {
        // cage is destroyed or for some other reason not targetable, skip it
        continue;
      }

      // For Auto, the protected setter runs CanTargetModel again. Warriors are then dispatched to
      // or away from each cage individually.
      SetEffectiveTargeting(slavesCage, eNewEffectiveTargetType);
      CheckWarriorsTargeting(bIsMainCampEffectivellyTargeted, slavesCage);
    }
  }
  public void UpdateTrapsVisualAutoTargeting()
  {
    // Mirrors the effective version but only swaps markers. No warrior is dispatched.
    bool bIsMainCampVisuallyTargeted = IsMainCampVisuallyTargeted();

    ETargetType eNewVisualTargetType = bIsMainCampVisuallyTargeted ?
      ETargetType.Auto : ETargetType.None;
    foreach (LevelObjModel slavesCage in m_battle.World.LevelObjs.List(
               ELevelObj.SlavesCage
             ))
    {
      if (slavesCage.VisualTargetType == ETargetType.Regular)
      {
        // cage was set regularly visually targeted by region, skip it
        continue;
      }
      if (bIsMainCampVisuallyTargeted && !CanTargetLevelObj(slavesCage))
      {
        // cage is destroyed or for some other reason not targetable, skip it
        continue;
      }

      SetTargetingMarker(slavesCage, eNewVisualTargetType);
    }
  }

  /// <summary>
  /// Considers only targeted models of eEnemySide within fire range that are not on eTowerSide. If
  /// no candidate wins a draw, the caller's existing selectedTargetModel is left unchanged.
  /// </summary>
  public void TryFindBetterTarget(ESide eEnemySide,
                                  FixedPoint fAttackerFireRange,
                                  ESide eTowerSide,
                                  LevelObjModel attackingModel,
                                  ref Model selectedTargetModel)
  {
    FixedPoint fTotalTargetWeight = 0;

    foreach (Model targetModel in TargetedModels(eEnemySide))
    {
      // Squared distances are compared, so no square root is needed. Example: range 3 and an
      // offset of (2,2) give 8 ≤ 9, which is in range.
      bool bInRange = (targetModel.Position - attackingModel.Position).SqrMagnitude() <= fAttackerFireRange * fAttackerFireRange;
      if (bInRange && targetModel.Side != eTowerSide)
      {
        FixedPoint fDistanceBasedTargetSelectionWeight =
          DistanceBasedTargetSelectionWeight(targetModel, attackingModel);
        fTotalTargetWeight += fDistanceBasedTargetSelectionWeight;
        // The draw is compared against the distance-divided weight, the same measure used for the
        // running total. Each target replaces the choice with probability weight / running total.
        bool bWasTargetSelected =
          Global.NetRandom.Range(0f, fTotalTargetWeight, "TargetingManager(856).TryFindBetterTarget()") <
          fDistanceBasedTargetSelectionWeight;
        if (bWasTargetSelected)
        {
          selectedTargetModel = targetModel;
        }
      }
    }
  }

  /// <summary>
  /// Pairs a targeted model with its marker model. It is owned by m_visualTargets and referenced
  /// through the model's VisualTargetingNode.
  /// </summary>
  public class VisualTarget
  {
    public VisualTarget()
    {
      this.SizePhase = new Phase();
    }

    public Model TargetModel { get; set; }
    public Model MarkerModel { get; set; }
    /// <summary>
    /// Per-marker animation phase, advanced in Update, so each marker pulses on its own cycle.
    /// </summary>
    public Phase SizePhase { get; private set; }
  }
  /// <summary>
  /// Running weight totals for one search, kept separately for Regular, for Auto and for all types.
  /// It is a mutable struct held in a local, so Increment updates that local directly.
  /// </summary>
  private struct TargetWeights
  {
    private FixedPoint m_fTotalRegularTargetWeight;
    private FixedPoint m_fTotalAutoTargetWeight;
    private FixedPoint m_fTotalAllTargetWeight;

    public FixedPoint ByTargetType(ETargetType eTargetTypeFilter)
    {
      switch (eTargetTypeFilter)
      {
        case ETargetType.Regular:
          return m_fTotalRegularTargetWeight;
        case ETargetType.Auto:
          return m_fTotalAutoTargetWeight;
        default:
          return m_fTotalAllTargetWeight;
      }
    }

    public void Increment(ETargetType eEffectiveTargetType,
                          FixedPoint fWeight)
    {
      // Types other than Regular and Auto, such as None, add only to the all-types total.
      switch (eEffectiveTargetType)
      {
        case ETargetType.Regular:
          m_fTotalRegularTargetWeight += fWeight;
          break;
        case ETargetType.Auto:
          m_fTotalAutoTargetWeight += fWeight;
          break;
      }
      m_fTotalAllTargetWeight += fWeight;
    }
  }
}
