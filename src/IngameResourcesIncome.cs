/// <summary>
/// Gold or diamonds waiting to be handed to the player with a reward message (Game.GetIngameResourcesIncome).
/// </summary>
public class IngameResourcesIncome
{
	/// <summary>
	/// Where the income comes from; the name is also the text key of the message title.
	/// </summary>
	public enum EReason
	{
		SpecialOffer,
		Purchase,
		Gift
	}

	public EReason Reason;
	public int Amount;
	public ECurrency Currency;
	public string StrInfo;
}
