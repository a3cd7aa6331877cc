// Stand-in for Prime31's Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo).
using System;
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>
	/// The billing calls. Answers come at once through GoogleIABManager's events. Nothing is paid:
	/// a purchase fails unless a test has set PurchasesSucceed; a bought product stays owned until
	/// it is consumed, and inventory queries list it.
	/// </summary>
	public static class GoogleIAB
	{
		/// Test setting: purchases are paid and succeed.
		public static bool PurchasesSucceed;

		static readonly List<GooglePurchase> ms_listOwned = new List<GooglePurchase>();
		static int ms_nOrders;

		public static void init( string publicKey )
		{
			GoogleIABManager.billingSupportedEvent?.Invoke();
		}

		/// Lists the owned purchases among skus, and each sku with a price.
		public static void queryInventory( string[] skus )
		{
			List<GooglePurchase> listPurchases = ms_listOwned.FindAll( purchase => Array.IndexOf( skus, purchase.productId ) >= 0 );
			List<GoogleSkuInfo> listSkus = new List<GoogleSkuInfo>();
			for( int i = 0; i < skus.Length; i++ )
				listSkus.Add( new GoogleSkuInfo { productId = skus[ i ], price = "$" + ( i + 1 ) + ".99" } );
			GoogleIABManager.queryInventorySucceededEvent?.Invoke( listPurchases, listSkus );
		}

		public static void purchaseProduct( string sku, string developerPayload )
		{
			if( !PurchasesSucceed )
			{
				GoogleIABManager.purchaseFailedEvent?.Invoke( "Payment declined", 6 );
				return;
			}
			GooglePurchase purchase = new GooglePurchase { productId = sku, orderId = "GPA.0000-" + ( ++ms_nOrders ), developerPayload = developerPayload, signature = "" };
			ms_listOwned.Add( purchase );
			string strData = "{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + sku + "\",\"developerPayload\":\"" + developerPayload + "\"}";
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent?.Invoke( strData, purchase.signature );
			GoogleIABManager.purchaseSucceededEvent?.Invoke( purchase );
		}

		public static void consumeProduct( string sku )
		{
			GooglePurchase purchase = ms_listOwned.Find( owned => owned.productId == sku );
			if( purchase == null )
			{
				GoogleIABManager.consumePurchaseFailedEvent?.Invoke( "Item not owned: " + sku );
				return;
			}
			ms_listOwned.Remove( purchase );
			GoogleIABManager.consumePurchaseSucceededEvent?.Invoke( purchase );
		}

		public static void consumeProducts( string[] skus )
		{
			foreach( string sku in skus )
				consumeProduct( sku );
		}
	}

	/// <summary> The billing events the plug-in raises. </summary>
	public static class GoogleIABManager
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent;
		public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static Action<string> queryInventoryFailedEvent;
		public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static Action<string> consumePurchaseFailedEvent;
		public static Action<GooglePurchase> purchaseSucceededEvent;
		public static Action<string, int> purchaseFailedEvent;
	}

	public class GooglePurchase
	{
		public string productId;
		public string orderId;
		public string developerPayload;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
	}
}
