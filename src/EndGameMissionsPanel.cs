/// <summary>
/// Base for end-of-game panels: it picks the two buttons from the outcome of the last game and adds
/// a reward strip to the panel. The constructor creates the bar sprite, the reward label, and the
/// gold and diamond price labels. Update places them each frame relative to CenterPos, so
/// subclasses must call base.Update to keep the strip attached to the panel.
/// </summary>
public abstract class EndGameMissionsPanel : MissionsPanel
{
	protected EndGameMissionsPanel(EndGame stage, MissionsPanelElements missionPanelElements, CommonElements commonElements, FastTexture texBtnClose, int nDepth)
		: base(stage, commonElements, missionPanelElements.m_texMissionsPanelPics, texBtnClose, MissionBars.ESpacing.EndGame,
				nDepth + 2 /* nBarsDepth */)
	{
		// A victory gives Replay and Done; any other ELastGame value gives Give up and Retry.
		bool bHasWon = (SharedState.LastGame == ELastGame.Victory);
		BtnLeft = CreateMissionsButton(bHasWon ? EMissionsPanelPic.BtnReplay : EMissionsPanelPic.BtnGiveUp, bHasWon ? "Replay" : "Give up");
		BtnRight = CreateMissionsButton(bHasWon ? EMissionsPanelPic.BtnDone : EMissionsPanelPic.BtnRetry, bHasWon ? "Done" : "Retry");

		//Training reward text
		m_spriteRewardBar = World.Sprites.Create();
		// The reward bar background; the lobby panel uses the same picture.
		m_spriteRewardBar.Texture = missionPanelElements.m_texMissionsPanelPics[(int)EMissionsPanelPic.RewardBar];
		m_spriteRewardBar.ResizeToTextureFixNoStretch();
		m_spriteRewardBar.Width = SpritePanelBackground.Width * (FixedPoint)0.9f;
		m_spriteRewardBar.Depth = nDepth + 4 /* depth */;

		m_textReward = World.Texts.Create();
		m_textReward.Font = commonElements.FontSmall;
		m_textReward.Depth = nDepth + 5 /* depth */;
		m_textReward.Value = SharedState.Texts.GetText("Reward");
		m_textReward.ResizeToFitTextFixNoStretch();
		// The label is first sized to its text, then its width is capped at 120 units so that a
		// long translation cannot overrun the bar.
		FixedPoint fMaxRewardWidth = (FixedPoint)120 * Stage.FixNoStretch;
		m_textReward.Width = MathFixed.Min(m_textReward.Width, fMaxRewardWidth);		
		m_textReward.Scale = Global.Consts.Campaign.MissionsPanel.RewardFontScale;
		m_textReward.Colour = Global.Consts.UI.FontColour.OrderGoldCurrency;

		GoldReward = new LabelWithPrice(World, commonElements.m_texCurrency[1], commonElements.FontSmall, 0, Global.Consts.UI.FontColour.OrderGoldCurrency,
											Global.Consts.Campaign.MissionsPanel.RewardFontScale, nDepth + 5);
		DiamondsReward = new LabelWithPrice(World, commonElements.m_texCurrency[0], commonElements.FontSmall, 0, Global.Consts.UI.FontColour.OrderDiamondsCurrency,
												Global.Consts.Campaign.MissionsPanel.RewardFontScale, nDepth + 5);
		// Evaluated once, in the constructor: the diamond label is hidden when the diamond reward
		// is zero or less.
		DiamondsReward.Visible = (SharedState.RewardDiamonds.Get() > 0);

		//Set panel pos
		VisiblePanelPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth / 2), (FixedPoint)270 * Stage.FixY);
	}

	public LabelWithPrice GoldReward { get; private set; }

	public LabelWithPrice DiamondsReward { get; private set; }

	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		// reward bar
		m_spriteRewardBar.CenterPos = CenterPos + new FixedVector2((FixedPoint)0 * Stage.FixNoStretch, (FixedPoint)90 * Stage.FixNoStretch);
		// The bar is offset 90 units on y from CenterPos. The reward label, gold value and diamond
		// value sit at x offsets of -115, 15 and 125 along it.
		m_textReward.CenterPos = m_spriteRewardBar.CenterPos + new FixedVector2((FixedPoint)(-115) * Stage.FixNoStretch, (FixedPoint)2 * Stage.FixNoStretch);
		GoldReward.CenterPos = m_spriteRewardBar.CenterPos + new FixedVector2((FixedPoint)15 * Stage.FixNoStretch, (FixedPoint)0 * Stage.FixNoStretch);
		DiamondsReward.CenterPos = m_spriteRewardBar.CenterPos + new FixedVector2((FixedPoint)125 * Stage.FixNoStretch, (FixedPoint)0 * Stage.FixNoStretch);
	}

	readonly Sprite2D m_spriteRewardBar;
	readonly Text m_textReward;
}
