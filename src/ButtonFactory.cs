/*
 * Gives a Button target scale, alpha and position for each of its six stable states (Initial,
 * Normal, FadedOut, Vanished, Selected, Done). Some methods work on a button passed in, and others
 * build one around an Entity2D and fill it here. Each position is copied from the entity's
 * CenterPos at call time, so if the entity moves later, the states must be repositioned (for
 * example with SetPositionForAllStates). CreateMainMenuButton hands its new button to
 * SetupMainMenuButton. DisableButton, FreezeButton and RestoreButton only overwrite scale and
 * alpha on a button that already exists.
 */
using UnityEngine;
public class ButtonFactory
{
	/// <summary>
	/// Premium, Chaos and Order share the Initial, Normal and Selected values and differ only in
	/// FadedOut, Vanished and Done. Normal gets just a position here, so its scale and alpha stay
	/// at whatever Button gives it.
	/// </summary>
	public static void SetupPremiumChooseSideButton(Button button)
	{
		var entity = button.Entity;
		button.State(Button.EStableState.Initial).Scale = 0.3f;
		button.State(Button.EStableState.Initial).Alpha = 0.5f;
		button.State(Button.EStableState.Initial).Position = entity.CenterPos;

		button.State(Button.EStableState.Normal).Position = entity.CenterPos;

		button.State(Button.EStableState.FadedOut).Scale = 0.9f;
		button.State(Button.EStableState.FadedOut).Alpha = 0.5f;
		button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;

		// Vanished ends at full size with alpha 0, so the button disappears without shrinking.
		button.State(Button.EStableState.Vanished).Scale = 1f;
		button.State(Button.EStableState.Vanished).Alpha = 0f;
		button.State(Button.EStableState.Vanished).Position = entity.CenterPos;

		button.State(Button.EStableState.Selected).Scale = 0.9f;
		button.State(Button.EStableState.Selected).Position = entity.CenterPos;

		// In Done the button grows to five times its size at alpha 0.34. The Chaos variant below
		// instead stays at 0.9 and fully opaque.
		button.State(Button.EStableState.Done).Scale = 5f;
		button.State(Button.EStableState.Done).Alpha = 0.34f;
		button.State(Button.EStableState.Done).Position = entity.CenterPos;
	}
	public static void SetupChaosChooseSideButton(Button button)
	{
		var entity = button.Entity;
		button.State(Button.EStableState.Initial).Scale = 0.3f;
		button.State(Button.EStableState.Initial).Alpha = 0.5f;
		button.State(Button.EStableState.Initial).Position = entity.CenterPos;

		button.State(Button.EStableState.Normal).Position    = entity.CenterPos;

		button.State(Button.EStableState.FadedOut).Scale = 0.9f;
		button.State(Button.EStableState.FadedOut).Alpha = 0.5f;
		button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;

		button.State(Button.EStableState.Vanished).Scale = 1f;
		button.State(Button.EStableState.Vanished).Alpha = 0f;
		button.State(Button.EStableState.Vanished).Position = entity.CenterPos;

		button.State(Button.EStableState.Selected).Scale = 0.9f;
		button.State(Button.EStableState.Selected).Position = entity.CenterPos;

		// Unlike the Premium and Order variants, Done keeps Chaos at normal size and fully opaque.
		button.State(Button.EStableState.Done).Scale = 0.9f;
		button.State(Button.EStableState.Done).Alpha = 1f;
		button.State(Button.EStableState.Done).Position = entity.CenterPos;
	}
	public static void SetupOrderChooseSideButton(Button button)
	{
		var entity = button.Entity;
		button.State(Button.EStableState.Initial).Scale = 0.3f;
		button.State(Button.EStableState.Initial).Alpha = 0.5f;
		button.State(Button.EStableState.Initial).Position = entity.CenterPos;
		
		button.State(Button.EStableState.Normal).Position = entity.CenterPos;
		
		// Order fades less than the other two, to alpha 0.75 instead of 0.5.
		button.State(Button.EStableState.FadedOut).Scale = 0.9f;
		button.State(Button.EStableState.FadedOut).Alpha = 0.75f;
		button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;
		
		// Order's Vanished state is identical to its FadedOut state (scale 0.9, alpha 0.75), so it
		// never goes fully transparent.
		button.State(Button.EStableState.Vanished).Scale = 0.9f;
		button.State(Button.EStableState.Vanished).Alpha = 0.75f;
		button.State(Button.EStableState.Vanished).Position = entity.CenterPos;
		
		button.State(Button.EStableState.Selected).Scale = 0.9f;
		button.State(Button.EStableState.Selected).Position = entity.CenterPos;
		
		button.State(Button.EStableState.Done).Scale = 5f;
		button.State(Button.EStableState.Done).Alpha = 0.34f;
		button.State(Button.EStableState.Done).Position = entity.CenterPos;
	}

	public static Button CreateMainMenuButton(Entity2D entity)
	{
		var moBtn = new Button(entity);
		SetupMainMenuButton(moBtn);
		return moBtn;
	}
	/// <summary>
	/// RestoreButton repeats the Initial, Vanished, Selected and Done values set here, so the two
	/// methods must be changed together.
	/// </summary>
	public static void SetupMainMenuButton(Button button)
	{
		var entity = button.Entity;
		button.State(Button.EStableState.Initial).Scale = 1.1664001f;
		button.State(Button.EStableState.Initial).Alpha = 0.4f;
		button.State(Button.EStableState.Initial).Position = entity.CenterPos;

		button.State(Button.EStableState.Normal).Position    = entity.CenterPos;
		
		button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;
		
		button.State(Button.EStableState.Vanished).Scale = 1f;
		button.State(Button.EStableState.Vanished).Position = entity.CenterPos;
		
		// Selected shrinks the button to 0.8649 and Done to 0.6889. The options-panel button below
		// computes its own values by multiplying its 0.9 base by 0.93 and by 0.83 twice.
		button.State(Button.EStableState.Selected).Scale = 0.8649f;
		button.State(Button.EStableState.Selected).Position = entity.CenterPos;
		
		button.State(Button.EStableState.Done).Position = entity.CenterPos;
		button.State(Button.EStableState.Done).Scale = 0.6889f;
		button.State(Button.EStableState.Done).Alpha = 0.2f;
	}
	public static Button CreateOptionsPanelSpecialButton(Entity2D entity)
	{
		var moBtn = new Button(entity);
		// One base multiplier is shared by every state, so this button is consistently smaller
		// than a main-menu button.
		var scaleMult = (FixedPoint)0.9f;
		moBtn.State(Button.EStableState.Initial).Scale = scaleMult;
		moBtn.State(Button.EStableState.Initial).Alpha = 0.4f;
		moBtn.State(Button.EStableState.Initial).Position = entity.CenterPos;
		
		moBtn.State(Button.EStableState.Normal).Scale    = scaleMult;
		moBtn.State(Button.EStableState.Normal).Position = entity.CenterPos;
		
		moBtn.State(Button.EStableState.FadedOut).Scale    = scaleMult;
		moBtn.State(Button.EStableState.FadedOut).Position = entity.CenterPos;
		
		moBtn.State(Button.EStableState.Vanished).Scale = scaleMult;
		moBtn.State(Button.EStableState.Vanished).Scale = 1f;
		moBtn.State(Button.EStableState.Vanished).Position = entity.CenterPos;
		
		// Worked value: 0.9 × 0.93 = 0.837.
		moBtn.State(Button.EStableState.Selected).Scale = scaleMult * 0.93f;
		moBtn.State(Button.EStableState.Selected).Position = entity.CenterPos;
		
		moBtn.State(Button.EStableState.Done).Position = entity.CenterPos;
		// Worked value: 0.9 × 0.83 × 0.83 = 0.9 × 0.6889 ≈ 0.62, which is the main-menu Done scale
		// times 0.9.
		moBtn.State(Button.EStableState.Done).Scale = scaleMult * 0.83f * 0.83f;
		moBtn.State(Button.EStableState.Done).Alpha = 0.2f;
		return moBtn;
	}
	/// <summary>
	/// Initial, Normal, FadedOut and Vanished all share scale 0.885, so the button only changes
	/// size when Selected (0.75) or Done (0.8).
	/// </summary>
	public static Button CreatePowerupButton(Entity2D entity)
	{
		var moBtn = new Button(entity);
		moBtn.State(Button.EStableState.Initial).Scale = 0.885f;
		moBtn.State(Button.EStableState.Initial).Alpha = 0.4f;
		moBtn.State(Button.EStableState.Initial).Position = entity.CenterPos;
		
		moBtn.State(Button.EStableState.Normal).Scale    = 0.885f;
		moBtn.State(Button.EStableState.Normal).Position = entity.CenterPos;
		
		moBtn.State(Button.EStableState.FadedOut).Scale    = 0.885f;
		moBtn.State(Button.EStableState.FadedOut).Position = entity.CenterPos;
		
		moBtn.State(Button.EStableState.Vanished).Scale = 0.885f;
		moBtn.State(Button.EStableState.Vanished).Position = entity.CenterPos;
		
		moBtn.State(Button.EStableState.Selected).Scale = 0.75f;
		moBtn.State(Button.EStableState.Selected).Position = entity.CenterPos;
		
		moBtn.State(Button.EStableState.Done).Position = entity.CenterPos;
		moBtn.State(Button.EStableState.Done).Scale = 0.8f;
		moBtn.State(Button.EStableState.Done).Alpha = 0.2f;
		return moBtn;
	}
	/// <summary>
	/// Sets positions only, leaving every state's scale and alpha as Button provides them.
	/// </summary>
	public static Button CreateSimpleButton(Entity2D entity)
	{
		var moBtn = new Button(entity);
		moBtn.State(Button.EStableState.Initial).Position = entity.CenterPos;		
		moBtn.State(Button.EStableState.Normal).Position = entity.CenterPos;		
		moBtn.State(Button.EStableState.FadedOut).Position = entity.CenterPos;		
		moBtn.State(Button.EStableState.Vanished).Position = entity.CenterPos;		
		moBtn.State(Button.EStableState.Selected).Position = entity.CenterPos;		
		moBtn.State(Button.EStableState.Done).Position = entity.CenterPos;
		return moBtn;
	}
	
	/// <summary>
	/// Gives all six states alpha 0.5 and scale 1, so the button stays half-transparent and never
	/// changes size, whatever state it is in. Positions are not touched.
	/// </summary>
	public static void DisableButton(Button button)
	{				
		button.State(Button.EStableState.Initial).Alpha = 0.5f;
		button.State(Button.EStableState.Initial).Scale = 1.0f;
		button.State(Button.EStableState.Normal).Alpha = 0.5f;
		button.State(Button.EStableState.Normal).Scale = 1.0f;
		button.State(Button.EStableState.Done).Alpha = 0.5f;
		button.State(Button.EStableState.Done).Scale = 1.0f;

		button.State(Button.EStableState.FadedOut).Alpha = 0.5f;
		button.State(Button.EStableState.FadedOut).Scale = 1.0f;
		button.State(Button.EStableState.Normal).Alpha = 0.5f;
		button.State(Button.EStableState.Normal).Scale = 1.0f;

		button.State(Button.EStableState.Selected).Alpha = 0.5f;
		button.State(Button.EStableState.Selected).Scale = 1.0f;
		
		button.State(Button.EStableState.Vanished).Alpha = 0.5f;
		button.State(Button.EStableState.Vanished).Scale = 1.0f;
	}
	/// <summary>
	/// Same as DisableButton but fully opaque: every state has alpha 1 and scale 1.
	/// </summary>
	public static void FreezeButton(Button button)
	{
		button.State(Button.EStableState.Initial).Alpha = 1.0f;
		button.State(Button.EStableState.Initial).Scale = 1.0f;
		button.State(Button.EStableState.Normal).Alpha = 1.0f;
		button.State(Button.EStableState.Normal).Scale = 1.0f;
		button.State(Button.EStableState.Done).Alpha = 1.0f;
		button.State(Button.EStableState.Done).Scale = 1.0f;
		
		button.State(Button.EStableState.FadedOut).Alpha = 1.0f;
		button.State(Button.EStableState.FadedOut).Scale = 1.0f;
		button.State(Button.EStableState.Normal).Alpha = 1.0f;
		button.State(Button.EStableState.Normal).Scale = 1.0f;
		
		button.State(Button.EStableState.Selected).Alpha = 1.0f;
		button.State(Button.EStableState.Selected).Scale = 1.0f;
		
		button.State(Button.EStableState.Vanished).Alpha = 1.0f;
		button.State(Button.EStableState.Vanished).Scale = 1.0f;
	}
	/// <summary>
	/// Writes back only the main-menu values for Initial scale and alpha, Vanished scale, Selected
	/// scale, and Done scale and alpha. The remaining scales and alphas keep whatever DisableButton
	/// or FreezeButton last set.
	/// </summary>
	public static void RestoreButton(Button button)
	{
		button.State(Button.EStableState.Initial).Scale = 1.1664001f;
		button.State(Button.EStableState.Initial).Alpha = 0.4f;
		button.State(Button.EStableState.Vanished).Scale = 1f;		
		button.State(Button.EStableState.Selected).Scale = 0.8649f;
		button.State(Button.EStableState.Done).Scale = 0.6889f;
		button.State(Button.EStableState.Done).Alpha = 0.2f;
	}
}
