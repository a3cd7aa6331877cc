// Stand-in for the Unity engine API (UnityEngine.AndroidJavaObject, AndroidJavaClass, AndroidJNI): no Java here, calls answer the default value.
namespace UnityEngine
{
	/// <summary> A Java object: every call answers the default value of the type asked for ("" for a string, a Java object that answers the same way for an object). </summary>
	public class AndroidJavaObject
	{
		public AndroidJavaObject( string className, params object[] args )
		{
		}

		public void Call( string methodName, params object[] args )
		{
		}

		public ReturnType Call<ReturnType>( string methodName, params object[] args )
		{
			return Default<ReturnType>();
		}

		internal static T Default<T>()
		{
			if( typeof( T ) == typeof( AndroidJavaObject ) )
				return (T)(object)new AndroidJavaObject( typeof( T ).Name );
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
			return Default<FieldType>();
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
