// Stand-in for the Unity player: starts the game at a scene and runs the engine stand-in's frame loop with scripted input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Usage: Player [--scene NAME] [--frames N] [--input FILE] [--script "FRAME CMD ...; ..."]
	/// [--sleep MS] [--no-servers]. Input lines: "FRAME tap X Y", "FRAME hold X Y FRAMES",
	/// "FRAME drag X1 Y1 X2 Y2 [FRAMES]", "FRAME key NAME", "FRAME pause|resume|quit",
	/// "FRAME focus on|off", "FRAME type TEXT", "FRAME wheel AXIS" (kept until the next wheel), "FRAME show"; X, Y are the game's screen pixels (0,0 at the top left).
	/// </summary>
	public static class Program
	{
		static string ms_strLastStage;

		public static int Main( string[] astrArgs )
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			string strScene = "Intro";
			int nFrames = 0, nSleep = 2;
			bool bServers = true;
			List<string> listScript = new List<string>();
			for( int n = 0; n < astrArgs.Length; ++n )
			{
				switch( astrArgs[n] )
				{
				case "--scene": strScene = astrArgs[++n]; break;
				case "--frames": nFrames = int.Parse( astrArgs[++n] ); break;
				case "--sleep": nSleep = int.Parse( astrArgs[++n] ); break;
				case "--input": listScript.AddRange( File.ReadAllLines( astrArgs[++n] ) ); break;
				case "--script": listScript.AddRange( astrArgs[++n].Split( ';' ) ); break;
				case "--no-servers": bServers = false; break;
				default: Console.Error.WriteLine( "Unknown argument " + astrArgs[n] ); return 2;
				}
			}
			if( bServers )
				StartServers();
			Boot( strScene );
			while( !FrameLoop.HasQuit && ( nFrames == 0 || FrameLoop.FrameCount < nFrames ) )
			{
				foreach( string strLine in listScript )
					Apply( strLine, FrameLoop.FrameCount + 1 );
				Step();
				Thread.Sleep( nSleep );
			}
			Console.WriteLine( "Stopped after frame " + FrameLoop.FrameCount );
			return 0;
		}

		/// <summary> Starts the three server stand-ins in this process, on the ports their settings give. </summary>
		static void StartServers()
		{
			if( Environment.GetEnvironmentVariable( "HOSTS" ) == null )
				Environment.SetEnvironmentVariable( "HOSTS", "ws.geonames.org=127.0.0.1:" + ( Environment.GetEnvironmentVariable( "GEOCODER_PORT" ) ?? "8081" ) );
			Servers.Program.Main( new string[0], false );
		}

		/// <summary> Loads the first scene, as the engine does when it starts. </summary>
		public static void Boot( string strScene )
		{
			ms_strLastStage = null;
			Application.SceneBuilder = Scenes.Build;
			Application.LoadLevel( strScene );
		}

		/// <summary> Runs one frame and prints a stage switch. </summary>
		public static void Step()
		{
			FrameLoop.RunFrame();
			string strStage = CurrentStage();
			if( strStage != null && strStage != ms_strLastStage )
				Console.WriteLine( "Stage " + strStage + " (frame " + FrameLoop.FrameCount + ")" );
			ms_strLastStage = strStage;
		}

		public static Game Game
		{
			get
			{
				GameObject go = GameObject.Find( "Game" );
				return go == null ? null : go.GetComponent<Game>();
			}
		}

		public static string CurrentStage()
		{
			Game game = Game;
			return ( game == null || game.StageManager == null || game.StageManager.StageCurrent == null ) ? null : game.StageManager.StageCurrent.name;
		}

		/// <summary> Queues the input of a script line meant for this frame. </summary>
		public static void Apply( string strLine, int nFrame )
		{
			string[] a = strLine.Trim().Split( ' ', StringSplitOptions.RemoveEmptyEntries );
			if( a.Length < 2 || a[0].StartsWith( "#" ) || int.Parse( a[0] ) != nFrame )
				return;
			switch( a[1] )
			{
			case "tap": Touch( int.Parse( a[2] ), int.Parse( a[3] ), int.Parse( a[2] ), int.Parse( a[3] ), 1 ); break;
			case "hold": Touch( int.Parse( a[2] ), int.Parse( a[3] ), int.Parse( a[2] ), int.Parse( a[3] ), int.Parse( a[4] ) ); break;
			case "drag": Touch( int.Parse( a[2] ), int.Parse( a[3] ), int.Parse( a[4] ), int.Parse( a[5] ), a.Length > 6 ? int.Parse( a[6] ) : 10 ); break;
			case "key": Input.QueueKey( Enum.Parse<KeyCode>( a[2] ) ); break;
			case "type": Input.QueueText( string.Join( " ", a, 2, a.Length - 2 ) ); break;
			case "wheel": Input.SetAxis( "Mouse ScrollWheel", float.Parse( a[2] ) ); break;
			case "pause": FrameLoop.Pause( true ); break;
			case "resume": FrameLoop.Pause( false ); break;
			case "focus": FrameLoop.Focus( a[2] == "on" ); break;
			case "quit": FrameLoop.Quit(); break;
			case "show": Show(); break;
			}
		}

		/// <summary>
		/// A finger down at the first point, moved to the second over the frames, then lifted there
		/// (the game reads no position from a lifted finger, so it reaches the end point a frame before).
		/// </summary>
		public static void Touch( int nX1, int nY1, int nX2, int nY2, int nFrames )
		{
			bool bTouches = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
			int nMoves = Math.Max( nFrames - 1, 1 );
			for( int n = 0; n <= nFrames; ++n )
			{
				int nStep = Math.Min( n, nMoves );
				Vector2 v = new Vector2( nX1 + ( nX2 - nX1 ) * nStep / nMoves, Screen.height - ( nY1 + ( nY2 - nY1 ) * nStep / nMoves ) );
				if( bTouches )
					Input.QueueTouch( 0, n == 0 ? TouchPhase.Began : n == nFrames ? TouchPhase.Ended : TouchPhase.Moved, v );
				else
					Input.QueueMouse( v, n < nFrames );
			}
		}

		/// <summary> Prints each visible sprite's texture name and screen rectangle and each visible text. </summary>
		public static void Show()
		{
			Game game = Game;
			if( game == null || game.World == null )
				return;
			foreach( Entity2D entity in game.World.AllRenderableEntities2D() )
			{
				if( !entity.Rendering )
					continue;
				FixedPoint fW = entity.Width * entity.Scale, fH = entity.Height * entity.Scale;
				string strRect = ( entity.CenterPos.x - fW / 2 ).ToInt() + " " + ( entity.CenterPos.y - fH / 2 ).ToInt() + " " + fW.ToInt() + " " + fH.ToInt();
				Sprite2D sprite = entity as Sprite2D;
				Text text = entity as Text;
				if( sprite != null && sprite.Texture != null )
					Console.WriteLine( "show sprite " + sprite.Texture.Name + " " + strRect );
				else if( text != null && text.Value.Length > 0 )
					Console.WriteLine( "show text \"" + text.Value + "\" " + strRect );
			}
		}
	}
}
