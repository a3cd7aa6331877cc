/*
 * Saves a SharedState through SharedStateManager and loads it into a fresh one. A round trip must
 * restore every value, shown by a second save giving the identical string. A save with one key
 * renamed must load as a new player with every value at its default. Each test instance has its
 * own DATA_DIR and Game, and Dispose resets the engine and deletes that directory.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// SharedStateManager saves the SharedState into PlayerPrefs "Save" (a file under DATA_DIR) and
/// loads it into the SharedState of the Game, as the game does on every launch.
/// </summary>
[Collection( "Engine" )]
public class SharedStateTests : IDisposable
{
	/// <summary>
	/// A new Guid per instance keeps each test's save file apart.
	/// </summary>
	readonly string m_strDataDir = Path.Combine( Path.GetTempPath(), "SharedStateTests" + Guid.NewGuid() );
	readonly Game m_game;

	public SharedStateTests()
	{
		// Set before the Game is created so the save lands under this directory.
		Environment.SetEnvironmentVariable( "DATA_DIR", m_strDataDir );
		m_game = new GameObject( "Game" ).AddComponent<Game>();
	}

	public void Dispose()
	{
		FrameLoop.Reset();
		Directory.Delete( m_strDataDir, true );
	}

	SharedState LoadIntoNewState()
	{
		// A new component replaces the Game's state, so every value read afterwards comes from the
		// save alone.
		m_game.SharedState = new GameObject( "NewSharedState" ).AddComponent<SharedState>();
		new SharedStateManager( m_game ).LoadSharedState();
		return m_game.SharedState;
	}

	/// <summary>
	/// A new player's state that has been played a while, saved; returns the save.
	/// </summary>
	string SavePlayedState()
	{
		SharedState state = LoadIntoNewState();
		state.Side = ESide.Chaos;
		state.CompletedTutorial = true;
		state.PlayerGold.Set( 1234 );
		state.LastDifficulty = EDifficulty.Hard;
		state.OneTimeOfferStartSide = ESide.Chaos;
		state.MasterMusicVolume = 0.37f;
		// One value of each kind is set: enums, gold, a float, coordinates, a date, array entries,
		// a mission, an item and an upgrade level.
		state.LastKnownDeviceCoordinates = new WorldCoordinates( 54.6872f, -25.2797f );
		state.DailyRewardStartLocalTime = new DateTime( 2020, 5, 17, 8, 30, 0 );
		state.OrderFacebookRewardedMapsArray[2] = true;
		state.TotalMarketplaceItemUses[6] = 7;
		state.OrderMissionLists[1].AllMissionsList[2].Completed = true;
		state.ItemManager.GetItemData( EMarketplaceItem.Building_Temple ).Available = true;
		( (UpgradableItemData)state.ItemManager.GetItemData( EMarketplaceItem.Warrior_Knight ) ).GetStat( EStatType.WarriorHealth ).Level = 3;
		new SharedStateManager( m_game ).SaveSharedState();
		return PlayerPrefs.GetString( "Save" );
	}

	[Fact]
	public void ASaveLoadsBackWithTheSameValues()
	{
		string strSave = SavePlayedState();
		SharedState state = LoadIntoNewState();
		Assert.Equal( ESide.Chaos, state.Side );
		Assert.Equal( 1234, state.PlayerGold.Get() );
		// The volume is stored as a FixedPoint, so the expected value is converted the same way.
		Assert.Equal( (FixedPoint)0.37f, state.MasterMusicVolume );
		Assert.Equal( 3, ( (UpgradableItemData)state.ItemManager.GetItemData( EMarketplaceItem.Warrior_Knight ) ).GetStat( EStatType.WarriorHealth ).Level );

		// Saving the loaded state again gives the same save, so every saved value came back.
		new SharedStateManager( m_game ).SaveSharedState();
		Assert.Equal( strSave, PlayerPrefs.GetString( "Save" ) );
	}

	[Fact]
	public void AChangedSaveLoadsAsANewPlayer()
	{
		// Renaming one key makes the whole save unreadable, so every value falls back to its
		// default, not just gold.
		PlayerPrefs.SetString( "Save", SavePlayedState().Replace( "PlayerGold", "PlayerGole" ) );
		SharedState state = LoadIntoNewState();
		Assert.Equal( ESide.Order, state.Side );
		Assert.False( state.CompletedTutorial );
		Assert.Equal( 0, state.PlayerGold.Get() );
		Assert.Equal( EDifficulty.Easy, state.LastDifficulty );
		Assert.Equal( ESide.Unknown, state.OneTimeOfferStartSide );
		// The default here is the audio constant rather than zero.
		Assert.Equal( Global.Consts.Audio.Volume.DefaultMasterMusic, state.MasterMusicVolume );
		Assert.Equal( DateTime.MinValue, state.DailyRewardStartLocalTime );
		Assert.False( state.OrderFacebookRewardedMapsArray[2] );
		Assert.Equal( 0, state.TotalMarketplaceItemUses[6] );
		Assert.False( state.OrderMissionLists[1].AllMissionsList[2].Completed );
		Assert.False( state.ItemManager.GetItemData( EMarketplaceItem.Building_Temple ).Available );
	}
}
