using Engine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Rect = UnityEngine.Rect;

/// <summary>
/// Caption text that wraps into at most four rows at a fixed offset from the given position, drawn
/// in black.
/// </summary>
public class NarrativeText
{
	/// <summary>
	/// Internal variables
	/// </summary>
	/// At least one text row displayed for this popup text
	protected Text[] m_textRows;
	/// Number of rows used within this infotext
	protected int m_nRows;
	/// The max number of rows available to use
	protected int m_nRowCount;
	/// The world that this is being rendered in
	protected World m_world;
	/// The position of the center of this infotext
	protected FixedVector2 m_vSpawnPos;
	/// The position of the bottom right corner of the infotext
	protected FixedVector2 m_vTextBoxMaxPos;
	/// The font used to render this object
	protected AngelFont m_font;
	/// List of all the word's heights
	protected List<FixedPoint> m_WordHeights;
	/// The height of one row of words with this font. Each word could make this slightly taller depending on the letters being used
	protected FixedPoint m_fWordHeight;
	protected FixedVector2 m_vOffset = FixedVector2.zero;


	/// <summary>
	/// Constructor
	/// </summary>
	public NarrativeText(World world, AngelFont font)
	{
		m_world = world;
		m_font = font;
	}

	/// <summary>
	/// Properties
	/// </summary>
	public int Rows
	{
		get
		{
			return m_nRows;
		}
		set
		{
			m_nRows = value;
		}
	}

	/// <summary>
	/// Functions
	/// </summary>
	public void SetText(UnityEngine.Vector2 vPosition, UnityEngine.Vector2 vTextBoxDimensions, string text, ESide side)
	{
		// Rows are created up front from a count capped at 4; words that don't fit in the last row
		// are dropped.
		m_nRowCount = GetRowCount(text, m_font, (FixedPoint)vTextBoxDimensions.x);

		// Create the row text instances
		m_nRows = 0;
		m_textRows = new Text[m_nRowCount];
		for (int i = 0; i < m_nRowCount; i++)
		{
			m_textRows[i] = m_world.Texts.Create();
			m_textRows[i].Font = m_font;
			m_textRows[i].Value = string.Empty;
		}

		m_WordHeights = new List<FixedPoint>();
		m_WordHeights.Add(0);

		// The vertical offset shrinks with each row, by 1 unit for Order and 2 for other sides,
		// before the no-stretch factor.
		FixedPoint yOffset = (side == ESide.Order) ? (15f - 1 * m_nRowCount) * Stage.FixNoStretch : (15f - 2 * m_nRowCount) * Stage.FixNoStretch;
		m_vOffset = new FixedVector2(105f * Stage.FixNoStretch - (FixedPoint)(vTextBoxDimensions.x / 2), yOffset - (FixedPoint)(vTextBoxDimensions.y / 2));

		// Break the text into words and spaces
		string[] words = Regex.Split(text, "( )");

		// Calculate the max position that text should go up to
		m_vSpawnPos = (FixedVector2)vPosition + m_vOffset;
		m_vTextBoxMaxPos = (FixedVector2)(vPosition + vTextBoxDimensions) + m_vOffset;

		// Go through each part of text
		for (int nWordIndex = 0; nWordIndex < words.Length; nWordIndex++)
		{
			// Get the size of this word and check it will still fit on the current line
			m_fWordHeight = 0f;
			FixedPoint fWordWidth;
			m_font.GetTextSize(out fWordWidth, out m_fWordHeight, words[nWordIndex]);
			// The same 0.85 factor as GetRowCount, so the row count and layout agree.
			fWordWidth *= 0.85f * Stage.FixNoStretch;
			m_fWordHeight *= 0.85f * Stage.FixNoStretch;

			// If the position being moved to for this next word will be off the screen...
			if (m_vSpawnPos.x + fWordWidth > m_vTextBoxMaxPos.x && m_nRows < m_nRowCount - 1)
			{
				// Set the new spawn position to the far left
				m_vSpawnPos.x = (FixedPoint)vPosition.x + m_vOffset.x;
				m_nRows++;
				m_vSpawnPos.y += m_fWordHeight;
				// Running total of row heights, used by SetScale to move each row by its distance
				// from the first.
				m_WordHeights.Add(m_fWordHeight + m_WordHeights[m_WordHeights.Count - 1]);
			}
			// Only add the text if it fits, otherwise just more further to the new spawn position
			if (m_vSpawnPos.x + fWordWidth <= m_vTextBoxMaxPos.x)
			{
				m_textRows[m_nRows].CenterPos = new FixedVector2((FixedPoint)vPosition.x + m_vOffset.x, m_vSpawnPos.y);
				m_textRows[m_nRows].Value = m_textRows[m_nRows].Value + words[nWordIndex];
				m_textRows[m_nRows].ResizeToFitTextFixNoStretch();
				m_textRows[m_nRows].AllignPositionToPixels();
				m_textRows[m_nRows].Colour = UnityEngine.Color.black;
				m_vSpawnPos.x += fWordWidth;
			}
		}
	}

	public void DestroyNarrative()
	{
		// Destroy any texts
		if (m_textRows != null)
		{
			foreach (Text row in m_textRows)
				m_world.Texts.Destroy(row);
		}
	}
	public void SetDepth(int nDepth)
	{
		foreach (Text row in m_textRows)
			row.Depth = nDepth;
	}

	public void SetRotation(FixedPoint fRotation)
	{
		foreach (Text row in m_textRows)
			row.Rotation = fRotation;
	}
	/// <summary>
	/// Scales the entire instance, using the point of the y offset as reference
	/// </summary>
	public void SetScale(FixedPoint fScale)
	{
		for (int i = 0; i < m_textRows.Length; i++)
		{
			// Adjust for the difference in scale to get ad back to center
			m_textRows[i].CenterPos = m_textRows[i].CenterPos - m_vOffset * m_textRows[i].Scale + m_vOffset * fScale;
			// Readjust for the extra spacing caused by the scale
			m_textRows[i].CenterPos = new FixedVector2(m_textRows[i].CenterPos.x, m_textRows[i].CenterPos.y - m_WordHeights[i] * m_textRows[i].Scale + m_WordHeights[i] * fScale);
			// Multiplies once per row, so the stored height shrinks or grows by scale raised to
			// the row count.
			m_fWordHeight *= fScale;
			m_textRows[i].Scale = fScale;
		}
	}

	public void SetAlpha(FixedPoint fAlpha)
	{
		foreach (Text row in m_textRows)
			row.Alpha = fAlpha;
	}
	public static int GetRowCount(string text, AngelFont font, FixedPoint fMaxWidth)
	{
		// Break the text into words and spaces
		string[] words = Regex.Split(text, "( )");
		FixedPoint fLineWidth = 0;
		int nRows = 0;

		// Go through each part of text
		for (int nWordIndex = 0; nWordIndex < words.Length; nWordIndex++)
		{
			// Get the size of this word and check it will still fit on the current line
			FixedPoint fWordWidth;
			FixedPoint someUnusedHeight;
			font.GetTextSize(out fWordWidth, out someUnusedHeight, words[nWordIndex]);
			fWordWidth *= (FixedPoint)0.85f * Stage.FixNoStretch;

			if (fLineWidth + fWordWidth > fMaxWidth)
			{
				fLineWidth = 0;
				nRows++;
			}
			// We also have to include the width of the word itself
			fLineWidth += fWordWidth;
		}

		// Hard Limit it to 4 rows
		return nRows <= 2 ? nRows + 1 : 4;
	}
}
