/*
 * Turns stylus input into actions on the centre shop panel through a small state machine held in
 * m_eStylusDownReason. Update runs every frame. The first pressed frame records the press point
 * and decides between UI interaction and drag-or-select. Movement past a scaled threshold turns
 * this into a horizontal panel drag. On release, the press becomes a stat or picture selection, a
 * swipe, or a navigation-dot jump. The jump advances one item per frame until the tapped item is
 * reached. The left, centre and right Shop panels act as a carousel over AllItems, which the
 * Scroll methods rotate.
 */
using System;
using UnityEngine;

public class ShopInput
{
	private readonly Shop m_shop;
	private readonly Game m_game;
	private readonly Stylus m_stylus;

	/// <summary>
	/// Persists across frames. ShopNavigation can stay set after release, so item-by-item scrolling
	/// keeps running with the stylus up.
	/// </summary>
	private EStylusDownReason m_eStylusDownReason;
	/// <summary>
	/// The press position is set only on the first pressed frame; drag distance and swipe length
	/// are measured from it.
	/// </summary>
	private Vector2 m_vStylusDownScreenPos;
	/// <summary>
	/// Panel centre X captured when a drag starts; the dragged panel sits at this plus the stylus's
	/// horizontal offset.
	/// </summary>
	private FixedPoint m_fOriginalPanelPosX;

	public EMarketplaceItem[] AllItems { get; set; }
	public Shop LeftShop { get; set; }
	public Shop RightShop { get; set; }

	private enum EStylusDownReason
	{
		None,
		InteractWithUI,
		DragOrSelect,
		Drag,
		ShopNavigation,
	}

	public ShopInput(Shop shop, Game game, Stylus stylus, EMarketplaceItem[] eAllItems)
	{
		m_shop = shop;
		m_game = game;
		m_stylus = stylus;
		this.AllItems = eAllItems;
	}

	/// <summary>
	/// Linear search; returns -1 when the item is not in AllItems.
	/// </summary>
	public int GetIndexOfItem(EMarketplaceItem eItem)
	{
		for (int i = 0; i < AllItems.Length; ++i)
		{
			if (AllItems[i] == eItem)
			{
				return i;
			}
		}

		return -1;
	}

	public EMarketplaceItem GetItemFromIndex(int nIndex)
	{
		// Wraps around both ends. With 5 items, index -1 gives 4 and index 5 gives 0. Valid for
		// any index of at least -Length.
		int nValidIndex = (nIndex + AllItems.Length) % AllItems.Length;
		EMarketplaceItem eValidItem = AllItems[nValidIndex];
		return eValidItem;
	}

	public EMarketplaceItem NextItem(EMarketplaceItem eCurrentItem, int nIndexAdjust)
	{
		// An item not in AllItems gives -1, so the result wraps from there, e.g. an adjust of 1
		// yields item 0.
		int nIndex = GetIndexOfItem(eCurrentItem);
		EMarketplaceItem eNextItem = GetItemFromIndex(nIndex + nIndexAdjust);
		return eNextItem;
	}

	private void MarkCurrentMarketItemAsShown()
	{
		m_game.SharedState.ShopOffers.MarkAsShown(m_shop.SelectedItem);
	}

	public void Update(FixedPoint fDeltaTime)
	{
		Vector2 vStylusScreenPos = new Vector2(m_stylus.PosX, m_stylus.PosY);

		if (m_stylus.IsDown)
		{
			Vector2 vDownToCurrentPos = (vStylusScreenPos - m_vStylusDownScreenPos);
			FixedPoint fDownToCurrentPos = (FixedPoint)vDownToCurrentPos.magnitude;
			// The activation distance is scaled by Stage.FixX so it is measured in screen pixels.
			FixedPoint fDragActivationDistanceScreen = Global.Consts.UI.Drag.ActivationDistance * Stage.FixX;
			bool isStillClickDistance = (fDownToCurrentPos < fDragActivationDistanceScreen);

			// First pressed frame: a press on any related button is left to that UI. Every other
			// press may still become either a drag or a tap.
			if (m_eStylusDownReason == EStylusDownReason.None)
			{
				m_vStylusDownScreenPos.x = m_stylus.PosX;
				m_vStylusDownScreenPos.y = m_stylus.PosY;

				bool weArePressingAChildButton = false;
				foreach (var pButton in m_shop.RelatedButtons.List)
				{
					if (pButton.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY))
					{
						weArePressingAChildButton = true;
						break;
					}
				}

				m_eStylusDownReason = weArePressingAChildButton ? EStylusDownReason.InteractWithUI : EStylusDownReason.DragOrSelect;
			}
			else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
			{
				if (!isStillClickDistance)
				{
					m_fOriginalPanelPosX = m_shop.CenterPos.x;
					m_eStylusDownReason = EStylusDownReason.Drag;
				}
			}
			else if (m_eStylusDownReason == EStylusDownReason.Drag)
			{
				m_shop.VisiblePanelPos = new FixedVector2(
							 m_fOriginalPanelPosX + (FixedPoint)vStylusScreenPos.x - (FixedPoint)m_vStylusDownScreenPos.x,
							 m_shop.VisiblePanelPos.y);

			}
			else if (m_eStylusDownReason == EStylusDownReason.ShopNavigation)
			{
				// The result is discarded; the step below only compares the selected item's index
				// with ShopNavigation.TappedItemIndex.
				m_shop.ShopNavigation.IsCloseToDots((FixedVector2)vStylusScreenPos);
				int newIndex = GetIndexOfItem(m_shop.SelectedItem);

				if (newIndex != m_shop.ShopNavigation.TappedItemIndex &&
					m_shop.VisibilityPhase.IsAtMax())
				{
					// A jump of two or more items uses the fast show duration, and those
					// intermediate steps are not marked as shown.
					bool isTappedShop = Math.Abs(newIndex - m_shop.ShopNavigation.TappedItemIndex) >= 2;

					m_shop.ShowPanelDuration = isTappedShop ? Global.Consts.Campaign.Panel.ShowDurationFast : Global.Consts.Campaign.Panel.ShowDurationNormal;

					// Indexes are compared linearly, not with wrap-around: a lower current index
					// scrolls right towards higher items.
					if (newIndex < m_shop.ShopNavigation.TappedItemIndex)
					{
						ScrollShopRight();
					}
					else
					{
						ScrollShopLeft();
					}

					if (isTappedShop == false)
					{
						MarkCurrentMarketItemAsShown();
					}
				}
			}
		}
		else
		{
			if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
			{
				// Release after a short press: a stat rectangle takes priority, then the
				// navigation dots, then the item picture; stat and picture only react when the
				// item is available.
				int nRectangleNum = m_shop.GetClickedOnRectangleNum((FixedVector2)vStylusScreenPos);
				if (nRectangleNum != -1 && m_shop.SelectedItemData.Available)
				{
					m_shop.SelectedStatNum = nRectangleNum;
					m_shop.UpdateUpgrades();
					m_shop.PlayClickSound();

					m_eStylusDownReason = EStylusDownReason.None;
				}
				else if (m_shop.ShopNavigation.IsCloseToDots((FixedVector2)vStylusScreenPos))
				{
					// The state is kept after release, so the ShopNavigation branch below runs on
					// later frames until the tapped item is reached.
					m_eStylusDownReason = EStylusDownReason.ShopNavigation;
				}
				else
				{
					if (m_shop.IsClickOnPicture((FixedVector2)vStylusScreenPos) && m_shop.SelectedItemData.Available)
					{
						// -1 selects the picture itself rather than any stat rectangle.
						m_shop.SelectedStatNum = -1;
						m_shop.PlayClickSound();
						m_shop.UpdateUpgrades();
					}

					m_eStylusDownReason = EStylusDownReason.None;
				}
			}
			else if (m_eStylusDownReason == EStylusDownReason.Drag)
			{
				// A fixed swipe length of 25 units scaled by Stage.FixX. Dragging left past it
				// shows the next item, and dragging right shows the previous one.
				FixedPoint fSwipeThreshold = (FixedPoint)25 * Stage.FixX;

				FixedPoint fAwayFromInitialDownX = (FixedPoint)(vStylusScreenPos.x - m_vStylusDownScreenPos.x);
				if (fAwayFromInitialDownX < -fSwipeThreshold)
				{
					ScrollShopRight();
					MarkCurrentMarketItemAsShown();
				}
				else if (fAwayFromInitialDownX > fSwipeThreshold)
				{
					ScrollShopLeft();
					MarkCurrentMarketItemAsShown();
				}
				else
				{
					// A short drag snaps back, starting from where the panel was dragged to.
					m_shop.OffscreenState = Panel.EOffscreenState.CustomPos;
					m_shop.CustomPanelPos = m_shop.VisiblePanelPos;
				}

				// All three release outcomes reset the visible position and restart the visibility
				// phase from MIN, with the show starting from CustomPanelPos.
				m_shop.VisiblePanelPos = m_shop.GetOriginalCenterPos();
				m_shop.VisibilityPhase.Value = Phase.MIN;

				m_eStylusDownReason = EStylusDownReason.None;
			}
			else if (m_eStylusDownReason == EStylusDownReason.ShopNavigation)
			{
				int newIndex = GetIndexOfItem(m_shop.SelectedItem);
				if (newIndex != m_shop.ShopNavigation.TappedItemIndex)
				{
					// At most one step per frame, and only once the panel has fully shown, so a
					// multi-item jump plays as a sequence of scrolls.
					if (m_shop.VisibilityPhase.IsAtMax())
					{
						bool isTappedShop = Math.Abs(newIndex - m_shop.ShopNavigation.TappedItemIndex) >= 2;

						m_shop.ShowPanelDuration = isTappedShop ? Global.Consts.Campaign.Panel.ShowDurationFast : Global.Consts.Campaign.Panel.ShowDurationNormal;

						if (newIndex < m_shop.ShopNavigation.TappedItemIndex)
						{
							ScrollShopRight();
						}
						else
						{
							ScrollShopLeft();
						}
					}

					// Re-read after the possible scroll; once the tapped item is selected, the
					// state ends and the show duration returns to normal.
					if (GetIndexOfItem(m_shop.SelectedItem) == m_shop.ShopNavigation.TappedItemIndex)
					{
						m_eStylusDownReason = EStylusDownReason.None;
						m_shop.ShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
					}
				}
				else
				{
					// The tapped dot is the current item, so the panel just replays its show from
					// where it is.
					m_shop.OffscreenState = Panel.EOffscreenState.CustomPos;
					m_shop.CustomPanelPos = m_shop.CenterPos;
					m_shop.VisiblePanelPos = m_shop.GetOriginalCenterPos();
					m_shop.VisibilityPhase.Value = Phase.MIN;

					m_eStylusDownReason = EStylusDownReason.None;
					m_shop.ShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
				}
			}
			else
			{
				m_eStylusDownReason = EStylusDownReason.None;
			}
		}
	}

	/// <summary>
	/// Rotates the carousel one item back: the centre item moves to the right panel, the left item
	/// moves to the centre, and the left panel gets the previous item with stat 0. The centre panel
	/// restarts its show from the left panel's position.
	/// </summary>
	private void ScrollShopLeft()
	{
		RightShop.SelectedItem = m_shop.SelectedItem;
		RightShop.SelectedStatNum = m_shop.SelectedStatNum;
		m_shop.SelectedItem = LeftShop.SelectedItem;
		m_shop.SelectedStatNum = LeftShop.SelectedStatNum;

		LeftShop.SelectedItem = NextItem(LeftShop.SelectedItem, -1);
		LeftShop.SelectedStatNum = 0;

		m_shop.OffscreenState = Panel.EOffscreenState.CustomPos;
		m_shop.CustomPanelPos = LeftShop.CenterPos;
		m_shop.VisibilityPhase.Value = Phase.MIN;

		m_shop.UpdateUpgrades();
		LeftShop.UpdateUpgrades();
		RightShop.UpdateUpgrades();
	}

	/// <summary>
	/// Mirror of ScrollShopLeft: the carousel moves one item forward and the centre panel restarts
	/// its show from the right panel's position.
	/// </summary>
	private void ScrollShopRight()
	{
		LeftShop.SelectedItem = m_shop.SelectedItem;
		LeftShop.SelectedStatNum = m_shop.SelectedStatNum;
		m_shop.SelectedItem = RightShop.SelectedItem;
		m_shop.SelectedStatNum = RightShop.SelectedStatNum;

		RightShop.SelectedItem = NextItem(RightShop.SelectedItem, 1);
		RightShop.SelectedStatNum = 0;

		m_shop.OffscreenState = Panel.EOffscreenState.CustomPos;
		m_shop.CustomPanelPos = RightShop.CenterPos;
		m_shop.VisibilityPhase.Value = Phase.MIN;

		m_shop.UpdateUpgrades();
		LeftShop.UpdateUpgrades();
		RightShop.UpdateUpgrades();
	}
}
