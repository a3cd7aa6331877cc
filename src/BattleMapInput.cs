/*
 * Turns each frame's stylus, touch and mouse-wheel input into zoom and scroll for a campaign map,
 * and decides which of three button groups owns a press. Update runs once per frame. It records
 * touches, zooms around the pointer with a pinch or the wheel, and on a press's first frame gives
 * the press to one button group and deactivates the others. While the press is held, finger motion
 * scrolls the map through a BattleMapAutoScroller unless dragging is locked. A battle-marker press
 * becomes a drag once it moves far enough, or locks dragging after a wait.
 */
using UnityEngine;


public class BattleMapInput
{
	public BattleMapInput(CampaignMap campaignMapStage, RelatedButtons currencyBoxButtons, RelatedButtons campaignMapButtons, RelatedButtons battleMarkerButtons, Phase dimmingPhase, FixedVector2 vLastMarkerPos)
	{
		m_campaignMapStage = campaignMapStage;
		m_stylus = m_campaignMapStage.Game.Stylus;
		m_currencyBoxButtons = currencyBoxButtons;
		m_campaignMapButtons = campaignMapButtons;
		m_battleMarkerButtons = battleMarkerButtons;
		m_dimmingPhase = dimmingPhase;

		// Centres the view on the last marker, per axis scroll = (half screen - marker) / Fix. For
		// example, a width of 800 and a marker x of 300 give (400 - 300) / FixX.
		FixedVector2 vScrollPos = new FixedVector2(((FixedPoint)(Stage.ScreenWidth / 2) - vLastMarkerPos.x) / Stage.FixX,
												   ((FixedPoint)(Stage.ScreenHeight / 2) - vLastMarkerPos.y) / Stage.FixY);
		m_autoScroller = new BattleMapAutoScroller(vScrollPos);
	}

	public FixedVector2 GetScrollPosFix()
	{
		return m_autoScroller.GetScrollPosFix();
	}

	/// <summary>
	/// Moves the previous frame's touches into the last-frame list and collects live touches (not
	/// Ended or Canceled) with y flipped to ScreenHeight - 1 - y. Update compares the counts of the
	/// two lists to spot fingers being added or lifted.
	/// </summary>
	protected void UpdateLastFrameTouches()
	{
		m_lastFrameTouchesList.Clear();
		foreach (Vector2 vTouchPos in m_currentFrameTouchesList)
		{
			m_lastFrameTouchesList.Add(vTouchPos);
		}
		m_currentFrameTouchesList.Clear();
		foreach (Touch touch in Input.touches)
		{
			if ((touch.phase != TouchPhase.Ended) && (touch.phase != TouchPhase.Canceled))
			{
				m_currentFrameTouchesList.Add(new Vector2(touch.position.x, Stage.ScreenHeight - 1 - touch.position.y));
			}
		}
	}

	protected bool IsTakingInput(RelatedButtons relatedButtons)
	{
		Vector2 vStyluspos = new Vector2(m_stylus.PosX, m_stylus.PosY);
		return relatedButtons.CloseToAnyButton(vStyluspos);
	}
	/// <summary>
	/// Flags the group as a missed click, resets it and redraws each button from its current
	/// transition state.
	/// </summary>
	protected void CleanDeactivateForThisClick(RelatedButtons relatedButtons)
	{
		relatedButtons.ClickAndMiss = true;
		relatedButtons.Reset();
		foreach (Button button in relatedButtons.List)
		{
			button.UpdateSurface();
		}
	}

	/// <summary>
	/// map = (screen - scroll) / zoom; for example, screen 500, scroll 100 and zoom 2 give 200.
	/// </summary>
	protected FixedVector2 GetScreenToMapPos(FixedVector2 vScreenPos, FixedPoint fZoom)
	{
		return (vScreenPos - GetScrollPosFix()) / fZoom;
	}

	public void Update(FixedPoint fDeltaTime)
	{
		FixedPoint fZoom = m_campaignMapStage.Zoom;
		Vector2 vStylusPos = new Vector2(m_stylus.PosX, m_stylus.PosY);

        FixedPoint fScaleRatio = 1;
        UpdateLastFrameTouches();

        if (m_campaignMapStage.ZoomEnabled)
        {
            // Two live fingers form a pinch: the current finger distance divided by the previous
            // one is the zoom factor. For example, 150 / 100 gives 1.5. Their midpoint replaces
            // the stylus position, both as the zoom centre and for scrolling. Without a previous
            // pair the ratio stays 1.
            if (m_currentFrameTouchesList.Count == 2)
            {
                if (m_lastFrameTouchesList.Count == 2)
                {
                    Vector2 vLastFingerDiff = m_lastFrameTouchesList[0] - m_lastFrameTouchesList[1];
                    FixedPoint fLastFingerDistance = vLastFingerDiff.magnitude;
                    FixedPoint fCurrentFingerDistance = (m_currentFrameTouchesList[0] - m_currentFrameTouchesList[1]).magnitude;
                    fScaleRatio = fCurrentFingerDistance / fLastFingerDistance;
                }
                vStylusPos = (m_currentFrameTouchesList[0] + m_currentFrameTouchesList[1]) / 2;

            }
            else
            {
                // Without two fingers the mouse wheel sets the ratio, and a zero wheel delta
                // leaves it at 1, so no zoom happens.
                FixedPoint fScroll = (FixedPoint)Input.GetAxis("Mouse ScrollWheel");
                fScaleRatio = 1 + fScroll * Global.Consts.Campaign.BattleMap.Zoom.MouseWheelMult;
            }

            // Keeps the map point under the zoom centre fixed on screen. Its map position is taken
            // before and after the clamped zoom change, and the difference, scaled by FixX/FixY
            // and the new zoom, is added to the scroll. Because of the clamp, the applied factor
            // can differ from fScaleRatio.
            if (fScaleRatio != 1)
            {
                FixedVector2 vZoomCenterMapPos = GetScreenToMapPos(vStylusPos, fZoom);
                fZoom = MathFixed.Clamp(m_campaignMapStage.Zoom * fScaleRatio, Global.Consts.Campaign.BattleMap.Zoom.Min, Global.Consts.Campaign.BattleMap.Zoom.Max);
                m_campaignMapStage.Zoom = fZoom;
                FixedVector2 vScrollOffset = GetScreenToMapPos(vStylusPos, fZoom) - vZoomCenterMapPos;
                m_autoScroller.ScrollPos += new FixedVector2(vScrollOffset.x / Stage.FixX, vScrollOffset.y / Stage.FixY) * fZoom;
            }
        }

		// Presses only count while the dimming phase is at its minimum. Otherwise the flags reset
		// so the next qualifying frame starts a fresh press.
		if (m_stylus.IsDown && m_dimmingPhase.IsAtMin())
		{
			FixedVector2 vDeltaScrollPos = FixedVector2.zero;

			// On the first frame, the press goes to the first group under the stylus, checked in
			// the order currency box, campaign map, battle markers. The first two lock dragging
			// for the whole press, while a marker press starts a click-or-drag test.
			if (m_bInitScroll)
			{
				m_vScrollStartPos = vStylusPos;
				m_bInitScroll = false;

				if (IsTakingInput(m_currencyBoxButtons))
				{
					CleanDeactivateForThisClick(m_battleMarkerButtons);
					CleanDeactivateForThisClick(m_campaignMapButtons);

					m_bMapDraggingLocked = true;
				}
				else if (IsTakingInput(m_campaignMapButtons))
				{
					CleanDeactivateForThisClick(m_currencyBoxButtons);
					CleanDeactivateForThisClick(m_battleMarkerButtons);

					m_bMapDraggingLocked = true;
				}
				else if (IsTakingInput(m_battleMarkerButtons))
				{
					CleanDeactivateForThisClick(m_currencyBoxButtons);
					CleanDeactivateForThisClick(m_campaignMapButtons);

					m_bTestForDraggingLock = true;
					m_phaseWaitForClick.Value = Phase.MIN;
				}
			}
			else
			{
				// Scrolls only when the finger count is unchanged, so adding or lifting a finger
				// causes no jump from the old position.
				if (m_lastFrameTouchesList.Count == m_currentFrameTouchesList.Count)
				{
					vDeltaScrollPos = new FixedVector2(((FixedPoint)vStylusPos.x - m_vPreviousStylusPos.x) / Stage.FixX,
													   ((FixedPoint)vStylusPos.y - m_vPreviousStylusPos.y) / Stage.FixY);
				}

				// Moving more than ActivationDistance * FixX from the start turns the press into a
				// drag and cancels the marker buttons. Staying inside that distance until the wait
				// phase fills over WaitForClickTime locks dragging instead.
				if (m_bTestForDraggingLock)
				{
					FixedVector2 vStylusPosFix = vStylusPos;
					FixedVector2 vOffset = vStylusPosFix - m_vScrollStartPos;
					FixedPoint fTestDistance = Global.Consts.UI.Drag.ActivationDistance * Stage.FixX;
					if (vOffset.SqrMagnitude() > fTestDistance * fTestDistance)
					{
						m_bTestForDraggingLock = false;
						CleanDeactivateForThisClick(m_battleMarkerButtons);
					}
					else
					{
						m_phaseWaitForClick.Increment(fDeltaTime, Global.Consts.UI.Drag.WaitForClickTime);
						if (m_phaseWaitForClick.IsAtMax())
						{
							m_bTestForDraggingLock = false;
							m_bMapDraggingLocked = true;
						}
					}
				}
			}

			if (!m_bMapDraggingLocked)
			{
				m_autoScroller.Zoom = fZoom;
				m_autoScroller.ApplyScrollOffset(fDeltaTime, vDeltaScrollPos);
			}
			// Stored on every held frame, including the first, so the next delta is measured from
			// here.
			m_vPreviousStylusPos = vStylusPos;
		}
		else
		{
			m_bInitScroll = true;
			m_bMapDraggingLocked = false;
			m_bTestForDraggingLock = false;
		}

		// Auto-scroll speed is None while pressed, Slow after a locked press or while dimmed, and
		// Fast otherwise.
		AutoScroller.EAutoScrollSpeed eScrollSpeed = AutoScroller.EAutoScrollSpeed.Fast;
		if (m_stylus.IsDown)
		{
			eScrollSpeed = AutoScroller.EAutoScrollSpeed.None;
		}
		else if (m_bMapDraggingLocked || !m_dimmingPhase.IsAtMin())
		{
			eScrollSpeed = AutoScroller.EAutoScrollSpeed.Slow;
		}

		m_autoScroller.Zoom = fZoom;
		m_autoScroller.AutoScroll(fDeltaTime, eScrollSpeed);
	}

	protected CampaignMap m_campaignMapStage;
	protected Stylus m_stylus;

	protected Phase m_dimmingPhase;

	/// <summary>
	/// True until the first held frame of a press has run, and set again when the press ends.
	/// </summary>
	protected bool m_bInitScroll = true;
	protected bool m_bMapDraggingLocked;
	/// <summary>
	/// Set while a marker press has not yet become a drag or a locked hold.
	/// </summary>
	protected bool m_bTestForDraggingLock;
	protected Phase m_phaseWaitForClick = new Phase();
	protected FixedVector2 m_vScrollStartPos;

	/// <summary>
	/// Touch positions with y flipped, for the previous and current frame.
	/// </summary>
	protected readonly System.Collections.Generic.List<Vector2> m_lastFrameTouchesList = new System.Collections.Generic.List<Vector2>(2);
	protected readonly System.Collections.Generic.List<Vector2> m_currentFrameTouchesList = new System.Collections.Generic.List<Vector2>(2);
	protected FixedVector2 m_vPreviousStylusPos;

	protected RelatedButtons m_currencyBoxButtons;
	protected RelatedButtons m_battleMarkerButtons;
	protected RelatedButtons m_campaignMapButtons;

	readonly BattleMapAutoScroller m_autoScroller;
}
