// Part of the server stand-ins: a small HTTP listener on 127.0.0.1 that the main server and the geocoder share.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Servers
{
	/// <summary>
	/// Answers each request with the text its Answer returns (null: 404), one request at a time.
	/// </summary>
	public abstract class HttpPart
	{
		protected HttpListener m_listener = new HttpListener();

		public int Port { get; private set; }

		protected HttpPart( int nPort )
		{
			Port = nPort;
			m_listener.Prefixes.Add( "http://127.0.0.1:" + nPort + "/" );
			m_listener.Start();
			new Thread( Loop ) { IsBackground = true }.Start();
		}

		protected abstract string Answer( string strPath, NameValueCollection query, string strBody );

		protected void Loop()
		{
			while( true )
			{
				HttpListenerContext context;
				try
				{
					context = m_listener.GetContext();
				}
				catch( Exception )
				{
					return;
				}
				string strAnswer;
				try
				{
					string strBody = new StreamReader( context.Request.InputStream ).ReadToEnd();
					lock( this )
						strAnswer = Answer( context.Request.Url.AbsolutePath, context.Request.QueryString, strBody );
					context.Response.StatusCode = strAnswer == null ? 404 : 200;
				}
				catch( Exception exception )
				{
					strAnswer = exception.Message;
					context.Response.StatusCode = 400;
				}
				byte[] aBytes = Encoding.UTF8.GetBytes( strAnswer ?? "Not found" );
				context.Response.OutputStream.Write( aBytes, 0, aBytes.Length );
				context.Response.Close();
			}
		}

		public void Stop()
		{
			m_listener.Close();
		}
	}
}
