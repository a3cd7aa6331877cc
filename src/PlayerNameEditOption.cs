/*
 * Shows the player's name beside a Change button on the options panel. Clicking the button only
 * raises PlayerNameChangeClick, so the actual name change is left to the event's handlers. Update
 * reads the name from the shared state on every call, so a name changed elsewhere shows up in the
 * next update. It places the button first because the name text is positioned relative to it.
 */
using UnityEngine;

/// <summary>
/// This is an option-box that is used to modify the player name.
/// It merely shows the player name, and button to re-enter name.
/// </summary>
public class PlayerNameEditOption : Option
{
  public event System.EventHandler PlayerNameChangeClick;

  private readonly SharedState m_sharedState;
  private readonly Text m_textPlayerName;
  private readonly SpriteWithText m_spriteChange;
  private readonly Button m_btnChange;

  public PlayerNameEditOption(Game game, RelatedButtons relatedButtons, FastTexture texButton, AngelFont font, int nDepth, FixedVector2 vPosOffset)
    : base(game.World, font, nDepth, vPosOffset, game.SharedState.Texts.GetText("PlayerName"))
  {
    m_sharedState = game.SharedState;

    m_textPlayerName = game.World.Texts.Create();
    m_textPlayerName.Font = font;
    m_textPlayerName.Colour = game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
    m_textPlayerName.Value = game.SharedState.PlayerName;
    m_textPlayerName.ResizeToFitTextFixNoStretch();
    m_textPlayerName.Depth = nDepth;
    m_textPlayerName.Scale = 0.8f;

    m_spriteChange = new SpriteWithText(game.World, texButton, font);
    m_spriteChange.TextValue = game.SharedState.Texts.GetText("Change");
    m_spriteChange.TextScaleMult = 0.55f;
    m_spriteChange.TextOffset    = new FixedVector2(0, 2 * Stage.FixY);
    m_spriteChange.Width         = 80 * Stage.FixNoStretch;
    m_spriteChange.Height        = 40 * Stage.FixNoStretch;

    m_spriteChange.Depth = nDepth;
    m_btnChange = ButtonFactory.CreateMainMenuButton(m_spriteChange);
    m_btnChange.OnClickEvent += OnChangeButtonClick;
    relatedButtons.Add(m_btnChange);
  }

  private void OnChangeButtonClick(object sender, System.EventArgs e)
  {
    PlayerNameChangeClick.SafeRaise(this);
  }

  public override void Update(FixedVector2 vPanelCenter)
  {
    base.Update(vPanelCenter);

    // position text / button

    m_spriteChange.CenterPos = vPanelCenter + m_vPosOffset + new FixedVector2(Stage.FixNoStretch*235 - m_spriteChange.Width, 0);

    // Resized after each refresh because the layout below depends on the text's width.
    m_textPlayerName.Value = m_sharedState.PlayerName;
    m_textPlayerName.ResizeToFitTextFixNoStretch();
    // Right-aligns the name against the button's left edge: its centre sits half the button width
    // plus half its own width to the left of the button's centre.
    m_textPlayerName.CenterPos = m_spriteChange.CenterPos + new FixedVector2((-m_spriteChange.Width - m_textPlayerName.Width) / 2, 5 * Stage.FixNoStretch);
  }
}
