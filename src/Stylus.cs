/*
 * Tracks one pointer position and press state each frame, from touches on iOS and Android or from
 * the mouse on other platforms. Positions are converted to a top-left origin and clamped to the
 * stage's screen size. Update must run every frame. Enabled controls whether position and IsDown
 * follow input, while ClickAttempt is computed either way and is true when input lies strictly
 * inside DisabledClickArea.
 */
using UnityEngine;


public class Stylus
{
	public Stylus()
	{
		Enabled = true;
	}

	public bool Enabled { get; set; }
	public bool IsDown { get; set; }

	public int PosX { get; private set; }
	public int PosY { get; private set; }

	public FixedVector2 Pos { get { return new FixedVector2(PosX, PosY); } }

	public bool ClickAttempt { get; private set; }
	public FixedRect DisabledClickArea { get; set; }


	private void SetStylusPositionChecked(int nPosX, int nPosY)
	{
		// Keeps the position on screen for pointers outside it, e.g. a mouse x of −12 becomes 0
		// and an x of ScreenWidth becomes ScreenWidth − 1.
		PosX = Global.Math.ClampI(nPosX, 0, Stage.ScreenWidth - 1);
		PosY = Global.Math.ClampI(nPosY, 0, Stage.ScreenHeight - 1);
	}

	public static int GetFingersCount()
	{
		int nRes = 0;
		foreach (Touch a in Input.touches)
		{
			if (a.phase != TouchPhase.Canceled && a.phase != TouchPhase.Ended)
			{
				nRes++;
			}
		}
		return nRes;
	}

	public static bool EitherFingerFirstTouch()
	{
		foreach (Touch currTouch in Input.touches)
		{
			if (currTouch.phase == TouchPhase.Began)
			{
				return true;
			}
		}
		return false;
	}

	public void Update()
	{
		var platform = Application.platform;

		Vector2 v2NewPosition = new Vector2();
		bool bIsAnyInput = false;
		if (platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android)
		{
			// Each touch overwrites the results, so the last touch in Input.touches decides the
			// position, IsDown and bIsAnyInput.
			foreach (Touch t in Input.touches)
			{
				bool bShouldBeInputIgnored = true;
				if (t.phase != TouchPhase.Canceled && t.phase != TouchPhase.Ended)
				{
					// Unity screen positions start at the bottom-left; subtracting from
					// ScreenHeight flips y to a top-left origin, e.g. y 100 on a 1080-high stage
					// becomes 980.
					v2NewPosition = new Vector2((int)t.position.x, Stage.ScreenHeight - (int)t.position.y);
					bShouldBeInputIgnored = false;
					if (Enabled)
						SetStylusPositionChecked((int)v2NewPosition.x, (int)v2NewPosition.y);
				}
				IsDown = !bShouldBeInputIgnored && Enabled;
				bIsAnyInput = !bShouldBeInputIgnored;
			}
		}
		else
		{
			v2NewPosition = new Vector2((int)Input.mousePosition.x, Stage.ScreenHeight - (int)Input.mousePosition.y);
			bIsAnyInput = Input.GetMouseButton(0);

			// When disabled, the position and IsDown keep their previous values on this path.
			if (Enabled)
			{
				SetStylusPositionChecked((int)v2NewPosition.x, (int)v2NewPosition.y);

				IsDown = Input.GetMouseButton(0);
			}
		}

		// Click attempt pattern
		ClickAttempt = bIsAnyInput
			&& DisabledClickArea.xMin < v2NewPosition.x && v2NewPosition.x < DisabledClickArea.xMax
			&& DisabledClickArea.yMin < v2NewPosition.y && v2NewPosition.y < DisabledClickArea.yMax;
	}
}
