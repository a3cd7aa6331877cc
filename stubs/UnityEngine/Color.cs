// Stand-in for the Unity engine API (UnityEngine.Color / Color32 / Rect / Random): value types, computed for real.
using System;

namespace UnityEngine
{
	/// <summary> A colour with float channels in 0..1. </summary>
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color( float r, float g, float b, float a )
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color( float r, float g, float b ) : this( r, g, b, 1f )
		{
		}

		public static Color white { get { return new Color( 1f, 1f, 1f ); } }
		public static Color black { get { return new Color( 0f, 0f, 0f ); } }
		public static Color blue { get { return new Color( 0f, 0f, 1f ); } }

		/// t is clamped to 0..1.
		public static Color Lerp( Color a, Color b, float t )
		{
			t = Mathf.Clamp01( t );
			return new Color( a.r + ( b.r - a.r ) * t, a.g + ( b.g - a.g ) * t, a.b + ( b.b - a.b ) * t, a.a + ( b.a - a.a ) * t );
		}

		public static Color operator *( Color c, float f )
		{
			return new Color( c.r * f, c.g * f, c.b * f, c.a * f );
		}

		public static implicit operator Color( Color32 c )
		{
			return new Color( c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f );
		}
	}

	/// <summary> A colour with byte channels in 0..255. </summary>
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32( byte r, byte g, byte b, byte a )
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// Channels are clamped to 0..1 and rounded.
		public static implicit operator Color32( Color c )
		{
			return new Color32( ToByte( c.r ), ToByte( c.g ), ToByte( c.b ), ToByte( c.a ) );
		}

		static byte ToByte( float f )
		{
			return (byte)Math.Round( Mathf.Clamp01( f ) * 255f );
		}
	}

	/// <summary> An axis-aligned rectangle: position (x, y) and size. </summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect( float x, float y, float width, float height )
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
	}

	/// <summary> The engine's shared random generator (not used by the deterministic gameplay maths). </summary>
	public static class Random
	{
		static System.Random ms_random = new System.Random();
		static int ms_nSeed;

		public static int seed
		{
			get { return ms_nSeed; }
			set
			{
				ms_nSeed = value;
				ms_random = new System.Random( value );
			}
		}

		/// 0..1, both ends included.
		public static float value { get { return (float)( ms_random.Next( 0x1000001 ) / (double)0x1000000 ); } }

		/// fMin..fMax, both ends included.
		public static float Range( float fMin, float fMax )
		{
			return fMin + ( fMax - fMin ) * value;
		}

		/// nMin..nMax - 1 (nMin when the range is empty).
		public static int Range( int nMin, int nMax )
		{
			return nMin < nMax ? ms_random.Next( nMin, nMax ) : nMin;
		}

		/// A uniformly spread rotation.
		public static Quaternion rotation
		{
			get
			{
				double f1 = ms_random.NextDouble(), fAngle2 = ms_random.NextDouble() * 2 * Math.PI, fAngle3 = ms_random.NextDouble() * 2 * Math.PI;
				float fS1 = (float)Math.Sqrt( 1 - f1 ), fS2 = (float)Math.Sqrt( f1 );
				return new Quaternion( fS1 * (float)Math.Sin( fAngle2 ), fS1 * (float)Math.Cos( fAngle2 ), fS2 * (float)Math.Sin( fAngle3 ), fS2 * (float)Math.Cos( fAngle3 ) );
			}
		}
	}
}
