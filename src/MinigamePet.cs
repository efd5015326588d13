/*
 * Base behaviour for a minigame pet, typed to the minigame class it belongs to. It stays disabled
 * until InitCharacter takes the pet prefab object, parents it under this transform, caches its
 * Animation and the return camera marker, and enables itself. DestroyCharacter stops the animation
 * and detaches the pet. The Play methods return a clip length so callers know how long to wait.
 */
using UnityEngine;

// Base class for minigame pet scripts
public class MinigamePet<MiniGameType> : MonoBehaviour, IMinigameCharacter
    where MiniGameType : class, IMiniGame
{
    public GameObject m_PetPrefab = null;

    public AnimationClip m_IdleAnim;
    public AnimationClip m_GameStartAnim;
    public AnimationClip m_GameOverAnim;
    public AnimationClip m_IntroAnim;
    public AnimationClip animIntro{ get{ return m_IntroAnim; } }
    public AnimationClip animGameOver { get { return m_GameOverAnim; } }
    public AnimationClip animGameStart { get { return m_GameStartAnim; } }
    protected GameObject m_PetInstance = null;
    protected Animation m_PetAnimation = null;
    protected CameraTargetMarker m_ReturnCameraTargetMarker = null;
    public bool m_UseClientPet = true;
    public float m_AnimBlendTime = 0.2f;

    protected MiniGameType m_MiniGame = null;

    void Start()
    {
        enabled = false;
    }

    public virtual void  InitCharacter(IMiniGame inMiniGame)
    {
        // The cast gives null when the minigame is not a MiniGameType.
        m_MiniGame = inMiniGame as MiniGameType;
        if (m_PetPrefab == null)
        {
            Debug.LogWarning("m_PetPrefab must be set in MinigamePet!");      
            return;
        }

        // The prefab object itself is reparented here; no copy is instantiated.
        m_PetInstance = m_PetPrefab;
        m_PetInstance.transform.parent = transform;
        m_ReturnCameraTargetMarker = inMiniGame.GetReturnCameraTarget().m_PlayerMarker;
        m_PetAnimation = m_PetInstance.GetComponentInChildren<Animation>();
        // Stopped so that no clip plays until one of the Play methods is called.
        m_PetAnimation.Stop();
        enabled = true;
    }

    public void SetPosition(Vector3 inPosition)
    {
        transform.localPosition = inPosition;
    }

    public virtual void MoveTowards(Vector3 inTargetPosition) {}
    public virtual bool IsInDefaultState() { return false; }

    public virtual void DestroyCharacter()
    {
        enabled = false;
        if (m_PetInstance != null)
        {
            m_PetAnimation.Stop();
            m_PetInstance.transform.parent = null;
            m_PetInstance = null;
        }
    }

    public virtual void CleanUpCharacter() { }

    public virtual void ResumeDefaultState() {}

    /// <summary>
    /// The base class plays no start or game-over clip and reports a duration of zero. Subclasses
    /// override these to return their clip length.
    /// </summary>
    public virtual float PlayStartGameAnimation()
    {
        return 0;
    }

    public virtual float PlayGameOverAnimation()
    {
        return 0;
    }

    public virtual float PlayIntroAnimation()
    {
        // Plays the intro clip by name on the pet's Animation, which needs m_IntroAnim to be
        // assigned, and returns the clip's length in seconds.
        m_PetPrefab.GetComponentInChildren<Animation>().Play(m_IntroAnim.name);
        return m_IntroAnim.length;
    }

    /// <summary>
    /// Explicit interface implementation that hands back this behaviour's own transform.
    /// </summary>
    Transform IMinigameCharacter.transform
    {
        get 
        {
            return transform;
        }
    }
}
