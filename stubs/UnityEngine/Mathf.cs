// Stand-in for the Unity engine API (UnityEngine.Mathf): float math helpers, computed for real.
using System;

namespace UnityEngine
{
	/// <summary> Float maths as the engine defines it (Lerp and InverseLerp clamp their factor). </summary>
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static int RoundToInt( float f )
		{
			return (int)Math.Round( f );
		}

		public static int FloorToInt( float f )
		{
			return (int)Math.Floor( f );
		}

		public static int CeilToInt( float f )
		{
			return (int)Math.Ceiling( f );
		}

		public static float Pow( float f, float p )
		{
			return (float)Math.Pow( f, p );
		}

		public static float Sqrt( float f )
		{
			return (float)Math.Sqrt( f );
		}

		public static float Sin( float f )
		{
			return (float)Math.Sin( f );
		}

		public static float Cos( float f )
		{
			return (float)Math.Cos( f );
		}

		public static float Abs( float f )
		{
			return Math.Abs( f );
		}

		public static int Abs( int n )
		{
			return Math.Abs( n );
		}

		/// 1 for zero and positive values, -1 for negative ones.
		public static float Sign( float f )
		{
			return f >= 0f ? 1f : -1f;
		}

		public static float Min( float a, float b )
		{
			return a < b ? a : b;
		}

		public static float Max( float a, float b )
		{
			return a > b ? a : b;
		}

		public static int Max( int a, int b )
		{
			return a > b ? a : b;
		}

		public static float Clamp( float f, float fMin, float fMax )
		{
			return f < fMin ? fMin : ( f > fMax ? fMax : f );
		}

		public static int Clamp( int n, int nMin, int nMax )
		{
			return n < nMin ? nMin : ( n > nMax ? nMax : n );
		}

		public static float Clamp01( float f )
		{
			return Clamp( f, 0f, 1f );
		}

		public static float Lerp( float a, float b, float t )
		{
			return a + ( b - a ) * Clamp01( t );
		}

		public static float InverseLerp( float a, float b, float f )
		{
			return a != b ? Clamp01( ( f - a ) / ( b - a ) ) : 0f;
		}

		/// Wraps f into 0..fLength.
		public static float Repeat( float f, float fLength )
		{
			return Clamp( f - (float)Math.Floor( f / fLength ) * fLength, 0f, fLength );
		}
	}
}
