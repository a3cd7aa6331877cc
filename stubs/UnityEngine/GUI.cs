// Stand-in for the Unity engine API (GUI, GUISkin, GUIStyle, Gizmos, TextAsset, Font and their enums): they hold what is set on them and draw nothing.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum FontStyle
	{
		Normal,
		Bold
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4
	}

	/// <summary> How a GUI control looks. </summary>
	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
	}

	/// <summary> The styles of the GUI controls. </summary>
	public class GUISkin : Object
	{
		public GUIStyle textField = new GUIStyle();
	}

	/// <summary> Immediate-mode controls: nothing is drawn and nobody types, so a field answers the text it was given, cut to its maximum length as the engine does. </summary>
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();

		public static string TextField( Rect rect, string strText, int nMaxLength, GUIStyle style )
		{
			return strText.Length > nMaxLength ? strText.Substring( 0, nMaxLength ) : strText;
		}

		public static string PasswordField( Rect rect, string strPassword, char cMask, int nMaxLength, GUIStyle style )
		{
			return strPassword.Length > nMaxLength ? strPassword.Substring( 0, nMaxLength ) : strPassword;
		}
	}

	/// <summary> Editor scene-view drawing; nothing is drawn. </summary>
	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawIcon( Vector3 vCenter, string strName ) { }
		public static void DrawLine( Vector3 vFrom, Vector3 vTo ) { }
	}

	/// <summary> A font asset. </summary>
	public class Font : Object
	{
	}

	/// <summary> A text or binary file among the assets. </summary>
	public class TextAsset : Object
	{
		public TextAsset( string strText )
		{
			bytes = Encoding.UTF8.GetBytes( strText );
		}

		public TextAsset( byte[] aBytes )
		{
			bytes = aBytes;
		}

		public byte[] bytes { get; }

		/// The bytes read as text (UTF-8 unless a byte order mark says otherwise).
		public string text
		{
			get { return new StreamReader( new MemoryStream( bytes ), Encoding.UTF8 ).ReadToEnd(); }
		}
	}
}
