/// <summary>
/// A value from MIN (0) to MAX (1) that advances with time: by fDeltaTime / fDuration per step
/// (a duration of 1 when none is given), either held at the ends or cycled back from MAX to MIN.
/// A class, so that phases kept in readonly fields and lists advance in place.
/// </summary>
public class Phase
{
	public static readonly FixedPoint MIN = FixedPoint.Zero;
	public static readonly FixedPoint MAX = FixedPoint.One;

	public FixedPoint Value;

	public Phase()
	{
	}

	public Phase( FixedPoint fValue )
	{
		Value = fValue;
	}

	public FixedPoint InvValue { get { return MAX - Value; } }

	public bool IsAtMin()
	{
		return Value <= MIN;
	}

	public bool IsAtMax()
	{
		return Value >= MAX;
	}

	public void Increment( FixedPoint fDelta )
	{
		Value = MathFixed.Min( Value + fDelta, MAX );
	}

	public void Increment( FixedPoint fDeltaTime, FixedPoint fDuration )
	{
		Increment( fDeltaTime / fDuration );
	}

	public void Decrement( FixedPoint fDeltaTime, FixedPoint fDuration )
	{
		Value = MathFixed.Max( Value - fDeltaTime / fDuration, MIN );
	}

	/// <summary>
	/// Runs toward MAX over fIncDuration while bIncrement holds, else toward MIN over fDecDuration.
	/// </summary>
	public void IncrementOrDecrement( bool bIncrement, FixedPoint fDeltaTime, FixedPoint fIncDuration, FixedPoint fDecDuration )
	{
		if( bIncrement )
		{
			Increment( fDeltaTime, fIncDuration );
		}
		else
		{
			Decrement( fDeltaTime, fDecDuration );
		}
	}

	/// <summary>
	/// Advances and wraps past MAX back to MIN, keeping the overshoot; returns how many times it
	/// wrapped, e.g. 2 for a step of 2.25 cycles.
	/// </summary>
	public int GetIncrementCyclesCount( FixedPoint fDeltaTime, FixedPoint fDuration )
	{
		Value += fDeltaTime / fDuration;
		int nCycles = Value.ToInt();
		Value -= nCycles;
		return nCycles;
	}

	/// <summary>
	/// Returns true on the steps where the phase wrapped.
	/// </summary>
	public bool IncrementCycled( FixedPoint fDeltaTime, FixedPoint fDuration )
	{
		return GetIncrementCyclesCount( fDeltaTime, fDuration ) > 0;
	}

	public bool IncrementCycled( FixedPoint fDeltaTime )
	{
		return IncrementCycled( fDeltaTime, FixedPoint.One );
	}

	public Phase GetInvertedPhase()
	{
		return new Phase( InvValue );
	}

	public FixedPoint BlendFromTo( FixedPoint fFrom, FixedPoint fTo )
	{
		return fFrom + ( fTo - fFrom ) * Value;
	}

	public FixedVector2 BlendFromTo( FixedVector2 vFrom, FixedVector2 vTo )
	{
		return vFrom + ( vTo - vFrom ) * Value;
	}
}
