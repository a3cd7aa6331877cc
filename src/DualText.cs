/*
 * Places two single-line texts in one rectangle, the left text flush with the left edge and the
 * right text flush with the right edge. The constructor fixes the rectangle's size and splits its
 * width between the two texts by a ratio. Update moves the rectangle, sets both strings and
 * positions them. IsPointWithinArea hit-tests the rectangle.
 */
using UnityEngine;

public class DualText
{
    #region readonly variables
    readonly Text m_textLeft;
    readonly Text m_textRight;
    readonly ScreenAreaRectangle m_screenArea;
    readonly FixedPoint m_fHalfWidth;
    readonly FixedPoint m_fMaxLeftTextWidth;
    readonly FixedPoint m_fMaxRightTextWidth;
    #endregion

    #region construct\destruct
    public DualText(Game game, CommonElements commonElements, FixedVector2 vCenterPos, FixedPoint fWidth, FixedPoint fHeight, FixedPoint fMaxLeftTextWidthRatio, int nDepth)
    {
        m_textLeft = game.World.Texts.Create();
        m_textLeft.Font = commonElements.FontSmall;
        m_textLeft.Depth = nDepth;
        // Both texts use the Order money colour on the Order side and the Chaos info colour on any
        // other side.
        m_textLeft.Colour = (game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        m_textRight = game.World.Texts.Create();
        m_textRight.Font = commonElements.FontSmall;
        m_textRight.Depth = nDepth;
        m_textRight.Colour = (game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        m_screenArea = new ScreenAreaRectangle(vCenterPos, fWidth, fHeight);
        m_fHalfWidth = fWidth / 2;
        // Each side gets its own width cap. For example, width 200 and ratio 0.6 give 120 for the
        // left text and 80 for the right.
        m_fMaxLeftTextWidth = fWidth * fMaxLeftTextWidthRatio;
        m_fMaxRightTextWidth = fWidth - m_fMaxLeftTextWidth;
    }
    #endregion

    #region methods

    public FixedPoint Alpha
    {
        // Reads only the left text, since the setter always gives both texts the same alpha.
        get { return m_textLeft.Alpha; }
        set
        {
            m_textLeft.Alpha = value;
            m_textRight.Alpha = value;
        }
    }

    public void Update(FixedVector2 vCenterPos, string strLeftText, string strRightText)
    {
        m_screenArea.CenterPos = vCenterPos;

        // Update texts
        m_textLeft.Value = strLeftText;
        m_textLeft.ResizeToFitTextFixNoStretch();
        // Capping Width only narrows the drawn text; the string itself is not cut.
        m_textLeft.Width = MathFixed.Min(m_textLeft.Width, m_fMaxLeftTextWidth);

        m_textRight.Value = strRightText;
        m_textRight.ResizeToFitTextFixNoStretch();
        m_textRight.Width = MathFixed.Min(m_textRight.Width, m_fMaxRightTextWidth);

        // Set center text positions
        FixedPoint vCenterYOffset = m_textLeft.Height - m_screenArea.Height;
        m_textLeft.CenterPos = vCenterPos + new FixedVector2(+m_textLeft.Width / 2 - m_fHalfWidth, vCenterYOffset);
        m_textRight.CenterPos = vCenterPos + new FixedVector2(-m_textRight.Width / 2 + m_fHalfWidth, vCenterYOffset);
    }

    public bool IsPointWithinArea(FixedVector2 vPos)
    {
        // Coordinates are truncated to whole numbers before the hit test.
        return m_screenArea.IsWithinArea((int)vPos.x, (int)vPos.y);
    }
    #endregion
}
