using Engine;
using Rect = UnityEngine.Rect;

/// <summary>
/// Text box whose rows scroll with a vertical scroll bar and fade out near the top and bottom
/// edges.
/// </summary>
public class InfoTextWithScrolling : InfoText
{
	/// <summary>
	/// Internal variables
	/// <summary>
	/// The scroll bar on the right side of the infotext
	private readonly VerticalScrollBar m_verticalScrollBar;

	/// <summary>
	/// Properties
	/// </summary>
    protected override FixedVector2 TextBoxActiveAreaDimensions { get { FixedVector2 vBase = base.TextBoxActiveAreaDimensions; return new FixedVector2(vBase.x - 1.5f * m_verticalScrollBar.Width, base.TextBoxActiveAreaDimensions.y); } }


    /// <summary>
    /// Constructor
    /// </summary>
    public InfoTextWithScrolling(Game game, AngelFont font, FixedPoint fFontScale, FastTexture texVerticalScrollBar, FastTexture texVerticalScrollBarThumb, int nDepth) 
		: base(game.World, font, fFontScale, nDepth, EHorizontalAlignment.Center)
	{
		// Drawn three layers above the text depth; the bar starts at the box centre and is moved
		// on each Update.
		m_verticalScrollBar = new VerticalScrollBar(
			game, texVerticalScrollBar, texVerticalScrollBarThumb,
			CenterPos, nDepth + 3, 0, 1, 0);
	}


    /// <summary>
    /// Overridden functions
    /// </summary>
    protected override void OnTextBoxDimensionsChanged()
    {
	    // Keeps the bar the same height as the box whenever SetText changes the box size.
	    m_verticalScrollBar.Height = TextBoxDimensions.y;
    }


    /// <summary>
    /// Each fade takes up half a row height: a row that crosses an edge by that amount is fully
    /// transparent, and one inside the box keeps its alpha.
    /// </summary>
    protected override FixedPoint GetModifiedRowAlpha(int nRowNum, FixedPoint fOriginalAlpha)
    {
	    FixedPoint fHalfWordHeight = ScaledAndFixedWordHeight / 2;

		FixedPoint fRowCenterY = CenterPos.y + GetRowOffsetY(nRowNum);
		FixedPoint fHalfInfoTextHeight = TextBoxDimensions.y / 2;
		FixedPoint fFadeStartTop = CenterPos.y - fHalfInfoTextHeight + ScaledAndFixedWordHeight / 2;

		FixedPoint fRowStartTop = fRowCenterY - ScaledAndFixedWordHeight / 2;
		FixedPoint fTopFade = fFadeStartTop - fRowStartTop;
		FixedPoint fTopAlpha = 1 - MathFixed.Clamp01(fTopFade / fHalfWordHeight);

		// Fade bottom
		FixedPoint fFadeStartBottom = CenterPos.y + fHalfInfoTextHeight;

		FixedPoint fRowStartBottom = fRowStartTop + ScaledAndFixedWordHeight;
		FixedPoint fBottomFade = fRowStartBottom - fFadeStartBottom;
		FixedPoint fBottomAlpha = 1 - MathFixed.Clamp01(fBottomFade / fHalfWordHeight);

		FixedPoint fRouNumAlpha = fOriginalAlpha;
		fRouNumAlpha *= fTopAlpha;
		fRouNumAlpha *= fBottomAlpha;

		return fRouNumAlpha;
    }

	protected override FixedPoint GetRowOffsetX(Text row)
	{
        return base.GetRowOffsetX(row) - m_verticalScrollBar.Width;
	}

	protected override FixedPoint GetRowOffsetY(int nRowNum)
	{
		/// Start the first row at the half scrolled up in position
		FixedVector2 vTextBoxDimensions = TextBoxDimensions;
		// Puts the first row one row height below the top of the box.
		FixedPoint fRowStartOffset = -vTextBoxDimensions.y / 2 + ScaledAndFixedWordHeight;

		// Actually add the height of another row since the last one you want to see is a bit removed from the end
		FixedPoint totalRowsHeightExceptShowingOne = (RowCount + 1) * ScaledAndFixedWordHeight - TextBoxDimensions.y - ScaledAndFixedWordHeight / 2;
		// Scrolling moves rows upward as the bar value rises from 0 to 1.
		FixedPoint fRowsOffset = -m_verticalScrollBar.Value * totalRowsHeightExceptShowingOne;
				
		return fRowStartOffset + nRowNum * ScaledAndFixedWordHeight + fRowsOffset;
	}


	/// <summary>
	/// Public functions
	/// </summary>
	public void Update(FixedVector2 vCenterPos)
	{
		// Update scroll bar
		m_verticalScrollBar.Update(CenterPos + new FixedVector2((TextBoxDimensions.x - m_verticalScrollBar.Width) / 2, 0));

        CenterPos = vCenterPos;

		// Fade Top and bottom of text
		UpdatePositionAndScale();

		// Alpha depends on row position, so it is recomputed after every layout.
		UpdateRowAlpha();
	}

	/// <summary>
	/// Private functions
	/// </summary>
	private void UpdateRowAlpha()
	{
		SetAlpha(m_fAlpha);
	}
}
