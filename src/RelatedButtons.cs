/*
 * Runs one stylus over a group of buttons so that only one can be pressed at a time. Update,
 * driven by the stage's update event, picks the pressed button, steps it through GoingDown,
 * Selected, Finalizing and Done as the press is held and released, and raises click and done
 * events. Meanwhile every other button mirrors the pressed one's phase (fading, vanishing), or
 * animates on its own from Initial through Appearing to Normal when nothing is pressed. The three
 * button references below are this shared state; Reset and Remove clear them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RelatedButtons
{
	protected Stylus m_stylus;
	/// <summary>
	/// Button held past the hold-to-select time; while set, Update keeps driving it without
	/// hit-testing.
	/// </summary>
	protected Button m_btnLastDown;
	/// <summary>
	/// Button whose click has been raised; SafeRaiseOnClickEvent refuses while this is set.
	/// </summary>
	protected Button m_btnDone;
	/// <summary>
	/// First button touched during the current press; sliding onto a different button does not
	/// press it.
	/// </summary>
	protected Button m_btnLastClick;
	/// <summary>
	/// Set when a press lands on no button or a press is abandoned; blocks new presses until the
	/// stylus lifts.
	/// </summary>
	protected bool m_bClickAndMiss;
	protected FixedPoint m_fInitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.Default;
	protected FixedPoint m_fGoingDownAnimTime = Global.Consts.UI.Button.GoingDownAnimTime.Default;
	protected FixedPoint m_fFinalizationAnimTime = Global.Consts.UI.Button.FinalizationAnimTime.Default;
	protected FixedPoint m_fNormalizationAnimTime = Global.Consts.UI.Button.NormalizationAnimTime.Default;
	protected FixedPoint m_fHoldDownToSelectTime = Global.Consts.UI.Button.HoldDownToSelectTime.Default;
	protected List<Button> m_allButtonsList = new List<Button>();
	protected bool m_bActive = true;
	protected AudioClip m_defaultClickSound;
	private readonly AudioSource m_audioSource;
	public class ButtonSelectedEventArgs : EventArgs
	{
		public ButtonSelectedEventArgs(Button button) { Button = button; }
		public Button Button { get; private set; }
	}
	public class ButtonDoneEventArgs : EventArgs
	{
		public ButtonDoneEventArgs(Button button) { Button = button; }
		public Button Button { get; private set; }
	}
	public event EventHandler OnClickEvent;
	public event EventHandler ButtonDoneEvent;
	public FixedPoint InitializationAnimTime { get { return m_fInitializationAnimTime; } set { m_fInitializationAnimTime = value; } }
	public FixedPoint GoingDownAnimTime { get { return m_fGoingDownAnimTime; } set { m_fGoingDownAnimTime = value; } }
	public FixedPoint FinalizationAnimTime { get { return m_fFinalizationAnimTime; } set { m_fFinalizationAnimTime = value; } }
	public FixedPoint NormalizationTime { get { return m_fNormalizationAnimTime; } set { m_fNormalizationAnimTime = value; } }
	public FixedPoint HoldDownToSelectTime { get { return m_fHoldDownToSelectTime; } set { m_fHoldDownToSelectTime = value; } }
	public List<Button> List { get { return m_allButtonsList; } set { m_allButtonsList = value; } }
	public bool ClickAndMiss { get { return m_bClickAndMiss; } set { m_bClickAndMiss = value; } }
	public bool Active { get { return m_bActive; } set { m_bActive = value; } }
	public AudioClip DefaultClickSound { get { return m_defaultClickSound; } set { m_defaultClickSound = value; } }

	public RelatedButtons(Stylus stylus, AudioSource audioSource)
	{
		m_stylus = stylus;
		m_audioSource = audioSource;
	}

	public void Add(Button button)
	{
	    m_allButtonsList.Add(button);
    }

	/// <summary>
	/// Also drops any state reference to the button so Update does not keep driving a removed one.
	/// </summary>
	public void Remove(Button button)
	{
		m_allButtonsList.Remove(button);
		if (m_btnLastDown == button) { m_btnLastDown = null; }
		if (m_btnDone == button) { m_btnDone = null; }
		if (m_btnLastClick == button) { m_btnLastClick = null; }
	}

	/// <summary>
	/// The last held button is left fully pressed in GoingDown; all others return to Normal at MIN.
	/// </summary>
	public void Reset()
	{
		foreach (Button button in m_allButtonsList)
		{
			if (button != m_btnLastDown)
			{
				button.Phase.Value = Phase.MIN;
				button.TransitionState = Button.ETransitionState.Normal;
			}
			else
			{
				button.Phase.Value = Phase.MAX;
				button.TransitionState = Button.ETransitionState.GoingDown;
			}
		}

		m_btnLastDown = null;
		m_btnDone = null;
		m_btnLastClick = null;
		m_bClickAndMiss = false;
	}

	/// <summary>
	/// Only clicks when no button is done and the target is idle in Normal.
	/// </summary>
	public void SafeRaiseOnClickEvent(Button selectedButton)
	{
		if (m_btnDone == null && selectedButton.TransitionState == Button.ETransitionState.Normal)
		{
			RaiseOnClickEvent(selectedButton);
		}
	}

	public void RaiseOnClickEvent(Button selectedButton)
	{
		m_btnDone = selectedButton;
		selectedButton.RaiseOnClickEvent();
		OnClickEvent.SafeRaise(this, new ButtonSelectedEventArgs(selectedButton));
	}

	private void RaiseOnButtonDoneEvent(Button doneButton)
	{
		ButtonDoneEvent.SafeRaise(this, new ButtonDoneEventArgs(doneButton));
	}

	/// <summary>
	/// First match in list order wins where buttons overlap; null if none.
	/// </summary>
	public Button FindButtonAtPoint(int nPosX, int nPosY)
	{
		foreach (Button button in m_allButtonsList)
		{
			if (button.IsPointWithinArea(nPosX, nPosY))
			{
				return button;
			}
		}

		return null;
	}

	/// <summary>
	/// A button's own sound overrides the default; with neither, nothing plays.
	/// </summary>
	protected void PlayOnClickSound(Button button)
	{
		if (button.ClickSound != null)
		{
			m_audioSource.PlayOneShot(button.ClickSound);
		}
		else if (DefaultClickSound != null)
		{
			m_audioSource.PlayOneShot(DefaultClickSound);
		}
	}

	public bool CloseToAnyButton(Vector2 vPosition)
	{
		foreach (Button button in m_allButtonsList)
		{
			if (button.IsPointWithinArea(vPosition))
			{
				return true;
			}
		}

		return false;
	}
	
	public void Update(object sender, EventArgs e)
	{
		var updateArgs = (Stage.UpdateEventArgs) e;
		FixedPoint fDeltaTime = updateArgs.DeltaTime;


		// Continues with the held button if there is one; otherwise a fresh hit test happens
		// below.
		Button btnDown = m_btnLastDown;
		bool bDown = m_stylus.IsDown && m_bActive && !m_bClickAndMiss;

		if (btnDown == null)
		{
			if (bDown)
			{
				Button btnClick = FindButtonAtPoint(m_stylus.PosX, m_stylus.PosY);
				if (btnClick != null)
				{
					// Initial and Appearing buttons are still animating in and cannot be pressed
					// yet.
					if (m_btnLastClick == null || m_btnLastClick == btnClick)
					{
						m_btnLastClick = btnClick;
						if (btnClick.TransitionState != Button.ETransitionState.Initial && btnClick.TransitionState != Button.ETransitionState.Appearing)
						{
							btnDown = btnClick;
						}
					}
				}

				if (btnClick == null)
				{
					m_bClickAndMiss = true;
				}
			}
		}

		// Lifting the stylus or deactivating ends the press, allowing a new press on any button.
		if (!m_stylus.IsDown || !m_bActive)
		{
			m_btnLastClick = null;
			m_bClickAndMiss = false;
		}

		if (btnDown != null)
		{
			// Sliding off the button counts as a release for the steps below.
			if (!btnDown.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY))
			{
				bDown = false;
				m_bClickAndMiss = false;
			}

			switch (btnDown.TransitionState)
			{
				case Button.ETransitionState.Done:
					break;
				case Button.ETransitionState.Normal:
				case Button.ETransitionState.Fading:
					btnDown.TransitionState = Button.ETransitionState.GoingDown;
					btnDown.Phase.Value = Phase.MIN;
					break;
				case Button.ETransitionState.GoingDown:
					// A click needs the release on the button and the hold time already reached,
					// which is what sets m_btnLastDown; a shorter tap or release elsewhere falls
					// to the next branch.
					if (!bDown && btnDown.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY) && m_btnLastDown != null)
					{
						btnDown.Phase.Value = Phase.MAX;
						btnDown.TransitionState = Button.ETransitionState.Finalizing;
						PlayOnClickSound(btnDown);
						RaiseOnClickEvent(btnDown);
						// Click handlers may remove the button, in which case it is no longer
						// touched this frame.
						if (!m_allButtonsList.Contains(btnDown)) { btnDown = null; }
					}
					else if (!bDown)
					{
						// Abandoned press: the button decays back to Normal, and click-and-miss
						// blocks re-pressing until the stylus lifts.
						m_btnLastDown = null;
						m_bClickAndMiss = true;
					}
					break;
				case Button.ETransitionState.Selected:
					// Moving off a Selected button drops it back to GoingDown, and it is
					// hit-tested again next frame.
					if (!btnDown.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY))
					{
						btnDown.TransitionState = Button.ETransitionState.GoingDown;
						m_btnLastDown = null;
					}
					else if (!bDown)
					{
						btnDown.TransitionState = Button.ETransitionState.Finalizing;
						PlayOnClickSound(btnDown);
						RaiseOnClickEvent(btnDown);
					}
					break;
				// Done then persists, with the others Vanished, until Reset or Remove clears
				// m_btnLastDown.
				case Button.ETransitionState.Finalizing:
					btnDown.Phase.Decrement(fDeltaTime, m_fFinalizationAnimTime);
					if (btnDown.Phase.IsAtMin())
					{
						btnDown.TransitionState = Button.ETransitionState.Done;
						m_btnDone = btnDown;
						RaiseOnButtonDoneEvent(btnDown);
					}
					break;
			}

			if (btnDown != null)
			{
				if (btnDown.TransitionState == Button.ETransitionState.GoingDown && !btnDown.Phase.IsAtMax())
				{
					if (bDown)
					{
						btnDown.Phase.Increment(fDeltaTime, m_fGoingDownAnimTime);
						// Phase times the going-down time is the elapsed hold; e.g. with a
						// going-down time of 0.2 and hold time of 0.1, the button becomes held at
						// phase 0.5.
						if(btnDown.Phase.Value * m_fGoingDownAnimTime >= m_fHoldDownToSelectTime)
						{
							m_btnLastDown = btnDown;
							if (btnDown.Phase.IsAtMax())
							{
								btnDown.TransitionState = Button.ETransitionState.Selected;
							}
						}
					}
				}

				btnDown.UpdateSurface();
			}
		}

		foreach (Button button in m_allButtonsList)
		{
			if (button != btnDown)
			{
				if (btnDown != null)
				{
					// While a button is active, the others copy its phase: Fading while it is
					// pressed, Vanishing while it finalizes, Vanished once it is done, FadedOut
					// for any other state.
					switch (btnDown.TransitionState)
					{
						case Button.ETransitionState.Normal:
						case Button.ETransitionState.Fading:
						case Button.ETransitionState.GoingDown:
							button.TransitionState = Button.ETransitionState.Fading;
							button.Phase.Value = btnDown.Phase.Value;
							break;
						case Button.ETransitionState.Finalizing:
							button.TransitionState = Button.ETransitionState.Vanishing;
							button.Phase.Value = btnDown.Phase.Value;
							break;
						case Button.ETransitionState.Done:
							button.TransitionState = Button.ETransitionState.Vanished;
							button.Phase.Value = Phase.MAX;
							break;
						default:
							button.TransitionState = Button.ETransitionState.FadedOut;
							button.Phase.Value = Phase.MAX;
							break;
					}
				}
				else
				{
					// With no active button, each one animates independently back toward Normal;
					// unlisted states snap straight to Normal.
					switch (button.TransitionState)
					{
						case Button.ETransitionState.Initial:
							//Helps buttons appear one after the other when coming from RightToLeft
							if (!button.Phase.IsAtMax() && button.DelayBeforeAppearing > (FixedPoint)0)
							{
								button.Phase.Increment(fDeltaTime, button.DelayBeforeAppearing);
							}
							else
							{
								button.TransitionState = Button.ETransitionState.Appearing;
								button.Phase.Value = Phase.MIN;
							}
							break;
						case Button.ETransitionState.Appearing:
							button.Phase.Increment(fDeltaTime, m_fInitializationAnimTime);
							if (button.Phase.IsAtMax())
							{
								button.TransitionState = Button.ETransitionState.Normal;
								button.Phase.Value = Phase.MIN;
							}
							break;
						case Button.ETransitionState.Finalizing:
							button.Phase.Decrement(fDeltaTime, m_fFinalizationAnimTime);
							if (button.Phase.IsAtMin())
							{
								button.TransitionState = Button.ETransitionState.Done;
							}
							break;
						case Button.ETransitionState.Fading:
						case Button.ETransitionState.GoingDown:
							button.Phase.Decrement(fDeltaTime, m_fNormalizationAnimTime);
							if (button.Phase.IsAtMin())
							{
								button.TransitionState = Button.ETransitionState.Normal;
							}
							break;
						default:
							button.TransitionState = Button.ETransitionState.Normal;
							break;
					}
				}

				button.UpdateSurface();
			}
		}
	}
}
