/*
 * Combines a background sprite and a text, both taken from the world's pools, into one entity
 * whose setters forward alpha, position, depth, scale and size to both parts. Setting TextValue
 * measures the text, keeps its natural size and any earlier stretch, and picks from a list of
 * button textures one that is wide enough for the text. Scale, TextOffset and TextScaleMult
 * recompute dependent values by re-running the CenterPos or TextValue setters. DestroyResources
 * returns both parts to the pools.
 */
using System;
using UnityEngine;

public class SpriteWithText : Entity2D
{
    private readonly World m_world;

    private Sprite2D m_sprite;
    private Text     m_text;

    /// <summary>
    /// The array is kept by reference, so setting MainTexture writes into the caller's array.
    /// </summary>
    private FastTexture[] m_texAllButtons;

    private FixedVector2 m_vCenterPos = new FixedVector2();
    private FixedPoint   m_fNormalTextWidth  = 0;
    private FixedPoint   m_fNormalTextHeight = 0;
    private FixedPoint   m_fTextScaleMult    = 1;
    private FixedVector2 m_vTextOffset       = FixedVector2.zero;
    

    //---------------------------

    public SpriteWithText(World world, FastTexture texButton, AngelFont font)
    : this(world, new FastTexture[]{texButton}, font)
    {}

    public SpriteWithText(World world, FastTexture[] texAllButtons, AngelFont font)
    {
        m_world = world;
        m_texAllButtons = texAllButtons;

        m_text = world.Texts.Create();
        m_text.Font = font;
        m_text.Scale = m_fTextScaleMult;

        m_sprite = world.Sprites.Create();
        m_sprite.Texture = texAllButtons[0];
        m_sprite.Scale = 1;
    }

    public override FixedPoint Alpha
    {
        get
        {
            return m_sprite.Alpha;
        }
        
        set
        {
            m_sprite.Alpha = value;
            m_text.Alpha = value;
        }
    }
    
    public override FixedVector2 CenterPos
    {
        get
        {
            return m_sprite.CenterPos;
        }
        
        set
        {
            m_sprite.CenterPos = value;
            // The offset is scaled along with the entity so the text keeps its place relative to
            // the sprite.
            m_text.CenterPos = value + (m_vTextOffset * Scale);
        }
    }
    
    public override Int32 Depth
    {
        get
        {
            return m_sprite.Depth;
        }
        
        set
        {
            m_sprite.Depth = value;
            // The text stays one depth step above the sprite.
            m_text.Depth = value + 1;
        }
    }
    
    public override Color Colour
    {
        get
        {
            return m_text.Colour;

        }
        
        set
        {
            m_text.Colour = value;
        }
    }
    
    public override FixedPoint Scale
    {
        get
        {
            return m_sprite.Scale;

        }
        
        set
        {
            m_sprite.Scale = value;
            m_text.Scale = value * m_fTextScaleMult;
            // Scale also changes this position, because of textOffset
            CenterPos = m_sprite.CenterPos;
        }
    }
    
    public FixedPoint TextScaleMult
    {
        get
        {
            return m_fTextScaleMult;
        }
        
        set
        {
            if(m_fTextScaleMult != value)
            {
                m_fTextScaleMult = value;
                Scale = m_sprite.Scale;
                // Re-running TextValue redoes the texture choice, whose width threshold includes
                // this multiplier.
                TextValue = m_text.Value;
            }
        }
    }
    
    public FixedVector2 TextOffset
    {
        get
        {
            return m_vTextOffset;
        }
        set
        {
            m_vTextOffset = value;
            // TextOffset also changes this position, because of it
            CenterPos = m_sprite.CenterPos;
        }
    }
    
    public override FixedPoint Width
    {
        get
        {
            return m_sprite.Width;

        }
        
        set
        {
            m_sprite.Width = value;
            // Keeps the text's share of the texture width: a natural width of 60, a texture width
            // of 120 and a new width of 240 give a text width of 120.
            m_text.Width = m_fNormalTextWidth/m_sprite.Texture.Width*value;
        }
    }
    
    public override FixedPoint Height
    {
        get
        {
            return m_sprite.Height;

        }
        
        set
        {
            m_sprite.Height = value;
            m_text.Height = m_fNormalTextHeight/m_sprite.Texture.Height*value;
        }
    }
    
    public string TextValue
    {
        get
        {
            return m_text.Value;

        }
        
        set
        {
            m_text.Value = value;
            
            // We get the proportion between the ORIGINAL text and the REAL text 
            FixedPoint fOriginalToRealTextWidth  = (m_fNormalTextWidth  > 0) ? m_text.Width/m_fNormalTextWidth  : 1;
            // On the first assignment both natural sizes are 0, so both ratios are 1 and nothing
            // is restretched.
            FixedPoint fOriginalToRealTextHeight = (m_fNormalTextHeight > 0) ? m_text.Height/m_fNormalTextHeight : 1;
            
            // we store the original (normal) value as they CAN be deformed later
            m_text.ResizeToFitTextFixNoStretch();
            m_fNormalTextWidth  = m_text.Width;
            m_fNormalTextHeight = m_text.Height;

            // we readapt the size to its original proportion
            m_text.Width  *= fOriginalToRealTextWidth;
            m_text.Height *= fOriginalToRealTextHeight;
            
            // used to select the appropriate texture from buttons.
            FixedPoint fMinTextWidth = m_fNormalTextWidth*m_fTextScaleMult*1.5f/Stage.FixNoStretch;

            // Scans from the last texture down and takes the first one wider than 1.5 times the
            // scaled text width. For example, a natural width of 60, a multiplier of 1 and a
            // FixNoStretch of 1 give 90, so widths 64, 128 and 256 pick the 256 one; index 0 is
            // taken when none qualifies.
            for (Int32 i = m_texAllButtons.Length - 1; i >= 0; i--)
            {
                FastTexture texButton = m_texAllButtons[i];
                if(i == 0 || texButton.Width > fMinTextWidth)
                {
                    m_sprite.Texture = texButton;
                    m_sprite.ResizeToTextureFixNoStretch();
                    m_sprite.Width *= fOriginalToRealTextWidth;
                    m_sprite.Height *= fOriginalToRealTextHeight;
                    break;
                }
            }
        }
    }
    
    public FastTexture MainTexture
    {
        get
        {
            return m_texAllButtons[0];
        }
        
        set
        {
            m_texAllButtons[0] = value;
            m_sprite.Texture = value;
        }
    }
    
    public void SetChangeAllButtonTextures(FastTexture[] texAllButtons)
    {
        m_texAllButtons = texAllButtons;
        
        // Reassigning the same text re-runs the texture choice against the new array.
        TextValue = m_text.Value;
    }
    
    public void DestroyResources()
    {
        m_world.Texts.Destroy(m_text);
        m_world.Sprites.Destroy(m_sprite);
        // After this both parts are null, so any further property access on this entity throws.
        m_text = null;
        m_sprite = null;
    }
}
