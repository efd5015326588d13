/*
 * Activates, deactivates or toggles its own game object, with Toggle reading activeSelf to choose.
 */
using UnityEngine;

public sealed class GameObjectActivation : MonoBehaviour
{
	public void Activate()
	{
		gameObject.SetActive( true );
	}

	public void Deactivate()
	{
		gameObject.SetActive( false );
	}

	public void Toggle()
	{
		if ( gameObject.activeSelf )
		{
			Deactivate();
		}
		else
		{
			Activate();
		}
	}
}
