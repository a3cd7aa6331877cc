/// <summary>
/// A two-state option on the options panel: clicking the checkbox-line sprite flips the checked
/// state, which shows or hides the check-mark sprite through its alpha and reports Value as 1 or 0.
/// The first constructor turns a FixedPoint into a bool, where any value above zero counts as
/// checked, and forwards to the second. The second builds both sprites and the button, registers
/// the button with the related buttons, and sets the starting state through the Checked setter so
/// the mark's alpha matches it. Update places both sprites relative to the panel centre.
/// </summary>
public class CheckBoxOption : FloatValueOption
{
  private readonly Sprite2D m_spriteCheckboxLine;
  private readonly Sprite2D m_spriteCheck;

  private readonly Button m_btnCheck;

  private bool            m_bChecked;

  public event System.EventHandler CheckChanged;

  public CheckBoxOption(World world, AngelFont font, int nDepth, FixedVector2 vPosOffset, string strOption, FixedPoint fValue, RelatedButtons relatedButtons, FastTexture texCheckboxLine, FastTexture texCheck)
    : this(world, relatedButtons, texCheckboxLine, texCheck, font, nDepth, vPosOffset, strOption, fValue > 0)
  {
  }

  public CheckBoxOption(World world, RelatedButtons relatedButtons, FastTexture texCheckboxLine, FastTexture texCheck, AngelFont font, int nDepth, FixedVector2 vPosOffset, string strOption, bool bChecked)
    : base(world, font, nDepth, vPosOffset, strOption)
  {
    m_spriteCheckboxLine = world.Sprites.Create();
    m_spriteCheckboxLine.Texture = texCheckboxLine;
    m_spriteCheckboxLine.ResizeToTextureFixNoStretch();
    m_spriteCheckboxLine.Depth = nDepth;

    m_spriteCheck = world.Sprites.Create();
    m_spriteCheck.Texture = texCheck;
    m_spriteCheck.ResizeToTextureFixNoStretch();
    // Drawn one depth above the line sprite so the check mark sits on top of it.
    m_spriteCheck.Depth = nDepth + 1;

    m_btnCheck = ButtonFactory.CreateSimpleButton(m_spriteCheckboxLine);
    m_btnCheck.OnClickEvent += OnCheckButtonClick;

    relatedButtons.Add(m_btnCheck);

    Checked = bChecked;
  }

  public override FixedPoint Value
  {
    get
    {
      return !m_bChecked ? 0 : 1;
    }
  }
  
  public bool Checked
  {
    get
    {
      return m_bChecked;
    }
    private set
    {
      m_bChecked = value;
      m_spriteCheck.Alpha = value ? 1 : 0;
    }
  }
  
  private void OnCheckButtonClick(object sender, System.EventArgs e)
  {
    // The state is flipped before CheckChanged is raised, so handlers that read Checked or Value
    // see the new state.
    Checked = !Checked;
    CheckChanged.SafeRaise(this);
  }

  public override void Update(FixedVector2 vPanelCenter)
  {
    base.Update(vPanelCenter);

    m_spriteCheckboxLine.CenterPos = vPanelCenter + m_vPosOffset;
    m_spriteCheck.CenterPos = vPanelCenter + m_vPosOffset + new FixedVector2(137 * Stage.FixNoStretch, -1 * Stage.FixNoStretch);
  }
}
