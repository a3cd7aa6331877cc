// Stand-in for the Unity engine API (UnityEngine.Input, Touch, TouchPhase, KeyCode): input fed from a queue that the player and tests fill.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The input state of the current frame. The player and tests queue input with the Queue* methods; each call
	/// lands in the first coming frame that has no event yet for that finger / the mouse / that key, so queuing
	/// Began then Ended gives a touch that begins in one frame and ends in the next. A finger stays down
	/// (phase Stationary) and the mouse keeps its position and button until a later event changes them.
	/// </summary>
	public static class Input
	{
		class Frame
		{
			public List<Touch> listTouches = new List<Touch>();
			public Vector3? vMouse;
			public bool bMouseDown;
			public List<KeyCode> listKeysDown = new List<KeyCode>();
			public List<KeyCode> listKeysHeld = new List<KeyCode>();
			public string strText = "";
		}

		static List<Frame> ms_listQueue = new List<Frame>();
		static Frame ms_frame = new Frame();
		static Dictionary<int, Touch> ms_dictFingers = new Dictionary<int, Touch>();
		static Touch[] ms_aTouches = new Touch[0];
		static bool ms_bMouseDown, ms_bMouseWasDown;
		static Dictionary<string, float> ms_dictAxes = new Dictionary<string, float>();
		static LocationService ms_location = new LocationService();

		public static Touch[] touches { get { return (Touch[])ms_aTouches.Clone(); } }
		public static int touchCount { get { return ms_aTouches.Length; } }
		public static Vector3 mousePosition { get; private set; }
		/// The characters typed in this frame ('\b' for a backspace).
		public static string inputString { get { return ms_frame.strText; } }
		public static LocationService location { get { return ms_location; } }

		public static bool GetMouseButton( int button )
		{
			return button == 0 && ms_bMouseDown;
		}

		public static bool GetMouseButtonDown( int button )
		{
			return button == 0 && ms_bMouseDown && !ms_bMouseWasDown;
		}

		public static bool GetMouseButtonUp( int button )
		{
			return button == 0 && !ms_bMouseDown && ms_bMouseWasDown;
		}

		public static bool GetKey( KeyCode key )
		{
			return ms_frame.listKeysDown.Contains( key ) || ms_frame.listKeysHeld.Contains( key );
		}

		public static bool GetKeyDown( KeyCode key )
		{
			return ms_frame.listKeysDown.Contains( key );
		}

		/// The value set by SetAxis (e.g. "Mouse ScrollWheel"), 0 if none.
		public static float GetAxis( string axisName )
		{
			ms_dictAxes.TryGetValue( axisName, out float f );
			return f;
		}

		/// Queues a finger event (screen pixels, origin bottom left); deltaPosition comes from the finger's last position.
		public static void QueueTouch( int nFingerId, TouchPhase ePhase, Vector2 vPosition )
		{
			Touch touch = new Touch { fingerId = nFingerId, phase = ePhase, position = vPosition };
			FreeFrame( frame => !frame.listTouches.Exists( t => t.fingerId == nFingerId ) ).listTouches.Add( touch );
		}

		/// Queues a mouse move and the state of the left button.
		public static void QueueMouse( Vector2 vPosition, bool bButtonDown )
		{
			Frame frame = FreeFrame( f => f.vMouse == null );
			frame.vMouse = new Vector3( vPosition.x, vPosition.y, 0f );
			frame.bMouseDown = bButtonDown;
		}

		/// Queues a key press held for nFrames frames (GetKeyDown true in the first of them).
		public static void QueueKey( KeyCode key, int nFrames = 1 )
		{
			int nStart = ms_listQueue.IndexOf( FreeFrame( f => !f.listKeysDown.Contains( key ) && !f.listKeysHeld.Contains( key ) ) );
			ms_listQueue[nStart].listKeysDown.Add( key );
			for( int i = 1; i < nFrames; i++ )
				FrameAt( nStart + i ).listKeysHeld.Add( key );
		}

		/// Queues characters typed in one frame.
		public static void QueueText( string strText )
		{
			FreeFrame( f => f.strText.Length == 0 ).strText = strText;
		}

		/// Sets an axis value until it is set again.
		public static void SetAxis( string axisName, float fValue )
		{
			ms_dictAxes[axisName] = fValue;
		}

		/// Drops queued input, fingers and buttons (for tests that start afresh).
		public static void Clear()
		{
			ms_listQueue.Clear();
			ms_frame = new Frame();
			ms_dictFingers.Clear();
			ms_aTouches = new Touch[0];
			ms_bMouseDown = ms_bMouseWasDown = false;
			ms_dictAxes.Clear();
		}

		static Frame FreeFrame( System.Predicate<Frame> isFree )
		{
			int i = ms_listQueue.FindLastIndex( f => !isFree( f ) ) + 1;
			return FrameAt( i );
		}

		static Frame FrameAt( int i )
		{
			while( ms_listQueue.Count <= i )
				ms_listQueue.Add( new Frame() );
			return ms_listQueue[i];
		}

		/// Called by the frame loop: takes the next queued frame's input.
		internal static void NextFrame()
		{
			ms_frame = ms_listQueue.Count > 0 ? ms_listQueue[0] : new Frame();
			if( ms_listQueue.Count > 0 )
				ms_listQueue.RemoveAt( 0 );

			foreach( int nId in new List<int>( ms_dictFingers.Keys ) )
			{
				Touch touch = ms_dictFingers[nId];
				if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
					ms_dictFingers.Remove( nId );
				else
				{
					touch.phase = TouchPhase.Stationary;
					touch.deltaPosition = Vector2.zero;
					ms_dictFingers[nId] = touch;
				}
			}
			foreach( Touch touch in ms_frame.listTouches )
			{
				Touch t = touch;
				t.deltaPosition = ms_dictFingers.TryGetValue( t.fingerId, out Touch old ) ? t.position - old.position : Vector2.zero;
				ms_dictFingers[t.fingerId] = t;
			}
			ms_aTouches = new List<Touch>( ms_dictFingers.Values ).ToArray();

			ms_bMouseWasDown = ms_bMouseDown;
			if( ms_frame.vMouse != null )
			{
				mousePosition = ms_frame.vMouse.Value;
				ms_bMouseDown = ms_frame.bMouseDown;
			}
		}
	}

	/// <summary> One finger on the screen in this frame. </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	/// <summary> The keys the scripts ask about. </summary>
	public enum KeyCode
	{
		A = 97,
		C = 99,
		D = 100,
		S = 115,
		W = 119,
		Escape = 27,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Menu = 319
	}
}
