/// <summary>
/// Declares the platform-facing calls the game makes. They cover lifecycle hooks, local and remote
/// notification scheduling, analytics events and page views, and locale and currency lookups. They
/// also cover offer-wall requests and rewards, gallery file paths, social connection and posting
/// hooks, tutorial and payment tracking, toasts and dialogs, and Insight Center settings. Most
/// members return void, so the caller gets no result from them; the rest return strings or a count
/// that the caller reads directly.
/// </summary>
public interface IGeneralWrappers
{
	void OnGameStart();
	void OnGameQuit();
	void OnSessionStart();
	void OnSessionStop();

	void OnShowNotification(int nSecondsTillSpellsRecharge, string strNotificationTexts);
	void CancelAllLocalNotifications();
	void ClearLocalNotifications();
	void ScheduleLocalNotification(int secondsFromNow, string message);
	void RegisterForRemoteNotifications();
	void OnNotificationsEnabled();
	void OnNotificationsDisabled();

	void OnTutorialPassed();
	void OnEffectivePlaying();
	void OnNewMapCompleted(int nMapCompleted);
	void SendOfferWallOffersRequest(int nMapCompleted);
	int GetOfferWallOffersCount();

	void OnLogGameEvent(string strEvent);
	void OnPageView(string strPageName);

	string GetDefaultLocale();
	string GetGoogleAccountName();
	string GetCurrencyCode(string strCurrencySymbol);
	/// <summary>
	/// Overload keyed by an index instead of a currency symbol.
	/// </summary>
	string GetCurrencyCode(int nIndex);
	string GetCurrencySymbol(int nIndex);

	//===================================================================
	// OfferWall

	string GetPendingOfferWallReward();
	void OnOfferWallRewardReceived();

	void OnDebugLog(string strMessage);

	string GetWifiMacAddress();

	/// <summary>
	/// Builds a full path from a gallery name and a file name, the kind of path
	/// OnForceScanGaleryPicture takes.
	/// </summary>
	string GetGaleryPictureFileFullPath(string strGaleryName, string strFileName);
	void OnForceScanGaleryPicture(string strPictureFileFullPath);

	void OnFacebookConnected();
	void OnTwitterConnected();
	void OnNewMapCompleteTwitterPost();
	void OnNewMapCompleteFacebookPost();
	void OnScreenshotPostToFacebook();

	/// <summary>
	/// Reports progress as nStep of nTotalSteps, with bDone and bSkip as separate flags.
	/// </summary>
	void OnTutorialProgress(int nStep, int nTotalSteps, bool bDone, bool bSkip);
	/// <summary>
	/// fDollars is a FixedPoint amount, and bDiamonds flags which currency nPurchasedCurrencyCount
	/// counts.
	/// </summary>
	void OnRealPayment(string strProductID, string strOrderID, FixedPoint fDollars, int nPurchasedCurrencyCount, bool bDiamonds);
	void OnEarningGameCurrency(int nAmount, bool bDiamonds);
	void OnSpendingGameCurrency(int nAmount, bool bDiamonds);

	void OnShowToast(string strToast);

	void ShowLocationSettingsDialog(string strTitle, string strMessage, string strLeftButtonText, string strRightButtonText);

	//===================================================================
	// Insight Center

	void OnShowInsightCenter();
	void OnSetPlayerLevel(int nNewLevel);
	void OnSetSupportID(string strAccountName);

	void OnInsightCenterPushesEnabled(bool bNewEnabledState);
	void OnInsightCenterGlobalNotificationsEnabled(bool bNewEnabledState);
	
	//===================================================================
}
