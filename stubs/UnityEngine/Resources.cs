// Stand-in for the Unity engine API (UnityEngine.Resources): text assets read from the game's Resources folder.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary> Loads <c>&lt;folder of Assembly-CSharp.dll&gt;/Resources/&lt;path&gt;.&lt;any extension&gt;</c> as a TextAsset. </summary>
	public static class Resources
	{
		public static Object Load( string path, Type systemTypeInstance )
		{
			string strDir = AppContext.BaseDirectory;
			foreach( Assembly assembly in AppDomain.CurrentDomain.GetAssemblies() )
				if( assembly.GetName().Name == "Assembly-CSharp" )
					strDir = Path.GetDirectoryName( assembly.Location );
			string strFullPath = Path.Combine( strDir, "Resources", path );
			if( !Directory.Exists( Path.GetDirectoryName( strFullPath ) ) )
				return null;
			string[] aFiles = Directory.GetFiles( Path.GetDirectoryName( strFullPath ), Path.GetFileName( strFullPath ) + ".*" );
			if( aFiles.Length == 0 || !systemTypeInstance.IsAssignableFrom( typeof( TextAsset ) ) )
				return null;
			return new TextAsset( File.ReadAllBytes( aFiles[0] ) ) { name = Path.GetFileName( path ) };
		}

		/// Nothing is cached here, so there is nothing to unload.
		public static void UnloadUnusedAssets()
		{
		}
	}
}
