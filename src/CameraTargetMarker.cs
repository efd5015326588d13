using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
 public class CameraTargetMarker : MonoBehaviour
 {
	// We need to hold onto all the cameratargets associated with this marker in order to find
	// the right neighbor in edit mode.
	[HideInInspector]
	public List<CameraTarget> m_CameraTargets = new List<CameraTarget>();
};
