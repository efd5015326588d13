using UnityEngine;




//this can be attached to any object that is cluttering the heirarchy and will be disabled in any build that isnt a debug build.
public class OnlyInDebugBuild : MonoBehaviour 
{
	/// <summary>
	/// Disables only this component. The object itself stays active in the editor and in debug
	/// builds.
	/// </summary>
	void Start () 
	{
		this.enabled = false;

		// Deactivates the whole object, and so its children, in release players only.
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
			this.gameObject.SetActive(false);
		}
	}
}
