/*
 * Builds a "+ icon number" label from two texts and a sprite at one depth and lays them out in a
 * row around a centre point. The CenterPos setter recomputes every part's position from its scaled
 * width. A new IconScale therefore only affects the layout once CenterPos is set again.
 */
using UnityEngine;

public class BenefitsInfo
{
	public BenefitsInfo(World world, FastTexture texIcon, AngelFont font, Color textColour, int nNumber, int nDepth)
	{
		m_textPlus = world.Texts.Create();
		m_textPlus.Font = font;
		m_textPlus.Value = "+";
		m_textPlus.ResizeToFitTextFixNoStretch();
		m_textPlus.Depth = nDepth;
		m_textPlus.Scale = 0.7f;
		m_textPlus.Colour = textColour;

		m_spriteIcon = world.Sprites.Create();
		m_spriteIcon.Texture = texIcon;
		m_spriteIcon.ResizeToTextureFixNoStretch();
		m_spriteIcon.Depth = nDepth;
		m_spriteIcon.Scale = 0.5f;

		m_textNumber = world.Texts.Create();
		m_textNumber.Font = font;
		m_textNumber.Value = nNumber.ToString();
		m_textNumber.ResizeToFitTextFixNoStretch();
		m_textNumber.Depth = nDepth;
		m_textNumber.Scale = 0.7f;
		m_textNumber.Colour = textColour;

		// Centres the label on screen, which also runs the layout in the CenterPos setter.
		CenterPos = new Vector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2);
	}

	public FixedPoint IconScale
	{
		set
		{
			m_spriteIcon.Scale = value;
		}
		get
		{
			return m_spriteIcon.Scale;
		}
	}

	public bool Visible
	{
		set
		{
			m_bVisible = value;
			// Hiding sets the alpha of all three parts to 0, and the objects themselves remain.
			FixedPoint fAlpha = value ? 1 : 0;
			m_textPlus.Alpha = fAlpha;
			m_spriteIcon.Alpha = fAlpha;
			m_textNumber.Alpha = fAlpha;
		}
		get
		{
			return m_bVisible;
		}
	}

	public FixedVector2 CenterPos
	{
		set
		{
			m_vCenterPos = value;
			// Total row width = plus + margin + icon + margin + number. The plus is placed at the
			// left end and the number at the right end, and the icon sits midway between them,
			// offset -3 * FixNoStretch in y. For example, widths 10, 20 and 10 with margin 2 give
			// a total of 44, which puts the plus at -17, the icon at 0 and the number at 17.
			FixedPoint fMargin = 2f * Stage.FixNoStretch;
			FixedPoint fPlusWidth = m_textPlus.Width * m_textPlus.Scale;
			FixedPoint fIconWidth = m_spriteIcon.Width * m_spriteIcon.Scale;
			FixedPoint fNumberWidth = m_textNumber.Width * m_textNumber.Scale;

			FixedPoint fTotalWidth = fPlusWidth + fMargin + fIconWidth + fMargin + fNumberWidth;
			m_textPlus.CenterPos = m_vCenterPos + new FixedVector2((fPlusWidth - fTotalWidth)   / 2f, 0f);
			m_spriteIcon.CenterPos = m_vCenterPos + new FixedVector2((fPlusWidth - fNumberWidth) / 2f, -3 * Stage.FixNoStretch);
			m_textNumber.CenterPos = m_vCenterPos + new FixedVector2((fTotalWidth - fNumberWidth) / 2f, 0f);
		}
		get
		{
			return m_vCenterPos;
		}
	}

	private readonly Text     m_textPlus;
	private readonly Sprite2D m_spriteIcon;
	private readonly Text     m_textNumber;

	private FixedVector2 m_vCenterPos;
	private bool         m_bVisible = true;
}
