using UnityEngine;

public struct FixedPoint
{
	/// <summary>
	/// Raw value = real value × 4096, so 1.5 is stored as 6144; the real range is about −524288 to
	/// just under 524288.
	/// </summary>
	public int              m_nRawValue;
	
	public static readonly int SHIFT_AMOUNT = 12;
	public static readonly int HALF_SHIFT_AMOUNT = SHIFT_AMOUNT / 2;
	public static readonly int ONE = 1 << SHIFT_AMOUNT;
	public static readonly int ALMOST_ONE = ( 1 << SHIFT_AMOUNT ) - 1;
	public static readonly int HALF = 1 << ( SHIFT_AMOUNT - 1 );
	public static readonly float TO_FLOAT_MULT = 1.0f / ONE;
	public static readonly double TO_DOUBLE_MULT = 1.0 / ONE;
	/// <summary>
	/// Static readonly fields are initialized in declaration order, so these must stay below
	/// SHIFT_AMOUNT, ONE and HALF; placed above them, they would be built from unset zeros.
	/// </summary>
	public static readonly FixedPoint Zero    = new FixedPoint( 0,      true );
	public static readonly FixedPoint One     = new FixedPoint( ONE,    true );
	public static readonly FixedPoint Half    = new FixedPoint( HALF,   true );
	public static readonly FixedPoint Two     = new FixedPoint( 2 );
	public static readonly FixedPoint Epsilon = new FixedPoint( 1,      true );
	public static readonly FixedPoint MaxValue  = new FixedPoint( 2147483647, true );
	public static readonly FixedPoint MinValue  = new FixedPoint( -2147483648, true );

	public FixedPoint( int nInt )
	{
		// Shifts the whole number into the integer bits; only integers from −524288 to 524287 fit.
		m_nRawValue = nInt << SHIFT_AMOUNT;
	}
	
	public FixedPoint( int nInt, bool bIntIsRaw )
	{
		m_nRawValue = ( !bIntIsRaw ) ? ( nInt << SHIFT_AMOUNT ) : nInt;
	}
	
	public FixedPoint( FixedPoint other )
	{
		m_nRawValue = other.m_nRawValue;
	}
	
	public FixedPoint( float fFloat )
	{
		// Rounds to the nearest 1/4096: 0.1f × 4096 = 409.6 is stored as 410, which reads back as
		// about 0.10010.
		m_nRawValue = Mathf.RoundToInt( fFloat * ONE );
	}
	
	public FixedPoint( double dDouble )
	{
		// The value is narrowed to float before scaling, so a double gives no more precision here
		// than a float would.
		m_nRawValue = Mathf.RoundToInt( (float)dDouble * ONE );
	}

	public int ToInt()
	{
		// The arithmetic shift floors toward negative infinity: 2.75 gives 2, but −1.5 (raw −6144)
		// gives −2.
		return m_nRawValue >> SHIFT_AMOUNT;
	}
	
	/// <summary>
	/// Rounds to the nearest integer, halves to the even one as Mathf.RoundToInt does: 2.5 gives 2.
	/// </summary>
	public int RoundToInt()
	{
		int nInt = m_nRawValue >> SHIFT_AMOUNT;
		// The mask yields the fraction above the floored integer, always 0 to 4095, even for
		// negatives: −2.5 is raw −10240, so nInt is −3 and nFraction is 2048 = HALF, and odd −3
		// rounds up to −2.
		int nFraction = m_nRawValue & ALMOST_ONE;
		return ( nFraction > HALF || ( nFraction == HALF && ( nInt & 1 ) != 0 ) ) ? nInt + 1 : nInt;
	}
	
	public static FixedPoint FromFloat( float fFloat )
	{
		return new FixedPoint( fFloat );
	}
	
	public float ToFloat()
	{
		return m_nRawValue * TO_FLOAT_MULT;
	}
	
	public double ToDouble()
	{
		return m_nRawValue * TO_DOUBLE_MULT;
	}

	public override bool Equals( object obj )
	{
		if( obj is FixedPoint )
		{
			return ((FixedPoint)obj).m_nRawValue == m_nRawValue;
		}
		
		return false;
	}

	public override int GetHashCode()
	{
		return m_nRawValue.GetHashCode();
	}

	public override string ToString()
	{
		// Prints four decimals in the current culture; Epsilon shows as 0.0002.
		return ToDouble().ToString( "0.0000" );
	}

	public string ToString( string strFormat )
	{
		return ToDouble().ToString( strFormat );
	}

	public static FixedPoint Parse( string strNumber )
	{
		float fRealValue = float.Parse( strNumber );
		return new FixedPoint( fRealValue );
	}

	public static bool TryParse( string strNumber, out FixedPoint onNumber )
	{
		float fRealValue;
		bool bParseSuccessful = float.TryParse( strNumber, out fRealValue );
		// On failure float.TryParse leaves 0, so onNumber becomes Zero while false is returned.
		onNumber = new FixedPoint( fRealValue );
		return bParseSuccessful;
	}
	
	public static explicit operator double( FixedPoint nFixedNumber )
	{
		return nFixedNumber.ToDouble();
	}
	
	public static implicit operator FixedPoint( double nDouble )
	{
		return new FixedPoint( nDouble );
	}
	
	public static explicit operator float( FixedPoint nFixedNumber )
	{
		return nFixedNumber.ToFloat();
	}
	
	public static implicit operator FixedPoint( float fFloat )
	{
		return new FixedPoint( fFloat );
	}

	public static explicit operator int(FixedPoint nFixedNumber)
	{
		return nFixedNumber.ToInt();
	}
	
	public static implicit operator FixedPoint(int nInt)
	{
		return new FixedPoint( nInt );
	}

	//Multiplication
	public static FixedPoint operator *( FixedPoint a, FixedPoint b )
	{
		// The 64-bit product carries 24 fractional bits, and shifting right by 12 returns it to
		// the stored scale: 1.5 × 2 is 6144 × 8192 = 50331648, which shifts to 12288, i.e. 3.0.
		long lProduct = (long)a.m_nRawValue * (long)b.m_nRawValue;
		int z = (int)( lProduct >> SHIFT_AMOUNT );
		a.m_nRawValue = z;
		return a;
	}
		
	//Division
	public static FixedPoint operator /( FixedPoint a, FixedPoint b )
	{
		// The dividend is pre-shifted in 64 bits so the quotient keeps 12 fractional bits: (12288
		// << 12) / 8192 = 6144, i.e. 3 / 2 = 1.5. Long division truncates toward zero, and a zero
		// divisor throws DivideByZeroException.
		long lShifted = (long)a.m_nRawValue << SHIFT_AMOUNT;
		long z = lShifted / (long)b.m_nRawValue;
		int w = (int)z;
		a.m_nRawValue = w;
		return a;
	}

	//Addition
	public static FixedPoint operator +( FixedPoint a, FixedPoint b )
	{
		a.m_nRawValue = a.m_nRawValue + b.m_nRawValue;
		return a;
	}
	
	//Subtraction
	public static FixedPoint operator -( FixedPoint a, FixedPoint b )
	{
		a.m_nRawValue = a.m_nRawValue - b.m_nRawValue;
		return a;
	}

	//Negation
	public static FixedPoint operator -( FixedPoint nNumber )
	{
		nNumber.m_nRawValue = -nNumber.m_nRawValue;
		return nNumber;
	}

	//Decrement
	public static FixedPoint operator --( FixedPoint nNumber )
	{
		// Steps by one whole unit, raw 4096, and keeps the fraction.
		nNumber.m_nRawValue = nNumber.m_nRawValue - ONE;
		return nNumber;
	}

	//Identity
	public static FixedPoint operator +( FixedPoint nNumber )
	{
		return nNumber;
	}

	//Increment
	public static FixedPoint operator ++( FixedPoint nNumber )
	{
		nNumber.m_nRawValue = nNumber.m_nRawValue + ONE;
		return nNumber;
	}
	
	//Equality
	public static bool operator ==( FixedPoint a, FixedPoint b )
	{
		// Both operands share one scale, so comparing raw ints orders and equates the real values
		// exactly.
		return a.m_nRawValue == b.m_nRawValue;
	}

	//Inequality
	public static bool operator !=( FixedPoint a, FixedPoint b )
	{
		return a.m_nRawValue != b.m_nRawValue;
	}
	
	//Less Than or Equal
	public static bool operator <=( FixedPoint a, FixedPoint b )
	{
		return a.m_nRawValue <= b.m_nRawValue;
	}

	//Greater Than or Equal
	public static bool operator >=( FixedPoint a, FixedPoint b )
	{
		return a.m_nRawValue >= b.m_nRawValue;
	}
	
	//Less Than
	public static bool operator <( FixedPoint a, FixedPoint b )
	{
		return a.m_nRawValue < b.m_nRawValue;
	}

	//Greater Than
	public static bool operator >( FixedPoint a, FixedPoint b )
	{
		return a.m_nRawValue > b.m_nRawValue;
	}
}

/// <summary>
/// Lets double literals be written as FixedPoint, e.g. 0.06.ToFixed().
/// </summary>
public static class FixedPointExtensions
{
	/// <summary>
	/// Goes through the double constructor: 0.06 × 4096 = 245.76 rounds to raw 246, about 0.060059.
	/// </summary>
	public static FixedPoint ToFixed( this double dDouble )
	{
		return new FixedPoint( dDouble );
	}
}
