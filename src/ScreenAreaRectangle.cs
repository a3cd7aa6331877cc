/*
 * Axis-aligned screen rectangle kept as centre, width and height; the edge constructor accepts
 * edges in either order.
 */
using UnityEngine;

public class ScreenAreaRectangle : ScreenArea
{
    public ScreenAreaRectangle()
    {

    }

    public ScreenAreaRectangle(int nLeft, int nTop, int nRight, int nBottom)
    {
        // Edges are averaged in float, so an odd span gives a half-pixel centre: left 0, right 5
        // gives 2.5.
        Setup((FixedVector2)new Vector2((nRight + nLeft) * 0.5f, (nTop + nBottom) * 0.5f), Mathf.Abs(nRight - nLeft), Mathf.Abs(nTop - nBottom));
    }

    public ScreenAreaRectangle(FixedVector2 vCenterPos, FixedPoint fWidth, FixedPoint fHeight)
    {
        Setup(vCenterPos, fWidth, fHeight);
    }

    public FixedVector2 CenterPos
    {
        get; set;
    }

    public FixedPoint Width
    {
        get; set;
    }

    public FixedPoint Height
    {
        get; set;
    }

    public override bool IsWithinArea(int nPosX, int nPosY)
    {
        FixedVector2 vCenterPos = this.CenterPos;
        // Both tests are strict, so edge points are outside: centre 10, width 4 accepts x 11 but
        // not 12.
        return MathFixed.Abs(vCenterPos.x - nPosX) < Width * (FixedPoint)0.5f &&
               MathFixed.Abs(this.CenterPos.y - nPosY) < Height * (FixedPoint)0.5f;
    }

    public void Setup(FixedVector2 vCenterPos, FixedPoint fWidth, FixedPoint fHeight)
    {
        this.CenterPos = vCenterPos;
        this.Width = fWidth;
        this.Height = fHeight;
    }
}
