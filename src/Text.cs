/*
 * A rectangle that holds a string and a font, takes its native texture ID from the font's texture,
 * and sizes itself from the font's measurements.
 */
using UnityEngine;
using System;

public class Text : Rectangle2D
{
    private const String DEFAULT_TEXT = "";
        
    private AngelFont  m_font = null;
    private String     m_strValue = String.Empty;

    //---------------------------

    public Text()
    {
    }

    public String Value
    {
        get { return m_strValue; }
        set { m_strValue = value; }
    }
    
    public AngelFont Font
    {
        get
        {
            return m_font;
        }

        set
        {
            m_font = value;
            if (m_font == null || m_font.Texture == null) { 
                NativeTextureID = 0;
            } else
            {
                NativeTextureID = m_font.Texture.MainTextureUniqueID;
            }
        }
    }
    
    public void ResizeToFitNumbers()
    {           
        FixedPoint width, height;
        // The size comes from the font's numbers measurement and ignores Value.
        m_font.GetTextNumbersSize(out width, out height);
        Width = width;
        Height = height;
    }
    
    public void ResizeToFitNumbersFix()
    {        
        ResizeToFitNumbers();
        Width *= Stage.FixX;
        Height *= Stage.FixY;
    }
    
    public void ResizeToFitNumbersFixNoStretch()
    {  
        ResizeToFitNumbers();
        // NoStretch multiplies both axes by one factor, keeping the aspect ratio, while the Fix
        // variants scale x and y separately.
        Width *= Stage.FixNoStretch;
        Height *= Stage.FixNoStretch;
    }
    
    public void ResizeToFitText()
    {
        FixedPoint width, height;
        // Measures the current Value, so Value must be set before resizing; m_font must be set or
        // the call throws.
        m_font.GetTextSize(out width, out height, Value);
        Width = width;
        Height = height;
    }
    
    public void ResizeToFitTextFix()
    {
        ResizeToFitText();
        Width *= Stage.FixX;
        Height *= Stage.FixY;
    }
    
    public void ResizeToFitTextFixNoStretch()
    {
        ResizeToFitText();
        Width *= Stage.FixNoStretch;
        Height *= Stage.FixNoStretch;
    }
}
