/// <summary>
/// Implements IGeneralWrappers for iPhone with every method left empty, so game, session, payment,
/// analytics, social and Insight Center events produce no native call. Queries return fixed neutral
/// values: GetOfferWallOffersCount gives 0, and every string getter gives string.Empty, never null.
/// Unlike the Android wrapper, it keeps no fields, so repeated setter calls are neither cached nor
/// filtered. Its members and return values match NullGeneralWrappers one for one.
/// </summary>
public class iPhoneGeneralWrappers : IGeneralWrappers
{
    public void OnGameStart()
    {
    }

    public void OnGameQuit()
    {
    }

    public void OnSessionStart()
    {
    }

    public void OnSessionStop()
    {
    }

    public void OnShowNotification(int nSecondsTillSpellsRecharge, string strNotificationTexts)
    {
    }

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
    }

    public void OnNotificationsDisabled()
    {
    }

    public void OnTutorialPassed()
    {
    }

    public void OnEffectivePlaying()
    {
    }

    public void OnNewMapCompleted(int nMapCompleted)
    {
    }

    public void SendOfferWallOffersRequest(int nMapCompleted)
    {
    }

    public int GetOfferWallOffersCount()
    {
        return 0;
    }

    public void OnLogGameEvent(string strEvent)
    {
    }

    public void OnPageView(string strPageName)
    {
    }

    public string GetDefaultLocale()
    {
        return string.Empty;
    }

    public string GetGoogleAccountName()
    {
        return string.Empty;
    }

    public string GetCurrencyCode(string strCurrencySymbol)
    {
		return string.Empty;
    }

    public string GetCurrencyCode(int nIndex)
    {
		return string.Empty;
    }

    public string GetCurrencySymbol(int nIndex)
    {
		return string.Empty;
    }

    public string GetPendingOfferWallReward()
    {
		return string.Empty;
    }

    public void OnOfferWallRewardReceived()
    {
    }

    public void OnDebugLog(string strMessage)
    {
    }

    public string GetWifiMacAddress()
    {
		return string.Empty;
    }

    public string GetGaleryPictureFileFullPath(string strGaleryName, string strFileName)
    {
		return string.Empty;
    }

    public void OnForceScanGaleryPicture(string strPictureFileFullPath)
    {
    }

    public void OnFacebookConnected()
    {
        
    }

    public void OnTwitterConnected()
    {

    }

    public void OnNewMapCompleteTwitterPost()
    {

    }

    public void OnNewMapCompleteFacebookPost()
    {

    }

    public void OnScreenshotPostToFacebook()
    {

    }

    public void OnTutorialProgress(int nStep, int nTotalSteps, bool bDone, bool bSkip)
    {

    }

    public void OnRealPayment(string strProductID, string strOrderID, FixedPoint fDollars, int nPurchasedCurrencyCount, bool bDiamonds)
    {

    }

    public void OnEarningGameCurrency(int nAmount, bool bDiamonds)
    {
    }

    public void OnSpendingGameCurrency(int nAmount, bool bDiamonds)
    {
    }

    public void OnShowToast(string strToast)
    {
    }

    public void ShowLocationSettingsDialog(string strTitle, string strMessage, string strLeftButtonText, string strRightButtonText)
    {
    }

    public void OnShowInsightCenter()
    {
    }

    public void OnSetPlayerLevel(int nNewLevel)
    {
    }

    public void OnSetSupportID(string strAccountName)
    {
    }

    public void OnInsightCenterPushesEnabled(bool bNewEnabledState)
    {
    }

    public void OnInsightCenterGlobalNotificationsEnabled(bool bNewEnabledState)
    {
    }
}
