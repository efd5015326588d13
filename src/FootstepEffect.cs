using System;
using UnityEngine;

/// <summary>
/// The footstep of one surface: its particles (a burst of ParticleEmitCount placed at the emitter
/// offset and facing, or a looping emitter kept at the offset) and its sound.
/// </summary>
[Serializable]
public class FootstepEffect
{
	public EEnvironment Environment;
	public ParticleSystem ParticlesPrefab;
	public bool IsLoopingEffect;
	public Vector3 EmitterOffset;
	public Vector3 EmitterForwardVector = Vector3.forward;
	public int ParticleEmitCount = 1;
	public AudioVariationAsset Sfx;
}
