using UnityEngine;

/// <summary>
/// Base class for a minigame character script. Will store character animation and state information
/// </summary>
public class MinigameCharacter : MonoBehaviour
{
	#region Constants & Statics

    /// <summary>
    /// The name of the character Speed parameter in the animation controller
    /// </summary>
	private const string kAnimParamSpeed = "Speed";

    /// <summary>
    /// The hash id of the character Speed parameter in the animation controller
    /// </summary>
	private readonly int m_AnimHashSpeed = Animator.StringToHash(kAnimParamSpeed);

	#endregion

	#region Vars
    /// <summary>
    /// Whether to use the net character as the character prefab
    /// </summary>
	[SerializeField]
	protected bool _useClientCharacter;

    /// <summary>
    /// The character prefab to use
    /// </summary>
	[SerializeField]
	protected GameObject _clientCharacterPrefab;

    /// <summary>
    /// The minigame that the character lives in
    /// </summary>
	protected IMiniGame m_MiniGame;

    /// <summary>
    /// Animator component that controls the character animations
    /// </summary>
	protected Animator m_Animator;

    /// <summary>
    /// The last set speed in the animator component
    /// </summary>
	private float m_LastSetSpeed;

	#endregion

	#region Properties
    /// <summary>
    /// Get the animator component found on the character
    /// </summary>
	public Animator animator
    {
        get{ return m_Animator; }
    }

    /// <summary>
    /// The last set speed in the animator component
    /// </summary>
    public float speed
    {
        get{ return m_LastSetSpeed; }
    }
	
	#endregion

	/// <summary>
	/// Awake this instance.
	/// Will disable the minigame character script until it is properly initialized by a minigame and
	/// will cache out all commonly used components
	/// </summary>
	protected virtual void Awake()
	{
		// Stays disabled until a minigame initialises it, so per-frame callbacks do not run
		// without a minigame.
		enabled = false; // Wait for Init to Enable
		// Searches children as well, because the animated model may sit below this object.
		m_Animator = GetComponentInChildren<Animator>();
	}
	
	/// <summary>
	/// Set the speed of the character in the animator.
	/// Params are normalzied
	/// </summary>
	/// <param name="targetSpeed">The normalalzied speed of the character</param>
	public void SetSpeed(float targetSpeed)
	{
		// Clamped to the range 0 to 1. For example, 1.4 is stored as 1 and -0.2 as 0, and the
		// speed getter returns the clamped value.
		m_LastSetSpeed = Mathf.Clamp(targetSpeed, 0, 1f);
		// Uses the hash cached at construction instead of the parameter name on every call.
		m_Animator.SetFloat(m_AnimHashSpeed, m_LastSetSpeed);
	}
}
