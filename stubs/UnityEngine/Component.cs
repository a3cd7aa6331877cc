// Stand-in for the Unity engine API (UnityEngine.Component / Behaviour): parts attached to a GameObject.
namespace UnityEngine
{
	/// <summary> A part attached to a GameObject; shortcuts to its transform and sibling components. </summary>
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public Camera camera { get { return m_gameObject.GetComponent<Camera>(); } }
		public Animation animation { get { return m_gameObject.animation; } }

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return m_gameObject.GetComponent<T>();
		}

		internal override void DestroyNow()
		{
			base.DestroyNow();
			m_gameObject.m_listComponents.Remove( this );
		}
	}

	/// <summary> A component that can be enabled or disabled. </summary>
	public class Behaviour : Component
	{
		public bool enabled = true;
	}
}
