/*
 * Adapts the missions panel for the campaign map. It adds a difficulty button on the left, a Next
 * or Play button on the right, and an "Enemies" line showing the last difficulty. The left
 * button's hit area is two rectangles: the button itself and a band over the mission stars, so
 * tapping the stars works like the difficulty button. Update keeps both rectangles on the moving
 * panel, swaps the right button's texture and text when the side or map calls for it, and
 * positions the difficulty line.
 */
using System.Collections.Generic;
using System.Linq;

public class CampaignMapMissionsPanel : MissionsPanel
{
    #region constructors

    public CampaignMapMissionsPanel(Stage stage, MissionsPanelElements missinoPanelElements, CommonElements commonElements, FastTexture texBtnClose, int nDepth)
        : base(stage, commonElements, missinoPanelElements.m_texMissionsPanelPics, texBtnClose, MissionBars.ESpacing.CampaignMap, nDepth) {

        BtnLeft = CreateMissionsButton(EMissionsPanelPic.BtnDifficulty, "Difficulty");
        BtnRight = CreateMissionsButton(EMissionsPanelPic.BtnNext, "Next");
        // Runs one base update with zero delta so that the button and star entities have positions
        // before the hit rectangles below are measured from them.
        base.Update(0);

        // When the user presses the left button, check a square that covers both the left button and the stars,
        // because the user may also have pressed the stars.

        m_texts = stage.Game.SharedState.Texts;
        m_topStar = MissionBars.SpriteMissionStarsList[0];
        // The bottom star is the last of StarCount stars, at index StarCount - 1.
        m_bottomStar = MissionBars.SpriteMissionStarsList[Global.Consts.UI.EndGame.StarCount - 1];

        m_leftBtnArea = new ScreenAreaRectangle(BtnLeft.Entity.CenterPos, BtnLeft.Entity.Width, BtnLeft.Entity.Height);
        // The stars band spans the full panel width. Its height is the distance between the top
        // and bottom star centres plus 1.5 star heights, which leaves 0.75 of a star height beyond
        // each end star.
        m_starsArea = new ScreenAreaRectangle(SpritePanelBackground.CenterPos, SpritePanelBackground.Width,
                                              m_bottomStar.CenterPos.y - m_topStar.CenterPos.y + m_topStar.Height * 1.5f);
        var multiRects = new MultiScreenArea();
        multiRects.List.Add(m_leftBtnArea);
        multiRects.List.Add(m_starsArea);
        BtnLeft.Entity.ScreenArea = multiRects;

        m_textDifficulty = World.Texts.Create();
        m_textDifficulty.Font = commonElements.FontSmall;
        m_textDifficulty.Colour = (SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
        m_textDifficulty.Scale = 0.8f;
        m_textDifficulty.Depth = nDepth + 2;
        // Update does not call this method, so it must be called again whenever LastDifficulty
        // changes.
        UpdateDifficultyText();

        HiddenPanelPos = new FixedVector2(1.5f * Stage.ScreenWidth, 275 * Stage.FixY);
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 275 * Stage.FixY);
    }

    #endregion

    #region private members

    private readonly Text m_textDifficulty;
    private readonly ScreenAreaRectangle m_leftBtnArea;
    private readonly ScreenAreaRectangle m_starsArea;
    private readonly Entity2D m_topStar;
    private readonly Entity2D m_bottomStar;
    /// <summary>
    /// Stores the picture last applied to the right button, so the texture and text are only
    /// replaced when the wanted picture changes.
    /// </summary>
    private EMissionsPanelPic m_eCurrentRightButtonPic;
    private readonly Texts m_texts;

    #endregion

    #region public functions

    public void UpdateDifficultyText() {
        // The difficulty enum's name is used directly as the text key for its label.
        m_textDifficulty.Value = m_texts.GetText("Enemies") + " " + m_texts.GetText(SharedState.LastDifficulty.ToString());
        m_textDifficulty.ResizeToFitTextFixNoStretch();
    }

    private void UpdateLeftBtnMultiRectPos() {
        m_leftBtnArea.CenterPos = BtnLeft.Entity.CenterPos;
        // Only the centres move; the sizes stay as set in the constructor. The band is centred
        // halfway between the top and bottom star.
        m_starsArea.CenterPos = new FixedVector2(SpritePanelBackground.CenterPos.x, (m_topStar.CenterPos.y + m_bottomStar.CenterPos.y) * 0.5f);
    }

    private void UpdateRightBtnSprite() {
        // Order on map 0 gets the Next picture with "Next" text. Every other side and map gets
        // Resume with "Play" text.
        var eMissionPanelPic = (SharedState.Side == ESide.Order && SharedState.MapNumber == 0) ? EMissionsPanelPic.BtnNext : EMissionsPanelPic.BtnResume;

        if (eMissionPanelPic != m_eCurrentRightButtonPic) {
            m_eCurrentRightButtonPic = eMissionPanelPic;
            var dualSpriteWithText = (DualSpriteWithText)BtnRight.Entity;
            dualSpriteWithText.SetMainTexture(m_texMissionsPanelPics[(int)m_eCurrentRightButtonPic]);
            var spriteText = SharedState.Texts.GetText((eMissionPanelPic == EMissionsPanelPic.BtnNext) ? "Next" : "Play");
            dualSpriteWithText.TextValue = spriteText;
        }
    }

    public override void Update(FixedPoint fDeltaTime) {
        base.Update(fDeltaTime);
        UpdateLeftBtnMultiRectPos();
        UpdateRightBtnSprite();
        m_textDifficulty.CenterPos = CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 96 * Stage.FixNoStretch);
    }

    #endregion
}
