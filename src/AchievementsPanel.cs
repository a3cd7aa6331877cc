/*
 * Shows one achievement group as a grid of up to ten AchievementInfo tiles, two columns by five
 * rows. Resetup releases the previous tiles, sets the side-specific title and lays out the new
 * group. One panel becomes the master through SetupAsMasterPanel, which creates its input handler
 * and group navigation. Other panels call LockToMasterPanel and follow the master's CenterPos at a
 * fixed offset. Each Update positions the panel or handles input, runs the base update, then
 * updates the tiles and the navigation.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

[global::System.Reflection.Obfuscation(ApplyToMembers = false)]
public class AchievementsPanel : Panel {
  #region private members

  private AchievementsInput m_input;
  private Panel m_masterPanel;
  private FixedVector2 m_vLockOffset;
  /// <summary>
  /// Holds the tiles owned by this panel. CleanUp calls CleanUp on each tile and empties the list
  /// before a new group is laid out.
  /// </summary>
  private readonly List<AchievementInfo> m_allAchievementInfos = new List<AchievementInfo>();

  #endregion

  #region constructor

  public AchievementsPanel(Stage stage,
                           CommonElements commonElements,
                           AchievementsElements achievementsElements,
                           int nDepth)
    : base(stage,
           commonElements,
           680*Stage.FixNoStretch,
           290*Stage.FixNoStretch,
           " ",
           commonElements.m_texBtnX,
           nDepth) {
    CommonElements = commonElements;
    AchievementsElements = achievementsElements;
    // The visible position equals GetOriginalCenterPos: centred horizontally at y = 260 * FixY.
    VisiblePanelPos = GetOriginalCenterPos();
  }

  #endregion

  #region properties

  public CommonElements CommonElements { get; private set; }

  public AchievementsElements AchievementsElements { get; private set; }

  public AchievementsNavigation Navigation { get; private set; }

  public EAchievmentGroup SelectedGroup { get; private set; }

  #endregion

  #region public methods

  public FixedVector2 GetOriginalCenterPos() {
    return new FixedVector2(Stage.ScreenWidth/2, 260*Stage.FixY);
  }

  private void CleanUp() {
    foreach (var achievementInfo in m_allAchievementInfos) {
      achievementInfo.CleanUp();
    }
    m_allAchievementInfos.Clear();
  }

  private void UpdateTitle(EAchievmentGroup eGroup) {
    var nGroupIndex = Achievement.GetGroupIndex(eGroup);
    // Builds a text key from the side name and the 1-based group index. For example, Order with
    // group index 0 gives "OrderAchievementsGroup1".
    var strTextID = SharedState.Side + "AchievementsGroup" + (nGroupIndex + 1);
    Title = SharedState.Texts.GetText(strTextID);
  }

  public void Resetup(EAchievmentGroup eGroup) {
    // Old tiles are released first, so calling Resetup again does not leave a second set behind.
    CleanUp();
    SelectedGroup = eGroup;
    UpdateTitle(eGroup);

    var nIndex = 0;
    var achievement = SharedState.Achievements.FindAllAchievements(eGroup);

    var w = SpritePanelBackground.Width;
    var h = SpritePanelBackground.Height;

    var padLeft = 0.05f;
    var padRight = 0.05f;
    var padTop = 0.07f;
    var padBottom = 0.07f;
    var paddingY = 0.03f;
    var paddingX = 0.02f;

    // Splits the usable width into two columns and the usable height into five rows. For example,
    // innerW = w * (1 - 0.05 - 0.05 - 0.02) / 2 = 0.44w and innerH = h * (1 - 0.07 - 0.07 - 0.12)
    // / 5 = 0.148h. With w = 680 this makes tiles 299.2 wide.
    var innerW = w*(1 - padLeft - padRight - paddingX)/2;
    var innerH = h*(1 - padTop - padBottom - paddingY*4)/5;

    var innerOffsetY = innerH + h*paddingY;
    var innerOffsetX = innerW + w*paddingX;

    // Centre of the top-left tile, measured from the panel centre: x = -0.45w + 0.22w = -0.23w and
    // y = -0.43h + 0.074h = -0.356h.
    var innerLeftTopPos = new FixedVector2(w*(padLeft - 0.5f) + innerW*0.5f, h*(padTop - 0.5f) + innerH*0.5f);

    var depth = SpritePanelBackground.Depth + 2;

    // Fills row by row, left column first. Achievements past the tenth are ignored. If there are
    // fewer than ten, an error is logged and the method returns early, leaving a partial grid and
    // skipping the Navigation update below.
    for (var innerY = 0; innerY < 5; innerY++) {
      for (var innerX = 0; innerX < 2; innerX++) {
        if (nIndex >= achievement.Count) {
          Debug.LogError("Could not find enough achievements for group: " + eGroup);
          return;
        }

        var innerPos = innerLeftTopPos + new FixedVector2(innerX*innerOffsetX, innerY*innerOffsetY);
        var achievementInfo = new AchievementInfo();
        var thisAchievement = achievement[nIndex++];
        achievementInfo.Init(m_game, this, thisAchievement, innerPos, innerW, innerH, depth);

        m_allAchievementInfos.Add(achievementInfo);
      }
    }

    if (Navigation != null) {
      Navigation.SelectedGroup = Achievement.GetGroupIndex(eGroup);
    }
  }

  public void SetupAsMasterPanel(Stage stage,
                                 AchievementsPanel leftAchievementsPanel,
                                 AchievementsPanel rightAchievementsPanel,
                                 FastTexture[] texShopTextures) {
    // Input is only created here, so a panel that is not locked needs this call before it updates
    // while visible.
    m_input = new AchievementsInput(stage.Game, this, leftAchievementsPanel, rightAchievementsPanel, stage.Game.Stylus);
    var depth = SpritePanelBackground.Depth;
    Navigation = new AchievementsNavigation(stage.Game.World, stage.Game.SharedState.Side, texShopTextures, depth);
  }

  public void LockToMasterPanel(Panel masterPanel, FixedVector2 vLockOffset) {
    m_masterPanel = masterPanel;
    m_vLockOffset = vLockOffset;
  }

  public override void Update(FixedPoint fDeltaTime) {
    if (m_masterPanel != null) {
      // A locked panel sets its custom position every frame before base.Update, so the base moves
      // it with the master. It never handles input itself.
      OffscreenState = EOffscreenState.CustomPos;
      CustomPanelPos = m_masterPanel.CenterPos + m_vLockOffset;
    } else if (Visible) {
      m_input.Update(fDeltaTime);
    }

    base.Update(fDeltaTime);

    foreach (var achievementInfo in m_allAchievementInfos) {
      achievementInfo.Update();
    }

    if (Navigation != null) {
      // The navigation stays horizontally centred on screen, 180 * FixY below the panel's centre.
      Navigation.CenterPos = new FixedVector2(Stage.ScreenWidth/2, CenterPos.y + 180*Stage.FixY);
    }
  }

  #endregion
}
