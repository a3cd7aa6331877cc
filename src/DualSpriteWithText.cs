using System;
using UnityEngine;

/// <summary>
/// A main sprite with a captioned SpriteWithText badge placed by m_vSpriteWithTextOffset; the
/// reported height includes extra room when the badge sticks out below.
/// </summary>
public class DualSpriteWithText : Entity2D
{
    protected      Sprite2D         m_mainSprite;
    protected      SpriteWithText   m_spriteWithText;
    protected      ESide            m_eSide;

    protected      FixedVector2     m_vSpriteWithTextOffset = FixedVector2.zero; // offset of m_spriteWithText from m_mainSprite center
    private FixedVector2            m_vCenterPos;

    public DualSpriteWithText(World world, FastTexture texMainSprite, FastTexture[] texAllButtons, AngelFont font, ESide eSide)
    {
        m_eSide = eSide;

        m_spriteWithText             = new SpriteWithText(world, texAllButtons, font);
        // Starts with a single space, not an empty string, so the badge has text from the start.
        m_spriteWithText.TextValue   = " ";

        m_mainSprite                 = world.Sprites.Create();
        m_mainSprite.Scale           = (FixedPoint)1;
        SetMainTexture(texMainSprite);
    }

    public override FixedPoint Alpha
    {
        get
        {
            return m_mainSprite.Alpha;
        }
        set
        {
            m_mainSprite.Alpha = value;
            m_spriteWithText.Alpha = value;
        }
    }

    public override FixedVector2 CenterPos
    {
        get
        {
            // make mainSprite halfExtraHeight upper m_spriteWithText for extra height some texts could have too, m_vSpriteWithTextOffset is responsible for other options of offset
            return m_mainSprite.CenterPos + new FixedVector2(0, GetExtraHeight()*0.5f);
        }
        set
        {
            // make mainSprite halfExtraHeight upper m_spriteWithText for extra height some texts could have too, m_vSpriteWithTextOffset is responsible for other options of offset
            m_mainSprite.CenterPos = value - new FixedVector2(0, GetExtraHeight() * 0.5f);

            // The badge always follows the main sprite, so every setter that changes offset or
            // size reassigns CenterPos to move both.
            m_spriteWithText.CenterPos = m_mainSprite.CenterPos + m_vSpriteWithTextOffset*Scale;
        }
    }

    public override int Depth
    {
        get
        {
            return m_mainSprite.Depth;
        }
        set
        {
            m_mainSprite.Depth     = value;
            // The badge is drawn one depth above the main sprite so it stays on top.
            m_spriteWithText.Depth = value + 1;
        }
    }

    public override Color Colour 
    { 
        get 
        { 
            return m_spriteWithText.Colour;
        } 
        set 
        {
            m_spriteWithText.Colour = value; 
        } 
    }

    public override FixedPoint Scale
    {
        get
        {
            return m_mainSprite.Scale;
        }
        set
        {
            m_mainSprite.Scale = value;
            m_spriteWithText.Scale = value;

            // re-position to keep it centered
            CenterPos = CenterPos;
        }
    }

    public FixedPoint TextScaleMult
    {
        get
        {
            return m_spriteWithText.TextScaleMult;
        }
        set
        {
            m_spriteWithText.TextScaleMult = value;
        }
    }

    public FixedVector2 SpriteWithTextOffset
    {
        get
        {
            return m_vSpriteWithTextOffset;
        }
        set
        {
            m_vSpriteWithTextOffset = value;

            // re-position to keep it centered
            CenterPos = CenterPos;
        }
    }

    public FixedVector2 TextOffset
    {
        get
        {
            return m_spriteWithText.TextOffset;
        }
        set
        {
            m_spriteWithText.TextOffset = value;

            // re-position to keep it centered
            CenterPos = CenterPos;
        }
    }

    public string TextValue
    {
        get
        {
            return m_spriteWithText.TextValue;
        }
        set
        {
            m_spriteWithText.TextValue = value;
        }
    }
       
    public override FixedPoint Width
    {
        get
        {
            return m_mainSprite.Width;
        }
        set
        {
            m_mainSprite.Width = value;
        }
    }

    /// <summary>
    /// Amount the badge sticks out past the main sprite's bottom edge: offset.y - mainHeight/2 +
    /// badgeHeight/2, clamped at 0. For example, with offset 60, main 100 and badge 40 this is 60 -
    /// 50 + 20 = 30.
    /// </summary>
    protected int GetExtraHeight()
    {
        // how manay pixels should be added on the bottom of mainSprite so that its height and of its spriteWithText relation was similar as position of spriteWithText relative to mainSprite is
        return Math.Max(0, MathFixed.RoundToInt(m_vSpriteWithTextOffset.y - m_mainSprite.Height * (FixedPoint)0.5f + m_spriteWithText.Height * (FixedPoint)0.5f));
    }

    public override FixedPoint Height
    {
        get
        {
            return m_mainSprite.Height + GetExtraHeight();
        }
        set
        {
            // Subtracts the extra height the main sprite will have at its new size, so that Height
            // reads back as the value set.
            m_mainSprite.Height = value - Math.Max(0, MathFixed.RoundToInt(m_vSpriteWithTextOffset.y * (FixedPoint)2 + m_spriteWithText.Height - value));

            // re-position to keep it centered
            CenterPos = CenterPos;
        }
    }

    #region Shortcuts

    public void SetMainTexture(FastTexture texMainSprite)
    {
        m_mainSprite.Texture = texMainSprite;
        // The offset is derived from the fresh texture size, so the sprite must be resized before
        // it is computed.
        m_mainSprite.ResizeToTextureFixNoStretch();

        if (m_eSide == ESide.Order)
        {
            // The badge centre sits at the main sprite's bottom edge plus a fraction of the badge
            // height; 0.2 for Order, 0.15 otherwise.
            SpriteWithTextOffset = new FixedVector2(0, m_mainSprite.Height * (FixedPoint)0.5f + m_spriteWithText.Height * 0.2f);
        }
        else
        {
            SpriteWithTextOffset = new FixedVector2(0, m_mainSprite.Height * (FixedPoint)0.5f + m_spriteWithText.Height * 0.15f);
        }
    }

    #endregion
}
