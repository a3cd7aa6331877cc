/// <summary>
/// Contains information about the position of a 3D model, on the screen. Used for 
/// drawing GUI elements (eg. a bar that shows how full a catapult is) on top of a model.
/// The location on screen should be updated every time the model moves, with Update.
/// </summary>
public class ModelGUI
{
  protected bool        m_bVisible;
  protected Battle      m_battle;
  protected World       m_world;
  protected Model       m_model;

  protected FixedVector3 m_vScreenPos;
  protected FixedPoint   m_fTotalBarWidth; //profit bar and health bar

  public ModelGUI(Battle battle, World world, Model model, FixedPoint fTotalBarWidth)
  {
    m_battle = battle;
    m_world = world;
    m_model = model;
    // The bar width is floored to a whole number so the bars line up with pixels.
    m_fTotalBarWidth = MathFixed.FloorToInt(fTotalBarWidth);
  }

  public Battle Battle { get { return m_battle; } }
  public World World { get { return m_world; } }
  public Model Model { get { return m_model; } }
  public FixedVector3 ScreenPos { get { return m_vScreenPos; } set { m_vScreenPos = value; } }
  public FixedPoint TotalBarWidth { get { return m_fTotalBarWidth; } }

  public bool IsVisible()
  {
    return m_bVisible;
  }

  public FixedPoint GetScaledPixelsBetweenElements()
  {
    return MathFixed.RoundToInt(Global.Consts.UI.ModelGUI.PixelsBetweenElements * Stage.FixNoStretch);
  }

  /// <summary>
  /// Projects a point above the model's top into screen space. Height is Height*ScaleUp plus a
  /// fixed margin, on the z axis. When the camera gives no projection, the GUI becomes invisible
  /// and the last ScreenPos is kept.
  /// </summary>
  public virtual void Update(FixedPoint fDeltaTime)
  {
    FixedPoint fMetersAboveModel = Global.Consts.UI.ModelGUI.MetersAboveModel;
    FixedPoint fModelHeightAboveFloor = (m_model.Height * m_model.ScaleUp) + fMetersAboveModel;
    FixedVector3 vModelGUIWorldPos = m_model.Position + new FixedVector3(0, 0, fModelHeightAboveFloor);
    FixedVector3? vModelGUIScreenPos = m_world.ActiveCamera.GetWorldToScreen(vModelGUIWorldPos);
    m_bVisible = vModelGUIScreenPos.HasValue;

    if (m_bVisible)
    {
      m_vScreenPos = vModelGUIScreenPos.Value;

      // Round both coordinates so that everything stays aligned on-screen.
      m_vScreenPos.x = MathFixed.RoundToInt(m_vScreenPos.x);
      m_vScreenPos.y = MathFixed.RoundToInt(m_vScreenPos.y);
    }
  }
}
