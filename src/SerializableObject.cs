using UnityEngine;

/// <summary>
/// Base for the components whose state is kept between runs: each saves, loads and reverts its
/// own values (in PlayerPrefs).
/// </summary>
public abstract class SerializableObject : MonoBehaviour
{
    public abstract void Save();
    public abstract void Load();
    public abstract void RevertSave();
}
