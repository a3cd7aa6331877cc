// Stand-in for the Unity engine API (UnityEngine.Animation / AnimationState / PlayMode): states hold their settings; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	/// <summary> The settings of one named animation. </summary>
	public class AnimationState
	{
		public float speed = 1f;
		public float normalizedSpeed = 1f;
		public float normalizedTime;
	}

	/// <summary> Named animation states (made on first use) and the one last played. </summary>
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_dictStates = new Dictionary<string, AnimationState>();
		internal string m_strPlaying;

		public AnimationState this[string strName]
		{
			get
			{
				if( !m_dictStates.TryGetValue( strName, out AnimationState state ) )
					m_dictStates[strName] = state = new AnimationState();
				return state;
			}
		}

		public bool Play( string strName, PlayMode eMode = PlayMode.StopSameLayer )
		{
			m_strPlaying = strName;
			return true;
		}

		public void CrossFade( string strName )
		{
			m_strPlaying = strName;
		}

		/// Sets every state back to its start.
		public void Rewind()
		{
			foreach( AnimationState state in m_dictStates.Values )
				state.normalizedTime = 0f;
		}

		/// Applies the current states to the model; there is no model to pose.
		public void Sample()
		{
		}
	}
}
