// Stand-in for the Unity engine API (UnityEngine.Object): base of engine objects; destroyed objects compare equal to null.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary> Base of every engine object: name, Destroy at the frame's end, Instantiate, DontDestroyOnLoad. </summary>
	public class Object
	{
		internal bool m_bDestroyed;
		string m_strName = "";

		public virtual string name
		{
			get { return m_strName; }
			set { m_strName = value; }
		}

		public static void Destroy( Object obj )
		{
			if( obj != null )
				FrameLoop.ms_listToDestroy.Add( obj );
		}

		/// Clones a GameObject with its components and children (a component clones its GameObject and answers its counterpart).
		public static Object Instantiate( Object original )
		{
			if( original is GameObject go )
				return go.Clone( null );
			Component comp = (Component)original;
			GameObject goClone = comp.gameObject.Clone( null );
			return goClone.m_listComponents[comp.gameObject.m_listComponents.IndexOf( comp )];
		}

		public static void DontDestroyOnLoad( Object target )
		{
			GameObject go = target is Component comp ? comp.gameObject : target as GameObject;
			if( go != null )
				go.m_bKeepOnLoad = true;
		}

		internal virtual void DestroyNow()
		{
			m_bDestroyed = true;
		}

		public static bool operator ==( Object a, Object b )
		{
			bool bANull = (object)a == null || a.m_bDestroyed;
			bool bBNull = (object)b == null || b.m_bDestroyed;
			if( bANull || bBNull )
				return bANull && bBNull;
			return ReferenceEquals( a, b );
		}

		public static bool operator !=( Object a, Object b )
		{
			return !( a == b );
		}

		public static implicit operator bool( Object obj )
		{
			return obj != null;
		}

		public override bool Equals( object o )
		{
			return o is Object obj ? this == obj : ( o == null && m_bDestroyed );
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
