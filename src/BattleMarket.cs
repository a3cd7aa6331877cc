/*
 * The battle marketplace strip decides which item types a side can see, lays out a repeating row
 * of MarketplaceItem objects, and slides the panel in and out. The constructor takes its elements
 * from the Battle and fills the valid and available type lists. Setup must then run once to create
 * the panel sprite and the items before Update is called. Update advances the hiding phase,
 * derives the vertical offset from it, and passes that offset to every item. Hit tests and grabs
 * read the same offset, and the scroll-to-item pair moves the strip a fixed total distance spread
 * over a phase.
 */
using UnityEngine;

public class BattleMarket : Marketplace
{
    readonly Battle m_battle;

    public bool OnlyTempleSelectable = false;

    /// <summary>
    /// Total horizontal distance, in units divided by Stage.FixX, that the current scroll-to-item
    /// run must cover.
    /// </summary>
    protected float m_fDistanceToCenterItem = 0;
    protected float m_fScrolledDistance = 0;
    /// <summary>
    /// The part of that distance already applied, so each frame moves only the remainder.
    /// </summary>
    protected float m_fPrevScrolledDistance = 0;

    public bool SelectingEnabled = true;

    protected EMarketplaceItem m_centerItem = EMarketplaceItem.Unknown;

    private readonly Phase m_scrollToItemPhase = new Phase();

    public BattleMarket(Game game, Battle battle, BattleResources currentResources)
    {
        m_game = game;
        m_battle = battle;
        m_elements = battle.MarketElements;

        m_texMarketplacePanel = m_elements.m_texMarketplacePanel;

        m_currentResources = currentResources;

        // The panel draws at depth 7 and the items at nDepth + 1.
        nDepth = 7;

        // Setup relies on the valid type list already being filled here.
        AddAllAvailableItemTypes();
    }

    public EMarketplaceItem CenterItem
    {
        set { m_centerItem = value; }
        get { return m_centerItem; }

    }

    public FixedVector2 TargetDragPos
    {
        get;
        set;
    }

    /// <summary>
    /// Finds the first item of the given type and stores how far the strip must move to bring its x
    /// onto the panel's centre x; an item left of centre gives a positive distance. If no item
    /// matches, the previous distance is kept. Progress is reset, so call this once before a run of
    /// ScrollMarketplaceToItem calls.
    /// </summary>
    public void SetupScrollToMarketplaceItem(EMarketplaceItem eItem)
    {
        foreach (MarketplaceItem item in m_allItems)
        {
            if (item.Item == eItem)
            {
                m_fDistanceToCenterItem = -(item.GetItemPosX() - GetMarketplacePanelPos().x.ToFloat()) / Stage.FixX.ToFloat();         
                break;
            }
        }

        m_scrollToItemPhase.Value = 0;
        m_fPrevScrolledDistance = 0;
    }

    /// <summary>
    /// Each call lerps the stored distance by the phase and moves only the difference from what
    /// earlier calls applied, so the moves add up to the stored distance however frames are timed.
    /// For a distance of 100, phase 0.3 moves 30 and then phase 0.5 moves 50 - 30 = 20. Once the
    /// phase is at its maximum, the auto-scroll speed is zeroed and eItem becomes the centre item.
    /// </summary>
    public void ScrollMarketplaceToItem(FixedPoint fDeltaTime, EMarketplaceItem eItem)
    {
        if (!m_scrollToItemPhase.IsAtMax())
        {
            m_scrollToItemPhase.Increment(fDeltaTime, 1.0f);
            m_fScrolledDistance = Mathf.Lerp(0, m_fDistanceToCenterItem, m_scrollToItemPhase.Value.ToFloat());
            m_fScrolledDistance -= m_fPrevScrolledDistance;

            HorizontalMove(m_fScrolledDistance);
            m_fPrevScrolledDistance += m_fScrolledDistance;
        }
        else
        {
            m_battle.BattleInput.MarketplaceAutoScrollSpeed = 0;
            m_centerItem = eItem;
        }
    }

    /// <summary>
    /// Buildings and warriors always count as valid, so they appear in the strip even when the
    /// player lacks them; spells and enchantments are listed only when available. Only available
    /// types go into m_allAvailableItemTypes, which every MarketplaceItem receives.
    /// </summary>
    protected void AddMarketplaceItemIfAvailable(EMarketplaceItem eMarketplaceItem)
    {
        EMarketplaceItemType eMarketplaceType = GetMarketplaceItemType(eMarketplaceItem);
        bool bIsBuilding = (eMarketplaceType == EMarketplaceItemType.Building);
        bool bIsWarrior = (eMarketplaceType == EMarketplaceItemType.Warrior);

        bool bIsFoundPreviously = m_battle.IsMarketplaceItemAvailableForPlayer(eMarketplaceItem);


        if (bIsBuilding || bIsWarrior || bIsFoundPreviously)
        {
            m_allValidItemTypes.Add(eMarketplaceItem);
        }

        if (bIsFoundPreviously)
        {
            m_allAvailableItemTypes.Add(eMarketplaceItem);
        }
    }

    /// <summary>
    /// The call order sets the order of types in the strip and so where the type-change gaps fall.
    /// Order spells and enchantments are offered only from MapNumber 1 on, while Chaos offers all
    /// four groups on every map.
    /// </summary>
    protected void AddAllAvailableItemTypes()
    {
        if(m_game.SharedState.Side == ESide.Order)
        {
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Cottage);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Temple);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_GuardTower);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_CannonTower);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Castle);

            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Mercenary);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Knight);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Paladin);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_ChiefPaladin);

            if (m_game.SharedState.MapNumber >= 1)
            {
                AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Sprint);
                AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Heal);
                AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Might);
                AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Duplicate);

                AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Repair);
                AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Armour);
                AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_DoubleEffort);
                AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Explosives);
            }
        }
        else
        {
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Trap);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Butchery);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_ScoutTower);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_PoisonTower);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_MainCamp);

            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Goblin);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Orc);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Mutant);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_SuperMutant);

            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Berserker);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Invisibility);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_StoneSkin);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Reanimate);

            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_PatchUp);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Fear);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Spikes);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Overwork);
        }
    }


    /// <summary>
    /// Only the first item under the point is tested. In Normal or Respawn state it counts as an
    /// item hit; otherwise the search stops and the point is tested against the panel instead.
    /// </summary>
    public EMarketplaceSelect IsWithinArea(int nX, int nY)
    {
        FixedPoint fOffsetY = GetMarketplaceOffsetY();

        foreach (MarketplaceItem item in m_allItems)
        {
            bool bWithinItem = item.IsPointWithinItem(fOffsetY, nX, nY);

            if (bWithinItem)
            {
                if (!(item.State != MarketplaceItem.EState.Normal && item.State != MarketplaceItem.EState.Respawn))
                    return EMarketplaceSelect.Item;

                break;
            }
        }

        // The panel edge is the item picture y at nX plus PanelScrollAddY scaled by Stage.FixY;
        // any nY at or past it counts as panel, and anything else as outside.
        FixedPoint fPanelY = MarketplaceItem.GetItemPicPosY(nX, fOffsetY, m_game.SharedState.Side == ESide.Chaos) + Global.Consts.Battle.Marketplace.PanelScrollAddY * Stage.FixY;
        if (fPanelY <= nY)
        {
            return EMarketplaceSelect.Panel;
        }

        return EMarketplaceSelect.Outside;
    }

    /// <summary>
    /// The selection is cleared first, so a failed grab leaves nothing selected. Only the first
    /// item under the point counts: if it cannot be grabbed, the result is false even when another
    /// item also covers the point.
    /// </summary>
    public bool GrabAnItem(int nX, int nY)
    {
        m_selectedItem = null;

        foreach (MarketplaceItem pItem in m_allItems)
        {
            bool bWithinItem = pItem.IsPointWithinItem(GetMarketplaceOffsetY(), nX, nY);

            if (bWithinItem)
            {
                {
                    if (pItem.CanBeGrabbed())
                    {
                        m_selectedItem = pItem;

                        m_vSelectedItemGrabPos = new Vector2(nX, nY);

                        return true;
                    }

                    return false;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// The same search without the CanBeGrabbed check, so the first item under the point is
    /// selected whatever its state.
    /// </summary>
    public bool ForceGrabAnItem(int nX, int nY)
    {
        m_selectedItem = null;

        foreach (MarketplaceItem pItem in m_allItems)
        {
            bool bWithinItem = pItem.IsPointWithinItem(GetMarketplaceOffsetY(), nX, nY);

            if (bWithinItem)
            {
                {                  
                    m_selectedItem = pItem;

                    m_vSelectedItemGrabPos = new Vector2(nX, nY);

                    return true;                    
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Centred horizontally, with the panel's bottom edge on the screen bottom when the offset is
    /// zero. It reads m_MarketplacePanel, so Setup must have created the panel first.
    /// </summary>
    public FixedVector2 GetMarketplacePanelPos()
    {
        return new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight - m_MarketplacePanel.Height / 2 + GetMarketplaceOffsetY());
    }

    /// <summary>
    /// Returns how far the panel is pushed from its shown position, scaled by Stage.FixNoStretch.
    /// </summary>
    protected FixedPoint GetMarketplaceOffsetY()
    {
        FixedPoint fShownOffset;

        if (m_game.SharedState.Side == ESide.Order)
        {
            fShownOffset = 128f * Stage.FixNoStretch;

            // Squaring eases the motion: a phase of 0.5 gives 0.25 * 128 = 32 before scaling.
            var fHidingSquared = m_hidingPhase.Value * m_hidingPhase.Value;

            return fHidingSquared * fShownOffset;
        }
        
        
        fShownOffset = 125f * Stage.FixNoStretch;

        // While the pause menu is visible, Chaos uses the same squared ease with a base of 125.
        if (m_battle.IsPausedMenuVisible())
        {
            var fHidingSquared = m_hidingPhase.Value * m_hidingPhase.Value;

            return fHidingSquared * fShownOffset;
        }
        else
        {
            // Unpaused Chaos splits the phase into five bands: 0.7 to 1, 0.65 to 0.7, 0.35 to
            // 0.65, 0.32 to 0.35 and 0 to 0.32. The accelerated bands pass the fraction pairs
            // 1/0.5, 0.55/0.2 and 0.225/0. The two short normal bands pass 0.5/0.55 and 0.2/0.225,
            // where the fraction rises again. Each result is multiplied by the 125 base, and a
            // negative phase gives 0.
            FixedPoint fShownPos = 1.0f;
            FixedPoint fShownHalfwayPos = 0.5f;
            FixedPoint fHalfwayPos = 0.55f;
            FixedPoint fHalfwayQuarterPos = 0.2f;
            FixedPoint fHalfwayQuarterPosHalf = 0.225f;
            FixedPoint fHidePos = 0;

            FixedPoint fDiveBorder = 1;
            FixedPoint fStartQuarterNorm = 0.7f;
            FixedPoint fHalfwayDiveBoarder = 0.65f;
            FixedPoint fNormHalfway = 0.35f;
            FixedPoint fStartHalfwayQuarterDive = 0.32f;
            FixedPoint fHalfwayQuarterDiveBorder = 0;


            if (m_hidingPhase.Value >= fStartQuarterNorm)
            {
                return AcceleratedMove(m_hidingPhase.Value, fDiveBorder, fStartQuarterNorm, fShownPos, fShownHalfwayPos) * fShownOffset;
            }
            else if (m_hidingPhase.Value >= fHalfwayDiveBoarder)
            {
                return NormalMove(m_hidingPhase.Value, fStartQuarterNorm, fHalfwayDiveBoarder, fShownHalfwayPos, fHalfwayPos) * fShownOffset;
            }
            else if (m_hidingPhase.Value >= fNormHalfway)
            {
                return AcceleratedMove(m_hidingPhase.Value, fHalfwayDiveBoarder, fNormHalfway, fHalfwayPos, fHalfwayQuarterPos) * fShownOffset;
            }
            else if (m_hidingPhase.Value >= fStartHalfwayQuarterDive)
            {
                return NormalMove(m_hidingPhase.Value, fNormHalfway, fStartHalfwayQuarterDive, fHalfwayQuarterPos, fHalfwayQuarterPosHalf) * fShownOffset;
            }
            else if (m_hidingPhase.Value >= fHalfwayQuarterDiveBorder)
            {
                return AcceleratedMove(m_hidingPhase.Value, fStartHalfwayQuarterDive, fHalfwayQuarterDiveBorder, fHalfwayQuarterPosHalf, fHidePos) * fShownOffset;
            }
            else
                return 0;
        }
    }

    public void Setup()
    {
        m_MarketplacePanel = m_game.World.Sprites.Create();
        m_MarketplacePanel.Texture = m_texMarketplacePanel;
        m_MarketplacePanel.ResizeToTextureFixNoStretch();
        m_MarketplacePanel.Width = Stage.ScreenWidth;
        m_MarketplacePanel.CenterPos = GetMarketplacePanelPos();
        m_MarketplacePanel.Depth = nDepth;


        // Rounds ItemsCountMin up to whole passes over the valid types: a minimum of 20 with 9
        // types gives (20 + 8) / 9 = 3 passes, or 27 items. The list cannot be empty because
        // buildings and warriors are always valid.
        var nItemCount = (Global.Consts.UI.Marketplace.ItemsCountMin + AllValidItemTypes.Count - 1) / AllValidItemTypes.Count * AllValidItemTypes.Count;
        // Starting from the last type gives the first item the same type gap as every later wrap
        // from the last type back to the first.
        var eLastType = GetMarketplaceItemType(m_allValidItemTypes[AllValidItemTypes.Count - 1]);

        m_fItemSpacingSum = 0.0f;

        for (int nIndex = 0; nIndex < nItemCount; nIndex++)
        {
            var nItemIndex = nIndex % AllValidItemTypes.Count;
            var eMarketplaceItem = m_allValidItemTypes[nItemIndex];

            EMarketplaceItemType eMarketItemType = GetMarketplaceItemType(eMarketplaceItem);
            // Each item's x offset is the running sum before its own ItemSpacing is added; a
            // change of type adds ItemTypeSpacing in front of it.
            if (eLastType != eMarketItemType)
            {
                m_fItemSpacingSum += Global.Consts.UI.Marketplace.ItemTypeSpacing;
            }
            eLastType = eMarketItemType;


            MarketplaceItem pMarketplaceItem = new MarketplaceItem(m_battle, m_game.World, this, m_currentResources, m_fItemSpacingSum, eMarketplaceItem, m_allAvailableItemTypes, nDepth + 1);
            m_allItems.Add(pMarketplaceItem);

            m_fItemSpacingSum += Global.Consts.UI.Marketplace.ItemSpacing;
        }

    }

    public void RecalculateItemPrices()
    {
        foreach (MarketplaceItem pItem in m_allItems)
        {
            pItem.UpdateItemPrice();
        }
    }


    /// <summary>
    /// The hiding phase moves first, so the panel position and the item offset both reflect this
    /// frame's phase.
    /// </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        bool bHiding = !m_bShow;
        m_hidingPhase.IncrementOrDecrement(bHiding, fDeltaTime, Global.Consts.UI.Marketplace.HideTime, Global.Consts.UI.Marketplace.ShowTime);


        m_MarketplacePanel.CenterPos = GetMarketplacePanelPos();

		FixedPoint fDecayMultPerSecond = 0.25f;

        // The scroll multiplier decays by 0.25 per second and never drops below 1: starting from
        // 2, one second leaves 1.75.
        m_fMarketplaceScrollMult = MathFixed.Max(1, m_fMarketplaceScrollMult - fDeltaTime * fDecayMultPerSecond);

        // Computed once, so every item in the loop gets the same offset.
        var fMarketplaceOffsetY = GetMarketplaceOffsetY();

        foreach (MarketplaceItem pItem in m_allItems)
        {
            pItem.Update(fDeltaTime, fMarketplaceOffsetY);
        }

        

        // The base marketplace update runs last, after the panel and items have been placed.
        UpdateMarketplace(fDeltaTime);
    }
}
