/*
 * Builds, wires and drives the menu panels that several screens share: currency boxes, gold and
 * diamond purchase panels, campaign and multiplayer powerup panels, battle, password and
 * player-name dialogs, a three-shop carousel, and out-of-currency, unlock and reward message
 * boxes. SetupSharedPanels creates every panel and subscribes the handlers below, so it must run
 * before UpdateSharedPanels or any handler, which use the panels without null checks. Handlers
 * read and change SharedState (currencies, battle start type, multiplayer game type, selected
 * spells), open and close panels through the PanelManager, and report spending to the server and
 * the wrappers. Every way of starting a battle ends in FadeToPlay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SharedPanels {
	/// <summary>
	/// Shared click sound given to nearly every button; side shops get none.
	/// </summary>
	private readonly AudioClip m_sndMenuClick;
	private readonly Stage m_stage;
	private readonly Game m_game;
	private readonly PanelManager m_panelManager;
	private ShopElements m_shopElements;
	private CommonElements m_commonElements;
	private PurchasePanel m_goldPurchasePanel;
	private PurchasePanel m_diamondsPurchasePanel;
	/// <summary>
	/// Base draw depth; panels are created at fixed offsets from it (+4, +12, +20, +24).
	/// </summary>
	private readonly int m_nDepth;
	private MessageBox m_messageBoxOutOfDiamonds;
	private MessageBox m_messageBoxOutOfGold;
	private UnlockSpellMessageBox m_messageConfirmToUnlockSpell;
	/// <summary>
	/// Starts at construction time, so unless GetTrippleOffers loads a stored expiry, the check in
	/// SetupSharedPanels finds the offer already expired.
	/// </summary>
	private DateTime m_timeTillTrippleOfferIsValid = DateTime.Now;
	private enum EPasswordDialogMode { StartPrivateGame, CreateParty, JoinParty }
	/// <summary>
	/// Chooses what confirming the password dialog does; each button that opens the dialog sets it
	/// first.
	/// </summary>
	private EPasswordDialogMode m_passwordDialogMode = EPasswordDialogMode.StartPrivateGame;
	private UpgradesPanel m_upgradesPanel;
	
	/// <summary>
	/// Only stores dependencies; no panel exists until SetupSharedPanels runs.
	/// </summary>
	public SharedPanels( Stage stage, PanelManager panelManager, AudioClip sndMenuClick, int nDepth ) { 
		m_stage = stage;
		m_game = stage.Game;
		m_panelManager = panelManager;
		m_sndMenuClick = sndMenuClick;
		m_nDepth = nDepth;
	}

	public event EventHandler OnShowPanelEvent;
	public event EventHandler OnShowQuitMessageEvent;
	public event EventHandler OnFadeEvent;

	/// <summary>
	/// Raised before the shop or a purchase panel is shown; public so other screens can raise it
	/// too.
	/// </summary>
	public void RaiseOnShowPanelEvent()
	{
		OnShowPanelEvent.SafeRaise( this );
	}

	/// <summary>
	/// Raised by OnPanelCloseButtonClick when close is pressed and no panel is open.
	/// </summary>
	private void RaiseOnShowQuitMessageEvent()
	{
		OnShowQuitMessageEvent.SafeRaise( this );
	}

	/// <summary>
	/// Raised by FadeToPlay once a battle start has been paid for and chosen.
	/// </summary>
	private void RaiseOnFadeEvent()
	{
		OnFadeEvent.SafeRaise( this );
	}

	private SharedState SharedState { get { return m_game.SharedState; } }
	
	public CurrencyBoxes CurrencyBoxes { get; private set; }
	public SharedPanelsElements SharedPanelsElements { get; private set; }
	public PowerupsPanelForCampaign PowerupsPanelForCampaign { get; private set; }
	public PowerupsPanelForMultiplayer PowerupsPanelForMultiplayer { get; private set; }
	public BattlePanel BattlePanel { get; private set; }
	public PasswordDialog PasswordDialog { get; private set; }
	public PlayerNameDialog PlayerNameDialog { get; private set; }
	public GlobalGamePanel GlobalGamePanel { get; private set; }
	public RewardMessageBox MessageReward { get; private set; }
	
	public Shop ShopPanelCenter { get; private set; }
	public Shop ShopPanelLeft { get; private set; }
	public Shop ShopPanelRight { get; private set; }
	
	/// <summary>
	/// Set from outside; while true, OnPanelCloseButtonClick returns without doing anything.
	/// </summary>
	public bool QuittingGame { get; set; }

	private IGeneralWrappers Wrappers { get { return Game.Wrappers; } }

	/// <summary>
	/// The stored value is a DateTime in binary form; zero means nothing is stored, and the field
	/// keeps its construction-time value.
	/// </summary>
	private void GetTrippleOffers() {
		if ( SharedState.TrippleOfferValidUntil != 0 ) {
			m_timeTillTrippleOfferIsValid = DateTime.FromBinary( SharedState.TrippleOfferValidUntil );
		}
	}

	/// <summary>
	/// Picks the index of the item the center shop opens on: the first new shop offer for the
	/// player's side if there is one, else the side's saved upgrades index. Callers use this index
	/// minus and plus one for the side shops.
	/// </summary>
	private int GetCenterShopItemIndex()
	{
		var shopOffer = SharedState.ShopOffers.FindFirstNewShopOffer( SharedState.Side );
		
		if( shopOffer != null ) {
			return ShopPanelCenter.ShopInput.GetIndexOfItem( shopOffer.MarketplaceItem );
		}

		return SharedState.Side == ESide.Order ? SharedState.OrderUpgradesItemIndex : SharedState.ChaosUpgradesItemIndex;
	}
	
	/// <summary>
	/// Element sets and textures are loaded per SharedState.Side, so both the shop and panel art
	/// follow the player's side.
	/// </summary>
	public void SetupSharedPanels( CommonElements commonElements, MissionsPanelElements missionsPanelElements ) {
		m_commonElements = commonElements;
		SharedPanelsElements = ElementsManager.GetElements<SharedPanelsElements>( "SharedPanelsElements", SharedState.Side );
		ElementsManager.SetupTextures( SharedPanelsElements );
		m_shopElements = ElementsManager.GetElements<ShopElements>( "ShopElements", SharedState.Side );
		ElementsManager.SetupTextures( m_shopElements );

		GetTrippleOffers();
		// True only when a stored expiry lies in the future.
		bool tripleOffers = m_timeTillTrippleOfferIsValid > DateTime.Now;

		CurrencyBoxes = new CurrencyBoxes( m_stage, commonElements, SharedPanelsElements, tripleOffers, m_nDepth + 4 );
		CurrencyBoxes.BtnUpgrades.OnClickEvent += OnShowShopPanel;
		CurrencyBoxes.BtnUpgrades.ClickSound = m_sndMenuClick;
		CurrencyBoxes.BtnGoldPlus.OnClickEvent += OnPurchaseGoldCurrency;
		CurrencyBoxes.BtnGoldPlus.ClickSound = m_sndMenuClick;
		CurrencyBoxes.BtnDiamondPlus.OnClickEvent += OnPurchaseDiamondsCurrency;
		CurrencyBoxes.BtnDiamondPlus.ClickSound = m_sndMenuClick;

		// The insight button only gets a handler on Android and iPhone builds.
		if (Platform.IsUnityAndroid || Platform.IsUnityIPhone)
		{
			CurrencyBoxes.BtnGameInsight.OnClickEvent += OnShowInsightCenter;
			CurrencyBoxes.BtnGameInsight.ClickSound = m_sndMenuClick;
		}

		// Both purchase panels get the same offer expiry and depth; their close buttons go through
		// the shared close handler.
		m_goldPurchasePanel = new PurchasePanel( m_stage, CurrencyBoxes, m_commonElements, SharedPanelsElements, ECurrency.Gold, m_timeTillTrippleOfferIsValid, m_nDepth + 20 );
		m_goldPurchasePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_goldPurchasePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		m_diamondsPurchasePanel = new PurchasePanel( m_stage, CurrencyBoxes, m_commonElements, SharedPanelsElements, ECurrency.Diamonds, m_timeTillTrippleOfferIsValid, m_nDepth + 20 );
		m_diamondsPurchasePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_diamondsPurchasePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;

		// Campaign start buttons each have their own handler; all powerup buttons share
		// OnPowerupButtonClick, which tells them apart by the button's value.
		PowerupsPanelForCampaign = new PowerupsPanelForCampaign( m_stage, commonElements, SharedPanelsElements, m_nDepth + 12 );
		PowerupsPanelForCampaign.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		PowerupsPanelForCampaign.BtnNormalStart.OnClickEvent += OnNormalStartButtonClick;
		PowerupsPanelForCampaign.BtnBetterStart.OnClickEvent += OnBetterStartButtonClick;
		PowerupsPanelForCampaign.BtnBestStart.OnClickEvent += OnBestStartButtonClick;
		PowerupsPanelForCampaign.PowerupButtons.OnClickEvent += OnPowerupButtonClick;
		PowerupsPanelForCampaign.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		PowerupsPanelForCampaign.PowerupButtons.DefaultClickSound = m_sndMenuClick;

		PowerupsPanelForMultiplayer = new PowerupsPanelForMultiplayer( m_stage, commonElements, SharedPanelsElements, m_nDepth + 12 );
		PowerupsPanelForMultiplayer.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		PowerupsPanelForMultiplayer.BtnPrivateStart.ClickSound = m_sndMenuClick;
		PowerupsPanelForMultiplayer.BtnGlobalStart.ClickSound = m_sndMenuClick;
		PowerupsPanelForMultiplayer.BtnPrivateStart.OnClickEvent += OnPrivateGameButtonClick;
		// The public multiplayer start and the battle panel's multiplayer button reuse
		// OnNormalStartButtonClick, which labels the transaction by game type.
		PowerupsPanelForMultiplayer.BtnPublicStart.OnClickEvent += OnNormalStartButtonClick;
		PowerupsPanelForMultiplayer.BtnGlobalStart.OnClickEvent += OnGlobalStartButtonClick;
		PowerupsPanelForMultiplayer.PowerupButtons.OnClickEvent += OnPowerupButtonClick;
		PowerupsPanelForMultiplayer.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		PowerupsPanelForMultiplayer.PowerupButtons.DefaultClickSound = m_sndMenuClick;

		BattlePanel = new BattlePanel( m_stage, commonElements, m_nDepth + 12 );
		BattlePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		BattlePanel.BtnCreateParty.OnClickEvent += OnCreatePartyButtonClick;
		BattlePanel.BtnJoinParty.OnClickEvent += OnJoinPartyButtonClick;
		BattlePanel.BtnMultiplayer.OnClickEvent += OnNormalStartButtonClick;
		BattlePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;

		PasswordDialog = new PasswordDialog( m_stage, commonElements, m_nDepth + 12 );
		PasswordDialog.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		PasswordDialog.BtnConfirm.OnClickEvent += OnPasswordDialogConfirmClick;
		PasswordDialog.RelatedButtons.DefaultClickSound = m_sndMenuClick;

		PlayerNameDialog = new PlayerNameDialog( m_stage, commonElements, m_nDepth + 12 );
		PlayerNameDialog.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		PlayerNameDialog.BtnConfirm.OnClickEvent += OnPlayerNameChangeConfirm;
		PlayerNameDialog.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		
		GlobalGamePanel = new GlobalGamePanel( m_stage, commonElements, m_shopElements, missionsPanelElements, m_nDepth + 20, m_sndMenuClick );
		GlobalGamePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		GlobalGamePanel.BtnPlay.OnClickEvent += OnGlobalGamePlayButtonClick;
		
		m_upgradesPanel = new UpgradesPanel( m_stage, commonElements, SharedPanelsElements, commonElements.m_texBtnX, m_nDepth );
		m_upgradesPanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_upgradesPanel.BtnClose.ClickSound = m_sndMenuClick;
		// Picking an item in the upgrades panel switches the center shop to that item's category
		// and opens it.
		m_upgradesPanel.MarketplaceItemSelected += OnUpgradesMarketplaceItemSelected;
		
		// Only the center shop has a click sound and raises out-of-gold and out-of-diamonds
		// events; the side shops are followers.
		ShopPanelCenter = new Shop( m_stage, commonElements, SharedPanelsElements, m_nDepth, m_shopElements, m_sndMenuClick );
		var shopItemIndex = GetCenterShopItemIndex();
		ShopPanelCenter.SelectedItem = ShopPanelCenter.ShopInput.GetItemFromIndex( shopItemIndex );
		ShopPanelCenter.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		ShopPanelCenter.BtnClose.ClickSound = m_sndMenuClick;
		ShopPanelCenter.OutOfGoldEvent += OnOutOfGoldEvent;
		ShopPanelCenter.OutOfDiamondsEvent += OnOutOfDiamondsEvent;
		
		ShopPanelLeft = new Shop( m_stage, commonElements, SharedPanelsElements, m_nDepth, m_shopElements, null );
		// The left shop sits one panel width plus 30 scaled units to the left of the center; e.g.
		// width 400 and FixX 1 give an offset of -430, and the right shop mirrors it at +430.
		ShopPanelLeft.LockToMasterPanel( ShopPanelCenter, new FixedVector2( -ShopPanelCenter.SpritePanelBackground.Width - (FixedPoint) 30 * Stage.FixX, (FixedPoint) 0 ) );
		ShopPanelLeft.SelectedItem = ShopPanelLeft.ShopInput.GetItemFromIndex( shopItemIndex - 1 );
		// The center shop's input keeps references to both neighbours.
		ShopPanelCenter.ShopInput.LeftShop = ShopPanelLeft;
		
		ShopPanelRight = new Shop( m_stage, commonElements, SharedPanelsElements, m_nDepth, m_shopElements, null );
		ShopPanelRight.LockToMasterPanel( ShopPanelCenter, new FixedVector2( ShopPanelCenter.SpritePanelBackground.Width + (FixedPoint) 30 * Stage.FixX, (FixedPoint) 0 ) );
		ShopPanelRight.SelectedItem = ShopPanelRight.ShopInput.GetItemFromIndex( shopItemIndex + 1 );
		ShopPanelCenter.ShopInput.RightShop = ShopPanelRight;

		var diamondsText       = SharedState.Texts.GetText( "NotEnoughDiamonds" );
		var questionText       = SharedState.Texts.GetText( "WouldYouLikeToPurchaseMore" );
		// The diamonds box uses currency texture 0 and the gold box texture 1; each confirm button
		// opens the matching purchase panel.
		m_messageBoxOutOfDiamonds = new InsufficientResourcesMessageBox( m_stage, commonElements, commonElements.m_texCurrency[ 0 ], diamondsText, questionText, SharedState.Texts.GetText( "Sure" ), m_nDepth + 24 );
		m_messageBoxOutOfDiamonds.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_messageBoxOutOfDiamonds.BtnConfirm.OnClickEvent += OnDesireToPurchaseDiamondsCurrency;
		m_messageBoxOutOfDiamonds.RelatedButtons.DefaultClickSound = m_sndMenuClick;

		var goldText           = SharedState.Texts.GetText( "NotEnoughGold" );
		m_messageBoxOutOfGold = new InsufficientResourcesMessageBox( m_stage, commonElements, commonElements.m_texCurrency[ 1 ], goldText, SharedState.Texts.GetText( "WouldYouLikeToPurchaseMore" ), SharedState.Texts.GetText( "Sure" ), m_nDepth + 24 );
		m_messageBoxOutOfGold.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_messageBoxOutOfGold.BtnConfirm.OnClickEvent += OnDesireToPurchaseGoldCurrency;
		m_messageBoxOutOfGold.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		
		m_messageConfirmToUnlockSpell = new UnlockSpellMessageBox( m_stage, commonElements, SharedPanelsElements, commonElements.m_texCurrency[ 0 ], m_nDepth + 24 );
		m_messageConfirmToUnlockSpell.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_messageConfirmToUnlockSpell.BtnConfirm.OnClickEvent += OnPowerupUnlockButtonClick;
		// Confirming an unlock plays the upgrade sound instead of the menu click.
		m_messageConfirmToUnlockSpell.BtnConfirm.ClickSound = SharedPanelsElements.m_sndUpgrade;
		m_messageConfirmToUnlockSpell.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		
		// Only the confirm button is wired; the reward box has no close handler here.
		MessageReward = new RewardMessageBox( m_stage, commonElements, m_nDepth + 24 );
		MessageReward.BtnConfirm.OnClickEvent += OnRewardButtonClick;
		MessageReward.BtnConfirm.ClickSound = SharedPanelsElements.m_sndGoldReward;
	}

	/// <summary>
	/// Credits the shown reward in its currency and tells the wrappers it was earned unless the
	/// reason is a purchase. Afterwards, with no hidden panels behind it, PushCurrentPanelByItself
	/// is used; otherwise the reward box is closed, e.g. a reward shown over the shop with one
	/// hidden panel returns to that panel.
	/// </summary>
	private void OnRewardButtonClick( object sender, EventArgs e )
	{
		if( MessageReward.Currency == ECurrency.Diamonds ) {
			SharedState.PlayerDiamonds.Inc( MessageReward.Reward );

			if( MessageReward.RewardReason != IngameResourcesIncome.EReason.Purchase ) {
				Wrappers.OnEarningGameCurrency( MessageReward.Reward, true );
			}
		}
		else {
			SharedState.PlayerGold.Inc( MessageReward.Reward );

			if( MessageReward.RewardReason != IngameResourcesIncome.EReason.Purchase ) {
				Wrappers.OnEarningGameCurrency( MessageReward.Reward, false );
			}
		}

		m_game.OnIngameResourcesIncomeGiven();
		
		if( m_panelManager.GetHiddenPanelsCount() == 0 ) {
			m_panelManager.PushCurrentPanelByItself();
		}
		else {
			m_panelManager.CloseCurrentPanel();
		}
		
	}

	/// <summary>
	/// Loads the chosen category into the center shop, selects the item, sets the neighbours to the
	/// items one step before and after it, then shows the center shop.
	/// </summary>
	private void OnUpgradesMarketplaceItemSelected( EMarketplaceItemCategory eMarketplaceItemCategory, EMarketplaceItem eMarketplaceItem ) {
		ShopPanelCenter.ShopNavigation.MarketplaceItemCategory = eMarketplaceItemCategory;
		ShopPanelCenter.ShopInput.AllItems = MarketplaceItems.GetByCategory( eMarketplaceItemCategory, SharedState.Side );
		ShopPanelCenter.SelectedItem = eMarketplaceItem;
		ShopPanelLeft.SelectedItem = ShopPanelCenter.ShopInput.NextItem( eMarketplaceItem, -1 );
		ShopPanelRight.SelectedItem = ShopPanelCenter.ShopInput.NextItem( eMarketplaceItem, 1 );
		m_panelManager.ShowPanel( ShopPanelCenter );
	}

	/// <summary>
	/// Acts as a toggle: when the center shop is already current or the upgrades button is not
	/// animating, it runs the close handler instead. Closing the shop or upgrades panel sets
	/// AnimateUpgradesButton back to true, so the flag is false while one of them is open.
	/// </summary>
	public void OnShowShopPanel( object sender, EventArgs e ) {
		if( m_panelManager.CurrentPanel == ShopPanelCenter || ! CurrencyBoxes.AnimateUpgradesButton ) {
			OnPanelCloseButtonClick( sender, e );
		}
		else {
			RaiseOnShowPanelEvent();

			SharedState.ShowClickOnShopFirstTime = false;
			SharedState.ShowClickOnShopOffer = false;
			// Marks the offer for the item the center shop currently selects as seen.
			SharedState.ShopOffers.MarkAsShown( ShopPanelCenter.SelectedItem );
			CurrencyBoxes.AnimateUpgradesButton = false;

			// Opens the center shop directly when IsBattleTowers1 is set, otherwise the upgrades
			// panel.
			m_panelManager.ShowPanel( Global.Defines.IsBattleTowers1 ? (Panel)ShopPanelCenter : m_upgradesPanel );
		}
	}

	/// <summary>
	/// Toggle: a second click while the gold purchase panel is current closes it.
	/// </summary>
	private void OnPurchaseGoldCurrency( object sender, EventArgs e ) {
		if( m_panelManager.CurrentPanel == m_goldPurchasePanel ) {
			OnPanelCloseButtonClick( sender, e );
		}
		else {
			RaiseOnShowPanelEvent();
			m_panelManager.ShowPanel( m_goldPurchasePanel );
		}
	}

	/// <summary>
	/// Same toggle for the diamonds purchase panel.
	/// </summary>
	private void OnPurchaseDiamondsCurrency( object sender, EventArgs e ) {
		if( m_panelManager.CurrentPanel == m_diamondsPurchasePanel ) {
			OnPanelCloseButtonClick( sender, e );
		} else {
			RaiseOnShowPanelEvent();
			m_panelManager.ShowPanel( m_diamondsPurchasePanel );
		}
	}

	/// <summary>
	/// The wrapper is only called when Network.EnsureIsReachable returns true.
	/// </summary>
	private void OnShowInsightCenter( object sender, EventArgs e )
	{
		if (Network.EnsureIsReachable(m_game))
		{
			Wrappers.OnShowInsightCenter();
		}
	}

	/// <summary>
	/// Runs from FadeToPlay and removes every start handler, so further clicks during the fade do
	/// nothing; only SetupSharedPanels subscribes them.
	/// </summary>
	protected void PreventStartButtonDoubleClicks() {
		PowerupsPanelForCampaign.BtnNormalStart.OnClickEvent -= OnNormalStartButtonClick;
		PowerupsPanelForCampaign.BtnBetterStart.OnClickEvent -= OnBetterStartButtonClick;
		PowerupsPanelForCampaign.BtnBestStart.OnClickEvent -= OnBestStartButtonClick;
		PowerupsPanelForMultiplayer.BtnPublicStart.OnClickEvent -= OnNormalStartButtonClick;
		BattlePanel.BtnMultiplayer.OnClickEvent -= OnNormalStartButtonClick;
		PasswordDialog.BtnConfirm.OnClickEvent -= OnPasswordDialogConfirmClick;
		GlobalGamePanel.BtnPlay.OnClickEvent -= OnGlobalGamePlayButtonClick;
	}

	/// <summary>
	/// Best start: with fewer diamonds than its price, a click sound plays and the out-of-diamonds
	/// box opens with nothing charged. Otherwise the price is deducted, reported to the wrappers
	/// and to the server as a negative amount, the start type is set, and the fade begins.
	/// </summary>
	private void OnBestStartButtonClick( object sender, EventArgs e ) {
		SharedState.UsePrivatePassword = false;

		if( SharedState.PlayerDiamonds.Get() < Global.Consts.Battle.StartBonuses.Best.PriceDiamonds ) {
			m_game.SoundPlayer.PlayOneShot( m_sndMenuClick );
			OnOutOfDiamondsEvent( sender, e );
		}
		else {
			SharedState.PlayerDiamonds.Dec( Global.Consts.Battle.StartBonuses.Best.PriceDiamonds );

			// Call wrapper script function
			Wrappers.OnSpendingGameCurrency( Global.Consts.Battle.StartBonuses.Best.PriceDiamonds, false );
			
			m_game.MainServerCommunications.SendIngameTransactionMessage( "Powerups", "Start", "Best", "-", -Global.Consts.Battle.StartBonuses.Best.PriceDiamonds, "Diamonds" );
			SharedState.BattleStartType = EBattleStartType.Best;
			FadeToPlay();
		}
	}

	/// <summary>
	/// Same flow as the Best start, using the Better price and start type.
	/// </summary>
	private void OnBetterStartButtonClick( object sender, EventArgs e ) {
		SharedState.UsePrivatePassword = false;

		if( SharedState.PlayerDiamonds.Get() < Global.Consts.Battle.StartBonuses.Better.PriceDiamonds ) {
			m_game.SoundPlayer.PlayOneShot( m_sndMenuClick );
			OnOutOfDiamondsEvent( sender, e );
		}
		else {
			SharedState.PlayerDiamonds.Dec( Global.Consts.Battle.StartBonuses.Better.PriceDiamonds );

			// Call wrapper script function
			Wrappers.OnSpendingGameCurrency( Global.Consts.Battle.StartBonuses.Better.PriceDiamonds, false );
			
			m_game.MainServerCommunications.SendIngameTransactionMessage( "Powerups", "Start", "Better", "-", -Global.Consts.Battle.StartBonuses.Better.PriceDiamonds, "Diamonds" );
			SharedState.BattleStartType = EBattleStartType.Better;
			FadeToPlay();
		}
	}

	/// <summary>
	/// Sets the mode before showing the dialog so OnPasswordDialogConfirmClick starts a private
	/// game on confirm.
	/// </summary>
	private void OnPrivateGameButtonClick( object sender, EventArgs e ) {
		m_passwordDialogMode = EPasswordDialogMode.StartPrivateGame;
		PasswordDialog.Title = SharedState.Texts.GetText( "DuelVsFriend" );
		m_panelManager.ShowPanel( PasswordDialog );
	}

	/// <summary>
	/// Free start: clears the private password flag and sets a normal, public game. The transaction
	/// carries zero cost and is labelled Automatch in multiplayer and Normal otherwise.
	/// </summary>
	public void OnNormalStartButtonClick( object sender, EventArgs e ) {
		SharedState.UsePrivatePassword = false;
		SharedState.BattleStartType = EBattleStartType.Normal;
		SharedState.MultiplayerGameType = EMultiplayerGameType.Public;

		if( SharedState.GameType == EGameType.Multiplayer ) {
			m_game.MainServerCommunications.SendIngameTransactionMessage( "Powerups", "Start", "Automatch", "-", 0, "Diamonds" );
		}
		else {
			m_game.MainServerCommunications.SendIngameTransactionMessage( "Powerups", "Start", "Normal", "-", 0, "Diamonds" );
		}
		
		FadeToPlay();
	}

	private void OnGlobalStartButtonClick( object sender, EventArgs e ) {
		m_panelManager.ShowPanel( GlobalGamePanel );
	}

	private void OnPasswordDialogConfirmClick( object sender, EventArgs e ) {
		if( PasswordDialog.IsPasswordValid() == false ) {
			// We don't want to show any message notifying the player that the password is already used,
			//   so that nobody uses the dialog to check which passwords are used and which are not.
			// That's why we just don't respond
			return;
		}

		// Private game starts at once; create and join only set up the battle panel and close the
		// dialog, returning to it.
		switch( m_passwordDialogMode ) {
			case EPasswordDialogMode.StartPrivateGame:
				StartPrivateGame();
				break;
			case EPasswordDialogMode.CreateParty:
				BattlePanel.SetupForCreatedParty();
				m_panelManager.CloseCurrentPanel();
				break;
			case EPasswordDialogMode.JoinParty:
				BattlePanel.SetupForJoinedParty();
				m_panelManager.CloseCurrentPanel();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Marks the game as private and normal before possibly resetting the action server info and
	/// fading.
	/// </summary>
	private void StartPrivateGame() {
		SharedState.UsePrivatePassword = true;
		SharedState.BattleStartType = EBattleStartType.Normal;
		SharedState.MultiplayerGameType = EMultiplayerGameType.Private;

		var actionServerInfo = m_game.MainServerCommunications.GetActionServerInfo();

		//
		// Don't remove this check:
		// - There may be better ways of solving the issue, but this is the simplest
		//
		// Assume that:
		// - The host enters a private password and waits for matching
		// - We receive a matching request include ServerIp
		// - The host cancels the matching
		// - Now the host's ServerIp is cleared but the remote player still has it
		// - When we try matching with the remote player using the same password (unchanged)
		//   we end up connecting through the host's old ServerIP, which is infinitely disconnected
		// - And the matching attempt never finishes
		//
		// Solution:
		// - Clear ActionServerInfo when the password changes
		//
		if( actionServerInfo != null && String.Equals( actionServerInfo.CompatiblePassword, SharedState.PrivatePassword ) == false ) {
			m_game.MainServerCommunications.ForceResetActionServerInfo();
		}
		
		m_game.MainServerCommunications.SendIngameTransactionMessage( "Powerups", "Start", "Private", "-", 0, "Diamonds" );
		FadeToPlay();
	}

	/// <summary>
	/// The edited name is copied only when valid; the dialog closes either way, so an invalid name
	/// is dropped.
	/// </summary>
	private void OnPlayerNameChangeConfirm( object sender, EventArgs e ) {
		if( PlayerNameDialog.IsPlayerNameValid() ) {
			SharedState.PlayerName = SharedState.TempPlayerName;
		}
		m_panelManager.CloseCurrentPanel();
	}

	/// <summary>
	/// A global game costs a fixed 5 diamonds; with 4 only the out-of-diamonds box opens, with 5
	/// the player is left with 0. Here the wrappers hear of the spend before the deduction.
	/// </summary>
	private void OnGlobalGamePlayButtonClick( object sender, EventArgs e ) {
		if( SharedState.PlayerDiamonds.Get() >= 5 ) {
			SharedState.UsePrivatePassword = false;
			SharedState.BattleStartType = EBattleStartType.Normal;
			SharedState.MultiplayerGameType = EMultiplayerGameType.Global;

			Game.Wrappers.OnSpendingGameCurrency( 5, true );
			
			SharedState.PlayerDiamonds.Dec( 5 );
			
			m_game.MainServerCommunications.SendIngameTransactionMessage( "Powerups", "Start", "Global", "-", -5, "Diamonds" );

			FadeToPlay();
		} else {
			OnOutOfDiamondsEvent( sender, e );
		}
	}

	/// <summary>
	/// Multiplayer uses the multiplayer powerups panel; every other game type uses the campaign
	/// one.
	/// </summary>
	private PowerupsPanel GetActivePowerupsPanel() {
		return SharedState.GameType == EGameType.Multiplayer ? (PowerupsPanel) PowerupsPanelForMultiplayer : PowerupsPanelForCampaign;
	}

	/// <summary>
	/// Reports each powerup both selected and Sold as a negative gold transaction, then raises the
	/// fade event, disables the start buttons and turns off insight pushes and global
	/// notifications.
	/// </summary>
	private void FadeToPlay() {
		var activePowerupsPanel = GetActivePowerupsPanel();

		foreach( var powerup in activePowerupsPanel.Powerups ) {
			if( powerup.Selected && powerup.Sold ) {
				m_game.MainServerCommunications.SendIngameTransactionMessage( "Powerups", "Bought", "Spell", powerup.GetName(), -powerup.CostGold, "Gold" );
			}
		}
		
		RaiseOnFadeEvent();

		PreventStartButtonDoubleClicks();

		// Call wrapper script function
		Wrappers.OnInsightCenterPushesEnabled( false );
		Wrappers.OnInsightCenterGlobalNotificationsEnabled( false );
	}

	private void OnOutOfGoldEvent( object sender, EventArgs e ) {
		m_panelManager.ShowPanel( m_messageBoxOutOfGold );
	}

	private void OnOutOfDiamondsEvent( object sender, EventArgs e ) {
		m_panelManager.ShowPanel( m_messageBoxOutOfDiamonds );
	}
	
	/// <summary>
	/// The button's value, truncated to int, indexes the active panel's powerups. Spells needing no
	/// stars toggle; the rest open the unlock box.
	/// </summary>
	private void OnPowerupButtonClick( object sender, EventArgs e ) {
		var eventArgs = (RelatedButtons.ButtonSelectedEventArgs) e;
		var button = eventArgs.Button;

		var activePowerupsPanel = GetActivePowerupsPanel();
		var powerup = activePowerupsPanel.Powerups[ (int) button.FloatValue ];

		if( powerup.StarsRequired == 0 ) {
			// Deselecting refunds the gold only when the spell cost some, e.g. a 50-gold spell
			// returns 50 and lowers GoldSpentOnPowerups by 50.
			if( powerup.Selected ) {
				powerup.Selected = false;

				// Do we need to return some gold?
				if( powerup.CostGold > 0 ) {
					SharedState.PlayerGold.Inc( powerup.CostGold );
					
					//Call wrapper script function
					Wrappers.OnEarningGameCurrency( powerup.CostGold, false );
					
					SharedState.GoldSpentOnPowerups -= powerup.CostGold;
					powerup.Sold = false;
				}

				SharedState.SelectedSpellsWithCostsInGold.Remove( powerup.EMarketItem );
			} else {
				// Selecting needs gold at least equal to the cost: 40 gold for a 50-gold spell
				// opens the out-of-gold box; 60 gold leaves 10 and marks it Sold.
				if( SharedState.PlayerGold.Get() < powerup.CostGold ) {
					OnOutOfGoldEvent( sender, e );
				} else {
					powerup.Selected = true;

					// Do we need to take some money?
					if( powerup.CostGold > 0 ) {
						SharedState.PlayerGold.Dec( powerup.CostGold );
						
						// Call wrapper script function
						Wrappers.OnSpendingGameCurrency(powerup.CostGold, false );
						
						SharedState.GoldSpentOnPowerups += powerup.CostGold;
						powerup.Sold = true;
					}

					// The recorded cost is 0 when the panel treats the spell as free, even if gold
					// was taken.
					var costInGold = activePowerupsPanel.IsSpellFree( powerup.EMarketItem ) ? 0 : powerup.CostGold;

					SharedState.SelectedSpellsWithCostsInGold.Add( powerup.EMarketItem, costInGold );
				}
			}

			// Start buttons depend on the current selection, so they are refreshed after each
			// toggle.
			activePowerupsPanel.UpdateStartButtonsAvailability();
		} else {
			OnAttemptToUnlockSpell( powerup );
		}
	}

	/// <summary>
	/// The confirm handler later reads the spell index from the clicked button's FloatValue.
	/// </summary>
	private void OnAttemptToUnlockSpell( Powerup powerup ) {
		m_messageConfirmToUnlockSpell.SetupSpell( powerup );
		m_panelManager.ShowPanel( m_messageConfirmToUnlockSpell );
	}
	
	private void OnCreatePartyButtonClick( object sender, EventArgs e ) {
		m_passwordDialogMode = EPasswordDialogMode.CreateParty;
		PasswordDialog.Title = SharedState.Texts.GetText( "CreateParty" );
		m_panelManager.ShowPanel( PasswordDialog );
	}

	private void OnJoinPartyButtonClick( object sender, EventArgs e ) {
		m_passwordDialogMode = EPasswordDialogMode.JoinParty;
		PasswordDialog.Title = SharedState.Texts.GetText( "JoinParty" );
		m_panelManager.ShowPanel( PasswordDialog );
	}
	
	private void OnDesireToPurchaseGoldCurrency( object sender, EventArgs e ) {
		m_panelManager.ShowPanel( m_goldPurchasePanel );
	}
	
	private void OnDesireToPurchaseDiamondsCurrency( object sender, EventArgs e ) {
		m_panelManager.ShowPanel( m_diamondsPurchasePanel );
	}
	
	/// <summary>
	/// Here the button value is rounded rather than truncated, e.g. 2.0 gives index 2. Unlocking
	/// charges CostDiamonds, selects the spell and closes the box; too few diamonds open the
	/// out-of-diamonds box instead.
	/// </summary>
	private void OnPowerupUnlockButtonClick( object sender, EventArgs e ) {
		var eventArgs = (RelatedButtons.ButtonSelectedEventArgs) e;
		var spellIndex = eventArgs.Button.FloatValue.RoundToInt();
		var activePowerupsPanel = GetActivePowerupsPanel();
		var powerup = activePowerupsPanel.Powerups[ spellIndex ];
		
		if( SharedState.PlayerDiamonds.Get() >= powerup.CostDiamonds ) {
			SharedState.PlayerDiamonds.Dec( powerup.CostDiamonds );
			
			//Call wrapper script function
			Wrappers.OnSpendingGameCurrency( powerup.CostDiamonds, false );
			
			m_game.MainServerCommunications.SendIngameTransactionMessage( "Powerups", "Unlock", "Spell", powerup.GetName(), -powerup.CostDiamonds, "Diamonds" );
			
			// Do not call "Update()" because it would return the diamonds back
			powerup.UnlockAndZeroOutCost();
			// An unlocked spell is selected straight away and recorded like a normal selection.
			powerup.Selected = true;
			
			var costInGold = activePowerupsPanel.IsSpellFree( powerup.EMarketItem ) ? 0 : powerup.CostGold;
			SharedState.SelectedSpellsWithCostsInGold.Add( powerup.EMarketItem, costInGold );
			
			// After clicking on "Unlock for free" make the spell available immediately.
			var spellItemData = (SpellItemData) SharedState.ItemManager.GetItemData( activePowerupsPanel.Powerups[ spellIndex ].EMarketItem );
			spellItemData.Available = true;
			// Sets the last use seven days back from now.
			spellItemData.LastUseDateTime = DateTime.Now - TimeSpan.FromDays( 7 );

			m_panelManager.CloseCurrentPanel();
		}
		else {
			OnOutOfDiamondsEvent( this, null );
		}
	}
	
	/// <summary>
	/// Shared close handler for every panel. Per-panel work runs before CloseCurrentPanel because
	/// each check compares against the still-current panel.
	/// </summary>
	public void OnPanelCloseButtonClick( object sender, EventArgs e ) {
		if( QuittingGame ) {
			//
			// When the player is in the process of quitting the game we can't close
			// the current panel, because it would lead to a crash. The closing system
			// doesn't seem to be prepared against this at all. Plus, the player demands
			// to quit the game, so we should accept the desire.
			//
			return;
		}

		if( m_panelManager.CurrentPanel == null ) {
			RaiseOnShowQuitMessageEvent();
			return;
		}

		if( m_panelManager.CurrentPanel == ShopPanelCenter ) {
			// Closing the shop restarts the upgrades button animation and sends a progress update.
			CurrencyBoxes.AnimateUpgradesButton = true;

			// Update acquired items, which appear on player warrior/avatar...
			m_game.MainServerCommunications.SendProgressUpdate();
		}

		if( m_panelManager.CurrentPanel == m_upgradesPanel ) {
			CurrencyBoxes.AnimateUpgradesButton = true;
		}

		var activePowerupsPanel = GetActivePowerupsPanel();

		if( m_panelManager.CurrentPanel == activePowerupsPanel ) {
			// Put all selected spells to hand and update remaining timers
			activePowerupsPanel.ReturnAllSoldSpells();
			activePowerupsPanel.UpdatePowerupTimers();
		}
		
		m_panelManager.CloseCurrentPanel();
	}
	
	/// <summary>
	/// Call each frame after SetupSharedPanels. Once the offer expiry passes, triple offers are
	/// disabled, but not while a purchase panel is current, so an open panel keeps its offers until
	/// it closes. Then every panel is updated.
	/// </summary>
	public void UpdateSharedPanels( FixedPoint fDeltaTime ) {
		if( m_timeTillTrippleOfferIsValid < DateTime.Now && m_panelManager.CurrentPanel != m_diamondsPurchasePanel && m_panelManager.CurrentPanel != m_goldPurchasePanel ) {
			m_goldPurchasePanel.DisableTrippleOffers();
			m_diamondsPurchasePanel.DisableTrippleOffers();
			CurrencyBoxes.DisableTrippleOffers();
		}
		
		PowerupsPanelForCampaign.Update( fDeltaTime );
		PowerupsPanelForMultiplayer.Update( fDeltaTime );
		BattlePanel.Update( fDeltaTime );
		PasswordDialog.Update( fDeltaTime );
		PlayerNameDialog.Update( fDeltaTime );
		GlobalGamePanel.Update( fDeltaTime );
		m_goldPurchasePanel.Update( fDeltaTime );
		m_diamondsPurchasePanel.Update( fDeltaTime );
		m_upgradesPanel.Update( fDeltaTime );
		ShopPanelCenter.Update( fDeltaTime );
		ShopPanelLeft.Update( fDeltaTime );
		ShopPanelRight.Update( fDeltaTime );
		CurrencyBoxes.Update( fDeltaTime );
		m_messageBoxOutOfDiamonds.Update( fDeltaTime );
		m_messageBoxOutOfGold.Update( fDeltaTime );
		m_messageConfirmToUnlockSpell.Update( fDeltaTime );
		MessageReward.Update( fDeltaTime );
	}
	
	/// <summary>
	/// Only the password and player-name dialogs draw in OnGUI; the null checks let it run before
	/// setup.
	/// </summary>
	public void OnGUI() {
		if( PasswordDialog != null ) PasswordDialog.OnGUI();
		if( PlayerNameDialog != null ) PlayerNameDialog.OnGUI();
	}

	/// <summary>
	/// Seeds the temporary name with the current one; OnPlayerNameChangeConfirm copies it back when
	/// valid.
	/// </summary>
	public void ShowPlayerNameDialog() {
		m_game.SharedState.TempPlayerName = m_game.SharedState.PlayerName;
		m_panelManager.ShowPanel( PlayerNameDialog );
	}		
}
