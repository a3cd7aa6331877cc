// Stand-in for Prime31's Facebook plug-in: its session (as IFacebookBinding) and Graph API helper (Facebook, HTTPVerb).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb
	{
		GET,
		POST
	}

	/// <summary> The Facebook session calls the game uses. </summary>
	public interface IFacebookBinding
	{
		bool isSessionValid();
		/// onDone is called when the log-in has ended, whether it succeeded or not.
		void login( Action onDone );
	}

	/// <summary>
	/// The session and the Graph API calls. Not logged in, and a login attempt fails, unless the
	/// setting SOCIAL_LOGIN is 1 or a test has set LoginSucceeds. Every request that reaches it is
	/// kept in Sent and printed; without a session it answers "not logged in", with one the object's
	/// id ("me" is "1", a new post gets a new id).
	/// </summary>
	public class Facebook : IFacebookBinding
	{
		/// A login attempt succeeds: from the setting SOCIAL_LOGIN=1 (a user who logs in), or set by a test.
		public static bool LoginSucceeds = Environment.GetEnvironmentVariable( "SOCIAL_LOGIN" ) == "1";
		/// Each request as its path and its parameters (an image post: "me/photos" and the PNG bytes).
		public static readonly List<KeyValuePair<string, object>> Sent = new List<KeyValuePair<string, object>>();

		public static readonly Facebook instance = new Facebook();

		bool m_bSessionValid;

		public bool isSessionValid()
		{
			return m_bSessionValid;
		}

		public void login( Action onDone )
		{
			m_bSessionValid = LoginSucceeds;
			onDone?.Invoke();
		}

		public void graphRequest( string path, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler )
		{
			Answer( path, parameters, completionHandler );
		}

		public void postImage( byte[] image, string message, Action<string, object> completionHandler )
		{
			Answer( "me/photos", image, completionHandler );
		}

		void Answer( string path, object content, Action<string, object> completionHandler )
		{
			Sent.Add( new KeyValuePair<string, object>( path, content ) );
			Debug.Log( "Facebook " + path + " " + ( content is byte[] image ? image.Length + " bytes" : string.Join( "&", ( (Dictionary<string, object>)content ).Select( pair => pair.Key + "=" + pair.Value ) ) ) );
			if( completionHandler == null )
				return;
			if( m_bSessionValid )
				completionHandler( null, new Dictionary<string, object> { { "id", path == "me" ? "1" : Sent.Count.ToString() } } );
			else
				completionHandler( "not logged in", null );
		}
	}
}
