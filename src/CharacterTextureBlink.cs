/*
 * Makes a character blink by swapping its renderer material's main texture between a normal face
 * and a blink face on a timer. Update adds up elapsed time and calls SwapState once the current
 * phase has lasted long enough. SwapState flips the phase, sets the texture, restarts the timer
 * and, when the eyes reopen, draws a random wait until the next blink. Awake must run first,
 * because it caches the property id and the material.
 */
using UnityEngine;
using System;

public sealed class CharacterTextureBlink : MonoBehaviour
{
	private const string kShaderTexturePropertyName = "_MainTex";

	[SerializeField]
	private float m_TimeInBlink = 0.1f;
	[SerializeField]
	private float m_MinTimeBetweenBlinks = 1.5f;
	[SerializeField]
	private float m_MaxTimeBetweenBlinks = 3.0f;

	[SerializeField]
	private Texture2D m_NormalFace = null;
	[SerializeField]
	private Texture2D m_BlinkFace = null;

	private Material m_Material = null;
	private float m_Time = 0.0f;
	private bool m_InBlink = false;
	private float m_WaitTime = 0.0f;

	private int m_ShaderTexturePropertyId = 0;

	private void Awake()
	{
		m_ShaderTexturePropertyId = Shader.PropertyToID( kShaderTexturePropertyName );

		Renderer r = GetComponent( typeof(Renderer) ) as Renderer;
		// Reading Renderer.material gives this renderer its own material instance, which is why
		// OnDestroy destroys it.
		m_Material = r.material;

		// Object must start in a non-blink state.
		m_InBlink = true;
		// Setting the flag to true and then swapping leaves it false, shows the normal face and
		// draws the first wait time.
		SwapState();
	}

	private void Update()
	{
		m_Time += Time.deltaTime;

		// Are we in a blink, or between blinks.
		if( m_InBlink )
		{
			if( m_Time > m_TimeInBlink )
			{
				SwapState();
			}
		}
		else
		{
			if( m_Time > m_WaitTime )
			{
				SwapState();
			}
		}
	}

	private void SwapState()
	{
		m_InBlink = !m_InBlink;

		// Blink or back to normal.
		m_Material.SetTexture( m_ShaderTexturePropertyId, m_InBlink == true ? m_BlinkFace : m_NormalFace );
		m_Time = 0.0f;

		if( m_InBlink == false )
		{
			// The wait is drawn only on entering the open-eyes phase, so a blink always lasts
			// m_TimeInBlink.
			m_WaitTime = UnityEngine.Random.Range( m_MinTimeBetweenBlinks, m_MaxTimeBetweenBlinks );
		}
	}

	private void OnDestroy()
	{
		Destroy( m_Material );
	}
}
