/*
 * Adds to Panel a centred message and two buttons, each built from a sprite with a text label
 * locked onto it. The buttons belong to the panel's RelatedButtons. Each Update runs the base
 * panel update, re-places the message and both buttons relative to the panel center and background
 * size, and then moves the labels after their sprites.
 */
using UnityEngine;

public class ChoiceBox: Panel
{
	public ChoiceBox(Stage stage,
	                 CommonElements commonElements,
	                 FixedPoint fWidth,
	                 FixedPoint fHeight,
	                 FastTexture texButton,
	                 FastTexture texBack,
	                 int nDepth,
	                 string strTitle,
	                 string strMessage,
	                 string strBtnChoice1,
	                 string strBtnChoice2) :
	base(stage, commonElements, fWidth, fHeight, strTitle, texBack, nDepth)
	{
		// Button sprites sit two depths above the panel and labels three, so labels draw over the
		// buttons.
		var nbuttonDepth = nDepth + 2;
		// The message area is 80 scaled units narrower and 30 shorter than the panel.
		var offsetMessage = new FixedVector2(fWidth - (FixedPoint)80 * Stage.FixNoStretch, fHeight - (FixedPoint)30 * Stage.FixNoStretch);
		var vMessagePos = CenterPos + new FixedVector2((FixedPoint)0 * Stage.FixNoStretch, (FixedPoint)0 * Stage.FixNoStretch);
		
		m_message = new InfoText(World, commonElements.FontSmall, 0.75f, nDepth + 2, EHorizontalAlignment.Center);
		m_message.SetText(vMessagePos, offsetMessage, strMessage);
		m_message.SetColour(Global.Consts.UI.FontColour.OrderMenuInfoTextColour);
		m_message.RowSpacingMult = 1.1f;

		m_spriteChoice1 = World.Sprites.Create();
		m_spriteChoice1.Texture = texButton;
		m_spriteChoice1.ResizeToTextureFixNoStretch();
		m_spriteChoice1.Depth = nbuttonDepth;
		// Both button sprites start fully transparent.
		m_spriteChoice1.Alpha = 0f;
		
		BtnChoice1 = ButtonFactory.CreateMainMenuButton(m_spriteChoice1);
		RelatedButtons.Add(BtnChoice1);
		
		m_textChoice1 = World.Texts.Create();
		m_textChoice1.Font = commonElements.FontMain;
		m_textChoice1.Depth = nDepth + 3;
		m_textChoice1.Scale = 0.6f;
		// Any side other than Order gets the Chaos title colour.
		m_textChoice1.Colour = stage.Game.SharedState.Side != ESide.Order ?
			Global.Consts.UI.FontColour.ChaosPanelTitleTextColour : Global.Consts.UI.FontColour.OrderPanelTitleTextColour;
		m_textChoice1.Value = strBtnChoice1;
		m_textChoice1.ResizeToFitTextFixNoStretch();
		m_textChoice1.CenterPos = BtnChoice1.Entity.CenterPos + 
			new FixedVector2((FixedPoint)0, (FixedPoint)2 * Stage.FixNoStretch);
		m_textChoice1.Alpha = 1f;
		
		
		m_spriteChoice2 = World.Sprites.Create();
		m_spriteChoice2.Texture = texButton;
		m_spriteChoice2.ResizeToTextureFixNoStretch();
		m_spriteChoice2.Depth = nbuttonDepth;
		m_spriteChoice2.Alpha = 0f;
		
		BtnChoice2 = ButtonFactory.CreateMainMenuButton(m_spriteChoice2);
		RelatedButtons.Add(BtnChoice2);
		
		m_textChoice2 = World.Texts.Create();
		m_textChoice2.Font = commonElements.FontMain;
		m_textChoice2.Depth = nDepth + 3;
		m_textChoice2.Scale = 0.6f;
		m_textChoice2.Colour = stage.Game.SharedState.Side != ESide.Order ?
			Global.Consts.UI.FontColour.ChaosPanelTitleTextColour : Global.Consts.UI.FontColour.OrderPanelTitleTextColour;
		m_textChoice2.Value = strBtnChoice2;
		m_textChoice2.ResizeToFitTextFixNoStretch();
		m_textChoice2.CenterPos = BtnChoice2.Entity.CenterPos + 
			new FixedVector2((FixedPoint)0, (FixedPoint)2 * Stage.FixNoStretch);
		m_textChoice2.Alpha = 1f;
		
		// Locking makes each label follow its button sprite when the locked-entities manager
		// updates.
		m_lockedEntitiesManager.Lock(m_textChoice1, m_spriteChoice1);
		m_lockedEntitiesManager.Lock(m_textChoice2, m_spriteChoice2);
	}
	
	public Button BtnChoice1{ get; private set; }
	public Button BtnChoice2{ get; private set; }
	
	private void UpdatePositions()
	{		
		m_message.CenterPos = CenterPos;
		
		// Choice 1 sits a quarter of the background width left of center and half its height off
		// center along Y. Choice 2 is mirrored to the right, and the offset is subtracted on X to
		// keep the two symmetric.
		FixedVector2 vPos = CenterPos + new FixedVector2(-SpritePanelBackground.Width / (FixedPoint)4 + m_vButtonsOffset.x, 
		                                       SpritePanelBackground.Height / (FixedPoint)2 + m_vButtonsOffset.y);
		BtnChoice1.SetPositionForAllStates(vPos);
		// UpdateSurface is needed so the entity reflects the new state positions in this frame.
		BtnChoice1.UpdateSurface();

		vPos = CenterPos + new FixedVector2(SpritePanelBackground.Width / (FixedPoint)4 - m_vButtonsOffset.x,
		                                          SpritePanelBackground.Height / (FixedPoint)2 + m_vButtonsOffset.y);
		BtnChoice2.SetPositionForAllStates(vPos);
		BtnChoice2.UpdateSurface();
	}
	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);
		UpdatePositions();
		// Runs after UpdatePositions, so labels follow the sprites' new positions in the same
		// frame.
		m_lockedEntitiesManager.Update();
	}

	private readonly Sprite2D m_spriteChoice1;
	private readonly Sprite2D m_spriteChoice2;
	private readonly Text m_textChoice1;
	private readonly Text m_textChoice2;
	private readonly InfoText m_message;
	private FixedVector2 m_vButtonsOffset = new FixedVector2((FixedPoint)0f, (FixedPoint)0f);
}
