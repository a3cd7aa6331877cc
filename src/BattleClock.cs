/// <summary>
/// Draws a day-time clock from three sprites stacked at depths 14, 15 and 16 around one centre:
/// current and next day-time indicators and a clock handle. Update should be called each frame with
/// the clock centre. It re-picks the indicator textures from the battle time, sets their alpha and
/// rotates both indicators by the day phase. The handle is only moved, never rotated.
/// </summary>
public class BattleClock {

	protected Battle m_battle;

	protected Sprite2D m_spriteCurrentIndicator;
	protected Sprite2D m_spriteNextIndicator;
	protected Sprite2D m_spriteClockHandle;

	public BattleClock(World world, Battle battle)  {
		m_battle = battle;

		m_spriteCurrentIndicator = world.Sprites.Create();
		m_spriteCurrentIndicator.Texture = GetCurrentIndicatorTexture(m_battle.BattleTime);
		m_spriteCurrentIndicator.ResizeToTextureFixNoStretch();
		m_spriteCurrentIndicator.Depth = 14;
		
		m_spriteNextIndicator = world.Sprites.Create();
		m_spriteNextIndicator.Texture = GetNextIndicatorTexture(m_battle.BattleTime);
		m_spriteNextIndicator.ResizeToTextureFixNoStretch();
		m_spriteNextIndicator.Depth = 15;
		
		m_spriteClockHandle = world.Sprites.Create();
		m_spriteClockHandle.Texture = m_battle.m_texAllGUIPics[3];
		m_spriteClockHandle.ResizeToTextureFixNoStretch();
		m_spriteClockHandle.Depth = 16;
	}

	protected FastTexture GetCurrentIndicatorTexture(BattleTime battleTime) {
		EDayTime currentDayTime = battleTime.CurrentDayTime;
		// When the phase is past half, the current day time is kept. Otherwise the code steps back
		// one EDayTime value and wraps Morning to Night.
		currentDayTime = (battleTime.DayTimePhase.Value > 0.5f) ? currentDayTime : ((currentDayTime == EDayTime.Morning) ? EDayTime.Night : currentDayTime - 1);
		
		return GetIndicatorTexture(currentDayTime);
	}
	
	protected FastTexture GetNextIndicatorTexture(BattleTime battleTime) {
		EDayTime currentDayTime = battleTime.CurrentDayTime;
		// The mirror of the current indicator: past half, it steps forward and wraps Night to
		// Morning. Otherwise it keeps the current day time.
		currentDayTime = (battleTime.DayTimePhase.Value > 0.5f) ? ((currentDayTime == EDayTime.Night) ? EDayTime.Morning : currentDayTime + 1) : currentDayTime;
		
		return GetIndicatorTexture(currentDayTime);
	}
	
	/// <summary>
	/// The texture comes from a fixed slot of the GUI pictures, whatever eDayTime is passed.
	/// </summary>
	protected FastTexture GetIndicatorTexture(EDayTime eDayTime) {
		int texIndex = 8;
		FastTexture texIcon = m_battle.m_texAllGUIPics[texIndex];
		return texIcon;
	}

	public void Update(FixedVector2 vCenterPos) {

		m_spriteCurrentIndicator.Texture = GetCurrentIndicatorTexture(m_battle.BattleTime);
		m_spriteCurrentIndicator.ResizeToTextureFixNoStretch();
		m_spriteNextIndicator.Texture = GetNextIndicatorTexture(m_battle.BattleTime);
		m_spriteNextIndicator.ResizeToTextureFixNoStretch();

		m_spriteCurrentIndicator.CenterPos = vCenterPos;
		m_spriteNextIndicator.CenterPos = vCenterPos;
		m_spriteClockHandle.CenterPos = vCenterPos;

		FixedPoint dayPhase = m_battle.BattleTime.DayTimePhase.Value;
		bool bMoreThanHalf = (dayPhase > 0.5f);
		// In both branches the current indicator is shown at full alpha and the next one is
		// hidden.
		if (bMoreThanHalf) {
			m_spriteCurrentIndicator.Alpha = 1f;
			m_spriteNextIndicator.Alpha = 0f;
		}
		else {
			m_spriteCurrentIndicator.Alpha = 1f;
			m_spriteNextIndicator.Alpha = 0f;
		}

		// The phase maps to a full turn with a quarter-pi lead. Phase 0 gives pi/4 radians and
		// phase 0.5 gives 1.25*pi.
		FixedPoint fRotation = (m_battle.BattleTime.GetDayPhase().Value + 0.125f) * MathFixed.PI * 2;
		m_spriteCurrentIndicator.Rotation = fRotation;
		m_spriteNextIndicator.Rotation = fRotation;
	}
}
