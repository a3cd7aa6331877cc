/// <summary>
/// This class displays an option panel with a slider on it. The value of the slider is available as a FixedPoint "Value" property.
/// The slider ranges from 0 to 1.
/// </summary>
public class SliderOption : FloatValueOption
{
  private readonly Slider m_slider;

  public SliderOption(Game game, AngelFont font, int nDepth, FixedVector2 vPosOffset, string strOption, FixedPoint fValue)
    : base(game.World, font, nDepth, vPosOffset, strOption)
  {
    // The range is fixed from 0 to 1, with the given starting value. The position given here is
    // only the offset; Update moves the slider to the panel each frame.
    m_slider = new Slider(game, vPosOffset, 200, 40, nDepth, 0, 1, fValue);
  }

  public override FixedPoint Value
  {
    get
    {
      return m_slider.Value;
    }
  }

  public override void Update(FixedVector2 vPanelCenter)
  {
    base.Update(vPanelCenter);

    m_slider.CenterPos = vPanelCenter + m_vPosOffset;
    m_slider.Update();
  }
}
