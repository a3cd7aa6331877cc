/*
 * Three-component vector of FixedPoint values for battle positions and directions. Every operator
 * works component by component and returns a new value. Magnitude takes its root through
 * MathFixed.Length, while SqrMagnitude skips the root and suits distance comparisons. Vector3
 * converts in implicitly, but converting back to Vector3 leaves fixed point and takes an explicit
 * cast.
 */
using UnityEngine;

/// <summary>
/// Vector3 with FixedPoint components, for deterministic positions and directions in battle.
/// </summary>
public struct FixedVector3
{
	public FixedPoint x;
	public FixedPoint y;
	public FixedPoint z;

	public static readonly FixedVector3 zero = new FixedVector3( 0, 0, 0 );

	public FixedVector3( FixedPoint fX, FixedPoint fY, FixedPoint fZ )
	{
		x = fX;
		y = fY;
		z = fZ;
	}

	public FixedPoint Magnitude()
	{
		return MathFixed.Length( x, y, z );
	}

	public FixedPoint SqrMagnitude()
	{
		return x * x + y * y + z * z;
	}

	/// <summary>
	/// Scales to length 1; a zero vector stays zero, as in Vector3.Normalize.
	/// </summary>
	public void Normalize()
	{
		FixedPoint fMagnitude = Magnitude();
		this = ( fMagnitude != 0 ) ? this / fMagnitude : zero;
	}

	public FixedVector3 normalized
	{
		get
		{
			// Normalizes a copy, so the vector the property is read from is left unchanged.
			FixedVector3 v = this;
			v.Normalize();
			return v;
		}
	}

	/// <summary>
	/// Cross((1,0,0), (0,1,0)) gives (0,0,1); swapping the two operands negates the result.
	/// </summary>
	public static FixedVector3 Cross( FixedVector3 a, FixedVector3 b )
	{
		return new FixedVector3( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x );
	}

	/// <summary>
	/// As Vector3.Lerp, t is clamped to 0..1.
	/// </summary>
	public static FixedVector3 Lerp( FixedVector3 a, FixedVector3 b, FixedPoint t )
	{
		// Lerp(a, b, 0.5) is the midpoint; a t of 2 is clamped to 1 and gives b.
		return a + ( b - a ) * MathFixed.Clamp01( t );
	}

	public Vector3 ToVector3()
	{
		return new Vector3( x.ToFloat(), y.ToFloat(), z.ToFloat() );
	}

	public static FixedVector3 operator +( FixedVector3 a, FixedVector3 b )
	{
		return new FixedVector3( a.x + b.x, a.y + b.y, a.z + b.z );
	}

	public static FixedVector3 operator -( FixedVector3 a, FixedVector3 b )
	{
		return new FixedVector3( a.x - b.x, a.y - b.y, a.z - b.z );
	}

	public static FixedVector3 operator *( FixedVector3 v, FixedPoint f )
	{
		return new FixedVector3( v.x * f, v.y * f, v.z * f );
	}

	/// <summary>
	/// Lets the scalar come first, as in 2 * v; it defers to the operator above.
	/// </summary>
	public static FixedVector3 operator *( FixedPoint f, FixedVector3 v )
	{
		return v * f;
	}

	public static FixedVector3 operator /( FixedVector3 v, FixedPoint f )
	{
		return new FixedVector3( v.x / f, v.y / f, v.z / f );
	}

	public static bool operator ==( FixedVector3 a, FixedVector3 b )
	{
		return a.x == b.x && a.y == b.y && a.z == b.z;
	}

	public static bool operator !=( FixedVector3 a, FixedVector3 b )
	{
		return !( a == b );
	}

	public static implicit operator FixedVector3( Vector3 v )
	{
		return new FixedVector3( v.x, v.y, v.z );
	}

	public static explicit operator Vector3( FixedVector3 v )
	{
		return v.ToVector3();
	}
}
