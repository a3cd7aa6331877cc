// Stand-in for the Unity engine API (UnityEngine.WWW, Ping): real HTTP and ping, with host names mapped by env HOSTS="host=127.0.0.1:port,...".
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// An HTTP GET (or POST) run on a background task. The URL's host is replaced by its entry in HOSTS; a host that is
	/// neither mapped nor local is not contacted and the request ends with an error.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient ms_client = new HttpClient();
		volatile bool m_bDone;
		string m_strText = "";
		string m_strError;

		public WWW( string url )
		{
			Task.Run( () => Fetch( url, null ) );
		}

		/// An HTTP POST of the bytes.
		public WWW( string url, byte[] postData )
		{
			Task.Run( () => Fetch( url, postData ) );
		}

		public bool isDone { get { return m_bDone; } }
		public string text { get { return m_strText; } }
		public string error { get { return m_strError; } }

		async Task Fetch( string url, byte[] postData )
		{
			try
			{
				Uri uri = MapHost( new Uri( url ) );
				HttpResponseMessage response = ( postData == null ) ? await ms_client.GetAsync( uri ) : await ms_client.PostAsync( uri, new ByteArrayContent( postData ) );
				m_strText = await response.Content.ReadAsStringAsync();
				if( !response.IsSuccessStatusCode )
					m_strError = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch( Exception e )
			{
				m_strError = e.Message;
			}
			m_bDone = true;
		}

		/// The address HOSTS gives for the URL's host; throws for an outside host that HOSTS does not map.
		internal static Uri MapHost( Uri uri )
		{
			foreach( string strEntry in ( Environment.GetEnvironmentVariable( "HOSTS" ) ?? "" ).Split( ',', StringSplitOptions.RemoveEmptyEntries ) )
			{
				string[] a = strEntry.Split( '=' );
				if( a[0].Trim().Equals( uri.Host, StringComparison.OrdinalIgnoreCase ) )
					return new UriBuilder( uri ) { Host = a[1].Trim().Split( ':' )[0], Port = a[1].Contains( ':' ) ? int.Parse( a[1].Trim().Split( ':' )[1] ) : uri.Port }.Uri;
			}
			if( !uri.IsLoopback )
				throw new HttpRequestException( "Could not resolve host: " + uri.Host + " (not in HOSTS)" );
			return uri;
		}
	}

	/// <summary> A ping on a background task; only local addresses answer (others are never reached, so never done). </summary>
	public class Ping
	{
		volatile bool m_bDone;
		int m_nTime = -1;

		public Ping( string address )
		{
			if( Uri.TryCreate( "http://" + address, UriKind.Absolute, out Uri uri ) && uri.IsLoopback )
				Task.Run( () =>
				{
					PingReply reply = new System.Net.NetworkInformation.Ping().Send( address, 1000 );
					m_nTime = (int)reply.RoundtripTime;
					m_bDone = reply.Status == IPStatus.Success;
				} );
		}

		public bool isDone { get { return m_bDone; } }
		public int time { get { return m_bDone ? m_nTime : -1; } }
	}
}
