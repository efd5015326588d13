/*
 * Destroys its GameObject once the tracked value for m_Info reaches m_TargetCount, checking at
 * Start and again on every change of that value; with m_DestroyOnStart set, only the component is
 * removed after that first check, and OnDestroy drops the subscription.
 */
using UnityEngine;

public sealed class DisableWhenCollected : MonoBehaviour
{
  [SerializeField] private TrackingInfo m_Info;
  [SerializeField] private bool m_DestroyOnStart;
  [SerializeField] [Tooltip("")]
  private int m_TargetCount = 1;

  private TrackedData m_Data;

  private void Start()
  {
    enabled = false;
    m_Data = PlayerStats.Instance.GetTrackedData(m_Info);
    m_Data.OnValueChanged += Evaluate;
    Evaluate();  
    if (m_DestroyOnStart && gameObject != null) 
    {
      Destroy(this);
    }
  }

  void OnDestroy()
  {
    if(m_Info != null)
    {
      m_Data = PlayerStats.Instance.GetTrackedData(m_Info);
      m_Data.OnValueChanged -= Evaluate;
    }
  }

  private void Evaluate()
  {
    if(m_Data != null && m_Data.value >= m_TargetCount)
    {
      Destroy(gameObject);
      m_Data.OnValueChanged -= Evaluate;
    }
  }
}
