/*
 * Builds a battle lobby panel with a "Party" heading, five buttons (create party, join party,
 * practice, multiplayer, leave) and a list of five fixed party members, each shown with a name and
 * a resource count. Members start transparent and the leave button starts hidden and inactive.
 * SetupForJoinedParty and SetupForCreatedParty switch which buttons are shown and reveal the
 * member list. Update re-anchors the heading and button sprites to the panel centre each frame,
 * then stacks the members below the heading. The panel slides in horizontally from the right.
 */
using System.Collections.Generic;
using System.Linq;

public class BattlePanel : Panel {

    #region constructors

    /// <summary>
    /// Creates a 500 by 300 panel. All content uses depth nDepth + 3.
    /// </summary>
    public BattlePanel(Stage stage, CommonElements commonElements, int nDepth)
        : base(stage, commonElements, 500 * Stage.FixNoStretch, 300 * Stage.FixNoStretch, stage.Game.SharedState.Texts.GetText("Battle"), commonElements.m_texBtnX, nDepth) {

        m_textParty = World.Texts.Create();
        m_textParty.Font = commonElements.FontSmall;
        m_textParty.Colour = (stage.Game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
        m_textParty.Depth = nDepth + 3;
        m_textParty.Value = SharedState.Texts.GetText("Party");
        m_textParty.ResizeToFitTextFixNoStretch();

        // All five button sprites share texture m_texBtnEmpty[2] with text scaled by 0.6. Their
        // colour follows the side, like the heading.
        m_spriteCreateParty = new SpriteWithText(World, commonElements.m_texBtnEmpty[2], commonElements.FontMain);
        m_spriteCreateParty.TextValue = SharedState.Texts.GetText("CreateParty");
        m_spriteCreateParty.TextScaleMult = 0.6f;
        m_spriteCreateParty.Colour = (SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
        m_spriteCreateParty.Depth = nDepth + 3;

        m_spriteJoinParty = new SpriteWithText(World, commonElements.m_texBtnEmpty[2], commonElements.FontMain);
        m_spriteJoinParty.TextValue = SharedState.Texts.GetText("JoinParty");
        m_spriteJoinParty.TextScaleMult = 0.6f;
        m_spriteJoinParty.Colour = (SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
        m_spriteJoinParty.Depth = nDepth + 3;

        m_spritePractice = new SpriteWithText(World, commonElements.m_texBtnEmpty[2], commonElements.FontMain);
        m_spritePractice.TextValue = SharedState.Texts.GetText("Practice");
        m_spritePractice.TextScaleMult = 0.6f;
        m_spritePractice.Colour = (SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
        m_spritePractice.Depth = nDepth + 3;

        m_spriteMultiplayer = new SpriteWithText(World, commonElements.m_texBtnEmpty[2], commonElements.FontMain);
        m_spriteMultiplayer.TextValue = SharedState.Texts.GetText("Multiplayer");
        m_spriteMultiplayer.TextScaleMult = 0.6f;
        m_spriteMultiplayer.Colour = (SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
        m_spriteMultiplayer.Depth = nDepth + 3;

        m_spriteLeave = new SpriteWithText(World, commonElements.m_texBtnEmpty[2], commonElements.FontMain);
        m_spriteLeave.TextValue = SharedState.Texts.GetText("Leave");
        m_spriteLeave.TextScaleMult = 0.6f;
        m_spriteLeave.Colour = (SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
        m_spriteLeave.Depth = nDepth + 3;

        m_partyMembers = new List<PartyMember>();
        // The names and counts are fixed values. Their order in the list sets the top-to-bottom
        // order used by UpdatePartyMembers.
        AddPartyMember(commonElements, "BestPlayaEva", 200, nDepth + 3);
        AddPartyMember(commonElements, "OrderlyChaos", 250, nDepth + 3);
        AddPartyMember(commonElements, "ChaoticOrder", 110, nDepth + 3);
        AddPartyMember(commonElements, "TotalWinner", 2000, nDepth + 3);
        AddPartyMember(commonElements, "TotalLoser", 350, nDepth + 3);
        // Members stay invisible until one of the setup methods sets their alpha to 1.
        SetPartyMembersAlpha(0);

        BtnCreateParty = ButtonFactory.CreateMainMenuButton(m_spriteCreateParty);
        BtnJoinParty = ButtonFactory.CreateMainMenuButton(m_spriteJoinParty);
        BtnPractice = ButtonFactory.CreateMainMenuButton(m_spritePractice);
        BtnMultiplayer = ButtonFactory.CreateMainMenuButton(m_spriteMultiplayer);
        BtnLeave = ButtonFactory.CreateMainMenuButton(m_spriteLeave);
        // Leave is placed at x 0 on the bottom edge, between Practice and Multiplayer. It starts
        // hidden and is only shown by SetupForCreatedParty, after those two are hidden.
        HideAndDisable(BtnLeave);

        RelatedButtons.Add(BtnCreateParty);
        RelatedButtons.Add(BtnJoinParty);
        RelatedButtons.Add(BtnPractice);
        RelatedButtons.Add(BtnMultiplayer);
        RelatedButtons.Add(BtnLeave);

        // Both positions share y = 270 * FixY. The hidden x is 1.5 screen widths, half a screen
        // past the right edge, so the panel slides in horizontally.
        HiddenPanelPos = new FixedVector2(1.5f * Stage.ScreenWidth, 270 * Stage.FixY);
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 270 * Stage.FixY);

    }

    #endregion

    #region private members

    private readonly Text m_textParty;
    private readonly SpriteWithText m_spriteCreateParty;
    private readonly SpriteWithText m_spriteJoinParty;
    private readonly SpriteWithText m_spritePractice;
    private readonly SpriteWithText m_spriteMultiplayer;
    private readonly SpriteWithText m_spriteLeave;

    private readonly List<PartyMember> m_partyMembers;
    #endregion

    #region properties

    public Button BtnCreateParty { get; private set; }

    public Button BtnJoinParty { get; private set; }

    public Button BtnPractice { get; private set; }

    public Button BtnMultiplayer { get; private set; }

    public Button BtnLeave { get; private set; }

    #endregion

    #region private member functions

    void AddPartyMember(CommonElements commonElements, string strPlayerName, int nResourceCount, int nDepth) {
        // Each member gets its own DualText. Its position is set later by UpdatePartyMembers, not
        // here.
        m_partyMembers.Add(new PartyMember(m_game, commonElements, strPlayerName, nResourceCount, nDepth));
    }

    /// <summary>
    /// Called with 0 to hide the members and with 1 to show them.
    /// </summary>
    private void SetPartyMembersAlpha(FixedPoint fAlpha) {
        foreach (var partyMember in m_partyMembers) {
            partyMember.Alpha = fAlpha;
        }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Only Create and Join are removed. Practice and Multiplayer stay usable and Leave stays
    /// hidden. Nothing in this class shows Create or Join again.
    /// </summary>
    public void SetupForJoinedParty() {
        HideAndDisable(BtnCreateParty);
        HideAndDisable(BtnJoinParty);
        SetPartyMembersAlpha(1);
    }

    /// <summary>
    /// Clears the whole menu and leaves Leave as the only visible, active button.
    /// </summary>
    public void SetupForCreatedParty() {
        HideAndDisable(BtnCreateParty);
        HideAndDisable(BtnJoinParty);
        HideAndDisable(BtnPractice);
        HideAndDisable(BtnMultiplayer);
        ShowAndEnable(BtnLeave);
        // Runs after ShowAndEnable has set alpha 1 and activated the button.
        ButtonFactory.SetupMainMenuButton(BtnLeave);
        SetPartyMembersAlpha(1);
    }

    /// <summary>
    /// Sets alpha 0 for every button state and also sets Active to false. Hiding alone would leave
    /// an invisible button still active.
    /// </summary>
    private void HideAndDisable(Button button) {
        button.SetAlphaForAllStates(0);
        button.Active = false;
    }

    private void ShowAndEnable(Button button) {
        button.SetAlphaForAllStates(1);
        button.Active = true;
    }

    public override void Update(FixedPoint fDeltaTime) {
        base.Update(fDeltaTime);
        // The heading sits 50 units below the top edge. UpdatePartyMembers reads its position, so
        // it must be set first.
        m_textParty.CenterPos = CenterPos + new FixedVector2(0, -SpritePanelBackground.Height / 2 + 50 * Stage.FixNoStretch);
        // Create and Join sit on the centre row at x -110 and +110. Practice and Multiplayer use
        // the same x offsets on the bottom edge.
        m_spriteCreateParty.CenterPos = CenterPos + new FixedVector2(-110 * Stage.FixNoStretch, 0);
        m_spriteJoinParty.CenterPos = CenterPos + new FixedVector2(110 * Stage.FixNoStretch, 0);
        m_spritePractice.CenterPos = CenterPos + new FixedVector2(-110 * Stage.FixNoStretch, SpritePanelBackground.Height / 2);
        m_spriteMultiplayer.CenterPos = CenterPos + new FixedVector2(110 * Stage.FixNoStretch, SpritePanelBackground.Height / 2);
        m_spriteLeave.CenterPos = CenterPos + new FixedVector2(0, SpritePanelBackground.Height / 2);
        UpdatePartyMembers();
    }

    /// <summary>
    /// Stacks the members from 20 units below the heading, 30 units apart, all centred on the
    /// panel's x. For example, with the heading at y = H, the five members sit at H+20, H+50, H+80,
    /// H+110 and H+140.
    /// </summary>
    private void UpdatePartyMembers() {
        FixedPoint fOffset = 30 * Stage.FixNoStretch;
        FixedPoint fStartPosY = m_textParty.CenterPos.y + 20 * Stage.FixNoStretch;

        for (var nIndex = 0; nIndex < m_partyMembers.Count; nIndex++) {
            var vMemberPos = new FixedVector2(CenterPos.x, fStartPosY + nIndex * fOffset);
            m_partyMembers[nIndex].Update(vMemberPos);
        }
    }

    #endregion

    #region private classes

    /// <summary>
    /// Pairs a fixed player name with a fixed resource count and draws them as one DualText row.
    /// </summary>
    class PartyMember {

        public PartyMember(Game game, CommonElements commonElements, string strPlayerName, int nResourceCount, int nDepth) {
            m_strPlayerName = strPlayerName;
            m_nResourceCount = nResourceCount;

            FixedVector2 vCenterPos = FixedVector2.zero; // will be setup in update function
            m_textPlayerNameWithResourceCount = new DualText(game, commonElements, vCenterPos, 240 * Stage.FixNoStretch, 20 * Stage.FixNoStretch, 0.5f, nDepth);
        }

        /// <summary>
        /// Forwards Alpha to the DualText, so hiding a member hides both of its texts.
        /// </summary>
        public FixedPoint Alpha { get { return m_textPlayerNameWithResourceCount.Alpha; } set { m_textPlayerNameWithResourceCount.Alpha = value; } }

        public void Update(FixedVector2 vCenterPos) {
            // Rebuilds the count string on every update from the stored count, using the "[D]{0}"
            // format passed to FormatAndReplaceSpecialCharacters.
            string strResourceCount = Texts.FormatAndReplaceSpecialCharacters("[D]{0}", m_nResourceCount);
            m_textPlayerNameWithResourceCount.Update(vCenterPos, m_strPlayerName, strResourceCount);
        }

        readonly string m_strPlayerName;
        readonly int m_nResourceCount;

        readonly Sprite2D m_spriteIcon;
        readonly DualText m_textPlayerNameWithResourceCount;
    }

    #endregion
}
