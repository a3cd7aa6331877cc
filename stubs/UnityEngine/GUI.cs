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

	/// <summary> Immediate-mode controls: nothing is drawn; a field takes the characters typed (Input.inputString) once a press began in it, and is cut to its maximum length as the engine does. </summary>
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();

		// Where the last press began (top left origin): the field there has the keyboard, as a tapped field has in the engine.
		static Vector2 ms_vPress = new Vector2( -1, -1 );

		public static string TextField( Rect rect, string strText, int nMaxLength, GUIStyle style )
		{
			return Edit( rect, strText, nMaxLength );
		}

		public static string PasswordField( Rect rect, string strPassword, char cMask, int nMaxLength, GUIStyle style )
		{
			return Edit( rect, strPassword, nMaxLength );
		}

		/// The text with the characters typed in this frame if the field has the keyboard, cut to its maximum length.
		static string Edit( Rect rect, string strText, int nMaxLength )
		{
			foreach( Touch touch in Input.touches )
				if( touch.phase == TouchPhase.Began )
					ms_vPress = new Vector2( touch.position.x, Screen.height - touch.position.y );
			if( Input.GetMouseButtonDown( 0 ) )
				ms_vPress = new Vector2( Input.mousePosition.x, Screen.height - Input.mousePosition.y );
			if( ms_vPress.x >= rect.xMin && ms_vPress.x < rect.xMax && ms_vPress.y >= rect.yMin && ms_vPress.y < rect.yMax )
				foreach( char c in Input.inputString )
					strText = c != '\b' ? strText + c : strText.Substring( 0, System.Math.Max( 0, strText.Length - 1 ) );
			return strText.Length > nMaxLength ? strText.Substring( 0, nMaxLength ) : strText;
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
