using UnityEngine;

/// <summary>
/// Vector2 with FixedPoint components, for deterministic gameplay and screen math.
/// </summary>
public struct FixedVector2
{
	public FixedPoint x;
	public FixedPoint y;

	public static readonly FixedVector2 zero = new FixedVector2( 0, 0 );

	public FixedVector2( FixedPoint fX, FixedPoint fY )
	{
		x = fX;
		y = fY;
	}

	public FixedPoint Magnitude()
	{
		return MathFixed.Length( x, y, 0 );
	}

	public FixedPoint SqrMagnitude()
	{
		return x * x + y * y;
	}

	/// <summary>
	/// Scales to length 1; a zero vector stays zero, as in Vector2.Normalize.
	/// </summary>
	public void Normalize()
	{
		FixedPoint fMagnitude = Magnitude();
		this = ( fMagnitude != 0 ) ? this / fMagnitude : zero;
	}

	public FixedVector2 normalized
	{
		get
		{
			FixedVector2 v = this;
			v.Normalize();
			return v;
		}
	}

	public static FixedPoint Dot( FixedVector2 a, FixedVector2 b )
	{
		return a.x * b.x + a.y * b.y;
	}

	/// <summary>
	/// As Vector2.Lerp, t is clamped to 0..1.
	/// </summary>
	public static FixedVector2 Lerp( FixedVector2 a, FixedVector2 b, FixedPoint t )
	{
		return a + ( b - a ) * MathFixed.Clamp01( t );
	}

	public Vector2 ToVector2()
	{
		return new Vector2( x.ToFloat(), y.ToFloat() );
	}

	public static FixedVector2 operator +( FixedVector2 a, FixedVector2 b )
	{
		return new FixedVector2( a.x + b.x, a.y + b.y );
	}

	public static FixedVector2 operator -( FixedVector2 a, FixedVector2 b )
	{
		return new FixedVector2( a.x - b.x, a.y - b.y );
	}

	public static FixedVector2 operator -( FixedVector2 v )
	{
		return new FixedVector2( -v.x, -v.y );
	}

	/// <summary>
	/// Component by component, as Vector2 * Vector2.
	/// </summary>
	public static FixedVector2 operator *( FixedVector2 a, FixedVector2 b )
	{
		return new FixedVector2( a.x * b.x, a.y * b.y );
	}

	public static FixedVector2 operator *( FixedVector2 v, FixedPoint f )
	{
		return new FixedVector2( v.x * f, v.y * f );
	}

	public static FixedVector2 operator /( FixedVector2 v, FixedPoint f )
	{
		return new FixedVector2( v.x / f, v.y / f );
	}

	public static bool operator ==( FixedVector2 a, FixedVector2 b )
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=( FixedVector2 a, FixedVector2 b )
	{
		return !( a == b );
	}

	public static implicit operator FixedVector2( Vector2 v )
	{
		return new FixedVector2( v.x, v.y );
	}

	/// <summary>
	/// Drops z, as the conversion from Vector3 to Vector2 does.
	/// </summary>
	public static implicit operator FixedVector2( Vector3 v )
	{
		return new FixedVector2( v.x, v.y );
	}

	/// <summary>
	/// Drops z: the ground position of a model.
	/// </summary>
	public static implicit operator FixedVector2( FixedVector3 v )
	{
		return new FixedVector2( v.x, v.y );
	}

	/// <summary>
	/// z becomes 0.
	/// </summary>
	public static explicit operator FixedVector3( FixedVector2 v )
	{
		return new FixedVector3( v.x, v.y, 0 );
	}

	public static explicit operator Vector2( FixedVector2 v )
	{
		return v.ToVector2();
	}
}
