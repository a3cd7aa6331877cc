/*
 * Extends the end-game missions panel with Facebook and Twitter check boxes and a
 * share-with-friends message. A check box appears after its own delay only after a victory on a
 * map that has not yet been rewarded for that network on the player's side. Update drives both
 * check boxes. It shows the message only when sharing is enabled, the panel is visible and both
 * check boxes have reached full visibility.
 */
using System.Linq;

public class EndGameCampaignOrNormalMultiplayerPanel : EndGameMissionsPanel {

    #region constructors

    public EndGameCampaignOrNormalMultiplayerPanel(EndGame endGameStage, MissionsPanelElements missionPanelElements, CommonElements commonElements, FastTexture texBtnClose, int nDepth) :
        base(endGameStage, missionPanelElements, commonElements, texBtnClose, nDepth) {

        FastTexture[] texVirality = endGameStage.m_texVirality;

        // setup Facebook And Twitter CheckBox
        bool bOnMobilePlattform = Platform.IsUnityAndroid || Platform.IsUnityIPhone;
        // Off Android and iPhone, every social element's offset is shifted by one full screen
        // width in x. On those mobile platforms no shift is added.
        FixedVector2 vEdgeOffsetOffset = (!bOnMobilePlattform) ? new FixedVector2(Stage.ScreenWidth, 0) : FixedVector2.zero;
        // Both boxes sit at the background's left edge (-0.5 width). Facebook is 14% of the height
        // below centre and Twitter 36.5% below.
        FacebookCheckBox = CreateAndShowSocialNetworkCheckBox(texVirality, SharedState, SocialNetworkCheckBox.ESocialNetwork.Facebook, vEdgeOffsetOffset + new FixedVector2(SpritePanelBackground.Width * -0.5f, SpritePanelBackground.Height * 0.14f), nDepth,
                                                              SharedState.OrderFacebookRewardedMapsArray, SharedState.ChaosFacebookRewardedMapsArray, FacebookCheckBoxShowDelay);
        TwitterCheckBox = CreateAndShowSocialNetworkCheckBox(texVirality, SharedState, SocialNetworkCheckBox.ESocialNetwork.Twitter, vEdgeOffsetOffset + new FixedVector2(SpritePanelBackground.Width * -0.5f, SpritePanelBackground.Height * 0.365f), nDepth,
                                                              SharedState.OrderTwitterRewardedMapsArray, SharedState.ChaosTwitterRewardedMapsArray, TwitterCheckBoxShowDelay);
        m_shareWithFriendsMessage = new ShareWithFriendsMessage(endGameStage, vEdgeOffsetOffset + new FixedVector2(SpritePanelBackground.Width * -0.85f, SpritePanelBackground.Height * 0.24f), endGameStage.m_texShareWithFriends, commonElements.FontSmall, nDepth);
        // A zero-delta update places the message on the panel before the first frame.
        m_shareWithFriendsMessage.Update(SpritePanelBackground.CenterPos, 0f);
        UpdateMissions();
    }

    #endregion

    #region private members

    private readonly ShareWithFriendsMessage m_shareWithFriendsMessage;

    /// <summary>
    /// Twitter's box appears 0.25 after Facebook's, giving a staggered entrance.
    /// </summary>
    private static readonly FixedPoint FacebookCheckBoxShowDelay = 1.1f;
    private static readonly FixedPoint TwitterCheckBoxShowDelay = 1.35f;

    #endregion

    #region properties

    public SocialNetworkCheckBox FacebookCheckBox { get; private set; }

    public SocialNetworkCheckBox TwitterCheckBox { get; private set; }

    #endregion

    #region private member functions

    private SocialNetworkCheckBox CreateAndShowSocialNetworkCheckBox(FastTexture[] texVirality, SharedState sharedState, SocialNetworkCheckBox.ESocialNetwork socialNetwork, FixedVector2 vEdgeOffset, int nDepth, bool[] bOrderRewardedMaps, bool[] bChaosRewardedMaps, FixedPoint fInitialDelay) {
        var checkBox = new SocialNetworkCheckBox(sharedState, World, this, texVirality, socialNetwork, vEdgeOffset, nDepth);
        // Each side has its own rewarded-map array, indexed by the current map number.
        bool[] bRewardedMaps = (sharedState.Side == ESide.Order) ? bOrderRewardedMaps : bChaosRewardedMaps;
        bool bNotRewarded = !bRewardedMaps[sharedState.MapNumber];
        // After a defeat, or on a map already rewarded for this network, the box is created but
        // never shown.
        bool bShow = (sharedState.LastGame == ELastGame.Victory) && bNotRewarded;

        if (bShow) {
            checkBox.ShowAfterDelay(fInitialDelay);
        }

        return checkBox;
    }

    public override void Update(FixedPoint fDeltaTime) {
        base.Update(fDeltaTime);
        FacebookCheckBox.Update(fDeltaTime);
        TwitterCheckBox.Update(fDeltaTime);

        // If either box is not at full visibility, for example because it was never shown, the
        // message stays hidden.
        m_shareWithFriendsMessage.Visible = SharedState.ShowShareWithFriends && Visible && FacebookCheckBox.PhaseVisibility.IsAtMax() && TwitterCheckBox.PhaseVisibility.IsAtMax();
        m_shareWithFriendsMessage.Update(SpritePanelBackground.CenterPos, fDeltaTime);
    }

    #endregion
}
