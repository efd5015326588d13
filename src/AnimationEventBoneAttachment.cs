/*
 * Spawns one hidden copy of a prefab under a chosen bone when the object wakes, then lets
 * animation events toggle it: ShowObject and HideObject act only when the string they receive
 * equals m_EventName, and Reset hides it again.
 */
using UnityEngine;

public sealed class AnimationEventBoneAttachment : MonoBehaviour
{
  [Tooltip("When the animation event fires off it's event, you should pass this name as a string.")]
  [SerializeField] private string m_EventName;
  
  [Space]
  [Tooltip("The prefab that will be attached to the bone.")]
  [SerializeField] private GameObject m_PrefabToSpawn;
  [Tooltip("The bone should be in this model. This will be the one that the object is attached to.")]
  [SerializeField] private Transform m_BoneAttachment;

  [SerializeField] private Vector3 m_Position = Vector3.zero;
  [SerializeField] private Vector3 m_Rotation = Vector3.zero;
  [SerializeField] private Vector3 m_Scale = Vector3.one;

  private GameObject m_CacheSpawnObject;

  private void Awake()
  {
    if(m_PrefabToSpawn)
    {
      m_CacheSpawnObject = Instantiate(m_PrefabToSpawn);
      m_CacheSpawnObject.SetActive(false);
      Transform objectTransform = m_CacheSpawnObject.transform;
      // Passing false keeps the prefab's own world placement out of it, so the serialized
      // position, Euler rotation and scale below are applied relative to the bone.
      objectTransform.SetParent(m_BoneAttachment, false);
      objectTransform.localPosition = m_Position;
      objectTransform.localRotation = Quaternion.Euler(m_Rotation);
      objectTransform.localScale = m_Scale;
    }
  }

  public void ShowObject(string p_Name)
  {
    if(m_EventName == p_Name && m_CacheSpawnObject != null)
    {
      m_CacheSpawnObject.SetActive(true);
    }
  }

  public void HideObject(string p_Name)
  {
    if(m_EventName == p_Name && m_CacheSpawnObject != null)
    {
      m_CacheSpawnObject.SetActive(false);
    }
  }

  /// <summary>
  /// Unity also calls a public Reset in the editor; with no spawned copy it does nothing.
  /// </summary>
  public void Reset()
  {
    if(m_CacheSpawnObject != null)
    {
      m_CacheSpawnObject.SetActive(false);
    }
  }
}
