/// <summary>
/// Holds per-battle counters in BattleStatistics and the battle clock in BattleTime.
/// BattleStatistics is plain public fields with no logic. BattleTime.Update advances a Phase
/// through the current day time and steps to the next EDayTime when that phase wraps. It also rolls
/// counted day times into whole days and raises OnTimeOfDayChange. The other BattleTime methods
/// derive fractional days, seconds, a whole-day phase and proximity values from that same state.
/// </summary>
public class BattleStatistics
{
	public int 		MaxLvlWarriors					= 0;
	public int 		DestroyedEnemyBuildings			= 0;
	public int 		DestroyedBuildingsBeforeTimer	= 0;
	public int 		DestroyedPlayerBuildings		= 0;
	public int 		MaxLvlCottages					= 0;
	public int 		MaxLvlTemples					= 0;
	public int 		MaxLvlTowers					= 0;
	public int 		MaxLvlSlaughterhouses			= 0;
	public int 		MaxLvlSlaveCages				= 0;
	public int 		LeveledBuildings				= 0;  
	public int		BuiltPlayerBuildings			= 0;
	public int		LostUnits						= 0;
	public int      KilledEnemies					= 0;
	public int      KilledInSlaveCage				= 0;
	public int		CombatButtonClicks				= 0;
	public bool 	AnyEnemyBuildingsRemaining		= true;
	public bool 	PlayerWasHeavilyAttacked        = false;
	public int      RescuedSlaves                   = 0;
	public int      CapturedSlaves                  = 0;
	public int      HealedPoisonedUnits             = 0;
	public int      PoisonedEnemiesOnThisAttack     = 0;

	public FixedPoint TotalPlayerBuildingDamageToday		= 0;
	public FixedPoint TimeSinceLastTouch					= 0;

	public int		PurchasedMercenaries		= 0;
	public int		PurchasedKnights			= 0;
	public int		PurchasedPaladins			= 0;
	public int		PurchasedGoblins			= 0;
	public int		PurchasedOrcs				= 0;
	public int		PurchasedMutants			= 0;
	public int		PurchasedWarriors			= 0;
	public int		UpgradedCastle				= 0;
	public int 		UpgradedMainCamp        	= 0;
	public int		PurchasedCottages			= 0;
	public int		PurchasedTemples			= 0;
	public int		PurchasedGuardTowers		= 0;
	public int		PurchasedCannonTowers		= 0;
	public int		PurchasedButcheries			= 0;
	public int		PurchasedSlaveCages			= 0;
	public int		PurchasedScoutTowers		= 0;
	public int		PurchasedBuildings			= 0;
	public int		UsedSpells					= 0;
	public int		UsedEnchants				= 0;
	public int		RepairedBuildings			= 0;
	public int		DestroyedBuildingsWithTowers= 0;
	public int		Actions						= 0;
	public int		HitsShielded				= 0;
	public int		HealSpellsUsed				= 0;
	public int		BerserkSpellsUsed			= 0;
	public int		PatchUpEnchantUses			= 0;
	public int		ReanimatedWarriors			= 0;
	public int		TargetingUsed				= 0;
	public int		FearEnchantUsed				= 0;
}

public class BattleTime
{
	/// <summary>
	/// The current day time starts at a configured default, while DayTimesPassed starts at zero, so
	/// the two are not tied to each other.
	/// </summary>
	private	EDayTime										m_eCurrentDayTime			= Global.Consts.Battle.Time.DefaultDayTime;
	private TimeOfDayHandler 								m_timeOfDayEvent;
	private Phase											m_dayTimePhase				= new Phase();

	public int			  DaysInGame						{ get; set; }
	public bool			  FreezeTime						{ get; set; }
	public Phase		  DayTimePhase						{ get { return m_dayTimePhase; } set { m_dayTimePhase = value; } }

	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------

	public FixedPoint	GetTimeAsDayFloat()
	{
		// Gives days as a fraction. For example, DaysInGame 2, DayTimesPassed 1 and phase 0.5 with
		// 4 day times per day give 2 + 1.5/4 = 2.375.
		return DaysInGame + (DayTimesPassed + m_dayTimePhase.Value) / Global.Consts.Battle.Time.DayTimesPerDay;
	}
	
	// ------------------------------------------------------------------------

	public FixedPoint	GetTimeAsSecondsFloat()
	{
		// Converts fractional days into seconds via the number and duration of day times; for
		// example, 2.375 days become 2.375 × 4 × DayTimeDuration.
		return GetTimeAsDayFloat() * Global.Consts.Battle.Time.DayTimesPerDay * Global.Consts.Battle.Time.DayTimeDuration;
	}

	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------

	public event	TimeOfDayHandler	OnTimeOfDayChange
	{
		add		{ m_timeOfDayEvent  += value; }
		remove	{ m_timeOfDayEvent  -= value; }
	}
	
	// ------------------------------------------------------------------------

	public EDayTime CurrentDayTime
	{
		get	{ return m_eCurrentDayTime; }
		set	{ m_eCurrentDayTime = value; }
	}

	// ------------------------------------------------------------------------
	
	public int		DayTimesPassed	{ get; private set; }
	
	// ------------------------------------------------------------------------
	
	public EDayTime	DayTimeBefore (EDayTime eDayTime)
	{
		// Unknown maps to itself and Morning wraps to Night; every other value steps back by one.
		// Like NextDayTime, this treats Morning as the first value and Night as the last before
		// MAX.
		if (eDayTime == EDayTime.Unknown)
			return EDayTime.Unknown;
	
		if (eDayTime == EDayTime.Morning)
			return EDayTime.Night;
	
		EDayTime eResult = eDayTime - 1;
		return eResult;
	}
	
	// ------------------------------------------------------------------------
	
	public EDayTime NextDayTime()
	{
		// Stepping past the last day time reaches MAX, which wraps back to Morning.
		EDayTime eResult = m_eCurrentDayTime + 1;
		if (eResult == EDayTime.MAX)
			eResult = EDayTime.Morning;
	
		return eResult;
	}
	
	// ------------------------------------------------------------------------
	
	public Phase GetDayTimeProximity (EDayTime eDayTimeTarget)
	{
		// Measures how close the clock is to the start of eDayTimeTarget. During the preceding day
		// time the plain phase is returned, and during the target itself the inverted phase. Any
		// other day time yields a MIN phase.
		EDayTime eDayTimePrev = DayTimeBefore(eDayTimeTarget);
		
		if (m_eCurrentDayTime == eDayTimeTarget)
			return m_dayTimePhase.GetInvertedPhase();
		
		if (m_eCurrentDayTime == eDayTimePrev)
			return m_dayTimePhase;
	
		return new Phase(Phase.MIN);
	}

	// ------------------------------------------------------------------------
		
	public FixedPoint	GetMiddleOfDayTimeProximity (EDayTime eMiddleOfDayTime)
	{
		// Finds the middle of the given day time as a fraction of the day, counting Morning as 1:
		// value 2 with 4 day times gives (2 - 0.5)/4 = 0.375. The wrapped difference lies in
		// [-0.5, 0.5), so a day phase of 0.5 gives a difference of 0.125 and a proximity of 1 -
		// 0.5 = 0.5. The result is 1 at the middle, 0 a quarter day away and negative beyond.
		float fCurrentMidPos = (int)eMiddleOfDayTime - 0.5f; 
		FixedPoint fMiddleOfDay = fCurrentMidPos / Global.Consts.Battle.Time.DayTimesPerDay;
		FixedPoint fMiddleDiff = MathFixed.Repeat(GetDayPhase().Value - fMiddleOfDay + 0.5f, 1.0f) - 0.5f;
		FixedPoint fProximity = 1 - MathFixed.Abs(fMiddleDiff) * 4;
		return fProximity;
	}

	// ------------------------------------------------------------------------

	public Phase	GetDayPhase()
	{
		// Gives the position within the whole day. For example, day time value 3 at phase 0.5 with
		// 4 day times gives (2 + 0.5)/4 = 0.625.
		FixedPoint fPhase = (((int)m_eCurrentDayTime - 1) + m_dayTimePhase.Value) / Global.Consts.Battle.Time.DayTimesPerDay;
		return new Phase(fPhase);
	}

	// ------------------------------------------------------------------------

	public void Update(FixedPoint fDeltaTime)
	{
		if (FreezeTime) return;

		// IncrementCycled reports when the phase wraps past DayTimeDuration, and only then does
		// the day time advance.
		bool bDayTimeChanged = m_dayTimePhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Time.DayTimeDuration);
		if (bDayTimeChanged)
		{
			m_eCurrentDayTime = NextDayTime();

			// DayTimesPassed runs from 0 to DayTimesPerDay-1 and rolls over into DaysInGame.
			if (++DayTimesPassed == Global.Consts.Battle.Time.DayTimesPerDay)
			{
				DayTimesPassed = 0;
				DaysInGame += 1;
			}

			// Notify
			if (m_timeOfDayEvent != null)
				m_timeOfDayEvent(m_eCurrentDayTime);
		}
	}

	// ------------------------------------------------------------------------
}
