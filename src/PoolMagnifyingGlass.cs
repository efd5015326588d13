using UnityEngine;

/// <summary>
/// The rock pool's magnifying glass: the object that the pool game places under the player's
/// finger, and that the hover progress bar follows.
/// </summary>
public class PoolMagnifyingGlass : MonoBehaviour
{
}
