// Stand-in for the Unity engine API (UnityEngine.PlayerPrefs): string preferences kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary> Preferences, loaded from PlayerPrefs.json on first use (and when the data folder changes), written on Save. </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> ms_dictValues;
		static string ms_strFile;

		static Dictionary<string, string> Values
		{
			get
			{
				string strFile = Path.Combine( Application.persistentDataPath, "PlayerPrefs.json" );
				if( strFile != ms_strFile )
				{
					ms_strFile = strFile;
					ms_dictValues = File.Exists( strFile ) ? JsonSerializer.Deserialize<Dictionary<string, string>>( File.ReadAllText( strFile ) ) : new Dictionary<string, string>();
				}
				return ms_dictValues;
			}
		}

		public static string GetString( string key )
		{
			return Values.TryGetValue( key, out string value ) ? value : "";
		}

		public static void SetString( string key, string value )
		{
			Values[key] = value;
		}

		public static void Save()
		{
			Dictionary<string, string> dict = Values;
			File.WriteAllText( ms_strFile, JsonSerializer.Serialize( dict ) );
		}
	}
}
