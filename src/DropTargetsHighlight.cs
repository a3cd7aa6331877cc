/*
 * Shows where the selected marketplace item can be dropped in battle. It highlights the warriors
 * or level objects the item would affect, dims the scene lighting for buildings, spells and
 * enchantments, and draws a range marker at the ground point under the selected item's position.
 * Show reads the selected item once to set the base range and create the marker. Update must then
 * run every frame to move, grow and tint the marker and to refresh the highlighting. Hide restores
 * the lighting, clears the highlighting and destroys the markers. The marker's growth follows a
 * shared appear phase, which several branches reset to restart the animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DropTargetsHighlight
{
    // Attributes //
    protected static Color ms_colorPotentialDropTarget;
    protected static Color ms_colorActualDropTarget;
    protected Battle m_battle;
    protected Marketplace m_marketplace;
    /// <summary>
    /// Base radius of the selected item, set in Show. The marker's drawn size is this value times
    /// the animated effect and the marker scale constant. Building drops instead compare the raw
    /// value against the distance to the nearest target.
    /// </summary>
    protected FixedPoint m_fRange = 0f;
    /// <summary>
    /// Range stored when the main building marker is created, so UpdateMainBuildingRangeModel can
    /// restore it after flattening the marker to zero.
    /// </summary>
    protected FixedPoint m_fMainBuiltingRange = 0f;
    /// <summary>
    /// Drives the marker's grow-in animation; it is set back to Phase.MIN whenever the marker must
    /// start appearing again.
    /// </summary>
    protected Phase m_rangeModelAppearPhase = new Phase();
    /// <summary>
    /// Created by ShowRangeModel and destroyed by HideRangeModel; UpdateRangeModels does nothing
    /// while it is null.
    /// </summary>
    protected Model m_itemRangeModel;
    protected Model m_mainBuildingRangeModel;
    /// <summary>
    /// Building target last accepted as the drop spot. When the nearest valid target changes to
    /// another object, the marker animation restarts. Show clears it for buildings.
    /// </summary>
    protected LevelObjModel m_lastGoodClosesLevelObj;


    // Types //
    public enum EValidLevelObjs
    {
        Unknown = 0,
        Home,
        BuildingPlace,
        ProductionBuilding,
        DefensiveBuilding,
        AnyBuilding,
        MAX
    }


    // Properties //
    public static Color ColorPotentialDropTarget
    {
        get { return ms_colorPotentialDropTarget; }
    }


    public static Color ColorActualDropTarget
    {
        get { return ms_colorActualDropTarget; }
    }


    // Methods //
    public DropTargetsHighlight(Battle battle, Marketplace marketplace)
    {
        this.m_battle = battle;
        this.m_marketplace = marketplace;

        // Order gets the Order colours; every other side, including Neutral, gets the Chaos ones.
        bool bIsOrderSide = battle.Game.SharedState.Side == ESide.Order;
        ms_colorPotentialDropTarget = bIsOrderSide ? Global.Consts.Battle.Powerups.Colour.PotentialDropTargetOrder : Global.Consts.Battle.Powerups.Colour.PotentialDropTargetChaos;
        ms_colorActualDropTarget = bIsOrderSide ? Global.Consts.Battle.Powerups.Colour.ActualDropTargetOrder : Global.Consts.Battle.Powerups.Colour.ActualDropTargetChaos;
    }


    /// <summary>
    /// Creates the marker only once, so a later call with a different range is ignored while the
    /// marker exists. Nothing is created when the side's main building is missing. Order uses
    /// MainCamp and every other side uses Castle.
    /// </summary>
    protected void ShowMainBuildingRangeModel(FixedPoint fRange)
    {
        if (m_mainBuildingRangeModel == null)
        {
            ELevelObj eMainBuildingType = m_battle.Game.SharedState.Side == ESide.Order ? ELevelObj.MainCamp : ELevelObj.Castle;
            LevelObjModel mainBuildingLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eMainBuildingType);
            if (mainBuildingLevelObj != null)
            {
                m_mainBuildingRangeModel = m_battle.Game.World.Models.Create(m_battle.m_prfbSpellRange);
                m_mainBuildingRangeModel.TintColor = Global.Consts.Battle.OtherObjects.DropTargetMarker.ValidColour;
                // Placed at the building's x and y but at the marker plane height, whatever the
                // building's own z is.
                m_mainBuildingRangeModel.Position = new FixedVector3(mainBuildingLevelObj.Position.x, mainBuildingLevelObj.Position.y, Global.Consts.Battle.OtherObjects.DropTargetMarker.PosZ);
                m_mainBuildingRangeModel.Scale = fRange;
                m_fMainBuiltingRange = fRange;
            }
        }
    }


    protected void HideMainBuildingRangeModel()
    {
        if (m_mainBuildingRangeModel != null)
        {
            m_battle.Game.World.Models.Destroy(m_mainBuildingRangeModel);
            m_mainBuildingRangeModel = null;
        }
    }


    /// <summary>
    /// Reuses an existing marker but always rewinds the appear phase, so the marker grows in again
    /// from the start.
    /// </summary>
    protected void ShowRangeModel()
    {
        if (m_itemRangeModel == null)
        {
            m_itemRangeModel = m_battle.Game.World.Models.Create(m_battle.m_prfbSpellRange);
        }

        m_rangeModelAppearPhase.Value = Phase.MIN;
    }


    /// <summary>
    /// Both light multipliers go to zero and the GUI is forced dim. UndoGameplayDimming sets the
    /// multipliers back to 1, so any other value that was set beforehand is not restored.
    /// </summary>
    protected void DimGameplay()
    {
        m_battle.Lights.MainDirectionalColourMult = 0f;
        m_battle.Lights.WarriorsDirectionalColourMult = 0f;
        m_battle.Game.World.ActiveCamera.ForceDimGUI = true;
    }


    protected void UndoGameplayDimming()
    {
        m_battle.Game.World.ActiveCamera.ForceDimGUI = false;
        m_battle.Lights.MainDirectionalColourMult = 1f;
        m_battle.Lights.WarriorsDirectionalColourMult = 1f;
    }


    /// <summary>
    /// Does nothing when no item is selected, which leaves no marker and no dimming. Warriors are
    /// the only item type that does not dim the scene.
    /// </summary>
    public void Show()
    {
        MarketplaceItem selectedItem = m_marketplace.GetSelectedItem();
        if (selectedItem == null)
        {
            return;
        }

        switch (selectedItem.ItemType)
        {
            case EMarketplaceItemType.Warrior:
                {
                    EWarrior eWarrior = Marketplace.GetWarriorType(selectedItem.Item);
                    m_fRange = ItemDataManager.GetWarriorDefaultRadius(eWarrior);
                }
                break;
            case EMarketplaceItemType.Building:
                {
                    // Building range is the item's radius plus the drop distance constant.
                    // UpdateRangeModels accepts a target only when it lies strictly closer than
                    // this. For example, a radius of 2 plus a distance of 1 accepts targets just
                    // under 3 units away.
                    m_fRange = selectedItem.LevelObjRadius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance;
                    DimGameplay();
                    // Forgets the previous target, so the first target accepted after Show
                    // restarts the appear animation.
                    m_lastGoodClosesLevelObj = null;
                }
                break;
            case EMarketplaceItemType.Enchantment:
                {
                    EEnchantment eEnchantment = Marketplace.GetEnchantmentType(selectedItem.Item);
                    m_fRange = m_battle.ItemManager.GetEnchantmentArea(eEnchantment);
                    DimGameplay();
                }
                break;
            case EMarketplaceItemType.Spell:
                {
                    ESpell eSpell = Marketplace.GetSpellType(selectedItem.Item);
                    m_fRange = m_battle.ItemManager.GetSpellArea(eSpell);
                    DimGameplay();
                }
                break;
        }

        ShowRangeModel();
        // A zero delta places the marker and sets the highlighting at once, without advancing the
        // appear phase.
        Update(0f);
    }


    protected void HideRangeModel()
    {
        if (m_itemRangeModel != null)
        {
            m_battle.Game.World.Models.Destroy(m_itemRangeModel);
            m_itemRangeModel = null;
        }
    }


    public void Hide()
    {
        // Restores lighting first, then clears highlighting on the current side's level objects
        // and on all warriors, then destroys both markers. Both hide helpers check for null, so
        // calling this when nothing is shown only resets lighting and highlights.
        UndoGameplayDimming();

        // Reset highlighting
        LinkedList<LevelObjModel> sideLevelObjs = m_battle.Game.World.LevelObjs.List(m_battle.Game.SharedState.Side);
        foreach (LevelObjModel levelObjModel in sideLevelObjs)
        {
            levelObjModel.Highlighting = LevelObjModel.EHighlighting.None;
        }

        LinkedList<WarriorModel> allWarriors = m_battle.Game.World.Warriors.All;
        foreach (WarriorModel warriorModel in allWarriors)
        {
            warriorModel.Highlighting = WarriorModel.EHighlighting.None;
        }

        HideRangeModel();
        HideMainBuildingRangeModel();
    }


    /// <summary>
    /// Per-frame entry point; the delta time feeds the marker's appear phase.
    /// </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        // Update models
        UpdateRangeModels(fDeltaTime);
    }


    /// <summary>
    /// Works only while the item marker exists, that is, between Show and Hide.
    /// </summary>
    protected void UpdateRangeModels(FixedPoint fDeltaTime)
    {
        if (m_itemRangeModel != null)
        {
            FixedVector3 vGroundPos = FixedVector3.zero;
            bool bValidPos = false;
            SmartCamera camera = m_battle.Game.World.ActiveCamera;
            MarketplaceItem selectedItem = m_marketplace.GetSelectedItem();
            if (selectedItem != null && camera != null)
            {
                // If no ground point is found, vGroundPos stays zero and the position counts as
                // invalid.
                FixedVector3? mousePosInGround = (FixedVector3?)camera.FindPointOnGround(selectedItem.Position);
                if (mousePosInGround != null)
                {
                    vGroundPos = mousePosInGround.Value;

                    // Fix valid pos
                    // -Spells
                    // Nothing to do

                    // -Enchantments
                    // Nothing to do

                    // -Warriors
                    // Nothing to do

                    // -Level Objs
                    if (selectedItem.ItemType == EMarketplaceItemType.Building)
                    {
                        // Buildings pass the ground point through SnapGroundPos before any
                        // distance checks below.
                        vGroundPos = Global.Math.SnapGroundPos(vGroundPos);
                    }

                    bValidPos = true;
                }
            }

            // Update the phase
            if (bValidPos == true)
            {
                // A valid point lets the marker grow over AppearingDelay. Losing the ground point
                // rewinds the phase, so the marker grows again once a point is found.
                m_rangeModelAppearPhase.Increment(fDeltaTime, Global.Consts.Battle.OtherObjects.DropTargetMarker.AppearingDelay);
            }
            else
            {
                m_rangeModelAppearPhase.Value = Phase.MIN;
            }

            // Counteract phase's acceleration
            FixedPoint fAlphaEffect = 1f - MathFixed.Pow(m_rangeModelAppearPhase.InvValue, 2f);

            // Make it wobble a little
            fAlphaEffect += fAlphaEffect * MathFixed.Sin(MathFixed.PI * fAlphaEffect) * 0.5f;

            // Make difference from final pos
            FixedPoint fRealEffectiveRange = m_fRange * fAlphaEffect * Global.Consts.Battle.OtherObjects.DropTargetMarker.Scale;

            // Get the side
            ESide eCurrentSide = m_battle.Game.SharedState.Side;
            // The effect above is 1 minus the square of the phase's InvValue, plus half of itself
            // times sin(π·effect); that sine term is zero at 0 and at 1. An InvValue of 0.5 gives
            // 0.75, which the sine term lifts to about 1.015. The marker therefore overshoots
            // slightly, then settles at exactly m_fRange times the scale constant. bCanDropHere
            // starts false, and each branch below sets it when at least one target accepts the
            // drop.
            bool bCanDropHere = false;
            bool bTooFarFromMainBuilding = false;

            // 1) Update range model
            switch (selectedItem.ItemType)
            {
                case EMarketplaceItemType.Spell:
                    {
                        ESpell eSelectedSpell = Marketplace.GetSpellType(selectedItem.Item);
                        // Reanimate considers every warrior; all other spells consider only the
                        // current side's warriors and leave the highlighting of other warriors
                        // untouched.
                        LinkedList<WarriorModel> warriors = eSelectedSpell == ESpell.Reanimate ? m_battle.Game.World.Warriors.All : m_battle.Game.World.Warriors.List(eCurrentSide);

                        // -Spells
                        switch (eSelectedSpell)
                        {
                            case ESpell.Reanimate:
                                {
                                    foreach (WarriorModel warriorModel in warriors)
                                    {
                                        // A warrior is in range when its centre lies within the
                                        // spell radius plus its own radius. The comparison is
                                        // squared, which avoids a square root, and inclusive. With
                                        // a spell radius of 3, a warrior radius of 1 and a
                                        // distance of exactly 4, 16 ≤ 16, so the warrior is an
                                        // actual target.
                                        FixedPoint fRealCombinedRadius = fRealEffectiveRange + warriorModel.Radius;
                                        FixedPoint fRealCombinedRadiusSqr = fRealCombinedRadius * fRealCombinedRadius;

                                        // Highlighting
                                        bool bCanBeReanimated = warriorModel.Soul.CanBeReanimated();
                                        // Warriors that can be reanimated show as potential or
                                        // actual targets, and the rest are forced to no effect.
                                        // One warrior in range is enough to allow the drop.
                                        if (bCanBeReanimated == true)
                                        {
                                            bool bIsInReanimationRadius = (warriorModel.Position - vGroundPos).SqrMagnitude() <= fRealCombinedRadiusSqr;

                                            warriorModel.Highlighting = bIsInReanimationRadius == false ? WarriorModel.EHighlighting.PotentialDropTarget : WarriorModel.EHighlighting.ActualDropTarget;
                                            bCanDropHere |= bIsInReanimationRadius;
                                        }
                                        else
                                        {
                                            warriorModel.Highlighting = WarriorModel.EHighlighting.ForceNoEffect;
                                        }
                                    }
                                }
                                break;
                            case ESpell.Duplicate:
                                {
                                    foreach (WarriorModel warriorModel in warriors)
                                    {
                                        FixedPoint fCombinedRadius = fRealEffectiveRange + warriorModel.Radius;
                                        FixedPoint fRealCombinedRadiusSqr = fCombinedRadius * fCombinedRadius;

                                        // Highlighting
                                        bool bIsSpellApplicable = warriorModel.IsAlive == true && warriorModel.Ghost == false;
                                        if (bIsSpellApplicable == true)
                                        {
                                            bool bIsInDuplicateRadius = (warriorModel.Position - vGroundPos).SqrMagnitude() <= fRealCombinedRadiusSqr;

                                            warriorModel.Highlighting = bIsInDuplicateRadius == false ? WarriorModel.EHighlighting.PotentialDropTarget : WarriorModel.EHighlighting.ActualDropTarget;
                                            bCanDropHere |= bIsInDuplicateRadius;
                                        }
                                        else
                                        {
                                            warriorModel.Highlighting = WarriorModel.EHighlighting.ForceNoEffect;
                                        }
                                    }
                                }
                                break;
                            default:
                                {
                                    // Same test as Duplicate, applied to every other spell.
                                    foreach (WarriorModel warriorModel in warriors)
                                    {
                                        FixedPoint fCombinedRadius = fRealEffectiveRange + warriorModel.Radius;
                                        FixedPoint fRealCombinedRadiusSqr = fCombinedRadius * fCombinedRadius;

                                        // Highlighting
                                        bool bIsSpellApplicable = warriorModel.IsAlive == true && warriorModel.Ghost == false;
                                        if (bIsSpellApplicable == true)
                                        {
                                            FixedVector3 vDistance = warriorModel.Position - vGroundPos;
                                            bool bIsInSpellRadius = vDistance.SqrMagnitude() <= fRealCombinedRadiusSqr;

                                            warriorModel.Highlighting = bIsInSpellRadius == false ? WarriorModel.EHighlighting.PotentialDropTarget : WarriorModel.EHighlighting.ActualDropTarget;
                                            bCanDropHere |= bIsInSpellRadius;
                                        }
                                        else
                                        {
                                            warriorModel.Highlighting = WarriorModel.EHighlighting.ForceNoEffect;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    break;
                case EMarketplaceItemType.Enchantment:
                    {
                        EEnchantment eSelectedEchantment = Marketplace.GetEnchantmentType(selectedItem.Item);

                        // -Enchantments
                        LinkedList<LevelObjModel> allLevelObjs = m_battle.Game.World.LevelObjs.List(eCurrentSide);
                        // Enchantments target only the current side's level objects, and
                        // CanApplyEnchantment decides which of them can be affected.
                        foreach (LevelObjModel levelObjModel in allLevelObjs)
                        {
                            FixedVector3 vLevelObjModelPos = levelObjModel.Position;
                            // Keeps x and y and sets z to 0 for the level object; the ground
                            // point's own z is used as it is.
                            FixedVector3 vLevelObjModelPosWithSameHeight = new FixedVector3(vLevelObjModelPos.x, levelObjModel.Position.y, 0f);

                            // Highlighting
                            bool bCanBeAffected = levelObjModel.Soul.CanApplyEnchantment(eSelectedEchantment);
                            if (bCanBeAffected == true)
                            {
                                // Same inclusive overlap test as for warriors, using the level
                                // object's radius.
                                bool bIsInEnchantmentRadius = (vLevelObjModelPosWithSameHeight - vGroundPos).SqrMagnitude() <= (fRealEffectiveRange + levelObjModel.Radius) * (fRealEffectiveRange + levelObjModel.Radius);

                                levelObjModel.Highlighting = bIsInEnchantmentRadius == false ? LevelObjModel.EHighlighting.PotentialDropTarget : LevelObjModel.EHighlighting.ActualDropTarget;
                                bCanDropHere |= bIsInEnchantmentRadius;
                            }
                            else
                            {
                                levelObjModel.Highlighting = LevelObjModel.EHighlighting.ForceNoEffect;
                            }
                        }
                    }
                    break;
                case EMarketplaceItemType.Warrior:
                    {
                        EWarrior eSelectedWarrior = Marketplace.GetWarriorType(selectedItem.Item);

                        // -Warriors
                        if (eSelectedWarrior != EWarrior.ChiefPaladin && eSelectedWarrior != EWarrior.SuperMutant)
                        {
                            ESide eWarriorSide = ItemDataManager.GetWarriorSide(eSelectedWarrior);
                            ELevelObj eLevelObjType = eWarriorSide == ESide.Order ? ELevelObj.MainCamp : ELevelObj.Castle;
                            LevelObjModel mainBuilding = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eLevelObjType);
                            if (mainBuilding != null)
                            {
                                mainBuilding.Highlighting = LevelObjModel.EHighlighting.ActualDropTarget;
                            }
                        }
                        bCanDropHere = true;
                    }
                    break;
                case EMarketplaceItemType.Building:
                    {
                        ELevelObj eSelectedBuilding = Marketplace.GetLevelObjType(selectedItem.Item);
                        ESide eSelectedSide = ItemDataManager.GetLevelObjSide(eSelectedBuilding);
                        LevelObjModel closestValidLevelObj = null;

                        // -Level Objs
                        LinkedList<LevelObjModel> allLevelObjs = m_battle.Game.World.LevelObjs.List(eSelectedSide);
                        // Castle and MainCamp can level up to the global LevelCap; other buildings
                        // are capped by the side's current tier from GetTier.
                        int nLevelCap = eSelectedBuilding != ELevelObj.Castle && eSelectedBuilding != ELevelObj.MainCamp ? m_battle.GetTier(eSelectedSide) : Global.Consts.Battle.LevelObjs.LevelUp.LevelCap;
                        foreach (LevelObjModel levelObjModel in allLevelObjs)
                        {
                            // Highlighting
                            bool bIsSameTower = levelObjModel.LevelObj == eSelectedBuilding && levelObjModel.Soul.Level < nLevelCap && levelObjModel.IsAlive == true;
                            bool bIsBuildingPlace = levelObjModel.LevelObj == ELevelObj.BuildingPlace && levelObjModel.CanBeHighlighted == true && levelObjModel.Side == eSelectedSide && eSelectedBuilding != ELevelObj.Castle && eSelectedBuilding != ELevelObj.MainCamp;
                            if (bIsSameTower == true || bIsBuildingPlace == true)
                            {
                                FixedVector3 vLevelObjModelPos = levelObjModel.Position;
                                FixedVector3 vLevelObjModelPosWithSameHeight = new FixedVector3(vLevelObjModelPos.x, levelObjModel.Position.y, 0f);
                                // Keeps the first candidate and replaces it whenever a later one
                                // is closer to the ground point according to
                                // IsPos1CloserToTargetPos. Every candidate is shown as a potential
                                // target until the winner is upgraded below.
                                if (closestValidLevelObj == null)
                                {
                                    closestValidLevelObj = levelObjModel;
                                }
                                else if (Global.Math.IsPos1CloserToTargetPos(vLevelObjModelPosWithSameHeight, closestValidLevelObj.Position, vGroundPos) == true)
                                {
                                    closestValidLevelObj = levelObjModel;
                                }

                                levelObjModel.Highlighting = LevelObjModel.EHighlighting.PotentialDropTarget;
                            }
                            else
                            {
                                levelObjModel.Highlighting = LevelObjModel.EHighlighting.ForceNoEffect;
                            }
                        }

                        if (closestValidLevelObj != null)
                        {
                            FixedVector3 vClosestBuildingValidPosWithSameHeight = new FixedVector3(closestValidLevelObj.Position.x, closestValidLevelObj.Position.y, 0f);
                            // Uses the raw m_fRange with a strict comparison, so the accepted area
                            // does not pulse with the marker's wobble.
                            if ((vClosestBuildingValidPosWithSameHeight - vGroundPos).Magnitude() < m_fRange)
                            {
                                bCanDropHere = true;
                                // Moving the ground point onto the target places the marker there
                                // rather than at the raw ground point.
                                vGroundPos = vClosestBuildingValidPosWithSameHeight;

                                closestValidLevelObj.Highlighting = LevelObjModel.EHighlighting.ActualDropTarget;
                                // Only a change of target restarts the grow animation. Zeroing the
                                // range keeps the marker from showing at full size during this
                                // frame.
                                if (m_lastGoodClosesLevelObj != closestValidLevelObj)
                                {
                                    m_lastGoodClosesLevelObj = closestValidLevelObj;

                                    m_rangeModelAppearPhase.Value = Phase.MIN;
                                    fRealEffectiveRange = 0f;
                                }
                            }
                            else
                            {
                                // Too far
                                m_rangeModelAppearPhase.Value = Phase.MIN;
                                // Being out of range also rewinds the phase. bCanDropHere stays
                                // false, so UpdateRangeModel hides the marker.
                                fRealEffectiveRange = 0f;
                            }
                        }
                    }
                    break;
            }

            // Read after the switch, so any phase reset above already affects this frame's tint.
            // The tint uses the raw phase value, not the wobbling effect.
            FixedPoint fAlpha = m_rangeModelAppearPhase.Value;
            UpdateMainBuildingRangeModel(bTooFarFromMainBuilding);
            UpdateRangeModel(vGroundPos, selectedItem, fAlpha, fRealEffectiveRange, bCanDropHere, bTooFarFromMainBuilding);
        }
    }


    /// <summary>
    /// Hides the marker by scaling it to zero in black when the item is too far from the main
    /// building, or when a warrior or building cannot be dropped. Spells and enchantments without a
    /// target stay visible in the invalid colour.
    /// </summary>
    protected void UpdateRangeModel(FixedVector3 vGroundPos, MarketplaceItem marketplaceItem, FixedPoint fAlphaEffect, FixedPoint fEffectiveRange, bool bCanDropHere, bool bTooFarFromMainBuilding)
    {
        if (m_itemRangeModel != null)
        {
            // Scale range
            if (bTooFarFromMainBuilding == true || (marketplaceItem.ItemType == EMarketplaceItemType.Warrior && bCanDropHere == false) || (marketplaceItem.ItemType == EMarketplaceItemType.Building && bCanDropHere == false))
            {
                m_itemRangeModel.TintColor = Color.black;
                m_itemRangeModel.Scale = 0f;
            }
            else
            {
                Color colorFinal = !bCanDropHere ? Global.Consts.Battle.OtherObjects.DropTargetMarker.InvalidColour : Global.Consts.Battle.OtherObjects.DropTargetMarker.ValidColour;
                // The tint moves from black to the final colour as the phase grows, while the
                // scale follows the wobbling range, so colour and size animate on different
                // curves.
                m_itemRangeModel.TintColor = Global.Math.Lerp(Color.black, colorFinal, fAlphaEffect);
                m_itemRangeModel.Position = new FixedVector3(vGroundPos.x, vGroundPos.y, Global.Consts.Battle.OtherObjects.DropTargetMarker.PosZ);
                m_itemRangeModel.Scale = fEffectiveRange;
            }
        }
    }


    /// <summary>
    /// Shows the main building marker at its stored range only when the too-far flag is set.
    /// Otherwise the marker is flattened to zero rather than destroyed.
    /// </summary>
    protected void UpdateMainBuildingRangeModel(bool bTooFarFromMainBuilding)
    {
        if (m_mainBuildingRangeModel != null)
        {
            m_mainBuildingRangeModel.Scale = !bTooFarFromMainBuilding ? 0f : m_fMainBuiltingRange;
        }
    }
}
