// Stand-in for Prime31's iOS StoreKit plug-in (StoreKitBinding, StoreKitManager, StoreKitProduct, StoreKitTransaction).
using System;
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>
	/// The store calls. Answers come at once through StoreKitManager's events. Nothing is paid: a
	/// purchase fails unless a test has set PurchasesSucceed; a paid one waits for
	/// finishPendingTransaction while autoConfirmTransactions is off.
	/// </summary>
	public static class StoreKitBinding
	{
		/// Test setting: purchases are paid and succeed.
		public static bool PurchasesSucceed;
		/// Transactions paid and not yet finished.
		public static readonly List<StoreKitTransaction> PendingTransactions = new List<StoreKitTransaction>();

		static int ms_nTransactions;

		/// Answers each product asked for, with a price.
		public static void requestProductData( string[] productIdentifiers )
		{
			List<StoreKitProduct> list = new List<StoreKitProduct>();
			for( int i = 0; i < productIdentifiers.Length; i++ )
				list.Add( new StoreKitProduct { productIdentifier = productIdentifiers[ i ], formattedPrice = "$" + ( i + 1 ) + ".99" } );
			StoreKitManager.productListReceivedEvent?.Invoke( list );
		}

		public static void purchaseProduct( string productIdentifier, int quantity )
		{
			if( !PurchasesSucceed )
			{
				StoreKitManager.purchaseFailedEvent?.Invoke( "Payment declined: " + productIdentifier );
				return;
			}
			string strID = ( ++ms_nTransactions ).ToString();
			StoreKitTransaction transaction = new StoreKitTransaction { productIdentifier = productIdentifier, transactionIdentifier = strID,
				base64EncodedTransactionReceipt = Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( productIdentifier + ":" + strID ) ) };
			if( StoreKitManager.autoConfirmTransactions )
			{
				StoreKitManager.purchaseSuccessfulEvent?.Invoke( transaction );
				return;
			}
			PendingTransactions.Add( transaction );
			StoreKitManager.productPurchaseAwaitingConfirmationEvent?.Invoke( transaction );
		}

		public static void finishPendingTransaction( string transactionIdentifier )
		{
			PendingTransactions.RemoveAll( pending => pending.transactionIdentifier == transactionIdentifier );
		}
	}

	/// <summary> The store events the plug-in raises, and its confirmation setting. </summary>
	public static class StoreKitManager
	{
		public static bool autoConfirmTransactions = true;
		public static Action<List<StoreKitProduct>> productListReceivedEvent;
		public static Action<StoreKitTransaction> purchaseSuccessfulEvent;
		public static Action<string> purchaseFailedEvent;
		public static Action<string> purchaseCancelledEvent;
		public static Action<StoreKitTransaction> productPurchaseAwaitingConfirmationEvent;
	}

	public class StoreKitProduct
	{
		public string productIdentifier;
		public string formattedPrice;
	}

	public class StoreKitTransaction
	{
		public string productIdentifier;
		public string transactionIdentifier;
		public string base64EncodedTransactionReceipt;
	}
}
