// Stand-in for the game's servers: starts the main server, the action server and the reverse geocoder on 127.0.0.1.
using System;
using System.Threading;

namespace Servers
{
	/// <summary>
	/// Usage: Servers [mainPort] [actionPortUDP] [geocoderPort]; each port falls back to env
	/// MAIN_SERVER_PORT, ACTION_SERVER_PORT_UDP, GEOCODER_PORT, then 8080, 7777, 8081.
	/// </summary>
	public static class Program
	{
		static int GetPort( string[] astrArgs, int nIndex, string strEnv, int nDefault )
		{
			string strValue = astrArgs.Length > nIndex ? astrArgs[nIndex] : Environment.GetEnvironmentVariable( strEnv );
			return string.IsNullOrEmpty( strValue ) ? nDefault : int.Parse( strValue );
		}

		public static void Main( string[] astrArgs )
		{
			Main( astrArgs, true );
		}

		/// <summary> Starts the three servers; bWait keeps this thread waiting for ever, as the program does. </summary>
		public static void Main( string[] astrArgs, bool bWait )
		{
			ActionServer actionServer = new ActionServer( GetPort( astrArgs, 1, "ACTION_SERVER_PORT_UDP", 7777 ) );
			MainServer mainServer = new MainServer( GetPort( astrArgs, 0, "MAIN_SERVER_PORT", 8080 ), actionServer );
			Geocoder geocoder = new Geocoder( GetPort( astrArgs, 2, "GEOCODER_PORT", 8081 ) );
			Console.WriteLine( "Main server http://127.0.0.1:" + mainServer.Port + "/, action server udp 127.0.0.1:" + actionServer.Port + ", geocoder http://127.0.0.1:" + geocoder.Port + "/" );
			if( bWait )
				Thread.Sleep( Timeout.Infinite );
		}
	}
}
