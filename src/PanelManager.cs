/*
 * Tracks one current panel plus a stack of panels it displaced, so closing the top panel brings
 * back the one beneath. Showing a panel sends the old current panel offscreen to the side opposite
 * the newcomer's entry and stacks it unless it is Fragile. Closing the current panel, or pushing
 * away a Fragile one, pops the stack. The popped panel then slides back in from a pushed position.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelManager
{
    private readonly Stack<Panel> m_hiddenPanels = new Stack<Panel>();

    public PanelManager()
    {
      
    }
    public void FlushHiddenPanels()
    {
        m_hiddenPanels.Clear();
    }

    public void ShowPanel(Panel panel)
    {
        if (CurrentPanel != null)
        {
            CurrentPanel.OffscreenState = Panel.EOffscreenState.Pushed;
            // The pushed position is derived from the incoming panel's hidden position, so the old
            // panel leaves on the far side.
            CurrentPanel.PushedPanelPos = GetNewPushedPos(CurrentPanel, panel.HiddenPanelPos);
            // A Fragile panel is dropped here and will not come back through ShowLastPanel.
            if (!CurrentPanel.Fragile) m_hiddenPanels.Push(CurrentPanel);
            CurrentPanel.Visible = false;
        }

        panel.Visible = true;
        panel.OffscreenState = Panel.EOffscreenState.Hidden;
        CurrentPanel = panel;
    }

    /// <summary>
    /// Side rule: if the next panel enters from beyond the right edge, the current one goes to x =
    /// -width/2; if it enters from left of zero, it goes to 1.5 widths. Otherwise it moves
    /// vertically to the mirrored y. For example, a hidden y of 800·FixY pushes to -800·FixY.
    /// </summary>
    public FixedVector2 GetNewPushedPos(Panel currentPanel, FixedVector2 vNextPanelHiddenPos)
    {
        if (vNextPanelHiddenPos.x > Stage.ScreenWidth)
        {
            return new FixedVector2(-Stage.ScreenWidth / 2, currentPanel.VisiblePanelPos.y);
        }
        else if (vNextPanelHiddenPos.x < 0.0)
        {
            return new FixedVector2(Stage.ScreenWidth * 1.5f, currentPanel.VisiblePanelPos.y);
        }
        else
        {
            return new FixedVector2(currentPanel.VisiblePanelPos.x, -vNextPanelHiddenPos.y);
        }
    }

    /// <summary>
    /// typically for optional screens on the top of other screens.
    /// (very hard to know what might be hidden / whether they need updating/hiding/returning)
    /// </summary>
    public void PushCurrentPanelByItself()
    {
        if (CurrentPanel == null) return;
        CurrentPanel.PushedPanelPos = GetNewPushedPos(CurrentPanel, CurrentPanel.HiddenPanelPos);
        CurrentPanel.OffscreenState = Panel.EOffscreenState.Pushed;
        CurrentPanel.Visible = false;
    
        if (CurrentPanel.Fragile)
        {
            ShowLastPanel();
        }
    }

    /// <summary>
    /// typically for optional screens on the top of other screens.
    /// (very hard to know what might be hidden / whether they need updating/hiding/returning)
    /// </summary>
    public void PushBackCurrentPanelByItself()
    {
        // Negating the hidden position flips the chosen side. Example: a hidden x of 1.5 widths
        // becomes -1.5 widths, which is below zero, so the panel is pushed to x = 1.5 widths.
        CurrentPanel.PushedPanelPos = GetNewPushedPos(CurrentPanel, -CurrentPanel.HiddenPanelPos);
        CurrentPanel.OffscreenState = Panel.EOffscreenState.Pushed;
        CurrentPanel.Visible = false;
        
        if (CurrentPanel.Fragile)
        {
            ShowLastPanel();
        }
    }
    public int GetHiddenPanelsCount()
    {
        return m_hiddenPanels.Count;
    }

    private void ShowLastPanel()
    {
        if (m_hiddenPanels.Count > 0)
        {
            Panel panel = this.m_hiddenPanels.Pop();
            // This runs while CurrentPanel is still the closing panel, so the returning panel
            // starts on the side opposite that panel's hidden position.
            panel.PushedPanelPos = GetNewPushedPos(panel, CurrentPanel.HiddenPanelPos);
            panel.OffscreenState = Panel.EOffscreenState.Pushed;
            panel.Visible = true;
            CurrentPanel = panel;
        }
        else
        {
            // With an empty stack, no panel is current afterwards.
            CurrentPanel = null;
        }
    }

    public void CloseCurrentPanel()
    {
        if (CurrentPanel != null)
        {
            // The Hidden state makes the closing panel leave toward its own hidden position
            // instead of a pushed one.
            CurrentPanel.OffscreenState = Panel.EOffscreenState.Hidden;
            CurrentPanel.Visible = false;
        }
        ShowLastPanel();
    }

    public Panel CurrentPanel { get; private set; }
}
