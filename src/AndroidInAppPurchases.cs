/*
 * Runs Google Play in-app billing through the Prime31 GoogleIAB plugin as a single shared
 * instance. The constructor subscribes handlers to the static GoogleIABManager events and starts a
 * coroutine. That coroutine waits for internet, initialises billing, queries the normal and then
 * the bonus product inventories to fill the price dictionary, and consumes any owned purchases,
 * retrying each stage until it succeeds. The coroutine and the handlers talk only through flags:
 * the coroutine sets a waiting flag, makes the plugin call, and polls every two seconds until a
 * handler clears the flag and records the result. After each successful or failed purchase the
 * same readiness sequence runs again.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class AndroidInAppPurchases : InAppPurchases
{
  private static readonly ILogger Logger = Loggers.Null;

  /// <summary>
  /// Private so that GetInstance is the only path here, which keeps the static plugin events from
  /// being subscribed more than once.
  /// </summary>
  private AndroidInAppPurchases(Game game)
    : base(game)
  {
    GoogleIABManager.billingSupportedEvent += onBillingSupportedEvent;
    GoogleIABManager.billingNotSupportedEvent += onBillingNotSupportedEvent;
    GoogleIABManager.queryInventorySucceededEvent += onQueryInventorySucceededEvent;
    GoogleIABManager.queryInventoryFailedEvent += onQueryInventoryFailedEvent;
    GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += onAwaitingVerificationEvent;
    GoogleIABManager.consumePurchaseSucceededEvent += onConsumePurchaseSucceededEvent;
    GoogleIABManager.consumePurchaseFailedEvent += onConsumePurchaseFailedEvent;
    GoogleIABManager.purchaseSucceededEvent += onPurchaseSucceededEvent;
    GoogleIABManager.purchaseFailedEvent += onPurchaseFailedEvent;

    // Readiness checks start as soon as the instance is created, so prices and billing status
    // begin loading before any purchase is requested.
    PrepareForPayments();
  }

  /// <summary>
  /// Result flags set by event handlers; IsReadyForPurchase needs all four, and HaveAllPrices needs
  /// the two connection flags.
  /// </summary>
  private bool m_bBillingIsSupported = false;
  private bool m_bCanConnectToGoogle1 = false;
  private bool m_bCanConnectToGoogle2 = false;
  private bool m_bAllItemsConsumed = false;

  /// <summary>
  /// Guard that stops PrepareForPayments from starting a second coroutine while one is still
  /// running.
  /// </summary>
  private bool m_bPreparingForPayments = false;
  private bool m_bWaitingForBillingSupportedEvent = false;
  private bool m_bWaitingForQueryNormalItemsEvent = false;
  private bool m_bWaitingForQueryBonusItemsEvent = false;
  private bool m_bWaitingForProductConsumption = false;

  /// <summary>
  /// Purchases reported by inventory queries that still need consuming; the consume-success handler
  /// clears it.
  /// </summary>
  private readonly List<GooglePurchase> m_currentPurchasesList = new List<GooglePurchase>();

  private static AndroidInAppPurchases ms_instance = null;
  /// <summary>
  /// Filled by the awaiting-verification event and forwarded to the server in
  /// onPurchaseSucceededEvent, so it holds whatever arrived most recently.
  /// </summary>
  private string m_strPurchaseData = string.Empty;

  public static AndroidInAppPurchases GetInstance(Game game) {
    if (ms_instance == null) {
      ms_instance = new AndroidInAppPurchases(game);
    } else {
      // A later call rebinds the existing instance to the new game; the handlers and any running
      // coroutine stay in place.
      ms_instance.m_game = game;
    }
    return ms_instance;
  }

  public override bool HaveAllPrices() {
    return m_bCanConnectToGoogle1 && m_bCanConnectToGoogle2;
  }
  
  private void onAwaitingVerificationEvent(string strPurchaseData, string strSignature) {
    Logger.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + strPurchaseData + ", signature: " + strSignature);
    m_strPurchaseData = strPurchaseData;
  }

  /// <summary>
  /// Refreshes the internet flag first, so a lost connection blocks purchases even when billing
  /// preparation has finished.
  /// </summary>
  protected override bool IsReadyForPurchase() {
    QuickCheckForInternet();
    return m_bInternetIsAvailable && m_bBillingIsSupported && m_bCanConnectToGoogle1 && m_bCanConnectToGoogle2 && m_bAllItemsConsumed;
  }
  
  private string[] GetAllGoogleNormalProductIDs() {
    return new []{
      "com.talritec.battletowers.gold01x2",
      "com.talritec.battletowers.gold02x2",
      "com.talritec.battletowers.gold03x2",
      "com.talritec.battletowers.gold04x2",
      "com.talritec.battletowers.gold05x2",
      "com.talritec.battletowers.gold06x2",

      "com.talritec.battletowers.diamonds01x2",
      "com.talritec.battletowers.diamonds02x2",
      "com.talritec.battletowers.diamonds03x2",
      "com.talritec.battletowers.diamonds04x2",
      "com.talritec.battletowers.diamonds05x2",
      "com.talritec.battletowers.diamonds06x2"
      };
  }

  protected string[] GetAllGoogleBonusProductIDs() {
    return new[]{
      "com.talritec.battletowers.gold01x6",
      "com.talritec.battletowers.gold02x6",
      "com.talritec.battletowers.gold03x6",
      "com.talritec.battletowers.gold04x6",
      "com.talritec.battletowers.gold05x6",
      "com.talritec.battletowers.gold06x6",
      
      "com.talritec.battletowers.diamonds01x6",
      "com.talritec.battletowers.diamonds02x6",
      "com.talritec.battletowers.diamonds03x6",
      "com.talritec.battletowers.diamonds04x6",
      "com.talritec.battletowers.diamonds05x6",
      "com.talritec.battletowers.diamonds06x6",
      
      "com.talritec.battletowers.100lp099.android",
    };
  }
  
  /// <summary>
  /// Normal IDs come first and bonus IDs after them: 12 + 13 gives 25 entries.
  /// </summary>
  protected override string[] GetAllProductIDs()
  {
    string[] allGoogleNormalProductIDs = GetAllGoogleNormalProductIDs();
    string[] allGoogleBonusProductIDs = GetAllGoogleBonusProductIDs();
    List<string> result = new List<string>();
    result.AddRange(allGoogleNormalProductIDs);
    result.AddRange(allGoogleBonusProductIDs);
    return result.ToArray();
  }

  protected override void PurchaseProduct(string strProductID, string strPayload)
  {
    GoogleIAB.purchaseProduct(strProductID, strPayload);
  }

  /// <summary>
  /// Forcing resets m_bAllItemsConsumed so purchases stay blocked until the new run consumes them;
  /// if a run is already active, nothing changes, including the flag.
  /// </summary>
  private void PrepareForPayments(bool bForceCheckItemConsumption = false)
  {
    if (!m_bPreparingForPayments)
    {
      if (bForceCheckItemConsumption)
        m_bAllItemsConsumed = false;
      
      m_game.SharedState.StartCoroutine(PrepareForPaymentsCoRoutine());
    }
  }
  
  private IEnumerator PrepareForPaymentsCoRoutine()
  {
    m_bPreparingForPayments = true;

    Logger.Log("InAppPurchases. Started checking...");

    // Polls every five seconds until an internet connection is found.
    do
    {
      QuickCheckForInternet();
      if (!m_bInternetIsAvailable)
      {
        yield return new UnityEngine.WaitForSeconds(5.0f);
        Logger.Log("InAppPurchases. No internet...");
      }
    }
    while (!m_bInternetIsAvailable);

    // Either billing handler clears the waiting flag; if only the not-supported handler fires, the
    // loop waits ten seconds and calls init again.
    while (!m_bBillingIsSupported)
    {
      m_strLastErrorMsg = m_game.SharedState.Texts.GetText("ErrorBillingIssue");
      m_bWaitingForBillingSupportedEvent = true;
      string publicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
      Logger.Log("Call GoogleIAB.init()");
      GoogleIAB.init(publicKey);

      while (m_bWaitingForBillingSupportedEvent)
      {
        yield return new UnityEngine.WaitForSeconds(2.0f);
        Logger.Log("m_bWaitingForBillingSupportedEvent");
      }

      if (!m_bBillingIsSupported)
      {
        yield return new UnityEngine.WaitForSeconds(10.0f);
        Logger.Log("InAppPurchases. Billing is not supported...");
      }
    }
    // From here on a stall is reported as a connection problem, not a billing problem.
    m_strLastErrorMsg = m_game.SharedState.Texts.GetText("ErrorGoogleConnection");
    
    // If consumption fails, m_bAllItemsConsumed stays false and the whole sequence repeats,
    // including both inventory queries.
    do
    {
      // Reset so the check after the wait reflects only this attempt.
      m_bCanConnectToGoogle1= false;

      do
      {
        m_bWaitingForQueryNormalItemsEvent = true;
        Logger.Log("GoogleIAB.queryNormalInventory");

        string[] strAllGoogleProductIDs = GetAllGoogleNormalProductIDs();
        GoogleIAB.queryInventory(strAllGoogleProductIDs);

        // Cleared by either the query-succeeded or the query-failed handler.
        while (m_bWaitingForQueryNormalItemsEvent)
        {
          yield return new UnityEngine.WaitForSeconds(2.0f);
          Logger.Log("m_bWaitingForQueryNormalItemsEvent");
        }

        if (!m_bCanConnectToGoogle1)
        {
          yield return new UnityEngine.WaitForSeconds(3.0f);
          Logger.Log("InAppPurchases. Can't query normal items...");
        }
      }
      while (!m_bCanConnectToGoogle1);

      // An empty list means nothing owned is waiting to be consumed.
      m_bAllItemsConsumed = (m_currentPurchasesList.Count == 0);

      if (!m_bAllItemsConsumed)
      {
        m_bWaitingForProductConsumption = true;

        // A single purchase uses the single-product call; more than one uses the batch call with
        // every product ID.
        if (m_currentPurchasesList.Count == 1)
        {
          Logger.Log("Call GoogleIAB.consumeProduct('" + m_currentPurchasesList[0].productId + "')");
          GoogleIAB.consumeProduct(m_currentPurchasesList[0].productId);
        }
        else
        {
          string[] strAllPurchasedProducts = new string[m_currentPurchasesList.Count];
          for (int nPurchase = 0; nPurchase < m_currentPurchasesList.Count; nPurchase++)
            strAllPurchasedProducts[nPurchase] = m_currentPurchasesList[nPurchase].productId;

          Logger.Log("Call GoogleIAB.consumeProducts(" + strAllPurchasedProducts + ")");
          GoogleIAB.consumeProducts(strAllPurchasedProducts);
        }

        // Cleared by either consume handler; only the success handler sets m_bAllItemsConsumed.
        while (m_bWaitingForProductConsumption)
        {
          yield return new UnityEngine.WaitForSeconds(2.0f);
          Logger.Log("m_bWaitingForProductConsumption");
        }
      }

      m_bCanConnectToGoogle2= false;

      do
      {
        m_bWaitingForQueryBonusItemsEvent = true;
        Logger.Log("GoogleIAB.queryBonusInventory");

        string[] strAllGoogleProductIDs = GetAllGoogleBonusProductIDs();
        GoogleIAB.queryInventory(strAllGoogleProductIDs);

        while (m_bWaitingForQueryBonusItemsEvent)
        {
          yield return new UnityEngine.WaitForSeconds(2.0f);
          Logger.Log("m_bWaitingForQueryBonusItemsEvent");
        }
        
        if (!m_bCanConnectToGoogle2)
        {
          yield return new UnityEngine.WaitForSeconds(3.0f);
          Logger.Log("InAppPurchases. Can't query bonus items...");
        }
      }
      while (!m_bCanConnectToGoogle2);

    }
    while (!m_bAllItemsConsumed);

    // Releases the guard so a later PrepareForPayments call can start a fresh run.
    m_bPreparingForPayments = false;
    yield return null;
  }

  private void onBillingSupportedEvent() {
    Logger.Log("onBillingSupportedEvent");
    m_bBillingIsSupported= true;
    m_bWaitingForBillingSupportedEvent = false;
  }
  
  private void onBillingNotSupportedEvent(string strError) {
    Logger.LogError("onBillingNotSupportedEvent: " + strError);
    m_bWaitingForBillingSupportedEvent = false;
  }

  /// <summary>
  /// Prices are inserted or overwritten by product ID. Whether the result counts as the normal or
  /// the bonus query depends only on which waiting flag is set, so the two queries must never be
  /// outstanding at the same time.
  /// </summary>
  protected void onQueryInventorySucceededEvent(List<GooglePurchase> purchasesList, List<GoogleSkuInfo> productInfoList) {
    if (m_bWaitingForQueryNormalItemsEvent)
    {
      Logger.Log(m_bWaitingForQueryNormalItemsEvent ? "onQueryInventorySucceededEvent (normal items)" : "onQueryInventorySucceededEvent (bonus items)");
    }

    foreach (GoogleSkuInfo info in productInfoList)
    {
      if (m_itemPricesDict.ContainsKey(info.productId))
        m_itemPricesDict[info.productId] = info.price;
      else 
        m_itemPricesDict.Add(info.productId, info.price);
      Logger.Log("onQueryInventorySucceededEvent ProductInfo: '" + info.productId + "', price: '" + info.price + "'");
    }

    foreach (GooglePurchase purchase in purchasesList)
      m_currentPurchasesList.Add(purchase);

    if (m_bWaitingForQueryNormalItemsEvent)
    {
      m_bWaitingForQueryNormalItemsEvent = false;
      m_bCanConnectToGoogle1 = true;
    }
    else
    {
      m_bWaitingForQueryBonusItemsEvent = false;
      m_bCanConnectToGoogle2 = true;
    }
  }
  
  /// <summary>
  /// Both waiting flags are cleared, but neither connection flag is set, so the waiting query stage
  /// retries after three seconds.
  /// </summary>
  private void onQueryInventoryFailedEvent(string strError) {
    Logger.LogError("onQueryInventoryFailedEvent: " + strError);
    m_bWaitingForQueryNormalItemsEvent = false;
    m_bWaitingForQueryBonusItemsEvent = false;
  }

  /// <summary>
  /// Clears the whole pending list and marks everything consumed when any consumption succeeds.
  /// </summary>
  private void onConsumePurchaseSucceededEvent(GooglePurchase purchase) {
    Logger.Log("onConsumePurchaseSucceededEvent: " + purchase);
    m_currentPurchasesList.Clear();
    m_bAllItemsConsumed = true;
    m_bWaitingForProductConsumption = false;
  }
  
  private void onConsumePurchaseFailedEvent(string strError) {
    Logger.LogError("onConsumePurchaseFailedEvent: " + strError);
    m_bWaitingForProductConsumption = false;
  }

  private void onPurchaseSucceededEvent(GooglePurchase purchase)
  {
    Logger.Log("onPurchaseSucceededEvent: " + purchase);

    // The payload is hex-decoded and split on "]![" into five fields. For example,
    // "12]![499]![500]![7]![D1" gives player 12, cost 499, 500 items, transaction 7 and item code
    // "D1".
    string strDeveloperPayload = Global.Helper.ConvertHexToString(purchase.developerPayload);
    string[] strParams = strDeveloperPayload.Split(new[] { "]![" }, System.StringSplitOptions.None);

    int nPlayerID = int.Parse(strParams[0]);
    FixedPoint fCostInCents = FixedPoint.Parse(strParams[1]);
    int nItemsBought = int.Parse(strParams[2]);
    int nTransactionID = int.Parse(strParams[3]);
    string strItemCode = strParams[4];

    // The first character of the item code selects the currency; 'D' is treated as diamonds
    // further down.
    m_game.AddPendingCurrencyNotification(strItemCode[0], nItemsBought);

    OnPurchaseDone();

    m_game.MainServerCommunications.SendIngameTransactionMessage("PurchasePanel", "Purchase", "Currency", strItemCode, nItemsBought, strItemCode);
    m_game.MainServerCommunications.SendRealTransactionMessage(nPlayerID, fCostInCents, nItemsBought, nTransactionID, strItemCode,
      purchase.orderId, m_strPurchaseData, purchase.signature);
    bool bDiamonds = (strItemCode[0] == 'D');
    Game.Wrappers.OnRealPayment(purchase.productId, purchase.orderId, fCostInCents, nItemsBought, bDiamonds);

    // Forces the consumption check so the new purchase is consumed before another purchase is
    // allowed.
    PrepareForPayments(true);
  }
  
  /// <summary>
  /// Notifies listeners, shows a toast and reruns preparation without forcing the consumption
  /// reset.
  /// </summary>
  private void onPurchaseFailedEvent(string strError, int nMessage) {
    Logger.LogWarning("onPurchaseFailedEvent: " + strError);
    RaisePurchaseFailed();
    Wrappers.OnShowToast(m_game.SharedState.Texts.GetText("ErrorPurchase"));
    PrepareForPayments();
  }
}
