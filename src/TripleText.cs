/*
 * Lays out three single-line texts in one row. The left text is aligned to the row's left edge,
 * the right text to its right edge, and the middle text starts where the left column's maximum
 * width ends. The constructor splits the width into three columns from the two ratios. Each Update
 * sets the strings, sizes each text to fit, caps it at its column width, then places all three and
 * moves the hit area.
 */
using System.Linq;

public class TripleText
{
    public TripleText(Game game, CommonElements commonElements,
        FixedVector2 vCenterPos, FixedPoint fWidth, FixedPoint fHeight, FixedPoint fMaxLeftTextWidthRatio, FixedPoint fMaxRightTextWidthRatio, int nDepth)
    {
        m_textLeft = game.World.Texts.Create();
        m_textLeft.Font = commonElements.FontSmall;
        m_textLeft.Depth = nDepth;
        m_textLeft.Colour = game.SharedState.Side == ESide.Order ?
            Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        m_textMiddle = game.World.Texts.Create();
        m_textMiddle.Font = commonElements.FontSmall;
        m_textMiddle.Depth = nDepth;
        m_textMiddle.Colour = game.SharedState.Side == ESide.Order ?
            Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        m_textRight = game.World.Texts.Create();
        m_textRight.Font = commonElements.FontSmall;
        m_textRight.Depth = nDepth;
        m_textRight.Colour = game.SharedState.Side == ESide.Order ?
            Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        m_screenArea = new ScreenAreaRectangle(vCenterPos, fWidth, fHeight);

        m_fHalfWidth = fWidth / 2;
        m_fMaxLeftTextWidth = fWidth * fMaxLeftTextWidthRatio;
        m_fMaxRightTextWidth = fWidth * fMaxRightTextWidthRatio;
        // Example: width 300 with ratios 0.3 and 0.2 gives columns of 90, 150 and 60.
        m_fMaxMiddleTextWidth = fWidth - m_fMaxLeftTextWidth - m_fMaxRightTextWidth;
    }

    public FixedPoint Alpha
    {
        // Reads only the left text; the setter keeps all three equal.
        get { return m_textLeft.Alpha; }
        set
        {
            m_textLeft.Alpha = value;
            m_textMiddle.Alpha = value;
            m_textRight.Alpha = value;
        }
    }

    public void Update(FixedVector2 vCenterPos, string strLeftText, string strMiddleText, string strRightText)
    {
        m_screenArea.CenterPos = vCenterPos;

        m_textLeft.Value = strLeftText;
        m_textLeft.ResizeToFitTextFixNoStretch();
        m_textLeft.Width = MathFixed.Min(m_textLeft.Width, m_fMaxLeftTextWidth);

        m_textMiddle.Value = strMiddleText;
        m_textMiddle.ResizeToFitTextFixNoStretch();
        m_textMiddle.Width = MathFixed.Min(m_textMiddle.Width, m_fMaxMiddleTextWidth);

        m_textRight.Value = strRightText;
        m_textRight.ResizeToFitTextFixNoStretch();
        m_textRight.Width = MathFixed.Min(m_textRight.Width, m_fMaxRightTextWidth);

        // All three texts use the left text's height for their vertical offset.
        FixedPoint fVerticalOffset = m_textLeft.Height - m_screenArea.Height;
        m_textLeft.CenterPos = vCenterPos + new FixedVector2(+m_textLeft.Width / 2 - m_fHalfWidth, fVerticalOffset);
        // Tracing widths 50, 100 and 40 in a row of 300 gives centres at -125, -10 and 130, so
        // spans of -150..-100, -60..40 and 110..150.
        m_textMiddle.CenterPos = vCenterPos + new FixedVector2(-m_fHalfWidth + m_fMaxLeftTextWidth + m_textMiddle.Width / 2, fVerticalOffset);
        m_textRight.CenterPos = vCenterPos + new FixedVector2(-m_textRight.Width / 2 + m_fHalfWidth, fVerticalOffset);
    }

    public bool IsPointWithinArea(FixedVector2 vPos)
    {
        // Coordinates are truncated to integers before the area test.
        return m_screenArea.IsWithinArea((int)vPos.x, (int)vPos.y);
    }

    private readonly Text m_textLeft;
    private readonly Text m_textMiddle;
    private readonly Text m_textRight;

    private readonly ScreenAreaRectangle m_screenArea;

    private readonly FixedPoint m_fHalfWidth;
    private readonly FixedPoint m_fMaxLeftTextWidth;
    private readonly FixedPoint m_fMaxMiddleTextWidth;
    private readonly FixedPoint m_fMaxRightTextWidth;
}
