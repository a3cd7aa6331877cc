/*
 * Runs App Store purchases through the Prime31 StoreKit plugin, with one shared instance.
 * Construction turns off automatic confirmation, subscribes to the store events and starts a
 * coroutine. That coroutine waits for internet, then requests product data every 3 seconds until
 * the product list arrives and fills the price dictionary. A purchase saves its payload as the
 * pending item before calling the store. When the store reports a transaction awaiting
 * confirmation, the receipt goes to the game server and a second coroutine polls for the result.
 * Only a valid result decodes the payload, credits the currency and reports analytics; every
 * outcome clears the pending item.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class iOSInAppPurchases : InAppPurchases
{
    private static readonly ILogger Logger = Loggers.Debug;
	/// <summary>
	/// The single instance returned by GetInstance, so the store events are subscribed only once.
	/// </summary>
	protected static iOSInAppPurchases ms_instance = null;
    protected bool m_bPricesReady = false;
    protected string m_strProductID = string.Empty;
    protected string m_strTransactionID = string.Empty;
    protected string m_strTransactionReceipt = string.Empty;

    private iOSInAppPurchases(Game game) : base(game)
    {
		// Transactions are finished explicitly with finishPendingTransaction in the confirmation
		// handler and in the validation coroutine.
		StoreKitManager.autoConfirmTransactions = false;
		StoreKitManager.productListReceivedEvent += productListReceivedEvent;
		StoreKitManager.purchaseSuccessfulEvent += purchaseSuccessful;
		StoreKitManager.purchaseFailedEvent += purchaseFailedEvent;
		StoreKitManager.purchaseCancelledEvent += purchaseCancelledEvent;
        StoreKitManager.productPurchaseAwaitingConfirmationEvent += productPurchaseAwaitingConfirmationEvent;

        PrepareForPayments();
    }

    /// <summary>
    /// The first call builds the instance and starts price loading; later calls only swap in the
    /// new game object.
    /// </summary>
    public static iOSInAppPurchases GetInstance(Game game)
    {
        if (ms_instance == null)
        {
            ms_instance = new iOSInAppPurchases(game);
        }
        else
        {
            ms_instance.m_game = game;
        }

        return ms_instance;
    }

	protected void PrepareForPayments()
	{
        m_game.SharedState.StartCoroutine(PrepareForPaymentsCoRoutine());
    }

    protected void purchaseFailedEvent(string log)
	{
		Logger.Log("Purchase failed: " + log);

        // Clearing the pending item, and saving that, lets IsReadyForPurchase allow a new
        // purchase.
        m_game.SharedState.PendingPurchaseItem = string.Empty;
        m_game.WriteSharedState();
    }

    protected void purchaseCancelledEvent(string log)
	{
		Logger.Log("Purchase cancelled: " + log);

        m_game.SharedState.PendingPurchaseItem = string.Empty;
        m_game.WriteSharedState();
    }

    protected void productListReceivedEvent(List<StoreKitProduct> productList)
    {
        Logger.Log("productListReceivedEvent");
        Prime31.Utils.logObject(productList);
        // Existing prices are overwritten and new IDs are added; the ready flag is set after the
        // whole list, even if some requested IDs are missing from it.
        foreach (StoreKitProduct sp in productList)
        {
            if (m_itemPricesDict.ContainsKey(sp.productIdentifier))
                m_itemPricesDict[sp.productIdentifier] = sp.formattedPrice;
            else
                m_itemPricesDict.Add(sp.productIdentifier, sp.formattedPrice);
        }

        m_bPricesReady = true;
	}

    protected IEnumerator PrepareForPaymentsCoRoutine()
	{
        do
        {
            // Checks again every 5 seconds until internet is available, and only then asks the
            // store for prices.
            QuickCheckForInternet();
            if (!m_bInternetIsAvailable)
            {
                yield return new UnityEngine.WaitForSeconds(5f);
                Logger.Log("InAppPurchases. No internet...");
            }

        } while (!m_bInternetIsAvailable);

        // Reset before requesting, so the loop below waits for a fresh product list.
        m_bPricesReady = false;

        do
        {
            Logger.Log("StoreKitBinding.requestProductData");

            string[] strAllProductIDs = GetAllProductIDs();
            StoreKitBinding.requestProductData(strAllProductIDs);

            // The request is asynchronous; if productListReceivedEvent has not yet set the flag,
            // the request is sent again after 3 seconds.
            if (!m_bPricesReady)
            {
                yield return new UnityEngine.WaitForSeconds(3f);
                Logger.Log("InAppPurchases. Can't query normal items...");
            }

        } while (!m_bPricesReady);
	}

    protected override string[] GetAllProductIDs()
    {
        // The fixed list of 25 product IDs whose prices are requested from the store.
        string[] strAllProductIDs = { "com.talritec.battletowersuni.gold2000000",
                                      "com.talritec.battletowersuni.gold950000",
                                      "com.talritec.battletowersuni.gold370000",
                                      "com.talritec.battletowersuni.gold182000",
                                      "com.talritec.battletowersuni.gold89000",
                                      "com.talritec.battletowersuni.gold33000",
                                      "com.talritec.battletowersuni.diamonds2400",
                                      "com.talritec.battletowersuni.diamonds1160",
                                      "com.talritec.battletowersuni.diamonds448",
                                      "com.talritec.battletowersuni.diamonds220",
                                      "com.talritec.battletowersuni.diamonds108",
                                      "com.talritec.battletowersuni.diamonds40",
                                      "com.talritec.battletowersuni.gold6000000",
                                      "com.talritec.battletowersuni.gold2850000",
                                      "com.talritec.battletowersuni.gold1110000",
                                      "com.talritec.battletowersuni.gold546000",
                                      "com.talritec.battletowersuni.gold267000",
                                      "com.talritec.battletowersuni.gold99000",
                                      "com.talritec.battletowersuni.diamonds7200",
                                      "com.talritec.battletowersuni.diamonds3480",
                                      "com.talritec.battletowersuni.diamonds1344",
                                      "com.talritec.battletowersuni.diamonds660",
                                      "com.talritec.battletowersuni.diamonds324",
                                      "com.talritec.battletowersuni.diamonds120",
                                      "com.talritec.battletowers.100lp099"};

        return strAllProductIDs;
    }

    private void purchaseSuccessful(StoreKitTransaction transaction)
	{
		Logger.Log("purchased product: " + transaction);
    }

    private void productPurchaseAwaitingConfirmationEvent(StoreKitTransaction transaction)
    {
        Logger.Log("productPurchaseAwaitingConfirmationEvent: " + transaction);
        // An empty pending item means there is no saved payload for this transaction, so it is
        // failed, a toast is shown and, outside the editor, the transaction is finished.
        if (m_game.SharedState.PendingPurchaseItem == string.Empty)
        {
            RaisePurchaseFailed();
            Wrappers.OnShowToast(m_game.SharedState.Texts.GetText("ErrorPurchase"));

            if (!UnityEngine.Application.isEditor)
                StoreKitBinding.finishPendingTransaction(transaction.transactionIdentifier);
            return;
        }

        m_strProductID = transaction.productIdentifier;
        m_strTransactionID = transaction.transactionIdentifier;
        m_strTransactionReceipt = transaction.base64EncodedTransactionReceipt;

        // Sends the base64 receipt, together with the sandbox flag, for server validation; the
        // coroutine started next waits for the result.
        m_game.MainServerCommunications.StartNewPurchaseValidation(m_strTransactionReceipt, PlatformSpecifics.IsSandbox());
        m_game.SharedState.StartCoroutine(ValidatePurchaseCoroutine());
    }

    protected IEnumerator ValidatePurchaseCoroutine()
    {
        do
        {
            // Yields one frame before the first check, so the result is read no earlier than the
            // next frame.
            yield return null;

        } while (m_game.MainServerCommunications.IsPurchaseValidationInProgress());

        MainServerCommunications.EPurchaseValidationResult eResults = m_game.MainServerCommunications.GetLastPurchaseValidationResult();

        if (eResults == MainServerCommunications.EPurchaseValidationResult.Error)
        {
            Logger.LogError("Purchase validation error: " + m_game.MainServerCommunications.GetLastPurchaseValidationError());
        }

        // Error and every other non-Valid result end here; for Error, its message was logged just
        // before.
        if (eResults != MainServerCommunications.EPurchaseValidationResult.Valid)
        {
            Logger.LogError("Purchase was not confirmed to be valid.");

            // The transaction is finished even when it is invalid, and the pending item is
            // cleared, but nothing is credited.
            StoreKitBinding.finishPendingTransaction(m_strTransactionID);

            m_game.SharedState.PendingPurchaseItem = string.Empty;

            yield break;
        }

        Logger.Log("Purchase is confirmed to be valid.");

        // The payload is stored hex-encoded; once decoded, it splits on "]![" into five fields.
        // For example, "12]![4.99]![1100]![100]![D" gives 12 maps, 4.99 revenue, 1100 total, 100
        // bonus and currency "D".
        string strPayload = Global.Helper.ConvertHexToString(m_game.SharedState.PendingPurchaseItem);
        m_game.SharedState.PendingPurchaseItem = string.Empty;

        string[] strValues = strPayload.Split(new string[] {"]!["}, System.StringSplitOptions.None);
        int nMapsCompleted = int.Parse(strValues[0]);
        FixedPoint fRevenue = FixedPoint.Parse(strValues[1]);
        int nItemsCountTotal = int.Parse(strValues[2]);
        int nItemsCountBonus = int.Parse(strValues[3]);        
        string strCurrency = strValues[4];

        // Only the first character of the currency string is passed, the same character that sets
        // bDiamonds below.
        m_game.AddPendingCurrencyNotification(strCurrency[0], nItemsCountTotal);
        // The transaction is finished only after the currency notification has been queued.
        StoreKitBinding.finishPendingTransaction(m_strTransactionID);

        m_game.WriteSharedState();
        OnPurchaseDone();

        m_game.MainServerCommunications.SendIngameTransactionMessage("PurchasePanel", "Purchase", "Currency", strCurrency, nItemsCountTotal, strCurrency);
        m_game.MainServerCommunications.SendRealTransactionMessage(nMapsCompleted, fRevenue, nItemsCountTotal, nItemsCountBonus, strCurrency, m_strTransactionID, m_strTransactionReceipt, string.Empty);
        bool bDiamonds = (strCurrency[0] == 'D');
        Wrappers.OnRealPayment(m_strProductID, m_strTransactionID, fRevenue, nItemsCountTotal, bDiamonds);
    }

	public override bool HaveAllPrices()
	{
		return m_bPricesReady;
	}

	protected override void PurchaseProduct(string strProductID, string strPayload)
	{
        // The payload is saved to shared state before the store call, so it can be matched when
        // the confirmation event arrives.
        m_game.SharedState.PendingPurchaseItem = strPayload;
        m_game.WriteSharedState();

        StoreKitBinding.purchaseProduct(strProductID, 1);
    }

    protected override bool IsReadyForPurchase()
    {
        QuickCheckForInternet();
        // Allows only one purchase at a time: it needs internet, loaded prices and no pending
        // item.
        return (m_bInternetIsAvailable && HaveAllPrices() && m_game.SharedState.PendingPurchaseItem == string.Empty);
    }
}
