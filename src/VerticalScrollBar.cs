/// <summary>
/// Vertical scroll bar control sized from its background texture, whose Value maps linearly along
/// the sliding area from SlidingAreaTop to its far end. Each Update takes the new centre and lets a
/// stylus drag set Value. It then recomputes the thumb from Value and places both sprites, so the
/// thumb follows both drags and moves of the bar.
/// </summary>
public class VerticalScrollBar : Control
{
    public VerticalScrollBar(Game game, FastTexture texBackground, FastTexture texThumb, FixedVector2 vCenterPos, int nDepth, FixedPoint fMinValue, FixedPoint fMaxValue, FixedPoint fValue)
        : base(game, vCenterPos, 1, 1, nDepth)
    {
        m_spriteBackground = game.World.Sprites.Create();
        m_spriteBackground.Texture = texBackground;
        m_spriteBackground.ResizeToTextureFixNoStretch();
        m_spriteBackground.Depth = nDepth;
        m_spriteBackground.Scale = 1;

        Width = m_spriteBackground.Width;
        Height = m_spriteBackground.Height;

        m_spriteThumb = game.World.Sprites.Create();
        m_spriteThumb.Texture = texThumb;
        m_spriteThumb.ResizeToTextureFixNoStretch();
        // The thumb is drawn two depth levels above the background.
        m_spriteThumb.Depth = nDepth + 2;

        m_fMinValue = fMinValue;
        m_fMaxValue = fMaxValue;
        // The initial value is stored as given, without clamping.
        Value = fValue;

        UpdateSliderThumbY();
    }

    public FixedPoint Value { get; private set; }

    /// <summary>
    /// Thumb centres stay half a thumb height inside the bar: with height 200 and thumb 40, the
    /// area starts 80 from the centre and spans 160.
    /// </summary>
    private FixedPoint SlidingAreaTop { get { return CenterPos.y - Height / 2 + m_spriteThumb.Height / 2; } }
    private FixedPoint SlidingAreaHeight { get { return Height - m_spriteThumb.Height; } }

    private FixedPoint ValueRangeLength { get { return m_fMaxValue - m_fMinValue; } }

    protected override void OnHeightChanged()
    {
        m_spriteBackground.Height = Height;
    }

    private void UpdateSliderThumbY()
    {
        FixedPoint fNormalizedValue = (Value - m_fMinValue) / ValueRangeLength;
        m_fThumbY = SlidingAreaTop + fNormalizedValue * SlidingAreaHeight;
    }

    public void Update(FixedVector2 vCenterPos)
    {
        CenterPos = vCenterPos;

        TryActivateControl();
        if (IsActive)
        {
            HandleInput();
        }

        UpdateSliderThumbY();
        UpdateSprites();
    }

    private void HandleInput()
    {
        switch (m_eStylusDownReason)
        {
        case EStylusDownReason.None:
            if (m_stylus.IsDown)
            {
                m_eStylusDownReason = EStylusDownReason.Drag;
            }
            break;

        case EStylusDownReason.Drag:
            // In that example a stylus 40 past SlidingAreaTop gives 0.25, so 25 for a 0 to 100
            // range; clamping keeps Value in range.
            FixedPoint fNormalizedValue = ((FixedPoint)m_stylus.PosY - SlidingAreaTop) / SlidingAreaHeight;
            FixedPoint fClampedNormalizedValue = MathFixed.Clamp(fNormalizedValue, 0, 1);
            Value = m_fMinValue + ValueRangeLength * fClampedNormalizedValue;

            if (!m_stylus.IsDown)
            {
                m_eStylusDownReason = EStylusDownReason.None;
            }
            break;
        }
    }

    private void UpdateSprites()
    {
        m_spriteBackground.CenterPos = CenterPos;
        m_spriteThumb.CenterPos = new FixedVector2(CenterPos.x, m_fThumbY);
    }

    private readonly Sprite2D m_spriteBackground;
    private readonly Sprite2D m_spriteThumb;

    private readonly FixedPoint m_fMinValue;
    private readonly FixedPoint m_fMaxValue;
    private FixedPoint m_fThumbY;
}
