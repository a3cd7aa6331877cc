// Stand-in for the Unity engine API (UnityEngine.Camera): a perspective camera placed by its transform; it draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary> A camera with the engine's default perspective (60 degrees vertical, clip 0.3..1000) over the screen or its target texture. </summary>
	public class Camera : Behaviour
	{
		const float FieldOfView = 60f;
		const float Near = 0.3f;
		const float Far = 1000f;

		public RenderTexture targetTexture;
		public int cullingMask = -1;
		public float orthographicSize = 5f;

		/// The first enabled camera tagged "MainCamera" or named "Main Camera".
		public static Camera main
		{
			get { return Enabled().Find( cam => cam.gameObject.tag == "MainCamera" || cam.gameObject.name == "Main Camera" ); }
		}

		internal static List<Camera> Enabled()
		{
			List<Camera> list = new List<Camera>();
			foreach( GameObject go in GameObject.ms_listAll )
				if( go.activeInHierarchy )
					list.AddRange( Array.FindAll( go.GetComponents<Camera>(), cam => cam.enabled ) );
			return list;
		}

		public Rect pixelRect
		{
			get { return targetTexture != null ? new Rect( 0f, 0f, targetTexture.width, targetTexture.height ) : new Rect( 0f, 0f, Screen.width, Screen.height ); }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				float f = 1f / (float)Math.Tan( FieldOfView * Mathf.Deg2Rad / 2f );
				Matrix4x4 m = new Matrix4x4();
				m.m00 = f * pixelRect.height / pixelRect.width;
				m.m11 = f;
				m.m22 = -( Far + Near ) / ( Far - Near );
				m.m23 = -2f * Far * Near / ( Far - Near );
				m.m32 = -1f;
				return m;
			}
		}

		/// Sends OnPreRender and OnPostRender to the camera's scripts.
		public void Render()
		{
			FrameLoop.SendTo( gameObject, "OnPreRender" );
			FrameLoop.SendTo( gameObject, "OnPostRender" );
		}

		/// Screen pixels (origin bottom left) and, in z, the distance in front of the camera.
		public Vector3 WorldToScreenPoint( Vector3 position )
		{
			Quaternion q = transform.rotation;
			Vector3 v = new Quaternion( -q.x, -q.y, -q.z, q.w ) * ( position - transform.position );
			float fPixelsPerUnit = PixelsPerUnitAtDistanceOne();
			Rect rect = pixelRect;
			return new Vector3( rect.width / 2f + v.x / v.z * fPixelsPerUnit, rect.height / 2f + v.y / v.z * fPixelsPerUnit, v.z );
		}

		public Vector3 ScreenToWorldPoint( Vector3 position )
		{
			float fPixelsPerUnit = PixelsPerUnitAtDistanceOne();
			Rect rect = pixelRect;
			Vector3 v = new Vector3( ( position.x - rect.width / 2f ) / fPixelsPerUnit * position.z, ( position.y - rect.height / 2f ) / fPixelsPerUnit * position.z, position.z );
			return transform.position + transform.rotation * v;
		}

		float PixelsPerUnitAtDistanceOne()
		{
			return pixelRect.height / 2f / (float)Math.Tan( FieldOfView * Mathf.Deg2Rad / 2f );
		}
	}
}
