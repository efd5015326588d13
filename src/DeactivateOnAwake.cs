using UnityEngine;

/// <summary>
/// Use this script to deactivate an object on awake. It deactivates the object,
/// then immediately destroys the script.
/// </summary>
[DisallowMultipleComponent]
public class DeactivateOnAwake : MonoBehaviour
{
	/// <summary>
	/// Destroy is deferred to frame end, but Awake runs only once, so the deactivation is not
	/// repeated.
	/// </summary>
	void Awake()
	{
		// Deactivate ourselves.
		gameObject.SetActive(false);

		// Destroy the script immediately.
		Destroy(this);
	}
}
