/*
 * Builds an in-game store panel that sells gold or diamonds for real money and drives it frame by
 * frame. The constructor creates one PurchaseButton per configured option. It fills each button
 * with an amount, an offer text and the last cached price string. It registers each buy button
 * with the panel's RelatedButtons, so clicks reach OnCurrencyPurchaseButtonClick, which passes the
 * chosen option to the game's in-app purchase service. Update lays out buttons and badges,
 * periodically refreshes store prices and caches them in SharedState.LastPrices, and counts down a
 * triple offer while it is active. PurchaseButton rewrites store price strings as "amount code"
 * through a static symbol-to-code dictionary that all buttons share.
 */
using System;
using System.Collections.Generic;
using System.IO;

[System.Reflection.Obfuscation( ApplyToMembers=false)]
public class PurchasePanel : Panel
{
	/// <summary>
	/// Fixed at construction; it selects which option tables are read and which currency every
	/// purchase request names.
	/// </summary>
	private readonly ECurrency m_eCurrency;
	/// <summary>
	/// True while the triple offer is running. It is set once from the deadline in the constructor
	/// and cleared only by DisableTrippleOffers.
	/// </summary>
	private bool m_bTrippleOffer = false;
	/// <summary>
	/// Compared with the local DateTime.Now, both to decide whether the offer starts and to compute
	/// the remaining countdown.
	/// </summary>
	private readonly DateTime m_timeTillTrippleOfferIsValid;

	private readonly AngelFont m_font = null;

	private readonly Sprite2D        m_spriteBestValue 		= null;
	private readonly Sprite2D        m_spriteMostPopular 		= null;
	private readonly Text         m_textLimitedTimeOffer 	= null;

	/// <summary>
	/// The list index equals the button number stored in BtnBuy.FloatValue, which the click handler
	/// uses to find the matching entry.
	/// </summary>
	private readonly List<PurchaseButton> m_btnPurchases	= null;

	/// <summary>
	/// May be null; OnVisibilityChanged checks it before use.
	/// </summary>
	private readonly CurrencyBoxes m_currencyBoxes 			= null;

	/// <summary>
	/// This sprite and the two timer members below are created only when the offer is active at
	/// construction, so they stay null otherwise; every use is guarded by m_bTrippleOffer.
	/// </summary>
	private readonly Sprite2D 		m_spriteSpecialOfferTimer	= null;
	private readonly Text 		m_textSpecialOfferTimer		= null;
	private readonly TimerTextUpdater m_textSpecialOfferTimerUpdater;

	/// <summary>
	/// TryUpdatePrices feeds this phase with frame time and refreshes prices only when
	/// IncrementCycled returns true.
	/// </summary>
	private readonly Phase			m_priceUpdatePhase		= new Phase();

		// ------------------------------------------------------------------------------------------------------

	public PurchasePanel(Stage stage,
	                     CurrencyBoxes currencyBoxes,
	                     CommonElements commonElements,
	                     SharedPanelsElements sharedPanelElements,
	                     ECurrency eCurrency,
	                     DateTime timeTillTrippleOfferIsValid,
	                     int nDepth) :
	base(stage,
	     commonElements,
	     550 * Stage.FixNoStretch,
	     370 * Stage.FixNoStretch,
	     " ",
	     commonElements.m_texBtnX,
	     nDepth)
	{
		// The base constructor receives a placeholder title, which is replaced here by the
		// localized text for the chosen currency.
		Title = eCurrency == ECurrency.Gold ? stage.Game.SharedState.Texts.GetText( "BuyGold") : stage.Game.SharedState.Texts.GetText( "BuyDiamonds");
		Fragile = true;

		m_timeTillTrippleOfferIsValid = timeTillTrippleOfferIsValid;
		// A deadline equal to or earlier than now leaves the panel in normal mode for its whole
		// life, because nothing else sets the flag back to true.
		m_bTrippleOffer = m_timeTillTrippleOfferIsValid > DateTime.Now;

		m_eCurrency = eCurrency;
		m_currencyBoxes = currencyBoxes;
		m_font = commonElements.FontMain;

		// The subscription is made before the buy buttons are added, so every button added below
		// reports its clicks through this handler.
		this.RelatedButtons.OnClickEvent += OnCurrencyPurchaseButtonClick;

		// After the list is created, the cached prices are split on '|' with empty entries
		// dropped. If nothing is cached yet, the array is empty and every button falls back to its
		// USD price.
		m_btnPurchases = new List<PurchaseButton>();

		// get prices and arrange

		string[]
		arrLastPrices = SharedState.LastPrices.Split(new char[] {'|'} , StringSplitOptions.RemoveEmptyEntries);
		bool
		bFirstPurshaseButton = true;
		if( m_eCurrency == ECurrency.Gold)
		{
			// GoldOptions, PricesUSD, PricesHKD, GoldTexts and GoldSpecialTexts are parallel
			// tables read with the same index nBtn.
			for(int nBtn = 0; nBtn < Global.Consts.Campaign.PurchasePanel.GoldOptions.Length; ++nBtn)
			{
				int nGoldAmount = Global.Consts.Campaign.PurchasePanel.GoldOptions[nBtn];
				FixedPoint
				fCostUSD = Global.Consts.Campaign.PurchasePanel.PricesUSD[nBtn];
				FixedPoint
				fCostHKD = Global.Consts.Campaign.PurchasePanel.PricesHKD[nBtn];

				// During the offer the label is the plain number. Otherwise it is the preformatted
				// text from the table.
				string
				strAmount = m_bTrippleOffer ? nGoldAmount.ToString() : Global.Consts.Campaign.PurchasePanel.GoldTexts[nBtn];

				// While this flag is set, the amount is doubled before it is used for the label,
				// the offer text and the amount stored on the button. For example, an option of
				// 100 becomes 200, and with the offer active the offer text reads 600.
				if( bFirstPurshaseButton)
				{
					nGoldAmount *= 2;
					strAmount = m_bTrippleOffer ? nGoldAmount.ToString() : Global.Consts.Campaign.PurchasePanel.GoldSpecialTexts[nBtn];
				}

				// The offer text is three times the possibly doubled amount and is empty outside
				// the offer.
				string
				strOffer = m_bTrippleOffer ? (nGoldAmount * 3).ToString() : string.Empty;

				// An entry from the cache is used when one exists at this index; otherwise the
				// button shows "$" plus the configured USD price until TryUpdatePrices replaces
				// it.
				string
				strLastPrice = arrLastPrices.Length > nBtn ? arrLastPrices[nBtn] : "$" + fCostUSD.ToString("#.##");

				PurchaseButton
				btn = new PurchaseButton(
				                         this,
				                         SharedState.Side,
				                         World,
				                         commonElements,
				                         sharedPanelElements,
				                         ECurrency.Gold,
				                         nBtn,
				                         strAmount,
				                         strOffer,
				                         nGoldAmount,
				                         strLastPrice,
				                         fCostUSD,
				                         fCostHKD,
																		m_bTrippleOffer,
				                         nDepth);
				m_btnPurchases.Add(btn);
				// Adding BtnBuy to RelatedButtons is what routes its clicks to
				// OnCurrencyPurchaseButtonClick.
				this.RelatedButtons.Add(btn.BtnBuy);

			}
		}
		else
		{
			// Mirrors the gold branch but reads the Diamond tables. It still indexes PricesUSD and
			// PricesHKD by the same button number.
			for(int nBtn = 0; nBtn < Global.Consts.Campaign.PurchasePanel.DiamondOptions.Length; ++nBtn)
			{
				int nDiamondAmount = Global.Consts.Campaign.PurchasePanel.DiamondOptions[nBtn];
				FixedPoint
				fCostUSD = Global.Consts.Campaign.PurchasePanel.PricesUSD[nBtn];
				FixedPoint
				fCostHKD = Global.Consts.Campaign.PurchasePanel.PricesHKD[nBtn];

				string
				strAmount = m_bTrippleOffer ? nDiamondAmount.ToString() : Global.Consts.Campaign.PurchasePanel.DiamondTexts[nBtn];

				if( bFirstPurshaseButton)
				{
					nDiamondAmount *= 2;
					strAmount = m_bTrippleOffer ? nDiamondAmount.ToString() : Global.Consts.Campaign.PurchasePanel.DiamondSpecialTexts[nBtn];
				}

				string
				strOffer = m_bTrippleOffer ? (nDiamondAmount * 3).ToString() : string.Empty;

				string
				strLastPrice = arrLastPrices.Length > nBtn ? arrLastPrices[nBtn] : "$" + fCostUSD.ToString("#.##");

				PurchaseButton
				btn = new PurchaseButton(
				                         this,
				                         SharedState.Side,
				                         World,
				                         commonElements,
				                         sharedPanelElements,
				                         ECurrency.Diamonds,
				                         nBtn,
				                         strAmount,
				                         strOffer,
				                         nDiamondAmount,
				                         strLastPrice,
				                         fCostUSD,
				                         fCostHKD,
																		m_bTrippleOffer,
				                         nDepth);
				m_btnPurchases.Add(btn);
				this.RelatedButtons.Add(btn.BtnBuy);

			}
		}

		// ------------------------------------------------------------------------------------------------------

		if( m_bTrippleOffer)
		{
			// The timer box is sized from its texture, then shrunk to 40% width and 60% height,
			// and drawn above the panel.
			m_spriteSpecialOfferTimer = World.Sprites.Create();
			m_spriteSpecialOfferTimer.Texture = sharedPanelElements.m_texSpecialOfferTimerBox;
			m_spriteSpecialOfferTimer.ResizeToTextureFix();
			m_spriteSpecialOfferTimer.Width *= (FixedPoint)0.4f;
			m_spriteSpecialOfferTimer.Height *= (FixedPoint)0.6f;
			m_spriteSpecialOfferTimer.Depth = nDepth+3;

			m_textSpecialOfferTimer = World.Texts.Create();
			m_textSpecialOfferTimer.Font = m_font;
			// The text colour follows the player's side, like the panel title.
			m_textSpecialOfferTimer.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
			m_textSpecialOfferTimer.Value = string.Empty;
			m_textSpecialOfferTimer.ResizeToFitTextFixNoStretch();
			m_textSpecialOfferTimer.Depth = nDepth+4;
			m_textSpecialOfferTimer.Scale = (FixedPoint)0.75f;

			// The updater writes the remaining time as hours, minutes and seconds into the timer
			// text; Update feeds it every frame.
			m_textSpecialOfferTimerUpdater = new TimerTextUpdater(m_textSpecialOfferTimer, TimerTextUpdater.TimeFormat.HoursMinutesSeconds);

			m_textLimitedTimeOffer = World.Texts.Create();
			m_textLimitedTimeOffer.Font = commonElements.FontSmall;
			m_textLimitedTimeOffer.Colour = Global.Consts.UI.FontColour.LimitedTimeOffer;
			m_textLimitedTimeOffer.Value = stage.Game.SharedState.Texts.GetText( "LimitedOffer") + " !!!";
			m_textLimitedTimeOffer.ResizeToFitTextFixNoStretch();
			m_textLimitedTimeOffer.Depth = nDepth+3;
			m_textLimitedTimeOffer.Scale = (FixedPoint)1f;
		}

		// ------------------------------------------------------------------------------------------------------

		m_spriteBestValue = World.Sprites.Create();
		// m_texPurchasePanelPics is indexed by role: 1 and 2 are these badges, and PurchaseButton
		// uses 0 for the flag, 3 for the cross and 4 for the free badge.
		m_spriteBestValue.Texture = sharedPanelElements.m_texPurchasePanelPics[1];
		m_spriteBestValue.ResizeToTextureFixNoStretch();
		m_spriteBestValue.Depth = nDepth + 5;

		m_spriteMostPopular = World.Sprites.Create();
		m_spriteMostPopular.Texture = sharedPanelElements.m_texPurchasePanelPics[2];
		m_spriteMostPopular.ResizeToTextureFixNoStretch();
		m_spriteMostPopular.Depth = nDepth + 5;

		// ------------------------------------------------------------------------------------------------------

		VisiblePanelPos = new FixedVector2( Stage.ScreenWidth / 2, 285 * Stage.FixY);
		HiddenPanelPos = new FixedVector2( Stage.ScreenWidth / 2, -800 * Stage.FixY);

		// Lays out all elements immediately, so the panel is positioned before its first regular
		// frame.
		Update(0);
	}

	// ------------------------------------------------------------------------------------------------------

	private FixedVector2 GetButtonPosition(int nButton)
	{
		// Non-English locales push the button column 10 units further right (195 instead of 185).
		FixedPoint
		fXOffset = (FixedPoint)(Global.Helper.GetCurrentGameLocale() != EGameLocale.EN ? 195f : 185f);
		// Rows are packed tighter during the offer. For example, button 4 sits at -125 + 45*4 = 55
		// units instead of -125 + 50*4 = 75.
		FixedPoint
		fYOffset = (m_bTrippleOffer ? -125 + 45 * nButton : -125 + 50 * nButton);

		FixedVector2
		vButtonCenterPos = CenterPos + new FixedVector2( fXOffset * Stage.FixNoStretch, fYOffset * Stage.FixNoStretch);

		return vButtonCenterPos;
	}

	// ------------------------------------------------------------------------------------------------------

	protected override void OnVisibilityChanged()
	{
		// The currency boxes animate their buttons only while this panel is hidden.
		if(m_currencyBoxes != null)
			m_currencyBoxes.AnimatedButtons = !Visible;
	}

	// ------------------------------------------------------------------------------------------------------

	public void DisableTrippleOffers()
	{
		// Makes the method idempotent; a second call after the offer ended does nothing.
		if( !m_bTrippleOffer)
			return;

		if( m_eCurrency == ECurrency.Gold)
		{
			for(int nBtn = 0; nBtn < Global.Consts.Campaign.PurchasePanel.GoldOptions.Length; ++nBtn)
			{
				string
				strAmount = Global.Consts.Campaign.PurchasePanel.GoldTexts[nBtn];

				// Resetup restores the normal label, clears the offer text and the offer flag on
				// the button. The stored IngameCurrencyAmount from construction is left unchanged.
				m_btnPurchases[nBtn].Resetup(
				                         m_eCurrency,
				                         nBtn,
				                         strAmount,
				                         string.Empty,
				                         false);
			}
		}
		else
		{
			for(int nBtn = 0; nBtn < Global.Consts.Campaign.PurchasePanel.DiamondOptions.Length; ++nBtn)
			{
				string
				strAmount = Global.Consts.Campaign.PurchasePanel.DiamondTexts[nBtn];

				m_btnPurchases[nBtn].Resetup(
				                         m_eCurrency,
				                         nBtn,
				                         strAmount,
				                         string.Empty,
				                         false);
			}
		}



		//then the rest goes back to normal
		if( m_bTrippleOffer)
		{
			// The offer elements are hidden by alpha rather than removed. Clearing the flag below
			// stops Update from repositioning them and from setting the label's alpha back to 1.
			m_spriteSpecialOfferTimer.Alpha = 0;
			m_textSpecialOfferTimer.Alpha = 0;
			m_textLimitedTimeOffer.Alpha = 0;
		}


		m_bTrippleOffer = false;

		// Same positions as in the constructor. Update(0) then re-lays the rows with the normal
		// 50-unit spacing.
		VisiblePanelPos = new FixedVector2( Stage.ScreenWidth / 2, 285 * Stage.FixY);
		HiddenPanelPos = new FixedVector2( Stage.ScreenWidth / 2, -800 * Stage.FixY);

		Update(0);

	}

	// ------------------------------------------------------------------------------------------------------
	private void OnCurrencyPurchaseButtonClick(object sender, EventArgs e)
	{
		RelatedButtons.ButtonSelectedEventArgs
		args = (RelatedButtons.ButtonSelectedEventArgs)e;

		Button
		btn = args.Button;

		// Recovers the button number that the PurchaseButton constructor stored in FloatValue.
		int nButton = (int)btn.FloatValue;
		// Proceeds only when the sender is exactly the buy button stored at that index.
		if( btn == m_btnPurchases[nButton].BtnBuy)
		{
			int
			nIngameCurrencyAmount = m_btnPurchases[nButton].IngameCurrencyAmount;

			// Passes the stored amount without the triple bonus; SendGoogleCheckoutRequest applies
			// the bonus itself.
			SendGoogleCheckoutRequest(m_eCurrency, m_bTrippleOffer, nButton, m_btnPurchases[nButton].PriceUSD, nIngameCurrencyAmount);
		}
	}

	// ------------------------------------------------------------------------------------------------------

	private void SendGoogleCheckoutRequest(ECurrency eCurrency, bool bTrippleOffer, int nButton, FixedPoint fCostUSD, int nCurrencyCountNoBonus)
	{
		// For example, a stored amount of 200 with the offer active gives 600. Both the base and
		// the total are passed to Purchase.
		int
		nCurrencyCount = bTrippleOffer ? nCurrencyCountNoBonus * 3 : nCurrencyCountNoBonus;

		// The request is sent only when the network check succeeds; otherwise the click has no
		// effect here.
		if( Network.EnsureIsReachable( m_game))
		{
			m_game.InAppPurchases.Purchase( eCurrency, bTrippleOffer, nButton, fCostUSD, nCurrencyCountNoBonus, nCurrencyCount);
		}

	}

	// ------------------------------------------------------------------------------------------------------

	public override void Update( FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		// Both badges are left-aligned near the panel's left side and placed on the rows of button
		// 0 and button 4. Adding half their width turns the 294 and 295 offsets into left-edge
		// positions.
		m_spriteBestValue.CenterPos = new FixedVector2( SpritePanelBackground.CenterPos.x + m_spriteBestValue.Width / 2 - 0 - 294 * Stage.FixNoStretch,
		                                                GetButtonPosition(0).y);
		m_spriteMostPopular.CenterPos = new FixedVector2( SpritePanelBackground.CenterPos.x + m_spriteMostPopular.Width / 2 - 0 - 295 * Stage.FixNoStretch,
		                                                  GetButtonPosition(4).y);

		// Every button is repositioned each frame, so layout follows the panel while it moves.
		for(int nButton = 0; nButton < Global.Consts.Campaign.PurchasePanel.GoldOptions.Length; ++nButton)
		{
			FixedVector2
			vButtonPos = GetButtonPosition(nButton);
			m_btnPurchases[nButton].Update(vButtonPos);
		}

		TryUpdatePrices(fDeltaTime);

		if( m_bTrippleOffer)
		{
			// The timer box sits on the top edge of the background, 15 scaled units down, and its
			// text is nudged 2 units lower.
			m_spriteSpecialOfferTimer.CenterPos = CenterPos + new FixedVector2(0, -SpritePanelBackground.Height / 2 + 15 * Stage.FixY);
			m_textSpecialOfferTimer.CenterPos = m_spriteSpecialOfferTimer.CenterPos + new FixedVector2(0 , 2 * Stage.FixY);

			m_textLimitedTimeOffer.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(0 , 150 * Stage.FixNoStretch);
			// The label's alpha is reset every frame while the offer lasts.
			m_textLimitedTimeOffer.Alpha = 1;

			// The countdown only updates the display. The offer flag is cleared solely by
			// DisableTrippleOffers.
			TimeSpan timeToCount = m_timeTillTrippleOfferIsValid - DateTime.Now;
			m_textSpecialOfferTimerUpdater.Update( timeToCount, fDeltaTime);
			m_textSpecialOfferTimer.ResizeToFitTextFixNoStretch();
		}
	}

	// ------------------------------------------------------------------------------------------------------

	private void TryUpdatePrices(FixedPoint fDeltaTime)
	{
		// The && short-circuits, so the phase advances on every call but the store is queried only
		// when a cycle completes.
		bool
		bUpdateNow = m_priceUpdatePhase.IncrementCycled( fDeltaTime) && m_game.InAppPurchases.HaveAllPrices();


		if( bUpdateNow)
		{
			string
			strLastPrices = string.Empty;

			bool
			bHasAllPrices = true;

			for(int b = 0; b < Global.Consts.Campaign.PurchasePanel.GoldOptions.Length; ++b)
			{
				string
				strNewPrice = m_game.InAppPurchases.GetPrice( m_btnPurchases[b].IngameCurrency, m_btnPurchases[b].TrippleOffer, b);

				// An empty string means the store has no price for this button yet, and the button
				// keeps its current text.
				if( strNewPrice.Length > 0)
				{
					m_btnPurchases[b].SetPrice(strNewPrice);
					if( strLastPrices.Length > 0)
						strLastPrices += "|";
					strLastPrices += strNewPrice;
				}
				else
				{
					bHasAllPrices = false;
				}
			}

			if(strLastPrices.Length > 0)
			{
				// The cache is written only when every button got a price, so a partial result
				// never overwrites a complete one. The entries are joined with '|' in button
				// order, matching the split in the constructor.
				if( bHasAllPrices)
					SharedState.LastPrices = strLastPrices;
			}
		}
	}

	// ------------------------------------------------------------------------------------------------------

	public class PurchaseButton
	{
		/// <summary>
		/// Filled by the static constructor with a fixed set of currency codes.
		/// </summary>
		protected static List<string> ms_allMainCurrenciesList;
		/// <summary>
		/// Maps a currency symbol or prefix/suffix string to a code. It is shared by all buttons,
		/// seeded by the constructor and the resource file, and extended at runtime by
		/// GetFilteredPriceText.
		/// </summary>
		private static readonly Dictionary<string, string> ms_knownCurrecyCodesDict;
		/// <summary>
		/// Set by ReadCurrenciesDictionary so the resource file is read at most once across all
		/// buttons.
		/// </summary>
		private static bool ms_bCurrDictionaryRead = false;

		private readonly Game m_game = null;

		private readonly SharedPanelsElements m_sharedElements = null;

		// visual stuff

		private readonly SpriteWithText m_spriteBtn	= null;
		private readonly Sprite2D m_spriteFlag		= null;
		private readonly Sprite2D m_spriteCross		= null;
		private readonly Sprite2D m_spriteCurrencyIcon= null;
		private readonly Sprite2D m_spriteFree		= null;

		private readonly Text m_textCurrencyAmount 	= null;
		private readonly Text m_textCurrencyOffer 	= null;
		private readonly Text m_textMainPrice 		= null;

		// Meta
		public Button BtnBuy { get; private set;}

		// Misc various stuff

		public ECurrency IngameCurrency { get; private set;}
		public int IngameCurrencyAmount { get; private set;}
		public FixedPoint	PriceUSD	{ get; private set;}
		public bool TrippleOffer { get; set;}

		// ------------------------------------------------------------------------------------------

		static PurchaseButton()
		{
			List<string>
			allowedCurrenciesList = new List<string>();

			allowedCurrenciesList.Add("AUD");
			allowedCurrenciesList.Add("EUR");
			allowedCurrenciesList.Add("BRL");
			allowedCurrenciesList.Add("GBP");
			allowedCurrenciesList.Add("HKD");
			allowedCurrenciesList.Add("DKK");
			allowedCurrenciesList.Add("ILS");
			allowedCurrenciesList.Add("INR");
			allowedCurrenciesList.Add("CAD");
			allowedCurrenciesList.Add("MXN");
			allowedCurrenciesList.Add("NZD");
			allowedCurrenciesList.Add("NOK");
			allowedCurrenciesList.Add("PLN");
			allowedCurrenciesList.Add("KRW");
			allowedCurrenciesList.Add("RUB");
			allowedCurrenciesList.Add("SGD");
			allowedCurrenciesList.Add("USD");
			allowedCurrenciesList.Add("CZK");
			allowedCurrenciesList.Add("CHF");
			allowedCurrenciesList.Add("SEK");
			allowedCurrenciesList.Add("JPY");

			ms_allMainCurrenciesList = allowedCurrenciesList;

			ms_knownCurrecyCodesDict = new Dictionary<string, string>();
			ms_bCurrDictionaryRead = false;
		}

		// ------------------------------------------------------------------------------------------

		public PurchaseButton(
		PurchasePanel panel,
		ESide eSide,
		World world,
		CommonElements commonElements,
		SharedPanelsElements sharedElements,
		ECurrency eCurrency,
		int nBtnNum,
		string strAmount,
		string strOffer,
		int nAmount,
		string strLastPrice,
		FixedPoint fPriceUSD,
		FixedPoint fPriceHKD,
		bool bSpecialOffer,
		int nDepth)
		{

			// The "$" entry is added before the file is read. ReadCurrenciesDictionary skips
			// existing keys, so this mapping overrides any "$" line in the file.
			if( ms_knownCurrecyCodesDict.Count == 0)
			{
				ms_knownCurrecyCodesDict.Add("$", "USD");
			}

			if( !ms_bCurrDictionaryRead)
				ReadCurrenciesDictionary();

			// ------

			m_game = panel.m_game;

			// The panel passes the amount after any doubling, and this is the value later sent
			// with a purchase.
			IngameCurrencyAmount = nAmount;
			PriceUSD = fPriceUSD;
			IngameCurrency = eCurrency;
			TrippleOffer = bSpecialOffer;
			m_sharedElements = sharedElements;

			// ------

			m_spriteBtn = new SpriteWithText( world, commonElements.m_texBtnEmpty, commonElements.FontMain);
			m_spriteBtn.TextValue = m_game.SharedState.Texts.GetText( "Buy");
			m_spriteBtn.TextScaleMult = (FixedPoint)0.5f;
			m_spriteBtn.Depth = nDepth+4;
			m_spriteBtn.Alpha = 0;
			m_spriteBtn.CenterPos = panel.GetButtonPosition(nBtnNum);

			m_spriteFlag = world.Sprites.Create();
			m_spriteFlag.Texture = m_sharedElements.m_texPurchasePanelPics[0];
			m_spriteFlag.ResizeToTextureFixNoStretch();
			m_spriteFlag.Depth = nDepth + 3;
			m_spriteFlag.Alpha = 1;

			m_spriteCross = world.Sprites.Create();
			m_spriteCross.Texture = m_sharedElements.m_texPurchasePanelPics[3];
			m_spriteCross.ResizeToTextureFixNoStretch();
			m_spriteCross.Depth = nDepth + 5;
			m_spriteCross.Scale = 1;
			// The cross is shown over the amount during the offer; Update sizes it to the amount
			// text.
			m_spriteCross.Alpha = TrippleOffer ? 1 : 0;

			m_spriteCurrencyIcon = world.Sprites.Create();
			m_spriteCurrencyIcon.Texture = commonElements.m_texCurrency[eCurrency == ECurrency.Gold ? 1 : 0];
			m_spriteCurrencyIcon.ResizeToTextureFixNoStretch();
			m_spriteCurrencyIcon.Depth = nDepth + 4;
			m_spriteCurrencyIcon.Scale = (FixedPoint)0.4f;
			m_spriteCurrencyIcon.Alpha = 1;

			m_spriteFree = world.Sprites.Create();
			m_spriteFree.Texture = m_sharedElements.m_texPurchasePanelPics[4];
			m_spriteFree.ResizeToTextureFixNoStretch();
			m_spriteFree.Depth = nDepth + 5;
			// The free badge appears when the amount text contains '+', for example a label such
			// as "1000+200".
			m_spriteFree.Alpha = strAmount.IndexOf('+') >= 0 ? 1 : 0;
			m_spriteFree.Rotation = 0.4f;


			m_textCurrencyAmount = world.Texts.Create();
			m_textCurrencyAmount.Font = commonElements.FontSmall;
			m_textCurrencyAmount.Depth = m_spriteBtn.Depth + 1;
			m_textCurrencyAmount.Scale = (FixedPoint)0.625f;
			m_textCurrencyAmount.Colour = eSide == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
			m_textCurrencyAmount.Alpha = 1;

			m_textCurrencyOffer = world.Texts.Create();
			m_textCurrencyOffer.Font = commonElements.FontSmall;
			m_textCurrencyOffer.Depth = m_spriteBtn.Depth + 1;
			m_textCurrencyOffer.Scale = (FixedPoint)0.625f;
			m_textCurrencyOffer.Colour = eSide == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
			m_textCurrencyOffer.Alpha = 1;

			m_textMainPrice = world.Texts.Create();
			m_textMainPrice.Font = commonElements.FontSmall;
			m_textMainPrice.Depth = m_spriteBtn.Depth + 1;
			m_textMainPrice.Scale = (FixedPoint)0.625f;
			m_textMainPrice.Colour = eSide == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
			m_textMainPrice.Alpha = 1;

			// SetPrice and SetAmount run only after all text objects exist, because both resize
			// those texts.
			SetPrice( strLastPrice);
			SetAmount( strAmount, strOffer);

			BtnBuy = ButtonFactory.CreateMainMenuButton(m_spriteBtn);

			// Every stable button state except the MAX sentinel is shrunk to 94% scale.
			foreach(Button.EStableState e in Enum.GetValues(typeof(Button.EStableState)))
			{
				if(e != Button.EStableState.MAX)
				{
					BtnBuy.State(e).Scale *= (FixedPoint)0.94f;
				}
			}

			// The click handler reads this index back to find the matching button.
			BtnBuy.FloatValue = nBtnNum;
		}

		// ------------------------------------------------------------------------------------------

		protected void BuildCurrenciesDictionary()
		{
			// Enumerates the platform wrapper's symbol/code pairs by index until either string
			// comes back empty. It records each pair as a quoted line plus a checksum of all
			// character codes; for example, "$" and "USD" add 36 + 236 = 272.
			Global.Log("Building Currencies Dictionary");

			bool
			bRunOff = false;

			string
			strAllFoundCurrencies = string.Empty;

			int
			nChecksum = 0;

			for(int i = 0; !bRunOff; ++i)
			{
				string
				strSymbol = Game.Wrappers.GetCurrencySymbol(i);

				string
				strCode = Game.Wrappers.GetCurrencyCode(i);

				// The pair that ends the loop is still logged, appended and added to the checksum.
				bRunOff = strCode.Length == 0 || strSymbol.Length == 0;

				Global.Log( "Symbol : " + strSymbol + " Code : " + strCode );

				strAllFoundCurrencies += "\"" + strSymbol + "\",\"" + strCode + "\"\n";


				foreach(char c in strSymbol)
				{
					nChecksum +=c;
				}

				foreach(char c in strCode)
				{
					nChecksum +=c;
				}

				UnityEngine.Debug.Log (bRunOff);
			}

			strAllFoundCurrencies += nChecksum + "\n";


			// The collected text is written to a file only in Android or iPhone builds running on
			// a device, never in the editor.
			if( Platform.IsUnityAndroid || Platform.IsUnityIPhone )
			{
				if( !Platform.IsUnityEditor)
				{
					UnityEngine.Debug.Log( "Checksum : " + nChecksum);

					StreamWriter 	file = File.CreateText("/mnt/sdcard/Currencies.bytes");
					Global.Log("#######Start of Symbols file :");
					Global.Log(strAllFoundCurrencies);
					Global.Log("#######End");
					file.Write(strAllFoundCurrencies);
					file.Close();
				}
			}
		}

		// ------------------------------------------------------------------------------------------

		private void ReadCurrenciesDictionary()
		{
			// The resource is parsed into a flat token list of alternating symbol and code.
			UnityEngine.TextAsset
			textCurrencies = Global.Helper.GetTextAsset("Texts/Currencies");

			List<string>
			tokens = Global.Helper.GetUTF8TextFields( textCurrencies );

			for(int i = 0; i < (tokens.Count-2); i += 2)
			{
				string
				strSymbol = tokens[i];
				string
				strCode = tokens[i+1];

				// The first mapping for a symbol wins; later duplicates in the file are ignored.
				if( !ms_knownCurrecyCodesDict.ContainsKey( strSymbol) )
				{
					ms_knownCurrecyCodesDict.Add( strSymbol, strCode);
				}
			}

			ms_bCurrDictionaryRead = true;
		}

		// ------------------------------------------------------------------------------------------

		protected bool CanDisplayUsingFont(string strText, AngelFont font)
		{
			// Non-breaking spaces (160) are accepted. Any other character beyond the font's table,
			// or with zero glyph width, makes the text undisplayable.
			foreach(char ch in strText)
			{
				if( ch != (char)160)
				{
					if ( ch >= font.Chars.Length || font.Chars[ch].Width == 0)
						return false;
				}
			}

			return true;
		}

		// ------------------------------------------------------------------------------------------

		private void SetAmount(string strAmount, string strOffer)
		{
			m_textCurrencyAmount.Value = Global.Helper.GetSeparatedNumbers( strAmount);
			m_textCurrencyAmount.ResizeToFitTextFixNoStretch();

			m_textCurrencyOffer.Value = Global.Helper.GetSeparatedNumbers( strOffer);
			m_textCurrencyOffer.ResizeToFitTextFixNoStretch();
		}

		// ------------------------------------------------------------------------------------------

		public static string GetFilteredPriceText(string strText)
		{
			// Splits a store price into prefix, number and suffix, then rebuilds it as "number
			// code". For "4,99" + NBSP + "€": the prefix is empty, the suffix loop stops at '9' so
			// nLastPos is 4, and the leading NBSP is dropped to leave "€". The number part is
			// "4,99". If "€" resolves to a code, the result is "4,99 " plus that code.
			string
			strCurrency = string.Empty;

			string
			strPriceOnly = strText;

			// extract everything not numeric and not a symbol ($ ~ ...)
			if( strText.Length > 0)
			{
				int
				nPropPos = 0;
				for(int i = 0; i < strText.Length; ++i)
				{
					if( !char.IsDigit(strText[i]))
						nPropPos = i + 1;
					else
						break;
				}

				int
				nLastPos = strText.Length;

				for(int i = strText.Length - 1; i > 0; --i)
				{
					if( !char.IsDigit(strText[i]))
						nLastPos = i;
					else
						break;
				}

				string str1 = strText.Substring( 0, nPropPos);
				if( str1.Length > 0)
				{
					if( str1[str1.Length-1] == (char)160 || str1[str1.Length-1] == ' ')
					{
						str1 = strText.Substring( 0, nPropPos - 1);
					}
				}
				string str2 = strText.Substring( nLastPos);
				if( str2.Length > 0)
				{
					if( str2[0] == (char)160 || str2[0] == ' ')
					{
						str2 = strText.Substring( nLastPos + 1);
					}
				}

				string
				strCurr = str1 + str2;

				// A prefix or suffix that is already a code, such as "USD", is kept as it is.
				if( ms_knownCurrecyCodesDict.ContainsValue(strCurr))
				{
					strCurrency = strCurr;
				}
				else if( ms_knownCurrecyCodesDict.ContainsKey( strCurr))
				{
					strCurrency = ms_knownCurrecyCodesDict[ strCurr];
				}
				else
				{
					// Unknown symbols are resolved through the platform wrapper, and successful
					// results are cached for later buttons. An empty result leaves the original
					// text untouched.
					strCurrency = Game.Wrappers.GetCurrencyCode( strCurr);
					if( strCurrency.Length > 0)
						ms_knownCurrecyCodesDict.Add( strCurr, strCurrency);
				}

				// The slice keeps everything between the first and last digit, including group and
				// decimal separators.
				strPriceOnly = strText.Substring( nPropPos, nLastPos - nPropPos);
			}

			// Without a resolved code, the original store text is returned unchanged.
			if( strCurrency.Length > 0)
			{
				// build string again
				strText = strPriceOnly + " " + strCurrency;
			}

			return strText;
		}

		// ------------------------------------------------------------------------------------------

		public void SetPrice(string strText)
		{
			m_textMainPrice.Value = GetFilteredPriceText(strText);

			UpdatePriceTexts();
		}

		// ------------------------------------------------------------------------------------------
		void UpdatePriceTexts()
		{
			// The width is capped at 125 scaled units and then reduced to 90%. For example, a
			// 200-unit price ends at 112.5, and a 100-unit price ends at 90.
			m_textMainPrice.ResizeToFitTextFixNoStretch();
			FixedPoint
			maxTextSize = (FixedPoint)125f * Stage.FixNoStretch;
			m_textMainPrice.Width = MathFixed.Min( m_textMainPrice.Width, maxTextSize);

			m_textMainPrice.Width *= (FixedPoint)0.9f;
		}

		// ------------------------------------------------------------------------------------------

		public void Resetup(ECurrency eCurrency, int nBtnNum, string strAmount, string strOffer, bool bSpecialOffer)
		{
			TrippleOffer = bSpecialOffer;

			m_spriteCross.Alpha = TrippleOffer ? 1 : 0;
			// Here the badge depends on the button number and the offer flag rather than on a '+'
			// in the amount text.
			m_spriteFree.Alpha = nBtnNum == 5 || TrippleOffer ? 0 : 1;

			SetAmount( strAmount, strOffer);

			// IngameCurrencyAmount and PriceUSD are left as set at construction.
			IngameCurrency = eCurrency;
		}

		// ------------------------------------------------------------------------------------------

		public void Update(FixedVector2 vBtnPos)
		{
			// Each effective size is the element's width or height multiplied by its scale, and
			// these sizes chain the row's elements left to right.
			FixedPoint
			fFlagWidth = m_spriteFlag.Width * m_spriteFlag.Scale;
			FixedPoint
			fCurrAmountWidth = m_textCurrencyAmount.Width * m_textCurrencyAmount.Scale;
			FixedPoint
			fCurrAmountHeight = m_textCurrencyAmount.Height * m_textCurrencyAmount.Scale;
			FixedPoint
			fCurrOfferWidth = m_textCurrencyOffer.Width * m_textCurrencyOffer.Scale;
			FixedPoint
			fCurrOfferHeight = m_textCurrencyOffer.Height * m_textCurrencyOffer.Scale;
			FixedPoint
			fCurrIconWidth = m_spriteCurrencyIcon.Width * m_spriteCurrencyIcon.Scale;
			FixedPoint
			fPriceTextWidth = m_textMainPrice.Width * m_textMainPrice.Scale;

			// For example, Order in a locale other than EN gives 25+10=35, and Chaos in EN gives 35.
			FixedPoint
			fXOffset = (FixedPoint)(m_game.SharedState.Side == ESide.Order ? 25 :35) + (Global.Helper.GetCurrentGameLocale() != EGameLocale.EN ? 10 : 0);

			BtnBuy.Entity.CenterPos = vBtnPos + new FixedVector2( 0, -1 * Stage.FixNoStretch);

			// The flag's right edge sits fXOffset units left of the button centre. The icon,
			// amount, offer and free badge each follow from the element before them.
			m_spriteFlag.CenterPos = vBtnPos - new FixedVector2( fXOffset * Stage.FixNoStretch + fFlagWidth/2, 0);

			m_spriteCurrencyIcon.CenterPos = m_spriteFlag.CenterPos + new FixedVector2( 15 * Stage.FixNoStretch - fFlagWidth/2 + fCurrIconWidth/2, 0);

			m_textCurrencyAmount.CenterPos = m_spriteCurrencyIcon.CenterPos + new FixedVector2( 25 * Stage.FixNoStretch + fCurrAmountWidth/2, 3 * Stage.FixNoStretch);

			m_textCurrencyOffer.CenterPos = m_textCurrencyAmount.CenterPos + new FixedVector2( 10 * Stage.FixNoStretch + fCurrAmountWidth/2 + fCurrOfferWidth/2, 0);

			// The cross is stretched over the amount text so it covers that text exactly.
			m_spriteCross.CenterPos = m_textCurrencyAmount.CenterPos + new FixedVector2(0 , -2 * Stage.FixNoStretch);
			m_spriteCross.Width = fCurrAmountWidth;
			m_spriteCross.Height = fCurrAmountHeight;

			// The price is right-aligned 160 units from the flag centre, so longer prices grow
			// leftward.
			m_textMainPrice.CenterPos = m_spriteFlag.CenterPos + new FixedVector2( 160 * Stage.FixNoStretch - fPriceTextWidth/2, 2 * Stage.FixNoStretch);

			// The free badge hangs off the top-right corner of the offer text.
			m_spriteFree.CenterPos = m_textCurrencyOffer.CenterPos + new FixedVector2( fCurrOfferWidth/2 - 3 * Stage.FixNoStretch, -fCurrOfferHeight/2 - 5 * Stage.FixNoStretch);
		}
	}
}
