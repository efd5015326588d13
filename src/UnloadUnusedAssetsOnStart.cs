using UnityEngine;

public class UnloadUnusedAssetsOnStart : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// Frees assets loaded earlier that nothing in the new scene references.
		Resources.UnloadUnusedAssets();
	}
}
