// Stand-in for Prime31's shared helpers (Prime31.Utils).
using System.Collections;

namespace Prime31
{
	public static class Utils
	{
		/// Logs an object, a list item by item.
		public static void logObject( object obj )
		{
			if( obj is IEnumerable list && !( obj is string ) )
				foreach( object item in list )
					UnityEngine.Debug.Log( item );
			else
				UnityEngine.Debug.Log( obj );
		}
	}
}
