using UnityEngine;

/// <summary>
/// An authored dialogue line: its localisation key and how long it shows (0 waits until it is
/// dismissed).
/// </summary>
[CreateAssetMenu(fileName = "New Dialogue", menuName = "Asset Objects/Dialogue")]
public class DialoguePlayerAsset : ScriptableObject
{
    [Localize("Dialogue")]
    public string m_DialogueKey;
    public float m_Duration = 0.0f;
}
