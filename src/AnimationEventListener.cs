using UnityEngine;

public class AnimationEventListener : MonoBehaviour
{
  private AudioSource m_AudioSource;
  private AudioVariationAsset m_LastPlayedAsset;

  public void PlaySound(Object p_Object)
  {
    if(p_Object is AudioVariationAsset)
    {
      AudioVariationAsset audio = p_Object as AudioVariationAsset;
      // The same asset is not restarted while it is still playing.
      if(m_AudioSource != null && m_AudioSource.isPlaying && audio == m_LastPlayedAsset)
      {
        return;
      }
      // The previous sound is stopped only when the new one can interrupt, the last one is
      // interruptible and both use the same mixer group.
      if(m_LastPlayedAsset != null && audio.m_CanInterupt && m_LastPlayedAsset.m_Interuptable && audio.MixerGroup == m_LastPlayedAsset.MixerGroup)
      {
        StopSound();
      }
      m_AudioSource = audio.Play();
      m_LastPlayedAsset = audio;
    }
  }

  public void StopSound()
  {
    if(m_AudioSource != null && m_AudioSource.isPlaying)
    {
      m_AudioSource.Stop();
    }
  }
}
