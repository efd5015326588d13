using UnityEngine;

/// <summary>
/// Plays a pet's one-off animations of one family ("AmbientInteraction" idles, "OutfitChange"
/// reactions) through the animator triggers of their names.
/// </summary>
public class AmbientInteraction : MonoBehaviour
{
    public string m_TriggerName = "AmbientInteraction";
    /// <summary>
    /// The family's animations, one of which ForcePlay picks at random.
    /// </summary>
    public string[] m_Animations = new string[0];

    public void ForcePlay()
    {
        if (m_Animations.Length > 0)
        {
            Play(m_Animations[Random.Range(0, m_Animations.Length)]);
        }
    }

    public void Play(string p_Name)
    {
        Animator animator = GetComponentInChildren<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(p_Name);
        }
    }
}
