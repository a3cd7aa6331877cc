/// <summary>
/// Shows a cage icon with a health bar beneath it for a level object's model GUI. Show creates the
/// sprite and bar once and reapplies the texture on every call; Hide destroys them, and m_bVisible
/// records whether they exist. Update places the icon relative to the model GUI's ScreenPos and
/// sizes the bar to the icon's width, without moving ScreenPos.
/// </summary>
public class LevelObjSlave
{
    public LevelObjSlave(ModelGUI modelGUI)
    {
        m_modelGUI  = modelGUI;

        m_healthBar = new HealthBar(m_modelGUI);
        // The minimum bar length is scaled by Stage.FixNoStretch, the same factor used when sizing
        // the icon.
        m_healthBar.MinimumPixels   = Global.Consts.UI.HealthBar.MinimumPixelsIfAlive * Stage.FixNoStretch;
        m_healthBar.FrontAlpha      = Global.Consts.UI.SlaveInCage.Bar.FrontAlpha;
        m_healthBar.BackAlpha       = Global.Consts.UI.SlaveInCage.Bar.BackAlpha;
    }

    public FixedPoint Health
    {
        // Reads and writes the bar's progress directly, so health can be set even while the icon
        // is hidden.
        get { return m_healthBar.Progress; }
        set { m_healthBar.Progress = value; }
    }

    public bool IsVisible()
    {
        return m_bVisible;
    }

    public void Show()
    {
        if (IsVisible() == false)
        {
            // Create resources.
            m_slaveIcon = m_modelGUI.World.Sprites.Create();
            m_slaveIcon.Depth = 3;
            m_healthBar.Show();

            m_bVisible = true;
        }

        // Update the resources.
        m_slaveIcon.Texture = m_modelGUI.Battle.m_texSlaveInCage;
        m_slaveIcon.ResizeToTextureFixNoStretch();
    }

    public void Hide()
    {
        if (IsVisible())
        {
            // Destory resources.
            m_modelGUI.World.Sprites.Destroy(m_slaveIcon);   m_slaveIcon   = null;
            m_healthBar.Hide();

            m_bVisible = false;
        }
    }

    public void SetTransparency(FixedPoint fAlpha)
    {
        // Does nothing while hidden, because the icon sprite is null then.
        if (IsVisible())
        {
            m_slaveIcon.Alpha           = Global.Consts.UI.SlaveInCage.Icon.Alpha * fAlpha;
            m_healthBar.FrontAlpha      = Global.Consts.UI.SlaveInCage.Bar.FrontAlpha * fAlpha;
            m_healthBar.BackAlpha       = Global.Consts.UI.SlaveInCage.Bar.BackAlpha * fAlpha;
        }
    }

    public void Update(FixedPoint fDeltaTime)
    {
        if (IsVisible())
        {
            // Lines the icon's left edge up with the left end of the bar area, as the enchantment
            // icon does, and shifts it vertically by a screen-scaled offset.
            m_slaveIcon.CenterPos   = (FixedVector2)m_modelGUI.ScreenPos -
                                                new FixedVector2(m_modelGUI.TotalBarWidth * (FixedPoint)0.5f - m_slaveIcon.Width / 2,
                                                                 Global.Consts.UI.SlaveInCage.Icon.ScreenOffsetY * Stage.FixNoStretch - m_slaveIcon.Height / 2);

            // The bar is centred on the icon's x, offset in y by the scaled Bar.ScreenOffsetY, and
            // is exactly as wide as the icon.
            FixedVector3    barPos  = new FixedVector3(m_slaveIcon.CenterPos.x,
                                                       m_slaveIcon.CenterPos.y - Global.Consts.UI.SlaveInCage.Bar.ScreenOffsetY * Stage.FixNoStretch,
                                                       0);
            m_healthBar.UpdateOverride(fDeltaTime, barPos, m_slaveIcon.Width);
        }
    }

    protected ModelGUI          m_modelGUI;
    protected bool              m_bVisible;
    protected HealthBar         m_healthBar;
    protected Sprite2D          m_slaveIcon;
};
