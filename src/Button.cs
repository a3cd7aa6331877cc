/*
 * Models a button as an Entity2D plus one ButtonState per stable state, each holding values such
 * as position, alpha and scale, along with a transition state and a Phase. The code driving the
 * button sets TransitionState and Phase, then calls UpdateSurface. UpdateSurface takes either a
 * single stable state or a blend of two, weighted by the phase through that transition's easing
 * formula, and applies it to the entity. IsPointWithinArea tests hits using the entity's screen
 * area, the sprite's alpha or an enlarged box. RaiseOnClickEvent reports clicks.
 */
using System;
using UnityEngine;

public class Button
{
	public event EventHandler OnClickEvent;

	/// <summary>
	/// Maps a transition's phase to a blend weight in GetEffectFromFormula; MAX counts the entries.
	/// </summary>
	public enum ETransitionFormula
	{
		Set,
		Linear,
		Square,
		InvSquare,
		MAX
	}

	/// <summary>
	/// Each transitional value is shown in UpdateSurface as a blend of two EStableState entries,
	/// while each stable value shows one entry. MAX sizes the formula array.
	/// </summary>
	public enum ETransitionState
	{
		Initial,
		Appearing,
		Normal,
		Fading,
		FadedOut,
		Vanishing,
		Vanished,
		GoingDown,
		Selected,
		Finalizing,
		Done,
		MAX
	}

	public enum EStableState
	{
		Initial,
		Normal,
		FadedOut,
		Vanished,
		Selected,
		Done,
		MAX
	}

	public Button(Entity2D entity)
	{
		this.Entity = entity;

		// Every stable state starts as its own ButtonState, so State never returns null.
		for (int i = 0; i < (int)EStableState.MAX; ++i)
		{
			m_allButtonStates[i] = new ButtonState();
		}

		// Appearing eases with InvSquare, the four other transitions are linear, and stable
		// entries use Set, meaning full weight.
		m_allTransitionFormulas[(int)ETransitionState.Initial] = ETransitionFormula.Set;
		m_allTransitionFormulas[(int)ETransitionState.Appearing] = ETransitionFormula.InvSquare;
		m_allTransitionFormulas[(int)ETransitionState.Normal] = ETransitionFormula.Set;
		m_allTransitionFormulas[(int)ETransitionState.Fading] = ETransitionFormula.Linear;
		m_allTransitionFormulas[(int)ETransitionState.FadedOut] = ETransitionFormula.Set;
		m_allTransitionFormulas[(int)ETransitionState.Vanishing] = ETransitionFormula.Linear;
		m_allTransitionFormulas[(int)ETransitionState.Vanished] = ETransitionFormula.Set;
		m_allTransitionFormulas[(int)ETransitionState.GoingDown] = ETransitionFormula.Linear;
		m_allTransitionFormulas[(int)ETransitionState.Selected] = ETransitionFormula.Set;
		m_allTransitionFormulas[(int)ETransitionState.Finalizing] = ETransitionFormula.Linear;
		m_allTransitionFormulas[(int)ETransitionState.Done] = ETransitionFormula.Set;
	}

	public Entity2D Entity { get; set; }

	public ButtonState State(EStableState eState)
	{
		return m_allButtonStates[(int)eState];
	}

	protected ButtonState[] m_allButtonStates = new ButtonState[(int)EStableState.MAX];

	public ETransitionFormula[] AllTransitionFormulas
	{
		get
		{
			return m_allTransitionFormulas;
		}
		set
		{
			// A replacement array needs at least ETransitionState.MAX entries, because
			// UpdateSurface indexes it by transition state.
			m_allTransitionFormulas = value;
		}
	}
	protected ETransitionFormula[] m_allTransitionFormulas = new ETransitionFormula[(int)ETransitionState.MAX];

	public ETransitionState TransitionState
	{
		get
		{
			return m_eTransitionState;
		}
		set
		{
			m_eTransitionState = value;
		}
	}
	private ETransitionState m_eTransitionState;

	public Phase Phase
	{
		get
		{
			return m_phase;
		}
		set
		{
			// Copies only the value into the owned Phase, so the assigned Phase object is not
			// kept.
			m_phase.Value = value.Value;
		}
	}
	private readonly Phase m_phase = new Phase();

	public FixedPoint DelayBeforeAppearing
	{
		get
		{
			return m_fDelayBeforeAppearing;
		}
		set
		{
			m_fDelayBeforeAppearing = value;
		}
	}
	protected FixedPoint m_fDelayBeforeAppearing = (FixedPoint)0;

	public bool CheckAlpha { get; set; }
	public FixedPoint FloatValue { get; set; }
	public AudioClip ClickSound { get; set; }

	public void RaiseOnClickEvent()
	{
		// The event args wrap this button as RelatedButtons.ButtonSelectedEventArgs.
		OnClickEvent.SafeRaise(this, new RelatedButtons.ButtonSelectedEventArgs(this));
	}

	public bool Active
	{
		get
		{
			return m_bActive;
		}
		set
		{
			m_bActive = value;
		}
	}
	protected bool m_bActive = true;

	public FixedPoint LargerSensitivityArea
	{
		get
		{
			return m_fLargerSensitivityArea;
		}
		set
		{
			m_fLargerSensitivityArea = value;
		}
	}
	/// <summary>
	/// Multiplier on the half-size in the box hit test, which is used when CheckAlpha is off.
	/// </summary>
	protected FixedPoint m_fLargerSensitivityArea = Global.Consts.UI.Button.LargerSensitiveAreaScale;

	/// <summary>
	/// Returns true if the point is close to the button
	/// </summary>
	public bool IsPointWithinArea(Vector2 vPos)
	{
		// Rounds the point to whole pixels before testing.
		return IsPointWithinArea(Mathf.RoundToInt(vPos.x),
								 Mathf.RoundToInt(vPos.y));
	}
	public bool IsPointWithinArea(int nPosX, int nPosY)
	{
		// Inactive buttons never hit, and a ScreenArea on the entity takes priority over both
		// other tests.
		if (!Active)
		{
			return false;
		}

		ScreenArea screenArea = Entity.ScreenArea;
		if (screenArea != null)
		{
			return screenArea.IsWithinArea(nPosX, nPosY);
		}

		if (CheckAlpha == true)
		{
			FixedPoint fWidth = Entity.Width * Entity.Scale / 2;
			FixedPoint fHeight = Entity.Height * Entity.Scale / 2;
			if (MathFixed.Abs(nPosX - Entity.CenterPos.x) <= fWidth)
			{
				if (MathFixed.Abs(nPosY - Entity.CenterPos.y) <= fHeight)
				{
					// Converts the point to texel coordinates: its offset from the left or top
					// edge is divided by Scale and then by FixX/FixY. The entity must be a
					// Sprite2D, because IsTransparent casts it.
					int nTexPosX = MathFixed.FloorToInt((nPosX - (Entity.CenterPos.x - fWidth)) / Entity.Scale / Stage.FixX);
					int nTexPosY = MathFixed.FloorToInt((nPosY - (Entity.CenterPos.y - fHeight)) / Entity.Scale / Stage.FixY);
					return !IsTransparent(nTexPosX,
										  nTexPosY);
				}
			}
			return false;
		}
		else
		{
			// Half-extent is Width * Scale * 0.5 * multiplier; for example, width 100, scale 1 and
			// multiplier 1.2 accept points within 60 of the centre horizontally.
			FixedPoint fScaledHalfSize = Entity.Scale * 0.5f * m_fLargerSensitivityArea;
			return (MathFixed.Abs(nPosX - Entity.CenterPos.x) <= Entity.Width * fScaledHalfSize) &&
				   (MathFixed.Abs(nPosY - Entity.CenterPos.y) <= Entity.Height * fScaledHalfSize);
		}
	}

	public void SetPositionForAllStates(FixedVector2 vPosition)
	{
		for (EStableState eState = EStableState.Initial; eState < EStableState.MAX; ++eState)
		{
			State(eState).Position = vPosition;
		}
	}
	public void SetAlphaForAllStates(FixedPoint fAlpha)
	{
		for (EStableState eState = EStableState.Initial; eState < EStableState.MAX; ++eState)
		{
			State(eState).Alpha = fAlpha;
		}
	}
	public void SetScaleForAllStates(FixedPoint fScale)
	{
		for (EStableState eState = EStableState.Initial; eState < EStableState.MAX; ++eState)
		{
			State(eState).Scale = fScale;
		}
	}
	public void MultScaleForAllStates(FixedPoint fMult)
	{
		for (EStableState eState = EStableState.Initial; eState < EStableState.MAX; ++eState)
		{
			State(eState).Scale *= fMult;
		}
	}

	public bool IsTransparent(int nTexPosX, int nTexPosY)
	{
		Sprite2D sprite = (Sprite2D)Entity;
		if (m_pixels == null)
		{
			// Mip 0's pixels are read on the first call and reused on every later call.
			m_pixels = sprite.Texture.Texture.GetPixels32(0);
		}

		// The row is flipped with Height - nTexPosY. Indices outside the array count as not
		// transparent, so they register as hits.
		int nIndex = (sprite.Texture.Height - nTexPosY) * sprite.Texture.Width + nTexPosX;
		if (nIndex >= m_pixels.Length || nIndex < 0)
		{
			return false;
		}

		Color32 color = m_pixels[nIndex];

		// Alpha is a byte from 0 to 255, so only alpha 0 passes this test.
		if (color.a < 0.5f)
		{
			return true;
		}

		return false;
	}
	private Color32[] m_pixels;

	protected FixedPoint GetEffectFromFormula(Phase phase, ETransitionFormula eFormula)
	{
		// For example, a phase value of 0.5 gives 0.5 with Linear, 0.25 with Square and 0.75 with
		// InvSquare. Set or any other formula returns Phase.MAX, the full target state.
		switch (eFormula)
		{
		case ETransitionFormula.Linear:
			return phase.Value;
		case ETransitionFormula.Square:
			return phase.Value * phase.Value;
		case ETransitionFormula.InvSquare:
			return 1 - (1 - phase.Value) * (1 - phase.Value);
		}

		return Phase.MAX;
	}
	protected ButtonState BlendState(EStableState eFromState, EStableState eToState, Phase phase, ETransitionFormula eFormula)
	{
		FixedPoint fFx = GetEffectFromFormula(phase, eFormula);
		return ButtonState.Blend(m_allButtonStates[(int)eFromState], m_allButtonStates[(int)eToState], fFx);
	}

	public void UpdateSurface()
	{
		ButtonState state;
		// Vanishing and Finalizing blend with m_phase.GetInvertedPhase() instead of m_phase. Any
		// unlisted value applies a fresh ButtonState.
		switch (m_eTransitionState)
		{
		case ETransitionState.Initial:
			state = State(EStableState.Initial);
			break;
		case ETransitionState.Appearing:
			state = BlendState(EStableState.Initial, EStableState.Normal, m_phase, m_allTransitionFormulas[(int)ETransitionState.Appearing]);
			break;
		case ETransitionState.Normal:
			state = State(EStableState.Normal);
			break;
		case ETransitionState.Fading:
			state = BlendState(EStableState.Normal, EStableState.FadedOut, m_phase, m_allTransitionFormulas[(int)ETransitionState.Fading]);
			break;
		case ETransitionState.FadedOut:
			state = State(EStableState.FadedOut);
			break;
		case ETransitionState.Vanishing:
			state = BlendState(EStableState.FadedOut, EStableState.Vanished, m_phase.GetInvertedPhase(), m_allTransitionFormulas[(int)ETransitionState.Vanishing]);
			break;
		case ETransitionState.Vanished:
			state = State(EStableState.Vanished);
			break;
		case ETransitionState.GoingDown:
			state = BlendState(EStableState.Normal, EStableState.Selected, m_phase, m_allTransitionFormulas[(int)ETransitionState.GoingDown]);
			break;
		case ETransitionState.Selected:
			state = State(EStableState.Selected);
			break;
		case ETransitionState.Finalizing:
			state = BlendState(EStableState.Selected, EStableState.Done, m_phase.GetInvertedPhase(), m_allTransitionFormulas[(int)ETransitionState.Finalizing]);
			break;
		case ETransitionState.Done:
			state = State(EStableState.Done);
			break;
		default:
			state = new ButtonState();
			break;
		}

		state.ApplyToEntity(Entity);
	}
}
