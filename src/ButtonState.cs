/*
 * Holds one target look of a button (fixed-point position, scale and alpha) and can blend two such
 * looks or write one onto an Entity2D. Blend produces the in-between look for a phase, and
 * ApplyToEntity copies it onto the entity's Scale, Alpha and CenterPos.
 */
using UnityEngine;

public class ButtonState
{
	public ButtonState()
	{
	}
	/// <summary>
	/// The Unity Vector2 is stored into the fixed-point position field through a conversion.
	/// </summary>
	public ButtonState(UnityEngine.Vector2 vPosition, FixedPoint fScale, FixedPoint fAlpha)
	{
		m_vPosition = vPosition;
		m_fScale = fScale;
		m_fAlpha = fAlpha;
	}

	public FixedVector2 Position{
		get{ return m_vPosition; }
		set{ m_vPosition = value; }
	}
	public FixedPoint PositionX{
		get{ return m_vPosition.x; }
		set{ m_vPosition.x = value; }
	}
	public FixedPoint PositionY{
		get{ return m_vPosition.y; }
		set{ m_vPosition.y = value; }
	}
	public FixedPoint Scale{
		get{ return m_fScale; }
		set{ m_fScale = value; }
	}
	public FixedPoint Alpha{
		get{ return m_fAlpha; }
		set{ m_fAlpha = value; }
	}

	protected FixedVector2 m_vPosition = FixedVector2.zero;
	/// <summary>
	/// The parameterless constructor leaves a state at position zero, with Entity2D's default scale
	/// and alpha.
	/// </summary>
	protected FixedPoint m_fScale = Entity2D.DEFAULT_NO_SCALE;
	protected FixedPoint m_fAlpha = Entity2D.DEFAULT_FULLY_VISIBLE;

	public static ButtonState Blend(ButtonState fromState, ButtonState toState, FixedPoint fPhase)
	{
		// At either end of the phase range, the input instance itself is returned, not a copy, so
		// changing the result changes that state.
		if(fPhase == Phase.MIN) return fromState;
		if(fPhase == Phase.MAX) return toState;
		var result = new ButtonState();
		result.Scale = MathFixed.Lerp(fromState.Scale, toState.Scale, fPhase);
		result.Alpha = MathFixed.Lerp(fromState.Alpha, toState.Alpha, fPhase);
		// Each component is interpolated on its own, so X and Y move independently of scale and
		// alpha.
		result.PositionX = MathFixed.Lerp(fromState.PositionX, toState.PositionX, fPhase);
		result.PositionY = MathFixed.Lerp(fromState.PositionY, toState.PositionY, fPhase);
		return result;
	}

	public void ApplyToEntity(Entity2D entity)
	{
		entity.Scale = m_fScale;
		entity.Alpha = m_fAlpha;
		entity.CenterPos = m_vPosition;
	}
}
