// Stand-in for the Unity engine API (UnityEngine.MonoBehaviour, Coroutine, WaitForSeconds, WaitForEndOfFrame, SerializeField).
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary> Base of the scripts: the frame loop calls their messages; runs coroutines. </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bStarted;

		public Coroutine StartCoroutine( IEnumerator routine )
		{
			Coroutine coroutine = new Coroutine( this, routine );
			FrameLoop.ms_listCoroutines.Add( coroutine );
			coroutine.Step();
			return coroutine;
		}
	}

	/// <summary> A running coroutine: the enumerator and what it waits for. </summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal float m_fResumeTime;
		internal bool m_bAtEndOfFrame;
		internal bool m_bDone;
		internal int m_nStepFrame;

		internal Coroutine( MonoBehaviour owner, IEnumerator routine )
		{
			m_owner = owner;
			m_routine = routine;
		}

		/// Runs the routine to its next yield and notes what it waits for (null or anything else: the next frame).
		internal void Step()
		{
			m_bAtEndOfFrame = false;
			m_nStepFrame = FrameLoop.FrameCount;
			if( !FrameLoop.Invoke( m_owner, () => m_bDone = !m_routine.MoveNext() ) )
				m_bDone = true;
			if( m_bDone )
				return;
			object current = m_routine.Current;
			if( current is WaitForSeconds wait )
				m_fResumeTime = Time.time + wait.m_fSeconds;
			else
				m_bAtEndOfFrame = current is WaitForEndOfFrame;
		}
	}

	/// <summary> Yielded by a coroutine: resume after this many seconds of game time. </summary>
	public sealed class WaitForSeconds
	{
		internal float m_fSeconds;

		public WaitForSeconds( float seconds )
		{
			m_fSeconds = seconds;
		}
	}

	/// <summary> Yielded by a coroutine: resume after this frame's rendering and OnGUI. </summary>
	public sealed class WaitForEndOfFrame
	{
	}

	/// <summary> Marks a private field as set in the inspector (Instantiate copies it). </summary>
	[AttributeUsage( AttributeTargets.Field )]
	public sealed class SerializeField : Attribute
	{
	}
}
