/*
 * Keeps a scene-wide instance that is found lazily and then cached, plus an AudioSource stack that
 * Awake creates empty; the getter searches the scene only while nothing is cached.
 */
using UnityEngine;
using System.Collections;

/*
 * Allows the reuse of AudioSources for performance
 * */
using System.Collections.Generic;
using UnityEngine.Audio;

public sealed class AudioSourcePool : MonoBehaviour
{
	static AudioSourcePool s_Instance;
	public static AudioSourcePool instance { get { return s_Instance != null ? s_Instance : s_Instance = Object.FindObjectOfType<AudioSourcePool>(); } }

	Stack<AudioSource> m_PoolStack;

	void Awake()
	{
		m_PoolStack = new Stack<AudioSource>();
	}
}
