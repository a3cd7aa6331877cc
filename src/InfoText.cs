using Engine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Rect = UnityEngine.Rect;

/// <summary>
/// Lays text out as centred rows that wrap to a box width, sharing one row height; rows are pooled
/// Text objects owned by this instance until DestroyInfo.
/// </summary>
public class InfoText
{
	/// <summary>
	/// A word equal to this symbol forces a line break and is never drawn; it only matches when
	/// surrounded by spaces, since words are split on single spaces.
	/// </summary>
	private const string NextLineSymbol = "|";
	
	/// <summary>
	/// Internal variables
	/// </summary>
	/// The world that this is being rendered in
	private readonly World m_world;
	/// The font used to render this object
	private readonly AngelFont m_font;
	/// The height of one row of words with this font. Each word could make this slightly taller depending on the letters being used
	FixedPoint m_fWordHeight;
	/// At least one text row displayed for this infotext
	private Text[] m_textRows;
	/// The side of the screen that the tower infotext is on
	private readonly EHorizontalAlignment m_textAlignment;
	private FixedPoint m_fRotation;
    private UnityEngine.Color m_colour;
	private readonly int m_nDepth;
	/// The width and height of the text box that the text is in
	private FixedVector2 m_vTextBoxDimensions;
	/// The position of the center of this infotext
	private FixedVector2 m_vCenterPos;
	/// The overall scale of this infotext (equal to the scale of the texture and all text)
	private FixedPoint m_fOverallScale = 1;

	/// <summary>
	/// Properties
	/// </summary>
	public int RowCount
	{
		// Zero before the first SetText, when no rows exist yet.
		get { return m_textRows == null ? 0 : m_textRows.Length; }
	}
	public FixedPoint FontScale { get; private set; }
	public FixedPoint OverallScale
	{
		get { return m_fOverallScale; }
		set
		{
			// Skips relayout when the scale is unchanged; relayout touches every row.
			if (m_fOverallScale != value)
			{
				m_fOverallScale = value;
				UpdatePositionAndScale();
			}
		}
	}
	protected FixedPoint m_fAlpha = 1;
	protected FixedPoint RowScale { get { return m_fOverallScale * FontScale; } }
	private FixedPoint m_fRowSpacingMult = 1;
	public FixedPoint RowSpacingMult
	{
		get { return m_fRowSpacingMult; }
		set { m_fRowSpacingMult = value; }
	}
	public FixedVector2 TextBoxDimensions
	{
		get { return m_vTextBoxDimensions; }
		private set
		{
			m_vTextBoxDimensions = value;
			OnTextBoxDimensionsChanged();
		}
	}
	protected virtual FixedVector2 TextBoxActiveAreaDimensions { get { return TextBoxDimensions; } }
	public FixedVector2 CenterPos
	{
		get { return m_vCenterPos; }
		set
		{
			if (m_vCenterPos.x != value.x || m_vCenterPos.y != value.y)
			{
				m_vCenterPos = value;
				UpdatePositionAndScale();
			}
		}
	}
	/// <summary>
	/// Vertical step between row centres, already scaled by overall scale, font scale, spacing and
	/// the no-stretch factor.
	/// </summary>
	protected FixedPoint ScaledAndFixedWordHeight { get { return m_fWordHeight * RowScale * RowSpacingMult * Stage.FixNoStretch; } }
	

	/// <summary>
	/// Constructor
	/// </summary>
	public InfoText(World world, AngelFont font, FixedPoint fFontScale, int nDepth, EHorizontalAlignment textAlignment = EHorizontalAlignment.Center)
	{
		m_world = world;
		m_font = font;
		FontScale = fFontScale;
		m_textAlignment = textAlignment;
		m_nDepth = nDepth;

		m_fOverallScale = 1f;
	}


    /// <summary>
    /// Virtual functions
    /// </summary>
    protected virtual void OnTextBoxDimensionsChanged() { }


    /// <summary>
    /// Functions
    /// </summary>
    public void SetText(string text)
    {
        SetText(CenterPos, TextBoxDimensions, text);
    }

    public void SetText(FixedVector2 vPosition, FixedVector2 vTextBoxDimensions, string strText)
    {
        TextBoxDimensions = vTextBoxDimensions;
        // Assigned to the field rather than the property so no relayout runs on the old rows about
        // to be destroyed.
        m_vCenterPos = vPosition;

        // Destroy any infotext if already attached to this class instance
        DestroyInfo();

        // Extract/calculate a list of row strings that fit within the specified box width
        List<string> rowStrings = ExtractAndTrimRowStrings(strText, m_font, TextBoxActiveAreaDimensions.x);

        // Create text rows
        m_textRows = CreateTextRows(rowStrings.Count, m_nDepth);

        // Get the max row height in this text, the height that all rows will use
        FixedPoint someWidth;
        // One fixed sample string sets the row height, so every row is spaced equally whatever
        // letters it holds.
        m_font.GetTextSize(out someWidth, out m_fWordHeight, "Test");

        // Add in the words of the text
        for (int i = 0; i < rowStrings.Count; i++)
        {
            // Rows are created first and filled here; the count always matches because both come
            // from the same list.
            m_textRows[i].Value = rowStrings[i];

            // Scale Width if too big
            m_textRows[i].ResizeToFitTextFixNoStretch();
        }

        // Update the text row positions and scales
        UpdatePositionAndScale();
    }

    /// <summary>
    /// New rows copy the current colour, rotation, alpha and scale so they match rows made earlier.
    /// </summary>
    private Text[] CreateTextRows(int nRowCount, int nDepth)
    {
        var textRows = new Text[nRowCount];

        for (int i = 0; i < nRowCount; i++)
        {
            // Create a row sprite
            textRows[i] = m_world.Texts.Create();

            var row = textRows[i];

            // Font
            row.Font = m_font;

            // Depth
            row.Depth = nDepth;

            // Colour
            row.Colour = m_colour;

            // Depth
            row.Depth = m_nDepth;

            // Rotation
            row.Rotation = m_fRotation;

            // Alpha
            row.Alpha = m_fAlpha;

			// Text word
			row.Value = string.Empty;

			// Set its scale
			row.Scale = m_fOverallScale * FontScale;
		}

        return textRows;
    }

    /// <summary>
    /// Returns rows to the pool but keeps the array, so calling this twice releases the same rows
    /// again.
    /// </summary>
    public void DestroyInfo()
    {
        // Destroy any texts
        if (m_textRows != null)
        {
			foreach (Text row in m_textRows)
				m_world.Texts.Destroy(row);
		}
    }

    public void SetRotation(FixedPoint fRotation)
    {
        m_fRotation = fRotation;

        // Before any text is set there are no rows; the stored value is used for rows created later.
        if (m_textRows != null)
        foreach (Text row in m_textRows)
           row.Rotation = fRotation;
	}

    /// <summary>
    /// Update the row positions and scales
    /// </summary>
    protected void UpdatePositionAndScale()
    {
        // Called from the CenterPos and OverallScale setters, which may run before SetText has
        // created any rows.
        if (m_textRows == null)
            return;
        for (int i = 0; i < m_textRows.Length; i++)
        {
            var row = m_textRows[i];

            FixedPoint rowOffsetX = GetRowOffsetX(row);
            FixedPoint rowOffsetY = GetRowOffsetY(i);

            var offset = new FixedVector2(rowOffsetX, rowOffsetY);

            // Sprite
            row.CenterPos = CenterPos + offset;
            row.Scale = RowScale;
        }
    }

    /// <summary>
    /// Centre alignment needs no offset; left and right shift by half the scaled width.
    /// </summary>
    protected virtual FixedPoint GetRowOffsetX(Text row)
    {
		// Center positions are based on having a pivot centered within the sprite
		// We want the pivot to be on the left/right
		switch (m_textAlignment)
		{
			case EHorizontalAlignment.Left:
                // Scaled width is width * scale
				return row.Width * (row.Scale / 2);
			case EHorizontalAlignment.Right:
				return -row.Width * (row.Scale / 2);
			default:
				return 0;
		}
	}

    protected virtual FixedPoint GetRowOffsetY(int nRowNum)
    {
        // Centres the block on CenterPos: with 3 rows the offsets are -1, 0 and +1 times the row
        // height.
        return (nRowNum - (m_textRows.Length - 1) * 0.5f) * ScaledAndFixedWordHeight;
    }

    public void SetAlpha(FixedPoint fAlpha)
    {
	    m_fAlpha = fAlpha;

	    for (int i = 0; m_textRows != null && i < m_textRows.Length; i++)
	    {
		    m_textRows[i].Alpha = GetModifiedRowAlpha(i, fAlpha);
	    }
    }

    protected virtual FixedPoint GetModifiedRowAlpha(int nRowNum, FixedPoint fOriginalAlpha)
    {
        return fOriginalAlpha;
    }

	public void SetColour(UnityEngine.Color colour)
	{
        m_colour = colour;
		if (m_textRows != null)
		foreach (Text row in m_textRows)
			row.Colour = colour;
	}
    public FixedPoint GetWidth()
    {
        FixedPoint fMaxWidth = 0;
        foreach(Text row in m_textRows)
        {
            fMaxWidth = MathFixed.Max(fMaxWidth, row.Width);
        }
        return fMaxWidth;
    }
    public FixedPoint GetScaledWidth()
    {
        FixedPoint fMaxWidth = 0;
        foreach(Text row in m_textRows)
        {
            // Width after scaling; GetWidth above returns the unscaled width.
            fMaxWidth = MathFixed.Max(fMaxWidth, row.Width * row.Scale);
        }
        return fMaxWidth;
    }

    /// <summary>
    /// Counts rows without trimming, using the same wrapping as SetText.
    /// </summary>
    public int GetRowCount(string strText, AngelFont font, FixedPoint fMaxRowWidth)
    {
        List<string> rowStrings = ExtractRowStrings(strText, font, fMaxRowWidth);
        return rowStrings.Count;
    }

    private List<string> ExtractAndTrimRowStrings(string strText, AngelFont font, FixedPoint fMaxRowWidth)
    { 
        List<string> rowStrings = ExtractRowStrings(strText, font, fMaxRowWidth);
        Global.Helper.TrimAll(rowStrings);
        return rowStrings;
    }

    /// <summary>
    /// Always returns at least one row, so empty text still gives one empty row.
    /// </summary>
    private List<string> ExtractRowStrings(string strText, AngelFont font, FixedPoint fMaxRowWidth)
    {
        // Add the initial row
        var rowStrings = new List<string>();
        rowStrings.Add(string.Empty);
        FixedPoint fRowWidth = 0;

        // Break the text into words and spaces
        string[] words = Regex.Split(strText, "( )");

        bool bNewRow = false;

        // Go through each part of text
        for (int nWordIndex = 0; nWordIndex < words.Length; nWordIndex++)
        {
            // Get the size of this word and check it will still fit on the current line
            FixedPoint fWordWidth;
            FixedPoint fWordHeight;
            font.GetTextSize(out fWordWidth, out fWordHeight, words[nWordIndex]);
            // Scaled by font scale only, not overall scale, so wrapping does not change when
            // OverallScale changes.
            fWordWidth *= FontScale * Stage.FixNoStretch;

            // Put it on a new line if there is a next line symbol
            bool bNextLineSymbol = words[nWordIndex] == NextLineSymbol;
            // A word wider than the whole box still goes on a row of its own; it is never split.
            if (fRowWidth + fWordWidth > fMaxRowWidth || bNextLineSymbol)
            {
                bNewRow = true;
                fRowWidth = 0;
            }

            if (bNextLineSymbol)
                continue;

            // Do not progress if this is beginning of a row and it consists of a space
            if (fRowWidth == 0 && words[nWordIndex] == " ")
                continue;

            // The new row is added lazily, so a break followed only by spaces adds no empty row.
            if (bNewRow)
            {
                rowStrings.Add(string.Empty);
                bNewRow = false;
            }

            rowStrings[rowStrings.Count - 1] += words[nWordIndex];
            fRowWidth += fWordWidth;
        }

        return rowStrings;
    }
}
