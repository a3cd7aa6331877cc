/*
 * Wraps a Text that shows an integer count. It can pulse the text's scale when the value rises and
 * flash its alpha while the value equals FlashValue. A value change updates the text at once, but
 * Update must run every frame to advance both animations.
 */
using System;

public class CountText
{
	protected Text	m_text;

	protected Phase m_flashPhase 		= new Phase(Phase.MIN);
	/// <summary>
	/// Because the zoom phase starts at MAX, no pulse plays until PlayZoomAnimation resets it to
	/// MIN.
	/// </summary>
	protected Phase	m_zoomPhase			= new Phase(Phase.MAX);

	protected bool	m_bZoomOnGreaterValue = false;

	/// <summary>
	/// Starting at Int32.MinValue makes any first real assignment count as a change.
	/// </summary>
	protected int 	m_nValue 			= Int32.MinValue;
	protected FixedPoint
					m_fMaxZoom			= Global.Consts.UI.CountText.MaxZoom.Default;
	protected FixedPoint
					m_fScale 			= 1.0f;

	protected int	m_nFlashValue 		= Int32.MinValue;

	public CountText(Battle match, int nDepth)
	{
		m_text = match.Game.World.Texts.Create();
		m_text.Font = match.CommonElements.FontResources;
		m_text.Colour = match.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.DefaultOrder : Global.Consts.UI.FontColour.DefaultChaos;
		m_text.Depth = nDepth;
		// Update(0) applies the initial scale and alpha without advancing either phase.
		Update(0f);
	}

	public Text Text
	{
		get { return m_text; }
	}

	public FixedPoint MaxZoom
	{
		set { m_fMaxZoom = value; }
		get { return m_fMaxZoom;  }
	}

	public FixedPoint Scale
	{
		// UpdateScale(0) applies the new base scale immediately without moving the zoom animation.
		set { m_fScale = value; UpdateScale(0); }
		get { return m_fScale; }
	}

	public bool ZoomOnGreaterValue
	{
		set { m_bZoomOnGreaterValue = value; }
		get { return m_bZoomOnGreaterValue;  }
	}

	public int FlashValue
	{
		set { m_nFlashValue = value; }
		get { return m_nFlashValue; }
	}
	
	public int Value
	{
		// Only a real change rewrites and resizes the text, and the zoom pulse plays only for an
		// increase while ZoomOnGreaterValue is set.
		set { if (m_nValue != value)
			  { if (value > m_nValue && m_bZoomOnGreaterValue)
					PlayZoomAnimation();

				m_nValue = value;
				m_text.Value = value.ToString();

				ResizeToFitValue();
			  }
			}

		get { return m_nValue; }
	}

	public void Disable()
	{
		// Any text starting with '-' counts as disabled here and in Enable, and that includes a
		// negative number.
		if (m_text.Value.Length == 0 || m_text.Value[0] != '-')
		{
			m_text.Value = "-";
			ResizeToFitValue();
		}
	}

	public void Enable()
	{
		if (m_text.Value.Length > 0 && m_text.Value[0] == '-')
		{
			m_text.Value = Value.ToString();
			ResizeToFitValue();
		}
	}

	public void ResizeToFitValue()
	{
		m_text.ResizeToFitTextFixNoStretch();
	}
	
	public void PlayZoomAnimation()
	{
		m_zoomPhase.Value = Phase.MIN;
	}
	
	public FixedVector2 CenterPos
	{
		set { m_text.CenterPos = value; }
	}
	
	protected void UpdateAlpha(FixedPoint fDeltaTime)
	{
		bool bFlash = (m_nFlashValue == m_nValue);
		
		if (bFlash)
		{
			m_flashPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Resources.MaxLimit.FlashDuration);
			
			// sin(π·phase) rises and falls once per cycle, so alpha pulses between FlashMinAlpha
			// and 1 every FlashDuration.
			FixedPoint fSin = MathFixed.Sin(m_flashPhase.Value * MathFixed.PI);
			m_text.Alpha = MathFixed.Lerp(Global.Consts.Battle.Resources.MaxLimit.FlashMinAlpha, 1.0f, fSin);
		}
		else
			m_text.Alpha = 1.0f;
	}

	protected void UpdateScale(FixedPoint fDeltaTime)
	{
		m_zoomPhase.Increment(fDeltaTime, Global.Consts.UI.CountText.ZoomAnimationDuration);
		// With the phase value at 0 or 1 the sine is 0 and the text keeps m_fScale; at 0.5 it
		// peaks at m_fScale × m_fMaxZoom.
		m_text.Scale = m_fScale * MathFixed.Lerp(1.0f, m_fMaxZoom, MathFixed.Sin(m_zoomPhase.Value * MathFixed.PI));
	}
	
	public void Update(FixedPoint fDeltaTime)
	{
		UpdateAlpha(fDeltaTime);
		UpdateScale(fDeltaTime);
	}
}
