/// <summary>
/// Horizontal slider control whose Value follows the stylus while it drags across the control,
/// mapped linearly from the control's left edge to its right edge onto the minimum-to-maximum
/// range.
/// </summary>
public class Slider : Control
{
    public Slider(Game game, FixedVector2 vCenterPos, FixedPoint fWidth, FixedPoint fHeight, int nDepth, FixedPoint fMinValue, FixedPoint fMaxValue, FixedPoint fValue)
        : base(game, vCenterPos, fWidth, fHeight, nDepth)
    {
        m_fMinValue = fMinValue;
        m_fMaxValue = fMaxValue;
        Value = fValue;
    }

    public FixedPoint Value { get; private set; }

    public void Update()
    {
        TryActivateControl();
        if (IsActive)
        {
            HandleInput();
        }
    }

    private void HandleInput()
    {
        // A press first switches to Drag; Value changes from the following update on, including
        // the update in which the stylus lifts.
        switch (m_eStylusDownReason)
        {
        case EStylusDownReason.None:
            if (m_stylus.IsDown)
            {
                m_eStylusDownReason = EStylusDownReason.Drag;
            }
            break;

        case EStylusDownReason.Drag:
            FixedPoint fSliderMinX = CenterPos.x - Width / 2;
            FixedPoint fSliderMaxX = CenterPos.x + Width / 2;

            // Clamping keeps Value in range. With centre x 100 and width 200, a stylus at 150
            // gives 0.75, or 7.5 for a 0 to 10 range.
            m_fSliderThumbX = MathFixed.Clamp(m_stylus.PosX, fSliderMinX, fSliderMaxX);

            FixedPoint fSliderPosInSlider = (m_fSliderThumbX - fSliderMinX) / Width;

            FixedPoint fValueRange = m_fMaxValue - m_fMinValue;
            Value = m_fMinValue + fValueRange * fSliderPosInSlider;

            if (!m_stylus.IsDown)
            {
                m_eStylusDownReason = EStylusDownReason.None;
            }
            break;
        }
    }

    private readonly FixedPoint m_fMinValue;
    private readonly FixedPoint m_fMaxValue;
    private FixedPoint m_fSliderThumbX;
}
