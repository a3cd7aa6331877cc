using System;
using System.IO;
using UnityEngine;

/// <summary>
/// What differs between platforms: the Android and iPhone builds get their plug-in wrappers, every
/// other platform the null forms.
/// </summary>
public static class PlatformSpecifics
{
	public static class Factory
	{
		public static IGeneralWrappers CreateWrappers()
		{
			if( Platform.IsUnityAndroid )
				return new AndroidGeneralWrappers();
			if( Platform.IsUnityIPhone )
				return new iPhoneGeneralWrappers();
			return new NullGeneralWrappers();
		}

		public static InAppPurchases CreateInAppPurchases( Game game )
		{
			if( Platform.IsUnityAndroid )
				return AndroidInAppPurchases.GetInstance( game );
			if( Platform.IsUnityIPhone )
				return iOSInAppPurchases.GetInstance( game );
			return NullInAppPurchases.GetInstance( game );
		}

		public static IOpenGraph CreateOpenGraph()
		{
			if( Platform.IsUnityAndroid || Platform.IsUnityIPhone )
				return new RealOpenGraph();
			return new NullOpenGraph();
		}

		public static ITwitterWrapper CreateTwitterWrapper()
		{
			if( Platform.IsUnityAndroid )
				return new AndroidTwitterWrapper();
			if( Platform.IsUnityIPhone )
				return new iPhoneTwitterWrapper();
			return new NullTwitterWrapper();
		}

		/// <summary>
		/// The Facebook plug-in exists only in the Android and iPhone builds; elsewhere there is none.
		/// </summary>
		public static Prime31.IFacebookBinding CreateFacebookBinding()
		{
			if( Platform.IsUnityAndroid || Platform.IsUnityIPhone )
				return Prime31.Facebook.instance;
			return null;
		}
	}

	/// <summary>
	/// Development builds have their store receipts checked against the store's sandbox.
	/// </summary>
	public static bool IsSandbox()
	{
#if DEBUG
		return true;
#else
		return false;
#endif
	}

	/// <summary>
	/// A new file for each screenshot, e.g. "Screenshot_Order_20240131_235959.png" in the app's data
	/// folder.
	/// </summary>
	public static string GetScreenshotFileName( Game game )
	{
		string strName = "Screenshot_" + game.SharedState.Side + "_" + DateTime.Now.ToString( "yyyyMMdd_HHmmss" ) + ".png";
		return Path.Combine( Application.persistentDataPath, strName );
	}

	/// <summary>
	/// Appended to a Twitter post: the game's tag and the post link of this platform, named as the
	/// Facebook post links are.
	/// </summary>
	public static string GetTwitterPostTagsAndLink()
	{
		string strLink = Platform.IsUnityIPhone ? "http://short.example/battle_twpost" : "http://short.example/twpost_tower";
		return "#TwoSides " + strLink;
	}
}
