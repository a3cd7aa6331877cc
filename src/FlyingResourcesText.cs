/*
 * Shows a short-lived piece of floating text, optionally with a resource icon beside it, that
 * rises from a world position, bounces in scale, fades out and then queues itself for removal. A
 * setup method creates the text (and, in Setup, the icon) in the world and places it. Update then
 * drives the animation from a Phase, and UpdatePosition projects the current point to screen each
 * frame. When the phase reaches its maximum, the object adds itself to the shared
 * OldFlyingResourcesTextList for its owner to reclaim.
 */
using System.Collections.Generic;


public class FlyingResourcesText
{
	protected Battle m_battle;
	protected World m_world;
	/// <summary>
	/// Animation progress; Update returns early once it is at maximum.
	/// </summary>
	protected Phase m_phase = new Phase();
	protected List<object> m_oldFlyingResourcesTextList;
	protected FixedVector3 m_vPositionFrom;
	protected FixedVector3 m_vPositionTo;
	protected Text m_text;
	protected Sprite2D m_resourceIcon;
	protected int m_nDepth;
	/// <summary>
	/// Peak text scale; Update multiplies it by the squared bounce factor each frame, so this
	/// replaces any Scale a setup method assigns.
	/// </summary>
	protected FixedPoint m_nTextScaleMax = 1;

	public FlyingResourcesText()
	{ }

	public Battle Battle
	{
		get { return m_battle; }
		set { m_battle = value; }
	}

	public World World
	{
		get { return m_world; }
		set { m_world = value; }
	}
	
	public List<object> OldFlyingResourcesTextList
	{
		get { return m_oldFlyingResourcesTextList; }
		set { m_oldFlyingResourcesTextList = value; }
	}

	public int Depth
	{
		get { return m_nDepth; }
		set { m_nDepth = value; }
	}

	/// <summary>
	/// Battle, World and Depth must be set first, since they are read here and Depth is copied onto
	/// the created text.
	/// </summary>
	public void SetupPositveTextFlyUp(FixedVector3 vPosition, string strText)
	{
		m_phase.Value = Phase.MIN;

		m_vPositionFrom = vPosition;
		m_vPositionTo = vPosition + new FixedVector3(0, 0, Global.Consts.UI.FlyingResourcesText.FlyHeight);

		m_nTextScaleMax = 0.50f;

		m_text = m_world.Texts.Create();
		m_text.Font = m_battle.CommonElements.FontSmall;
		m_text.Value = strText;
		m_text.ResizeToFitTextFixNoStretch();
		m_text.Depth = m_nDepth;
		// Only the Order side gets the Order colour; every other side gets the Chaos one.
		m_text.Colour = (m_battle.Game.SharedState.Side != ESide.Order) ? Global.Consts.UI.FontColour.LevelUpChaos : Global.Consts.UI.FontColour.LevelUpOrder;
		m_resourceIcon = null;
		UpdatePosition();
	}

	public void SetupDamage(FixedVector3 vPosition, int nQuantity)
	{
		m_phase.Value = Phase.MIN;

		m_vPositionFrom = vPosition;
		m_vPositionTo = vPosition + new FixedVector3(0, 0, Global.Consts.UI.FlyingResourcesText.FlyHeight);

		string strTextForDamage = nQuantity.ToString();
		// Zero stays unsigned as "0"; any other value is prefixed "-" on the Order side and "+"
		// otherwise.
		if (nQuantity != 0)
		{
			if (m_battle.Game.SharedState.Side == ESide.Order)
			{
				strTextForDamage = "-" + strTextForDamage;
			}
			else
			{
				strTextForDamage = "+" + strTextForDamage;
			}
		}
		m_nTextScaleMax = 0.460f * 1.25f;

		m_text = m_world.Texts.Create();
		m_text.Font = m_battle.CommonElements.FontResources;
		m_text.Value = strTextForDamage;
		m_text.ResizeToFitTextFixNoStretch();
		m_text.Scale = 0.575f * 1.25f;
		m_text.Depth = m_nDepth;
		m_text.Colour = Global.Consts.UI.FontColour.RageRes;
		m_resourceIcon = null;
		UpdatePosition();

	}

	/// <summary>
	/// Reuses SetupDamage for placement and text creation, then overrides colour, scale and value.
	/// </summary>
	public void Setup(FixedVector3 vPosition, EBattleResource eResource, int nQuantity)
	{
		SetupDamage(vPosition, nQuantity);

		m_text.Colour = (m_battle.Game.SharedState.Side != ESide.Order) ? Global.Consts.UI.FontColour.DefaultChaos : Global.Consts.UI.FontColour.DefaultOrder;
		m_text.Scale = 0.575f * 1.25f;
		// Positive values gain "+", so 5 gives "+5", while 0 gives "0" and -3 keeps its own sign
		// as "-3".
		m_text.Value = ((nQuantity <= 0) ? string.Empty : "+") + nQuantity.ToString();
		
		m_resourceIcon = m_world.Sprites.Create();
		// The enum's integer value indexes the resource texture array.
		m_resourceIcon.Texture = m_battle.m_texAllResources[(int)eResource];
		m_resourceIcon.ResizeToTextureFixNoStretch();
		m_resourceIcon.Depth = m_nDepth;
		m_resourceIcon.Scale = 0.60F;

		// Food resources keep the side-based colour set above.
		switch (eResource)
		{
			case EBattleResource.Rage:
				m_text.Colour = Global.Consts.UI.FontColour.RageRes; break;
			case EBattleResource.Faith:
				m_text.Colour = Global.Consts.UI.FontColour.FaithResForOrder; break;
			case EBattleResource.ChaosFood:
			case EBattleResource.OrderFood:
				break;
		}

		UpdatePosition();
	}

	/// <summary>
	/// Does nothing if no text exists, and the icon is only destroyed along with the text. Forcing
	/// the phase to maximum makes later Update calls return at once.
	/// </summary>
	public void Deactivate()
	{
		if (m_text != null)
		{
			m_world.Texts.Destroy(m_text);
			m_text = null;
			if (m_resourceIcon != null)
			{
				m_world.Sprites.Destroy(m_resourceIcon);
				m_resourceIcon = null;
			}
			m_phase.Value = Phase.MAX;
		}
	}

	protected void UpdatePosition()
	{
		// Blends the phase with its square to ease the rise, so halfway through the phase the text
		// is 0.375 of the way up.
		FixedPoint fPhaseValue = MathFixed.Lerp(m_phase.Value, m_phase.Value * m_phase.Value, 0.5f);
		FixedVector3 vPosition = FixedVector3.Lerp(m_vPositionFrom, m_vPositionTo, fPhaseValue);

		FixedVector3? v3Position = m_world.ActiveCamera.GetWorldToScreen(vPosition);
		if (v3Position != null)
		{
			UnityEngine.Vector3 vScreenPosition = (UnityEngine.Vector3)v3Position.Value;
			if (m_resourceIcon != null)
			{
				// The text moves right by half the icon's scaled width, and the icon sits left of
				// the text's half width, so the pair stays centred on the point.
				m_text.CenterPos = new FixedVector2((FixedPoint)vScreenPosition.x + (m_resourceIcon.Width * m_resourceIcon.Scale / 2), (FixedPoint)vScreenPosition.y);
				m_resourceIcon.CenterPos = new FixedVector2((FixedPoint)vScreenPosition.x - ((m_text.Width * m_text.Scale) / 2) - (m_resourceIcon.Width * m_resourceIcon.Scale / 24), (FixedPoint)vScreenPosition.y);
			}
			else
			{
				m_text.CenterPos = (FixedVector2)vScreenPosition;
			}
		}
		else
		{
			// A point that cannot be projected hides both elements. Because Update sets Alpha
			// before calling this, the hide still holds for that frame.
			m_text.Alpha = 0;
			if (m_resourceIcon != null)
			{
				m_resourceIcon.Alpha = 0;
			}
		}
	}

	public void Update(FixedPoint fDeltaTime, FixedPoint fAlphaMult)
	{
		if (m_phase.IsAtMax() == true)
		{
			return;
		}

		m_phase.Increment(fDeltaTime, Global.Consts.UI.FlyingResourcesText.AnimationDuration);

		// Alpha stays full until InvValue drops below FadeOutPercentage, then scales down with it,
		// times the camera multiplier.
		FixedPoint fAlpha = ((m_phase.InvValue < Global.Consts.UI.FlyingResourcesText.FadeOutPercentage) ? m_phase.InvValue / Global.Consts.UI.FlyingResourcesText.FadeOutPercentage : 1) * fAlphaMult;

		FixedPoint fScale = 1;
		// The bounce runs only during the first ScaleBouncePercentage of the phase; after that the
		// scale factor is 1.
		if (m_phase.Value < Global.Consts.UI.FlyingResourcesText.ScaleBouncePercentage)
		{
			Phase phase = new Phase((m_phase.Value / Global.Consts.UI.FlyingResourcesText.ScaleBouncePercentage));
			fScale = phase.Value + phase.InvValue * MathFixed.Sin((1 - phase.InvValue * phase.InvValue) * MathFixed.PI * 0.725f);
		}

		m_text.Alpha = fAlpha;
		m_text.Scale = fScale * fScale * m_nTextScaleMax;
		if (m_resourceIcon != null)
		{
			m_resourceIcon.Alpha = fAlpha;
			m_resourceIcon.Scale = fScale * fScale * 0.60f;
		}

		UpdatePosition();

		// Adds itself only on the frame it reaches maximum, because earlier calls return at the
		// top.
		if (m_phase.IsAtMax() == true)
		{
			m_oldFlyingResourcesTextList.Add(this);
		}
	}
}
