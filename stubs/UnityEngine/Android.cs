// Stand-in for the Unity engine API (UnityEngine.AndroidJavaObject, AndroidJavaClass, AndroidJNI): no Java here, each call is printed and answers the default value.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// A Java object: every call is printed ("Java class.method(arguments)") and answers the default value of the type
	/// asked for ("" for a string, a Java object that answers the same way for an object).
	/// </summary>
	public class AndroidJavaObject
	{
		protected readonly string m_strClassName;

		public AndroidJavaObject( string className, params object[] args )
		{
			m_strClassName = className;
		}

		public void Call( string methodName, params object[] args )
		{
			Debug.Log( "Java " + m_strClassName + "." + methodName + "(" + string.Join( ", ", args.Select( Describe ) ) + ")" );
		}

		public ReturnType Call<ReturnType>( string methodName, params object[] args )
		{
			Call( methodName, args );
			return Default<ReturnType>( m_strClassName + "." + methodName + "()" );
		}

		/// <summary> An argument as printed: an array as its items, a Java object as its class, anything else as its text. </summary>
		static string Describe( object arg )
		{
			if( arg is Array array )
				return "[" + string.Join( ", ", array.Cast<object>().Select( Describe ) ) + "]";
			return arg is AndroidJavaObject javaObject ? javaObject.m_strClassName : Convert.ToString( arg );
		}

		/// <summary> The default value of the type; an object is a Java object of the class named. </summary>
		internal static T Default<T>( string strClassName )
		{
			if( typeof( T ) == typeof( AndroidJavaObject ) )
				return (T)(object)new AndroidJavaObject( strClassName );
			return typeof( T ) == typeof( string ) ? (T)(object)"" : default( T );
		}
	}

	/// <summary> A Java class: static fields answer the default value, as a Java object's calls do. </summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass( string className ) : base( className )
		{
		}

		public FieldType GetStatic<FieldType>( string fieldName )
		{
			return Default<FieldType>( m_strClassName + "." + fieldName );
		}
	}

	/// <summary> The Java native interface: version 0, threads attach and detach with no effect. </summary>
	public static class AndroidJNI
	{
		public static int GetVersion()
		{
			return 0;
		}

		public static int AttachCurrentThread()
		{
			return 0;
		}

		public static int DetachCurrentThread()
		{
			return 0;
		}
	}
}
