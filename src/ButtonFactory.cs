/*
 * Configures the scale, alpha and position that a Button holds for each of its stable states:
 * Initial, Normal, FadedOut, Vanished, Selected and Done. The Setup methods adjust a button the
 * caller already built, the Create methods build one around an entity, and DisableButton
 * overwrites scale and alpha on an existing button. Each position assignment copies the entity's
 * CenterPos at the moment of the call, so moving the entity afterwards leaves the stored state
 * positions where they were.
 */
using UnityEngine;


public class ButtonFactory
{
	public ButtonFactory()
	{
	}


	/// <summary>
	/// Initial starts small and half transparent (scale 0.3, alpha 0.5), and Done blows up to scale
	/// 5 at alpha 0.34. Fields not set here, such as Normal's scale or Selected's alpha, keep
	/// whatever the button already held.
	/// </summary>
	public static void SetupPremiumChooseSideButton( Button button )
	{
		Entity2D entity = button.Entity;
		
		button.State( Button.EStableState.Initial ).Scale = 0.3f;
		button.State( Button.EStableState.Initial ).Alpha = 0.5f;
		button.State( Button.EStableState.Initial ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Normal ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.FadedOut ).Scale = 0.9f;
		button.State( Button.EStableState.FadedOut ).Alpha = 0.5f;
		button.State( Button.EStableState.FadedOut ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Vanished ).Scale = 1.0f;
		button.State( Button.EStableState.Vanished ).Alpha = 0.0f;
		button.State( Button.EStableState.Vanished ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Selected ).Scale = 0.9f;
		button.State( Button.EStableState.Selected ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Done ).Scale = 5.0f;
		button.State( Button.EStableState.Done ).Alpha = 0.34f;
		button.State( Button.EStableState.Done ).Position = entity.CenterPos;
	}


	/// <summary>
	/// Initial, FadedOut, Vanished and Selected get the same values as the premium variant. Only
	/// Done differs: it stays at scale 0.9 and full alpha instead of growing and fading.
	/// </summary>
	public static void SetupChaosChooseSideButton( Button button )
	{
		Entity2D entity = button.Entity;
		
		button.State( Button.EStableState.Initial ).Scale = 0.3f;
		button.State( Button.EStableState.Initial ).Alpha = 0.5f;
		button.State( Button.EStableState.Initial ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Normal ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.FadedOut ).Scale = 0.9f;
		button.State( Button.EStableState.FadedOut ).Alpha = 0.5f;
		button.State( Button.EStableState.FadedOut ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Vanished ).Scale = 1.0f;
		button.State( Button.EStableState.Vanished ).Alpha = 0.0f;
		button.State( Button.EStableState.Vanished ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Selected ).Scale = 0.9f;
		button.State( Button.EStableState.Selected ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Done ).Scale = 0.9f;
		button.State( Button.EStableState.Done ).Alpha = 1.0f;
		button.State( Button.EStableState.Done ).Position = entity.CenterPos;
	}
	
	/// <summary>
	/// Differs from the other two side buttons in FadedOut and Vanished, which both use scale 0.9
	/// and alpha 0.75. The vanished order button therefore stays partly visible, while Done grows
	/// to scale 5 at alpha 0.34.
	/// </summary>
	public static void SetupOrderChooseSideButton( Button button )
	{
		Entity2D entity = button.Entity;
		
		button.State( Button.EStableState.Initial ).Scale = 0.3f;
		button.State( Button.EStableState.Initial ).Alpha = 0.5f;
		button.State( Button.EStableState.Initial ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Normal ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.FadedOut ).Scale = 0.9f;
		button.State( Button.EStableState.FadedOut ).Alpha = 0.75f;
		button.State( Button.EStableState.FadedOut ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Vanished ).Scale = 0.9f;
		button.State( Button.EStableState.Vanished ).Alpha = 0.75f;
		button.State( Button.EStableState.Vanished ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Selected ).Scale = 0.9f;
		button.State( Button.EStableState.Selected ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Done ).Scale = 5.0f;
		button.State( Button.EStableState.Done ).Alpha = 0.34f;
		button.State( Button.EStableState.Done ).Position = entity.CenterPos;
	}
	
	/// <summary>
	/// Builds a button whose Initial state is about 1.17 times its size at 40% alpha. Selected
	/// shrinks it to about 0.86, and Done to about 0.69 at alpha 0.2. Normal and FadedOut get only
	/// a position and keep their existing scale and alpha.
	/// </summary>
	public static Button CreateMainMenuButton( Entity2D entity )
	{
		Button button = new Button( entity );
		
		button.State( Button.EStableState.Initial ).Scale = 1.1664001f;
		button.State( Button.EStableState.Initial ).Alpha = 0.4f;
		button.State( Button.EStableState.Initial ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Normal ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.FadedOut ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Vanished ).Scale = 1.0f;
		button.State( Button.EStableState.Vanished ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Selected ).Scale = 0.8649f;
		button.State( Button.EStableState.Selected ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Done ).Position = entity.CenterPos;
		button.State( Button.EStableState.Done ).Scale = 0.6889f;
		button.State( Button.EStableState.Done ).Alpha = 0.2f;
		
		return button;
	}
	
	/// <summary>
	/// Only pins every state's position to the entity's current centre. Scale and alpha are left as
	/// the new Button set them.
	/// </summary>
	public static Button CreateSimpleButton( Entity2D entity )
	{
		Button button = new Button( entity );
		
		button.State( Button.EStableState.Initial ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Normal ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.FadedOut ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Vanished ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Selected ).Position = entity.CenterPos;
		
		button.State( Button.EStableState.Done ).Position = entity.CenterPos;
		
		return button;
	}
	
	/// <summary>
	/// Sets alpha 0.5 and scale 1 on all six states, so whichever state the button moves to, it
	/// shows as the same half-transparent, natural-size entity. Positions are not touched, so this
	/// can follow any factory method and override only its scale and alpha values.
	/// </summary>
	public static void DisableButton( Button button )
	{
		button.State( Button.EStableState.Initial ).Alpha = 0.5f;
		button.State( Button.EStableState.Initial ).Scale = 1;
		
		button.State( Button.EStableState.Normal ).Alpha = 0.5f;
		button.State( Button.EStableState.Normal ).Scale = 1;

		button.State( Button.EStableState.Done ).Alpha = 0.5f;
		button.State( Button.EStableState.Done ).Scale = 1;

		button.State( Button.EStableState.FadedOut ).Alpha = 0.5f;
		button.State( Button.EStableState.FadedOut ).Scale = 1;
		
		button.State( Button.EStableState.Normal ).Alpha = 0.5f;
		button.State( Button.EStableState.Normal ).Scale = 1;
		
		button.State( Button.EStableState.Selected ).Alpha = 0.5f;
		button.State( Button.EStableState.Selected ).Scale = 1;
		
		button.State( Button.EStableState.Vanished ).Alpha = 0.5f;
		button.State( Button.EStableState.Vanished ).Scale = 1;
	}
	
}
