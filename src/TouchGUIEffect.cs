using UnityEngine;

public class TouchGUIEffect : MonoBehaviour, IWorldTouchListener
{
	private const float m_MouseMoveThreashold = 0.1f;
	/// <summary>
	/// This squared threshold lets distance checks compare against sqrMagnitude without taking a
	/// square root.
	/// </summary>
	private const float m_MouseMoveThreasholdSqr = m_MouseMoveThreashold * m_MouseMoveThreashold;

    public MobileInput m_WorldInputScript;

	public GameObject m_EffectRoot;
	public Object m_EffectPrefab;
	public int m_SpriteDepth;

	private Vector3 m_PrevMousPos = Vector3.zero;

    public TouchPhase m_Trigger;
    public float m_EffectLifeTime = -1.0f;

    private void Start()
    {
        // Only use the input script for events that can fire on each tap, that or we simply miss this frame   
        if(m_WorldInputScript != null)
        {
		    // With an input script, effects come only from its callbacks. Without one, Update
		    // polls Input.touches directly, so only one path runs.
		    m_WorldInputScript.AddWorldTouchListener(this);
        }
    }

	void OnDestroy()
	{
		if(m_WorldInputScript != null)
		{
			m_WorldInputScript.RemoveWorldTouchListener(this);
		}
	}

    public void OnWorldTouch(MobileInput.C_TouchExtended exTouch, Collider col)
    {
        if(exTouch.phase == m_Trigger)
        {
            CreateEffect(exTouch.position);
        }
    }

	private void Update()
	{
        // Don't use the input script for moved or still events, as these won't fire multiple events if the finger doesn't move
        if(m_WorldInputScript == null)
        {
            // The Touches collection has all touches, including those that have been lifted added when this thing was still in the 'Began' state, it's MUCH more accurate
            foreach(Touch touch in Input.touches)
            {
                // Every touch in the matching phase spawns its own effect, so multitouch gives one
                // effect per finger.
                if(touch.phase == m_Trigger)
                {
                    CreateEffect(touch.position);
                }
            }
        }
	}

    private void CreateEffect(Vector3 pos)
    {
        if (m_EffectRoot == null || m_EffectPrefab == null)
        {
            return;
        }

        float pixelSizeAdjustment = 1.0f;

        if (m_EffectRoot != null)
        {
            // Screen pixel coordinates are scaled into the UI root's space so the effect appears
            // under the touch.
            pixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(m_EffectRoot);
        }

        GameObject go = Object.Instantiate(m_EffectPrefab) as GameObject;
        go.transform.parent = m_EffectRoot.transform;
        go.transform.localPosition = pos * pixelSizeAdjustment;

        UISprite sprite = go.GetComponent<UISprite>();

        if(sprite != null)
        {
            sprite.depth = m_SpriteDepth;
        }

        // A zero or negative lifetime, including the default of -1, leaves the effect alive. It is
        // then up to the prefab to remove itself.
        if(m_EffectLifeTime > 0.0f)
        {
            Object.Destroy(go, m_EffectLifeTime);
        }
    }
}
