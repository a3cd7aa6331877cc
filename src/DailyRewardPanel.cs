/*
 * Builds a panel that slides in to show the daily reward streak. It holds a row of day markers, a
 * character picture, today's reward with its currency icon, and a "Great" button. The constructor
 * creates every sprite and text and registers the button group for the stage's updates. Update
 * repositions each element relative to the panel's current CenterPos, so the layout follows the
 * panel between HiddenPanelPos and VisiblePanelPos.
 */
using System;
using System.Collections.Generic;

public class DailyRewardPanel : Panel
{
	private readonly RelatedButtons					m_dailyRewardButtons;
	private readonly DailyRewardPanelElements 		m_dailyRewardElements;
	private readonly CommonElements					m_commonElements;
	private readonly List<DayMarker> 				m_dayMarkers = new List<DayMarker>();

	private readonly Sprite2D						m_spriteGirl;
	private readonly Sprite2D						m_spriteReward;

	private readonly Text							m_textTodaysReward;
	private readonly Text							m_textRewardValue;
	/// <summary>
	/// Horizontal offset of the girl sprite from the panel center; the constructor chooses it by
	/// side.
	/// </summary>
	private readonly FixedPoint						m_vSpriteGirlOffsetX = 0;

	public 			 Button							BtnGreat			   { get; private set; }

	public 			 DateTime						RewardDayCompletionCurrentTime { get; private set; }
	public 			 DateTime						RewardDayCompletionServerTimeNew { private set; get; }
	public 			 int							DaysCompleted { get; private set; }

	public DailyRewardPanel(Stage stage,
							CommonElements commonElements,
					  		DailyRewardPanelElements dailyRewardElements,
						   	int nDepth,
		            		DateTime rewardDayCompletionCurrentTime,
                            DateTime rewardDayCompletionServerTimeNew,
							int nDaysCompleted)
		: base(stage, commonElements,
			   600 * Stage.FixNoStretch, 270 * Stage.FixNoStretch, 
			   stage.Game.SharedState.Texts.GetText("DailyRewards"), 
			   commonElements.m_texBtnX, 
			   nDepth)
	{
		m_dailyRewardElements 			= dailyRewardElements;
        m_commonElements                = commonElements;
		RewardDayCompletionCurrentTime 	= rewardDayCompletionCurrentTime;
		RewardDayCompletionServerTimeNew    = rewardDayCompletionServerTimeNew;
		DaysCompleted 					= nDaysCompleted;

		m_dailyRewardButtons 			= new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
		// A click on any button in the group resets the group's state.
		m_dailyRewardButtons.OnClickEvent 	+= ResetRelatedButtons;
		stage.UpdateEvent 					+= m_dailyRewardButtons.Update;

		for (int day = 0; day < Global.Consts.DailyRewards.DayCount; day++)
		{
			// Completed days use the first marker texture and show no reward amount. Later days
			// use their own texture and their reward sum; for example, with nDaysCompleted 2, days
			// 0 and 1 show as completed.
			DayMarker dayMarker = day < nDaysCompleted
				? new DayMarker(World,
								SharedState.Texts,
								m_dailyRewardElements.m_texDayMarkers[0],
								commonElements.FontSmall,
								nDepth,
								day,
								0,
								true)
				: new DayMarker(World,
								SharedState.Texts,
								m_dailyRewardElements.m_texDayMarkers[day],
								commonElements.FontSmall,
								nDepth,
								day,
								CampaignMap.GetDailyRewardSum(day),
								false);
			m_dayMarkers.Add(dayMarker);
		}

		m_spriteGirl 			= World.Sprites.Create();
		m_spriteGirl.Texture 	= m_dailyRewardElements.m_texRewardGirl;
		m_spriteGirl.ResizeToTextureFixNoStretch();
		m_spriteGirl.Depth 		= nDepth + 3;
		m_vSpriteGirlOffsetX = SharedState.Side == ESide.Order
			? -215 * Stage.FixNoStretch
			: -190 * Stage.FixNoStretch;
		

		m_spriteReward 			= World.Sprites.Create();
		// Icon index 0 is chosen once nDaysCompleted exceeds DiamondsDayNum. That matches
		// DayMarker's test nDay >= DiamondsDayNum applied to day index nDaysCompleted-1.
		m_spriteReward.Texture 	= m_commonElements.m_texCurrency[nDaysCompleted > Global.Consts.DailyRewards.DiamondsDayNum ? 0 : 1];
		m_spriteReward.ResizeToTextureFixNoStretch();
		m_spriteReward.Depth 	= nDepth + 2;
		m_spriteReward.Scale 	= 0.4f;

		m_textTodaysReward 				= World.Texts.Create();
		m_textTodaysReward.Font 		= commonElements.FontSmall;
		m_textTodaysReward.Value 		= stage.Game.SharedState.Texts.GetText("TodaysReward");
		m_textTodaysReward.ResizeToFitTextFixNoStretch();
		m_textTodaysReward.Depth 		= nDepth + 2;
		m_textTodaysReward.Scale 		= 0.8f;
		m_textTodaysReward.Colour 		= Global.Consts.UI.FontColour.OrderMoney;

		m_textRewardValue 				= World.Texts.Create();
		m_textRewardValue.Font 			= commonElements.FontSmall;
		// Today's amount uses day index nDaysCompleted-1, the last day counted as completed; for
		// example, 3 completed days show the sum for index 2.
		m_textRewardValue.Value 		= CampaignMap.GetDailyRewardSum(nDaysCompleted-1).ToString();
		m_textRewardValue.ResizeToFitTextFixNoStretch();
		m_textRewardValue.Depth 		= nDepth + 2;
		m_textRewardValue.Scale 		= 0.8f;
		m_textRewardValue.Colour 		= Global.Consts.UI.FontColour.OrderMoney;

		DualSpriteWithText btnDualSpriteGreat						= new DualSpriteWithText(World, m_commonElements.m_texBtnGreat, new[] { m_commonElements.m_texBtnEmpty[0] }, commonElements.FontMain, SharedState.Side);
		btnDualSpriteGreat.TextValue 								= SharedState.Texts.GetText("Great");
		btnDualSpriteGreat.TextScaleMult							= 0.5f;
		btnDualSpriteGreat.Depth									= nDepth + 3;
		BtnGreat 													= ButtonFactory.CreateMainMenuButton(btnDualSpriteGreat);
		m_dailyRewardButtons.Add(BtnGreat);

		// The base panel's close button is kept but made fully transparent.
		BtnClose.SetAlphaForAllStates(0);

		// The hidden position is off-screen to the right at 1.5 screen widths, and the panel
		// starts there.
		HiddenPanelPos 												= new FixedVector2(Stage.ScreenWidth * 1.5f, 260 * Stage.FixY);
		VisiblePanelPos 											= new FixedVector2(Stage.ScreenWidth / 2, 270 * Stage.FixY);
		CenterPos 													= HiddenPanelPos;

		// Update(0) lays out every element at the hidden position straight away.
		Update(0.0f);
	}

	private void ResetRelatedButtons(object sender, EventArgs e)
	{
		m_dailyRewardButtons.Reset();
	}

	protected override void OnVisibilityChanged()
	{
		// The buttons react only while the panel is visible.
		m_dailyRewardButtons.Active = Visible;
	}

	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		m_spriteGirl.CenterPos 	= CenterPos + new FixedVector2(m_vSpriteGirlOffsetX, 50 * Stage.FixNoStretch);

		foreach (DayMarker dayMarker in m_dayMarkers)
		{
			dayMarker.Update(CenterPos);
		}

		// Uses half the label's on-screen width (width × scale). The label's left edge lands 120
		// left of center, and the icon sits 23 past the label's right edge. The value text's left
		// edge lies 20 right of the icon's center.
		FixedPoint fHalfRewardWorldWidth						= m_textTodaysReward.Width * m_textTodaysReward.Scale / 2;

		m_textTodaysReward.CenterPos 							= CenterPos + new FixedVector2(-120 * Stage.FixNoStretch + fHalfRewardWorldWidth, 40 * Stage.FixNoStretch);

		m_spriteReward.CenterPos 								= m_textTodaysReward.CenterPos + new FixedVector2(23 * Stage.FixNoStretch + fHalfRewardWorldWidth, -5 * Stage.FixNoStretch);

		m_textRewardValue.CenterPos 							= m_spriteReward.CenterPos + new FixedVector2(20 * Stage.FixNoStretch + m_textRewardValue.Width * m_textRewardValue.Scale / 2, 5 * Stage.FixNoStretch);

		BtnGreat.SetPositionForAllStates(CenterPos + new FixedVector2(50 * Stage.FixNoStretch, 110 * Stage.FixNoStretch));
		// UpdateSurface applies the new button position.
		BtnGreat.UpdateSurface();
	}

	/// <summary>
	/// Holds one column of the streak row: a marker sprite, a localized title and, for days not yet
	/// completed, the reward amount. It is positioned from the panel center passed to Update.
	/// </summary>
	private class DayMarker
	{
		private readonly Sprite2D m_spriteDayMarker;
		private readonly Text m_textDayMarker;
		private readonly Text m_textDayReward;
		private readonly int m_nDay;

		public DayMarker(World world, Texts texts, FastTexture texDayMarker, AngelFont font, int nDepth, int nDay, int nRewardValue, bool bCompleted)
		{
			m_nDay 					= nDay;

			m_spriteDayMarker 		= world.Sprites.Create();
			m_spriteDayMarker.Texture 	= texDayMarker;
			m_spriteDayMarker.ResizeToTextureFixNoStretch();
			m_spriteDayMarker.Depth = nDepth + 2;

			m_textDayMarker 		= world.Texts.Create();
			m_textDayMarker.Font 	= font;
			// The text key is one-based, so day index 0 reads "Day1".
			m_textDayMarker.Value 	= texts.GetText("Day" + (nDay + 1));
			m_textDayMarker.ResizeToFitTextFixNoStretch();
			m_textDayMarker.Depth 	= nDepth + 2;
			m_textDayMarker.Scale 	= 0.85f;
			m_textDayMarker.Colour 	= Global.Consts.UI.FontColour.OrderMoney;
			// The title width is capped at 90 × Stage.FixX, while the other sizes use
			// FixNoStretch.
			m_textDayMarker.Width	= MathFixed.Min(m_textDayMarker.Width, 90 * Stage.FixX);

			if (!bCompleted)
			{
				m_textDayReward        	 = world.Texts.Create();
				m_textDayReward.Font     = font;
				m_textDayReward.Value    = nRewardValue.ToString();
				m_textDayReward.ResizeToFitTextFixNoStretch();
				m_textDayReward.Depth    = nDepth + 3;
				// Days from DiamondsDayNum on get larger text and the diamond currency colour.
				m_textDayReward.Scale    = nDay < Global.Consts.DailyRewards.DiamondsDayNum ? 0.85f : 1.4f;
				m_textDayReward.Colour   = nDay < Global.Consts.DailyRewards.DiamondsDayNum ? Global.Consts.UI.FontColour.OrderGoldCurrency : Global.Consts.UI.FontColour.OrderDiamondsCurrency;
			}
		}

		public void Update(FixedVector2 vPanelCenter)
		{
			// Markers are spaced 95 units apart starting at -180, so day 0 sits at -180 and day 4
			// at 200, before scaling.
			m_spriteDayMarker.CenterPos = vPanelCenter + new FixedVector2((-180 + 95 * m_nDay) * Stage.FixNoStretch, -40 * Stage.FixNoStretch);
			m_textDayMarker.CenterPos = m_spriteDayMarker.CenterPos + new FixedVector2(-10 * Stage.FixNoStretch, -65 * Stage.FixNoStretch);

			// The reward text is null for completed days, so only upcoming days position it.
			if (m_textDayReward != null)
				m_textDayReward.CenterPos = m_nDay < Global.Consts.DailyRewards.DiamondsDayNum ? m_spriteDayMarker.CenterPos + new FixedVector2(-5 * Stage.FixNoStretch, 40 * Stage.FixNoStretch) : m_spriteDayMarker.CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 35 * Stage.FixNoStretch);
		}
	}
}
