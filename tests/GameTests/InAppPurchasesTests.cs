/*
 * With PLATFORM set to Android and a fresh temporary DATA_DIR, a Game and a SharedState are built
 * by hand and one frame is run. A failed purchase of 40 diamonds changes nothing; a paid one only
 * queues "D:40" in PendingPurchaseNotifications.
 */
using System;
using System.IO;
using Prime31;
using UnityEngine;
using Xunit;

[Collection( "Engine" )]
public class InAppPurchasesTests
{
	[Fact]
	public void OnAndroidOnlyAPaidPurchaseQueuesTheDiamonds()
	{
		Environment.SetEnvironmentVariable( "PLATFORM", "Android" );
		Environment.SetEnvironmentVariable( "DATA_DIR", Path.Combine( Path.GetTempPath(), "IAPTest" + Guid.NewGuid() ) );
		Game game = new GameObject( "Game" ).AddComponent<Game>();
		new GameObject( "NewSharedState" ).AddComponent<SharedState>();
		FrameLoop.RunFrame();
		SharedState state = game.SharedState;
		int nDiamonds = state.PlayerDiamonds.Get();

		GoogleIAB.PurchasesSucceed = false;
		game.InAppPurchases.Purchase( ECurrency.Diamonds, false, 0, 1.99f, 40, 40 );
		Assert.Equal( nDiamonds, state.PlayerDiamonds.Get() );
		Assert.Equal( "", state.PendingPurchaseNotifications );

		GoogleIAB.PurchasesSucceed = true;
		game.InAppPurchases.Purchase( ECurrency.Diamonds, false, 0, 1.99f, 40, 40 );
		// PurchasesSucceed is static, so it is set back to false before the next test runs.
		GoogleIAB.PurchasesSucceed = false;
		Assert.Equal( "D:40", state.PendingPurchaseNotifications );
	}
}
