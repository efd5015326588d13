/*
 * Lets animation events start or stop camera shakes by index into m_Shake, using the Shake
 * component found on the main camera at Start; an index at or past the list's end is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraShakeEvent : MonoBehaviour
{
  private Shake m_CameraShakeComponent;
  [SerializeField] private List<Shake.C_ShakeInfo> m_Shake = new List<Shake.C_ShakeInfo>();

  public void Start()
  {
    m_CameraShakeComponent = Camera.main.GetComponent(typeof(Shake)) as Shake;
  }

  public void CameraShakeStart(int p_Number)
  {
    if(m_CameraShakeComponent != null && p_Number < m_Shake.Count)
    {
      m_CameraShakeComponent.Play(m_Shake[p_Number]);
    }
  }

  public void CameraShakeStop(int p_Number)
  {
    if(m_CameraShakeComponent != null && p_Number < m_Shake.Count)
    {
      m_CameraShakeComponent.Remove(m_Shake[p_Number]);
    }
  }
} // CameraShakeEvent
