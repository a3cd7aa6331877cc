/*
 * Checks the fixed-point helpers against System.Math, and Phase and MaskedInt against worked
 * values. Near converts a FixedPoint to double and allows two raw steps by default; Pow widens
 * this to 0.1% of the expected result.
 */
using System;
using Xunit;

public class FixedMathTests
{
	// One step of FixedPoint is 1/4096 ≈ 0.00024; results must be within two steps of System.Math.
	const double TOLERANCE = 2.0 / 4096;

	static void Near( double dExpected, FixedPoint fActual, double dTolerance = TOLERANCE )
	{
		Assert.InRange( fActual.ToDouble(), dExpected - dTolerance, dExpected + dTolerance );
	}

	[Fact]
	public void VectorsMeasureAndNormalise()
	{
		// 3-4-5 and 2-3-6-7 give whole magnitudes, so these results can be compared exactly.
		Assert.Equal( new FixedPoint( 5 ), new FixedVector2( 3, 4 ).Magnitude() );
		Assert.Equal( new FixedPoint( 7 ), new FixedVector3( 2, 3, 6 ).Magnitude() );
		// The squares are summed in 64 bits: 1000² would overflow FixedPoint.
		Assert.Equal( new FixedPoint( 1000 ), new FixedVector3( 0, 1000, 0 ).Magnitude() );

		FixedVector2 v = new FixedVector2( 3, -4 ).normalized;
		Near( 0.6, v.x );
		Near( -0.8, v.y );
		FixedVector3 vZero = FixedVector3.zero;
		// Normalising a zero vector must leave zero rather than divide by its zero length.
		vZero.Normalize();
		Assert.True( vZero == FixedVector3.zero );
	}

	[Fact]
	public void TrigonometryMatchesSystemMath()
	{
		for( FixedPoint f = -10; f < 10; f += 0.37f )
		{
			Near( Math.Sin( f.ToDouble() ), MathFixed.Sin( f ) );
			Near( Math.Cos( f.ToDouble() ), MathFixed.Cos( f ) );
			Near( Math.Atan( f.ToDouble() ), MathFixed.Atan( f ) );
			// Tan is only compared where |f| < 1.2, where tan stays below about 2.6; nearer to
			// pi/2 it grows too fast for an absolute tolerance.
			if( MathFixed.Abs( f ) < 1.2f )
			{
				Near( Math.Tan( f.ToDouble() ), MathFixed.Tan( f ) );
			}
			// x takes -3, -1.5, 0, 1.5 and 3, so Atan2 is checked in every quadrant and on the y
			// axis.
			for( FixedPoint x = -3; x <= 3; x += 1.5f )
			{
				Near( Math.Atan2( f.ToDouble(), x.ToDouble() ), MathFixed.Atan2( f, x ) );
			}
		}
		Assert.Equal( FixedPoint.Zero, MathFixed.Atan2( 0, 0 ) );
	}

	[Fact]
	public void SqrtAndPowMatchSystemMath()
	{
		foreach( FixedPoint f in new FixedPoint[] { 0.01f, 0.5f, 2, 3.7f, 1000, 500000 } )
		{
			Near( Math.Sqrt( f.ToDouble() ), MathFixed.Sqrt( f ) );
		}
		// A negative input gives zero, since a FixedPoint has no NaN.
		Assert.Equal( FixedPoint.Zero, MathFixed.Sqrt( -4 ) );

		// Pow to within 0.1% (two steps for small results).
		foreach( double[] a in new double[][] { new[] { 2, 10.0 }, new[] { 0.5, 2.5 }, new[] { 10, 0.5 }, new[] { 1.5, -2.0 }, new[] { 7, 1.75 }, new[] { 0.9, 30.0 } } )
		{
			double dExpected = Math.Pow( a[ 0 ], a[ 1 ] );
			// For example, 2^10 = 1024 may be off by up to 1.024, while 0.9^30 ≈ 0.042 falls back
			// to two raw steps.
			Near( dExpected, MathFixed.Pow( a[ 0 ], a[ 1 ] ), Math.Max( TOLERANCE, dExpected * 0.001 ) );
		}
		// A base of zero or below takes whole powers only.
		Assert.Equal( new FixedPoint( -8 ), MathFixed.Pow( -2, 3 ) );
		Assert.Equal( FixedPoint.Zero, MathFixed.Pow( 0, 0.5f ) );
	}

	[Fact]
	public void PhaseClampsOrCycles()
	{
		Phase phase = new Phase();
		// The asserts fit a phase from 0 to Phase.MAX = 1 with a step of the first argument
		// divided by the second: 3/2 clamps to MAX, then a decrease of 5/2 clamps to the minimum.
		phase.Increment( 3, 2 );
		Assert.True( phase.IsAtMax() );
		Assert.Equal( Phase.MAX, phase.Value );
		phase.IncrementOrDecrement( false, 5, 1, 2 );
		Assert.True( phase.IsAtMin() );

		Assert.False( phase.IncrementCycled( 0.75f ) );
		// 0.75 + 1/2 = 1.25 wraps once to 0.25. Then 0.25 + 2.5 = 2.75 counts two cycles and
		// leaves 0.75, which inverts to 0.25 and blends 10 to 30 as 10 + 0.75 × 20 = 25.
		Assert.True( phase.IncrementCycled( 1, 2 ) );
		Assert.Equal( new FixedPoint( 0.25f ), phase.Value );
		Assert.Equal( 2, phase.GetIncrementCyclesCount( 2.5f, 1 ) );
		Assert.Equal( new FixedPoint( 0.75f ), phase.Value );
		Assert.Equal( new FixedPoint( 0.25f ), phase.GetInvertedPhase().Value );
		Assert.Equal( new FixedPoint( 25 ), phase.BlendFromTo( 10, 30 ) );
	}

	[Fact]
	public void MaskedIntRoundTrips()
	{
		MaskedInt n = new MaskedInt();
		Assert.Equal( 0, n.Get() );
		n.Set( -42 );
		n.Inc( 50 );
		n.Dec( 3 );
		// -42 + 50 - 3 = 5, and a new MaskedInt reads 0.
		Assert.Equal( 5, n.Get() );
	}
}
