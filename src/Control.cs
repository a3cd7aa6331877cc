/// <summary>
/// Base for on-screen controls with a rectangular hit area. One static slot records which control
/// owns stylus input, so at most one is active. TryActivateControl takes the slot when the stylus
/// is inside the area and the slot is free. It releases the slot when the stylus leaves, unless a
/// stylus-down reason is set. Hiding a control also releases it.
/// </summary>
public class Control
{
	protected enum EStylusDownReason
	{
		None,
		DragOrSelect,
		Drag
	}

	private static Control ms_activeControl;

	protected readonly Stylus m_stylus;

	private readonly ScreenAreaRectangle m_screenArea;

	private bool m_visible;

	protected EStylusDownReason m_eStylusDownReason;

	public FixedVector2 CenterPos
	{
		get
		{
			return m_screenArea.CenterPos;
		}
		set
		{
			m_screenArea.CenterPos = value;
		}
	}

	public FixedPoint Width
	{
		get
		{
			return m_screenArea.Width;
		}
		protected set
		{
			m_screenArea.Width = value;
		}
	}

	public FixedPoint Height
	{
		get
		{
			return m_screenArea.Height;
		}
		set
		{
			m_screenArea.Height = value;
			OnHeightChanged();
		}
	}

	protected bool IsActive => ms_activeControl == this;

	public bool Visible
	{
		get
		{
			return m_visible;
		}
		set
		{
			m_visible = value;
			if (!m_visible)
			{
				if (ms_activeControl == this)
				{
					ms_activeControl = null;
				}
				// Clears any drag state so a control shown again starts idle.
				m_eStylusDownReason = EStylusDownReason.None;
			}
		}
	}

	protected Control(Game game, FixedVector2 vCenterPos, FixedPoint fWidth, FixedPoint fHeight, int nDepth)
	{
		m_stylus = game.Stylus;
		m_screenArea = new ScreenAreaRectangle(vCenterPos, fWidth, fHeight);
		m_visible = true;
	}

	protected virtual void OnHeightChanged()
	{
	}

	protected void TryActivateControl()
	{
		if (!Visible)
		{
			return;
		}
		bool bWithinArea = IsPointWithinArea(m_stylus.Pos);
		if (bWithinArea)
		{
			if (ms_activeControl == null)
			{
				ms_activeControl = this;
			}
		}
		else if (ms_activeControl == this && m_eStylusDownReason == EStylusDownReason.None)
		{
			ms_activeControl = null;
		}
	}

	private bool IsPointWithinArea(FixedVector2 vPos)
	{
		// Coordinates are truncated to whole units before the test.
		return m_screenArea.IsWithinArea((int)vPos.x, (int)vPos.y);
	}
}
