// Stand-in for the Unity engine API (UnityEngine.GameObject): a named, tagged object holding components, kept in memory.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary> An object of the scene: a transform plus components; every live one is listed for Find. </summary>
	public class GameObject : Object
	{
		internal static List<GameObject> ms_listAll = new List<GameObject>();

		internal List<Component> m_listComponents = new List<Component>();
		internal bool m_bKeepOnLoad;
		bool m_bActive = true;

		public string tag = "Untagged";

		public GameObject() : this( "New Game Object" )
		{
		}

		public GameObject( string name )
		{
			this.name = name;
			AddComponent<Transform>();
			ms_listAll.Add( this );
		}

		public Transform transform { get { return (Transform)m_listComponents[0]; } }
		public GameObject gameObject { get { return this; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public bool activeSelf { get { return m_bActive; } }

		internal bool activeInHierarchy
		{
			get { return m_bActive && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); }
		}

		/// <summary>
		/// Only the flag changes in this stub; Unity also sends OnEnable or OnDisable to the
		/// object's scripts.
		/// </summary>
		public void SetActive( bool value )
		{
			m_bActive = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent( typeof( T ) );
		}

		public Component AddComponent( Type type )
		{
			Component comp = (Component)Activator.CreateInstance( type, true );
			comp.m_gameObject = this;
			m_listComponents.Add( comp );
			// Awake waits for the frame loop in this stub, unlike Unity, which calls Awake during
			// AddComponent on an active object.
			FrameLoop.ms_listToStart.Add( comp );
			return comp;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach( Component comp in m_listComponents )
				if( comp is T t )
					return t;
			return null;
		}

		/// The first component whose class has this name.
		public Component GetComponent( string type )
		{
			return m_listComponents.Find( comp => comp.GetType().Name == type );
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach( Component comp in m_listComponents )
				if( comp is T t )
					list.Add( t );
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] a = GetComponentsInChildren<T>();
			return a.Length > 0 ? a[0] : null;
		}

		/// This object's components of type T, then its children's, depth first.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			// Components on inactive objects are included in this stub; Unity's call without
			// includeInactive skips them.
			List<T> list = new List<T>( GetComponents<T>() );
			foreach( Transform child in transform.m_listChildren )
				list.AddRange( child.gameObject.GetComponentsInChildren<T>() );
			return list.ToArray();
		}

		/// The first active object with this name.
		public static GameObject Find( string name )
		{
			// Only whole names match in this stub, while Unity also accepts a slash-separated
			// path.
			foreach( GameObject go in ms_listAll )
				if( go.name == name && go.activeInHierarchy )
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag( string tag )
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return ms_listAll.FindAll( go => go.tag == tag && go.activeInHierarchy ).ToArray();
		}

		internal override void DestroyNow()
		{
			base.DestroyNow();
			ms_listAll.Remove( this );
			foreach( Component comp in m_listComponents )
				comp.m_bDestroyed = true;
			foreach( Transform child in transform.m_listChildren.ToArray() )
				child.gameObject.DestroyNow();
			if( transform.parent != null )
				transform.parent.m_listChildren.Remove( transform );
		}

		/// Copies this object, its components (public and [SerializeField] fields) and children under parent.
		internal GameObject Clone( Transform parent )
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject goClone = CloneTree( parent, map );
			foreach( KeyValuePair<Object, Object> pair in map )
				if( pair.Key is Component comp && !( comp is Transform ) )
					CopyFields( comp, (Component)pair.Value, map );
			return goClone;
		}

		GameObject CloneTree( Transform parent, Dictionary<Object, Object> map )
		{
			GameObject goClone = new GameObject( parent == null ? name + "(Clone)" : name );
			goClone.tag = tag;
			goClone.m_bActive = m_bActive;
			map[this] = goClone;
			map[transform] = goClone.transform;
			goClone.transform.CopyLocal( transform, parent );
			for( int i = 1; i < m_listComponents.Count; i++ )
				map[m_listComponents[i]] = goClone.AddComponent( m_listComponents[i].GetType() );
			foreach( Transform child in transform.m_listChildren )
				child.gameObject.CloneTree( goClone.transform, map );
			return goClone;
		}

		/// References to objects inside the copied tree point at their copies, as in the engine.
		static void CopyFields( Component from, Component to, Dictionary<Object, Object> map )
		{
			for( Type type = from.GetType(); type != typeof( Component ); type = type.BaseType )
			{
				foreach( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
				{
					if( !field.IsPublic && !field.IsDefined( typeof( SerializeField ) ) )
						continue;
					object value = field.GetValue( from );
					if( value is Object obj && map.TryGetValue( obj, out Object objCopy ) )
						value = objCopy;
					field.SetValue( to, value );
				}
			}
		}
	}
}
