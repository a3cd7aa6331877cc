// Stand-in for the editor's inspector: gives each inspector field of a scene's component a blank placeholder.
using System;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Fills the inspector fields (public or [SerializeField]) that the scene left empty: a blank
	/// texture named after the field in each FastTexture, a silent AudioClip, an empty prefab, a
	/// placeholder BMFont description for each font asset; arrays get ArrayLength entries.
	/// </summary>
	public static class Placeholders
	{
		public const int ArrayLength = 128;

		public static T Fill<T>( T component ) where T : Component
		{
			foreach( FieldInfo field in component.GetType().GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ) )
			{
				if( ( !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null ) || field.GetValue( component ) != null )
					continue;
				Type type = field.FieldType;
				if( type.IsArray && Blank( type.GetElementType(), field.Name ) != null )
				{
					Array array = Array.CreateInstance( type.GetElementType(), ArrayLength );
					for( int n = 0; n < ArrayLength; ++n )
						array.SetValue( Blank( type.GetElementType(), field.Name + n ), n );
					field.SetValue( component, array );
				}
				else
					field.SetValue( component, Blank( type, field.Name ) );
			}
			return component;
		}

		static object Blank( Type type, string strName )
		{
			if( type == typeof( FastTexture ) )
				return new FastTexture( new Texture2D( 64, 64, TextureFormat.RGBA32, false ) { name = strName } );
			if( type == typeof( Texture2D ) )
				return new Texture2D( 64, 64, TextureFormat.RGBA32, false ) { name = strName };
			if( type == typeof( AudioClip ) )
				return new AudioClip() { name = strName };
			if( type == typeof( GameObject ) )
				return Prefab( strName );
			if( type == typeof( Material ) )
				return new Material( Shader.Find( "Diffuse" ) );
			if( type == typeof( Font ) )
				return new Font();
			if( type == typeof( TextAsset ) )
				return new TextAsset( FontDescription() ) { name = strName };
			return null;
		}

		/// <summary> An empty prefab with the renderers and animation a model looks for, and two bones (a dying warrior's soul leaves from the third transform). </summary>
		public static GameObject Prefab( string strName )
		{
			GameObject go = new GameObject( strName );
			go.AddComponent<MeshRenderer>();
			go.AddComponent<SkinnedMeshRenderer>();
			go.AddComponent<Animation>();
			Transform root = new GameObject( "Root" ).transform;
			root.parent = go.transform;
			new GameObject( "Spine" ).transform.parent = root;
			return go;
		}

		/// <summary> A font in the text format AngelFont reads: every glyph the same 8x16 box. </summary>
		static string FontDescription()
		{
			StringBuilder sb = new StringBuilder( "info size=16 customoffsetx=0 customoffsety=0\ncommon lineHeight=16 base=13 scaleW=64 scaleH=64\n" );
			for( int n = 32; n < 1280; ++n )
				sb.Append( "char id=" + n + " x=0 y=0 width=8 height=16 xoffset=0 yoffset=0 xadvance=8\n" );
			return sb.ToString();
		}
	}
}
