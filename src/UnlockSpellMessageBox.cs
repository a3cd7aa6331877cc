/// <summary>
/// This is the panel for confirming if user wants to use Diamonds to unlock a spell before they get enough stars/battles won to get it for free.
/// </summary>
public class UnlockSpellMessageBox : MessageBox
{
  private readonly string[]        m_strTitlesArray;
  private readonly string[]        m_strDescriptionsArray;
  private readonly FastTexture[]   m_texPowerupPics;

  private readonly Sprite2D        m_spriteIcon;                    

  private readonly Sprite2D        m_spriteCurrency;
  private readonly Text            m_textPrice;
 
  public UnlockSpellMessageBox(Stage          stage,
                               CommonElements commonElements,
                               SharedPanelsElements sharedPanelElements,
                               FastTexture texDiamonds,
                               int            nDepth)
    : base(stage, 
           commonElements,
           (FixedPoint) 680 * Stage.FixNoStretch,
           (FixedPoint) 170 * Stage.FixNoStretch,
           commonElements.m_texBtnEmpty[4],  //Small Green Buton
           commonElements.m_texBtnX,
           nDepth,
           " ",
           string.Empty,
           string.Empty)

  {
    Texts texts = stage.Game.SharedState.Texts;

    // A shared suffix appended to every description; its leading space keeps it from running into
    // the description text.
    string unlockNowMessage = " " + texts.GetText("StarsRequirement") + " " + texts.GetText("UnlockNowQuestion");
    // The side picks one of two eight-entry title and description tables. SetupSpell indexes both
    // tables and the icon array with the same PowerupNum, so all three must stay in the same
    // order.
    if (stage.Game.SharedState.Side == ESide.Order)
    {
      m_strTitlesArray        = new string[]{ texts.GetText("SprintSpell"),
                                              texts.GetText("MightSpell"),
                                              texts.GetText("HealSpell"),
                                              texts.GetText("DuplicateSpell"),
                                              texts.GetText("RepairSpell"),
                                              texts.GetText("DoubleEffortSpell"),
                                              texts.GetText("ArmourSpell"),
                                              texts.GetText("ExplosivesSpell") };
      
      m_strDescriptionsArray  = new string[]{ texts.GetText("SprintDescription")       + unlockNowMessage,
                                              texts.GetText("MightDescription")        + unlockNowMessage,
                                              texts.GetText("HealDescription")         + unlockNowMessage,
                                              texts.GetText("DuplicateDescription")    + unlockNowMessage,
                                              texts.GetText("RepairDescription")       + unlockNowMessage,
                                              texts.GetText("DoubleEffortDescription") + unlockNowMessage,
                                              texts.GetText("ArmourDescription")       + unlockNowMessage,
                                              texts.GetText("ExplosivesDescription")   + unlockNowMessage };
    }
    else
    {
      m_strTitlesArray        = new string[]{ texts.GetText("BerserkerSpell"),
                                              texts.GetText("StoneSkinSpell"),
                                              texts.GetText("InvisibilitySpell"),
                                              texts.GetText("ReanimateSpell"),
                                              texts.GetText("PatchUpSpell"),
                                              texts.GetText("FearSpell"),
                                              texts.GetText("SpikesSpell"),
                                              texts.GetText("OverworkSpell") };
      
      m_strDescriptionsArray  = new string[]{ texts.GetText("BerserkDescription")    + unlockNowMessage,
                                              texts.GetText("StoneSkinDescription")  + unlockNowMessage,
                                              texts.GetText("InvisibilityDescription") + unlockNowMessage,
                                              texts.GetText("ReanimateDescription")    + unlockNowMessage,
                                              texts.GetText("PatchUpDescription")      + unlockNowMessage,
                                              texts.GetText("FearDescription")         + unlockNowMessage,
                                              texts.GetText("SpikesDescription")       + unlockNowMessage,
                                              texts.GetText("OverworkDescription")     + unlockNowMessage };
    }

    m_texPowerupPics = sharedPanelElements.m_texPowerupPics;
    
    m_spriteIcon = stage.Game.World.Sprites.Create();
    m_spriteIcon.Depth = nDepth + 2;
    // Puts the icon's centre at the panel's left edge plus 0.75 of the first powerup picture's
    // width, keeping it inside the left part of the panel.
    m_spriteIcon.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2((sharedPanelElements.m_texPowerupPics[0].Width * 0.75f) * Stage.FixNoStretch - SpritePanelBackground.Width * 0.5f, 0); 

    m_spriteCurrency = stage.Game.World.Sprites.Create();
    m_spriteCurrency.Texture = texDiamonds;
    m_spriteCurrency.ResizeToTextureFixNoStretch();
    // One depth above the confirm button so the diamond and the price draw on top of it.
    m_spriteCurrency.Depth = BtnConfirm.Entity.Depth + 1;
    m_spriteCurrency.Scale = 0.35999998f;

    m_textPrice = stage.Game.World.Texts.Create();
    m_textPrice.Font = commonElements.FontMain;
    m_textPrice.Depth = BtnConfirm.Entity.Depth + 1;
    m_textPrice.Scale = 0.585f;
    m_textPrice.Colour = Global.Consts.UI.FontColour.OrderDiamondsCurrency;

    // The currency and price follow the confirm button, and the icon follows the panel background.
    m_lockedEntitiesManager.Lock(m_spriteCurrency, BtnConfirm.Entity);
    m_lockedEntitiesManager.Lock(m_textPrice,      BtnConfirm.Entity);
    m_lockedEntitiesManager.Lock(m_spriteIcon, SpritePanelBackground);

    HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, -800 * Stage.FixY);
  }

  private void SetPrice(int nPrice)
  {
    m_textPrice.Value = nPrice.ToString();
    m_textPrice.ResizeToFitTextFixNoStretch();

    // The currency icon, a gap and the price are laid out as one group centred on the confirm
    // button. For example, widths of 40, 5 and 30 give a total of 75. The icon's centre is then
    // (40 - 75) / 2 = -17.5 and the price's centre is (75 - 30) / 2 = 22.5 from the button's
    // centre, so the group spans -37.5 to 37.5.
    FixedPoint fLeftSpace        = m_spriteCurrency.Width * m_spriteCurrency.Scale;
    FixedPoint fMidleSpace       = 5 * Stage.FixNoStretch;
    FixedPoint fRightSpace       = m_textPrice.Width * m_textPrice.Scale; 
    FixedPoint fTotalWidthOfBtn  = (fLeftSpace + fMidleSpace + fRightSpace);
  
    // Unlocked while they are moved and locked again afterwards, so they follow the button from
    // their new positions.
    m_lockedEntitiesManager.Unlock(m_spriteCurrency);
    m_lockedEntitiesManager.Unlock(m_textPrice);

    m_spriteCurrency.CenterPos = BtnConfirm.Entity.CenterPos + new FixedVector2(((fLeftSpace - fTotalWidthOfBtn) / 2), (-2 * Stage.FixNoStretch));
    m_textPrice.CenterPos      = BtnConfirm.Entity.CenterPos + new FixedVector2(((fTotalWidthOfBtn - fRightSpace)/ 2), ( 1 * Stage.FixNoStretch));
    m_lockedEntitiesManager.Lock(m_spriteCurrency, BtnConfirm.Entity);
    m_lockedEntitiesManager.Lock(m_textPrice,      BtnConfirm.Entity);
  }

  public void SetupSpell(Powerup powerup)
  {
    int nSpellId = powerup.PowerupNum;
    // Stores the spell number on the confirm button so the confirmation handler can tell which
    // spell was chosen.
    BtnConfirm.FloatValue = (FixedPoint)nSpellId;

    // PowerupNum has to be a valid index into the current side's eight-entry tables; any other
    // value throws.
    Title = m_strTitlesArray[nSpellId];    

    m_spriteIcon.Texture = m_texPowerupPics[nSpellId];
    m_spriteIcon.ResizeToTextureFixNoStretch();

    // string.Format fills any {0} placeholder in the looked-up description text with
    // StarsRequired.
    string spellDescriptionText = string.Format(m_strDescriptionsArray[nSpellId], powerup.StarsRequired);

    // The message area is the panel's size narrowed by 1.45 icon widths, which leaves room for the
    // icon on the left.
    Message.SetText(Message.CenterPos, new FixedVector2(SpritePanelBackground.Width - m_spriteIcon.Width * 1.45f, SpritePanelBackground.Height), spellDescriptionText);

    SetPrice(powerup.CostDiamonds);
  }

  public override void Update(FixedPoint fDeltaTime)
  {
    base.Update(fDeltaTime);
    // Set after the base update on every call so the message stays shifted right of the panel
    // centre by 0.625 icon widths, clear of the icon.
    Message.CenterPos = CenterPos + new FixedVector2(m_spriteIcon.Width * 0.625f, 0);
  }
}
