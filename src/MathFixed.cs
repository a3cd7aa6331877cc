/// <summary>
/// Mathf for FixedPoint (angles in radians, as in Mathf). Everything is computed with integer
/// arithmetic only, so both players of a duel get bit-identical results on any machine. The
/// series work on longs with 28 fractional bits and round back to FixedPoint's 12.
/// </summary>
public static class MathFixed
{
	private const int PREC = 28;
	private const long ONE_P = 1L << PREC;
	private const long PI_P = 843314857;
	private const long HALF_PI_P = 421657428;
	private const long QUARTER_PI_P = 210828714;
	private const long TWO_PI_P = 1686629713;
	private const long TAN_PI_8_P = 111189606;
	private const long LN2_P = 186065279;

	public static readonly FixedPoint Zero    = FixedPoint.Zero;
	public static readonly FixedPoint Two     = new FixedPoint( 2 );
	public static readonly FixedPoint PI      = new FixedPoint( 12868, true );
	/// <summary>
	/// π/180 is raw 71 (0.01733), about 0.7% below the true value: the nearest step of 1/4096.
	/// </summary>
	public static readonly FixedPoint Deg2Rad = new FixedPoint( 71, true );
	public static readonly FixedPoint Rad2Deg = new FixedPoint( 234684, true );

	public static FixedPoint Abs( FixedPoint f )
	{
		return ( f.m_nRawValue < 0 ) ? -f : f;
	}

	public static FixedPoint Min( FixedPoint a, FixedPoint b )
	{
		return ( a < b ) ? a : b;
	}

	public static FixedPoint Max( FixedPoint a, FixedPoint b )
	{
		return ( a > b ) ? a : b;
	}

	public static FixedPoint Clamp( FixedPoint f, FixedPoint fMin, FixedPoint fMax )
	{
		return ( f < fMin ) ? fMin : ( ( f > fMax ) ? fMax : f );
	}

	public static FixedPoint Clamp01( FixedPoint f )
	{
		return Clamp( f, FixedPoint.Zero, FixedPoint.One );
	}

	/// <summary>
	/// As Mathf.Lerp, t is clamped to 0..1.
	/// </summary>
	public static FixedPoint Lerp( FixedPoint a, FixedPoint b, FixedPoint t )
	{
		return a + ( b - a ) * Clamp01( t );
	}

	/// <summary>
	/// Lerp in degrees along the shorter way round: from 350 to 10 passes 0, not 180.
	/// </summary>
	public static FixedPoint LerpAngle( FixedPoint a, FixedPoint b, FixedPoint t )
	{
		FixedPoint fDelta = Repeat( b - a, 360 );
		if( fDelta > 180 )
		{
			fDelta -= 360;
		}
		return a + fDelta * Clamp01( t );
	}

	/// <summary>
	/// Where f lies between a and b, clamped to 0..1; 0 when a equals b.
	/// </summary>
	public static FixedPoint InverseLerp( FixedPoint a, FixedPoint b, FixedPoint f )
	{
		return ( a != b ) ? Clamp01( ( f - a ) / ( b - a ) ) : FixedPoint.Zero;
	}

	/// <summary>
	/// Wraps f into 0..fLength, also for negative f: Repeat( -1, 360 ) is 359.
	/// </summary>
	public static FixedPoint Repeat( FixedPoint f, FixedPoint fLength )
	{
		int nRaw = f.m_nRawValue % fLength.m_nRawValue;
		return new FixedPoint( ( nRaw < 0 ) ? nRaw + fLength.m_nRawValue : nRaw, true );
	}

	public static int FloorToInt( FixedPoint f )
	{
		return f.ToInt();
	}

	public static int CeilToInt( FixedPoint f )
	{
		return ( f.m_nRawValue + FixedPoint.ALMOST_ONE ) >> FixedPoint.SHIFT_AMOUNT;
	}

	public static int RoundToInt( FixedPoint f )
	{
		return f.RoundToInt();
	}

	/// <summary>
	/// Zero for zero and below.
	/// </summary>
	public static FixedPoint Sqrt( FixedPoint f )
	{
		return ( f.m_nRawValue > 0 ) ? new FixedPoint( (int)SqrtRounded( (ulong)f.m_nRawValue << FixedPoint.SHIFT_AMOUNT ), true ) : FixedPoint.Zero;
	}

	/// <summary>
	/// Length of the vector (x, y, z), with the squares summed in 64 bits so that long vectors
	/// do not overflow.
	/// </summary>
	public static FixedPoint Length( FixedPoint fX, FixedPoint fY, FixedPoint fZ )
	{
		ulong uSum = (ulong)( (long)fX.m_nRawValue * fX.m_nRawValue ) + (ulong)( (long)fY.m_nRawValue * fY.m_nRawValue ) + (ulong)( (long)fZ.m_nRawValue * fZ.m_nRawValue );
		return new FixedPoint( (int)SqrtRounded( uSum ), true );
	}

	/// <summary>
	/// For a base above zero, 2^( fPower × log2 f ). A base of zero or below takes whole powers by
	/// repeated multiplication (a fractional power is rounded up, so 0^0.5 is 0).
	/// </summary>
	public static FixedPoint Pow( FixedPoint f, FixedPoint fPower )
	{
		if( f.m_nRawValue > 0 )
		{
			return Exp2( ( fPower.m_nRawValue * Log2( f.m_nRawValue ) ) >> FixedPoint.SHIFT_AMOUNT );
		}
		FixedPoint fResult = FixedPoint.One;
		for( int n = CeilToInt( fPower ); n > 0; n-- )
		{
			fResult *= f;
		}
		return fResult;
	}

	public static FixedPoint Sin( FixedPoint f )
	{
		return ToFixed( SinPrecise( (long)f.m_nRawValue << ( PREC - FixedPoint.SHIFT_AMOUNT ) ) );
	}

	public static FixedPoint Cos( FixedPoint f )
	{
		return ToFixed( SinPrecise( ( (long)f.m_nRawValue << ( PREC - FixedPoint.SHIFT_AMOUNT ) ) + HALF_PI_P ) );
	}

	/// <summary>
	/// At ±π/2 the cosine may be zero, and then the division throws.
	/// </summary>
	public static FixedPoint Tan( FixedPoint f )
	{
		long lAngle = (long)f.m_nRawValue << ( PREC - FixedPoint.SHIFT_AMOUNT );
		return new FixedPoint( (int)( ( SinPrecise( lAngle ) << FixedPoint.SHIFT_AMOUNT ) / SinPrecise( lAngle + HALF_PI_P ) ), true );
	}

	public static FixedPoint Atan( FixedPoint f )
	{
		return Atan2( f, FixedPoint.One );
	}

	/// <summary>
	/// The angle of (x, y) in -π..π, 0 for (0, 0), as Mathf.Atan2.
	/// </summary>
	public static FixedPoint Atan2( FixedPoint y, FixedPoint x )
	{
		long lY = ( y.m_nRawValue < 0 ) ? -(long)y.m_nRawValue : y.m_nRawValue;
		long lX = ( x.m_nRawValue < 0 ) ? -(long)x.m_nRawValue : x.m_nRawValue;
		if( lX == 0 && lY == 0 )
		{
			return FixedPoint.Zero;
		}
		// The series takes ratios up to 1; above 45 degrees atan(y/x) = π/2 - atan(x/y).
		long lAngle = ( lY <= lX ) ? AtanPrecise( ( lY << PREC ) / lX ) : HALF_PI_P - AtanPrecise( ( lX << PREC ) / lY );
		if( x.m_nRawValue < 0 )
		{
			lAngle = PI_P - lAngle;
		}
		return ToFixed( ( y.m_nRawValue < 0 ) ? -lAngle : lAngle );
	}

	private static FixedPoint ToFixed( long lValue )
	{
		return new FixedPoint( (int)( ( lValue + ( 1L << ( PREC - FixedPoint.SHIFT_AMOUNT - 1 ) ) ) >> ( PREC - FixedPoint.SHIFT_AMOUNT ) ), true );
	}

	/// <summary>
	/// Sine of an angle in 28-bit fixed point: folded into 0..π/2, then the Taylor series to x^11.
	/// </summary>
	private static long SinPrecise( long lAngle )
	{
		lAngle %= TWO_PI_P;
		if( lAngle < 0 )
		{
			lAngle += TWO_PI_P;
		}
		bool bNegative = lAngle >= PI_P;
		if( bNegative )
		{
			lAngle -= PI_P;
		}
		if( lAngle > HALF_PI_P )
		{
			lAngle = PI_P - lAngle;
		}
		long lSquare = ( lAngle * lAngle ) >> PREC;
		long lSum = ONE_P;
		for( int n = 11; n > 1; n -= 2 )
		{
			lSum = ONE_P - ( ( lSquare * lSum ) >> PREC ) / ( n * ( n - 1 ) );
		}
		lSum = ( lAngle * lSum ) >> PREC;
		return bNegative ? -lSum : lSum;
	}

	/// <summary>
	/// Arctangent of a ratio 0..1 in 28-bit fixed point. Above tan(π/8) it uses
	/// atan(r) = π/4 + atan((r - 1) / (r + 1)), so the series to r^15 gets |r| ≤ 0.415.
	/// </summary>
	private static long AtanPrecise( long lRatio )
	{
		long lOffset = 0;
		if( lRatio > TAN_PI_8_P )
		{
			lRatio = ( ( lRatio - ONE_P ) << PREC ) / ( lRatio + ONE_P );
			lOffset = QUARTER_PI_P;
		}
		long lSquare = ( lRatio * lRatio ) >> PREC;
		long lSum = ONE_P / 15;
		for( int n = 13; n > 0; n -= 2 )
		{
			lSum = ONE_P / n - ( ( lSquare * lSum ) >> PREC );
		}
		return lOffset + ( ( lRatio * lSum ) >> PREC );
	}

	/// <summary>
	/// log2 of a positive raw FixedPoint, in 28-bit fixed point: the whole part by shifting into
	/// 1..2, then one fraction bit per squaring.
	/// </summary>
	private static long Log2( int nRaw )
	{
		long lValue = (long)nRaw << ( PREC - FixedPoint.SHIFT_AMOUNT );
		long lLog = 0;
		while( lValue >= 2 * ONE_P )
		{
			lValue >>= 1;
			lLog += ONE_P;
		}
		while( lValue < ONE_P )
		{
			lValue <<= 1;
			lLog -= ONE_P;
		}
		for( long lBit = ONE_P >> 1; lBit > 0; lBit >>= 1 )
		{
			lValue = ( lValue * lValue ) >> PREC;
			if( lValue >= 2 * ONE_P )
			{
				lValue >>= 1;
				lLog += lBit;
			}
		}
		return lLog;
	}

	/// <summary>
	/// 2 to a 28-bit fixed-point power: the fraction by the series of e^(fraction × ln 2) to the
	/// 10th term, the whole part by shifting.
	/// </summary>
	private static FixedPoint Exp2( long lPower )
	{
		int nWhole = (int)( lPower >> PREC );
		long lExponent = ( ( lPower & ( ONE_P - 1 ) ) * LN2_P ) >> PREC;
		long lSum = ONE_P;
		for( int n = 10; n > 0; n-- )
		{
			lSum = ONE_P + ( ( lExponent * lSum ) >> PREC ) / n;
		}
		int nShift = PREC - FixedPoint.SHIFT_AMOUNT - nWhole;
		if( nShift > 31 )
		{
			return FixedPoint.Zero;
		}
		return new FixedPoint( (int)( ( nShift > 0 ) ? ( lSum + ( 1L << ( nShift - 1 ) ) ) >> nShift : lSum << -nShift ), true );
	}

	/// <summary>
	/// Integer square root, rounded to the nearest.
	/// </summary>
	private static ulong SqrtRounded( ulong uValue )
	{
		ulong uRoot = 0;
		ulong uBit = 1UL << 62;
		while( uBit > uValue )
		{
			uBit >>= 2;
		}
		while( uBit != 0 )
		{
			if( uValue >= uRoot + uBit )
			{
				uValue -= uRoot + uBit;
				uRoot = ( uRoot >> 1 ) + uBit;
			}
			else
			{
				uRoot >>= 1;
			}
			uBit >>= 2;
		}
		// uValue is now the remainder above uRoot², so the root is nearer to uRoot + 1 beyond it.
		return ( uValue > uRoot ) ? uRoot + 1 : uRoot;
	}
}
