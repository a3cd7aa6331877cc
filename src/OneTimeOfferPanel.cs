/*
 * Builds the one-time diamond offer panel: a countdown box, a mentor picture with speech text and
 * a buy button whose label shows the offer price. The constructor creates every element and
 * subscribes to the in-app purchase result events, and Update re-places all elements relative to
 * the panel centre each frame, refreshes the countdown and periodically re-reads the store price.
 * Shared state carries the offer data across panels: the last shown price, the remaining time, and
 * flags that the purchase callbacks clear or set. Clicking buy closes the panel through
 * PanelCloseRequested and then starts the purchase.
 */
using System;
using UnityEngine;

public class OneTimeOfferPanel: Panel
{
	public OneTimeOfferPanel(Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelsElements, FastTexture texMentorPic, int nDepth):
		base(stage, commonElements, 580 * Stage.FixNoStretch, 220 * Stage.FixNoStretch, stage.Game.SharedState.Texts.GetText("OneTimeOfferPanelTitle"), commonElements.m_texBtnX, nDepth)
	{
		m_spriteOneTimeOfferTimer = stage.Game.World.Sprites.Create();
		m_spriteOneTimeOfferTimer.Texture = sharedPanelsElements.m_texSpecialOfferTimerBox;
		m_spriteOneTimeOfferTimer.ResizeToTextureFixNoStretch();
		// The timer box texture is shrunk to 40% of its width and 60% of its height after being
		// sized to the texture.
		m_spriteOneTimeOfferTimer.Width *= 0.4f;
		m_spriteOneTimeOfferTimer.Height *= 0.6f;
		// Layering: the box sits at nDepth + 2 and the timer text at nDepth + 3, so the text is
		// drawn in the same layer as the mentor, speech and button.
		m_spriteOneTimeOfferTimer.Depth = nDepth + 2;

		m_textOneTimeOfferTimer = stage.Game.World.Texts.Create();
		m_textOneTimeOfferTimer.Font = commonElements.FontMain;
		m_textOneTimeOfferTimer.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textOneTimeOfferTimer.Value = string.Empty;
		m_textOneTimeOfferTimer.ResizeToFitTextFixNoStretch();
		m_textOneTimeOfferTimer.Depth = nDepth + 3;
		m_textOneTimeOfferTimer.Scale = 0.75f;
		// The updater formats the remaining time as minutes and seconds into
		// m_textOneTimeOfferTimer each Update.
		m_textOneTimeOfferTimerUpdater = new TimerTextUpdater(m_textOneTimeOfferTimer, TimerTextUpdater.TimeFormat.MinutesSeconds);

		m_spriteMentor = stage.Game.World.Sprites.Create();
		m_spriteMentor.Texture = texMentorPic;
		m_spriteMentor.ResizeToTextureFixNoStretch();
		m_spriteMentor.Depth = nDepth + 3;

		// The speech box is half the panel background wide and 280 units tall, scaled by
		// FixNoStretch.
		FixedVector2 vMentorPropositionBoxSize = new FixedVector2(SpritePanelBackground.Width * 0.5f, 280 * Stage.FixNoStretch);
		m_textMentorSpeech = new InfoText(stage.Game.World, commonElements.FontSmall, Global.Consts.UI.Helper.Scale.OrderDescFinal, nDepth + 3,
		                                  EHorizontalAlignment.Center);
		m_textMentorSpeech.RowSpacingMult = 0.92f;
		m_textMentorSpeech.SetText((FixedVector2)Vector2.zero, vMentorPropositionBoxSize, "test");
		m_textMentorSpeech.SetColour(Global.Consts.UI.FontColour.OrderMenuInfoTextColour);
		m_textMentorSpeech.SetAlpha(1.0f);

		m_spriteBuyDiamonds = new SpriteWithText(stage.Game.World, commonElements.m_texBtnEmpty[4], commonElements.FontMain);
		m_spriteBuyDiamonds.TextOffset = new FixedVector2(0, 2 * Stage.FixNoStretch);
		m_spriteBuyDiamonds.TextScaleMult = 0.57f;
		m_spriteBuyDiamonds.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
		m_spriteBuyDiamonds.Depth = nDepth + 3;
		m_spriteBuyDiamonds.Alpha = 1.0f;
		// Prefers the last price stored by SetPriceIfValid; otherwise formats the constant with
		// two decimals, so a PriceUSD of 4.99 would give "4.99 USD".
		string sPriceUSD = string.IsNullOrEmpty(SharedState.OneTimeOfferLastPrice) ? Global.Consts.OneTimeOffers.PriceUSD.ToString("0.00") + " USD" : SharedState.OneTimeOfferLastPrice;
		SetPriceIfValid(sPriceUSD);
		
		m_btnBuyDiamonds = ButtonFactory.CreateMainMenuButton(m_spriteBuyDiamonds);
		m_btnBuyDiamonds.OnClickEvent += OnButtonBuyDiamondsClick;
		RelatedButtons.Add(m_btnBuyDiamonds);

		m_priceUpdatePhase = new Phase();

		// Both handlers only change SharedState flags; neither touches the panel's elements.
		m_game.InAppPurchases.PurchaseDone += OnPurchaseDone;
		m_game.InAppPurchases.PurchaseFailed += OnPurchaseFailed;
		

		HiddenPanelPos = new FixedVector2(-800 * Stage.FixX, 260 * Stage.FixY);
		VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 270 * Stage.FixY);
	}

	private void OnPurchaseDone(object sender, System.EventArgs e)
	{
		SharedState.OneTimeOfferPurchaseInProgress = false;
		SharedState.OneTimeOfferEnded = true;
		// A successful purchase ends the offer and also stops the reward and update checks.
		SharedState.CheckForRewards = false;		// Don't check for rewards
		SharedState.CheckForUpdates = false;		// Don't check for updates either
	}

	private void OnPurchaseFailed(object sender, System.EventArgs e)
	{
		SharedState.OneTimeOfferPurchaseInProgress = false;
	}
	
	public event EventHandler PanelCloseRequested;
	
	private readonly Sprite2D m_spriteOneTimeOfferTimer;
	private readonly Text m_textOneTimeOfferTimer;
	private readonly TimerTextUpdater m_textOneTimeOfferTimerUpdater;

	private readonly Sprite2D m_spriteMentor;
	private readonly InfoText m_textMentorSpeech;
	
	private readonly SpriteWithText m_spriteBuyDiamonds;

	private readonly Button m_btnBuyDiamonds;
	public Button BtnBuyDiamonds
	{
		get { return m_btnBuyDiamonds; }
	}

	private void OnButtonBuyDiamondsClick(object sender, EventArgs e)
	{
		SendGoogleCheckoutRequest(Global.Consts.OneTimeOffers.PriceUSD, Global.Consts.OneTimeOffers.RewardDiamonds);
	}

	private readonly Phase m_priceUpdatePhase;

	private void SendGoogleCheckoutRequest(FixedPoint fCostUSD, int nTotalCurrencyCount)
	{
		if (Application.isEditor)
		{
			// In the editor no real purchase is made: it is treated as a failure, which clears the
			// in-progress flag, and the panel is closed.
			OnPurchaseFailed(this, EventArgs.Empty);
			PanelCloseRequested.SafeRaise(this);
		}
		else
		{
			// When the network check fails, nothing here closes the panel or starts a purchase.
			if (Network.EnsureIsReachable(m_game))
			{
				PanelCloseRequested.SafeRaise(this);
				m_game.InAppPurchases.PurchaseOneTimeOfferDiamonds(fCostUSD, nTotalCurrencyCount);
			}
		}
	}

	/// <summary>
	/// If price is null or empty, calling this function does not change the current price.
	/// </summary>
	private void SetPriceIfValid(string strPrice)
	{
		// Storing the price in SharedState lets the next OneTimeOfferPanel start with the last
		// known store price instead of the constant.
		if (!string.IsNullOrEmpty(strPrice))
		{
			m_spriteBuyDiamonds.TextValue = strPrice;
			SharedState.OneTimeOfferLastPrice = strPrice;
		}
	}

	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		// Positions are recomputed from CenterPos every frame so every element follows the panel
		// wherever it is placed.
		m_spriteOneTimeOfferTimer.CenterPos = CenterPos + new FixedVector2(0, -98 * Stage.FixNoStretch);
		m_textOneTimeOfferTimer.CenterPos = m_spriteOneTimeOfferTimer.CenterPos + new FixedVector2(0, 2 * Stage.FixNoStretch);

		TimeSpan timeRemaining = SharedState.OneTimeOfferRemainingTime;
		m_textOneTimeOfferTimerUpdater.Update(timeRemaining, fDeltaTime);
		// Resized after the updater writes the new text so the text bounds match the current
		// string.
		m_textOneTimeOfferTimer.ResizeToFitTextFixNoStretch();

		m_spriteMentor.CenterPos = CenterPos + new FixedVector2(-150 * Stage.FixNoStretch, 0);
		// The speech box is shifted right by half its width minus 30 units from the background
		// centre, placing it beside the mentor picture at -150.
		m_textMentorSpeech.CenterPos = SpritePanelBackground.CenterPos +
		                               new FixedVector2(m_textMentorSpeech.TextBoxDimensions.x / 2 - 30 * Stage.FixNoStretch,
		                                                10 * Stage.FixNoStretch);
		m_textMentorSpeech.SetText(SharedState.Texts.GetText(SharedState.Side == ESide.Order
		                                                     	? "OrderOneTimeOfferDescription"
		                                                     	: "ChaosOneTimeOfferDescription"));

		FixedVector2 vOffset = new FixedVector2(0, +SpritePanelBackground.Height / 2);
		// Centred at half the background height from its centre in +y, the opposite direction from
		// the timer box at -98.
		m_btnBuyDiamonds.SetPositionForAllStates(SpritePanelBackground.CenterPos + vOffset);
		m_btnBuyDiamonds.UpdateSurface();

		// The store price is only re-read when the phase reports a completed cycle and the store
		// reports having all prices; the filtered text replaces the label only if it is non-empty.
		bool bPriceUpdatePhase = m_priceUpdatePhase.IncrementCycled(fDeltaTime) && m_game.InAppPurchases.HaveAllPrices();
		if (bPriceUpdatePhase)
		{
			// There might one or more prices missing, so lets ask again
			string sPriceUSD = m_game.InAppPurchases.GetOneTimeOfferPrice();		
			string sFilteredPriceUSD = PurchasePanel.PurchaseButton.GetFilteredPriceText(sPriceUSD);
			SetPriceIfValid(sFilteredPriceUSD);
		}
	}
}
