using System.Linq;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;
using static StartTests;

/// <summary> The tutorial battle's steps, finishing it, skipping it and replaying it. </summary>
[Collection( "Engine" )]
public class TutorialTests
{
	/// <summary> A first run's tutorial battle, past the loading screen's Play button. </summary>
	static Battle Start()
	{
		PlayerTests.Boot( "TutorialOrderMap" );
		Wait( 200 );
		Tap( 690, 415, 100 );
		return (Battle)Player.Program.Game.StageManager.StageCurrent;
	}

	static string[] Steps( Server server )
	{
		return server.Messages.Split( '\n' ).Where( s => s.Contains( "type=Tutorial" ) ).Select( s => s.Substring( s.IndexOf( "step=" ) + 5 ) ).Distinct().ToArray();
	}

	/// <summary>
	/// The player's input (frame, then as the player's --script takes it) from Play to the
	/// thirteenth step: taps close the texts; knights bought; Attack, Defend; a guard tower on the
	/// free place by the castle; the map dragged to the enemy tower, which is tapped as a target.
	/// </summary>
	const string Input13 = "200 tap 690 415;300 tap 400 200;400 tap 400 200;500 tap 400 200;600 tap 400 200;" +
		"750 drag 400 412 400 240 20;850 drag 400 412 400 240 20;950 drag 400 412 400 240 20;1050 tap 400 200;" +
		"1150 tap 400 17;1250 tap 200 200;1350 tap 200 200;2000 tap 400 17;2200 drag 400 412 400 250 20;" +
		"2300 tap 400 200;2460 drag 700 240 100 240 30;2570 tap 123 270";

	[Fact]
	public void TheStepsAdvanceWithTapsAndTheBattlesEventsAndEachReachesTheMainServer()
	{
		Server server = StartServer();
		PlayerTests.Boot( "TutorialOrderMap" );
		for( int nFrame = 1; nFrame <= 2700; ++nFrame )
		{
			foreach( string strLine in Input13.Split( ';' ) )
				Player.Program.Apply( strLine, nFrame );
			Player.Program.Step();
		}
		Assert.True( RunUntil( () => Steps( server ).Length == 13, 500 ) );
		Assert.Equal( new[] { "01.Welcome", "02.OurCastle", "03.EnemyCamp", "04.Resources", "05.BuyKnights", "06.GoodKnights", "07.Attack",
			"08.FollowKnights", "09.Defend", "10.BuildTower", "11.TowerBuilt", "12.TargetTower", "13.BuyPaladins" }, Steps( server ) );
		server.Stop();
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void TheEnemyMainCampFallingCompletesTheTutorialAndLeadsToTheCampaignMap()
	{
		Server server = StartServer();
		Battle battle = Start();
		LevelObjModel camp = battle.Game.World.LevelObjs.FindFirstLevelObj( ELevelObj.MainCamp );
		camp.Soul.TakeDamage( camp.Position, camp.HealthNow );
		Assert.True( PlayerTests.RunUntilStage( "CampaignMapOrder", 300 ) );
		Assert.True( Player.Program.Game.SharedState.CompletedTutorial );
		Assert.True( RunUntil( () => Steps( server ).Contains( "20.Completed" ), 500 ) );
		server.Stop();
	}

	[Fact]
	public void OnATallScreenTheCastlesCutoutScalesItsCornerAsItsSize()
	{
		Screen.height = 600;
		try
		{
			// The Play button stands lower on the taller screen; then the welcome text is closed.
			PlayerTests.Boot( "TutorialOrderMap" );
			Wait( 200 );
			Tap( 690, 519, 100 );
			Tap( 400, 200, 100 );
			var battle = (Battle)Player.Program.Game.StageManager.StageCurrent;
			Assert.Equal( Overlay.EType.Castle, battle.Overlay.Type );
			var sprite = (Sprite2D)typeof( Overlay ).GetField( "m_spriteOverlay", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( battle.Overlay );
			Texture2D tex = sprite.Texture.Texture;
			// The 64 pixel cutout at y 20 of the 480 layout, in quarter resolution rows from the top
			// of the 600 screen: 20 * 1.25 / 4 to (20 + 64) * 1.25 / 4.
			int[] aHoleRows = Enumerable.Range( 0, tex.height ).Where( y => tex.GetPixel( 60, tex.height - 1 - y ).a == 0 ).ToArray();
			Assert.Equal( Enumerable.Range( 7, 20 ), aHoleRows );
		}
		finally
		{
			Screen.height = 480;
		}
	}

	[Fact]
	public void ARecruitWithoutEnoughFoodOffersFoodForDiamondsInTheTutorialToo()
	{
		Battle battle = Start();
		for( int n = 0; n < 4; ++n )
			Tap( 400, 200, 100 );
		battle.GameResourcesCurrent.SetResource( EBattleResource.OrderFood, 0 );
		Player.Program.Touch( 400, 412, 400, 240, 20 );
		Wait( 60 );
		Assert.True( battle.GUI.InGamePurchasePanel.Visible );
		Assert.Equal( 0, battle.BattleStatistics.PurchasedKnights );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void ClosingTheSkipQuestionGoesOnAndLeavingEndsTheTutorialForGood()
	{
		Battle battle = Start();
		// The strip's skip button, then the question's close button; again, then Leave.
		Tap( 753, 28, 60 );
		Assert.True( battle.Tutorial.DialogSkip.Visible && battle.IsGameFrozen() );
		Tap( 562, 180, 60 );
		Tap( 400, 200, 100 );
		Assert.False( battle.Tutorial.DialogSkip.Visible );
		Assert.Equal( battle.Game.SharedState.Texts.GetText( "TutorialOurCastle" ), battle.StoryManager.Text );

		Tap( 753, 28, 60 );
		Tap( 400, 300, 0 );
		Assert.True( PlayerTests.RunUntilStage( "CampaignMapOrder", 200 ) );
		Assert.True( Player.Program.Game.SharedState.CompletedTutorial );
		Assert.Equal( 1, Player.Program.Game.SharedState.WonOrderMaps );
		Restart( "OSLogo" );
		Assert.True( PlayerTests.RunUntilStage( "CampaignMapOrder", 300 ) );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void TheMapsFirstBattleButtonReplaysTheTutorialAfterTheConfirmation()
	{
		PlayerTests.Boot( "CampaignMapOrder" );
		Wait( 150 );
		// The one-time offer's close button, the first battle's marker, then Replay.
		Tap( 642, 160, 100 );
		Tap( 284, 341, 100 );
		Tap( 400, 300, 0 );
		Assert.True( PlayerTests.RunUntilStage( "TutorialOrder", 100 ) );
		Assert.Equal( "TutorialOrderMap", Application.loadedLevelName );
	}
}
