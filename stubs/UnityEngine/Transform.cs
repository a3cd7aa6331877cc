// Stand-in for the Unity engine API (UnityEngine.Transform): position, rotation and scale in a parent/child hierarchy, computed for real.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary> Place of a GameObject: local values relative to the parent; world values computed through the parents. </summary>
	public class Transform : Component
	{
		internal List<Transform> m_listChildren = new List<Transform>();
		Transform m_parent;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// Setting the parent keeps the world position and rotation, as in the engine.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 vPos = position;
				Quaternion q = rotation;
				m_parent?.m_listChildren.Remove( this );
				m_parent = value;
				m_parent?.m_listChildren.Add( this );
				position = vPos;
				rotation = q;
			}
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint( localPosition ); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint( value ); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Inverse( m_parent.rotation ) * value; }
		}

		public Vector3 forward { get { return rotation * new Vector3( 0f, 0f, 1f ); } }

		public Vector3 TransformPoint( float x, float y, float z )
		{
			return TransformPoint( new Vector3( x, y, z ) );
		}

		internal Vector3 TransformPoint( Vector3 v )
		{
			Vector3 vLocal = localPosition + localRotation * new Vector3( v.x * localScale.x, v.y * localScale.y, v.z * localScale.z );
			return m_parent == null ? vLocal : m_parent.TransformPoint( vLocal );
		}

		internal Vector3 InverseTransformPoint( Vector3 v )
		{
			if( m_parent != null )
				v = m_parent.InverseTransformPoint( v );
			v = Inverse( localRotation ) * ( v - localPosition );
			return new Vector3( v.x / localScale.x, v.y / localScale.y, v.z / localScale.z );
		}

		static Quaternion Inverse( Quaternion q )
		{
			return new Quaternion( -q.x, -q.y, -q.z, q.w );
		}

		/// Gives a fresh copy the local values of this one and puts it under parent.
		internal void CopyLocal( Transform from, Transform parent )
		{
			localPosition = from.localPosition;
			localRotation = from.localRotation;
			localScale = from.localScale;
			m_parent = parent;
			parent?.m_listChildren.Add( this );
		}
	}
}
