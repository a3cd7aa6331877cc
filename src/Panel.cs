/*
 * Builds a UI panel that slides between an offscreen position and an on-screen position. The
 * constructor creates a sized background sprite, an optional title strip with text, and an
 * optional close button. All of these belong to a RelatedButtons group that the stage updates.
 * Each Update moves a visibility phase using the visible flag and the show and hide durations,
 * then eases that phase into a position between the offscreen point and VisiblePanelPos. Setting
 * CenterPos or Scale re-lays out the title and close button around the background. Setting Visible
 * also switches button input and calls the OnVisibilityChanged hook for subclasses.
 */
using System;

public abstract class Panel {
    /// <summary>
    /// Durations handed to the visibility phase on every Update; they are read and written through
    /// ShowPanelDuration and HidePanelDuration.
    /// </summary>
    private FixedPoint m_fShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
    private FixedPoint m_fHidePanelDuration = Global.Consts.Campaign.Panel.HideDuration;

    protected readonly Sprite2D m_spriteTitleBackground;
	protected readonly Text m_textTitle;
    /// <summary>
    /// Close button offset measured in multiples of the button's own size. With x = -1.5,
    /// UpdatePanel places the button centre 0.75 button widths inside the background's scaled side
    /// edge. With y = 0, the button centre sits on the same edge line used by the title.
    /// </summary>
    FixedVector2 m_vCloseBtnOffset = new FixedVector2(-1.5, 0.0);

    bool m_bVisible;
	protected Phase m_visibilityPhase = new Phase();
    /// <summary>
    /// Selects which stored position GetOffscreenPanelPos returns, which is the point the panel
    /// eases away from and back to.
    /// </summary>
    EOffscreenState m_eOffscreenState = EOffscreenState.Hidden;

	public Sprite2D SpritePanelBackground {get; private set;}

    public RelatedButtons RelatedButtons { get; private set; }
    public Button BtnClose { get; private set; }
	protected readonly Game m_game;
    protected readonly LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();

	protected Panel(Stage stage, CommonElements commonElements, FixedPoint fPanelWidth, FixedPoint fPanelHeight,
        string strTitle, FastTexture texBtnClose, int nDepth) {
		m_game = stage.Game;
        RelatedButtons = new RelatedButtons(stage.Game.Stylus, stage.Game.SoundPlayer);
        // Any click in the group resets the whole group, and input starts inactive until Visible
        // is set to true.
        RelatedButtons.OnClickEvent += OnAnyButtonClick;
        RelatedButtons.Active = false;
        // The group is driven by the stage's update event, not by Panel.Update.
        stage.UpdateEvent += RelatedButtons.Update;

		SpritePanelBackground = stage.Game.World.Sprites.Create();
		SpritePanelBackground.Texture = commonElements.m_texPanelBackground;
        SpritePanelBackground.Width = fPanelWidth;
        SpritePanelBackground.Height = fPanelHeight;
		// Depth layout: title background at nDepth, background and title text at nDepth + 1, close
		// button at nDepth + 2.
		SpritePanelBackground.Depth = nDepth + 1;

		// The title sprites are created only for a non-empty title; otherwise both fields stay
		// null. UpdatePanel checks for this, but Title and UpdateTitleBackgroundWidth use the
		// fields directly, so they need a panel built with a title.
		if (!string.IsNullOrEmpty(strTitle)) {
			m_spriteTitleBackground = stage.Game.World.Sprites.Create();
			m_spriteTitleBackground.Texture = commonElements.m_texTitleBackground;
			m_spriteTitleBackground.ResizeToTextureFixNoStretch();
            // The Order side keeps the texture's height; any other side scales it to 82.5%.
            m_spriteTitleBackground.Height *= stage.Game.SharedState.Side == ESide.Order ? 1f : 0.825f;
			m_spriteTitleBackground.Depth = nDepth;

			m_textTitle = stage.Game.World.Texts.Create();
			m_textTitle.Font = commonElements.FontMain;
			m_textTitle.Depth = nDepth + 1;
			m_textTitle.Scale = Global.Consts.UI.Panel.TitleScale;
            m_textTitle.Colour = stage.Game.SharedState.Side != ESide.Order ? Global.Consts.UI.FontColour.ChaosPanelTitleTextColour : Global.Consts.UI.FontColour.OrderPanelTitleTextColour;
			m_textTitle.Value = strTitle;
			m_textTitle.ResizeToFitTextFixNoStretch();

			// Must run after the text has been sized, because the background width depends on the
			// text width.
			UpdateTitleBackgroundWidth();
        }

        if (texBtnClose != null)
        {
            Sprite2D spriteNormal = stage.Game.World.Sprites.Create();
            spriteNormal.Texture = texBtnClose;
            spriteNormal.ResizeToTextureFixNoStretch();
            spriteNormal.Depth = nDepth + 2;
            // The close button sprite starts fully transparent.
            spriteNormal.Alpha = 0.0;
            BtnClose = ButtonFactory.CreateMainMenuButton(spriteNormal);
            RelatedButtons.Add(BtnClose);
        }
        // Default positions: horizontally centred, at y 240 when visible and y 800 when hidden,
        // both scaled by FixY. Starting at the hidden position also runs UpdatePanel through the
        // CenterPos setter.
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 240.0 * Stage.FixY);
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, 800.0 * Stage.FixY);
        CenterPos = HiddenPanelPos;
	}

    public bool Visible
    {
        get { return m_bVisible; }
        // Only the target changes here; the panel actually moves over the following Update calls.
        set { m_bVisible = value; RelatedButtons.Active = value; OnVisibilityChanged(); }
    }
    /// <summary>
    /// PanelManager does not keep a Fragile panel on its hidden stack when another panel replaces
    /// it.
    /// </summary>
    public bool Fragile { get; set; }
    #region Panel Position Stuff
	public EOffscreenState OffscreenState {
		get { return m_eOffscreenState; }
		set { m_eOffscreenState = value; }
	}
	public Phase VisibilityPhase {
		get { return m_visibilityPhase; }
	}

    public FixedVector2 CenterPos
    {
        get { return SpritePanelBackground.CenterPos; }
        protected set
        {
            // The layout is recomputed only when the position really changes, so calling this
            // every frame while the panel is at rest costs nothing extra.
            if (SpritePanelBackground.CenterPos != value)
            {
                SpritePanelBackground.CenterPos = value;
                UpdatePanel();
            }
        }
    }
    public FixedPoint Scale
    {
        get { return SpritePanelBackground.Scale; }
        set
        {
            if (SpritePanelBackground.Scale != value)
            {
                SpritePanelBackground.Scale = value;
                UpdatePanel();
            }
        }
    }
    void UpdatePanel()
    {
        FixedVector2 vCenter = SpritePanelBackground.CenterPos;
        FixedPoint fScale = SpritePanelBackground.Scale;
        if (m_spriteTitleBackground != null)
        {
            // The title is moved off-centre by half of the scaled sum of the panel height and 55%
            // of the title height. Example: height 338, title height 40, scale 1 gives a shift of
            // (338 + 22) / 2 = 180, so the title centre is 11 past the panel edge at 169 and
            // overlaps that edge.
            m_spriteTitleBackground.CenterPos = new FixedVector2(vCenter.x, vCenter.y - (SpritePanelBackground.Height + m_spriteTitleBackground.Height * 0.55) * fScale * 0.5);
            m_spriteTitleBackground.Scale = fScale;
            m_textTitle.CenterPos = m_spriteTitleBackground.CenterPos;
            m_textTitle.Scale = Global.Consts.UI.Panel.TitleScale * fScale;
        }
        if (BtnClose != null)
        {
            // Example: width 670, button width 40, scale 1 gives x = centre + (670 - 60) / 2 =
            // centre + 305, which is 30 inside the edge at 335.
            FixedVector2 vButtonCenter = new FixedVector2(vCenter.x + (SpritePanelBackground.Width + BtnClose.Entity.Width * m_vCloseBtnOffset.x) * fScale * 0.5,
                vCenter.y - SpritePanelBackground.Height * fScale * 0.5 + BtnClose.Entity.Height * m_vCloseBtnOffset.y);
            BtnClose.SetPositionForAllStates(vButtonCenter);
            BtnClose.UpdateSurface();
        }
    }
	public FixedVector2 VisiblePanelPos { get; set; }
	public FixedVector2 CustomPanelPos { get; set; }
	public FixedVector2 HiddenPanelPos { get; set; }
	public FixedVector2 PushedPanelPos { get; set; }

    private FixedVector2 GetOffscreenPanelPos()
    {
        switch (m_eOffscreenState)
        {
            case EOffscreenState.Hidden:
                return HiddenPanelPos;
            case EOffscreenState.CustomPos:
                return CustomPanelPos;
            case EOffscreenState.Pushed:
                return PushedPanelPos;
            default:
                return HiddenPanelPos;
        }
    }

    private FixedVector2 GetPanelPos()
    {
        // An InvValue of 1 gives ratio 0 (offscreen), and 0 gives ratio 1 (visible). At 0.5 the
        // ratio is 1 - 0.5^1.75 ≈ 0.70, so the motion is uneven across the phase rather than
        // linear.
        FixedPoint fLerpRatio = 1.00 - MathFixed.Pow(m_visibilityPhase.InvValue, 1.75);
        return FixedVector2.Lerp(GetOffscreenPanelPos(), VisiblePanelPos, fLerpRatio);
    }
    #endregion

    public string Title
    {
        get { return m_textTitle.Value; }
        // The text is resized first so that the background width reflects the new text.
        set { m_textTitle.Value = value; m_textTitle.ResizeToFitTextFixNoStretch(); UpdateTitleBackgroundWidth(); }
    }

    public FixedPoint ShowPanelDuration
    {
        get { return m_fShowPanelDuration; }
        set { m_fShowPanelDuration = value; }
    }

    public FixedPoint HidePanelDuration
    {
        get { return m_fHidePanelDuration; }
        set { m_fHidePanelDuration = value; }
    }
    protected void UpdateTitleBackgroundWidth()
	{
		// The width is the larger of half the panel width and the text width plus a quarter of the
		// title height. Example: a panel 670 wide gives a minimum of 335; text 400 wide with
		// height 40 gives 410.
		FixedPoint fTitleMargin = SpritePanelBackground.Width * 0.5;
		m_spriteTitleBackground.Width = MathFixed.Max(fTitleMargin, m_textTitle.Width + m_spriteTitleBackground.Height * 0.25f);
	}

	protected SharedState SharedState { get { return m_game.SharedState; } }
	protected World World { get { return m_game.World; } }
	protected IGeneralWrappers Wrappers { get { return Game.Wrappers; } }
    private void OnAnyButtonClick(object sender, EventArgs e)
    {
        RelatedButtons.Reset();
    }

    /// <summary>
    /// Called after every Visible assignment, even when the value is unchanged.
    /// </summary>
    protected virtual void OnVisibilityChanged() { }

	public virtual void Update(FixedPoint fDeltaTime) {
		m_visibilityPhase.IncrementOrDecrement(m_bVisible, fDeltaTime, ShowPanelDuration, HidePanelDuration);
        // Recomputed every frame, so changing the offscreen state or any stored position redirects
        // a panel that is already moving.
        CenterPos = GetPanelPos();
    }

	public enum EOffscreenState {
		Hidden,
        Pushed,
		CustomPos
	}
}
