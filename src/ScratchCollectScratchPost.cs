/*
 * A collectable that must be scratched first. GiveScratch wears down the remaining amount, and
 * finished turns true at zero. Its collider is re-enabled on spawn and disabled once collected.
 */
using UnityEngine;

public class ScratchCollectScratchPost : ObjectCollectable 
{
	[SerializeField] private float m_ScratchLength = 5f;

	private float m_ScratchRemaining;

	public float scratchLength { get { return m_ScratchLength; } }
	public bool finished { get { return m_ScratchRemaining <= 0f; } }

	protected override void Awake()
	{
		base.Awake();
		m_ScratchRemaining = m_ScratchLength;
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();
		m_ScratchRemaining = m_ScratchLength;
		Collider col = this.GetComponent(typeof(Collider)) as Collider;
		if(col!=null)
		{
			col.enabled = true;
		}
	}


	public void GiveScratch(float scratchAmount)
	{
		// Scaled by frame time: length 5 with 10 px moved per 0.02 s frame loses 0.2 a frame and
		// finishes after 25 frames.
		m_ScratchRemaining -= scratchAmount* Time.deltaTime;
	}

	protected override void OnCollected()
	{
		base.OnCollected();
		Collider col = this.GetComponent(typeof(Collider)) as Collider;
		if(col!=null)
		{
			col.enabled = false;
		}
	}


}
