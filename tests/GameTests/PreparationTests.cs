/*
 * Tests the spell panel that opens from the campaign map before a battle. Selecting a spell takes
 * its gold at once, and deselecting it refunds exactly that amount. A locked spell unlocks for
 * diamonds, a better start pays diamonds and its transactions reach the server, and the first map
 * skips the panel. When money runs short, a message shows and nothing is spent. OpenSpells sets up
 * the state through OpenMap's callback, then taps the marker and Play and returns the visible
 * panel.
 */
using System;
using UnityEngine;
using Xunit;
using static CampaignMapTests;
using static StartTests;

[Collection( "Engine" )]
public class PreparationTests
{
	/// <summary> The Order map with Sprint owned and cast a minute ago (so it costs gold), opened at the spells of map 2. </summary>
	static PowerupsPanelForCampaign OpenSpells( int nGold, int nDiamonds )
	{
		Game game = OpenMap( "Order", state =>
		{
			Progress( state );
			state.PlayerGold.Set( nGold );
			state.PlayerDiamonds.Set( nDiamonds );
			SpellItemData sprint = (SpellItemData)state.ItemManager.GetItemData( EMarketplaceItem.Spell_Sprint );
			sprint.Available = true;
			// A spell used a minute ago costs gold to select again; its price falls as the time
			// since its use grows.
			sprint.LastUseDateTime = DateTime.Now.AddSeconds( -60 );
		} );
		Tap( "m_texBattleMarkerPics5" );
		Tap( "Play" );
		PowerupsPanelForCampaign panel = ( (CampaignMap)game.StageManager.StageCurrent ).SharedPanels.PowerupsPanelForCampaign;
		Assert.True( panel.Visible );
		return panel;
	}

	[Fact]
	public void ASpellIsPaidInGoldAndRefundedAndALockedOneUnlockedForDiamonds()
	{
		PowerupsPanelForCampaign panel = OpenSpells( 5000, 100 );
		Powerup sprint = panel.Powerups[0], might = panel.Powerups[1];
		Tap( panel.PowerupButtons.List[0].Entity );
		// Recently used, Sprint's price is still above 400 gold.
		Assert.True( sprint.Selected && sprint.CostGold > 400 );
		// The gold is taken at selection, not when the battle starts.
		Assert.Equal( 5000 - sprint.CostGold, State.PlayerGold.Get() );
		// The recorded price is what deselecting gives back, so the refund matches even if the
		// price has since fallen.
		Assert.Equal( sprint.CostGold, State.SelectedSpellsWithCostsInGold[EMarketplaceItem.Spell_Sprint] );
		Tap( panel.PowerupButtons.List[0].Entity );
		Assert.False( sprint.Selected );
		Assert.Equal( 5000, State.PlayerGold.Get() );
		Assert.Empty( State.SelectedSpellsWithCostsInGold );

		Tap( panel.PowerupButtons.List[1].Entity );
		Tap( "m_texBtnEmpty4" );
		// Unlocking Might costs 8 diamonds: 100 becomes 92.
		Assert.Equal( 92, State.PlayerDiamonds.Get() );
		Assert.True( might.Selected && might.Unlocked );
		Assert.True( State.ItemManager.GetItemData( EMarketplaceItem.Spell_Might ).Available );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void ABetterStartPaysDiamondsLoadsTheBattleAndTheTransactionsReachTheServer()
	{
		Server server = StartServer();
		PowerupsPanelForCampaign panel = OpenSpells( 5000, 100 );
		Tap( panel.PowerupButtons.List[0].Entity );
		int nSpellCost = panel.Powerups[0].CostGold;
		Tap( panel.BtnBetterStart.Entity );
		// A better start costs 10 diamonds, the amount=-10 the server is told.
		Assert.Equal( 90, State.PlayerDiamonds.Get() );
		Assert.Equal( EBattleStartType.Better, State.BattleStartType );
		// Both the battle scene and the spell's Bought message must arrive; the message can come
		// after the level loads.
		RunUntil( () => Application.loadedLevelName == "StoryOrderMap2" && server.Messages.Contains( "Bought" ), 300 );
		Assert.Equal( "StoryOrderMap2", Application.loadedLevelName );
		Assert.Equal( "GameplayOrder", State.NextStageName );
		Assert.Contains( "action=Start&item=Better&detail=-&amount=-10&currency=Diamonds", server.Messages );
		// The spell's gold is reported as a negative amount, the price taken at selection.
		Assert.Contains( "action=Bought&item=Spell&detail=Sprint&amount=-" + nSpellCost + "&currency=Gold", server.Messages );
		server.Stop();
	}

	[Fact]
	public void TheFirstOrderMapSkipsTheSpellsAndStartsNormallyForFree()
	{
		// With one Order map won, the marker's Next goes straight to the battle without the spell
		// panel.
		OpenMap( "Order", state => { Progress( state ); state.WonOrderMaps = 1; } );
		Tap( "m_texBattleMarkerPics5" );
		Tap( "Next" );
		Wait( 40 );
		Assert.Equal( "StoryOrderMap0", Application.loadedLevelName );
		Assert.Equal( EBattleStartType.Normal, State.BattleStartType );
		// Nothing is charged: a normal start is free.
		Assert.Equal( 5000, State.PlayerGold.Get() );
		Assert.Equal( 100, State.PlayerDiamonds.Get() );
	}

	[Fact]
	public void WithoutEnoughGoldOrDiamondsNothingIsSpentAndTheMessageShows()
	{
		// 100 gold is below Sprint's price, which is above 400, and 7 diamonds is one short of the
		// 8 an unlock needs.
		PowerupsPanelForCampaign panel = OpenSpells( 100, 7 );
		Tap( panel.PowerupButtons.List[0].Entity );
		Assert.Single( Shown( "Not enough gold!" ) );
		Assert.False( panel.Powerups[0].Selected );
		// Escape closes the message before the next tap.
		Input.QueueKey( KeyCode.Escape );
		Wait( 40 );

		Tap( panel.BtnBestStart.Entity );
		Assert.Single( Shown( "Not enough diamonds!" ) );
		// A refused start leaves the start type unset.
		Assert.Equal( EBattleStartType.Unknown, State.BattleStartType );
		Input.QueueKey( KeyCode.Escape );
		Wait( 40 );

		Tap( panel.PowerupButtons.List[1].Entity );
		Tap( "m_texBtnEmpty4" );
		Assert.Single( Shown( "Not enough diamonds!" ) );
		Assert.False( State.ItemManager.GetItemData( EMarketplaceItem.Spell_Might ).Available );
		Assert.Equal( 100, State.PlayerGold.Get() );
		Assert.Equal( 7, State.PlayerDiamonds.Get() );
		Assert.Equal( "CampaignMapOrder", Application.loadedLevelName );
	}
}
