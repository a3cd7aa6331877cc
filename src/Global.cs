using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Game-wide helpers: logging, the variant flag, string/save helpers, math and the duel's shared
/// random generator. The constants are in GlobalConsts.cs.
/// </summary>
public static partial class Global
{
	public static void Log( string strMessage )
	{
		UnityEngine.Debug.Log( strMessage );
	}

	public static void LogExceptionInfo( Exception exception, string strWhere )
	{
		UnityEngine.Debug.LogError( strWhere + ": " + exception );
	}

	/// <summary>
	/// Chooses between the two variants of the game; read from the setting GAME_VARIANT:
	/// unset or anything but "2" is variant 1.
	/// </summary>
	public static class Defines
	{
		public static bool IsBattleTowers1 { get { return Environment.GetEnvironmentVariable( "GAME_VARIANT" ) != "2"; } }
	}

	/// <summary>
	/// String, save and asset helpers (not the in-battle Helper of Helper.cs).
	/// </summary>
	public static partial class Helper
	{
		/// <summary> Hex of the string's UTF-8 bytes: "Ab" gives "4162". </summary>
		public static string ConvertStringToHex( string str )
		{
			return Convert.ToHexString( Encoding.UTF8.GetBytes( str ) );
		}

		public static string ConvertHexToString( string strHex )
		{
			return Encoding.UTF8.GetString( Convert.FromHexString( strHex ) );
		}

		public static string GetMd5Sum( string str )
		{
			return Convert.ToHexStringLower( MD5.HashData( Encoding.UTF8.GetBytes( str ) ) );
		}

		/// <summary> Appends "=" and the MD5 of the whole string. </summary>
		public static string AddChecksumToString( string str )
		{
			return str + "=" + GetMd5Sum( str );
		}

		/// <summary>
		/// Splits "data=md5" at the last "="; true when the checksum is missing or does not match
		/// the data. strData is the part before the checksum.
		/// </summary>
		public static bool FailedChecksumCheck( string str, out string strData )
		{
			int nSeparator = str.LastIndexOf( '=' );
			strData = nSeparator < 0 ? str : str.Substring( 0, nSeparator );
			return nSeparator < 0 || GetMd5Sum( strData ) != str.Substring( nSeparator + 1 );
		}

		/// <summary> UTF-8 text, or UTF-16 when the file starts with its byte order mark. </summary>
		public static List<string> GetUnicodeTextFields( TextAsset textAsset )
		{
			return GetTextFields( textAsset.text );
		}

		public static List<string> GetUTF8TextFields( TextAsset textAsset )
		{
			return GetTextFields( Encoding.UTF8.GetString( textAsset.bytes ) );
		}

		/// <summary>
		/// The fields are the double-quoted strings, in order ("" inside one is a quote); text
		/// between them (commas, line breaks) is skipped.
		/// </summary>
		static List<string> GetTextFields( string strText )
		{
			List<string> fields = new List<string>();
			foreach( Match match in Regex.Matches( strText, "\"((?:[^\"]|\"\")*)\"" ) )
			{
				fields.Add( match.Groups[ 1 ].Value.Replace( "\"\"", "\"" ) );
			}
			return fields;
		}

		public static TextAsset GetTextAsset( string strPath )
		{
			return (TextAsset)Resources.Load( strPath, typeof( TextAsset ) );
		}

		/// <summary> The system language when the game has it ("ru" gives RU), else EN. </summary>
		public static EGameLocale GetCurrentGameLocale()
		{
			EGameLocale eLocale;
			return Enum.TryParse( CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant(), out eLocale ) ? eLocale : EGameLocale.EN;
		}

		/// <summary> Groups the digits of every number by thousands: "12345 Gold" gives "12,345 Gold". </summary>
		public static string GetSeparatedNumbers( string strText )
		{
			return Regex.Replace( strText, "(?<=\\d)(?=(\\d{3})+(?!\\d))", "," );
		}

		public static void SwapYZ( ref FixedVector3 v )
		{
			FixedPoint f = v.y;
			v.y = v.z;
			v.z = f;
		}

		public static void SwapYZ( ref Vector3 v )
		{
			float f = v.y;
			v.y = v.z;
			v.z = f;
		}

		public static T[] CombineToArray<T>( T[] aFirst, T[] aSecond )
		{
			return aFirst.Concat( aSecond ).ToArray();
		}

		public static string Truncate( string str, int nMaxLength )
		{
			return str.Length > nMaxLength ? str.Substring( 0, nMaxLength ) : str;
		}

		public static bool ColoursAreDifferent( Color a, Color b )
		{
			return a.r != b.r || a.g != b.g || a.b != b.b || a.a != b.a;
		}

		public static void TrimAll( List<string> strings )
		{
			for( int i = 0; i < strings.Count; i++ )
			{
				strings[ i ] = strings[ i ].Trim();
			}
		}

		/// <summary> Seconds as "m:ss": 75 gives "1:15". </summary>
		public static string GetTimeInMinutes( int nSeconds )
		{
			return ( nSeconds / 60 ) + ":" + ( nSeconds % 60 ).ToString( "00" );
		}

		/// <summary> The enum value as its underlying integer (boxed). </summary>
		public static object GetEnumIntegralValue( object eValue )
		{
			return Convert.ChangeType( eValue, Enum.GetUnderlyingType( eValue.GetType() ) );
		}

		public static string DateTimeToBinaryString( DateTime dateTime )
		{
			return dateTime.ToBinary().ToString();
		}

		public static DateTime BinaryStringToDateTime( string str )
		{
			return DateTime.FromBinary( long.Parse( str ) );
		}
	}

	/// <summary>
	/// Math helpers; gameplay ones are in fixed point.
	/// </summary>
	public static class Math
	{
		/// <summary>
		/// Battle positions are sent with x and y as 16-bit steps of 1/128 (raw FixedPoint >> 5):
		/// ±256 units, the extent within which FixedPoint squared distances (below 524288) hold.
		/// Written as 8 hex digits, x first.
		/// </summary>
		public static string GetEncodedPositionTo16bitInt( FixedVector3 vPosition )
		{
			int nX = ( vPosition.x.m_nRawValue + 16 ) >> 5;
			int nY = ( vPosition.y.m_nRawValue + 16 ) >> 5;
			return ( ( nX & 0xFFFF ) << 16 | ( nY & 0xFFFF ) ).ToString( "X8" );
		}

		public static FixedVector2 GetDecodedPositionFrom16bitInt( string strPosition )
		{
			int n = Convert.ToInt32( strPosition, 16 );
			return new FixedVector2( new FixedPoint( (short)( n >> 16 ) << 5, true ), new FixedPoint( (short)n << 5, true ) );
		}

		/// <summary> Orders by x, then y, in steps of 1/16 (positions within ±256). </summary>
		public static int GetPositionXYHashCode( Vector3 vPosition )
		{
			return Mathf.RoundToInt( vPosition.x * 16 ) * 8192 + Mathf.RoundToInt( vPosition.y * 16 );
		}

		/// <summary> Cubic Bezier from fStart to fEnd through the two control values. </summary>
		public static FixedPoint GetSpline( FixedPoint fStart, FixedPoint fMid1, FixedPoint fMid2, FixedPoint fEnd, FixedPoint t )
		{
			FixedPoint u = 1 - t;
			return fStart * u * u * u + 3 * fMid1 * u * u * t + 3 * fMid2 * u * t * t + fEnd * t * t * t;
		}

		public static float GetSpline( float fStart, float fMid1, float fMid2, float fEnd, float t )
		{
			float u = 1 - t;
			return fStart * u * u * u + 3 * fMid1 * u * u * t + 3 * fMid2 * u * t * t + fEnd * t * t * t;
		}

		/// <summary> Angle of the direction in radians, counter-clockwise from +x. </summary>
		public static FixedPoint CalcHeading( FixedVector2 vDirection )
		{
			return MathFixed.Atan2( vDirection.y, vDirection.x );
		}

		/// <summary> Heading from vFrom to vTo in the ground plane, in degrees. </summary>
		public static FixedPoint FindRotationAroundZ( FixedVector3 vFrom, FixedVector3 vTo )
		{
			return CalcHeading( new FixedVector2( vTo.x - vFrom.x, vTo.y - vFrom.y ) ) * MathFixed.Rad2Deg;
		}

		/// <summary> Climb angle from vFrom to vTo, in degrees. </summary>
		public static FixedPoint FindRotationVertical( FixedVector3 vFrom, FixedVector3 vTo )
		{
			FixedPoint fGround = new FixedVector2( vTo.x - vFrom.x, vTo.y - vFrom.y ).Magnitude();
			return MathFixed.Atan2( vTo.z - vFrom.z, fGround ) * MathFixed.Rad2Deg;
		}

		public static bool IsPos1CloserToTargetPos( FixedVector3 vPos1, FixedVector3 vPos2, FixedVector3 vTarget )
		{
			return ( vPos1 - vTarget ).SqrMagnitude() < ( vPos2 - vTarget ).SqrMagnitude();
		}

		/// <summary> Compares in the ground plane. </summary>
		public static bool IsPos1CloserToTargetPos( FixedVector3 vPos1, FixedVector3 vPos2, FixedVector2 vTarget )
		{
			return ( new FixedVector2( vPos1.x, vPos1.y ) - vTarget ).SqrMagnitude() < ( new FixedVector2( vPos2.x, vPos2.y ) - vTarget ).SqrMagnitude();
		}

		/// <summary> Snaps x and y to the grid positions are sent on (see GetEncodedPositionTo16bitInt). </summary>
		public static FixedVector3 SnapGroundPos( FixedVector3 vPosition )
		{
			FixedVector2 v = GetDecodedPositionFrom16bitInt( GetEncodedPositionTo16bitInt( vPosition ) );
			return new FixedVector3( v.x, v.y, vPosition.z );
		}

		public static Color Lerp( Color a, Color b, FixedPoint t )
		{
			float f = t.ToFloat();
			return new Color( a.r + ( b.r - a.r ) * f, a.g + ( b.g - a.g ) * f, a.b + ( b.b - a.b ) * f, a.a + ( b.a - a.a ) * f );
		}

		/// <summary> Scales r, g and b by fFactor; alpha stays. </summary>
		public static Color32 Dim( Color32 colour, FixedPoint fFactor )
		{
			return new Color32( (byte)( colour.r * fFactor ).ToInt(), (byte)( colour.g * fFactor ).ToInt(), (byte)( colour.b * fFactor ).ToInt(), colour.a );
		}

		public static int ClampI( int n, int nMin, int nMax )
		{
			return n < nMin ? nMin : ( n > nMax ? nMax : n );
		}

		public static FixedPoint Square( FixedPoint f )
		{
			return f * f;
		}

		public static long GetUnixTimestamp()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}

	/// <summary>
	/// The duel's shared random generator: both players seed it from the action server and draw
	/// the same values in the same order. A 32-bit linear congruential generator whose state is
	/// Seed; strCaller names the drawing code.
	/// </summary>
	public static class NetRandom
	{
		public static int Seed;

		/// <summary> Advances the state and returns its top 16 bits. </summary>
		static int Next()
		{
			Seed = unchecked( (int)( (uint)Seed * 1664525u + 1013904223u ) );
			return (int)( (uint)Seed >> 16 );
		}

		/// <summary> 0 to 4095/4096. </summary>
		public static FixedPoint GetValue( string strCaller )
		{
			return new FixedPoint( Next() >> 4, true );
		}

		/// <summary> nMin to nMax - 1. </summary>
		public static int Range( int nMin, int nMax, string strCaller )
		{
			return nMin + (int)( ( (long)( nMax - nMin ) * Next() ) >> 16 );
		}

		public static FixedPoint Range( FixedPoint fMin, FixedPoint fMax, string strCaller )
		{
			return fMin + ( fMax - fMin ) * GetValue( strCaller );
		}

		public static FixedVector3 GetVector3OnUnitSphere( string strCaller )
		{
			FixedPoint fZ = GetValue( strCaller ) * 2 - 1;
			FixedPoint fAngle = GetValue( strCaller ) * MathFixed.PI * 2;
			FixedPoint fRadius = MathFixed.Sqrt( 1 - fZ * fZ );
			return new FixedVector3( fRadius * MathFixed.Cos( fAngle ), fRadius * MathFixed.Sin( fAngle ), fZ );
		}
	}
}
