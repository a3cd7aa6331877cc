/*
 * Forwards game events and queries from the IGeneralWrappers interface to Java through Unity's JNI
 * bridge. The constructor reads the current Unity activity and builds a Java wrapper object around
 * it. Most methods then call a Java method of a matching name on that wrapper, while the Insight
 * Center methods call the activity itself. Every call sits between an attach and a detach;
 * attaching happens only when the JNI version check reports zero or less. Four setters remember
 * the last value they sent and skip the Java call when the same value comes again.
 */
using UnityEngine;

public class AndroidGeneralWrappers : IGeneralWrappers
{
    /// <summary>
    /// Java object created in the constructor with the activity as its only argument; it receives
    /// all calls except the Insight Center ones.
    /// </summary>
    private readonly AndroidJavaObject m_androidNativeWrappers;
    /// <summary>
    /// Unity's current activity; it is passed to the wrapper's constructor and called directly by
    /// the Insight Center methods.
    /// </summary>
    private readonly AndroidJavaObject m_androidNativeActivity;
    /// <summary>
    /// Starts at -1, so the first OnSetPlayerLevel call reaches Java unless it passes -1 itself.
    /// </summary>
    private int m_nLastPlayerLevel = -1;
    /// <summary>
    /// Starts empty, so a first OnSetSupportID call with an empty string is dropped and never
    /// reaches Java.
    /// </summary>
    private string m_strLastPlayerID = string.Empty;
    /// <summary>
    /// Starts false, so a first OnInsightCenterPushesEnabled(false) is treated as a repeat and not
    /// sent.
    /// </summary>
    private bool m_bLastPushesEnabled = false;
    /// <summary>
    /// Starts false, so a first OnInsightCenterGlobalNotificationsEnabled(false) is treated as a
    /// repeat and not sent.
    /// </summary>
    private bool m_bLastGlobalNotificationsEnabled = false;
    public static readonly int JNI_VERSION = 0x00010000;
    /// <summary>
    /// Thread-static, so each thread keeps its own attached flag, shared by all instances; detach
    /// only happens when this class did the attaching itself.
    /// </summary>
    [System.ThreadStatic]
    private static bool ms_bJavaThreadAttached = false;

    /// <summary>
    /// Attaching is enabled only when AndroidJNI.GetVersion() returns 0 or less; any positive
    /// version leaves the thread as it is.
    /// </summary>
    private bool JavaVMNeedsToAttachThreads()
    {
        bool bEnableAttaching = UnityEngine.AndroidJNI.GetVersion() <= 0;

        return bEnableAttaching;
    }

    /// <summary>
    /// Sets the thread flag only after a real attach, so the matching detach undoes exactly what
    /// this call did.
    /// </summary>
    private void JavaAttachThreadIfNeeded()
    {
        if (JavaVMNeedsToAttachThreads())
        {
            UnityEngine.AndroidJNI.AttachCurrentThread();
            ms_bJavaThreadAttached = true;
        }
    }

    private void JavaDetachThreadIfNeeded()
    {
        // The flag is cleared after detaching, so the next call on this thread runs the version
        // check again from scratch.
        if (ms_bJavaThreadAttached == true)
        {
            UnityEngine.AndroidJNI.DetachCurrentThread();
            ms_bJavaThreadAttached = false;
        }
    }

    public AndroidGeneralWrappers()
    {
        // The thread must be attached before any AndroidJavaClass or AndroidJavaObject is created,
        // so this comes first.
        JavaAttachThreadIfNeeded();

        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        m_androidNativeActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        // The activity must be fetched first because the wrapper's Java constructor takes it as an
        // argument.
        m_androidNativeWrappers = new AndroidJavaObject("com.talritec.battletowersandroid.Wrappers", m_androidNativeActivity);

        JavaDetachThreadIfNeeded();
    }

    public void OnGameStart()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onGameStart");
        JavaDetachThreadIfNeeded();
    }

    public void OnGameQuit()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onGameQuit");
        JavaDetachThreadIfNeeded();
    }

    public void OnSessionStart()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onSessionStart");
        JavaDetachThreadIfNeeded();
    }

    public void OnSessionStop()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onSessionStop");
        JavaDetachThreadIfNeeded();
    }

    public void OnShowNotification(int nSecondsTillSpellsRecharge, string strNotificationTexts)
    {
        JavaAttachThreadIfNeeded();
        // The Java method name is plural, unlike the C# method name.
        m_androidNativeWrappers.Call("onShowNotifications", nSecondsTillSpellsRecharge, strNotificationTexts);
        JavaDetachThreadIfNeeded();
    }

    /// <summary>
    /// This and the next three notification methods have empty bodies on this platform, so calls to
    /// them have no effect.
    /// </summary>
    public void ScheduleLocalNotification(int secondsFromNow, string message)
    {
    }

    public void CancelAllLocalNotifications()
    {
    }

    public void ClearLocalNotifications()
    {
    }

    public void RegisterForRemoteNotifications()
    {
    }

    public void OnNotificationsEnabled()
    {
        JavaAttachThreadIfNeeded();
        // An empty argument array is passed, which matches a Java method that takes no parameters.
        m_androidNativeWrappers.Call("onNotificationsEnabled", new object[]{});
        JavaDetachThreadIfNeeded();
    }

    public void OnNotificationsDisabled()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onNotificationsDisabled", new object[]{});
        JavaDetachThreadIfNeeded();
    }

    public void OnTutorialPassed()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onTutorialPassed");
        JavaDetachThreadIfNeeded();
    }

    public void OnEffectivePlaying()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onEffectivePlaying");
        JavaDetachThreadIfNeeded();
    }

    public void OnNewMapCompleted(int nMapCompleted)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onNewMapCompleted", nMapCompleted);
        JavaDetachThreadIfNeeded();
    }


    public void SendOfferWallOffersRequest(int nMapCompleted)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("sendOfferWallOffersRequest", nMapCompleted);
        JavaDetachThreadIfNeeded();
    }

    public int GetOfferWallOffersCount()
    {
        JavaAttachThreadIfNeeded();
        // Call<int> expects a Java method that returns an int; the value is read before the thread
        // is detached.
        int offersCount = m_androidNativeWrappers.Call<int>("getOfferWallOffersCount");
        JavaDetachThreadIfNeeded();
        return offersCount;
    }

    public void OnLogGameEvent(string strEvent)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onLogGameEvent", strEvent);
        JavaDetachThreadIfNeeded();
    }

    public void OnPageView(string strPageName)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onPageView", strPageName);
        JavaDetachThreadIfNeeded();
    }

    public string GetDefaultLocale()
    {
        JavaAttachThreadIfNeeded();
        string strResult = m_androidNativeWrappers.Call<string>("getDefaultLocale");
        JavaDetachThreadIfNeeded();
        return strResult;
    }

    public string GetGoogleAccountName()
    {
        JavaAttachThreadIfNeeded();
        string strResult = m_androidNativeWrappers.Call<string>("getGoogleAccountName");
        JavaDetachThreadIfNeeded();
        return strResult;
    }

    public string GetCurrencyCode(string strCurrencySymbol)
    {
        JavaAttachThreadIfNeeded();
        // The string overload looks a code up by symbol through getCurrencyCode, while the int
        // overload below reads entry nIndex through getCurrencyData_Code.
        string strResult = m_androidNativeWrappers.Call<string>("getCurrencyCode", strCurrencySymbol);
        JavaDetachThreadIfNeeded();
        return strResult;
    }

    public string GetCurrencyCode(int nIndex)
    {
        JavaAttachThreadIfNeeded();
        string strResult = m_androidNativeWrappers.Call<string>("getCurrencyData_Code", nIndex);
        JavaDetachThreadIfNeeded();
        return strResult;
    }

    public string GetCurrencySymbol(int nIndex)
    {
        JavaAttachThreadIfNeeded();
        // Pairs with GetCurrencyCode(int): the same index reads the symbol of the same entry
        // through getCurrencyData_Symbol.
        string strResult = m_androidNativeWrappers.Call<string>("getCurrencyData_Symbol", nIndex);
        JavaDetachThreadIfNeeded();
        return strResult;
    }

    public string GetPendingOfferWallReward()
    {
        JavaAttachThreadIfNeeded();
        string strResult = m_androidNativeWrappers.Call<string>("getPendingOfferWallReward");
        JavaDetachThreadIfNeeded();
        return strResult;
    }

    public void OnOfferWallRewardReceived()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onOfferWallRewardReceived");
        JavaDetachThreadIfNeeded();
    }

    public void OnDebugLog(string strMessage)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onDebugLog", strMessage);
        JavaDetachThreadIfNeeded();
    }

    public string GetWifiMacAddress()
    {
        JavaAttachThreadIfNeeded();
        string strResult = m_androidNativeWrappers.Call<string>("getWifiMacAddress");
        JavaDetachThreadIfNeeded();
        return strResult;
    }

    public string GetGaleryPictureFileFullPath(string strGaleryName, string strFileName)
    {
        JavaAttachThreadIfNeeded();
        string strResult = m_androidNativeWrappers.Call<string>("getGaleryPictureFileFullPath", strGaleryName, strFileName);
        JavaDetachThreadIfNeeded();
        return strResult;
    }

    public void OnForceScanGaleryPicture(string strPictureFileFullPath)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onForceScanGaleryPicture", strPictureFileFullPath);
        JavaDetachThreadIfNeeded();
    }

    public void OnFacebookConnected()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onFacebookConnected");
        JavaDetachThreadIfNeeded();
    }

    public void OnTwitterConnected()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onTwitterConnected");
        JavaDetachThreadIfNeeded();
    }

    public void OnNewMapCompleteTwitterPost()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onNewMapCompleteTwitterPost");
        JavaDetachThreadIfNeeded();
    }

    public void OnNewMapCompleteFacebookPost()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onNewMapCompleteFacebookPost");
        JavaDetachThreadIfNeeded();
    }

    public void OnScreenshotPostToFacebook()
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onScreenshotPostToFacebook");
        JavaDetachThreadIfNeeded();
    }

    public void OnTutorialProgress(int nStep, int nTotalSteps, bool bDone, bool bSkip)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onTutorialProgress", nStep, nTotalSteps, bDone, bSkip);
        JavaDetachThreadIfNeeded();
    }

    public void OnRealPayment(string strProductID, string strOrderID, FixedPoint fDollars, int nPurchasedCurrencyCount, bool bDiamonds)
    {
        JavaAttachThreadIfNeeded();
        // Converts dollars to whole cents, rounding so that fixed-point error does not cut a cent
        // off; for example, 4.99 becomes 499.
        int nCents = MathFixed.RoundToInt(fDollars * (FixedPoint)100);
        // Product and order IDs are joined into one string with "|", so "p1" and "o7" arrive in
        // Java as "p1|o7".
        m_androidNativeWrappers.Call("onRealPayment", strProductID + "|" + strOrderID, nCents, nPurchasedCurrencyCount, bDiamonds);
        JavaDetachThreadIfNeeded();
    }

    public void OnEarningGameCurrency(int nAmount, bool bDiamonds)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onEarningGameCurrency", nAmount, bDiamonds);
        JavaDetachThreadIfNeeded();
    }

    public void OnSpendingGameCurrency(int nAmount, bool bDiamonds)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onSpendingGameCurrency", nAmount, bDiamonds);
        JavaDetachThreadIfNeeded();
    }

    public void OnShowToast(string strToast)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("onShowToast", strToast);
        JavaDetachThreadIfNeeded();
    }

    public void ShowLocationSettingsDialog(string strTitle, string strMessage, string strLeftButtonText, string strRightButtonText)
    {
        JavaAttachThreadIfNeeded();
        m_androidNativeWrappers.Call("showLocationSettingsDialog", strTitle, strMessage, strLeftButtonText, strRightButtonText);
        JavaDetachThreadIfNeeded();
    }

    public void OnShowInsightCenter()
    {
        JavaAttachThreadIfNeeded();
        // Goes to the activity object, not the wrapper, like the other Insight Center methods
        // below.
        m_androidNativeActivity.Call("onShowInsightCenter");
        JavaDetachThreadIfNeeded();
    }

    public void OnSetPlayerLevel(int nNewLevel)
    {
        // Repeated levels return before any JNI work, so the thread is not attached for them.
        if (m_nLastPlayerLevel == nNewLevel)
            return;

        m_nLastPlayerLevel = nNewLevel;
        JavaAttachThreadIfNeeded();
        m_androidNativeActivity.Call("onSetPlayerLevel", nNewLevel);
        JavaDetachThreadIfNeeded();
    }

    public void OnSetSupportID(string strAccountName)
    {
        // Equals is called on the argument, so strAccountName must not be null; a repeat of the
        // last ID is dropped.
        if (strAccountName.Equals(m_strLastPlayerID))
            return;

        m_strLastPlayerID = strAccountName;
        JavaAttachThreadIfNeeded();
        m_androidNativeActivity.Call("onSetSupportID", strAccountName);
        JavaDetachThreadIfNeeded();
    }

    public void OnInsightCenterPushesEnabled(bool bNewEnabledState)
    {
        // Only a change of state is sent, and the cached value is updated before the Java call is
        // made.
        if (m_bLastPushesEnabled == bNewEnabledState)
            return;

        m_bLastPushesEnabled = bNewEnabledState;
        JavaAttachThreadIfNeeded();
        m_androidNativeActivity.Call("onInsightCenterPushesEnabled", bNewEnabledState);
        JavaDetachThreadIfNeeded();
    }

    public void OnInsightCenterGlobalNotificationsEnabled(bool bNewEnabledState)
    {
        // Same change-only rule as the pushes setter, tracked by its own field.
        if (m_bLastGlobalNotificationsEnabled == bNewEnabledState)
            return;

        m_bLastGlobalNotificationsEnabled = bNewEnabledState;
        JavaAttachThreadIfNeeded();
        m_androidNativeActivity.Call("onInsightCenterGlobalNotificationsEnabled", bNewEnabledState);
        JavaDetachThreadIfNeeded();
    }
}
