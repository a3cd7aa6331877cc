using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection( "Engine" )]
public class PlayerTests
{
	/// <summary> A fresh engine and data folder, then the player starts the game at the scene. </summary>
	public static void Boot( string strScene )
	{
		FrameLoop.Reset();
		Environment.SetEnvironmentVariable( "PLATFORM", "Android" );
		Environment.SetEnvironmentVariable( "DATA_DIR", Path.Combine( Path.GetTempPath(), "PlayerTest" + Guid.NewGuid() ) );
		Player.Program.Boot( strScene );
	}

	/// <summary> Runs frames until the stage is current; false if it isn't within the frames. </summary>
	public static bool RunUntilStage( string strStage, int nMaxFrames )
	{
		for( int n = 0; n < nMaxFrames && Player.Program.CurrentStage() != strStage; ++n )
			Player.Program.Step();
		return Player.Program.CurrentStage() == strStage;
	}

	[Fact]
	public void AFirstRunGoesFromIntroToTheTutorialBattle()
	{
		Boot( "Intro" );
		Assert.True( RunUntilStage( "LogoFadeIn", 1000 ) );
		Assert.True( RunUntilStage( "TutorialOrder", 1000 ) );
		Assert.Equal( "TutorialOrderMap", Application.loadedLevelName );
		Assert.Empty( FrameLoop.Exceptions );
	}
}
