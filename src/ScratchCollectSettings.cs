/*
 * Base settings for scratch-collect minigames, exposing the camera boom settings read-only.
 */
using UnityEngine;

public abstract class ScratchCollectSettings : MinigameSettings 
{
	[GroupHeader("Gameplay")]
	[SerializeField] protected CameraBoom.Settings m_CameraSettings = null;

	public CameraBoom.Settings cameraSettings { get { return m_CameraSettings; } }
}
