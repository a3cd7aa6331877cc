// Stand-in for the Unity engine API (UnityEngine.SystemInfo, SystemLanguage): a device id kept in the data folder.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary> Device facts: the unique id is made once per data folder and kept in a file there. </summary>
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string strFile = Path.Combine( Application.persistentDataPath, "DeviceId.txt" );
				if( !File.Exists( strFile ) )
					File.WriteAllText( strFile, Guid.NewGuid().ToString( "N" ) );
				return File.ReadAllText( strFile );
			}
		}
	}

	public enum SystemLanguage
	{
		Afrikaans = 0
	}
}
