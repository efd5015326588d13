using UnityEngine;

public sealed class ActiveInfoReplace : MonoBehaviour
{
	// When info is this type, use it to replace the associated UILabel's text
	public InspectableObjectManager.eGameInfoDataType Type;
	public string Tag;


	#region MonoBehaviour Overrides

	/// <summary>
	/// Hands the label over to a GUILabelLink and then removes itself. With no UILabel it only logs
	/// an error and stays on the object.
	/// </summary>
	void Awake()
	{
		var label = gameObject.GetComponent(typeof(UILabel)) as UILabel;
		if (label != null)
		{
			GUILabelLink.SetLink(Tag, InspectableObjectManager.GetRefOfType(Type), label, false);
			label.enabled = true;
			Destroy(this);
		}
		else
		{
			Debug.LogError("Cannot use ActiveInfoReplace on a gameObject that does not use a UILabel link component.");
		}
	}

	#endregion
}
