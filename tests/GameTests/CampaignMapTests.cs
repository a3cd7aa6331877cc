/*
 * Tests the campaign map stage through the player harness. OpenMap boots a side's map, applies a
 * state change to the SharedState and loads the level again so the stage is built from that state.
 * Shown finds rendered sprites by texture name and rendered texts by value, and Tap touches the
 * centre of what was found. With these the tests count markers and currencies, drag and pinch the
 * map, cycle the difficulty, switch sides and open and close the panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static StartTests;

[Collection( "Engine" )]
public class CampaignMapTests
{
	/// <summary> The player starts at the side's map; the state is set on the kept SharedState, then the map is loaded again so that its stage is set up from it. </summary>
	internal static Game OpenMap( string strSide, Action<SharedState> setState )
	{
		// Wait(1) runs one frame after the boot so that Player.Program.Game and its SharedState
		// can be read before they are changed.
		PlayerTests.Boot( "CampaignMap" + strSide );
		Wait( 1 );
		Game game = Player.Program.Game;
		setState( game.SharedState );
		// The stage to set up is named in NextStageName before the level is loaded again, and
		// Wait(90) gives that reload 90 frames.
		game.SharedState.NextStageName = "CampaignMap" + strSide;
		game.LoadLevel( "CampaignMap" + strSide );
		Wait( 90 );
		return Player.Program.Game;
	}

	/// <summary> The visible sprites with this texture and texts with this value, as the player's "show" lists them. </summary>
	internal static List<Entity2D> Shown( string strName )
	{
		// Only entities with Rendering set count. A Sprite2D matches by texture name and a Text
		// matches by value; any other entity gives null on both sides of the test and is dropped.
		return Player.Program.Game.World.AllRenderableEntities2D().Where( e => e.Rendering && ( ( e as Sprite2D )?.Texture?.Name == strName || ( e as Text )?.Value == strName ) ).ToList();
	}

	internal static void Tap( Entity2D entity )
	{
		StartTests.Tap( entity.CenterPos.x.ToInt(), entity.CenterPos.y.ToInt(), 40 );
	}

	internal static void Tap( string strName )
	{
		// Taps the first match. If nothing is shown, indexing the empty list throws, so the test
		// fails there.
		Tap( Shown( strName )[0] );
	}

	internal static void Progress( SharedState state )
	{
		// Three Order maps won and one Chaos map won, 5000 gold and 100 diamonds. The first test
		// looks for "5,000" and "100", and the marker counts below follow the won maps, so
		// changing these values means changing those asserts.
		state.WonOrderMaps = 3;
		state.WonChaosMaps = 1;
		state.PlayerGold.Set( 5000 );
		state.PlayerDiamonds.Set( 100 );
	}

	[Fact]
	public void TheMapShowsMarkersButtonsAndCurrenciesScrollsZoomsAndHelps()
	{
		Game game = OpenMap( "Order", Progress );
		// Three m_texBattleMarkerPics1 markers match WonOrderMaps = 3; on the Chaos map, with one
		// map won, there is a single one.
		Assert.Equal( 3, Shown( "m_texBattleMarkerPics1" ).Count );
		Assert.Single( Shown( "m_texBattleMarkerPics7" ) );
		foreach( string str in new[] { "m_texBtnChangeSide", "m_texBtnMultiplayer", "m_texBtnOptions", "m_texBtnAchievements", "5,000", "100", "0/63" } )
			Assert.Single( Shown( str ) );

		FixedPoint fMapX = Shown( "m_texBattleMap" )[0].CenterPos.x;
		// A drag from x 600 to x 400 over 10 frames. The map's centre must end more than 150 of
		// the 200 pixels to the left.
		Player.Program.Touch( 600, 300, 400, 300, 10 );
		Wait( 12 );
		Assert.True( Shown( "m_texBattleMap" )[0].CenterPos.x < fMapX - 150 );

		// A pinch queued as 11 touch pairs (Began, nine Moved, Ended). The fingers start at x 350
		// and 450 and move 10 pixels apart each step, ending at 250 and 550, and spreading them
		// must raise Zoom above 1.
		for( int n = 0; n <= 10; ++n )
		{
			TouchPhase ePhase = n == 0 ? TouchPhase.Began : n == 10 ? TouchPhase.Ended : TouchPhase.Moved;
			Input.QueueTouch( 0, ePhase, new Vector2( 350 - 10 * n, 200 ) );
			Input.QueueTouch( 1, ePhase, new Vector2( 450 + 10 * n, 200 ) );
		}
		Wait( 12 );
		CampaignMap map = (CampaignMap)game.StageManager.StageCurrent;
		Assert.True( map.Zoom > 1 );

		Entity2D goldBar = map.SharedPanels.CurrencyBoxes.SpriteGoldBar;
		// Start and end are the same point, so this is a held tap on the gold bar, which must open
		// the helper.
		Player.Program.Touch( goldBar.CenterPos.x.ToInt(), goldBar.CenterPos.y.ToInt(), goldBar.CenterPos.x.ToInt(), goldBar.CenterPos.y.ToInt(), 40 );
		Wait( 30 );
		Assert.True( map.Helper.Visible );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void AMarkerOpensItsMissionsTheDifficultyCyclesAndPlayGoesToTheSpells()
	{
		Game game = OpenMap( "Order", Progress );
		Tap( "m_texBattleMarkerPics5" );
		Assert.Equal( 2, game.SharedState.MapNumber );
		Assert.Single( Shown( "Enemies: Easy" ) );
		// From Easy, one tap gives Hard and two more come back to Easy. Without the last battle
		// won the cycle is three long: Easy, Hard, Unfair.
		Tap( "Difficulty" );
		Assert.Equal( EDifficulty.Hard, game.SharedState.LastDifficulty );
		Tap( "Difficulty" );
		Tap( "Difficulty" );
		Assert.Equal( EDifficulty.Easy, game.SharedState.LastDifficulty );
		Tap( "Play" );
		Assert.True( ( (CampaignMap)game.StageManager.StageCurrent ).SharedPanels.PowerupsPanelForCampaign.Visible );
		Assert.Equal( 2, game.SharedState.MapNumber );
		Assert.Equal( EDifficulty.Easy, game.SharedState.LastDifficulty );
	}

	[Fact]
	public void ImpossibleIsOfferedOnlyOnceTheSidesLastBattleIsWon()
	{
		// Impossible is stored, but the reloaded map sets it back to Easy because the side's last
		// battle is not won.
		Game game = OpenMap( "Order", state => { Progress( state ); state.LastDifficulty = EDifficulty.Impossible; } );
		Assert.Equal( EDifficulty.Easy, game.SharedState.LastDifficulty );

		game = OpenMap( "Order", state => { Progress( state ); state.CompletedLastOrderBattle = true; state.LastDifficulty = EDifficulty.Unfair; } );
		Tap( "m_texBattleMarkerPics5" );
		Tap( "Difficulty" );
		// With CompletedLastOrderBattle set, one tap takes Unfair to Impossible and the next tap
		// takes it on to Easy.
		Assert.Single( Shown( "Enemies: Impossible" ) );
		Tap( "Difficulty" );
		Assert.Equal( EDifficulty.Easy, game.SharedState.LastDifficulty );
	}

	[Fact]
	public void ChangingSideLoadsTheOtherSidesMapWithItsOwnProgress()
	{
		OpenMap( "Order", Progress );
		Tap( "m_texBtnChangeSide" );
		Wait( 60 );
		Assert.Equal( "CampaignMapChaos", Player.Program.CurrentStage() );
		Assert.Equal( ESide.Chaos, Player.Program.Game.SharedState.Side );
		// The marker count now follows WonChaosMaps = 1, and switching back shows Order's three
		// again.
		Assert.Single( Shown( "m_texBattleMarkerPics1" ) );

		Tap( "m_texBtnChangeSide" );
		Wait( 60 );
		Assert.Equal( "CampaignMapOrder", Player.Program.CurrentStage() );
		Assert.Equal( 3, Shown( "m_texBattleMarkerPics1" ).Count );
	}

	[Fact]
	public void TheMultiplayerOptionsAndAchievementsPanelsOpenAndCloseWithTheCloseButtonOrBack()
	{
		Game game = OpenMap( "Order", Progress );
		Tap( "m_texBtnOptions" );
		Assert.Single( Shown( "Options" ) );
		Tap( "m_texBtnX" );
		Assert.Empty( Shown( "Options" ) );

		Tap( "m_texBtnAchievements" );
		Assert.Single( Shown( "Novice" ) );
		// The Escape key acts as back and closes the achievements panel within the 40 frames.
		Input.QueueKey( KeyCode.Escape );
		Wait( 40 );
		Assert.Empty( Shown( "Novice" ) );

		PowerupsPanelForMultiplayer panel = ( (CampaignMap)game.StageManager.StageCurrent ).SharedPanels.PowerupsPanelForMultiplayer;
		Tap( "m_texBtnMultiplayer" );
		Assert.True( panel.Visible );
		Tap( "m_texBtnX" );
		Assert.False( panel.Visible );
		Assert.Single( Shown( "m_texBtnMultiplayer" ) );
	}
}
