/*
 * Asset pairing an ambience audio variation with a fade-in time and a fade-out time, each
 * defaulting to 1.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "New EnvironmentAmbience", menuName = "Asset Objects/Audio/Environment Ambience" )]
public class EnvironmentAmbience : ScriptableObject {

	public AudioVariationAsset m_Ambience;
	public float m_FadeInTime 		= 1.0F;
	public float m_FadeFadeOutTime 	= 1.0F;
}
