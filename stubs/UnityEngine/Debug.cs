// Stand-in for the Unity engine API (UnityEngine.Debug): log lines printed to the console.
using System;

namespace UnityEngine
{
	/// <summary> Prints log lines to standard output (errors to standard error). </summary>
	public static class Debug
	{
		public static void Log( object message )
		{
			Console.WriteLine( message );
		}

		public static void LogError( object message )
		{
			Console.Error.WriteLine( "ERROR: " + message );
		}
	}
}
