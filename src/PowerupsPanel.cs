/*
 * Builds a spell-selection panel with one Powerup entry per slot. It also holds two extra button
 * groups, one for the powerups and one for starting gameplay. The constructor picks the Order or
 * Chaos spell list and reads each spell's cost, free timer, star requirement and last use time
 * from the item manager. It creates Powerups in slot order up to MaxPowerups. Visibility changes
 * activate both groups and unlock spells marked available. UpdatePowerupTimers refreshes cost and
 * wait for entries needing no stars, and the static refund helper returns gold for selected
 * spells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerupsPanel : Panel
{
    protected readonly CommonElements m_commonElements;
    public RelatedButtons PowerupButtons { get; private set; }
    public RelatedButtons StartGameplayButtons { get; private set; }
    public FastTexture[] TexPowerupPics { get; private set; }
    public FastTexture[] TexPowerupsPanelPics { get; private set; }
    public List<Powerup> Powerups { get; private set; }
    /// <summary>
    /// True only on the Order side, on map 1, outside multiplayer; IsSpellFree uses it to make
    /// Repair cost nothing.
    /// </summary>
    protected bool ForceRepairSelect { get { return SharedState.Side == ESide.Order && this.SharedState.MapNumber == 1 && this.SharedState.GameType != EGameType.Multiplayer; } }


    protected PowerupsPanel(Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelElements, int nDepth)
        : base(stage, commonElements, 670.0f * Stage.FixNoStretch, 338.0f * Stage.FixNoStretch, stage.Game.SharedState.Texts.GetText("ChooseYourSpells"), commonElements.m_texBtnX, nDepth) 
    { 
        m_commonElements = commonElements;
        StartGameplayButtons = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
        // A click in either group resets both groups through ResetRelatedButtons.
        StartGameplayButtons.OnClickEvent += ResetRelatedButtons;
        stage.UpdateEvent += StartGameplayButtons.Update;

        PowerupButtons = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
        PowerupButtons.OnClickEvent += ResetRelatedButtons;
        stage.UpdateEvent += PowerupButtons.Update;

        TexPowerupPics = sharedPanelElements.m_texPowerupPics;
        TexPowerupsPanelPics = sharedPanelElements.m_texPowerupsPanelPics;
        
        Powerups = new List<Powerup>();

        // Each list holds eight items and is indexed by slot up to MaxPowerups, so MaxPowerups can
        // be at most eight.
        EMarketplaceItem[] arrChaosSpells = new EMarketplaceItem[] {
            EMarketplaceItem.Spell_Berserker, EMarketplaceItem.Spell_StoneSkin, EMarketplaceItem.Spell_Invisibility, EMarketplaceItem.Spell_Reanimate,
            EMarketplaceItem.Enchantment_PatchUp, EMarketplaceItem.Enchantment_Fear, EMarketplaceItem.Enchantment_Spikes, EMarketplaceItem.Enchantment_Overwork };
        EMarketplaceItem[] arrOrderSpells = new EMarketplaceItem[] { 
            EMarketplaceItem.Spell_Sprint, EMarketplaceItem.Spell_Might, EMarketplaceItem.Spell_Heal, EMarketplaceItem.Spell_Duplicate,
            EMarketplaceItem.Enchantment_Repair, EMarketplaceItem.Enchantment_DoubleEffort, EMarketplaceItem.Enchantment_Armour, EMarketplaceItem.Enchantment_Explosives };
        EMarketplaceItem[] arrSpells = SharedState.Side == ESide.Order ? arrOrderSpells : arrChaosSpells;
        for (int i = 0; i < Global.Consts.Campaign.MaxPowerups; ++i)
        {
            EMarketplaceItem eType = arrSpells[i];
            SpellItemData spellItemData = (SpellItemData)SharedState.ItemManager.GetItemData(eType);
            int nCost = spellItemData.CostGold;
            int nTimeTillFree = spellItemData.TimeTillFree;
            int nRequiredStars = spellItemData.StarsRequired;
            int nInitialRequiredStars = nRequiredStars;
            // A spell already marked available needs no stars, either now or as its initial
            // requirement.
            if (this.SharedState.ItemManager.GetItemData(eType).Available)
            {
                nRequiredStars = 0;
                nInitialRequiredStars = 0;
            }
            TimeSpan timeSpanSinceUse = (DateTime.Now - spellItemData.LastUseDateTime);
            // Elapsed seconds are clamped to FixedPoint.MaxValue before conversion, so a very old
            // last use saturates instead of overflowing.
            FixedPoint fPassedTotalSeconds = timeSpanSinceUse.TotalSeconds > FixedPoint.MaxValue.ToDouble() ? FixedPoint.MaxValue : (FixedPoint)timeSpanSinceUse.TotalSeconds;
            // The slot index i is passed along, and entries are drawn at nDepth + 2.
            Powerup powerup = new Powerup(m_game, m_commonElements, this, eType, i,
                nRequiredStars, nCost, nInitialRequiredStars, nTimeTillFree, fPassedTotalSeconds, nDepth+2);
            Powerups.Add(powerup);
        }

        // The panel hides 1.5 screen widths to the right, so PanelManager pushes the previous
        // panel off to the left.
        this.HiddenPanelPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth * 1.5f), 270.0 * Stage.FixY);
        this.VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 270.0 * Stage.FixY);
    }

    public void UpdateStartButtonsAvailability()
    {
        StartGameplayButtons.Active = Visible;
    }

    public bool IsSpellFree(EMarketplaceItem eSpell)
    {
        return ForceRepairSelect && eSpell == EMarketplaceItem.Enchantment_Repair;
   
    }
    public void ReturnAllSoldSpells()
    {
        // Gold goes back first, then every slot's Selected and Sold flags are cleared.
        RefundAndClearSelectedSpells(SharedState);
        ResetAllPowerupSelectedAndSoldFlags();
    }

    public static void RefundAndClearSelectedSpells(SharedState sharedState)
    {
        // Only entries with a positive gold cost are refunded. Each one adds gold back, reports
        // the earning to the wrappers, and lowers GoldSpentOnPowerups; the map is cleared
        // afterwards either way.
        foreach (var kvp in sharedState.SelectedSpellsWithCostsInGold)
        {
            int nCostGold = kvp.Value;
            if (nCostGold > 0)
            {
                sharedState.PlayerGold.Inc(nCostGold);
                Game.Wrappers.OnEarningGameCurrency(nCostGold, false);
                sharedState.GoldSpentOnPowerups -= nCostGold;
            }
        }
        sharedState.SelectedSpellsWithCostsInGold.Clear();
    }

    void ResetAllPowerupSelectedAndSoldFlags()
    {
        for (int i = 0; i < Global.Consts.Campaign.MaxPowerups; ++i)
        {
            Powerups[i].Selected = false;
            Powerups[i].Sold = false;
        }
    }
    
    public void UpdatePowerupTimers()
    {
        for (int i = 0; i < Global.Consts.Campaign.MaxPowerups; ++i)
        {
            // Only entries needing zero stars get their timers refreshed.
            if (Powerups[i].StarsRequired == 0)
            {
                bool bIsFree = IsSpellFree(Powerups[i].EMarketItem);
                SpellItemData spellItemData = (SpellItemData)SharedState.ItemManager.GetItemData(Powerups[i].EMarketItem);
                int nCost = bIsFree ? 0 : spellItemData.CostGold;
                int nTimeTillFree = bIsFree ? 0 : spellItemData.TimeTillFree;
                // A selected but unsold entry is deselected once it has a cost or a wait. A
                // forced-free Repair keeps its selection because both values are zero for it.
                if (Powerups[i].Selected && !Powerups[i].Sold && (nCost != 0 || nTimeTillFree != 0))
                {
                    Powerups[i].Selected = false;
                }
                TimeSpan timeSpanSinceUse = (DateTime.Now - spellItemData.LastUseDateTime);
                FixedPoint fPassedTotalSeconds = timeSpanSinceUse.TotalSeconds > FixedPoint.MaxValue.ToDouble() ? FixedPoint.MaxValue : (FixedPoint)timeSpanSinceUse.TotalSeconds;
                Powerups[i].UpdateTimer(nCost, nTimeTillFree, fPassedTotalSeconds);
            }
        }
    }

    private void ResetRelatedButtons(object sender, EventArgs e)
    {
        StartGameplayButtons.Reset();
        PowerupButtons.Reset();
    }

    protected override void OnVisibilityChanged()
    {
        PowerupButtons.Active = Visible;
        UpdateStartButtonsAvailability();
        UnlockAvailableSpells();
    }

    private void UnlockAvailableSpells()
    {
        foreach (Powerup powerup in Powerups)
        {
            // Unlocking keeps the entry's current cost, and this runs on every visibility change.
            if (SharedState.ItemManager.GetItemData(powerup.EMarketItem).Available)
                powerup.UnlockWithNoCostChange();
        }
    }

    public bool IsRepairSelected()
    {
        foreach (Powerup powerup in Powerups)
        {
            if (powerup.EMarketItem == EMarketplaceItem.Enchantment_Repair && powerup.Selected)
                return true;
        }
        return false;
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);
        for (int i = 0; i < Global.Consts.Campaign.MaxPowerups; ++i)
        {
            // Each powerup receives the panel centre, so it moves with the panel while the panel
            // slides.
            Powerups[i].Update(this.CenterPos, fDeltaTime);
        }
    }
}
