/*
 * Writes a countdown into a text element on each update. While time remains, it shows the
 * formatted time at full opacity. Once time is zero or negative, it shows zeros and pulses the
 * text's alpha, using a phase that is kept across calls.
 */
using System;

public class TimerTextUpdater
{
	private readonly Text m_textTimer;
	private readonly TimeFormat m_timeFormat;
	private readonly Phase m_flashPhase;

	public sealed class TimeFormat
	{
		/// <summary>
		/// Slot {0} is total hours (days folded in), {1} minutes and {2} seconds.
		/// </summary>
		public static readonly TimeFormat HoursMinutesSeconds = new TimeFormat("{0:00}:{1:00}:{2:00}");
		/// <summary>
		/// Slot {0} is left out, so whole hours are dropped: 1 h 5 m 3 s shows as 05:03.
		/// </summary>
		public static readonly TimeFormat MinutesSeconds = new TimeFormat("{1:00}:{2:00}");

		private readonly string m_format;

		private TimeFormat(string format)
		{
			m_format = format;
		}

		public string TimeSpanToString(TimeSpan timeSpan)
		{
			// Days are folded into hours so nothing wraps: 1 day 2 h 3 m 4 s gives 26:03:04 with
			// HoursMinutesSeconds.
			return String.Format(m_format, new object[] {timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds});
		}
	}

	public TimerTextUpdater(Text textTimer, TimeFormat timeFormat)
	{
		m_textTimer = textTimer;
		m_timeFormat = timeFormat;
		m_flashPhase = new Phase();
	}

	public void Update(TimeSpan timeLeft, FixedPoint fDeltaTime)
	{
		if (timeLeft.TotalMilliseconds > 0f)
		{
			m_textTimer.Value = m_timeFormat.TimeSpanToString(timeLeft);
			// Restores full opacity in case an earlier call left the text partway through a blink.
			m_textTimer.Alpha = 1;
		}
		else
		{
			m_textTimer.Value = m_timeFormat.TimeSpanToString(TimeSpan.Zero);
			BlinkTimer(fDeltaTime);
		}
	}

	private void BlinkTimer(FixedPoint fDeltaTime)
	{
		m_flashPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Resources.MaxLimit.FlashDuration);
		// The sine of the phase times PI weights the lerp: a phase of 0.5 gives alpha 1, and a
		// phase of 0 gives FlashMinAlpha.
		FixedPoint fSinAlpha = MathFixed.Sin(m_flashPhase.Value * MathFixed.PI);
		m_textTimer.Alpha = MathFixed.Lerp(Global.Consts.Battle.Resources.MaxLimit.FlashMinAlpha, 1f, fSinAlpha);
	}
}
