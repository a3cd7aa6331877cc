// Stand-in for the Unity engine API (UnityEngine.Vector2 / Vector3): float vectors, computed for real.
using System;

namespace UnityEngine
{
	/// <summary> A 2D float vector (screen positions, texture coordinates). </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2( float x, float y )
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2( 0f, 0f ); } }

		public float magnitude { get { return (float)Math.Sqrt( x * x + y * y ); } }

		public static Vector2 operator +( Vector2 a, Vector2 b )
		{
			return new Vector2( a.x + b.x, a.y + b.y );
		}

		public static Vector2 operator -( Vector2 a, Vector2 b )
		{
			return new Vector2( a.x - b.x, a.y - b.y );
		}

		public static Vector2 operator /( Vector2 v, float f )
		{
			return new Vector2( v.x / f, v.y / f );
		}

		/// <summary>
		/// This compares exactly, unlike Unity, whose == also counts vectors that differ by a tiny
		/// amount as equal; Equals is exact in both.
		/// </summary>
		public static bool operator ==( Vector2 a, Vector2 b )
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=( Vector2 a, Vector2 b )
		{
			return !( a == b );
		}

		public override bool Equals( object o )
		{
			return o is Vector2 v && this == v;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine( x, y );
		}
	}

	/// <summary> A 3D float vector (positions, directions, scales). </summary>
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3( float x, float y, float z )
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3( 0f, 0f, 0f ); } }
		public static Vector3 one { get { return new Vector3( 1f, 1f, 1f ); } }

		public float magnitude { get { return (float)Math.Sqrt( x * x + y * y + z * z ); } }

		public Vector3 normalized
		{
			get
			{
				float f = magnitude;
				return f > 1e-5f ? this / f : zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static Vector3 Cross( Vector3 a, Vector3 b )
		{
			return new Vector3( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x );
		}

		public static Vector3 operator +( Vector3 a, Vector3 b )
		{
			return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );
		}

		public static Vector3 operator -( Vector3 a, Vector3 b )
		{
			return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z );
		}

		public static Vector3 operator *( Vector3 v, float f )
		{
			return new Vector3( v.x * f, v.y * f, v.z * f );
		}

		public static Vector3 operator *( float f, Vector3 v )
		{
			return v * f;
		}

		public static Vector3 operator /( Vector3 v, float f )
		{
			return new Vector3( v.x / f, v.y / f, v.z / f );
		}

		/// <summary>
		/// This compares exactly, unlike Unity, whose == also counts vectors that differ by a tiny
		/// amount as equal.
		/// </summary>
		public static bool operator ==( Vector3 a, Vector3 b )
		{
			return a.x == b.x && a.y == b.y && a.z == b.z;
		}

		public static bool operator !=( Vector3 a, Vector3 b )
		{
			return !( a == b );
		}

		public override bool Equals( object o )
		{
			return o is Vector3 v && this == v;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine( x, y, z );
		}
	}
}
