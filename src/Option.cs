/// <summary>
/// This class represents the base of an option box (white icon/body with text) that is on the options panel.
/// It has basic stuff like showing its text, plus whatever derived classes do (checkbox toggling, player name changing).
/// </summary>
public abstract class Option
{
  protected readonly FixedVector2 m_vPosOffset;
  private readonly Text m_textOption;

  protected Option(World world, AngelFont font, int nDepth, FixedVector2 vPosOffset, string strOption)
  {
    m_textOption = world.Texts.Create();
    m_textOption.Font = font;
    m_textOption.Value = strOption;
    m_textOption.ResizeToFitTextFixNoStretch();
    m_textOption.Depth = nDepth + 1;
    m_textOption.Scale = 0.8f;
    m_textOption.Colour = Global.Consts.UI.FontColour.OrderMoney;

    m_vPosOffset = vPosOffset;
  }

  public virtual void Update(FixedVector2 vPanelCenter)
  {
    // The label is left-aligned: its left edge sits 110 scaled units left of the option centre,
    // using the scaled text width.
    m_textOption.CenterPos = vPanelCenter + m_vPosOffset + new FixedVector2(-110 * Stage.FixNoStretch + (m_textOption.Width / 2) * m_textOption.Scale, 4 * Stage.FixNoStretch);
  }
}
