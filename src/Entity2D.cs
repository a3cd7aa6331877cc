/*
 * Holds a screen-space sprite's position, size, scale, rotation, colour and depth, and keeps it in
 * or out of the world's rendering set. The size, scale, position and colour setters refresh cached
 * scaled half extents and call CheckVisibility, which sets Rendering. Rendering's setter then adds
 * the entity to the world or removes it. Nothing renders until Activate supplies the screen size,
 * and Deactivate withdraws the entity. Positions are pixels with y growing downward.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Entity2D : Entity
{
    #region Default Value Constants
    public static readonly FixedPoint DEFAULT_NO_SCALE       = (FixedPoint)1f;
    public static readonly FixedPoint DEFAULT_NO_ROTATION    = (FixedPoint)0f;
    public static readonly FixedPoint DEFAULT_FULLY_VISIBLE  = (FixedPoint)1f;
    #endregion

    #region Fields
    private int       m_nNativeTextureID;

    // Position.
    private FixedVector2     m_vCenterPos;

    // Size.
    private FixedPoint m_fWidth;
    /// <summary>
    /// Half of width times scale, cached for culling; the Width and Scale setters and Activate
    /// recompute it, as they do the height twin below.
    /// </summary>
    private FixedPoint m_fScaledHalfWidth;
    private FixedPoint m_fHeight;
    private FixedPoint m_fScaledHalfHeight;
    private int        m_eDepth;
    private bool       m_bActivated;
    protected bool     m_bRendering;
    protected FixedPoint m_fScreenHalfWidth;
    protected FixedPoint m_fScreenHalfHeight;

    // Colours.
    private FixedPoint m_fScale        = DEFAULT_NO_SCALE;
    private FixedPoint m_nRotation     = DEFAULT_NO_ROTATION;
    protected Color m_colour           = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    #endregion

    #region Properties
    protected Entity2D()
    {
        ScreenArea     = null;
    }

    public int NativeTextureID
    {
        get
        {
            return m_nNativeTextureID;
        }

        protected set
        {
            if (m_nNativeTextureID != value)
            {
                if (Rendering)
                {
                    // A rendering entity is taken out and put back around the change so the world
                    // registers it under the new texture ID.
                    World.RemEntity2DFromRendering(this);
                }

                m_nNativeTextureID = value;

                if (Rendering)
                {
                    World.AddEntity2DForRendering(this);
                }
            }
        }
    }

    public virtual FixedVector2 CenterPos
    {
        get
        {
            return m_vCenterPos;
        }

        set
        {
            if (m_vCenterPos.x != value.x ||
                m_vCenterPos.y != value.y)
            {
                m_vCenterPos = value;
                CheckVisibility();
            }
        }
    }

    public virtual FixedPoint Width
    {
        get
        {
            return m_fWidth;
        }

        set
        {
            if (m_fWidth != value)
            {
                m_fWidth = value;
                m_fScaledHalfWidth = m_fWidth * 0.5f * m_fScale;
                CheckVisibility();
            }
        }
    }

    public virtual FixedPoint Height
    {
        get
        {
            return m_fHeight;
        }

        set
        {
            if (m_fHeight != value)
            {
                m_fHeight = value;
                m_fScaledHalfHeight = m_fHeight * 0.5f * m_fScale;
                CheckVisibility();
            }
        }
    }

    public virtual int Depth
    {
        get
        {
            return m_eDepth;
        }

        set
        {
            if (m_eDepth != value)
            {
                // The same remove, change and re-add sequence as NativeTextureID, so the world
                // sees the new depth.
                if (Rendering)
                {
                    World.RemEntity2DFromRendering(this);
                }

                m_eDepth = value;

                if (Rendering)
                {
                    World.AddEntity2DForRendering(this);
                }
            }
        }
    }

    public virtual FixedPoint Scale
    {
        get
        {
            return m_fScale;
        }

        set
        {
            if (m_fScale != value)
            {
                m_fScale = value;
                m_fScaledHalfWidth = m_fWidth * 0.5f * m_fScale;
                m_fScaledHalfHeight = m_fHeight * 0.5f * m_fScale;
                CheckVisibility();
            }
        }
    }

    public virtual FixedPoint Rotation
    {
        get
        {
            return m_nRotation;
        }

        set
        {
            // Unlike the other setters, this one does not call CheckVisibility; the new angle
            // affects culling only at the next check.
            m_nRotation = value;
        }
    }

    public virtual Color Colour
    {
        get
        {
            return m_colour;
        }

        set
        {
            if (Global.Helper.ColoursAreDifferent(m_colour, value))
            {
                m_colour = value;
                CheckVisibility();
            }
        }
    }

    public virtual FixedPoint Alpha
    {
        get
        {
            return (FixedPoint)m_colour.a;
        }
        set
        {
            // Only the alpha channel changes; an alpha of 0 or less stops rendering.
            if ((FixedPoint)m_colour.a != value)
            {
                m_colour.a = value.ToFloat();
                CheckVisibility();
            }
        }
    }

    public bool Activated
    {
        get
        {
            return m_bActivated;
        }
    }

    public bool Rendering
    {
        get
        {
            return m_bRendering;
        }
        protected set
        {
            // A repeated value is ignored, so this setter does not add or remove the entity twice
            // in a row.
            if (m_bRendering != value)
            {
                m_bRendering = value;
                if (m_bRendering)
                {
                    World.AddEntity2DForRendering(this);
                }
                else
                {
                    World.RemEntity2DFromRendering(this);
                }
            }
        }
    }
    #endregion

    #region Shortcuts

    /// <summary>
    /// Does nothing if already active, so the first screen size stays in use. Otherwise it resets
    /// rotation, colour and scale to their defaults but keeps width, height and position.
    /// </summary>
    public void Activate(FixedPoint fScreenWidth, FixedPoint fScreenHeight)
    {
        if (m_bActivated)
        {
            return;
        }
        m_fScreenHalfWidth     = fScreenWidth  * 0.5f;
        m_fScreenHalfHeight    = fScreenHeight * 0.5f;
        m_nRotation      = 0;
        m_colour         = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        m_fScale         = 1;
        m_fScaledHalfWidth  = m_fWidth * 0.5f * m_fScale;
        m_fScaledHalfHeight = m_fHeight * 0.5f * m_fScale;
        m_bActivated     = true;
        CheckVisibility();
    }

    public void Deactivate()
    {
        if (!m_bActivated)
        {
            return;
        }
        m_bActivated = false;
        // Clearing Rendering removes the entity from the world's rendering set.
        Rendering      = false;
    }

    /// <summary>
    /// Culls against the screen rectangle, which runs from 0 to twice the half size on each axis.
    /// With a screen width of 800 and an unscaled 100-wide entity, a centre x of -60 gives |400 +
    /// 60| = 460 &gt; 450 and is culled, while -40 gives 440 and renders.
    /// </summary>
    protected void CheckVisibility()
    {
        if (!m_bActivated)
        {
            Rendering = false;
            return;
        }

        if (Alpha <= 0.0f)
        {
            Rendering = false;
            return;
        }

        if (Rotation == 0.0f)
        {
            if (MathFixed.Abs(m_fScreenHalfWidth - m_vCenterPos.x) > m_fScreenHalfWidth + m_fScaledHalfWidth)
            {
                Rendering = false;
                return;
            }

            if (MathFixed.Abs(m_fScreenHalfHeight - m_vCenterPos.y) > m_fScreenHalfHeight + m_fScaledHalfHeight)
            {
                Rendering = false;
                return;
            }
        }
        else
        {
            FixedPoint fScaledLargestHalfSize = MathFixed.Max(m_fScaledHalfWidth, m_fScaledHalfHeight);
            // 1.415 is slightly above the square root of 2, so this box covers the rectangle's
            // half diagonal at any angle.
            FixedPoint fScaledLargestHalfSizeExtended = fScaledLargestHalfSize * (FixedPoint)1.415f;

            if (MathFixed.Abs(m_fScreenHalfWidth - m_vCenterPos.x) > m_fScreenHalfWidth + fScaledLargestHalfSizeExtended)
            {
                Rendering = false;
                return;
            }

            if (MathFixed.Abs(m_fScreenHalfHeight - m_vCenterPos.y) > m_fScreenHalfHeight + fScaledLargestHalfSizeExtended)
            {
                Rendering = false;
                return;
            }
        }

        Rendering = true;
    }

    /// <summary>
    /// Edges are inclusive and y grows downward, so the top is the centre minus half the height. A
    /// 10 by 10 entity at (50, 50) with scale 2 accepts x and y from 40 to 60.
    /// </summary>
    public bool IsPointWithinArea(int nPosX, int nPosY)
    {
        FixedPoint fHalfWidth         = Width  * Scale * (FixedPoint)0.5f;
        FixedPoint fLeft       = CenterPos.x - fHalfWidth;
        FixedPoint fRight      = CenterPos.x + fHalfWidth;
        FixedPoint fHalfHeight        = Height * Scale * (FixedPoint)0.5f;
        FixedPoint fTop        = CenterPos.y - fHalfHeight;
        FixedPoint fBottom     = CenterPos.y + fHalfHeight;
        bool            bIsPointInside  = ((FixedPoint)nPosX >= fLeft) &&
                                          ((FixedPoint)nPosX <= fRight) &&
                                          ((FixedPoint)nPosY >= fTop) &&
                                          ((FixedPoint)nPosY <= fBottom);
        return bIsPointInside;
    }

    public void ResetScale()
    {
        Scale = DEFAULT_NO_SCALE;
    }

    public void ResetRotation()
    {
        Rotation = DEFAULT_NO_ROTATION;
    }

    public void ResizeToScreenPixelArea(
                                FixedPoint        fLeft,
                                FixedPoint        fTop,
                                FixedPoint        fRight,
                                FixedPoint        fBottom)
    {
        // Bounds are inclusive pixels, hence the +1: 0 to 799 gives width 800 and centre x 400.
        // Width and Height are set first because the centre reads the stored fields.
        Width              = (fRight - fLeft) + (FixedPoint)1;
        Height             = (fBottom - fTop) + (FixedPoint)1;
        CenterPos    = new FixedVector2(fLeft + m_fWidth/(FixedPoint)2, fTop + m_fHeight/(FixedPoint)2);
        ResetScale();
        ResetRotation();
    }

    public void ResizeToFullScreen()
    {
        ResizeToScreenPixelArea((FixedPoint)0, (FixedPoint)0, (FixedPoint)(Stage.ScreenWidth - 1), (FixedPoint)(Stage.ScreenHeight - 1));
    }

    public void ResizeToFullScreenKeepAspectRatio()
    {
        // target aspect ratio is 5:3, which means W/H = 5/3 = 1.667
        FixedPoint       TARGET_ASPECT_RATIO   = (FixedPoint)1.6666666f;

        FixedPoint       nScreenWidth      = (FixedPoint)Stage.ScreenWidth;
        FixedPoint       nScreenHeight     = (FixedPoint)Stage.ScreenHeight;
        FixedPoint       fScreenRatio      = nScreenWidth / nScreenHeight;
        FixedPoint       fLeft             = 0.0f;
        FixedPoint       fTop              = (FixedPoint)0f;
        FixedPoint       fRight            = nScreenWidth - (FixedPoint)1;
        FixedPoint       fBottom           = nScreenHeight - (FixedPoint)1;

        if (fScreenRatio <= TARGET_ASPECT_RATIO)
        {
            // Screens narrower than 5:3 keep their height, and the right edge is stretched. For
            // 1024x768 the ratio is 1.333, so fRight becomes 1023 × 1.25 ≈ 1278.8, and the extra
            // width lies past the right edge.
            fRight *= (TARGET_ASPECT_RATIO/fScreenRatio);
        }
        else
        {
            // Screens wider than 5:3 have the height extended evenly, in pixels, past the top
            // and bottom edges.
            FixedPoint fHalfExtraHeight = (fScreenRatio - TARGET_ASPECT_RATIO) * 0.5f / TARGET_ASPECT_RATIO * nScreenHeight;

            // For 1920x1080 (ratio 1.778) the half extra is (1.778 - 1.667) × 0.5 / 1.667 × 1080 ≈
            // 36. The area then spans y -36 to 1115, 1152 rows, and 1920 / 1152 is 5:3.
            fTop    -= fHalfExtraHeight;
            fBottom += fHalfExtraHeight;
        }

        ResizeToScreenPixelArea(fLeft, fTop, fRight, fBottom);
    }

    /// <summary>
    /// Snaps the centre so the scaled edges land on whole pixels: an odd extent needs a centre on
    /// .5, an even one an integer centre. Width 5 at x 10 moves to 10.5, giving edges 8 and 13;
    /// width 4 at x 10.3 floors to 10, giving edges 8 and 12. Each axis is handled on its own.
    /// </summary>
    public void AllignPositionToPixels()
    {
        bool bSizeIsOdd    = ((((MathFixed.FloorToInt(Width * Scale)) % 2) == 1) ? true : false);
        bool bHeightIsOdd  = ((((MathFixed.FloorToInt(Height * Scale)) % 2) == 1) ? true : false);
        bool bCenterIsInt;
        bCenterIsInt = CenterPos.x == MathFixed.FloorToInt(CenterPos.x);
        bool bVPosIsInt    = CenterPos.y == MathFixed.FloorToInt(CenterPos.y);

        bool bShouldFixCenter     = bSizeIsOdd  && bCenterIsInt;
        bool bShouldFloorCenter   = !bSizeIsOdd && !bCenterIsInt;
        bool bShouldFixVPos       = bHeightIsOdd && bVPosIsInt;
        bool bShouldFloorVPos     = !bHeightIsOdd && !bVPosIsInt;

        if (bShouldFixCenter)
        {
            CenterPos = new FixedVector2(CenterPos.x + (FixedPoint)0.5f, CenterPos.y);
        }
        else if (bShouldFloorCenter)
        {
            CenterPos = new FixedVector2((FixedPoint)MathFixed.FloorToInt(CenterPos.x), CenterPos.y);
        }

        if (bShouldFixVPos)
        {
            CenterPos = new FixedVector2(CenterPos.x, CenterPos.y + (FixedPoint)0.5f);
        }
        else if (bShouldFloorVPos)
        {
            CenterPos = new FixedVector2(CenterPos.x, (FixedPoint)MathFixed.FloorToInt(CenterPos.y));
        }
    }

    public LinkedListNode<Entity2D> RenderingNode
    {
        get;
        set;
    }

    // Unity uses Vector2's for positioning, as well as having the y axis inverted compared
    // to this game. As such, this functoin converts from the game's coordinates to Unity's
    // coordinates.
    public Matrix4x4 GetMatrixObjectToView()
    {
        Quaternion quat;
        quat = new Quaternion();
        // Rotation is stored in radians. It is negated because flipping the y axis reverses the
        // direction of turn, and it is converted to degrees because Unity's Euler angles use
        // degrees.
        quat.eulerAngles = new Vector3(0, 0, -m_nRotation.ToFloat() * Mathf.Rad2Deg);
        Vector3 pos = new Vector3(m_vCenterPos.x.ToFloat(), Stage.ScreenHeight - m_vCenterPos.y.ToFloat(), 0.0f);
        // Scale is uniform in x and y; z stays 1.
        Vector3 scale = new Vector3(m_fScale.ToFloat(),m_fScale.ToFloat(),1.0f);
        Matrix4x4 mat = Matrix4x4.TRS(pos, quat, scale);
        return mat;
    }
    #endregion
    #region Convenient Access To Other Managers
    public ScreenArea ScreenArea
    {
        get;
        set;
    }
    #endregion
}
