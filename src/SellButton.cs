/*
 * Shows a sell button for the building under a ModelGUI, creating its sprite and button on Show
 * and destroying them on Hide. Each Update works out whether selling is possible and restyles the
 * button only when that answer changes. It then places the button from the GUI's ScreenPos and
 * moves ScreenPos past the button, so the next element stacks beyond it. A click resets the
 * related buttons, then either queues a network sell command or sells directly. Update returns
 * early while the button is hidden.
 */
using System;
using System.Collections.Generic;

public class SellButton
{
    public SellButton(ModelGUI modelGUI)
    {
        m_modelGUI = modelGUI;
    }

    /// <summary>
    /// Sets only the requested state; the button's look follows on the next Update, which combines
    /// it with CanSellBuilding.
    /// </summary>
    public bool Enabled { get { return m_bShouldBeEnabled; } set { m_bShouldBeEnabled = value; } }
    public Button BtnSell { get; set; }

    public bool IsVisible()
    {
        return m_bVisible;
    }

    public void Show(RelatedButtons relatedButtons)
    {
        // Repeated Show calls are ignored while the button exists, so no second sprite is created.
        if (!IsVisible())
        {
            m_btnSellSprite = m_modelGUI.World.Sprites.Create();
            m_btnSellSprite.Depth = 3;
            m_btnSellSprite.Texture = m_modelGUI.Battle.m_texBtnSell;
            m_btnSellSprite.ResizeToTextureFixNoStretch();

            BtnSell = ButtonFactory.CreateMainMenuButton(m_btnSellSprite);
            BtnSell.OnClickEvent += new EventHandler(OnSellButtonClick);

            m_relatedButtons = relatedButtons;
            m_relatedButtons.Add(BtnSell);

            m_bVisible = true;

            // Applies the look for the last computed m_bIsEnabled, which starts false and survives
            // Hide, until Update recomputes it.
            UpdateSellButton();

            m_modelGUI.Update(0);
        }
    }

    public void Hide()
    {
        if (IsVisible())
        {
            m_relatedButtons.Remove(BtnSell);
            BtnSell = null;
            m_relatedButtons = null;

            m_modelGUI.World.Sprites.Destroy(m_btnSellSprite);
            m_btnSellSprite = null;

            m_bVisible = false;
        }
    }

    protected void UpdateSellButton()
    {
        if (m_bIsEnabled) {
            m_btnSellSprite.Texture = m_modelGUI.Battle.m_texBtnSell;
            // Each enabled factor is squared: Initial scale is about 1.166 and Selected about
            // 0.865, while the disabled look keeps both at 1.
            BtnSell.State(Button.EStableState.Initial).Scale = new FixedPoint(1.08f * 1.08f);
            BtnSell.State(Button.EStableState.Selected).Scale = new FixedPoint(0.93f * 0.93f);
            BtnSell.ClickSound = m_modelGUI.Battle.m_sndSellBuilding;
        } else {
            m_btnSellSprite.Texture = m_modelGUI.Battle.m_texBtnSellDisabled;
            BtnSell.State(Button.EStableState.Initial).Scale = FixedPoint.One;
            BtnSell.State(Button.EStableState.Selected).Scale = FixedPoint.One;
            BtnSell.ClickSound = m_modelGUI.Battle.m_sndMenuClick;
        }
        Stage.UpdateEventArgs args = new Stage.UpdateEventArgs(0);
        m_relatedButtons.Update(this, args);
    }

    protected void OnSellButtonClick(object sender, EventArgs e)
    {
        m_relatedButtons.Reset();

        if (m_bIsEnabled)
        {
            Battle battle = m_modelGUI.Battle;
            if (battle.Multiplayer)
            {
                LevelObjModel building = battle.BattleInput.SelectedModel as LevelObjModel;
                if (battle.CanSellBuilding(building))
                {
                    // In multiplayer the sale is sent as a command keyed by the building's
                    // position. The building is deselected and dropped from the selectable set at
                    // once, with its node cleared, so it can't be picked again locally.
                    battle.NetworkManager.AddSellBuildingCommand(building.Position);
                    battle.DeselectedIfSelected(building);

                    battle.Game.World.AllSelectables.Remove(building);
                    building.SelectableNode = null;
                }
            }
            else
            {
                battle.TrySellSelectedBuilding();
            }
        }
    }

    public void Update(FixedPoint fDeltaTime)
    {
        if (!IsVisible())
        {
            return;
        }

        // A hidden model GUI hides the sprite through alpha only; position and enabled state still
        // update.
        m_btnSellSprite.Alpha = !m_modelGUI.IsVisible() ? 0 : 1;

        LevelObjModel selectedModel = m_modelGUI.Model as LevelObjModel;
        var canSell = m_modelGUI.Battle.CanSellBuilding(selectedModel)
            && m_bShouldBeEnabled;
        if (m_bIsEnabled != canSell)
        {
            m_bIsEnabled = canSell;
            UpdateSellButton();
        }

        m_btnSellSprite.CenterPos = new FixedVector2(m_modelGUI.ScreenPos.x, m_modelGUI.ScreenPos.y - m_btnSellSprite.Height / (FixedPoint)2 + Global.Consts.UI.SellButton.ScreenOffsetY);
        BtnSell.SetPositionForAllStates(m_btnSellSprite.CenterPos);

        // Shifts the shared ScreenPos by the button height plus a scaled spacing so later GUI
        // elements placed from it do not overlap the button; this must run before those elements
        // read ScreenPos.
        m_modelGUI.ScreenPos -= new FixedVector3(0, m_btnSellSprite.Height + Global.Consts.UI.SellButton.GUIElementHeightModifier * Stage.FixNoStretch + m_modelGUI.GetScaledPixelsBetweenElements(), 0);
    }

    private bool m_bVisible;

    private readonly ModelGUI m_modelGUI;

    private RelatedButtons m_relatedButtons;
    private Sprite2D m_btnSellSprite;

    private bool m_bIsEnabled;
    private bool m_bShouldBeEnabled = true;
}
