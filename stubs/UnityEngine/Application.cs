// Stand-in for the Unity engine API (UnityEngine.Application, RuntimePlatform, NetworkReachability): platform and paths from settings, level loading through the player's scene builder.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// The running application. Settings: env PLATFORM (a RuntimePlatform name, default Android), DATA_DIR (persistent
	/// data folder, default a folder under the temp dir), OFFLINE (set: internet not reachable).
	/// </summary>
	public static class Application
	{
		/// Builds the objects of a level; set by the player program. Called by LoadLevel with the level's name.
		public static Action<string> SceneBuilder;
		/// The last URL given to OpenURL.
		public static string LastOpenedURL { get; private set; }

		public static string loadedLevelName { get; private set; } = "";

		public static RuntimePlatform platform
		{
			get
			{
				string str = Environment.GetEnvironmentVariable( "PLATFORM" );
				return string.IsNullOrEmpty( str ) ? RuntimePlatform.Android : Enum.Parse<RuntimePlatform>( str );
			}
		}

		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor; } }

		public static string persistentDataPath
		{
			get
			{
				string str = Environment.GetEnvironmentVariable( "DATA_DIR" );
				if( string.IsNullOrEmpty( str ) )
					str = Path.Combine( Path.GetTempPath(), "GameData" );
				Directory.CreateDirectory( str );
				return str;
			}
		}

		public static NetworkReachability internetReachability
		{
			get { return string.IsNullOrEmpty( Environment.GetEnvironmentVariable( "OFFLINE" ) ) ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		/// Inside a frame the level loads at the frame's end (as in the engine); outside, at once.
		public static void LoadLevel( string name )
		{
			FrameLoop.ms_strLevelToLoad = name;
			if( !FrameLoop.InFrame )
				DoLoadLevel();
		}

		internal static void DoLoadLevel()
		{
			string name = FrameLoop.ms_strLevelToLoad;
			FrameLoop.ms_strLevelToLoad = null;
			FrameLoop.DestroySceneObjects();
			loadedLevelName = name;
			Time.timeSinceLevelLoad = 0f;
			SceneBuilder?.Invoke( name );
		}

		public static void OpenURL( string url )
		{
			LastOpenedURL = url;
			Console.WriteLine( "OpenURL " + url );
		}

		/// Ends the frame loop at the end of the current frame (FrameLoop.HasQuit).
		public static void Quit()
		{
			FrameLoop.ms_bQuitRequested = true;
			if( !FrameLoop.InFrame )
				FrameLoop.Quit();
		}
	}

	public enum RuntimePlatform
	{
		WindowsEditor,
		WindowsPlayer,
		WindowsWebPlayer,
		IPhonePlayer,
		Android
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}
}
