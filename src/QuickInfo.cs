using System.Collections.Generic;

/// <summary>
/// Corner notification stack for unlocked achievements; each new message pushes the older ones up
/// by one slot, and expired messages are destroyed from the oldest end.
/// </summary>
public class QuickInfo
{
	protected World m_world;
	protected AchievementsElements m_achievementsElements;
	protected string m_strAchievementUnlocked;
	protected AngelFont m_font;
	protected int m_nDepth;

	// Must be a LinkedList because dead messages are removed from the beginning
	protected LinkedList<QuickInfoMessage> m_allMessages = new LinkedList<QuickInfoMessage>();

	public QuickInfo(World world, AchievementsElements achievementsElements, string strAchievementUnlocked, AngelFont font, int nDepth)
	{
		m_world = world;
		m_font = font;
		m_achievementsElements = achievementsElements;
		m_strAchievementUnlocked = strAchievementUnlocked;
		m_nDepth = nDepth;
	}

	protected const int MESSAGE_HEIGHT = 35;
	/// <summary>
	/// Moves every live message one slot up, scaled the same way as the icon sizes, so new messages
	/// never overlap older ones.
	/// </summary>
	protected void PushAllMessagesUp()
	{
		FixedPoint fDistance = (FixedPoint)MESSAGE_HEIGHT * Stage.FixNoStretch;
		foreach (QuickInfoMessage message in m_allMessages)
		{
			message.PushUp(fDistance);
		}
	}

	protected const int INITIAL_X = 50;
	protected const int SHIFTED_CORNER_Y = 140;
	protected void CreateNewAchievementMessage(Achievement achievement)
	{
		// New messages always start in the same lower-left slot; older ones have already been
		// pushed up by the time this runs.
		FixedVector2 vInitialPos = new FixedVector2((FixedPoint)INITIAL_X * Stage.FixX, (FixedPoint)Stage.ScreenHeight - (FixedPoint)SHIFTED_CORNER_Y * Stage.FixNoStretch);
		int nGroupIndex = achievement.GetGroupIndex();
		// The group index must be a valid index into m_texGroups, or this throws.
		FastTexture texIcon = m_achievementsElements.m_texGroups[nGroupIndex];
		FastTexture texFlag = m_achievementsElements.m_texFlag;
		string strMessage = m_strAchievementUnlocked + ": " + achievement.Name;

		QuickInfoMessage message = new QuickInfoMessage(m_world, texIcon, texFlag, m_font, strMessage, vInitialPos, m_nDepth);
		m_allMessages.AddLast(message);
	}

	public void ShowAchievement(Achievement achievement)
	{
		// Push first so the message created next is not itself moved and stays in the starting
		// slot.
		PushAllMessagesUp();
		CreateNewAchievementMessage(achievement);
	}

	protected void RemoveDeadMessages()
	{
		// Stops at the first live message; this is enough because messages are added in order and
		// each lives a fixed time, so older ones die first.
		while (m_allMessages.Count > 0 && m_allMessages.First.Value.Dead())
		{
			// Sprites and texts belong to the world and must be destroyed explicitly; removing the
			// message from the list alone leaves them on screen.
			m_allMessages.First.Value.DestroyImages();
			m_allMessages.RemoveFirst();
		}
	}

	public void Update(FixedPoint fDeltaTime)
	{
		foreach (var message in m_allMessages)
		{
			message.Update(fDeltaTime);
		}
		// Runs after all updates so messages that reached the end of their dying phase this frame
		// are gone before the next draw.
		RemoveDeadMessages();
	}

	/// <summary>
	/// One notice made of an icon, a flag behind it and a text; it owns these images until
	/// DestroyImages.
	/// </summary>
	protected class QuickInfoMessage
	{
		protected World m_world;
		protected Sprite2D m_spriteIcon; // Must be Sprite2D because it extensively deals with sprite internal stuff
		protected Sprite2D m_spriteFlag; // Must be Sprite2D because it extensively deals with sprite internal stuff
		protected Text m_textMessage;

		// These ones have FixedPoint because m_fPosX and m_fDestPosY must be FixedPoint and
		// m_fLastPosY gets lerped with these ones
		protected FixedPoint m_fPosX;
		protected FixedPoint m_fLastPosY;
		protected FixedPoint m_fDestPosY;

		protected BasicInterpolator m_iconAlphaInterpolator;
		protected readonly FixedPoint NORMAL_ICON_SCALE = (FixedPoint)0.6f;
		protected BasicInterpolator m_iconScaleInterpolator;
		protected BasicInterpolator m_flagAlphaInterpolator;
		protected BasicInterpolator m_flagWidthInterpolator;
		protected FixedPoint m_fDefaultFlagWidth;
		protected FixedPoint m_fDefaultTextWidth;

		// These ones have FixedPoint because m_spriteImage.CenterPos and m_textMessage.CenterPos
		// are FixedVector2, which have FixedPoint members
		protected FixedVector2 m_vIconOffset;
		protected FixedVector2 m_vFlagOffset;
		protected FixedVector2 m_vTextOffset;
		
		protected Phase m_phaseMovement = new Phase();
		protected Phase m_phaseLiving = new Phase();
		protected Phase m_phaseDying = new Phase();
		protected Phase m_phaseShowUp = new Phase();

		/// <summary>
		/// Each push lowers this by one; at zero the message stops moving, skips its living phase
		/// and fades out together with the movement.
		/// </summary>
		protected int m_nPushLimit = 10;

		public QuickInfoMessage(World world, FastTexture texIcon, FastTexture texFlag, AngelFont font, string strText, FixedVector2 vInitialPos, int nDepth)
		{
			m_world = world;

			// Animate icon: scale
			// The FixedPoint objects must be given its constructor value because of a
			// Unity bug on Android
			m_iconScaleInterpolator = new BasicInterpolator(NORMAL_ICON_SCALE * (FixedPoint)0.5f);
			m_iconScaleInterpolator.AddInterpolation((FixedPoint)0.3f, NORMAL_ICON_SCALE * (FixedPoint)1.05f, (FixedPoint)1.5f);
			m_iconScaleInterpolator.AddInterpolation((FixedPoint)0.4f, NORMAL_ICON_SCALE * (FixedPoint)0.9f, (FixedPoint)(-0.5f));
			m_iconScaleInterpolator.AddInterpolation((FixedPoint)0.5f, NORMAL_ICON_SCALE * (FixedPoint)1f, (FixedPoint)2f);
			m_iconScaleInterpolator.AddInterpolation((FixedPoint)1f, NORMAL_ICON_SCALE * (FixedPoint)1f, (FixedPoint)0);

			// Animate icon: alpha
			// The FixedPoint objects must be given its constructor value because of a
			// Unity bug on Android
			m_iconAlphaInterpolator = new BasicInterpolator((FixedPoint)0.25f);
			m_iconAlphaInterpolator.AddInterpolation((FixedPoint)0.3f, (FixedPoint)1, (FixedPoint)1.5f);
			m_iconAlphaInterpolator.AddInterpolation((FixedPoint)1f, (FixedPoint)1, (FixedPoint)0);

			// Animate flag: alpha
			// The FixedPoint objects must be given its constructor value because of a
			// Unity bug on Android
			m_flagAlphaInterpolator = new BasicInterpolator((FixedPoint)0);
			// Flag and text stay invisible until the icon has mostly popped in, then fade in
			// between 0.4 and 0.7 of the phase.
			m_flagAlphaInterpolator.AddInterpolation((FixedPoint)0.4f, (FixedPoint)0, (FixedPoint)0);
			m_flagAlphaInterpolator.AddInterpolation((FixedPoint)0.7f, (FixedPoint)1, (FixedPoint)0.5f);
			m_flagAlphaInterpolator.AddInterpolation((FixedPoint)1f, (FixedPoint)1, (FixedPoint)0);

			// Animate flag: width
			// The FixedPoint objects must be given its constructor value because of a
			// Unity bug on Android
			m_flagWidthInterpolator = new BasicInterpolator((FixedPoint)0);
			// The width factor multiplies the flag width and the flag and text offsets, so the
			// flag unrolls from the icon towards the right.
			m_flagWidthInterpolator.AddInterpolation((FixedPoint)0.4f, (FixedPoint)0f, (FixedPoint)0);
			m_flagWidthInterpolator.AddInterpolation((FixedPoint)0.5f, (FixedPoint)1.05f, (FixedPoint)1.5f);
			m_flagWidthInterpolator.AddInterpolation((FixedPoint)0.7f, (FixedPoint)0.97f, (FixedPoint)(-1));
			m_flagWidthInterpolator.AddInterpolation((FixedPoint)1f, (FixedPoint)1f, (FixedPoint)0.5f);

			// Create icon
			m_spriteIcon = world.Sprites.Create();
			m_spriteIcon.Texture = texIcon;
			m_spriteIcon.ResizeToTextureFixNoStretch();
			m_spriteIcon.Depth = nDepth + 1;
			m_spriteIcon.Scale = NORMAL_ICON_SCALE;

			// Compute positions
			m_vIconOffset = new FixedVector2((FixedPoint)0, (FixedPoint)0);

			// Create flag
			m_spriteFlag = world.Sprites.Create();
			m_spriteFlag.Texture = texFlag;
			m_spriteFlag.ResizeToTextureFixNoStretch();
			m_spriteFlag.Width *= (FixedPoint)1.4468504f; // Must be approximately the same width than icon, not because it looks prettier, but mostly because the animation looks uneven since the widths are scaled relative to the initial width
			m_fDefaultFlagWidth = m_spriteFlag.Width;
			m_spriteFlag.Depth = nDepth;
			m_spriteFlag.Scale = (FixedPoint)0.6f;

			// Compute positions
			m_vFlagOffset = m_vIconOffset + new FixedVector2(m_spriteFlag.Width * m_spriteFlag.Scale * (FixedPoint)0.5f, (FixedPoint)0);

			// Create text
			m_textMessage = world.Texts.Create();
			m_textMessage.Font = font;
			m_textMessage.Value = strText;
			m_textMessage.ResizeToFitTextFixNoStretch();
			m_fDefaultTextWidth = m_textMessage.Width;
			m_textMessage.Depth = nDepth + 1;
			m_textMessage.Scale = (FixedPoint)0.5f;

			// Compute positions
			m_vTextOffset = new FixedVector2(m_spriteIcon.Width * m_spriteIcon.Scale * (FixedPoint)0.7f + m_textMessage.Width * m_textMessage.Scale * (FixedPoint)0.5f, (FixedPoint)8 * m_textMessage.Scale * Stage.FixNoStretch);

			// Animate position
			m_fPosX = vInitialPos.x;
			m_fLastPosY = vInitialPos.y;
			m_fDestPosY = vInitialPos.y;
			// Starting at MAX means no movement animation until the first push.
			m_phaseMovement.Value = Phase.MAX;

			// Update
			Update((FixedPoint)0f);
		}

		public bool Dead()
		{
			return m_phaseDying.IsAtMax();
		}

		public void DestroyImages()
		{
			m_world.Sprites.Destroy(m_spriteIcon);
			m_spriteIcon = null;
			m_world.Sprites.Destroy(m_spriteFlag);
			m_spriteFlag = null;
			m_world.Texts.Destroy(m_textMessage);
			m_textMessage = null;
		}

		protected void UpdatePos(FixedPoint fDeltaTime)
		{
			// Must be FixedPoint because it will be used to perform operations on FixedVector2's
			FixedPoint fCurrentPosY;
			FixedPoint fPhaseValue = (FixedPoint)1;
			FixedVector2 vCurrentMessagePos = new FixedVector2(m_fPosX, m_fDestPosY);

			// Check whether animation phase of message position has finished
			if (!m_phaseMovement.IsAtMax())
			{
				// Animate messages going up.
				// The FixedPoint objects must be given its constructor value because of a
				// Unity bug on Android
				FixedPoint fPhaseDeltaTime = (FixedPoint)0.15f;
				m_phaseMovement.Increment(fDeltaTime, fPhaseDeltaTime);

				// Compute y pos
				fPhaseValue = (FixedPoint)1 - m_phaseMovement.InvValue * m_phaseMovement.InvValue;
				fCurrentPosY = MathFixed.Lerp(m_fLastPosY, m_fDestPosY, fPhaseValue);

				// Update message center pos
				vCurrentMessagePos = new FixedVector2(m_fPosX, fCurrentPosY);
			}

			// Update message widths
			FixedPoint fFlagWidth = m_flagWidthInterpolator.GetValue(m_phaseShowUp);
			// Once movement is over, the destination Y is used directly.
			m_spriteIcon.CenterPos = vCurrentMessagePos + m_vIconOffset;
			m_spriteFlag.CenterPos = vCurrentMessagePos + new FixedVector2(m_vFlagOffset.x * fFlagWidth, m_vFlagOffset.y);
			m_spriteFlag.Width = m_fDefaultFlagWidth * fFlagWidth;
			m_textMessage.CenterPos = vCurrentMessagePos + new FixedVector2(m_vTextOffset.x * fFlagWidth, m_vTextOffset.y);
			m_textMessage.Width = m_fDefaultTextWidth * fFlagWidth;
		}

		protected void UpdateLife(FixedPoint fDeltaTime)
		{
			// Animate show up
			// The FixedPoint objects must be given its constructor value because of a
			// Unity bug on Android
			m_phaseShowUp.Increment(fDeltaTime, (FixedPoint)1f);

			// Animate living
			// The FixedPoint objects must be given its constructor value because of a
			// Unity bug on Android
			m_phaseLiving.Increment(fDeltaTime, (FixedPoint)5f);
			if (m_phaseLiving.IsAtMax())
			{
				// Animate dying
				// Speed-up constant, must be FixedPoint because it will be added (through Increment) to a FixedPoint constant
				m_phaseDying.Increment(fDeltaTime, (FixedPoint)1.25f);
			}
		}

		protected void UpdateEntities(FixedPoint fDeltaTime)
		{
			// Get show up phase values
			FixedPoint fFullPhaseValue = m_flagAlphaInterpolator.GetValue(m_phaseShowUp);
			// Dying fades everything from the show-up alpha down to zero.
			FixedPoint fFlagAlpha = fFullPhaseValue * m_phaseDying.InvValue;
			fFullPhaseValue = m_iconAlphaInterpolator.GetValue(m_phaseShowUp);
			FixedPoint fIconAlpha = fFullPhaseValue * m_phaseDying.InvValue;

			if (m_nPushLimit == 0)
			{
				// When movement has finished too, make sure entities are totally gone
				fFlagAlpha *= m_phaseMovement.Value;
				fIconAlpha *= m_phaseMovement.Value;
			}

			// Update message entities
			m_spriteIcon.Alpha = fIconAlpha;
			m_spriteIcon.Scale = m_iconScaleInterpolator.GetValue(m_phaseShowUp);
			m_spriteFlag.Alpha = fFlagAlpha;
			m_textMessage.Alpha = fFlagAlpha;
		}

		public void PushUp(FixedPoint fDistance)
		{
			// Check there may be still other images over
			if (m_nPushLimit == 0)
			{
				return;
			}

			// Perform push
			m_fDestPosY -= fDistance;
			// The move starts from where the message currently is, so a push during an unfinished
			// move continues smoothly.
			m_fLastPosY = m_textMessage.CenterPos.y - m_vTextOffset.y;
			m_phaseMovement.Value = Phase.MIN;

			// Check for last push
			if ((--m_nPushLimit) == 0)
			{
				// Dehability living phase
				m_phaseLiving.Value = Phase.MAX;
			}
		}

		public void Update(FixedPoint fDeltaTime)
		{
			UpdateLife(fDeltaTime);
			UpdatePos(fDeltaTime);
			UpdateEntities(fDeltaTime);
		}
	}
}
