// Stand-in for the Unity engine API (UnityEngine.Quaternion / Matrix4x4): rotations and transforms, computed for real.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary> A rotation. Euler angles are in degrees, applied z, then x, then y, as in the engine. </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion( float x, float y, float z, float w )
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion( 0f, 0f, 0f, 1f ); } }

		public static Quaternion AngleAxis( float fAngle, Vector3 vAxis )
		{
			Vector3 v = vAxis.normalized;
			float fHalf = fAngle * Mathf.Deg2Rad * 0.5f;
			float fSin = (float)Math.Sin( fHalf );
			return new Quaternion( v.x * fSin, v.y * fSin, v.z * fSin, (float)Math.Cos( fHalf ) );
		}

		public static Quaternion Euler( float fX, float fY, float fZ )
		{
			return AngleAxis( fY, new Vector3( 0f, 1f, 0f ) ) * AngleAxis( fX, new Vector3( 1f, 0f, 0f ) ) * AngleAxis( fZ, new Vector3( 0f, 0f, 1f ) );
		}

		public static Quaternion Euler( Vector3 v )
		{
			return Euler( v.x, v.y, v.z );
		}

		/// Degrees in 0..360.
		public Vector3 eulerAngles
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS( Vector3.zero, this, Vector3.one );
				float fX = (float)Math.Asin( Math.Clamp( -m.m12, -1f, 1f ) );
				float fY, fZ;
				if( Math.Abs( m.m12 ) < 0.9999f )
				{
					fY = (float)Math.Atan2( m.m02, m.m22 );
					fZ = (float)Math.Atan2( m.m10, m.m11 );
				}
				else
				{
					fY = (float)Math.Atan2( -m.m20, m.m00 );
					fZ = 0f;
				}
				return new Vector3( Wrap( fX ), Wrap( fY ), Wrap( fZ ) );
			}
			set { this = Euler( value ); }
		}

		static float Wrap( float fRad )
		{
			float f = fRad * Mathf.Rad2Deg;
			return f < 0f ? f + 360f : f;
		}

		/// The rotation whose z axis looks along vForward and whose y axis leans to vUp.
		public static Quaternion LookRotation( Vector3 vForward, Vector3 vUp )
		{
			Vector3 vZ = vForward.normalized;
			// A zero forward vector gives the identity rotation here without the "Look rotation
			// viewing vector is zero" message that Unity logs in that case.
			if( vZ == Vector3.zero )
				return identity;
			Vector3 vX = Vector3.Cross( vUp, vZ ).normalized;
			Vector3 vY = Vector3.Cross( vZ, vX );
			float fTrace = vX.x + vY.y + vZ.z;
			if( fTrace > 0f )
			{
				float s = (float)Math.Sqrt( fTrace + 1f ) * 2f;
				return new Quaternion( ( vY.z - vZ.y ) / s, ( vZ.x - vX.z ) / s, ( vX.y - vY.x ) / s, s / 4f );
			}
			if( vX.x > vY.y && vX.x > vZ.z )
			{
				float s = (float)Math.Sqrt( 1f + vX.x - vY.y - vZ.z ) * 2f;
				return new Quaternion( s / 4f, ( vY.x + vX.y ) / s, ( vZ.x + vX.z ) / s, ( vY.z - vZ.y ) / s );
			}
			if( vY.y > vZ.z )
			{
				float s = (float)Math.Sqrt( 1f + vY.y - vX.x - vZ.z ) * 2f;
				return new Quaternion( ( vY.x + vX.y ) / s, s / 4f, ( vZ.y + vY.z ) / s, ( vZ.x - vX.z ) / s );
			}
			float sz = (float)Math.Sqrt( 1f + vZ.z - vX.x - vY.y ) * 2f;
			return new Quaternion( ( vZ.x + vX.z ) / sz, ( vZ.y + vY.z ) / sz, sz / 4f, ( vX.y - vY.x ) / sz );
		}

		/// Blends along the shorter way and normalizes; t is clamped to 0..1.
		public static Quaternion Lerp( Quaternion a, Quaternion b, float t )
		{
			t = Mathf.Clamp01( t );
			float fSign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
			Quaternion q = new Quaternion( a.x + ( fSign * b.x - a.x ) * t, a.y + ( fSign * b.y - a.y ) * t, a.z + ( fSign * b.z - a.z ) * t, a.w + ( fSign * b.w - a.w ) * t );
			float fLen = (float)Math.Sqrt( q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w );
			return new Quaternion( q.x / fLen, q.y / fLen, q.z / fLen, q.w / fLen );
		}

		public static Quaternion operator *( Quaternion a, Quaternion b )
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z );
		}

		public static Vector3 operator *( Quaternion q, Vector3 v )
		{
			return Matrix4x4.TRS( Vector3.zero, q, Vector3.one ).MultiplyVector( v );
		}
	}

	/// <summary> A 4x4 transform matrix (row r, column c in mRC). </summary>
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		/// Translation, rotation and scale: scales first, then rotates, then moves.
		public static Matrix4x4 TRS( Vector3 vPos, Quaternion q, Vector3 vScale )
		{
			float x = q.x, y = q.y, z = q.z, w = q.w;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = ( 1f - 2f * ( y * y + z * z ) ) * vScale.x;
			m.m01 = 2f * ( x * y - w * z ) * vScale.y;
			m.m02 = 2f * ( x * z + w * y ) * vScale.z;
			m.m10 = 2f * ( x * y + w * z ) * vScale.x;
			m.m11 = ( 1f - 2f * ( x * x + z * z ) ) * vScale.y;
			m.m12 = 2f * ( y * z - w * x ) * vScale.z;
			m.m20 = 2f * ( x * z - w * y ) * vScale.x;
			m.m21 = 2f * ( y * z + w * x ) * vScale.y;
			m.m22 = ( 1f - 2f * ( x * x + y * y ) ) * vScale.z;
			m.m03 = vPos.x;
			m.m13 = vPos.y;
			m.m23 = vPos.z;
			m.m33 = 1f;
			return m;
		}

		/// Transforms a point, with the projective divide.
		public Vector3 MultiplyPoint( Vector3 v )
		{
			float fW = m30 * v.x + m31 * v.y + m32 * v.z + m33;
			return new Vector3(
				( m00 * v.x + m01 * v.y + m02 * v.z + m03 ) / fW,
				( m10 * v.x + m11 * v.y + m12 * v.z + m13 ) / fW,
				( m20 * v.x + m21 * v.y + m22 * v.z + m23 ) / fW );
		}

		/// Transforms a direction (no translation).
		public Vector3 MultiplyVector( Vector3 v )
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z );
		}

		public static Matrix4x4 operator *( Matrix4x4 a, Matrix4x4 b )
		{
			Matrix4x4 m = new Matrix4x4();
			for( int r = 0; r < 4; r++ )
				for( int c = 0; c < 4; c++ )
				{
					float f = 0f;
					for( int k = 0; k < 4; k++ )
						f += At( ref a, r, k ) * At( ref b, k, c );
					At( ref m, r, c ) = f;
				}
			return m;
		}

		/// Element (r, c); the fields are laid out row by row.
		static ref float At( ref Matrix4x4 m, int r, int c )
		{
			return ref Unsafe.Add( ref m.m00, r * 4 + c );
		}
	}
}
