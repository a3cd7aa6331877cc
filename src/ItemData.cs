/// <summary>
/// One marketplace item in the player's catalogue (ItemDataManager): whether the player owns it,
/// plus the item's own data, which the subclass turns into the save string and back.
/// </summary>
public abstract class ItemData
{
	public readonly EMarketplaceItem MarketItem;

	public bool Available = false;

	protected ItemData( EMarketplaceItem eMarketItem )
	{
		MarketItem = eMarketItem;
	}

	public abstract string GetDataString();

	public abstract void SetItemData( string strData );
}
