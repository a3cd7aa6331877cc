/*
 * Draws the letterbox strips shown during a tutorial: two screen-wide black rectangles that slide
 * in from the top and bottom edges, a skip button riding on the top strip, and a bar showing
 * tutorial progress. Update must be called each frame. It uses the Visible flag to drive one show
 * phase that positions both strips, then places the button and bar relative to the top strip and
 * reapplies Alpha to all of them. The same Update watches the stylus for a double tap, which, like
 * the FastFwdActive flag, goes through FastFwdAction to change the battle's time multiplier.
 */
using System;
using UnityEngine;

public class CinematicStrips
{
	/// <summary>
	/// A white background rectangle with a black to-do bar inset by Border, plus a label. The black
	/// bar shrinks toward the right as CurrentPart grows, so the white uncovered on the left shows
	/// the completed part.
	/// </summary>
	public class ProgressBar
	{
		protected Text m_textTutorial;

		protected Rectangle2D m_rectBackground;

		protected Rectangle2D m_rectToDoBar;

		protected FixedPoint m_fMaxToDoBarWidth;

		protected FixedPoint m_fCurrentPart;

		protected FixedPoint Border = Global.Consts.Tutorial.CinematicStrips.ProgressBarBorderSize;

		public FixedPoint CurrentPart
		{
			get
			{
				return m_fCurrentPart;
			}
			set
			{
				if (m_fCurrentPart != value)
				{
					m_fCurrentPart = MathFixed.Clamp01(value);
					// After clamping, max / (1 / part) equals max * part, so the width is max * (1
					// - part); e.g. a max width of 90 at part 0.25 gives 90 - 90 / 4 = 67.5.
					m_rectToDoBar.Width = m_fMaxToDoBarWidth - m_fMaxToDoBarWidth / (1f / m_fCurrentPart);
				}
			}
		}

		public ProgressBar(World world, Texts texts, AngelFont fontSmall, int nDepth)
		{
			m_textTutorial = world.Texts.Create();
			m_textTutorial.Font = fontSmall;
			m_textTutorial.Colour = Color.white;
			m_textTutorial.Depth = nDepth + 1;
			m_textTutorial.Scale = 0.5f;
			m_textTutorial.Value = texts.GetText("Tutorial");
			m_textTutorial.ResizeToFitTextFix();
			m_rectBackground = world.Rectangles.Create();
			m_rectBackground.Width = 100f * Stage.FixNoStretch;
			m_rectBackground.Height = 10f * Stage.FixNoStretch;
			m_rectBackground.Colour = Color.white;
			m_rectBackground.Depth = nDepth + 1;
			m_rectToDoBar = world.Rectangles.Create();
			// The to-do bar is inset by Border on each side, so its full width and height are the
			// background's minus twice the scaled border.
			m_fMaxToDoBarWidth = m_rectBackground.Width - Border * 2f * Stage.FixNoStretch;
			m_rectToDoBar.Width = m_fMaxToDoBarWidth;
			m_rectToDoBar.Height = m_rectBackground.Height - Border * 2f * Stage.FixNoStretch;
			m_rectToDoBar.Colour = Color.black;
			m_rectToDoBar.Depth = nDepth + 2;
		}

		public void SetAlpha(FixedPoint fAlpha)
		{
			m_textTutorial.Alpha = fAlpha;
			m_rectBackground.Alpha = fAlpha;
			m_rectToDoBar.Alpha = fAlpha;
		}

		public void Update(FixedVector2 vPos)
		{
			// The label is centred half a background height above vPos and the background half a
			// height below it, so vPos is the line between them.
			m_textTutorial.CenterPos = vPos + new FixedVector2(0f, (0f - m_rectBackground.Height) / 2f);
			m_rectBackground.CenterPos = vPos + new FixedVector2(0f, m_rectBackground.Height / 2f);
			FixedPoint fBackgroundWidth = m_rectBackground.Width * m_rectBackground.Scale;
			FixedPoint fToDoBarWidth = m_rectToDoBar.Width * m_rectToDoBar.Scale;
			// Right-aligns the to-do bar so its right edge stays Border inside the background's
			// right edge; shrinking it uncovers the background from the left.
			m_rectToDoBar.CenterPos = m_rectBackground.CenterPos + new FixedVector2(fBackgroundWidth / 2f - Border - fToDoBarWidth / 2f, 0f);
		}
	}

	protected Battle m_battle;

	protected RelatedButtons m_relatedButtons;

	protected Rectangle2D m_rectTopStrip;

	protected Rectangle2D m_rectBottomStrip;

	protected Button m_btnSkip;

	protected bool m_bClickedOnScreen;

	/// <summary>
	/// Time and stylus position of the tap before the most recent one; a release is compared
	/// against this pair to detect a double tap.
	/// </summary>
	protected FixedPoint m_fPreLastTapGameTime = 0f;

	protected Vector2 m_vPreLastTapScreenPos = Vector2.zero;

	protected FixedPoint m_fLastTapGameTime = 0f;

	protected Vector2 m_vLastTapScreenPos = Vector2.zero;

	protected bool m_bVisible;

	protected Phase m_stripShowPhase = new Phase();

	protected bool m_bFastFwdEnabled;

	protected bool m_bFastFwdActive;

	/// <summary>
	/// A press records a new tap only while this is true; it is set back to true when a release
	/// does not complete a double tap.
	/// </summary>
	protected bool m_bFirstTap = true;

	protected ProgressBar m_progressBar;

	public FixedPoint Alpha = Global.Consts.Tutorial.CinematicStrips.Alpha;

	public Button BtnSkip
	{
		get
		{
			return m_btnSkip;
		}
		set
		{
			m_btnSkip = value;
		}
	}

	public bool Visible
	{
		get
		{
			return m_bVisible;
		}
		set
		{
			m_bVisible = value;
		}
	}

	public bool FastFwdEnabled
	{
		get
		{
			return m_bFastFwdEnabled;
		}
		set
		{
			m_bFastFwdEnabled = value;
		}
	}

	public bool FastFwdActive
	{
		get
		{
			return m_bFastFwdActive;
		}
		set
		{
			m_bFastFwdActive = value;
		}
	}

	public CinematicStrips(World world, Battle battle, TutorialElements elements, int nDepth)
	{
		m_battle = battle;
		m_relatedButtons = new RelatedButtons(battle.Game.Stylus, battle.Game.SoundPlayer);
		// Hooked into the battle's update event so this button group updates along with the
		// battle.
		battle.UpdateEvent += m_relatedButtons.Update;
		m_rectTopStrip = world.Rectangles.Create();
		m_rectTopStrip.Width = Stage.ScreenWidth;
		m_rectTopStrip.Height = (float)Stage.ScreenHeight * Global.Consts.Tutorial.CinematicStrips.StripToScreenHeightRatio;
		m_rectTopStrip.Colour = Color.black;
		m_rectTopStrip.Alpha = Alpha;
		m_rectTopStrip.Depth = nDepth;
		m_rectBottomStrip = world.Rectangles.Create();
		m_rectBottomStrip.Width = Stage.ScreenWidth;
		m_rectBottomStrip.Height = (float)Stage.ScreenHeight * Global.Consts.Tutorial.CinematicStrips.StripToScreenHeightRatio;
		m_rectBottomStrip.Colour = Color.black;
		m_rectBottomStrip.Alpha = Alpha;
		m_rectBottomStrip.Depth = nDepth;
		Sprite2D spriteSkip = world.Sprites.Create();
		spriteSkip.Texture = elements.m_texSkip;
		spriteSkip.ResizeToTextureFixNoStretch();
		spriteSkip.Depth = nDepth + 1;
		spriteSkip.Alpha = Alpha;
		m_btnSkip = ButtonFactory.CreateMainMenuButton(spriteSkip);
		m_btnSkip.OnClickEvent += OnSkipButtonClick;
		// The skip button is registered with the battle's own RelatedButtons, not with
		// m_relatedButtons.
		m_battle.RelatedButtons.Add(m_btnSkip);
		m_progressBar = new ProgressBar(world, m_battle.Game.SharedState.Texts, m_battle.CommonElements.FontSmall, nDepth);
	}

	protected void OnSkipButtonClick(object sender, EventArgs e)
	{
		// The pause toggle only fires while the strips are visible; the battle's button group is
		// reset in either case.
		if (Visible)
		{
			m_battle.GUI.TogglePauseButton();
		}
		m_battle.RelatedButtons.Reset();
	}

	protected void OnFastFwdButtonClick(object sender, EventArgs e)
	{
		m_bFastFwdActive = !m_bFastFwdActive;
		m_battle.RelatedButtons.Reset();
	}

	/// <summary>
	/// Sets the multiplier to FastFwdTimeMult when fast forward is enabled and it is still 1, or
	/// back to 1 when disabled; repeated calls change nothing once it is set.
	/// </summary>
	protected void FastFwdAction()
	{
		if (m_bFastFwdEnabled)
		{
			if (m_battle.DebugTimeMult == 1f)
			{
				m_battle.SetDebugTimeMult(Global.Consts.Tutorial.FastFwdTimeMult);
			}
		}
		else if (m_battle.DebugTimeMult != 1f)
		{
			m_battle.SetDebugTimeMult(1f);
		}
	}

	public void Update(FixedPoint fDeltaTime)
	{
		// Taps are tracked only at normal speed, so no double tap is read while the battle is sped
		// up, and they are ignored while the story window is shown.
		if (m_battle.DebugTimeMult == 1f)
		{
			if (m_battle.Game.Stylus.IsDown && !m_battle.Tutorial.StoryManager.Visible)
			{
				m_bClickedOnScreen = true;
				// Shifts the last tap into the pre-last slot before storing the new one, keeping
				// the two most recently recorded taps.
				if (m_bFirstTap)
				{
					FixedPoint fTapTime = Time.realtimeSinceStartup;
					m_fPreLastTapGameTime = m_fLastTapGameTime;
					m_vPreLastTapScreenPos = m_vLastTapScreenPos;
					m_fLastTapGameTime = fTapTime;
					m_vLastTapScreenPos = new Vector2(m_battle.Game.Stylus.PosX, m_battle.Game.Stylus.PosY);
					m_bFirstTap = false;
				}
			}
			else if (m_bClickedOnScreen)
			{
				FixedPoint fNow = Time.realtimeSinceStartup;
				// On release, elapsed time and distance are measured from the pre-last tap, with
				// distance taken from the current stylus position; both must be under their limits
				// for a double tap.
				FixedPoint fTimeSinceTap = fNow - m_fPreLastTapGameTime;
				FixedPoint fTapDistance = (new Vector2(m_battle.Game.Stylus.PosX, m_battle.Game.Stylus.PosY) - m_vPreLastTapScreenPos).magnitude;
				if (fTapDistance < Global.Consts.UI.DoubleTap.ActivationDistance * Stage.FixNoStretch && fTimeSinceTap < Global.Consts.Battle.Camera.TimeBetweenTapsForReset)
				{
					FastFwdAction();
				}
				else
				{
					m_bFirstTap = true;
				}
				m_bClickedOnScreen = false;
			}
		}
		if (m_bVisible)
		{
			if (m_bFastFwdActive)
			{
				FastFwdAction();
			}
			// The phase moves toward its maximum over ShowDuration while visible and back toward
			// its minimum over HideDuration otherwise; it drives both strips.
			if (!m_stripShowPhase.IsAtMax())
			{
				m_stripShowPhase.Increment(fDeltaTime, Global.Consts.Tutorial.CinematicStrips.ShowDuration);
			}
		}
		else if (!m_stripShowPhase.IsAtMin())
		{
			m_stripShowPhase.Decrement(fDeltaTime, Global.Consts.Tutorial.CinematicStrips.HideDuration);
		}
		// When hidden, the top strip is centred half its height above the screen, so it lies fully
		// outside; when shown, its top edge meets the screen edge. For a 64-unit strip, phase 0.5
		// puts its centre at y = 0, half on screen.
		FixedPoint fTopHiddenY = (0f - m_rectTopStrip.Height) / 2f;
		FixedPoint fTopShownY = m_rectTopStrip.Height / 2f;
		m_rectTopStrip.CenterPos = new FixedVector2(Stage.ScreenWidth / 2, MathFixed.Lerp(fTopHiddenY, fTopShownY, m_stripShowPhase.Value));
		FixedPoint fBottomHiddenY = (float)Stage.ScreenHeight + m_rectBottomStrip.Height / 2f;
		FixedPoint fBottomShownY = (float)Stage.ScreenHeight - m_rectBottomStrip.Height / 2f;
		m_rectBottomStrip.CenterPos = new FixedVector2(Stage.ScreenWidth / 2, MathFixed.Lerp(fBottomHiddenY, fBottomShownY, m_stripShowPhase.Value));
		// The skip button's right edge sits 385 X-scaled units right of the top strip's centre.
		m_btnSkip.SetPositionForAllStates(m_rectTopStrip.CenterPos + new FixedVector2(385f * Stage.FixX - m_btnSkip.Entity.Width / 2f, 0f));
		// Alpha is reapplied every frame, so a change to the public Alpha field shows on the next
		// Update.
		m_btnSkip.SetAlphaForAllStates(Alpha);
		m_rectBottomStrip.Alpha = Alpha;
		m_rectTopStrip.Alpha = Alpha;
		// The ratio can pass 1; the CurrentPart setter clamps it to 0..1.
		m_progressBar.CurrentPart = m_battle.Tutorial.TechnicalTimePassed / Global.Consts.Tutorial.MechanicalTimeToComplete;
		m_progressBar.Update(m_rectTopStrip.CenterPos + new FixedVector2(284 * Stage.FixX, 0));
		m_progressBar.SetAlpha(Alpha);
	}
}
