using UnityEngine;

/// <summary>
/// Marks an object that is only there while editing; the GUIController removes it when the game
/// runs.
/// </summary>
public class DeleteAtRuntime : MonoBehaviour
{
    public void KillMe()
    {
        Destroy(gameObject);
    }
}
