/*
 * Asset naming a tracked value by key and sprite; keyHash caches the key's hash, recomputing
 * whenever the cached value is zero.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New TrackingInfo", menuName = "Asset Objects/Challenge Tracking/Tracker")]
public class TrackingInfo : ScriptableObject
{
  [Localize]
  [Tooltip("A unique identifier for this object")]
  public string m_Key;

  [Tooltip("The name of the sprite found on the atlas")]
  public string m_SpriteName;

  int m_KeyHash = 0;
  public int keyHash { get { return m_KeyHash == 0 ? m_KeyHash = m_Key.GetHashCode() : m_KeyHash; } }
}
