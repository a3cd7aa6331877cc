// Stand-in for the Unity engine's player loop: runs the scripts' messages one frame at a time (not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The engine's frame loop, driven by the player program and tests: RunFrame() advances Time by DeltaTime,
	/// feeds queued input, then Awake/Start of new scripts (OnApplicationFocus(true) in the first frame), Update, coroutines, LateUpdate, each camera's
	/// OnPreRender/OnPostRender, OnGUI, WaitForEndOfFrame coroutines, Destroy, then a pending LoadLevel.
	/// Exceptions thrown by scripts are printed and kept in Exceptions, and the frame goes on (as in the engine).
	/// </summary>
	public static class FrameLoop
	{
		public static float DeltaTime = 1f / 30f;
		public static int FrameCount { get; private set; }
		public static bool InFrame { get; private set; }
		/// Set by Quit() (and so by Application.Quit at the end of the frame it was called in).
		public static bool HasQuit { get; private set; }
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static List<Component> ms_listToStart = new List<Component>();
		internal static List<Object> ms_listToDestroy = new List<Object>();
		internal static List<Coroutine> ms_listCoroutines = new List<Coroutine>();
		internal static bool ms_bQuitRequested;
		static bool ms_bFocused;
		internal static string ms_strLevelToLoad;
		static Dictionary<(Type, string), MethodInfo> ms_dictMethods = new Dictionary<(Type, string), MethodInfo>();

		public static void RunFrame()
		{
			InFrame = true;
			FrameCount++;
			Time.Advance( DeltaTime );
			Input.NextFrame();

			StartNewScripts();
			// The application has the focus from its first frame on.
			if( !ms_bFocused )
			{
				ms_bFocused = true;
				Focus( true );
			}
			Send( "Update" );
			foreach( Coroutine coroutine in ms_listCoroutines.ToArray() )
				if( !coroutine.m_bAtEndOfFrame && coroutine.m_nStepFrame < FrameCount && Time.time >= coroutine.m_fResumeTime && IsRunning( coroutine ) )
					coroutine.Step();
			Send( "LateUpdate" );
			foreach( Camera camera in Camera.Enabled() )
			{
				SendTo( camera.gameObject, "OnPreRender" );
				SendTo( camera.gameObject, "OnPostRender" );
			}
			Send( "OnGUI" );
			foreach( Coroutine coroutine in ms_listCoroutines.ToArray() )
				if( coroutine.m_bAtEndOfFrame && IsRunning( coroutine ) )
					coroutine.Step();
			ms_listCoroutines.RemoveAll( coroutine => coroutine.m_bDone );

			DestroyPending();
			if( ms_strLevelToLoad != null )
				Application.DoLoadLevel();
			InFrame = false;
			if( ms_bQuitRequested && !HasQuit )
				Quit();
		}

		public static void Pause( bool bPause )
		{
			Send( "OnApplicationPause", bPause );
		}

		public static void Focus( bool bFocus )
		{
			Send( "OnApplicationFocus", bFocus );
		}

		public static void Quit()
		{
			Send( "OnApplicationQuit" );
			HasQuit = true;
		}

		/// Destroys every object (kept ones too) and drops coroutines, queued input and the quit state, so that a test starts afresh.
		public static void Reset()
		{
			foreach( GameObject go in GameObject.ms_listAll.ToArray() )
				if( !go.m_bDestroyed )
					go.DestroyNow();
			ms_listToStart.Clear();
			ms_listToDestroy.Clear();
			ms_listCoroutines.Clear();
			ms_strLevelToLoad = null;
			ms_bQuitRequested = false;
			ms_bFocused = false;
			HasQuit = false;
			Exceptions.Clear();
			Input.Clear();
		}

		/// Awake then Start (an IEnumerator Start runs as a coroutine) of scripts added since, in rounds so that
		/// scripts created by a Start start in the same frame; scripts on inactive objects wait.
		static void StartNewScripts()
		{
			while( true )
			{
				List<MonoBehaviour> list = new List<MonoBehaviour>();
				foreach( Component comp in ms_listToStart.ToArray() )
				{
					if( comp.m_bDestroyed || !( comp is MonoBehaviour ) )
						ms_listToStart.Remove( comp );
					else if( comp.gameObject.activeInHierarchy )
					{
						ms_listToStart.Remove( comp );
						list.Add( (MonoBehaviour)comp );
					}
				}
				if( list.Count == 0 )
					return;
				foreach( MonoBehaviour behaviour in list )
					Call( behaviour, "Awake" );
				foreach( MonoBehaviour behaviour in list )
				{
					behaviour.m_bStarted = true;
					if( Call( behaviour, "Start" ) is IEnumerator routine )
						behaviour.StartCoroutine( routine );
				}
			}
		}

		static bool IsRunning( Coroutine coroutine )
		{
			if( coroutine.m_bDone || coroutine.m_owner == null || !coroutine.m_owner.gameObject.activeInHierarchy )
				coroutine.m_bDone = true;
			return !coroutine.m_bDone;
		}

		static void DestroyPending()
		{
			List<Object> list = ms_listToDestroy;
			ms_listToDestroy = new List<Object>();
			foreach( Object obj in list )
				if( !obj.m_bDestroyed )
					obj.DestroyNow();
		}

		/// Destroys every object not kept by DontDestroyOnLoad (on LoadLevel).
		internal static void DestroySceneObjects()
		{
			DestroyPending();
			foreach( GameObject go in GameObject.ms_listAll.ToArray() )
				if( !go.m_bDestroyed && !go.m_bKeepOnLoad && ( go.transform.parent == null || !go.transform.parent.gameObject.m_bKeepOnLoad ) )
					go.DestroyNow();
		}

		/// Sends a message to every started, enabled script on an active object.
		static void Send( string strMethod, params object[] args )
		{
			foreach( GameObject go in GameObject.ms_listAll.ToArray() )
				SendTo( go, strMethod, args );
		}

		internal static void SendTo( GameObject go, string strMethod, params object[] args )
		{
			if( go.m_bDestroyed || !go.activeInHierarchy )
				return;
			foreach( Component comp in go.m_listComponents.ToArray() )
				if( comp is MonoBehaviour behaviour && behaviour.m_bStarted && behaviour.enabled && !behaviour.m_bDestroyed )
					Call( behaviour, strMethod, args );
		}

		/// Calls the script's own method of that name (any access, parameters matching args) if it has one.
		static object Call( MonoBehaviour behaviour, string strMethod, params object[] args )
		{
			Type type = behaviour.GetType();
			if( !ms_dictMethods.TryGetValue( (type, strMethod), out MethodInfo method ) )
			{
				Type[] aTypes = Array.ConvertAll( args, arg => arg.GetType() );
				for( Type t = type; method == null && t != typeof( MonoBehaviour ); t = t.BaseType )
					method = t.GetMethod( strMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, aTypes, null );
				ms_dictMethods[(type, strMethod)] = method;
			}
			object result = null;
			if( method != null )
				Invoke( behaviour, () => result = method.Invoke( behaviour, args ) );
			return result;
		}

		/// Runs a piece of script code; an exception is printed and kept, as the engine logs it and goes on.
		internal static bool Invoke( MonoBehaviour behaviour, Action action )
		{
			try
			{
				action();
				return true;
			}
			catch( Exception e )
			{
				if( e is TargetInvocationException && e.InnerException != null )
					e = e.InnerException;
				Exceptions.Add( e );
				Console.Error.WriteLine( e.GetType().Name + " in " + behaviour.GetType().Name + ": " + e.Message + "\n" + e.StackTrace );
				return false;
			}
		}
	}
}
