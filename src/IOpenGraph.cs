/// <summary>
/// Declares a generic SendMessage for OpenGraphMessage values plus helper posts for game
/// milestones, each helper also receiving a SharedState.
/// </summary>
public interface IOpenGraph
{
	void			SendMessage(OpenGraphMessage message);

	//================================================================
	// Helper methods
	void			PostFavouriteSpell(EMarketplaceItem eItem, int nUseCount, SharedState sharedState);
	void			PostRecruitedWarriors(EMarketplaceItem eItem, int nRecruitCount, SharedState sharedState);
	void			PostConstructedBuildings(EMarketplaceItem eItem, int nBuildCount, SharedState sharedState);
	void			PostUnlockedItem(EMarketplaceItem eItem, SharedState sharedState);
	/// <summary>
	/// An upgrade arrives bundled as one OpenGraphItemUpgrade rather than as an item and a count.
	/// </summary>
	void			PostUpgradedItems(OpenGraphItemUpgrade itemUpgrade, SharedState sharedState);
	void			PostCollectedStars(int nCollectedStars, SharedState sharedState);
	//================================================================
}
