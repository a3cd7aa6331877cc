/// <summary>
/// This GUI element displays the time left for the One Time Offer (in the campaign overview)
/// in the top left corner.
/// </summary>
public class OneTimeOfferTimer
{
  /// <summary>
  /// Built on the button sprite and added to the related buttons; each Update sets its X position
  /// from the visibility phase.
  /// </summary>
  public Button Button { get; private set; }

  private readonly SharedState        m_sharedState; // The shared person-state to read the time from.
  private readonly Fade               m_fade;

  private readonly PanelManager       m_panelManager;
  private readonly LockedEntitiesManager     m_lockedEntitiesManager;

  private readonly Sprite2D           m_spriteBtn;
  private readonly Sprite2D           m_spriteTimerBox;
  private readonly Text               m_textTimer;
  private readonly TimerTextUpdater   m_textTimerUpdater;

  private readonly Phase              m_visibilityPhase;


  public OneTimeOfferTimer(Stage stage, Fade fade, PanelManager panelManager, RelatedButtons relatedButtons,
                           AngelFont textFont, FastTexture texBtn, FastTexture texTimerBox,
                           int nDepth)
  {
    m_sharedState = stage.Game.SharedState;

    m_fade             = fade;
    m_panelManager     = panelManager;
    m_lockedEntitiesManager   = new LockedEntitiesManager();

    m_spriteBtn                 = stage.Game.World.Sprites.Create();
    m_spriteBtn.Texture         = texBtn;
    m_spriteBtn.ResizeToTextureFixNoStretch();
    m_spriteBtn.Depth           = nDepth + 1;
    m_spriteBtn.CenterPos       = new FixedVector2(55 * Stage.FixX, 120 * Stage.FixNoStretch);

    m_spriteTimerBox = stage.Game.World.Sprites.Create();
    m_spriteTimerBox.Texture         = texTimerBox;
    m_spriteTimerBox.ResizeToTextureFix();
    // Shrinks the timer box from its full texture size so it fits over the button.
    m_spriteTimerBox.Width           *= 0.12f;
    m_spriteTimerBox.Height          *= 0.25f;
    m_spriteTimerBox.Depth           = nDepth + 2;
    m_spriteTimerBox.CenterPos       = m_spriteBtn.CenterPos + new FixedVector2(2 * Stage.FixX, 29 * Stage.FixNoStretch);

    Button = ButtonFactory.CreateMainMenuButton(m_spriteBtn);
    relatedButtons.Add(Button);

    m_textTimer = stage.Game.World.Texts.Create();
    m_textTimer.Font            = textFont;
    m_textTimer.Colour          = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
    m_textTimer.Value           = string.Empty;
    m_textTimer.ResizeToFitTextFixNoStretch();
    m_textTimer.Depth           = nDepth + 3;
    m_textTimer.Scale           = 0.4f;
    m_textTimer.CenterPos       = m_spriteTimerBox.CenterPos + new FixedVector2(1 * Stage.FixX, 1 * Stage.FixNoStretch);

    m_lockedEntitiesManager = new LockedEntitiesManager();
    // The text is locked to the timer box and the box to the button sprite. Update positions the
    // button before running the manager, so both follow it within the same frame.
    m_lockedEntitiesManager.Lock(m_spriteTimerBox,  m_spriteBtn);
    m_lockedEntitiesManager.Lock(m_textTimer,       m_spriteTimerBox);

    m_textTimerUpdater = new TimerTextUpdater(m_textTimer, TimerTextUpdater.TimeFormat.MinutesSeconds);

    m_visibilityPhase = new Phase();
  }

  private bool Visible
  {
    get
    {
      // All four conditions must hold: the screen fade is done, an offer that started on the
      // current side is running, no panel is open, and no purchase is under way.
      return m_fade.IsDone() && m_sharedState.OneTimeOfferInProgress && 
             m_sharedState.OneTimeOfferStartSide == m_sharedState.Side && 
             m_panelManager.CurrentPanel == null &&
             !m_sharedState.OneTimeOfferPurchaseInProgress;
    }
  }

  public void Update(FixedPoint fDeltaTime)
  {
    m_textTimer.ResizeToFitTextFixNoStretch();

    m_textTimerUpdater.Update(m_sharedState.OneTimeOfferRemainingTime, fDeltaTime);

    // The phase moves toward shown while Visible holds and toward hidden otherwise, using the show
    // and hide durations respectively.
    m_visibilityPhase.IncrementOrDecrement(Visible, fDeltaTime, Global.Consts.Campaign.Buttons.ShowDuration, Global.Consts.Campaign.Buttons.HideDuration);

    UpdateInnerButtonPosition();

    m_lockedEntitiesManager.Update();
  }

  private void UpdateInnerButtonPosition()
  {
    FixedPoint fStartX = -90 * Stage.FixNoStretch;
    FixedPoint fEndX = 55 * Stage.FixX;
    // With InvValue 0, fT is 1 and X is fEndX; with 1, fT is 0 and X is the negative fStartX; with
    // 0.5, fT is about 1 - 0.177 = 0.82, which eases the slide.
    FixedPoint fT = 1.0f - MathFixed.Pow(m_visibilityPhase.InvValue, 2.5f);
    FixedPoint fX = MathFixed.Lerp(fStartX, fEndX, fT);
    // Only X is animated; Y keeps the button's current centre.
    Button.SetPositionForAllStates(new FixedVector2(fX, Button.Entity.CenterPos.y));
  }
}
