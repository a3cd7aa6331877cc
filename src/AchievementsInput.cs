/*
 * Turns stylus input into horizontal paging of an achievements panel that sits between a left and
 * a right neighbour panel. Update runs once per frame as a small state machine over
 * EStylusDownReason. A press becomes a drag once it moves far enough, and a short tap near the
 * navigation dots targets a group. Releasing the stylus commits or cancels the move.
 * ScrollShopLeft and ScrollShopRight each step one group through ResetupPanels, which reassigns
 * all three panels and records the new center group in the game's shared state for the current
 * side.
 */
using System;
using UnityEngine;

public class AchievementsInput
{
	readonly Game m_game;
	readonly AchievementsPanel m_achievementsPanel;
	readonly AchievementsPanel m_leftAchievementsPanel;
	readonly AchievementsPanel m_rightAchievementsPanel;

	readonly Stylus m_stylus;
	/// <summary>
	/// Persists across frames and decides which branch of Update runs, both while the stylus is
	/// held and after it is released.
	/// </summary>
	EStylusDownReason m_eStylusDownReason;
	/// <summary>
	/// Written only on the None to DragOrSelect transition, so drag distances are always measured
	/// from the first touch of the press.
	/// </summary>
	Vector2 m_vStylusDownScreenPos;
	/// <summary>
	/// Captured when a drag starts, so the panel follows the stylus by the total offset rather than
	/// by summed per-frame deltas.
	/// </summary>
	FixedPoint m_fOriginalPanelPosX;

	public AchievementsInput(Game game, AchievementsPanel achievementsPanel,
									 AchievementsPanel leftAchievementsPanel, AchievementsPanel rightAchievementsPanel,
									 Stylus stylus)
	{
		m_game = game;
		m_achievementsPanel = achievementsPanel;
		m_leftAchievementsPanel = leftAchievementsPanel;
		m_rightAchievementsPanel = rightAchievementsPanel;
		m_stylus = stylus;
	}

	public void Update(FixedPoint fDeltaTime)
	{
		Vector2 vStylusPosition = new Vector2((float)m_stylus.PosX, (float)m_stylus.PosY);

		if (m_stylus.IsDown)
		{
			// Check if distance between stylus down position and current stylus position is larger than drag threshold.
			Vector2 vStylusDownPositionToStylusPositionVector = vStylusPosition - m_vStylusDownScreenPos;
			FixedPoint fStylusDownPositionToStylusPositionDistance = (FixedPoint)vStylusDownPositionToStylusPositionVector.magnitude;
			FixedPoint fDragActivationDistance = Global.Consts.UI.Drag.ActivationDistance * Stage.FixX;
			bool bDragActivationDistanceSurpassed = fStylusDownPositionToStylusPositionDistance >= fDragActivationDistance;

			// The first held frame only records the start position; the distance computed above is
			// not used here because it is measured from the previous press.
			if (m_eStylusDownReason == EStylusDownReason.None)
			{
				m_vStylusDownScreenPos.x = m_stylus.PosX;
				m_vStylusDownScreenPos.y = m_stylus.PosY;
				m_eStylusDownReason = EStylusDownReason.DragOrSelect;
			}
			else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
			{
				// Switch from DragOrSelect event to Drag event if drag activation distance passed while stylus is down.
				if (bDragActivationDistanceSurpassed)
				{
					m_fOriginalPanelPosX = m_achievementsPanel.CenterPos.x;
					m_eStylusDownReason = EStylusDownReason.Drag;
				}
			}
			else if (m_eStylusDownReason == EStylusDownReason.Drag)
			{
				// Only x follows the stylus: with the panel at 400, the press at 300 and the
				// stylus now at 250, the panel moves to 350.
				m_achievementsPanel.VisiblePanelPos = new FixedVector2(m_fOriginalPanelPosX +
					((FixedPoint)vStylusPosition.x) - (FixedPoint)m_vStylusDownScreenPos.x,
					m_achievementsPanel.VisiblePanelPos.y);
			}
			else if (m_eStylusDownReason == EStylusDownReason.ShopNavigation)
			{
				// Passes the current stylus position to Navigation while held; the return value is
				// not used here.
				m_achievementsPanel.Navigation.IsCloseToDots((FixedVector2)vStylusPosition);

				int centerGroupIndex = Achievement.GetGroupIndex(m_achievementsPanel.SelectedGroup);
				if (centerGroupIndex != m_achievementsPanel.Navigation.TappedGroupIndex && m_achievementsPanel.VisibilityPhase.IsAtMax())
				{
					// A gap of two or more groups, for example center 1 and tapped 4, uses the
					// fast show duration, and only one group is stepped per fully shown panel.
					bool fast = System.Math.Abs(centerGroupIndex - m_achievementsPanel.Navigation.TappedGroupIndex) >= 2;
					m_achievementsPanel.ShowPanelDuration = fast ? Global.Consts.Campaign.Panel.ShowDurationFast : Global.Consts.Campaign.Panel.ShowDurationNormal;

					// A tapped group with a higher index is reached through ScrollShopRight, which
					// moves to the next group.
					if (centerGroupIndex < m_achievementsPanel.Navigation.TappedGroupIndex)
						ScrollShopRight();
					else
						ScrollShopLeft();
				}
			}
		}
		else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
		{
			// Released before passing the drag threshold, so this counts as a tap; only a tap near
			// the navigation dots starts group navigation.
			bool tappedDot = m_achievementsPanel.Navigation.IsCloseToDots((FixedVector2)vStylusPosition);
			m_eStylusDownReason = tappedDot ? EStylusDownReason.ShopNavigation : EStylusDownReason.None;
		}
		else if (m_eStylusDownReason == EStylusDownReason.Drag)
		{
			// Release threshold of 25 scaled by Stage.FixX: with FixX 1, ending 40 units left of
			// the start goes to the next group, 40 units right goes to the previous one, and 10
			// either way snaps back.
			FixedPoint fEpsilon = (FixedPoint)25 * Stage.FixX;
			FixedPoint fDragDistance = (FixedPoint)(vStylusPosition.x - m_vStylusDownScreenPos.x);

			if (fDragDistance < -fEpsilon)
				ScrollShopRight();
			else if (fDragDistance > fEpsilon)
				ScrollShopLeft();
			else
			{
				// put panel slightly off-screen
				m_achievementsPanel.OffscreenState = Panel.EOffscreenState.CustomPos;
				m_achievementsPanel.CustomPanelPos = m_achievementsPanel.VisiblePanelPos;
			}

			// move panel back onscreen
			m_achievementsPanel.VisiblePanelPos = m_achievementsPanel.GetOriginalCenterPos();
			// Runs for all three outcomes; the phase restarts from MIN and the CustomPanelPos set
			// above is where the panel starts from.
			m_achievementsPanel.VisibilityPhase.Value = Phase.MIN;
			m_eStylusDownReason = EStylusDownReason.None;
		}
		else if (m_eStylusDownReason == EStylusDownReason.ShopNavigation)
		{
			int centerGroupIndex = Achievement.GetGroupIndex(m_achievementsPanel.SelectedGroup);
			// After release, this keeps stepping one group per update, each step waiting until the
			// visibility phase reaches max, until the selected group equals the tapped one.
			if (centerGroupIndex != m_achievementsPanel.Navigation.TappedGroupIndex)
			{
				if (m_achievementsPanel.VisibilityPhase.IsAtMax())
				{
					bool fast = System.Math.Abs(centerGroupIndex - m_achievementsPanel.Navigation.TappedGroupIndex) >= 2;
					m_achievementsPanel.ShowPanelDuration = fast ? Global.Consts.Campaign.Panel.ShowDurationFast : Global.Consts.Campaign.Panel.ShowDurationNormal;

					if (centerGroupIndex < m_achievementsPanel.Navigation.TappedGroupIndex)
						ScrollShopRight();
					else
						ScrollShopLeft();
				}

				// Rechecked after the possible scroll, because scrolling changes SelectedGroup
				// through ResetupPanels; the normal duration is then restored for later scrolls.
				if (Achievement.GetGroupIndex(m_achievementsPanel.SelectedGroup) == m_achievementsPanel.Navigation.TappedGroupIndex)
				{
					m_eStylusDownReason = EStylusDownReason.None;
					m_achievementsPanel.ShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
				}
			}
			else // panel has not moved
			{
				// move panel back onscreen
				m_achievementsPanel.OffscreenState = Panel.EOffscreenState.CustomPos;
				m_achievementsPanel.CustomPanelPos = m_achievementsPanel.CenterPos;
				m_achievementsPanel.VisiblePanelPos = m_achievementsPanel.GetOriginalCenterPos();
				m_achievementsPanel.VisibilityPhase.Value = Phase.MIN;
				m_eStylusDownReason = EStylusDownReason.None;
				m_achievementsPanel.ShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
			}
		}
		else
		{
			m_eStylusDownReason = EStylusDownReason.None;
		}
	}

	/// <summary>
	/// None waits for a press, DragOrSelect is a press not yet past the drag threshold, Drag moves
	/// the panel with the stylus, and ShopNavigation steps toward a tapped dot's group.
	/// </summary>
	private enum EStylusDownReason
	{
		None,
		DragOrSelect,
		Drag,
		ShopNavigation,
	}

	/// <summary>
	/// Loads the previous, center and next groups into the three panels, then saves the center
	/// group for the shared state's side: Order, or Chaos for any other side.
	/// </summary>
	private void ResetupPanels(EAchievmentGroup eCenterGroup)
	{
		m_leftAchievementsPanel.Resetup(Achievement.GetPrevAchievementsGroup(eCenterGroup));
		m_achievementsPanel.Resetup(eCenterGroup);
		m_rightAchievementsPanel.Resetup(Achievement.GetNextAchievementsGroup(eCenterGroup));

		SharedState sharedState = m_game.SharedState;
		if (sharedState.Side == ESide.Order)
			sharedState.CurrentOrderAchievementsGroup = eCenterGroup;
		else
			sharedState.CurrentChaosAchievementsGroup = eCenterGroup;
	}

	private void ScrollShopLeft()
	{
		// The new center panel starts at the left neighbour's position with its phase at MIN;
		// ScrollShopRight mirrors this with the next group and the right neighbour.
		ResetupPanels(Achievement.GetPrevAchievementsGroup(m_achievementsPanel.SelectedGroup));
		m_achievementsPanel.OffscreenState = Panel.EOffscreenState.CustomPos;
		m_achievementsPanel.CustomPanelPos = m_leftAchievementsPanel.CenterPos;
		m_achievementsPanel.VisibilityPhase.Value = Phase.MIN;
	}

	private void ScrollShopRight()
	{
		ResetupPanels(Achievement.GetNextAchievementsGroup(m_achievementsPanel.SelectedGroup));
		m_achievementsPanel.OffscreenState = Panel.EOffscreenState.CustomPos;
		m_achievementsPanel.CustomPanelPos = m_rightAchievementsPanel.CenterPos;
		m_achievementsPanel.VisibilityPhase.Value = Phase.MIN;
	}
}
