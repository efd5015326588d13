using System.Collections;
using UnityEngine;

/// <summary>
/// Main controller for the Pool mini game.
/// </summary>
[RequireComponent(typeof(PoolTreasureHuntSettings))]
[RequireComponent(typeof(RunnerWorld))]
public sealed class PoolTreasureHuntMain : TreasureHuntMain<PoolTreasureHuntSettings>
{
    #region members & properties
    private const string k_DiscoveryReplaceSubstring = "<collectable>";    //the text to find and replace in the discovery text
    private const string k_TimeGainedReplaceSubstring = "<time>";   //text we need to replace in the localisation

    /// <summary>
    /// Reference to the label that shows the progress of the game<para/>
    /// This is linked to this component with GUILabelLink
    /// </summary>
    [SerializeField, GroupHeader("GUI")]
    private UILabel m_TimeProgressLabel;
    private TweenReset m_LowTimeTweenReset; //ref to the time label's TweenReset component

    /// <summary>
    /// Scene reference to the bar that grows/shrinks when the progress should change
    /// </summary>
    [SerializeField, GroupHeader("GUI"), Tooltip("Scene reference to the bar that grows/shrinks when the progress should change")]
    private UISprite m_ProgressBar;
    [Localize("Rock Pool"), SerializeField]
    [GroupHeader("Localisation")]
    private string m_DiscoveryLocKey = "Dialog_Discovery";

    [SerializeField, GroupHeader("Localisation"), Localize("Rock Pool")]
    private string m_TimeGainedLocKey = "RockPools_TimeChangeSeconds";

    /// <summary>
    /// The current time remaining
    /// </summary>
    private float m_TimeRemaining = 0f;
    private SRef m_TimeRemainingRef = new SRef(null);

    [SerializeField, GroupHeader("Game")]
    private PoolMagnifyingGlass m_MagnifyingGlassPrefab;
    /// <summary>
    /// Reference to the world component. Actives the world after starting the minigame
    /// </summary>
    private RunnerWorld m_World;
    /// <summary>
    /// A count of how many times a collectable has been collected
    /// </summary>
    private System.Collections.Generic.Dictionary<int, int> m_CollectableScore;
    /// <summary>
    /// The 3 ground parents are used to create an infinite world type look
    /// </summary>
    private PoolTreasureGround[] m_GroundGrid;

    public Transform worldTransform { get { return m_World.m_WorldObject.transform; } }
    /// <summary>
    /// The target object we will pass to the UIFollowObject in our UI
    /// that in turn will contain the hover progress bar
    /// </summary>
    private Transform m_FingerWorldTarget = null;
    /// <summary>
    /// Plane that the finger will be constrained to
    /// </summary>
    private Plane m_FingerTargetRayPlane;

    /// <summary>
    /// The time till the next bear collectable - decreased by Time.deltaTime
    /// </summary>
    private float m_TimeTillNextPawCollectable = 0f;
    /// <summary>
    /// Bear collectables will not be able to spawn until we are past this time
    /// </summary>
    private float m_PawCollectableSpawnStart = 0f;  

    /// <summary>
    /// This flag informs us of whether a rare creature is currently waiting to spawn,
    /// has spawned or is complete
    /// </summary>
    private EState m_RareSpawnState = EState.Inactive;
    private Coroutine m_RareSpawnCoroutine;


    private bool m_PlayingLowTimeAudio = false;
    /// <summary>
    /// Whether or not we are playing the low time UI anims
    /// </summary>
    private bool m_PlayingLowTimeAnims = false;
    private AudioSource m_LowTimeAudioSource;
    /// <summary>
    /// Record whether the game is ending via timeout
    /// </summary>
    private bool m_GameEnding = false;
    [SerializeField, GroupHeader("GUI")]
    private DialoguePlayer m_DiscoveryDialogue;
    /// <summary>
    /// Panel that we will animate in when a collectable gives us extra time
    /// </summary>
    [SerializeField, GroupHeader("GUI")]
    private GameObject m_TimeAddedPanel;
    /// <summary>
    /// As the game features a pre-gameover sequence, should the gameover music start playing then? 
    /// </summary>
    [SerializeField, GroupHeader("Audio"), Tooltip("As the game features a pre-gameover sequence, should the gameover music start playing then?")]
    private bool m_PlayGameOverMusicInPrepare = false;

    public bool canSpawnBearCollectables
    {
        get
        {
            return GameInfo.TimePlayed > m_PawCollectableSpawnStart;
        }
    }
    #endregion

    #region Unity funcs
    public override void Awake()
    {
        base.Awake();

        m_CollectableScore = new System.Collections.Generic.Dictionary<int, int>();
        m_GroundGrid = new PoolTreasureGround[3];
        m_World = GetComponent(typeof(RunnerWorld)) as RunnerWorld;
        m_World.enabled = false;
        // The finger plane sits one unit below the camera target and faces up, so screen rays hit
        // a flat layer under the camera.
        m_FingerTargetRayPlane.SetNormalAndPosition(Vector3.up, Vector3.up * (m_GameCameraTarget.transform.position.y - 1f));

        if (!LucidStaticUtils.ObjectIsNull(m_TimeProgressLabel))
        {
            GUILabelLink.SetLink(string.Empty, m_TimeRemainingRef, m_TimeProgressLabel);
        }
    }

    protected sealed override void ActiveUpdate()
    {
        base.ActiveUpdate();

        if (!m_GameEnding)
        {
            //check for game end
            m_TimeRemaining -= Time.deltaTime;
            // Time is clamped at zero and PrepareGameOver guards itself, so reaching zero again on
            // later frames does not restart the ending.
            if (m_TimeRemaining <= 0f)
            {
                m_TimeRemaining = 0f;

                //play time out sound - fades back in. Resets up here incase we have just collected a clock and need restarting
                if (m_Settings.timeOutSfx != null)
                {
                    if (m_LowTimeAudioSource != null)
                    {
                        m_LowTimeAudioSource.Stop();
                    }
                    m_Settings.timeOutSfx.Play(m_LowTimeAudioSource);
                }
                PrepareGameOver();
            }

            m_TimeRemainingRef.Value = LucidStaticUtils.FormatTimeToString(m_TimeRemaining);


            //move camera forwards(move this area forwards)
            Camera camera = Camera.main;
            // Difficulty grows without limit once timeToMaxDifficulty is passed, so the speed
            // curve is read beyond 1 unless it clamps itself.
            float difficulty = GameInfo.TimePlayed / m_Settings.timeToMaxDifficulty;
            float movementSpeed = m_Settings.moveSpeedOverTimeCurve.Evaluate(difficulty);
            // The camera moves, not the grounds, which is why each ground can keep its bounds from
            // FinalizeBounds.
            camera.transform.Translate(Vector3.right * m_Settings.worldMovementSpeed * movementSpeed * Time.deltaTime);
            //set hover target position
            Ray ray = camera.ScreenPointToRay(inputPosition);
            float rayDist;
            if (m_FingerTargetRayPlane.Raycast(ray, out rayDist))
            {
                m_FingerWorldTarget.position = ray.GetPoint(rayDist);
            }

            //update grid
            UpdateGrid();

            if (canSpawnBearCollectables)
            {
                m_TimeTillNextPawCollectable -= Time.deltaTime;
                // Only one paw spawn per frame; SpawnBearCollectable resets the interval even when
                // no slot was free.
                if (m_TimeTillNextPawCollectable < 0f)
                {
                    SpawnBearCollectable();
                }
            }

            // These flags only react when the threshold is crossed, so adding time above the
            // boundary resets the tweens once instead of every frame.
            if (!m_PlayingLowTimeAnims)
            {
                if (m_TimeRemaining <= m_Settings.lowTimeBoundaryUI)
                {
                    m_PlayingLowTimeAnims = true;
                    if (m_LowTimeTweenReset != null)
                    {
                        m_LowTimeTweenReset.ResetTweens();
                    }
                }
            }
            else
            {
                if (m_TimeRemaining > m_Settings.lowTimeBoundaryUI)
                {
                    m_PlayingLowTimeAnims = false;
                    if (m_LowTimeTweenReset != null)
                    {
                        m_LowTimeTweenReset.ResetTweens(false);
                    }
                }
            }
            //low time audio
            if (!m_PlayingLowTimeAudio && m_Settings.lowTimeAudioClip != null)
            {
                if (m_TimeRemaining <= m_Settings.lowTimeBoundaryAudio)
                {
                    m_PlayingLowTimeAudio = true;
                    m_LowTimeAudioSource = m_Settings.lowTimeAudioClip.Play();
                }
            }
            else
            {
                // Also reached while no low time clip is set, where it only clears the flag.
                if (m_TimeRemaining > m_Settings.lowTimeBoundaryAudio)
                {
                    m_PlayingLowTimeAudio = false;
                    if (m_LowTimeAudioSource != null)
                    {
                        m_LowTimeAudioSource.Stop();
                        m_LowTimeAudioSource = null;
                    }
                }
            }
        }
    }

    private void UpdateGrid()
    {
        //if tube/fly/whatever isn't in the middle tile, check the left & right tiles for its current pos
        //incrementing & decrementing the grid as necessary
        PoolTreasureGround middle = m_GroundGrid[1];
        Vector3 cameraPos = Camera.main.transform.position;
        // The camera height is replaced with the tile's centre height so only horizontal position
        // decides which tile contains it.
        cameraPos.y = middle.m_Bounds.center.y;
        if (middle.m_Bounds.Contains(cameraPos))
        {
            //if it is in the middle, leave the grid alone
            return;
        }

        bool leftIn = m_GroundGrid[0].m_Bounds.Contains(cameraPos);
        bool rightIn = m_GroundGrid[2].m_Bounds.Contains(cameraPos);

        // Pieces shift by only one step per frame; if the camera skipped past both neighbours the
        // grid would stay put.
        if (rightIn) //right most tile is in, decrement the grid to the right
        {
            m_GroundGrid[0].Unspawn();
            m_GroundGrid[0] = m_GroundGrid[1];
            m_GroundGrid[1] = m_GroundGrid[2];
            m_GroundGrid[2] = CreateGroundPiece(2);
        }
        else if (leftIn) //left most tile is in, increment the grid to the left
        {
            m_GroundGrid[2].Unspawn();
            m_GroundGrid[2] = m_GroundGrid[1];
            m_GroundGrid[1] = m_GroundGrid[0];
            m_GroundGrid[0] = CreateGroundPiece(0);
        }
    }
    #endregion

    /// <summary>
    /// Creates a new ground piece at the correct X-index
    /// </summary>
    /// <param name="x">0 - Left, 1 - Middle, 2 - Right</param>
    private PoolTreasureGround CreateGroundPiece(int x)
    {
        PoolTreasureGround newGround = PoolComponent.Spawn<PoolTreasureGround>(m_Settings.environment.randomGround);

        Transform groundTrans = newGround.transform;
        groundTrans.SetParent(worldTransform);

        //work out the bounds from the mesh renderer(s)
        newGround.FinalizeBounds();

        //set initial pos
        if (x == 1) //middle
        {
            groundTrans.localPosition = Vector3.zero;
        }
        else
        {
            //get relative position from the middle ground
            const int ZERO_X = 1;
            PoolTreasureGround middle = m_GroundGrid[ZERO_X];
            int modifier = ZERO_X - x; //-1 is left, 1 is right
            Vector3 pos = middle.transform.localPosition;
            // Places the new piece edge to edge: with a middle extent of 5 and a new extent of 4,
            // a right piece (x = 2, modifier -1) sits 9 units right of the middle.
            pos.x += middle.m_Bounds.extents.x * -modifier + newGround.m_Bounds.extents.x * -modifier;
            pos.y = 0f;
            pos.z = 0f;
            groundTrans.localPosition = pos;
        }
        // Bounds are recalculated because the first call used the piece's position before it was
        // moved.
        newGround.FinalizeBounds();

        //create some rares
        if (m_RareSpawnState == EState.Waiting)
        {
            PoolTreasureCollectable rare = PoolComponent.Spawn<PoolTreasureCollectable>
                (m_Settings.environment.GetRandomRareCollectable() as PoolTreasureCollectable);
            // A rare only counts as placed when the new piece had a free slot; otherwise the state
            // stays Waiting and the next piece tries again.
            if (rare != null && newGround.AddCollectable(rare, this))
            {
                m_RareSpawnState = EState.Complete;
            }
            else
            {
                Debug.Log("Tried spawning a rare in the RockPools but the rare collectable returned null!");
            }
        }
        // Random.Range with integers excludes the maximum, so maxCollectablesToSpawn itself is
        // never picked.
        int toCreate = Random.Range(m_Settings.minCollectablesToSpawn, m_Settings.maxCollectablesToSpawn);
        newGround.CreateCollectables(m_Settings.environment, this, toCreate);

        return newGround;
    }


    /// <summary>
    /// Counts the number of times a collectable has been collected
    /// </summary>
    protected sealed override void OnCollectableCollected(TreasureHuntCollectable p_Collectable)
    {
        PoolTreasureCollectable poolCollectable = p_Collectable as PoolTreasureCollectable;
        if (poolCollectable == null)
        {
            return;
        }

        int id = p_Collectable.prefabId;
        if (!m_CollectableScore.ContainsKey(id))
        {
            m_CollectableScore.Add(id, 0);
        }

        m_CollectableScore[id]++;

        //tell the player they have found it
        if (m_DiscoveryDialogue != null)
        {
            //get the path of the sprit we will use in the image
            string text = Localization.Localize(m_DiscoveryLocKey);
            string toReplace = Localization.Localize(p_Collectable.info.m_Key);
            text = text.Replace(k_DiscoveryReplaceSubstring, toReplace);
            m_DiscoveryDialogue.Play(new DialoguePlayer.Dialogue(p_Collectable.info.m_SpriteName, text), 1.5f);
        }

        //remove from the ground it is on
        for (int i = 0; i < m_GroundGrid.Length; i++)
        {
            // Every ground is asked because the collectable's ground is unknown; only the one
            // holding it frees a slot.
            m_GroundGrid[i].RemoveCollectable(poolCollectable);
        }
    }

    protected sealed override void OnHoverTimeChanged()
    {
        //ideally this should be animated, but to quickly fix the very quick trigger lag
        //we just want to repos the UI every frame
        m_ProgressBar.fillAmount = hoveredTime / requiredHoveredTime;
    }
    protected sealed override void OnTreasureChanged()
    {
        base.OnTreasureChanged();

        //something has changed on the collectables path, so read out the current data
        PoolTreasureCollectable collectable = currentTreasure as PoolTreasureCollectable;
        if (collectable != null && collectable.canReceiveTarget)
        {
            //test to see if we actually moved
            // collectableChanceToMove is a probability from 0 to 1; a value of 0.3 moves the
            // collectable on about 30% of treasure changes.
            if (Random.value > m_Settings.collectableChanceToMove)
            {
                return;
            }

            //ask all grounds to find a new spot, they will act on the collectable or not as necessary
            for (int i = 0; i < m_GroundGrid.Length; i++)
            {
                m_GroundGrid[i].FindNewPosition(collectable);
            }
        }
    }

    public sealed override void AddTimePlayed(float time)
    {
        m_TimeRemaining += time;
        if (m_TimeAddedPanel != null)
        {
            m_TimeAddedPanel.SetActive(true);
            UILabel label = m_TimeAddedPanel.GetComponentInChildren(typeof(UILabel)) as UILabel;
            if (label != null)
            {
                string text = Localization.Localize(m_TimeGainedLocKey);
                // A negative time shows as "-" plus its absolute value, and zero is shown with "-"
                // as well.
                text = text.Replace(k_TimeGainedReplaceSubstring, (time > 0 ? "+" : "-") + Mathf.Abs(time));
                label.text = text;
            }
        }
    }

    #region Game function overrides
    public sealed override bool PrepareGame()
    {
        if (!base.PrepareGame())
        {
            return false;
        }
        // The tween component is looked up once and kept across later games.
        if (m_TimeProgressLabel != null && m_LowTimeTweenReset == null)
        {
            m_LowTimeTweenReset = m_TimeProgressLabel.GetComponent(typeof(TweenReset)) as TweenReset;
        }
        if (m_TimeAddedPanel != null)
        {
            m_TimeAddedPanel.SetActive(false);
        }
        m_World.enabled = true;
        m_World.InitWorld();

        m_Settings.environment.PrePoolPoolableAssets();

        // The world has to be initialised before the ground pieces are created, since they are
        // parented under its world object.
        Initialize();
        // Only the first call makes the magnifying glass; later games reuse it until CloseGame
        // destroys it.
        SetupFingerTracker();

        return true;
    }
    public sealed override bool GameStart()
    {
        if (!base.GameStart())
        {
            return false;
        }

        m_TimeRemaining = m_Settings.startGameTime;

        m_PawCollectableSpawnStart = m_Settings.pawCollectableStartTime.value;
        // Zero lets the first paw collectable appear on the first frame after its start time.
        m_TimeTillNextPawCollectable = 0f;

        //kill any camera sway
        Sway sway = Camera.main.GetComponent(typeof(Sway)) as Sway;
        if (sway != null)
        {
            sway.enabled = false;
        }

        m_RareSpawnCoroutine = StartCoroutine(BeginRareSpawnTimer());

        m_FingerWorldTarget.gameObject.SetActive(true);
        m_GameEnding = false;

        return true;
    }
    public sealed override bool CloseGame()
    {
        if (!base.CloseGame())
        {
            return false;
        }
        if (m_FingerWorldTarget != null)
        {
            // Leaves the field pointing at a destroyed object, which SetupFingerTracker treats as
            // null through Unity's object equality and then recreates.
            GameObject.Destroy(m_FingerWorldTarget.gameObject);
        }

        m_Settings.environment.DestroyPoolableAssets();

        //sway camera bom
        Sway sway = Camera.main.GetComponent(typeof(Sway)) as Sway;
        if (sway != null)
        {
            sway.enabled = true;
        }

        //kill world
        m_World.enabled = false;
        m_World.CleanUp();

        if (m_LowTimeAudioSource != null)
        {
            m_LowTimeAudioSource.Stop();
            m_LowTimeAudioSource = null;
        }

        if (m_RareSpawnCoroutine != null)
        {
            StopCoroutine(m_RareSpawnCoroutine);
        }

        ChallengeManager.Instance.MarkChallengeComplete(ChallengeManager.InteractionType.TreasureHunt);
        Resources.UnloadUnusedAssets();
        return true;
    }
    public sealed override void OnReset()
    {
        base.OnReset();

        m_TimeRemaining = m_Settings.startGameTime;

        //clean up the ground, remove all of the old, add new(for the same reasons as in PrepareGame())
        m_GroundGrid[1].Unspawn();
        m_GroundGrid[0].Unspawn();
        m_GroundGrid[2].Unspawn();

        m_GroundGrid[1] = null;
        m_GroundGrid[0] = null;
        m_GroundGrid[2] = null;

        //create three ground pieces in the initial slots
        m_GroundGrid[1] = CreateGroundPiece(1);
        m_GroundGrid[0] = CreateGroundPiece(0);
        m_GroundGrid[2] = CreateGroundPiece(2);


        //move camera back
        Camera.main.transform.position = m_GameCameraTarget.transform.position;

        if (m_TimeAddedPanel != null)
        {
            m_TimeAddedPanel.SetActive(false);
        }

        //reset variables that can be altered by collecting powerups
        m_PawCollectableSpawnStart = m_Settings.pawCollectableStartTime.value;
        m_TimeTillNextPawCollectable = 0f;

        m_RareSpawnCoroutine = StartCoroutine(BeginRareSpawnTimer());

        m_FingerWorldTarget.gameObject.SetActive(true);
        m_GameEnding = false;
    }

    /// <summary>
    /// Clearing the flag lets ActiveUpdate start the low time audio again after unpausing, if time
    /// is still under the boundary.
    /// </summary>
    public sealed override void SetPause(bool bPause)
    {
        base.SetPause(bPause);

        //stop the low time audio & allow it to restart it's self on un-pause
        m_PlayingLowTimeAudio = false;
        if (m_LowTimeAudioSource != null)
        {
            m_LowTimeAudioSource.Stop();
        }
    }

    public override bool GameOver()
    {
        // Only the BeginGameOver sequence calls this with the flag set, so the base game over runs
        // after the outro; any other call starts that sequence first.
        if (m_GameEnding)
        {
            if (!base.GameOver())
            {
                return false;
            }
            m_GameEnding = false;
            return true;
        }

        //Finger clicked - interrupt
        PrepareGameOver();
        return true;
    }

    private void PrepareGameOver()
    {
        if (!m_GameEnding)
        {
            // Set first so repeat calls from ActiveUpdate or GameOver do nothing while the outro
            // coroutine runs.
            m_GameEnding = true;
            if (m_RareSpawnCoroutine != null)
            {
                StopCoroutine(m_RareSpawnCoroutine);
            }

            //remove finger tracker
            m_FingerWorldTarget.gameObject.SetActive(false);

            StartCoroutine(BeginGameOver());

            if (m_PlayGameOverMusicInPrepare)
            {
                VolumeController.FadeTo(m_GameOverMusic, m_FadeTime);
            }
        }
    }
    #endregion

    private void SetupFingerTracker()
    {
        if (m_FingerWorldTarget != null)
        {
            return;
        }

        GameObject magnifyingGlass = GameObject.Instantiate(m_MagnifyingGlassPrefab.gameObject);
        m_FingerWorldTarget = magnifyingGlass.transform;

        // Depends on the progress bar sitting two levels under the object that carries
        // UIFollowTarget.
        UIFollowTarget followObject = m_ProgressBar.transform.parent.parent.GetComponent(typeof(UIFollowTarget)) as UIFollowTarget;
        followObject.target = m_FingerWorldTarget;
        followObject.enabled = true;
        if (followObject.gameCamera == null)
        {
            followObject.gameCamera = Camera.main;
        }
    }
    private void Initialize()
    {
        //create initial grid
        m_GroundGrid[1] = CreateGroundPiece(1);
        m_GroundGrid[0] = CreateGroundPiece(0);
        m_GroundGrid[2] = CreateGroundPiece(2);
    }

    private void SpawnBearCollectable()
    {
        // Paw collectables go on the right-hand piece, the one the camera is moving towards.
        PoolTreasureGround ground = m_GroundGrid[m_GroundGrid.Length - 1];
        if (ground.spareSlotCount > 0)
        {
            PoolTreasureCollectable pawCollectable = PoolComponent.Spawn<PoolTreasureCollectable>(m_Settings.pawCollectablePrefab);
            ground.AddCollectable(pawCollectable, this);
        }
        m_TimeTillNextPawCollectable = m_Settings.pawCollectableSpawnInterval.value;
    }

    #region coroutines
    private IEnumerator BeginRareSpawnTimer()
    {
        m_RareSpawnState = EState.Inactive;
        // Any rare that spawns after this waits for the next ground piece creation.
        yield return new WaitForSeconds(m_Settings.spawnRareCollectableTime.value);
        //prepare to spawn a rare - it gets added in next spawning call & updates here
        m_RareSpawnState = EState.Waiting;
    }

    private IEnumerator BeginGameOver()
    {
        yield return new WaitForSeconds(0.2f);  //timers etc

        //fade out gui over a sec
        GUIController.SwitchToNone();

        yield return new WaitForSeconds(0.8f);

        //remove all collectables
        for (int i = 0; i < m_GroundGrid.Length; i++)
        {
            ObjectCollectable collectableToKill = null;
            for (int j = 0; j < m_GroundGrid[i].m_PooledObjects.size; j++)
            {
                collectableToKill = m_GroundGrid[i].m_PooledObjects[j] as ObjectCollectable;
                if (collectableToKill != null)
                {
                    collectableToKill.Kill();
                }
            }
        }

        yield return new WaitForSeconds(1.2f);  //wait 'til the collectables have finished their kill anim

        //the timer may have been interrupted - if it was, don't do this bit
        if (m_GameEnding)
        {
            GameOver();
        }
    }
    #endregion

    public enum EState
    {
        /// <summary>
        /// Our default starting status 
        /// </summary>
        Inactive,
        /// <summary>
        /// This is our moving state, an object will spawn when it is time
        /// </summary>
        Waiting,
        /// <summary>
        /// This is our ending state when we have created/collected our rare object
        /// </summary>
        Complete,
    }
}
