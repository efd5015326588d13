/*
 * Collects the touchable world particles found at Start, then on Startle runs the touched action,
 * with false, on each one still active and enabled.
 */
using UnityEngine;

public class StartleThings : MonoBehaviour {
	private TouchableWorldParticle[] m_TouchableParticles;
	
	private void Start() {
		// Searched only once, so particles spawned later are never startled, and Startle must not
		// run before Start fills this array.
		m_TouchableParticles = FindObjectsOfType<TouchableWorldParticle>();
	}
	
	public void Startle() {
		for (int i = 0; i < m_TouchableParticles.Length; ++i) {
			// Destroyed, inactive or disabled particles are skipped.
			if (m_TouchableParticles[i] != null && m_TouchableParticles[i].isActiveAndEnabled) {
				m_TouchableParticles[i].ApplyTouchedAction(false);
			}
		}
	}
}
