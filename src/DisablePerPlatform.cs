/*
 * Stores one Inspector bool per listed device field and switches its own component off in Start,
 * so it gets no per-frame callbacks.
 */
using UnityEngine;

public class DisablePerPlatform : MonoBehaviour {
	
	public bool iPhone4 = false;
	public bool iPhone4S = false;
	public bool iPhone5 = false;
	public bool iPhone5C = false;
	public bool iPhone5S = false;
	public bool iPodTouch4 = false;
	public bool iPodTouch5 = false;
	public bool iPad2 = false;
	public bool iPad3 = false;
	public bool iPad4 = false;
	public bool iPadMini = false;
	
	void Start () 
	{
		enabled = false;
	}
}
