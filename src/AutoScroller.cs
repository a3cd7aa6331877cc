/*
 * Keeps a clamped 2D scroll position plus a momentum vector. ApplyScrollOffset moves the position
 * directly and blends that move into the momentum. AutoScroll then keeps moving by the momentum in
 * fixed time steps while damping it, and subclasses supply the bounds.
 */
using UnityEngine;

public abstract class AutoScroller
{
	protected abstract FixedPoint MinXValue { get; }
	protected abstract FixedPoint MaxXValue { get; }
	protected abstract FixedPoint MinYValue { get; }
	protected abstract FixedPoint MaxYValue { get; }

	/// <summary>
	/// Unspent frame time is carried over to the next call, so every step has the same fixed
	/// length.
	/// </summary>
	private FixedPoint m_fFixedUpdateTimeLeft;
	private FixedVector2 m_vAutoScrollVector;

	public FixedVector2 ScrollPos { get; set; }

	public enum EAutoScrollSpeed
	{
		None,
		Slow,
		Fast,
	}

	protected void SetScrollPosWithClamping(FixedVector2 vPos, FixedVector2 vOffset)
	{
		ScrollPos = ClampScrollPos(vPos, vOffset);
	}

	private FixedVector2 ClampScrollPos(FixedVector2 vPos, FixedVector2 vOffset)
	{
		FixedVector2 v = vPos + vOffset;
		FixedPoint x = MathFixed.Clamp(v.x, MinXValue, MaxXValue);
		FixedPoint y = MathFixed.Clamp(v.y, MinYValue, MaxYValue);
		return new FixedVector2(x, y);
	}

	public void AutoScroll(FixedPoint fDeltaTime, EAutoScrollSpeed eSpeed)
	{
		if (eSpeed == EAutoScrollSpeed.None)
			return;

		FixedPoint fFixedUpdateStep = Global.Consts.Battle.Physics.FixedUpdateStep.Default;
		m_fFixedUpdateTimeLeft += fDeltaTime;

		while (m_fFixedUpdateTimeLeft >= fFixedUpdateStep)
		{
			SetScrollPosWithClamping(ScrollPos, m_vAutoScrollVector * fFixedUpdateStep);

			FixedPoint fSpeedFactor = (FixedPoint)(eSpeed == EAutoScrollSpeed.Fast ? 10000.0f : 500.0f);
			// Damping grows with speed: at a magnitude of 500, Slow multiplies the momentum by
			// 0.97/2 = 0.485 and Fast by 0.97/1.05, about 0.92, so Fast glides further.
			m_vAutoScrollVector *= (FixedPoint)0.97f / ((FixedPoint)1f + m_vAutoScrollVector.Magnitude() / fSpeedFactor);

			m_fFixedUpdateTimeLeft -= fFixedUpdateStep;
		}
	}

	public void ApplyScrollOffset(FixedPoint fDeltaTime, FixedVector2 vOffset)
	{
		SetScrollPosWithClamping(ScrollPos, vOffset);

		// A zero delta time is skipped to avoid dividing by it; otherwise the momentum becomes 60%
		// of the old value plus 40% of this move's velocity.
		if (fDeltaTime > (FixedPoint)0f)
			m_vAutoScrollVector = m_vAutoScrollVector * (FixedPoint)0.6f + (vOffset / fDeltaTime) * (FixedPoint)0.4f;
	}

	public FixedVector2 GetScrollPosFix()
	{
		return new FixedVector2(ScrollPos.x * Stage.FixX, ScrollPos.y * Stage.FixY);
	}

	public void Reset()
	{
		m_fFixedUpdateTimeLeft = (FixedPoint)0;
		m_vAutoScrollVector = FixedVector2.zero;
		ScrollPos = FixedVector2.zero;
	}
}
