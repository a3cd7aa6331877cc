/*
 * Draws a sliding strip that shows gold and diamond totals and drives it frame by frame. Each
 * total has a bar, an icon, an animated number and a plus button. The constructor builds every
 * sprite, puts both buttons in one RelatedButtons group and hooks that group to the battle's
 * update event. Each frame, Update slides the strip by its visibility phase, feeds the player's
 * current totals to the two Currency counters, enables or hides the buttons depending on the
 * battle intro, and pulses the buttons. While a triple offer is flagged, two glow sprites at each
 * plus button grow, fade and re-spin until DisableTrippleOffers clears the flag.
 */
using System;
using UnityEngine;

public class InGameCurrencyBoxes
{
	#region Constructors

	//! Constructor.
	public InGameCurrencyBoxes( Battle battle, CommonElements commonElements, SharedPanelsElements sharedElements,
								bool bTrippleOffer, int nDepth )
	{
		// Field initializers have already run, so m_gold3xGlowPhase1 holds its random start in [0,
		// 0.5). Both second glows start 0.5 later (e.g. 0.2 gives 0.7), and the diamond one is
		// also seeded from the gold phase.
		m_diamonds3xGlowPhase2	= new Phase( m_gold3xGlowPhase1.Value + ( FixedPoint )0.5f );
		m_gold3xGlowPhase2		= new Phase( m_gold3xGlowPhase1.Value + ( FixedPoint )0.5f );

		m_game							= battle.Game;
		m_battle						= battle;
		m_sharedElements				= sharedElements;
		m_bTrippleOffer					= bTrippleOffer;
		m_relatedButtons				= new RelatedButtons( battle.Game.Stylus, battle.Game.SoundPlayer );
		// Any click on a button in the group resets the whole group through ResetPurchaseButtons.
		m_relatedButtons.OnClickEvent	+= ResetPurchaseButtons;
		// The group's own Update is driven by the battle's update event, not by this class's
		// Update, so it keeps running even if Update is never called.
		battle.UpdateEvent				+= m_relatedButtons.Update;

		//------------------------------------------------------------------------
		m_spriteGradient				= battle.Game.World.Sprites.Create();
		m_spriteGradient.Texture		= m_sharedElements.m_texCurrencyBarPics[ 0 ];
		m_spriteGradient.Depth			= nDepth;
		// The gradient spans the full screen width; only its height is scaled by FixNoStretch.
		m_spriteGradient.Width			= ( FixedPoint )Stage.ScreenWidth;
		m_spriteGradient.Height			= ( FixedPoint )60 * Stage.FixNoStretch;

		m_spriteGoldBar					= battle.Game.World.Sprites.Create();
		m_spriteGoldBar.Texture			= m_sharedElements.m_texCurrencyBarPics[ 1 ];
		m_spriteGoldBar.ResizeToTextureFixNoStretch();
		m_spriteGoldBar.Depth			= nDepth + 1;

		m_spriteGold					= battle.Game.World.Sprites.Create();
		m_spriteGold.Texture			= commonElements.m_texCurrency[ 1 ];					// Gold
		m_spriteGold.ResizeToTextureFixNoStretch();
		m_spriteGold.Depth				= nDepth + 2;
		// The icon is shrunk to 55%, and UpdatePositions uses Width * Scale, so the layout follows
		// this factor.
		m_spriteGold.Scale				*= 0.55f;

		// This position is used by the first text layout only; UpdatePositions assigns a new
		// Position, and the text moves there on the counter's next Update.
		m_currencyGold	=
			new Currency(	battle.Game.World, commonElements.FontMain, nDepth + 2,
							new FixedVector2( -250 * Stage.FixX, -23 * Stage.FixNoStretch ),
							m_game.SharedState.PlayerGold.Get(), Global.Consts.UI.FontColour.OrderGoldCurrency,
							string.Empty,
							battle.Game.SharedState.Side );

		m_spriteGoldPlus				= battle.Game.World.Sprites.Create();
		// Texture 6 marks a triple offer and 4 is the plain plus; DisableTrippleOffers switches
		// back to 4 later.
		m_spriteGoldPlus.Texture		= m_sharedElements.m_texCurrencyBarPics[ m_bTrippleOffer ? 6 : 4 ];
		m_spriteGoldPlus.ResizeToTextureFixNoStretch();
		m_spriteGoldPlus.Depth			= nDepth + 4;
		// The plus sprite starts transparent; UpdateButtonStates sets the button's alpha to 0 or 1
		// on every Update.
		m_spriteGoldPlus.Alpha			= 0;

		BtnGoldPlus						= ButtonFactory.CreateMainMenuButton( m_spriteGoldPlus );
		// The click area is centred on the whole bar, not on the plus sprite, and is widened by
		// the sensitivity multipliers. It must be rebuilt whenever the bar moves, which
		// UpdatePositions does.
		BtnGoldPlus.Entity.ScreenArea	=
			new ScreenAreaRectangle(
				m_spriteGoldBar.CenterPos,
				m_spriteGoldBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult,
				m_spriteGoldBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult );
		// Registering in the group lets ButtonsEnabled, Visible and ResetPurchaseButtons act on
		// both buttons at once.
		m_relatedButtons.Add( BtnGoldPlus );
		//------------------------------------------------------------------------
		m_spriteDiamondBar				= battle.Game.World.Sprites.Create();
		m_spriteDiamondBar.Texture		= m_sharedElements.m_texCurrencyBarPics[ 1 ];
		m_spriteDiamondBar.ResizeToTextureFixNoStretch();
		m_spriteDiamondBar.Depth		= nDepth + 1;

		m_spriteDiamond					= battle.Game.World.Sprites.Create();
		m_spriteDiamond.Texture			= commonElements.m_texCurrency[ 0 ];					// Diamond
		m_spriteDiamond.ResizeToTextureFixNoStretch();
		m_spriteDiamond.Depth			= nDepth + 2;
		m_spriteDiamond.Scale			*= 0.55f;

		m_currencyDiamonds	=
			new Currency(	battle.Game.World, commonElements.FontMain, nDepth + 2,
							new FixedVector2( -460 * Stage.FixX, -23 * Stage.FixNoStretch ),
							m_game.SharedState.PlayerDiamonds.Get(), Global.Consts.UI.FontColour.OrderDiamondsCurrency,
							string.Empty,
							battle.Game.SharedState.Side );

		m_spriteDiamondPlus				= battle.Game.World.Sprites.Create();
		m_spriteDiamondPlus.Texture		= m_sharedElements.m_texCurrencyBarPics[ m_bTrippleOffer ? 6 : 4 ];
		m_spriteDiamondPlus.ResizeToTextureFixNoStretch();
		m_spriteDiamondPlus.Depth		= nDepth + 4;
		m_spriteDiamondPlus.Alpha		= 0;

		BtnDiamondPlus						= ButtonFactory.CreateMainMenuButton( m_spriteDiamondPlus );
		BtnDiamondPlus.Entity.ScreenArea	=
			new ScreenAreaRectangle(
				m_spriteDiamondBar.CenterPos,
				m_spriteDiamondBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult,
				m_spriteDiamondBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult );
		m_relatedButtons.Add( BtnDiamondPlus );

		//------------------------------------------------------------------------
		m_spriteGold3xGlow1	= battle.Game.World.Sprites.Create();
		m_spriteGold3xGlow1.Texture = m_sharedElements.m_texCurrencyBarPics[ 7 ];
		m_spriteGold3xGlow1.ResizeToTextureFixNoStretch();
		m_spriteGold3xGlow1.Depth = nDepth + 2;

		m_spriteGold3xGlow2	= battle.Game.World.Sprites.Create();
		m_spriteGold3xGlow2.Texture = m_sharedElements.m_texCurrencyBarPics[ 7 ];
		m_spriteGold3xGlow2.ResizeToTextureFixNoStretch();
		m_spriteGold3xGlow2.Depth = nDepth + 2;

		m_spriteDiamonds3xGlow1	= battle.Game.World.Sprites.Create();
		m_spriteDiamonds3xGlow1.Texture = m_sharedElements.m_texCurrencyBarPics[ 7 ];
		m_spriteDiamonds3xGlow1.ResizeToTextureFixNoStretch();
		m_spriteDiamonds3xGlow1.Depth = nDepth + 2;

		m_spriteDiamonds3xGlow2	= battle.Game.World.Sprites.Create();
		m_spriteDiamonds3xGlow2.Texture = m_sharedElements.m_texCurrencyBarPics[ 7 ];
		m_spriteDiamonds3xGlow2.ResizeToTextureFixNoStretch();
		m_spriteDiamonds3xGlow2.Depth = nDepth + 2;

		//------------------------------------------------------------------------
		UpdatePositions( 0 );
	}
	#endregion

	#region Properties
	//! Enable buttons.
	public bool ButtonsEnabled
	{
		get { return m_relatedButtons.Active; }
		set { m_relatedButtons.Active = value; }
	}

	//! AnimatedButtons.
	public bool AnimatedButtons
	{
		get { return m_bAnimatedButtons; }
		set { m_bAnimatedButtons = value; }
	}

	/// <summary>
	/// Setting this also switches the button group. However, UpdateButtonStates rewrites that flag
	/// on every Update, so between Updates it only decides whether the strip slides in or out.
	/// </summary>
	public bool Visible
	{
		get { return m_bVisible; }
		set
		{
			m_bVisible						= value;
			m_relatedButtons.Active	= value;
		}
	}

	public Button BtnGoldPlus { get; private set; }

	public Button BtnDiamondPlus { get; private set; }

	#endregion

	#region Event handlers
	//! OnClick
	protected void ResetPurchaseButtons( object sender, EventArgs e )
	{
		// Handler for any click in the group; it only hands over to the group's Reset.
		m_relatedButtons.Reset();
	}
	#endregion

	#region Methods
	//! Set values
	protected void UpdateValues( FixedPoint fDeltaTime )
	{
		// Live totals are read every frame, and each Currency starts a count animation when its
		// total differs from its last target.
		m_currencyGold.Update( fDeltaTime, m_game.SharedState.PlayerGold.Get() );
		m_currencyDiamonds.Update( fDeltaTime, m_game.SharedState.PlayerDiamonds.Get() );
	}

	//! UpdateButtonScale.
	protected void UpdateButtonScale( Button button, FixedPoint fDeltaTime, Phase scalePhase, FixedPoint fCycle, FixedPoint fMaxScale )
	{
		// The phase advances even while the buttons are inactive or unanimated, so the pulse keeps
		// its timing. While inactive, the last scale is simply left in place.
		scalePhase.IncrementCycled( fDeltaTime, fCycle );

		if ( m_relatedButtons.Active && AnimatedButtons )
		{
			// For a phase value v, the weight is sin(v·π)^4, which is 0 at v = 0 and 1 at v = 0.5.
			// For example, v = 0.25 gives sin = 0.707 and a weight of 0.25, so the Normal-state
			// scale is a quarter of the way from 1 to fMaxScale.
			FixedPoint alpha = MathFixed.Pow( MathFixed.Sin( scalePhase.Value * MathFixed.PI ), 4 );
			button.State( Button.EStableState.Normal ).Scale = MathFixed.Lerp( 1, fMaxScale, alpha );
		}
	}

	//! DisableTrippleOffers.
	public void DisableTrippleOffers()
	{
		// This runs once only. It swaps both plus sprites to the plain texture, and clearing the
		// flag makes UpdateButtonStates zero the glows from then on.
		if ( m_bTrippleOffer )
		{
			m_bTrippleOffer					= false;
			m_spriteGoldPlus.Texture		= m_sharedElements.m_texCurrencyBarPics[ 4 ];
			m_spriteGoldPlus.ResizeToTextureFix();
			m_spriteDiamondPlus.Texture		= m_sharedElements.m_texCurrencyBarPics[ 4 ];
			m_spriteDiamondPlus.ResizeToTextureFix();
		}
	}

	protected void UpdateGlow( ref Phase phase, Sprite2D sprite, FixedPoint fDeltaTime )
	{
		// When the cycled increment reports true, the glow gets a fresh random rotation in [0,
		// 2π).
		if ( phase.IncrementCycled( fDeltaTime ) )
		{
			sprite.Rotation = UnityEngine.Random.Range( 0f, 2f * Mathf.PI );
		}
		// The glow fades by InvValue while its scale grows to 1 + Value, e.g. Value 0.25 gives
		// scale 1.25.
		sprite.Alpha	= phase.InvValue;
		sprite.Scale	= 1 + phase.Value;
	}

	//! UpdateTrippleOffers.
	public void UpdateTrippleOffers( FixedPoint fDeltaTime, bool bTrippleOffer )
	{
		if ( bTrippleOffer )
		{
			UpdateGlow( ref m_gold3xGlowPhase1, m_spriteGold3xGlow1,			fDeltaTime );
			UpdateGlow( ref m_gold3xGlowPhase2, m_spriteGold3xGlow2,			fDeltaTime );
			UpdateGlow( ref m_diamonds3xGlowPhase1, m_spriteDiamonds3xGlow1,	fDeltaTime );
			UpdateGlow( ref m_diamonds3xGlowPhase2, m_spriteDiamonds3xGlow2,	fDeltaTime );
		}
		else
		{
			// While off, the glow phases are not advanced; they resume from where they stopped.
			m_spriteDiamonds3xGlow1.Alpha = 0;
			m_spriteDiamonds3xGlow2.Alpha = 0;

			m_spriteGold3xGlow1.Alpha = 0;
			m_spriteGold3xGlow2.Alpha = 0;
		}
	}

	//! Updates positions
	public void UpdatePositions( FixedPoint fDeltaTime )
	{
		// The phase moves toward shown when m_bVisible is set, otherwise toward hidden, each with
		// its own duration.
		m_visibilityPhase.IncrementOrDecrement( m_bVisible, fDeltaTime, m_fShowPanelDuration, m_fHidePanelDuration );
		// smooth motion
		FixedPoint y = 1 - MathFixed.Pow( m_visibilityPhase.InvValue, 1.75f );

		// y = 1 − InvValue^1.75 lerps the strip centre from y −50 to 21 (scaled). For example,
		// InvValue 0.5 gives 0.5^1.75 ≈ 0.30, so y ≈ 0.70 and the centre sits about 70% of the
		// way.
		FixedVector2 vInvisiblePos	= new FixedVector2( 240 * Stage.FixX, -50 * Stage.FixNoStretch );
		FixedVector2 vVisiblePos	= new FixedVector2( 240 * Stage.FixX, 21 * Stage.FixNoStretch );
		m_vCenterPos				= FixedVector2.Lerp( vInvisiblePos, vVisiblePos, y );

		m_spriteGradient.CenterPos	= m_vCenterPos + new FixedVector2( 50, -1 * Stage.FixNoStretch );

		m_spriteGoldBar.CenterPos	= m_vCenterPos + new FixedVector2( 50 * Stage.FixX, 0 * Stage.FixNoStretch );
		// The offset (iconWidth·scale·1.5 − barWidth)/2 puts the icon centre 0.75 scaled icon
		// widths from the bar's left edge. For example, a bar of 200 and an icon of 40 give −70,
		// which is 30 in from the edge.
		m_spriteGold.CenterPos		=
			m_spriteGoldBar.CenterPos + new FixedVector2(
				( ( m_spriteGold.Width * m_spriteGold.Scale * 1.5f ) - m_spriteGoldBar.Width ) * 0.5f + 0 * Stage.FixX,
				0 * Stage.FixNoStretch );

		m_spriteGoldPlus.CenterPos = m_vCenterPos + new FixedVector2( 132 * Stage.FixX, 0 * Stage.FixNoStretch );

		// The diamond group mirrors the gold group 210 units (scaled) further right: the bar at
		// 260 against 50, and the plus at 342 against 132.
		m_spriteDiamondBar.CenterPos	= m_vCenterPos + new FixedVector2( 260 * Stage.FixX, 0 * Stage.FixNoStretch );
		m_spriteDiamond.CenterPos		= m_spriteDiamondBar.CenterPos +
			new FixedVector2(
				( ( m_spriteDiamond.Width * m_spriteDiamond.Scale * 1.5f ) - m_spriteDiamondBar.Width ) * 0.5f + 0 * Stage.FixX,
				0 * Stage.FixNoStretch );

		m_spriteDiamondPlus.CenterPos = m_vCenterPos + new FixedVector2( 342 * Stage.FixX, 0 * Stage.FixNoStretch );

		// Glows are centred on the plus sprites, so they move with the strip.
		m_spriteGold3xGlow1.CenterPos		= m_spriteGoldPlus.CenterPos;
		m_spriteGold3xGlow2.CenterPos		= m_spriteGoldPlus.CenterPos;
		m_spriteDiamonds3xGlow1.CenterPos	= m_spriteDiamondPlus.CenterPos;
		m_spriteDiamonds3xGlow2.CenterPos	= m_spriteDiamondPlus.CenterPos;

		// Currency.Update centres its text half a scaled width left of Position, so these points
		// act as the right edges of the numbers.
		m_currencyGold.Position		= m_vCenterPos + new FixedVector2( 110 * Stage.FixX, 2 * Stage.FixNoStretch );
		m_currencyDiamonds.Position	= m_vCenterPos + new FixedVector2( 320 * Stage.FixX, 2 * Stage.FixNoStretch );

		// Update button sensitive areas
		BtnGoldPlus.Entity.ScreenArea =
			new ScreenAreaRectangle(
				m_spriteGoldBar.CenterPos,
				m_spriteGoldBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult,
				m_spriteGoldBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult );
		BtnDiamondPlus.Entity.ScreenArea =
			new ScreenAreaRectangle(
				m_spriteDiamondBar.CenterPos,
				m_spriteDiamondBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult,
				m_spriteDiamondBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult );
	}

	//! Update button states
	public void UpdateButtonStates( FixedPoint fDeltaTime )
	{
		// This runs on every Update and overrides whatever ButtonsEnabled or Visible set in
		// between. During the intro, the buttons are inactive, transparent and unglowed.
		if ( m_battle.HasBattleIntro )					// disable buttons during battle intro
		{
			ButtonsEnabled = false;
			BtnDiamondPlus.SetAlphaForAllStates( 0 );
			BtnGoldPlus.SetAlphaForAllStates( 0 );
			UpdateTrippleOffers( fDeltaTime, false );
		}
		else												// enable buttons after battle intro
		{
			ButtonsEnabled = true;
			BtnDiamondPlus.SetAlphaForAllStates( 1 );
			BtnGoldPlus.SetAlphaForAllStates( 1 );
			UpdateTrippleOffers( fDeltaTime, m_bTrippleOffer );
		}
	}

	/// <summary>
	/// The order matters. Positions come first, so the counters lay out their text at this frame's
	/// Position. States come before scale, because UpdateButtonScale reads the Active flag that
	/// UpdateButtonStates has just written.
	/// </summary>
	public void Update( FixedPoint fDeltaTime )
	{
		UpdatePositions( fDeltaTime );
		UpdateValues( fDeltaTime );
		UpdateButtonStates( fDeltaTime );

		// The cycles differ (0.7 against 0.8), so the two buttons pulse out of step.
		UpdateButtonScale( BtnGoldPlus, fDeltaTime, m_phaseGoldScale, 0.7f,
							Global.Consts.Campaign.CurrencyBox.Buttons.MaxScale.Default );
		UpdateButtonScale( BtnDiamondPlus, fDeltaTime, m_phaseDiamondScale, 0.8f,
							Global.Consts.Campaign.CurrencyBox.Buttons.MaxScale.Default );
	}
	#endregion

	#region Members
	/// <summary>
	/// While false, UpdateButtonScale stops changing the button scale.
	/// </summary>
	protected bool		m_bAnimatedButtons										= true;

	// Private members
	private readonly	Phase				m_visibilityPhase					= new Phase();

	private readonly	Phase				m_phaseGoldScale					= new Phase();
	private readonly	Phase				m_phaseDiamondScale					= new Phase();

	/// <summary>
	/// Random start in [0, 0.5); the matching second phases are set in the constructor.
	/// </summary>
	private	Phase						m_diamonds3xGlowPhase1				= new Phase( UnityEngine.Random.Range( 0.0f, 0.5f ) );
	private	Phase						m_gold3xGlowPhase1					= new Phase( UnityEngine.Random.Range( 0.0f, 0.5f ) );
	private	Phase						m_diamonds3xGlowPhase2				= new Phase();
	private	Phase						m_gold3xGlowPhase2					= new Phase();

	private FixedPoint					m_fShowPanelDuration				= Global.Consts.Campaign.Panel.ShowDurationNormal;
	private FixedPoint					m_fHidePanelDuration				= Global.Consts.Campaign.Panel.HideDuration;

	// Aux
	private readonly	Game					m_game;
	private readonly	Battle					m_battle;
	private readonly	RelatedButtons			m_relatedButtons;
	private readonly	Currency				m_currencyGold;
	private readonly	Currency				m_currencyDiamonds;
	private readonly	Sprite2D				m_spriteGradient;
	private readonly	Sprite2D				m_spriteGoldBar;
	private readonly	Sprite2D				m_spriteGold;
	private readonly	Sprite2D				m_spriteDiamondBar;
	private readonly	Sprite2D				m_spriteDiamond;
	private readonly	Sprite2D				m_spriteDiamondPlus;
	private readonly	Sprite2D				m_spriteGoldPlus;

	private readonly	SharedPanelsElements	m_sharedElements;
	/// <summary>
	/// Set by the constructor and cleared only by DisableTrippleOffers; UpdateButtonStates uses it
	/// to decide whether glows run.
	/// </summary>
	private				bool					m_bTrippleOffer						= false;
	private readonly	Sprite2D				m_spriteDiamonds3xGlow1;
	private readonly	Sprite2D				m_spriteDiamonds3xGlow2;
	private readonly	Sprite2D				m_spriteGold3xGlow1;
	private readonly	Sprite2D				m_spriteGold3xGlow2;

	/// <summary>
	/// Starts false, so the strip moves toward its hidden position until Visible is set.
	/// </summary>
	private				bool					m_bVisible							= false;
	private				FixedVector2			m_vCenterPos						= new FixedVector2();
	#endregion

	#region Types
	/// <summary>
	/// An on-screen integer that counts from its previous target to a new one instead of jumping.
	/// </summary>
	public class Currency
	{
		public Currency( World world, AngelFont font, int nDepth, FixedVector2 vPosition, int nValue, Color colour, string strSufix, ESide eSide )
		{
			m_eSide			= eSide;

			m_text			= world.Texts.Create();
			m_text.Font		= font;
			m_text.Depth	= nDepth + 2;
			m_text.Colour	= colour;
			m_text.Scale	= 0.6f;

			m_nOldValue		= nValue;
			m_nNewValue		= nValue;

			// The phase starts at MAX with old and new equal, so nothing animates until the value
			// changes.
			m_phaseValueChangeAnimation	= new Phase( Phase.MAX );

			m_strSufix = strSufix;
			Position = vPosition;

			Update( 0f, nValue );
		}

		public	FixedVector2	Position { get; set; }

		public int GetCurrentValue()
		{
			// The exponent is 20 when rising and 1.5 when falling or equal. For example, at
			// InvValue 0.9, a rise has covered 1 − 0.9^20 ≈ 88% of the way, while a fall has
			// covered 1 − 0.9^1.5 ≈ 15%.
			float formula = 1f - Mathf.Pow( m_phaseValueChangeAnimation.InvValue.ToFloat(),
											m_nNewValue <= m_nOldValue ? 1.5f : 20f );

			int result = Mathf.RoundToInt( Mathf.Lerp( m_nOldValue, m_nNewValue, formula ) );
			return result;
		}

		protected void UpdateValue( FixedPoint fDeltaTime, int nValue )
		{
			if ( nValue != m_nNewValue )
			{
				// The old value becomes the previous target, not the number on screen. So a change
				// in mid-count restarts from that target: counting 100→200 and then getting 250
				// counts 200→250.
				m_nOldValue = m_nNewValue;
				m_nNewValue = nValue;
				m_phaseValueChangeAnimation.Value = Phase.MIN;
			}
			// Rising and falling counts use separate durations, chosen again each frame from the
			// current pair.
			FixedPoint duration = ( m_nNewValue <= m_nOldValue ?
									Global.Consts.Campaign.CurrencyBox.ValueChangeDownAnimationDuration :
									Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration );
			m_phaseValueChangeAnimation.Increment( fDeltaTime, duration );
		}

		public void Update( FixedPoint fDeltaTime, int nValue )
		{
			UpdateValue( fDeltaTime, nValue );
			// The suffix is appended before the separator helper formats the string.
			m_text.Value = Global.Helper.GetSeparatedNumbers( GetCurrentValue() + m_strSufix );
			m_text.ResizeToFitTextFixNoStretch();

			// Only the Order side sits at Position.y; every other side is shifted by 2 scaled
			// units.
			FixedPoint nyOffset = ( m_eSide != ESide.Order ? 2 * Stage.FixNoStretch : 0 );
			m_text.CenterPos =
				new FixedVector2(
					Position.x - ( m_text.Width / 2 ) * m_text.Scale,
					Position.y + nyOffset );
		}

		private readonly	string			m_strSufix;

		private				int				m_nOldValue;
		private				int				m_nNewValue;
		private readonly	Phase			m_phaseValueChangeAnimation;

		private readonly	ESide			m_eSide;
		private readonly	Text 			m_text;
	}
	#endregion
}
