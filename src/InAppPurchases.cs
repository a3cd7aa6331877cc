/*
 * Base for store purchases. Subclasses supply the product ID list, the readiness check and the
 * actual purchase call. This class maps a currency, offer and button to an ID, builds the postback
 * payload and reads cached prices from m_itemPricesDict. Subclasses report outcomes through
 * OnPurchaseDone or RaisePurchaseFailed, which raise the public events.
 */
using System;
using System.Collections.Generic;

public abstract class InAppPurchases
{
	public event EventHandler          PurchaseDone;
	public event EventHandler          PurchaseFailed;
	
	protected Game m_game;
	protected string m_strLastErrorMsg = string.Empty;
	protected bool m_bInternetIsAvailable = false;
	protected readonly Dictionary<string, string> m_itemPricesDict = new Dictionary<string, string>();

	protected InAppPurchases( Game game )
	{
		m_game = game;
	}
	
	public abstract bool HaveAllPrices();

	protected IGeneralWrappers Wrappers { get { return Game.Wrappers; } }
	
	protected void OnPurchaseDone()
	{
		// Set before the event is raised, so handlers already see the purchase flag.
		m_game.SharedState.PurchasedAnything = true;
		RaisePurchaseDone();
	}
	
	private void RaisePurchaseDone()
	{
		PurchaseDone.SafeRaise( this );
	}

	protected void RaisePurchaseFailed()
	{
		PurchaseFailed.SafeRaise( this );
	}

	public void Purchase( ECurrency eCurrency, bool bTrippleOffer, int nButton, FixedPoint fCostUSD, int nCurrencyCountNoBonus, int nCurrencyCountTotal )
	{
		string strProductID = GetProductID( eCurrency, bTrippleOffer, nButton );
		Purchase( strProductID, eCurrency, fCostUSD, nCurrencyCountNoBonus, nCurrencyCountTotal );
	}

	public void PurchaseOneTimeOfferDiamonds( FixedPoint fCostUSD, int nCurrencyCountTotalAndNoBonus )
	{
		string strProductID = GetOneTimeOfferDiamondsProductID();
		Purchase( strProductID, ECurrency.Diamonds, fCostUSD, nCurrencyCountTotalAndNoBonus, nCurrencyCountTotalAndNoBonus );
	}
	
	private void Purchase( string strProductID, ECurrency eCurrency, FixedPoint fCostUSD, int nCurrencyCountNoBonus, int nCurrencyCountTotal )
	{
		if( IsReadyForPurchase() )
		{
			Logger.Log( "Try to purchase: " + strProductID );
			// An empty ID means the layout slot was out of range; the call then ends after the log
			// line.
			if (strProductID.Length == 0)
				return;

			int nCampaignStars = m_game.SharedState.WonOrderMaps + m_game.SharedState.WonChaosMaps;
			int nCurrencyCountBonus = nCurrencyCountTotal - nCurrencyCountNoBonus;
			string strCurrencyType = eCurrency == ECurrency.Gold ? "Gold" : "Diamonds";
			// Fields are joined by "]![": 10 stars, cost 4.99 and 550 of 500 diamonds give
			// "10]![4.9900]![550]![50]![Diamonds", with the cost printed by FixedPoint.ToString.
			string strPostBackData = nCampaignStars + "]![" + fCostUSD + "]![" + nCurrencyCountTotal + "]![" + nCurrencyCountBonus + "]![" + strCurrencyType;
			string strPayload = Global.Helper.ConvertStringToHex( strPostBackData );
						
			PurchaseProduct( strProductID, strPayload );
		}
		else
		{
			// Reports whatever text was last stored, such as the no-internet message; nothing is
			// bought.
			Logger.LogError( GetLastErrorMsg() );
			Wrappers.OnShowToast( GetLastErrorMsg() );
		}
			
	}

	public string GetPrice( ECurrency eCurrency, bool bTrippleOffer, int nButton )
	{
		string strProductID = GetProductID( eCurrency, bTrippleOffer, nButton );
		
		return m_itemPricesDict.GetValueOrDefault( strProductID, string.Empty );
	}

	public string GetOneTimeOfferPrice()
	{
		string strProductID = GetOneTimeOfferDiamondsProductID();
		
		return m_itemPricesDict.GetValueOrDefault( strProductID, string.Empty );
	}
	
	protected abstract bool IsReadyForPurchase();
	protected abstract void PurchaseProduct( string strProductID, string strPayload );
	protected abstract string[] GetAllProductIDs();

	private string GetProductID( ECurrency eCurrency, bool bTrippleOffer, int nButton )
	{
		string[] aIDs = GetAllProductIDs();
		// IDs follow a fixed layout: 0–5 gold, 6–11 diamonds, 12–17 triple-offer gold, 18–23
		// triple-offer diamonds, and slot 24 for the one-time diamond offer. Triple-offer diamonds
		// button 2 gives 12 + 6 + 2 = 20.
		int nIndex = bTrippleOffer ? 1 * 12 : 0;

		if( eCurrency == ECurrency.Diamonds )
			nIndex += 6;

		nIndex += nButton;
		
		if( nIndex >= aIDs.Length )
			return string.Empty;
		
		return aIDs[ nIndex ];
	}
	
	private string GetOneTimeOfferDiamondsProductID()
	{
		string[] aIDs = GetAllProductIDs();

		return aIDs.Length > 24 ? aIDs[ 24 ] : string.Empty;
	}

	protected void QuickCheckForInternet()
	{
		m_bInternetIsAvailable = Network.IsReachable();
		// Sets the message only when unreachable; a reachable result leaves any earlier text in
		// place.
		if( !m_bInternetIsAvailable )
			m_strLastErrorMsg = m_game.SharedState.Texts.GetText( "ErrorNoInternet" );
	}

	private string GetLastErrorMsg()
	{
		return m_strLastErrorMsg;
	}
	
	private static readonly ILogger Logger = Loggers.Debug;
}
