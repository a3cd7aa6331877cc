/// <summary>
/// Draws an enchantment icon and a progress bar for a level object's model GUI; both are created on
/// the first Show and freed by Hide. Show picks the icon texture from the soul's current
/// enchantment and runs a zero-time Update so the icon is placed at once. Each visible Update
/// copies the soul's enchantment phase into the bar, places the icon and then moves the model GUI's
/// shared ScreenPos, so the order in which GUI elements are updated decides how they stack.
/// </summary>
public class LevelObjEnchantment
{
    public LevelObjEnchantment(ModelGUI modelGUI)
    {
        m_modelGUI = modelGUI;
        m_progressBar = new ProgressBar(m_modelGUI);
        m_progressBar.FrontAlpha = Global.Consts.UI.Enchantment.Bar.FrontAlpha;
        m_progressBar.BackAlpha = Global.Consts.UI.Enchantment.Bar.BackAlpha;
    }

    public bool IsVisible()
    {
        // True only while the sprite exists and the owning model GUI is shown; SetTransparency and
        // Update depend on both being true.
        return m_bCreated && m_modelGUI.IsVisible();
    }

    protected LevelObjSoul GetLevelObjSoul()
    {
        // Casts the GUI's model to LevelObjModel, so a model GUI holding any other model type
        // throws InvalidCastException here.
        return((LevelObjModel)m_modelGUI.Model).Soul;
    }

    public void Show()
    {
        if (m_bCreated == false)
        {
            // Create resources.
            m_upgradeIcon = m_modelGUI.World.Sprites.Create();
            m_upgradeIcon. Depth = 3;
            m_progressBar.Show();

            m_bCreated = true;
        }

        LevelObjSoul   lvlObjSoul   = GetLevelObjSoul();

        // The enchantment enum value indexes the battle's texture array directly, so the array
        // order must match the enum order.
        m_upgradeIcon.Texture = m_modelGUI.Battle.m_texAllEnchantments[(int)lvlObjSoul.Enchantment];
        m_upgradeIcon.ResizeToTextureFixNoStretch();

        // Update the resources.
        Update((FixedPoint)0);
    }

    public void Hide()
    {
        if (m_bCreated)
        {
            // Destory resources.
            m_modelGUI.World.Sprites.Destroy(m_upgradeIcon);   m_upgradeIcon = null;
            m_progressBar.Hide();

            m_bCreated = false;
        }
    }

    public void SetTransparency(FixedPoint fAlpha)
    {
        if (m_bCreated == false)
        {
            return;
        }

        if (IsVisible() == false)
        {
            // A hidden model GUI makes every element fully transparent, whatever alpha the caller
            // passes.
            fAlpha = 0;
        }

        m_upgradeIcon.Alpha             = Global.Consts.UI.Enchantment.Icon.Alpha           * fAlpha;
        m_progressBar.FrontAlpha        = Global.Consts.UI.Enchantment.Bar.FrontAlpha       * fAlpha;
        m_progressBar.BackAlpha         = Global.Consts.UI.Enchantment.Bar.BackAlpha        * fAlpha;
    }

    public void Update(FixedPoint fDeltaTime)
    {
        m_progressBar.Update(fDeltaTime);
        if (IsVisible())
        {
            LevelObjSoul   lvlObjSoul   = GetLevelObjSoul();

            m_progressBar.Progress      = lvlObjSoul.EnchantmentPhase.Value;
            // Lines the icon's left edge up with the left end of the bar width: TotalBarWidth 100
            // and icon width 20 put its centre 50 - 10 = 40 units left of ScreenPos.x.
            m_upgradeIcon.CenterPos     = new FixedVector2(m_modelGUI.ScreenPos.x, m_modelGUI.ScreenPos.y) -
                                                new FixedVector2(m_modelGUI.TotalBarWidth * (FixedPoint)0.5f - m_upgradeIcon.Width / 2,
                                                                 m_upgradeIcon.Height / 2 - Global.Consts.UI.Enchantment.Icon.ScreenOffsetY);
            // Moves the shared ScreenPos past the icon plus the standard gap so the next element
            // laid out from it does not overlap; each extra Update call in a frame moves it again.
            m_modelGUI.ScreenPos        -= new FixedVector3(0, m_upgradeIcon.Height + m_modelGUI.GetScaledPixelsBetweenElements(), 0);
        }
    }

    private readonly ModelGUI       m_modelGUI;
    private bool                    m_bCreated;
    private readonly ProgressBar    m_progressBar;
    private Sprite2D                m_upgradeIcon;
};
