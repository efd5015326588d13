using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// The input events that can start a tween or animation.
	/// </summary>
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
	
	public enum Direction
	{
		/// <summary>
		/// The sign is the play direction. Toggle, at 0, reverses whatever direction is current.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	// What to do when the Play happens while it's already playing
	public enum EnableCondition
	{
		DoNothing = 0,			// Don't do anything if it's already playing
		EnableThenPlay = 1,		// Enable and play from the beginning (match the current playing state)
	}
	
	// What to do when the tween finishes to make it return back to its original state
	public enum DisableCondition
	{
		/// <summary>
		/// The sign matches Direction: -1 disables after reverse play, 1 after forward play.
		/// </summary>
		DisableAfterReverse = -1,	// If possible, disables tween game objects when playing in reverse
		DoNotDisable = 0,			// Don't disable tween game objects when tween finishes
		DisableAfterForward = 1,	// If possible, disables tween game objects when playing forward and finished
	}
}
