#region

using System;
using System.Linq;

#endregion

public class AboutGamePanel : Panel {
  #region constructors

  /// <summary>
  /// Passes a 520 by 260 panel, scaled by FixNoStretch, to the base. Every child element gets depth
  /// nDepth + 2, two levels from the depth given to the base panel.
  /// </summary>
  public AboutGamePanel(Stage stage,
                        CommonElements commonElements,
                        FastTexture texBtnClose,
                        FastTexture texVersionBox,
                        int nDepth)
    : base(stage,
           commonElements,
           520*Stage.FixNoStretch,
           260*Stage.FixNoStretch,
           stage.Game.SharedState.Texts.GetText("BattleTowers2"),
           texBtnClose,
           nDepth) {
    m_spriteVersionBox = new SpriteWithText(World, texVersionBox, commonElements.FontMain);
    m_spriteVersionBox.TextValue = SharedState.Texts.GetText("Version") + " " + Global.Consts.Version;
    // Shrinks the box to 67% of the width it got from its texture, before the text offset and
    // scale are applied.
    m_spriteVersionBox.Width *= 0.67f;
    m_spriteVersionBox.TextOffset = new FixedVector2(0, 3*Stage.FixNoStretch);
    m_spriteVersionBox.Scale = 0.42f;
    m_spriteVersionBox.Depth = nDepth + 2;
    m_spriteVersionBox.Colour = (stage.Game.SharedState.Side == ESide.Order)
                                  ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour
                                  : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;

    m_textGameDescription = new InfoText(World, commonElements.FontSmall, 0.75f, nDepth + 2, EHorizontalAlignment.Center);
    // Uses the same offset from CenterPos (10 units up) that Update applies each frame, so the
    // first frame already matches. The text is laid out in a 460 by 340 area.
    m_textGameDescription.SetText(CenterPos + new FixedVector2(0,
                                                               -10*Stage.FixNoStretch),
                                  new FixedVector2(460*Stage.FixNoStretch, 340*Stage.FixNoStretch),
                                  SharedState.Texts.GetText("BattleTowers2Description"));

    m_textGameDescription.SetColour((SharedState.Side == ESide.Order)
                                      ? Global.Consts.UI.FontColour.OrderMoney
                                      : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour);
    m_textGameDescription.RowSpacingMult = 1.1f;

    m_textCopyright = stage.Game.World.Texts.Create();
    m_textCopyright.Font = commonElements.FontSmall;
    m_textCopyright.Value = stage.Game.SharedState.Texts.GetText("Copyright");
    m_textCopyright.ResizeToFitTextFixNoStretch();
    m_textCopyright.Depth = nDepth + 2;
    m_textCopyright.Colour = (stage.Game.SharedState.Side == ESide.Order)
                               ? Global.Consts.UI.FontColour.OrderMoney
                               : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

    m_textCopyright.Scale = 0.5f;

    // All three link buttons share texture m_texBtnEmpty[4] and differ only in their text key.
    // They are created with Alpha 0, so they start fully transparent.
    var spriteBtn1 = new SpriteWithText(World, commonElements.m_texBtnEmpty[4], commonElements.FontSmall);
    spriteBtn1.TextValue = SharedState.Texts.GetText("Website");
    spriteBtn1.TextScaleMult = 0.55f;
    spriteBtn1.TextOffset = new FixedVector2(0, 2*Stage.FixY);
    spriteBtn1.Depth = nDepth + 2;
    spriteBtn1.Alpha = 0;

    var spriteBtn2 = new SpriteWithText(World, commonElements.m_texBtnEmpty[4], commonElements.FontSmall);
    spriteBtn2.TextValue = SharedState.Texts.GetText("Support");
    spriteBtn2.TextScaleMult = 0.55f;
    spriteBtn2.TextOffset = new FixedVector2(0, 2*Stage.FixY);
    spriteBtn2.Depth = nDepth + 2;
    spriteBtn2.Alpha = 0;

    var spriteBtn3 = new SpriteWithText(World, commonElements.m_texBtnEmpty[4], commonElements.FontSmall);
    spriteBtn3.TextValue = SharedState.Texts.GetText("PrivacyPolicy");
    spriteBtn3.TextScaleMult = 0.55f;
    spriteBtn3.TextOffset = new FixedVector2(0, 2*Stage.FixY);
    spriteBtn3.Depth = nDepth + 2;
    spriteBtn3.Alpha = 0;

    BtnWebsite = ButtonFactory.CreateMainMenuButton(spriteBtn1);
    BtnSupport = ButtonFactory.CreateMainMenuButton(spriteBtn2);
    BtnPrivacyPolicy = ButtonFactory.CreateMainMenuButton(spriteBtn3);

    RelatedButtons.Add(BtnWebsite);
    RelatedButtons.Add(BtnSupport);
    RelatedButtons.Add(BtnPrivacyPolicy);

    // Both positions are centred horizontally, so the panel slides vertically. The hidden y is 1.5
    // screen heights, half a screen below the bottom edge; with a 768-high screen that is y =
    // 1152. The visible y is 260 * FixY.
    HiddenPanelPos = new FixedVector2(Stage.ScreenWidth/2, 1.5f*Stage.ScreenHeight);
    VisiblePanelPos = new FixedVector2(Stage.ScreenWidth/2, 260*Stage.FixY);
  }

  #endregion

  #region private members

  private readonly SpriteWithText m_spriteVersionBox;
  private readonly InfoText m_textGameDescription;
  private readonly Text m_textCopyright;

  #endregion

  #region properties

  public Button BtnWebsite { get; private set; }

  public Button BtnSupport { get; private set; }

  public Button BtnPrivacyPolicy { get; private set; }

  #endregion

  #region public methods

  public override void Update(FixedPoint fDeltaTime) {
    // The base update runs first so that CenterPos is current before every child is positioned
    // from it.
    base.Update(fDeltaTime);
    // Puts the version box 7 units below the background's top edge, since -Height/2 is the top
    // edge measured from the centre.
    m_spriteVersionBox.CenterPos = CenterPos
                                   +
                                   new FixedVector2(0, -SpritePanelBackground.Height/2 + 7*Stage.FixNoStretch);
    m_textGameDescription.CenterPos = CenterPos + new FixedVector2(0, -10*Stage.FixNoStretch);
    m_textCopyright.CenterPos = CenterPos
                                + new FixedVector2(0, SpritePanelBackground.Height/2 - 34*Stage.FixNoStretch);
    // The buttons sit centred on the bottom edge (y offset Height/2) at x offsets -150, 0 and
    // +150. Each button calls UpdateSurface after it is moved.
    BtnWebsite.SetPositionForAllStates(CenterPos
                                       + new FixedVector2(-150*Stage.FixNoStretch, SpritePanelBackground.Height/2));
    BtnWebsite.UpdateSurface();

    BtnSupport.SetPositionForAllStates(CenterPos + new FixedVector2(0, SpritePanelBackground.Height/2));
    BtnSupport.UpdateSurface();

    BtnPrivacyPolicy.SetPositionForAllStates(CenterPos
                                             + new FixedVector2(150*Stage.FixNoStretch, SpritePanelBackground.Height/2));
    BtnPrivacyPolicy.UpdateSurface();
  }

  #endregion
}
