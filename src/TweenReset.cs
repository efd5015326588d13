using UnityEngine;

/// <summary>
/// Resets any and all tweenining on this object
/// </summary>
public class TweenReset : MonoBehaviour 
{
    /// <summary>
    /// Should we start every tween after we've reset them?
    /// Use this for ingame UI elements that should play every time they become visible again
    /// </summary>
    public bool m_PlayOnReset = true;

    /// <summary>
    /// Call to reset all tweens
    /// </summary>
    public void ResetTweens()
    {
        ResetTweens(m_PlayOnReset);
    }

    /// <summary>
    /// Resets the tweens.
    /// </summary>
    public void ResetTweens(bool p_PlayOnReset)
    {
        UITweener[] tweens = GetComponents<UITweener>();

        if(p_PlayOnReset)
        {
            for(int i = 0, length = tweens.Length; i < length; ++i)
            {
                // Each tween is reset to its start without playing, then played forward, so every
                // reset replays from the beginning.
                tweens[i].Reset(false);
                tweens[i].Play(true);
            }
        }
        else
        {
            // Still reset them, but stop them from happening
            for(int i = 0, length = tweens.Length; i < length; ++i)
            {
                tweens[i].Reset(false);
                // Disabling each tween keeps it at its reset start state and stops it from
                // advancing.
                tweens[i].enabled = false;
            }
        }
    }
}
