/*
 * Lays out a ring of price-tagged icon buttons that slide out from a center point. The constructor
 * builds eight slots, two of them empty, and registers each real item's button with one
 * RelatedButtons group whose Update runs on the stage's update event. The caller's per-frame
 * Update advances one shared expansion phase and passes every slot its angle and that phase.
 */
using System.Collections.Generic;

public class RadialContextMenu
{
	private readonly RelatedButtons m_relatedButtons;
	private readonly List<MenuItem> m_menuItems;
	/// <summary>
	/// Shared by all items so they expand in step.
	/// </summary>
	private readonly Phase m_expansionPhase;

	private static bool bDoDebug = false;

	public RadialContextMenu(Stage stage, CommonElements commonElements, int nDepth)
	{
		m_relatedButtons = new RelatedButtons(stage.Game.Stylus, stage.Game.SoundPlayer);
		m_relatedButtons.OnClickEvent += OnClickAnyButton;
		stage.UpdateEvent += m_relatedButtons.Update;

		m_menuItems = new List<MenuItem>();
		World world = stage.Game.World;
		AddItem(world, commonElements, nDepth, 100);
		AddItem(world, commonElements, nDepth, 200);
		// Empty slots still take an angular position, so they leave gaps in the ring; with eight
		// slots the spacing is 360 / 8 = 45 degrees.
		AddEmptyItem();
		AddItem(world, commonElements, nDepth, 300);
		AddItem(world, commonElements, nDepth, 400);
		AddItem(world, commonElements, nDepth, 500);
		AddEmptyItem();
		AddItem(world, commonElements, nDepth, 1000);
		
		m_expansionPhase = new Phase();
	}
	
	/// <summary>
	/// Unscaled distance from the menu center to each icon when fully expanded; items multiply it
	/// by Stage.FixNoStretch.
	/// </summary>
	private static readonly FixedPoint ExpandedRadius = (FixedPoint)110;

	
	private static readonly ILogger Logger = Loggers.Null;




	/// <summary>
	/// RaiseOnClickEvent has just marked the clicked button done; Reset clears that and puts the
	/// other buttons back to Normal, so the menu stays clickable instead of finalizing.
	/// </summary>
	protected void OnClickAnyButton(object sender, System.EventArgs e)
	{
		m_relatedButtons.Reset();
	}

	private void AddItem(World world, CommonElements commonElements, int nParentMenuDepth, int nPrice)
	{
		m_menuItems.Add(
			new RealMenuItem(
				world,
				m_relatedButtons,
				commonElements.m_texWhiteLine,
				commonElements.m_texRadialMenuItemIcon,
				commonElements.m_texPriceTag,
				commonElements.FontSmall,
				nParentMenuDepth + 1,
				nPrice
			)
		);
	}

	private void AddEmptyItem()
	{
		m_menuItems.Add(MenuItem.Null);
	}

	public void Update(bool bExpand, bool bRestartExpand, FixedVector2 vCenterPos, FixedPoint fDeltaTime)
	{
		// Collapsing or restarting snaps the phase to MIN, so a collapse is instant while an
		// expansion takes the 0.5 time passed to Increment.
		if (bExpand)
		{
			if (bRestartExpand)
			{
				m_expansionPhase.Value = Phase.MIN;
			}

			m_expansionPhase.Increment(fDeltaTime, (FixedPoint) 0.5f);
		}
		else
		{
			m_expansionPhase.Value = Phase.MIN;
		}

		for (int n = 0; n < m_menuItems.Count; ++n)
		{
			// With eight slots: slot 0 sits at 182 degrees, slot 1 at 227, empty slot 2 at 272,
			// and slot 7 at 497, which is 137.
			FixedPoint fTotalAngleInDegrees = (FixedPoint)(n * 360f / m_menuItems.Count + 182f);
			FixedPoint fTotalAngleInRadians = MathFixed.Deg2Rad * fTotalAngleInDegrees;

			if (n == 0)
			{
				Logger.Log("[0] fTotalAngleInDegrees: " + fTotalAngleInDegrees + ", fTotalAngleInRadians: " + fTotalAngleInRadians);
				bDoDebug = true;
			}

			m_menuItems[n].Update(vCenterPos, fTotalAngleInRadians, m_expansionPhase.Value);
		}
	}

	private abstract class MenuItem
	{
		/// <summary>
		/// Shared do-nothing instance for empty slots, so Update can call every slot alike.
		/// </summary>
		public static readonly MenuItem Null = new NullMenuItem();

		public abstract void Update(FixedVector2 vParentMenuCenterPos, FixedPoint fRotationInRadians, FixedPoint fExpansionPhase);
		
		private class NullMenuItem : MenuItem
		{
			public override void Update(FixedVector2 vParentMenuCenterPos, FixedPoint fRotationInRadians, FixedPoint fExpansionPhase)
			{}
		}
	}

	private class RealMenuItem : MenuItem
	{
		private readonly Sprite2D m_spriteHorizontalLine;
		private readonly Sprite2D m_spriteIcon;

		private readonly Sprite2D m_spritePriceTag;
		private readonly Text m_textPriceTag;

		public RealMenuItem(
			World world,
			RelatedButtons relatedButtons,
			FastTexture texHorizontalLine,
			FastTexture texIcon,
			FastTexture texPriceTag,
			AngelFont font,
			int nDepth,
			int nPrice)
		{
			m_spriteHorizontalLine = world.Sprites.Create();
			m_spriteHorizontalLine.Texture = texHorizontalLine;
			m_spriteHorizontalLine.ResizeToTextureFixNoStretch();
			m_spriteHorizontalLine.Depth = nDepth;

			m_spriteIcon = world.Sprites.Create();
			m_spriteIcon.Texture = texIcon;
			m_spriteIcon.ResizeToTextureFixNoStretch();
			m_spriteIcon.Depth = nDepth + 1;

			m_spritePriceTag = world.Sprites.Create();
			m_spritePriceTag.Texture = texPriceTag;
			m_spritePriceTag.ResizeToTextureFixNoStretch();
			// Starts mirrored; Update reapplies the sign to Abs of the width each frame, so only
			// the side changes, never the size.
			m_spritePriceTag.Width *= (FixedPoint)(-1);
			m_spritePriceTag.Depth = nDepth;
			
			m_textPriceTag = world.Texts.Create();
			m_textPriceTag.Font = font;
			m_textPriceTag.Depth = nDepth + 1;
			m_textPriceTag.Value = nPrice.ToString();
			m_textPriceTag.ResizeToFitTextFixNoStretch();

			Button menuItemButton = ButtonFactory.CreateMainMenuButton(m_spriteIcon);
			menuItemButton.OnClickEvent += OnButtonClick;
		    relatedButtons.Add(menuItemButton);
		}

		private void OnButtonClick(object sender, System.EventArgs e)
		{
			Logger.Log("HELLO!!!");
		}

		public override void Update(FixedVector2 vParentMenuCenterPos, FixedPoint fRotationInRadians, FixedPoint fExpansionPhase)
		{
			// Cubic ease-out: phase 0.5 gives 1 - 0.5^3 = 0.875, so the icon is already 0.875 *
			// 110 = 96.25 units out at half time.
			FixedPoint fExpandedPhase = (FixedPoint)1 - MathFixed.Pow((FixedPoint)1 - fExpansionPhase, (FixedPoint)3); // Swing

			FixedPoint fOffsetMagnitude = fExpandedPhase * ExpandedRadius;
			FixedVector2 vItemOffset = new FixedVector2(
				MathFixed.Cos(fRotationInRadians) * fOffsetMagnitude * Stage.FixNoStretch,
				MathFixed.Sin(fRotationInRadians) * fOffsetMagnitude * Stage.FixNoStretch
			);

			if (bDoDebug)
			{
				Logger.Log("vItemOffset: " + vItemOffset);
				bDoDebug = false;
			}

			// The line spans from the center to the icon: width equals the offset length, center
			// is half the offset, rotation is the slot angle.
			m_spriteHorizontalLine.Width = fOffsetMagnitude * Stage.FixNoStretch;
			m_spriteHorizontalLine.CenterPos = vParentMenuCenterPos + vItemOffset / (FixedPoint)2;
			m_spriteHorizontalLine.Rotation = fRotationInRadians;
			m_spriteHorizontalLine.Alpha = fExpandedPhase;

			m_spriteIcon.CenterPos = vParentMenuCenterPos + vItemOffset;
			m_spriteIcon.Alpha = fExpandedPhase;

			// Icons at or left of the center get a negative tag width, so the tag's center shifts
			// left by half its width and the tag extends away from the ring.
			bool bIsIconLeftRelativeToPriceTag = vItemOffset.x <= (FixedPoint)0;

			m_spritePriceTag.Width = MathFixed.Abs(m_spritePriceTag.Width) * (FixedPoint)(bIsIconLeftRelativeToPriceTag ? -1 : 1);
			m_spritePriceTag.Alpha = fExpandedPhase;

			FixedVector2 vPriceTagCenterPos = vParentMenuCenterPos + vItemOffset + new FixedVector2(m_spritePriceTag.Width / (FixedPoint)2, (FixedPoint)0);
			// The price text is nudged inside the tag by a side-dependent amount and 6 units
			// vertically, all scaled by FixNoStretch.
			FixedVector2 vPriceMoneyCenterPos = vPriceTagCenterPos + new FixedVector2(
				bIsIconLeftRelativeToPriceTag ? (FixedPoint)15 * Stage.FixNoStretch : (FixedPoint)(-10) * Stage.FixNoStretch,
				(FixedPoint)6 * Stage.FixNoStretch
			);

			m_spritePriceTag.CenterPos = vPriceTagCenterPos;
			m_textPriceTag.CenterPos = vPriceMoneyCenterPos;
			m_textPriceTag.Alpha = fExpandedPhase;
		}
	}
}
