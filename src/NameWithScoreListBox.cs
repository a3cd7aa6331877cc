/*
 * Shows a scrollable list of names with scores using a fixed pool of TripleText rows that are
 * reused as the list scrolls. The scroll position decides which list entry each row shows, and it
 * shifts all rows by the part of a row height left over. Each Update sets the scroll range from
 * the list length and then refills and fades the rows. When the control is active, stylus input is
 * read as either a tap, which raises NameSelected with the tapped name, or a drag, which scrolls.
 * Afterwards the auto-scroller runs slowly while the stylus is up. The list is passed in on every
 * call and is not stored.
 */
using System.Collections.Generic;

/// <summary>
/// This is a scrollable list of names with scores. It has a OnStylusClick-like event handler
/// that is called when the user clicks an element -- NameSelected.
/// </summary>
public class NameWithScoreListBox : Control
{
  /// <summary>
  /// Used for rows that have no list entry behind them, so empty rows are hidden.
  /// </summary>
  private static readonly FixedPoint InvisibleElementAlpha = 0;

  public event System.Action<string> NameSelected;

  private readonly FixedPoint         m_fElementHeight;
  private readonly FixedPoint         m_fElementHalfHeight;
  private readonly FixedPoint         m_fListBoxHalfHeight;
  private readonly FixedPoint         m_fRemainder; // Remaining height when the number of elements fitting the listbox is counted
  private readonly YCoordinateAutoScroller m_autoScroller;

  private readonly TripleText[] m_visibleNamesWithScores;
  private readonly FixedPoint   m_fNormalElementAlpha;
  private readonly FixedPoint   m_fSelectedElementAlpha;
  private readonly bool         m_bShowElementNumber;

  /// <summary>
  /// Times how long the stylus has been held since it went down; reaching its max turns a press
  /// into a drag even when the stylus has not moved.
  /// </summary>
  private readonly Phase        m_phaseWaitForClick;
  private          FixedVector2 m_vDragOrSelectStartStylusPos;
  private          FixedVector2 m_vPreviousStylusPos;

  public NameWithScoreListBox(Game                game,
                              CommonElements      commonElements,
                              FixedVector2        vCenterPos,
                              FixedPoint          fWidth,
                              FixedPoint          fHeight,
                              int                 nDepth,
                              FixedPoint          fElementHeight,
                              FixedPoint          fNormalElementAlpha,
                              FixedPoint          fSelectedElementAlpha,
                              bool                bShowElementNumber)
    : base(game, vCenterPos, fWidth, fHeight, nDepth)
  {
    m_fElementHeight                 = fElementHeight;
    m_fElementHalfHeight             = m_fElementHeight / 2;
    m_fListBoxHalfHeight             = fHeight / 2; 
    m_fNormalElementAlpha            = fNormalElementAlpha;
    m_fSelectedElementAlpha          = fSelectedElementAlpha;
    // One more row than fits whole, so a partly scrolled view still has a row for the part coming
    // into view. For example, a height of 100 and a row height of 30 give 3 + 1 = 4 rows.
    int   nVisibleElementCount       = (int)(fHeight.ToFloat() / m_fElementHeight) + 1; 
    // With the numbers above, 100 % 30 = 10; Update uses this to extend the scroll range so the
    // last entry can reach the bottom.
    m_fRemainder                     = fHeight.ToFloat() % m_fElementHeight.ToFloat();
    m_autoScroller                   = new YCoordinateAutoScroller();
    // The left text column gets a width ratio only when element numbers are shown; otherwise its
    // ratio is zero.
    m_visibleNamesWithScores         = CreateVisibleNamesWithScores(nVisibleElementCount, game, commonElements, vCenterPos, fWidth, m_fElementHeight, bShowElementNumber?0.06f:0, 0.40f, nDepth);
    m_bShowElementNumber             = bShowElementNumber;
    m_phaseWaitForClick              = new Phase();
  }

  private TripleText[] CreateVisibleNamesWithScores(int visibleElementCount, Game game, CommonElements commonElements, FixedVector2 vListBoxCenterPos, FixedPoint fElementWidth, FixedPoint fElementHeight, FixedPoint fMaxLeftTextWidthRatio, FixedPoint fMaxRightTextWidthRatio, int nDepth)
  {
    TripleText[] visibleNamesWithScores = new TripleText[visibleElementCount];
    for (int i = 0; i < visibleNamesWithScores.Length; i++)
    {
      FixedVector2 vElementCenterPos = CalculateElementCenterPos(vListBoxCenterPos, i);
      visibleNamesWithScores[i] = new TripleText(game, commonElements, vElementCenterPos, fElementWidth, fElementHeight, fMaxLeftTextWidthRatio, fMaxRightTextWidthRatio, nDepth);
    }

    return visibleNamesWithScores;
  }
  
  private FixedVector2 CalculateElementCenterPos(FixedVector2 vListBoxCenterPos, int nVisibleElementIndex)
  {
    
    FixedVector2 s = m_autoScroller.ScrollPos;
    
    // The scroll offset modulo the row height moves all rows together by less than one row, while
    // VisibleToAbsoluteElementIndex handles whole rows. For example, a scroll of -45 with a row
    // height of 30 gives -15, so every row moves up 15 while row 0 shows entry 1.
    FixedPoint fRemainder = s.y.ToFloat() % m_fElementHeight.ToFloat();
    
    // Row 0's centre is the list box's top edge plus half a row, before the fractional shift.
    FixedPoint fElementCenterPosDeltaFromListBoxCenterY = -m_fListBoxHalfHeight + m_fElementHalfHeight + (fRemainder) + m_fElementHeight * nVisibleElementIndex;

    return vListBoxCenterPos + new FixedVector2(0, fElementCenterPosDeltaFromListBoxCenterY);
  }

  public void Update(FixedPoint fDeltaTime, FixedVector2 vCenterPos, List<NameWithScore> namesWithScores)
  {
    Update(fDeltaTime, vCenterPos, namesWithScores, null);
  }

  public void Update(FixedPoint fDeltaTime, FixedVector2 vCenterPos, List<NameWithScore> namesWithScores, string strSelectedName)
  {
    CenterPos = vCenterPos;

    // Update the range of values Y can have.
    FixedPoint fMinY = namesWithScores.Count <= 0 ? 0 : -(m_fElementHeight * (namesWithScores.Count - m_visibleNamesWithScores.Length + 1) - m_fRemainder);
    FixedPoint fMaxY = 0;
    // Scroll Y ranges from fMinY up to 0. For example, 10 entries, 4 rows, a row height of 30 and
    // a remainder of 10 give -(30 * 7 - 10) = -200. When the list fits, the formula turns positive
    // and is clamped to 0, which leaves nothing to scroll.
    if (fMinY > fMaxY) fMinY = fMaxY;
    m_autoScroller.SetYValueRange(fMinY, fMaxY);
    
    // Rows are positioned before input is handled, so a tap in this frame is tested against rows
    // at the current scroll.
    UpdateNamesWithScores(vCenterPos, namesWithScores, strSelectedName);

    TryActivateControl();

    if (IsActive)
    {
      HandleInput(fDeltaTime, namesWithScores);
    }

    // Automatically scroll to the nearest element if nothing is happening.
    AutoScroller.EAutoScrollSpeed eAutoScrollSpeed = m_stylus.IsDown ? AutoScroller.EAutoScrollSpeed.None : AutoScroller.EAutoScrollSpeed.Slow;
    m_autoScroller.AutoScroll(fDeltaTime, eAutoScrollSpeed);
  }

  private void HandleInput(FixedPoint fDeltaTime, List<NameWithScore> namesWithScores)
  {
    FixedPoint fMinimumClickTime = Global.Consts.UI.Drag.WaitForClickTime;

    // Counts up toward the click wait time; it is reset to MIN when the stylus goes down.
    m_phaseWaitForClick.Increment(fDeltaTime, fMinimumClickTime);

    switch (m_eStylusDownReason)
    {
      case EStylusDownReason.None:
        if (m_stylus.IsDown)
        {
          // The stylus was pressed down. We don't know if the user is trying to drag/slide or click the events yet.
          m_vDragOrSelectStartStylusPos = m_stylus.Pos;
          m_phaseWaitForClick.Value = Phase.MIN;

          m_eStylusDownReason = EStylusDownReason.DragOrSelect;
        }
        break;
      case EStylusDownReason.DragOrSelect:
        {
          FixedVector2 vDragDeltaFromStart = m_stylus.Pos - m_vDragOrSelectStartStylusPos;
          FixedPoint fMinimumDragActivationDistance = Global.Consts.UI.Drag.ActivationDistance * Stage.FixX;
          // Squared lengths are compared so that no square root is needed; the threshold scales
          // with the screen's X factor.
          bool bShouldCurrentlyBePanning = vDragDeltaFromStart.SqrMagnitude() > fMinimumDragActivationDistance * fMinimumDragActivationDistance;
          // A press becomes a drag once it moves past the threshold or is held for the full wait
          // time, whichever comes first; a tap has to be released before both.
          bool bDragActivated = bShouldCurrentlyBePanning || m_phaseWaitForClick.IsAtMax();
          if (bDragActivated) // Drag activated.
          {
            m_eStylusDownReason = EStylusDownReason.Drag;
          }
          else if (!m_stylus.IsDown) // Not a drag. Stylus released before drag activation time passed. -> User pressed the button.
          {
            // Selection uses the position where the press began, not where the stylus was
            // released.
            TrySelectNameAtPosition(m_vDragOrSelectStartStylusPos, namesWithScores);
            m_eStylusDownReason = EStylusDownReason.None;
          }
        }
        break;
      case EStylusDownReason.Drag:
        {
          // Scrolls by this frame's vertical stylus movement since the position stored at the end
          // of the previous call, divided by the Y screen factor.
          FixedVector2 vPanDelta = new FixedVector2(0, (m_stylus.Pos.y - m_vPreviousStylusPos.y) / Stage.FixY);
          m_autoScroller.ApplyScrollOffset(fDeltaTime, vPanDelta);

          if (!m_stylus.IsDown)
          {
            m_eStylusDownReason = EStylusDownReason.None;
          }
        }
        break;
    }

    // Kept for the next call's drag delta.
    m_vPreviousStylusPos = m_stylus.Pos;
  }

  private void UpdateNamesWithScores(FixedVector2 vListBoxCenterPos, List<NameWithScore> namesWithScores, string strSelectedName)
  {
    FixedPoint fTopBottomFadeDistance = Global.Consts.UI.GlobalGamePanel.TopBottomFadeDistance * Stage.FixNoStretch;

    for (int i = 0; i < m_visibleNamesWithScores.Length; i++)
    {
      FixedVector2 vElementCenterPos = CalculateElementCenterPos(vListBoxCenterPos, i);
      int nAbsoluteElementIndex = VisibleToAbsoluteElementIndex(i);
      // Rows whose scrolled index falls before the first entry or past the last get empty texts
      // and zero alpha.
      bool bVisible = (0 <= nAbsoluteElementIndex && nAbsoluteElementIndex < namesWithScores.Count);

      // Element numbers are shown 1-based.
      string strLeftString  = !bVisible || !m_bShowElementNumber ? string.Empty : string.Format("{0}.", nAbsoluteElementIndex + 1);
      string strCenterValue = !bVisible ? string.Empty : namesWithScores[nAbsoluteElementIndex].Name;
      string strRightValue  = !bVisible ? string.Empty : Texts.FormatAndReplaceSpecialCharacters(" [D]{0}", Global.Helper.GetSeparatedNumbers(namesWithScores[nAbsoluteElementIndex].Score.ToString()));

      TripleText visibleNameWithScore = m_visibleNamesWithScores[i];
      visibleNameWithScore.Update(vElementCenterPos, strLeftString, strCenterValue, strRightValue);

      // High score box is highlighted differently.
      FixedPoint fElementAlpha;
      if (bVisible)
      {
        // Matched by name, so every entry with the selected name is highlighted.
        bool bIsSelectedElement = namesWithScores[nAbsoluteElementIndex].Name == strSelectedName;
        fElementAlpha = bIsSelectedElement ? m_fSelectedElementAlpha : m_fNormalElementAlpha;
      }
      else
      {
        fElementAlpha = InvisibleElementAlpha;
      }

      // Fade nearly out the elements close to the border to hide aliasing issues.
      FixedPoint fDistanceToTop = (vListBoxCenterPos.y - m_fListBoxHalfHeight) - (vElementCenterPos.y - m_fElementHalfHeight);
      // Each fade stays 1 while the row is inside the box and drops to 0 as the part beyond the
      // edge reaches the fade distance. For example, with a fade distance of 20, a row sticking
      // out 5 past the top keeps 1 - 0.25 = 0.75 of its alpha.
      FixedPoint fTopFade = 1 - MathFixed.Clamp01(fDistanceToTop / fTopBottomFadeDistance);
      FixedPoint fDistanceToBottom = (vElementCenterPos.y + m_fElementHalfHeight) - (vListBoxCenterPos.y + m_fListBoxHalfHeight);
      FixedPoint fBottomFade = 1 - MathFixed.Clamp01(fDistanceToBottom / fTopBottomFadeDistance);

      fElementAlpha *= fTopFade;
      fElementAlpha *= fBottomFade;
      visibleNameWithScore.Alpha = fElementAlpha;
    }
  }

  private int VisibleToAbsoluteElementIndex(int nVisibleElementIndex)
  {
    FixedVector2 s = m_autoScroller.ScrollPos;
    // The cast truncates toward zero, so a scroll of -45 with a row height of 30 gives (int)(-1.5)
    // = -1, and row i shows entry i + 1.
    return nVisibleElementIndex - (int) (s.y.ToFloat() / m_fElementHeight.ToFloat());
  }

  private void TrySelectNameAtPosition(FixedVector2 vPos, List<NameWithScore> namesWithScores)
  {
    int nVisibleElementIndex = IndexOfVisibleNameWithScoreAtPosition(vPos);
    // Check if a name+score was actually selected.
    if (nVisibleElementIndex < 0) return;

    int nAbsoluteElementIndex = VisibleToAbsoluteElementIndex(nVisibleElementIndex);
    // Check that there really is (not an empty element) this one to select!
    if (nAbsoluteElementIndex < 0 || nAbsoluteElementIndex >= namesWithScores.Count) return;

    string strSelectedName = namesWithScores[nAbsoluteElementIndex].Name;
    // Raised only for an existing entry; taps on empty rows or outside every row do nothing.
    NameSelected.SafeRaise(strSelectedName);
  }
  
  private int IndexOfVisibleNameWithScoreAtPosition(FixedVector2 vPos)
  {
    for (int i = 0; i < m_visibleNamesWithScores.Length; i++)
    {
      TripleText nameWithScore = m_visibleNamesWithScores[i];
      if (nameWithScore.IsPointWithinArea(vPos))
      {
        return i;
      }
    }
    // Rows are checked top to bottom and the first match wins; -1 means the point lies in no row.
    return -1;
  }

  public void ResetScrolling()
  {
    m_autoScroller.Reset();
  }
}
