/*
 * Each Serialize overload flattens its pairs into one array of alternating keys and values and
 * joins it; each Deserialize overload splits a string and pairs the parts back up, the typed and
 * dictionary forms going through the string-array forms with "|". Nothing is escaped, so keys and
 * values must not contain the separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Writes key/value pairs as one string, "key1|value1|key2|value2" (or with a given separator),
/// and reads them back.
/// </summary>
public static class Serializer
{
	const string Separator = "|";

	public static string Serialize<TValue>( string[] astrKeys, TValue[] aValues )
	{
		return Serialize( Separator, astrKeys, aValues.Select( value => value.ToString() ).ToArray() );
	}

	public static string Serialize( string strSeparator, string[] astrKeys, string[] astrValues )
	{
		// Values are taken by the keys' indices, so astrValues needs at least as many entries;
		// keys {"a","b"} and values {"1","2"} give "a|1|b|2".
		string[] astrParts = new string[ astrKeys.Length * 2 ];
		for( int i = 0; i < astrKeys.Length; i++ )
		{
			astrParts[ i * 2 ] = astrKeys[ i ];
			astrParts[ i * 2 + 1 ] = astrValues[ i ];
		}
		return string.Join( strSeparator, astrParts );
	}

	public static string Serialize<TKey, TValue>( Dictionary<TKey, TValue> dict, Func<TValue, string> valueToString )
	{
		return Serialize( Separator, dict.Keys.Select( key => key.ToString() ).ToArray(), dict.Values.Select( valueToString ).ToArray() );
	}

	public static void Deserialize<TValue>( string str, Func<string, TValue> parseValue, out string[] astrKeys, out TValue[] aValues )
	{
		string[] astrValues;
		Deserialize( str, Separator, out astrKeys, out astrValues );
		aValues = astrValues.Select( parseValue ).ToArray();
	}

	/// <summary> An empty string gives no pairs. </summary>
	public static void Deserialize( string str, string strSeparator, out string[] astrKeys, out string[] astrValues )
	{
		string[] astrParts = str.Split( new string[] { strSeparator }, StringSplitOptions.None );
		// Halving rounds down, so an odd count of parts drops the last one: "a|1|b" gives the
		// single pair a=1.
		astrKeys = new string[ astrParts.Length / 2 ];
		astrValues = new string[ astrParts.Length / 2 ];
		for( int i = 0; i < astrKeys.Length; i++ )
		{
			astrKeys[ i ] = astrParts[ i * 2 ];
			astrValues[ i ] = astrParts[ i * 2 + 1 ];
		}
	}

	public static void Deserialize<TKey, TValue>( string str, Func<string, TKey> parseKey, Func<string, TValue> parseValue, out Dictionary<TKey, TValue> dict )
	{
		string[] astrKeys;
		string[] astrValues;
		Deserialize( str, Separator, out astrKeys, out astrValues );
		dict = new Dictionary<TKey, TValue>();
		for( int i = 0; i < astrKeys.Length; i++ )
		{
			// Assigning through the indexer lets a repeated key keep its last value instead of
			// throwing.
			dict[ parseKey( astrKeys[ i ] ) ] = parseValue( astrValues[ i ] );
		}
	}
}
