/// <summary>
/// Builds and positions one achievement row inside an achievements panel: a background rectangle, a
/// state icon, the name (with a reward amount, currency icon and closing bracket while not
/// completed), an optional progress percentage and the task text wrapped into an InfoText. Init
/// creates every element from the world's pools and precomputes each one's offset from the panel
/// centre. Update then places each element at the panel's current centre plus its stored offset, so
/// the row follows the panel as it moves. CleanUp returns the elements to the pools. Init calls
/// CleanUp first, so re-initialising an instance frees what the previous Init created.
/// </summary>
public class AchievementInfo {
	
	private Game m_game;

	private World m_world;
	private Panel m_panel;
	
	private Sprite2D m_spriteAcheivementIcon;
	private Text m_textName;

	private bool m_bShowReward;
	private Sprite2D m_spriteRewardIcon;
	private Text m_textNameSufix;
	
	private Text m_textProgress;

	private InfoText m_taskInfo;
	
	private Rectangle2D m_rect;
	
	private FixedVector2 m_vIconOffset;
	private FixedVector2 m_vProgressOffset;
	private FixedVector2 m_vNameOffset;
	private FixedVector2 m_vRewardIconOffset;
	private FixedVector2 m_vNameSufixOffset;
	private FixedVector2 m_vTaskOffset;
	private FixedVector2 m_vRectOffset;

	public AchievementInfo() {}
	
	public void Init(Game game, AchievementsPanel panel, Achievement achievement, FixedVector2 vOffsetFromPanelCenter, FixedPoint fWidth, FixedPoint fHeight, int nDepth) {

		m_game = game;

		// m_world must be set before CleanUp runs, because CleanUp destroys elements through it.
		m_world = game.World;
		m_panel = panel;

		CleanUp();

		// PREPARE RECTANGLE FOR ACHIVEMENT %
		
		m_rect = m_world.Rectangles.Create();
		m_rect.Width = fWidth;
		m_rect.Height = fHeight;
		m_rect.Depth = nDepth;
		m_rect.Colour = new UnityEngine.Color(0.1f, 0.1f, 0.7f);
		// Alpha 0 makes the rectangle invisible; it still carries size and depth and is positioned
		// by Update.
		m_rect.Alpha = 0f;
		
		m_vRectOffset = vOffsetFromPanelCenter;

		// PREPARE ACHIEVEMENT ICON
		
		FixedPoint fNameFontSize = 0.8f;

		// Rows that are not completed are drawn at half alpha; only the completed branch raises it
		// to 1.
		FixedPoint fCompletedAlpha = 0.5f;
		FixedPoint fAcheivementIconAlpha = fCompletedAlpha;
		m_bShowReward = true;	// default
		m_spriteAcheivementIcon = m_world.Sprites.Create();
		int nGroupIndex = achievement.GetGroupIndex();
		// Three icon states. Completed shows the group texture at full alpha and hides the reward.
		// Progress above zero shows the progress texture plus a percentage text. Otherwise the
		// empty texture is shown.
		if (achievement.IsCompleted()) {
			m_spriteAcheivementIcon.Texture = panel.AchievementsElements.m_texGroups[nGroupIndex];
			fAcheivementIconAlpha = 1.0f;
			m_bShowReward = false;
		}
		else if (achievement.Progress > 0) {
			m_spriteAcheivementIcon.Texture = panel.AchievementsElements.m_texProgress;
			m_textProgress = m_world.Texts.Create();
			m_textProgress.Font = panel.CommonElements.FontSmall;
			m_textProgress.Colour = (m_game.SharedState.Side != ESide.Order)?Global.Consts.UI.FontColour.ChaosMenuInfoTextColour:Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
			// The value is clamped to at least 1, so any started achievement reads 1% or more. For
			// example, 0.3% rounds to 0 and is shown as 1%.
			int nProgressPercents = System.Math.Max(1, MathFixed.RoundToInt(achievement.GetPercents()));
			m_textProgress.Value = nProgressPercents + "%";
			m_textProgress.ResizeToFitTextFixNoStretch();
			m_textProgress.Depth = nDepth + 2;
			m_textProgress.Scale = 0.55f;
			m_textProgress.Alpha = fAcheivementIconAlpha;
		}
		else {
			m_spriteAcheivementIcon.Texture = panel.AchievementsElements.m_texEmpty;
		}
		m_spriteAcheivementIcon.ResizeToTextureFixNoStretch();
		m_spriteAcheivementIcon.Depth = nDepth + 1;
		m_spriteAcheivementIcon.Scale = 0.8f;
		m_spriteAcheivementIcon.Alpha = fAcheivementIconAlpha;
		
		// This aligns the icon's left edge with the row's left edge. With fWidth 400 and a scaled
		// icon width of 80, the x offset is 0.5*(80-400) = -160, so the icon spans -200..-120.
		m_vIconOffset = vOffsetFromPanelCenter + new FixedVector2(0.5f * (m_spriteAcheivementIcon.Width * m_spriteAcheivementIcon.Scale - fWidth), 0f);
		m_vProgressOffset = m_vIconOffset + new FixedVector2(0f, 3 * Stage.FixY);
		
		// PREPARE ACHIEVEMENT NAME
		
		FixedPoint fNameOffsetLeftFromIconFactor = 1.15f;

		// Despite the name, this is the width of the left column taken by the icon plus a 15% gap;
		// 80*1.15 = 92 in the example above.
		FixedPoint fNameWidth = m_spriteAcheivementIcon.Width * m_spriteAcheivementIcon.Scale * fNameOffsetLeftFromIconFactor;
		FixedPoint fIconRightWidth = fWidth - fNameWidth;

		// This is the x where the text column starts: -200+92 = -108 in the example. The task text
		// gets the remaining 400-92 = 308 as its width.
		FixedVector2 vOffsetFromParent0 = vOffsetFromPanelCenter + new FixedVector2(-0.5f * fWidth + fNameWidth, 0f);

		FixedPoint fNameHeightFactor = 0.5f;
		// The text column is split in half. The name uses one half and the task text uses the
		// other half (fIconRightHeight).
		FixedPoint fNameHeight = fNameHeightFactor * fHeight;

		FixedPoint fIconRightHeight = fHeight - fNameHeight;
		
		m_textName = m_world.Texts.Create();
		m_textName.Font = panel.CommonElements.FontSmall;
		m_textName.Colour = (m_game.SharedState.Side != ESide.Order)?Global.Consts.UI.FontColour.ChaosMenuInfoTextColour:Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
		m_textName.Value = achievement.Name;
		m_textName.ResizeToFitTextFixNoStretch();
		m_textName.Depth = nDepth + 1;
		m_textName.Scale = fNameFontSize;
		m_textName.Alpha = fAcheivementIconAlpha;

		FixedPoint fNameSufixRewardIconOffset = 0f;
		FixedPoint fNameSufixStrideOffset = 0f;
		if (m_bShowReward) {
			
			Achievement.Reward reward = achievement.GetReward();
			// The name is resized again with the reward text appended. The offsets below read this
			// final width, so the resize has to happen before them.
			m_textName.Value = achievement.Name + " (+" + reward.Amount;
			m_textName.ResizeToFitTextFixNoStretch();
			ECurrencyPic eCurrency = (reward.Currency == ECurrency.Diamonds)?ECurrencyPic.DiamondEnabled:ECurrencyPic.GoldEnabled;
			FastTexture texReward = panel.CommonElements.m_texCurrency[(int)eCurrency];
			m_spriteRewardIcon = m_world.Sprites.Create();
			m_spriteRewardIcon.Texture = texReward;
			m_spriteRewardIcon.ResizeToTextureFixNoStretch();
			// The currency icon is scaled relative to the name font size, so it stays proportional
			// if fNameFontSize changes.
			m_spriteRewardIcon.Scale = 0.45f * fNameFontSize;
			m_spriteRewardIcon.Depth = nDepth + 1;
			m_spriteRewardIcon.Alpha = fAcheivementIconAlpha;
			
			m_textNameSufix = m_world.Texts.Create();
			m_textNameSufix.Font = panel.CommonElements.FontSmall;
			m_textNameSufix.Colour = (m_game.SharedState.Side != ESide.Order)?Global.Consts.UI.FontColour.ChaosMenuInfoTextColour:Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
			m_textNameSufix.Value = ")";
			m_textNameSufix.ResizeToFitTextFixNoStretch();
			m_textNameSufix.Depth = nDepth + 1;
			m_textNameSufix.Scale = fNameFontSize;
			m_textNameSufix.Alpha = fAcheivementIconAlpha;
		}
		
		// PREPARE TASK INFO
		
		m_taskInfo = new InfoText(m_world, panel.CommonElements.FontSmall, 0.5f, nDepth + 1, EHorizontalAlignment.Left);
		m_taskInfo.SetText(FixedVector2.zero, new FixedVector2(fIconRightWidth, fIconRightHeight), achievement.Task);
		m_taskInfo.SetColour(m_textName.Colour);
		m_taskInfo.RowSpacingMult = 0.66f;
		m_taskInfo.SetAlpha(fAcheivementIconAlpha);
		
		// Precalc ach name and reward left-top in order to format two rows elements accordingly
		m_vNameOffset = vOffsetFromParent0 + new FixedVector2(m_textName.Width * m_textName.Scale * 0.5f, 0.5f * (fNameHeight - fHeight) + 4 * Stage.FixY);
		if (m_bShowReward) {
			// The currency icon is centred just past the name's right edge, at half the name width
			// plus half the icon width, and lowered by 5*FixNoStretch. The stride offset is zero
			// here and only adds an extra gap if changed.
			m_vRewardIconOffset = m_vNameOffset + new FixedVector2((m_textName.Width * m_textName.Scale + m_spriteRewardIcon.Width * m_spriteRewardIcon.Scale) * 0.5f + fNameSufixStrideOffset, 0f - 5f * Stage.FixNoStretch);
			// The ')' suffix follows the icon. It is placed at half the name width plus half its
			// own width, plus the full icon width.
			m_vNameSufixOffset = m_vNameOffset + new FixedVector2((m_textName.Width * m_textName.Scale + m_textNameSufix.Width * m_textNameSufix.Scale) * 0.5f + m_spriteRewardIcon.Width * m_spriteRewardIcon.Scale + fNameSufixRewardIconOffset, 0f);
		}
			
		// The task block is centred in the other half of the text column, +25 for a height of 100,
		// and shifted by 1*FixY.
		m_vTaskOffset = vOffsetFromParent0 + new FixedVector2(0f, 0.5f * (fHeight - fIconRightHeight) + 1 * Stage.FixY);
		
		// When the task fits on one row, the name group moves 3*FixY together. The reward icon and
		// suffix keep their places relative to the name.
		if (m_taskInfo.RowCount == 1) {
			FixedVector2 offsetBy = new FixedVector2(0, 3 * Stage.FixY);
			// Two-row positioning adjust for one-row elems:
			m_vNameOffset = m_vNameOffset + offsetBy;
			if (m_bShowReward) {
			    m_vRewardIconOffset = m_vRewardIconOffset + offsetBy;
			    m_vNameSufixOffset = m_vNameSufixOffset + offsetBy;
			}
			
		}
	}
	
	/// <summary>
	/// Every element is null-checked and nulled after destruction. This lets the method run on a
	/// fresh instance, as Init does, and run more than once.
	/// </summary>
	public void CleanUp() {
		// Rectangle
		if (m_rect != null) {
			m_world.Rectangles.Destroy(m_rect);
			m_rect = null;
		}
		
		// Acheivement Icon
		if (m_spriteAcheivementIcon != null) {
			m_world.Sprites.Destroy(m_spriteAcheivementIcon);
			m_spriteAcheivementIcon = null;
		}
		if (m_textName != null) {
			m_world.Texts.Destroy(m_textName);
			m_textName = null;
		}
		
		// Achievement Reward icon
		if (m_spriteRewardIcon != null) {
			m_world.Sprites.Destroy(m_spriteRewardIcon);
			m_spriteRewardIcon = null;
		}
		if (m_textNameSufix != null) {
			m_world.Texts.Destroy(m_textNameSufix);
			m_textNameSufix = null;
		}

		// Achievement Progress
		if (m_textProgress != null) {
			m_world.Texts.Destroy(m_textProgress);
			m_textProgress = null;
		}

		// Acheivement Task
		if (m_taskInfo != null) {
			m_taskInfo.DestroyInfo();
			m_taskInfo = null;
		}
	}
	
	/// <summary>
	/// Init must have run first: the rectangle, icon, name and task are dereferenced without
	/// checks.
	/// </summary>
	public void Update() {

		// RECTANGLE
		m_rect.CenterPos = m_panel.CenterPos + m_vRectOffset;

		// ICON
		m_spriteAcheivementIcon.CenterPos = m_panel.CenterPos + m_vIconOffset;
		// The progress text exists only in the in-progress state.
		if (m_textProgress != null) {
			m_textProgress.CenterPos = m_panel.CenterPos + m_vProgressOffset;
		}

		// Reward icon
		if (m_bShowReward) {
			m_spriteRewardIcon.CenterPos = m_panel.CenterPos + m_vRewardIconOffset;
			m_textNameSufix.CenterPos = m_panel.CenterPos + m_vNameSufixOffset;
		}

		// ACHEIVEMENT NAME
		m_textName.CenterPos = m_panel.CenterPos + m_vNameOffset;   // To prevent clipping on left

		// TASK INFO
		m_taskInfo.CenterPos = m_panel.CenterPos + m_vTaskOffset;
	}
}
