using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handles the updating of each component of the Click and Collect mini-game.
/// Handles scoring, and the flow of the game.
/// </summary>
public abstract class ClickCollectMain<SettingsType> : MiniGameMain<SettingsType> where SettingsType : ClickCollectSettings
{
    [SerializeField]
    private ParticleSystem[] m_EffectsToActivateOnStart;
    protected RunnerWorld m_World;

    //A dictionary that maps the prefab ID of each collectable to an int that represents the number of 
    //collectables of that type the player has collected
    Dictionary<int, int> m_PerCollectableScore;

    //Handled separately from the base class's score, because we don't
    //want to notify of the score changing, we want to notify of a
    //collectable of given type changing.


    protected Transform worldTransform { get { return m_World.transform; } }
    
    CameraBoom m_CameraBoom;
    Camera m_Camera;

    public override void Awake()
    {
        base.Awake();
        // Disabled until GameStart so FixedUpdate does not run while the game is only loaded or
        // prepared.
        enabled = false;

        m_PerCollectableScore = new Dictionary<int, int>();
        
        m_Camera = Camera.main;
        m_CameraBoom = m_Camera.GetComponent(typeof(CameraBoom)) as CameraBoom;

        m_World = GetComponent(typeof(RunnerWorld)) as RunnerWorld;
        // The world stays disabled and hidden until PrepareGame calls InitWorld, so nothing moves
        // or shows before the game is chosen.
        m_World.enabled = false;
        worldTransform.gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        // Skipping here freezes world movement and per-tick logic while paused or after the game
        // stops.
        if(m_bGamePaused || !m_bGameRunning)
            return;

        // The world is moved before ActiveUpdate, so subclass logic sees this tick's positions.
        UpdateWorld();
        ActiveUpdate();
    }

    protected abstract void UpdateWorld();
    protected abstract void ActiveUpdate();

    /// <summary>
    /// Called just before the mini-game is actually started to run.
    /// So set up any things you need to before the player taps the 'Start' button.
    /// </summary>
    /// <returns>True if the game successfully prepared the settings and so can continue</returns>
    public override bool PrepareGame()
    {
        // When the base setup fails, the world and camera are left untouched.
        if(!base.PrepareGame()) return false;

        m_World.enabled = true;
        // InitWorld is called before the world object is shown, so it never appears in a
        // half-set-up state.
        m_World.InitWorld();
        worldTransform.gameObject.SetActive(true);
        
        m_CameraBoom.ApplySettings(m_Settings.cameraSettings);

        if(m_EffectsToActivateOnStart != null)
            foreach(ParticleSystem particles in m_EffectsToActivateOnStart)
                particles.Play();
        
        return true;
    }

    /// <summary>
    /// Called after the player has selected the mini game to start from the start screen.
    /// ie: the player has tapped the 'Start' button. OR immediately after PrepareGame, if
    /// no settings or setup items were being downloaded during loading.
    /// 
    /// Enables the component so that the FixedUpdate() calls start.
    /// </summary>
    /// <returns>True if the game successfully starts running</returns>
    public override bool GameStart()
    {
        if(!base.GameStart()) return false;

        enabled = true;

        return true;
    }

    public override void CleanUpGame()
    {
        // The camera is reset before base cleanup so it stops following a target that cleanup may
        // remove.
        m_CameraBoom.ResetToDefaults();
        m_CameraBoom.SetTarget(null, false, false);

        base.CleanUpGame();

        // clear out the extra colectables that may have been spawned along the way
        IEnumerator worldChildren =  worldTransform.transform.GetEnumerator();
        // Only children holding a PoolComponent are cleared; other children of the world stay in
        // place.
        while( worldChildren.MoveNext() )
        {
            var child = worldChildren.Current as Transform;
            if(child == null) continue;
            
            var childPool = child.GetComponent(typeof(PoolComponent)) as PoolComponent;
            if(childPool) PoolComponent.DestroyAll(childPool);
        }

        // Per-type counts go back to empty, so the next game starts with no keys at all.
        m_PerCollectableScore.Clear();

        if(m_EffectsToActivateOnStart != null)
            foreach(ParticleSystem particles in m_EffectsToActivateOnStart)
                particles.Stop();
    }

    public override void OnReset()
    {
        base.OnReset();

        m_PerCollectableScore.Clear();

        // After a reset the game runs again at once, without another GameStart.
        m_bGameRunning = true;
    }

    public override bool CloseGame()
    {
        if(!base.CloseGame()) return false;

        CleanUpGame();
        m_World.enabled = false;
        // CleanUp runs even though CleanUpGame has already cleared pooled children.
        m_World.CleanUp(); // just to make sure

        return true;
    }


    /// <summary>
    /// Called when the MobileInput detects an OnDrag call this MiniGameMain.
    /// This means the player is dragging their finger across the screen.
    /// </summary>
    /// <param name="touch">The entire history of the player's finger during the drag</param>
    public void MESSAGE_OnDrag(MobileInput.C_TouchExtended touch)
    {
        if(!m_bGameRunning || m_bGamePaused) return;
        // A drag reports its first touch with phase Began, so each finger yields at most one tap.
        if(touch.phase != TouchPhase.Began) return; // only handle taps that have just 'began' -- not during the drag

        RaycastHit hitInfo;
        Ray ray = m_Camera.ScreenPointToRay(touch.position);
        // A hit counts only within 40 units of the camera and only on the configured clickable
        // layers.
        if(Physics.Raycast(ray, out hitInfo, 40.0f, m_Settings.clickableLayers))
        {
            ClickCollectCollectable collectable = hitInfo.collider.GetComponent(typeof(ClickCollectCollectable)) as ClickCollectCollectable;
            // Checking collected stops a second tap on the same item from scoring it twice.
            if(collectable != null && !collectable.collected)
            {
                collectable.Collect(this);

                OnCollectableGained(collectable);
            }
        }
    }

    protected virtual void OnCollectableGained(ClickCollectCollectable collectable)
    {
        // The first pickup of a prefab type creates its entry at zero, so the increment below
        // gives a count of 1.
        if(!m_PerCollectableScore.ContainsKey(collectable.prefabId))
            m_PerCollectableScore.Add(collectable.prefabId, 0);

        m_PerCollectableScore[collectable.prefabId] ++;
    }
}

public class ClickCollectSettings : MinigameSettings
{
    [GroupHeader("Gameplay")]
    [Tooltip("The settings to apply to the camera when the game is selected")]
    [SerializeField] protected CameraBoom.Settings m_CameraBoomSettings;
    /// <summary>
    /// A collectable on any layer outside this mask can never be tapped.
    /// </summary>
    [Tooltip("The object layers of the collectables in the environment that the player can click")]
    [GroupHeader("Gameplay")]
    [SerializeField] protected LayerMask m_ClickableLayers;

    [GroupHeader("Gameplay")]
    [Tooltip("How fast the game should move along")]
    [SerializeField] protected float m_MoveSpeed = 3.0f;


    public float moveSpeed { get { return m_MoveSpeed; } }
    public CameraBoom.Settings cameraSettings { get { return m_CameraBoomSettings; } }

    public LayerMask clickableLayers { get { return m_ClickableLayers; } }
}
