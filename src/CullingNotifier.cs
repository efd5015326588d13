/*
 * Records whether the object's renderer is seen by any camera and passes Unity's OnBecameVisible
 * and OnBecameInvisible messages on to every delegate in the matching list. The Visible flag is
 * set before the callbacks run, so each callback reads the new state. Callers register by adding
 * delegates to the exposed lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class CullingNotifier : MonoBehaviour
{
	public delegate void OnBecameVisibleDelegate();
	public delegate void OnBecameInvisibleDelegate();

	public bool Visible = false;
	public List<OnBecameVisibleDelegate> m_OnBecameVisibleCallbacks = new List<OnBecameVisibleDelegate>();
	public List<OnBecameInvisibleDelegate> m_OnBecameInvisibleCallbacks = new List<OnBecameInvisibleDelegate>();

	public List<OnBecameVisibleDelegate> OnBecameVisibleCallbacks
	{
		get { return m_OnBecameVisibleCallbacks; }
	}

	public List<OnBecameInvisibleDelegate> OnBecameInvisibleCallbacks
	{
		get { return m_OnBecameInvisibleCallbacks; }
	}

	public void OnBecameVisible()
	{
		Visible = true;
		foreach( OnBecameVisibleDelegate del in OnBecameVisibleCallbacks )
		{
			del();
		}
	}

	public void OnBecameInvisible()
	{
		Visible = false;
		foreach( OnBecameInvisibleDelegate del in OnBecameInvisibleCallbacks )
		{
			del();
		}
	}
}
