/*
 * Draws a horizontal bar as two screen rectangles: a coloured fill for Progress and a black back
 * that fills the rest of the width. Show creates the rectangles and Hide destroys them, and
 * m_bVisible guards both of these and the update methods. Update takes its width and position from
 * its ModelGUI, then moves the GUI's ScreenPos by the bar height plus spacing so the next element
 * stacks beside it. UpdateOverride takes the position and width as arguments and leaves ScreenPos
 * alone. Both apply the front and back alphas multiplied by AlphaMult.
 */
using UnityEngine;

public class ProgressBar
{
    protected ModelGUI m_modelGUI;
    /// <summary>
    /// True between Show and Hide. The rectangles are null while it is false, so the Colour setter
    /// and the update methods check it first.
    /// </summary>
    protected bool m_bVisible;
    protected Rectangle2D m_rectBarBack;
    protected Rectangle2D m_rectBar;
    protected FixedPoint m_fBackAlpha = 1f;
    protected FixedPoint m_fFrontAlpha = 1f;
    protected FixedPoint m_fAlphaMult = 1f;
    protected FixedPoint m_fProgress = 0f;
    /// <summary>
    /// Smallest fill width used whenever Progress is above zero, so a tiny progress still shows.
    /// </summary>
    protected FixedPoint m_fMinimumPixels = 0f;
    /// <summary>
    /// Height read by GetHeight. Show sizes new rectangles from the constant instead.
    /// </summary>
    protected FixedPoint m_fHeight = Global.Consts.UI.GUIBar.Height;
    private Color m_color = Color.white;

    public ProgressBar(ModelGUI modelGUI)
    {
        m_modelGUI = modelGUI;
    }

    /// <summary>
    /// Setting Alpha sets both the back and front alpha; reading it returns the front one.
    /// </summary>
    public FixedPoint Alpha
    {
        get
        {
            return m_fFrontAlpha;
        }
        set
        {
            m_fBackAlpha = value;
            m_fFrontAlpha = value;
        }
    }

    public FixedPoint AlphaMult
    {
        get
        {
            return m_fAlphaMult;
        }
        set
        {
            m_fAlphaMult = value;
        }
    }

    public FixedPoint BackAlpha
    {
        get
        {
            return m_fBackAlpha;
        }
        set
        {
            m_fBackAlpha = value;
        }
    }

    public FixedPoint FrontAlpha
    {
        get
        {
            return m_fFrontAlpha;
        }
        set
        {
            m_fFrontAlpha = value;
        }
    }

    /// <summary>
    /// Progress is not clamped. Above 1 the fill is wider than the bar and the back is hidden; at
    /// or below 0 the fill is hidden.
    /// </summary>
    public FixedPoint Progress
    {
        get
        {
            return m_fProgress;
        }
        set
        {
            m_fProgress = value;
        }
    }

    public FixedPoint MinimumPixels
    {
        get
        {
            return m_fMinimumPixels;
        }
        set
        {
            m_fMinimumPixels = value;
        }
    }

    public FixedPoint Height
    {
        get
        {
            return m_fHeight;
        }

        set
        {
            m_fHeight = value;
        }
    }

    public bool IsVisible()
    {
        return m_bVisible;
    }

    public Color Colour
    {        
        get
        {
            return m_color;
        }
        // The colour is stored and, while the bar is shown, pushed to the live fill. Show applies
        // the stored colour when it creates the fill.
        set
        {
            m_color = value;

            if(IsVisible())
            {
                m_rectBar.Colour = m_color;
            }
        }
    }

    public void Show()
    {
        if (IsVisible())
        {
            return;
        }

        FixedPoint fCurrHeight = MathFixed.RoundToInt(Global.Consts.UI.GUIBar.Height * Stage.FixNoStretch);

        m_rectBarBack = m_modelGUI.World.Rectangles.Create();
        m_rectBarBack.Depth = 2;
        m_rectBarBack.Colour = Color.black;
        m_rectBarBack.Height = fCurrHeight;
        // Both rectangles start transparent until an update call sets their area and alpha.
        m_rectBarBack.Alpha = 0f;

        m_rectBar = m_modelGUI.World.Rectangles.Create();
        m_rectBar.Depth = 3;
        m_rectBar.Colour = m_color;
        m_rectBar.Height = fCurrHeight;
        m_rectBar.Alpha = 0f;

        m_bVisible = true;
    }

    public void Hide()
    {
        if (!IsVisible())
        {
            return;
        }

        m_modelGUI.World.Rectangles.Destroy(m_rectBar);
        m_modelGUI.World.Rectangles.Destroy(m_rectBarBack);
        m_rectBar = null;
        m_rectBarBack = null;
        m_bVisible = false;
    }

    public FixedPoint GetHeight()
    {
        // Floors the scaled height to whole pixels, so a height of 4 at scale 1.5 gives 6.
        return MathFixed.FloorToInt(m_fHeight * Stage.FixNoStretch);
    }

    /// <summary>
    /// Same drawing as Update, but from a given position and width. It rounds with floor(x + 0.5)
    /// and does not move the ModelGUI's ScreenPos.
    /// </summary>
    public virtual void UpdateOverride(FixedPoint fDeltaTime, FixedVector3 vScreenPos, FixedPoint fTotalBarWidth)
    {
        if (!IsVisible())
        {
            return;
        }

        if (m_modelGUI.IsVisible())
        {
            FixedPoint fMaxBarWidth                 = fTotalBarWidth;
            FixedPoint fBarWidth                    = MathFixed.FloorToInt(fMaxBarWidth * m_fProgress + 0.5f);
            
            if (m_fProgress > 0f)
            {
                fBarWidth = MathFixed.Max(m_fMinimumPixels, fBarWidth);
            }

            FixedPoint fBarBackWidth                = fMaxBarWidth - fBarWidth;
            
            FixedPoint fHeight                      = GetHeight();
            
            FixedPoint fX1;
            FixedPoint fY1;
            FixedPoint fX2;
            FixedPoint fY2;
            
            fX1                                     = MathFixed.FloorToInt(vScreenPos.x - fTotalBarWidth / 2);
            fY1                                     = MathFixed.FloorToInt(vScreenPos.y - fHeight);
            fX2                                     = fX1 + fMaxBarWidth;
            fY2                                     = fY1 + fHeight;

            if (fBarWidth > 0f)
            {
                m_rectBar.ResizeToScreenPixelArea(fX1, fY1, fX1 + fBarWidth, fY2);
                m_rectBar.Alpha = m_fFrontAlpha * m_fAlphaMult;
            }
            else
            {
                m_rectBar.Alpha = 0f;
            }
            
            if (fBarBackWidth > 0f)
            {
                // The back starts one pixel past the fill's right edge. Example: 50 wide at
                // Progress 0.3 gives a fill from x1 to x1 + 15 and a back from x1 + 16 to x1 + 50.
                m_rectBarBack.ResizeToScreenPixelArea(fX1 + fBarWidth + 1, fY1, fX2, fY2);
                m_rectBarBack.Alpha = m_fBackAlpha * m_fAlphaMult;
            }
            else
            {
                m_rectBarBack.Alpha = 0f;
            }
        }
        else
        {
            // While the GUI is hidden, the rectangles are kept but made transparent.
            m_rectBar.Alpha = 0f;
            m_rectBarBack.Alpha = 0f;
        }
    }

    public virtual void Update(FixedPoint fDeltaTime)
    {
        if (!IsVisible())
        {
            return;
        }

        if (m_modelGUI.IsVisible())
        {
            FixedPoint fMaxBarWidth                 = m_modelGUI.TotalBarWidth;
            // Example: width 50 and Progress 0.02 round to 1 pixel, which is then raised to
            // MinimumPixels if that is larger.
            FixedPoint fBarWidth                    = MathFixed.RoundToInt(fMaxBarWidth * m_fProgress);
            
            if (m_fProgress > 0f)
            {
                fBarWidth = MathFixed.Max(m_fMinimumPixels, fBarWidth);
            }

            FixedPoint fBarBackWidth                = fMaxBarWidth - fBarWidth;

            FixedPoint fHeight                      = GetHeight();

            FixedPoint fX1;
            FixedPoint fY1;
            FixedPoint fX2;
            FixedPoint fY2;

            fX1                                     = MathFixed.FloorToInt(m_modelGUI.ScreenPos.x - m_modelGUI.TotalBarWidth / 2);
            fY1                                     = MathFixed.FloorToInt(m_modelGUI.ScreenPos.y - fHeight);
            fX2                                     = fX1 + m_modelGUI.TotalBarWidth;
            fY2                                     = fY1 + fHeight;

            if (fBarWidth > 0f)
            {
                m_rectBar.ResizeToScreenPixelArea(fX1, fY1, fX1 + fBarWidth, fY2);
                m_rectBar.Alpha = m_fFrontAlpha * m_fAlphaMult;
            }
            else
            {
                m_rectBar.Alpha = 0f;
            }
            
            if (fBarBackWidth > 0f)
            {
                m_rectBarBack.ResizeToScreenPixelArea(fX1 + fBarWidth + 1, fY1, fX2, fY2);
                m_rectBarBack.Alpha = m_fBackAlpha * m_fAlphaMult;
            }
            else
            {
                m_rectBarBack.Alpha = 0f;
            }

            // Moves the shared ScreenPos by this bar's height plus the GUI spacing, so the next
            // element drawn from the same ModelGUI lands past this bar. This happens only while
            // the GUI is visible.
            m_modelGUI.ScreenPos -= new FixedVector3(0, GetHeight() + m_modelGUI.GetScaledPixelsBetweenElements(), 0);
        }
        else
        {
            m_rectBar.Alpha = 0f;
            m_rectBarBack.Alpha = 0f;
        }
    }
}
