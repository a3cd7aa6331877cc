// Stand-in for Prime31's Twitter plug-in for Android (TwitterAndroid, TwitterManager).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// The Twitter calls. Not logged in, and a login attempt fails, unless the setting SOCIAL_LOGIN
	/// is 1 or a test has set LoginSucceeds; posts and requests are kept in Sent and printed.
	/// </summary>
	public static class TwitterAndroid
	{
		/// A login attempt succeeds: from the setting SOCIAL_LOGIN=1 (a user who logs in), or set by a test.
		public static bool LoginSucceeds = Environment.GetEnvironmentVariable( "SOCIAL_LOGIN" ) == "1";
		/// Each status update ("status: text") and request ("METHOD path key=value&...") that reached the plug-in.
		public static readonly List<string> Sent = new List<string>();

		static bool ms_bLoggedIn;

		public static void init( string consumerKey, string consumerSecret, string callbackUrlScheme )
		{
		}

		public static bool isLoggedIn()
		{
			return ms_bLoggedIn;
		}

		public static void showLoginDialog( bool useExternalBrowserForAuthentication )
		{
			ms_bLoggedIn = LoginSucceeds;
			if( ms_bLoggedIn )
				TwitterManager.loginSucceededEvent?.Invoke( "player" );
			else
				TwitterManager.loginFailedEvent?.Invoke( "Twitter login failed" );
		}

		public static void postStatusUpdate( string status )
		{
			Send( "status: " + status );
		}

		public static void performRequest( string methodType, string path, Dictionary<string, string> parameters )
		{
			List<string> list = new List<string>();
			if( parameters != null )
				foreach( KeyValuePair<string, string> pair in parameters )
					list.Add( pair.Key + "=" + pair.Value );
			Send( methodType + " " + path + " " + string.Join( "&", list ) );
		}

		static void Send( string strSent )
		{
			Sent.Add( strSent );
			Debug.Log( "Twitter " + strSent );
		}
	}

	/// <summary> The login events; a successful login passes the user name. </summary>
	public static class TwitterManager
	{
		public static Action<string> loginSucceededEvent;
		public static Action<string> loginFailedEvent;
	}
}
