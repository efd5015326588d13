/*
 * Spawns a set of selectable characters, cycles idle animations across them, and hands the one the
 * player touches over to the pet system. Start calls Spawn on each choice, and each spawned object
 * forwards touches to the singleton chooser, so MESSAGE_OnTouch receives the touched object and
 * matches its tag against choice names. After a pick, either the chosen animator's TurnExitDoor
 * state behaviour or a direct call runs TurnExitDoorOnStateEnter, which arms a countdown that
 * Update drains. When the countdown ends, the screen fades and FadeFinished switches the GUI
 * group, queues the camera target and despawns the choices through RemoveCharacters. Restart
 * despawns the pet child and reruns Start without the fade-in.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character Chooser controller. Spawns in initial set of characters for the player to select.
/// Broadcasts touch events through to the chooser when one is selected.
/// </summary>
public class CharacterChooser : MonoBehaviour, IAnimBehaviourTurnExitDoor
{
    /// <summary>
    /// Character data that is spawned into the world.
    /// </summary>
    [System.Serializable]
    public class CharacterChoice
    {
        /// <summary>
        /// Becomes the spawned object's tag and is the key MESSAGE_OnTouch matches touched objects
        /// against, and it also selects wearables through ApplyWearables.
        /// </summary>
        public string m_Name;
        public CameraTargetMarker m_Position;
        public GameObject m_ChooserPrefab;
        public GameObject m_CharacterPrefab;
        public AudioVariationAsset m_OnSelectAudioAsset;
		public string m_WelcomeAnimation = "Wave";
		public float m_WelcomeAnimationDuration = 1.0f;
        public int m_IdleAnimStart;
        public int m_IdleAnimEnd;
        public int m_CharacterAudioIdx;
        public TrackingInfo m_Tracker;
        /// <summary>
        /// Set by Spawn and cleared by Despawn, so it is null before the first Spawn and after any
        /// Despawn.
        /// </summary>
        GameObject m_PrefabInstance;

        /// <summary>
        /// Reads straight from the spawned instance, so it is only usable between Spawn and
        /// Despawn.
        /// </summary>
        public Animator Animator
        {
            get { return m_PrefabInstance.GetComponent<Animator>(); }
        }

        /// <summary>
        /// Does nothing without a chooser prefab, which leaves the instance null. Otherwise it
        /// places the prefab on the marker, adds touch forwarding to the chooser singleton, tags it
        /// with the name and adds customisation.
        /// </summary>
        public void Spawn()
        {
            if( m_ChooserPrefab == null )
            {
                return;
            }

            // Without a marker the character appears at the world origin with no rotation.
            if( m_Position == null )
            {
                m_PrefabInstance = Instantiate( m_ChooserPrefab, new Vector3( 0, 0, 0 ), Quaternion.identity ) as GameObject;
            }
            else
            {
                m_PrefabInstance = Instantiate( m_ChooserPrefab, m_Position.transform.position, m_Position.transform.rotation ) as GameObject;
            }

            // The cast with "as" yields null if Instantiate returns something other than a
            // GameObject, so nothing further is attached in that case.
            if( m_PrefabInstance == null )
            {
                return;
            }

            // ensure chooser listens to touches on chooser character
            TouchForwardEvent forwardTouch = m_PrefabInstance.AddComponent<TouchForwardEvent>();
            if( forwardTouch != null )
            {
                forwardTouch.m_ForwardOnTouch = true;
                // Forwarding targets the singleton, so a CharacterChooser must already be findable
                // in the scene when Spawn runs.
                forwardTouch.m_LinkedTarget = CharacterChooser.Instance.gameObject;
            }

            // apply name for selection messages
            m_PrefabInstance.tag = m_Name;

			// customise character appearance
			CustomisableCharacter customCharacter = m_PrefabInstance.AddComponent<CustomisableCharacter>();
			if( customCharacter != null )
			{
				customCharacter.ApplyWearables( m_Name );
			}
        }

        public void Despawn()
        {
            if( m_PrefabInstance != null )
            {
                Destroy( m_PrefabInstance );
                m_PrefabInstance = null;
            }
        }

        /// <summary>
        /// Only has an effect if the spawned prefab carries an AmbientInteraction component.
        /// </summary>
        public void PlayRandomAnimation()
        {
            AmbientInteraction ambientAnimation = m_PrefabInstance.GetComponent<AmbientInteraction>();
            if( ambientAnimation != null )
            {
                ambientAnimation.ForcePlay();
            }
        }

        /// <summary>
        /// Sets the named Animator bool to true and never clears it here, so the animator
        /// controller must handle resetting it.
        /// </summary>
        public void PlayAnimation( string p_Name )
        {
            Animator animComponent = m_PrefabInstance.GetComponent<Animator>();
            if( animComponent != null )
            {
                animComponent.SetBool( p_Name, true );
            }
        }
    }

    /// <summary>
    /// Start and Update draw the gap between idle animations from Random.Range over these two
    /// bounds. With both at 1.0, the gap is always one second.
    /// </summary>
    public float m_IdleAnimTimeMin = 1.0f;
    public float m_IdleAnimTimeMax = 1.0f;
    public CameraTarget m_CameraTarget;
    public DialoguePlayer m_DialoguePlayer;
    public DialoguePlayerAsset m_Dialogue;
    /// <summary>
    /// Seconds between arming the exit-door countdown and starting the fade to the hub.
    /// </summary>
    public float m_HubTransitionWait = 1.5f;
    public List< CharacterChoice > m_Choices = new List< CharacterChoice >();

    public event System.Action OnCharacterChosen
    {
        // Removing before adding means a handler subscribed twice is still invoked only once per
        // event.
        add { this.m_OnCharacterChosen -= value; this.m_OnCharacterChosen += value; }
        remove { this.m_OnCharacterChosen -= value; }
    }

    public event System.Action OnLeftCharacterChooser
    {
        add { this.m_OnLeftCharacterChooser -= value; this.m_OnLeftCharacterChooser += value; }
        remove { this.m_OnLeftCharacterChooser -= value; }
    }

    /// <summary>
    /// Falls back to a scene search when Awake has not yet set the field, and logs an error and
    /// returns null if no chooser exists.
    /// </summary>
    public static CharacterChooser Instance
    {
        get
        {
            if( m_Instance == null )
            {
                m_Instance = FindObjectOfType( typeof( CharacterChooser ) ) as CharacterChooser;
                if( m_Instance == null )
                {
                    Debug.LogError( "No CharacterChooser game object in the scene!" );
                }
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The first chooser to Awake claims the singleton, and later ones leave it unchanged.
    /// </summary>
    void Awake()
    {
        if( m_Instance == null )
        {
            m_Instance = this;
        }
    }
    /// <summary>
    /// Cleared by Restart so that rerunning Start skips the fade-in. It is never set back to true
    /// here.
    /// </summary>
    bool m_FadeOnStart = true;

    public void Restart()
    {
        PetManager.Instance.DespawnChild();
        m_FadeOnStart = false;
        this.Start();

    }

    /// <summary>
    /// Resets the selection state, spawns every choice, plays one idle animation at once and starts
    /// the intro dialogue. Restart calls this again, so every field it resets must be reset here.
    /// </summary>
    void Start()
    {
        m_PlayAmbientAnimations = true;
        m_HubTransitionDelay = 0.0f;
        m_Active = true;
        for( int idx = 0; idx < m_Choices.Count; ++idx )
        {
            m_Choices[ idx ].Spawn();
        }

        // m_CharacterToAnimate is kept between runs and wraps with modulo. With three choices it
        // goes 0, 1, 2, 0. The guard skips the step when the list is empty or has shrunk below the
        // stored index.
        if( m_Choices.Count > m_CharacterToAnimate )
        {
            m_Choices[ m_CharacterToAnimate ].PlayRandomAnimation();
            m_CharacterToAnimate = ( m_CharacterToAnimate + 1 ) % m_Choices.Count;
            m_TimeToAnimate = Random.Range( m_IdleAnimTimeMin, m_IdleAnimTimeMax );
        }

        // Clearing the choice lets MESSAGE_OnTouch accept a new pick after a Restart.
        m_ChosenCharacter = null;

        // start audio if any
        if( m_DialoguePlayer != null )
        {
            m_DialoguePlayer.Play( m_Dialogue, null );
        }

        // fade in
        if( m_FadeOnStart )
        {
            ScreenFade.Instance.StartFade( 0.0f, 0.5f, 0.1f, new Color(1.0f, 1.0f, 1.0f, 1.0f) );
        }
    }

    void Update()
    {
        if( !m_Active )
        {
            return;
        }

        // While the exit countdown runs, nothing else in Update executes. For example, with a 1.5
        // second wait at 60 fps, the fade starts on about the 90th frame, and the value is clamped
        // to zero so the fade is started only once.
        if( m_HubTransitionDelay > 0.0f )
        {
            m_HubTransitionDelay -= Time.deltaTime;
            if( m_HubTransitionDelay <= 0.0f )
            {
                m_HubTransitionDelay = 0.0f;
                ScreenFade.Instance.StartFadeWithCallback( m_CameraTarget.m_ScreenFade, FadeFinished );
            }
            return;
        }

        // if chooser message hasn't been called, update animations while it's active
        if( !m_PlayAmbientAnimations )
        {
            return;
        }

        m_TimeToAnimate -= Time.deltaTime;
        if( m_TimeToAnimate <= 0.0f && m_Choices.Count > m_CharacterToAnimate )
        {
            m_Choices[ m_CharacterToAnimate ].PlayRandomAnimation();
            m_CharacterToAnimate = ( m_CharacterToAnimate + 1 ) % m_Choices.Count;
            m_TimeToAnimate = Random.Range( m_IdleAnimTimeMin, m_IdleAnimTimeMax );
        }
    }

    /// <summary>
    /// Touches are ignored once a chosen character with a character prefab exists. A choice without
    /// a character prefab does not block later touches.
    /// </summary>
    void MESSAGE_OnTouch( GameObject p_Value )
    {
        if( p_Value == null || ( m_ChosenCharacter != null && m_ChosenCharacter.m_CharacterPrefab != null ) )
        {
            return;
        }

        Debug.Log( "Chosen Character : " + p_Value.name + " (" + p_Value.tag + ")" );

        // set selecting character in chooser and play welcoming animations
        for( int idx = 0; idx < m_Choices.Count; ++idx )
        {
            // If several choices share a name, the last one wins. Every choice that does not match
            // gets the AI_Wave bool set.
            if( p_Value.tag == m_Choices[ idx ].m_Name )
            {
                m_ChosenCharacter = m_Choices[ idx ];
            }
            else
            {
				m_Choices[ idx ].PlayAnimation( "AI_Wave" );
            }
        }

        // halt ambient animations
        m_PlayAmbientAnimations = false;

        // Stays null when the touched tag matches no choice. Then only the waves and the halt of
        // idle cycling take effect.
        if( m_ChosenCharacter != null )
        {
            // animate chosen character into world from the door
            bool behaviourCallsBack = false;
            // When the animator has a TurnExitDoor behaviour, the chooser passes itself to that
            // behaviour and leaves arming the countdown to it. Without the behaviour, the
            // countdown is armed immediately below.
            if( m_ChosenCharacter.Animator != null )
            {
                m_ChosenCharacter.PlayAnimation( "TurnExitDoor" );

                AnimStateBehaviourTurnExitDoor turnBehaviour = m_ChosenCharacter.Animator.GetBehaviour< AnimStateBehaviourTurnExitDoor >();
                if( turnBehaviour != null )
                {
                    turnBehaviour.m_Object = this;
                    behaviourCallsBack = true;
                }
            }

            if( !behaviourCallsBack )
            {
                TurnExitDoorOnStateEnter();
            }

            // instantiate the character prefab 
            PetManager.Instance.SpawnChild( m_ChosenCharacter.m_CharacterPrefab );

            // stop dialogue player
            if( m_DialoguePlayer != null )
            {
                m_DialoguePlayer.Stop( false );
            }

            // play a character selection dialogue sample
            if( m_ChosenCharacter.m_OnSelectAudioAsset != null )
            {
                m_ChosenCharacter.m_OnSelectAudioAsset.Play();
            }

			// character selection analytics data
			if( m_ChosenCharacter.m_Tracker != null )
			{
				PlayerStats.Instance.IncreaseTrackableValue( m_ChosenCharacter.m_Tracker, 1 );
			}

            if( m_OnCharacterChosen != null )
            {
                m_OnCharacterChosen();
            }

            // set index for character audio file
            CharacterAudioOptionAsset.characterIdx = m_ChosenCharacter.m_CharacterAudioIdx;
        }
    }

    /// <summary>
    /// Runs as the fade's completion callback, after Update's countdown has expired.
    /// </summary>
    void FadeFinished()
    {
        GUIController.SwitchToGroup( "Roaming" );
        // DontRequireReceiver keeps this from logging an error when nothing on the object handles
        // the message.
        base.gameObject.SendMessage( "MESSAGE_TriggerWelcomeTutorial", null, SendMessageOptions.DontRequireReceiver );

        // remove chooser characters
        CameraTargetController cameraTargetController = Camera.main.GetComponent< CameraTargetController >();
        if( cameraTargetController != null )
        {
            // Passes RemoveCharacters to the queued snap transition. The chooser only stops if the
            // main camera has a CameraTargetController.
            cameraTargetController.QueueTarget( m_CameraTarget, CameraTargetController.ETransitionType.ETT_Snap, null, RemoveCharacters, false );
        }

        if( m_OnLeftCharacterChooser != null )
        {
            m_OnLeftCharacterChooser();
        }
    }

	/// <summary>
	/// Clearing m_Active stops Update entirely until Start runs again.
	/// </summary>
	public void RemoveCharacters()
	{
		m_Active = false;
		for( int idx = 0; idx < m_Choices.Count; ++idx )
		{
			m_Choices[ idx ].Despawn();
		}
	}

    /// <summary>
    /// Always returns true. It only arms the countdown that Update drains.
    /// </summary>
    public bool TurnExitDoorOnStateEnter()
    {
        m_HubTransitionDelay = m_HubTransitionWait;
        return true;
    }

    System.Action m_OnCharacterChosen;
    System.Action m_OnLeftCharacterChooser;
    int m_CharacterToAnimate;
    float m_TimeToAnimate;
    float m_HubTransitionDelay;
    bool m_Active;
    bool m_PlayAmbientAnimations;
    CharacterChoice m_ChosenCharacter;

    static CharacterChooser m_Instance = null;
}
