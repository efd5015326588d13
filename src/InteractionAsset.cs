using UnityEngine;

/// <summary>
/// Data-only asset describing one interaction animation; it holds no logic, so whatever plays it
/// decides how the name, duration and toggle flag are used.
/// </summary>
[CreateAssetMenu(fileName="New InteractionAsset", menuName="Asset Objects/Animation/Interaction Asset")]
public class InteractionAsset : ScriptableObject 
{
	public string m_AnimationName;              // Name of animation to play for interaction
	public float m_Duration;                    // The length of the animation
	public bool m_Toggle;                   // Toggleable interaction - ie, opening doors - Will reverse the animation played instead of replaying from start.

    [Tooltip("The TrackingInfo incase the amount of times the animation is played wants to be recorded")]
    public TrackingInfo m_Tracker;
}
