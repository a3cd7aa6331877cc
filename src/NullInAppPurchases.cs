/// <summary>
/// Purchase backend that is never ready, never has prices and lists no product IDs, so purchase
/// requests only log and toast; GetInstance reuses one shared instance and rebinds it to the latest
/// Game.
/// </summary>
public class NullInAppPurchases : InAppPurchases
{
	private NullInAppPurchases( Game game ) : base( game )
	{
	}

	public static NullInAppPurchases GetInstance( Game game )
	{
		if( ms_instance == null )
		{
			ms_instance = new NullInAppPurchases( game );
		}
		else
		{
			ms_instance.m_game = game;
		}
		return ms_instance;
	}

	public override bool HaveAllPrices()
	{
		return false;
	}

	protected override bool IsReadyForPurchase()
	{
		return false;
	}

	protected override void PurchaseProduct(string strProductID, string strPayload)
	{
	}

	protected override string[] GetAllProductIDs()
	{
		return new string[0];
	}

	private static NullInAppPurchases ms_instance;
}
