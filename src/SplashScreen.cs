using UnityEngine;
using System.Collections;

/// <summary>
/// Handles the splash screen for the game.
/// </summary>
public sealed class SplashScreen : MonoBehaviour
{
	/// <summary>
	/// An individual splash object definition.
	/// </summary>
	[System.Serializable]
    public class C_SplashObject
	{
        /// <summary>
        /// The game object representing this splash object (should contain one or more UISprite listeners
        /// </summary>
        public GameObject m_Object;

        /// <summary>
        /// How long to display this cover for.
        /// </summary>
        public float m_DisplayTime;

        /// <summary>
        /// If greater than 0, the object will fade from alpha 0 to 1 over the course of the alpha time.
        /// </summary>
        public float m_AlphaTime;

        /// <summary>
        /// Audio object to play as the cover is displayed
        /// </summary>
        public AudioVariationAsset m_Audio;

        /// <summary>
        /// List of sprites on this object
        /// </summary>
        private UISprite[] m_Sprites = new UISprite[0];

        /// <summary>
        /// Enables the object and sets up this object in preparation to display.
        /// </summary>
        public void Enable()
        {
            // A splash entry with no object is skipped entirely, so no fade or audio starts for
            // it.
            if (m_Object == null)
            {
                return;
            }

            m_Object.SetActive(true);

            // Sprites are only collected when fading, so Update leaves entries with no alpha time
            // untouched because their sprite list stays empty.
            if (m_AlphaTime > 0.0f)
            {
                m_Sprites = m_Object.GetComponentsInChildren<UISprite>();

                for (int i = 0; i < m_Sprites.Length; ++i)
                {
                    // Initially 0 alpha
                    m_Sprites[i].alpha = 0.0f;
                }
            }

            if (m_Audio != null)
            {
                m_Audio.Play();
            }
        }

        /// <summary>
        /// Tick this instance.
        /// </summary>
        public void Update()
        {
            // Alpha + (1/Time * Delta)
            for (int i = 0; i < m_Sprites.Length; ++i)
            {
                // Each frame adds deltaTime divided by the alpha time, so an alpha time of 2
                // seconds at 0.5 seconds per frame gives 0.25 alpha per frame and reaches 1 after
                // 8 frames.
                m_Sprites[i].alpha = UnityEngine.Mathf.Clamp01(m_Sprites[i].alpha + ((1/m_AlphaTime) * UnityEngine.Time.deltaTime));
            }
        }
	}

	public enum EState
	{
		Stopped,
		InProgress,
		Complete,
	};

    /// <summary>
    /// At which point in the loading sequence the splash timer starts counting down
    /// </summary>
    private float m_LoadTick;

	/// <summary>
	/// The game object that contains all loading slider elements
	/// </summary>
	[SerializeField]
	private GameObject m_LoadingSliderGameObject;

	/// <summary>
	/// The loading slider progress
	/// </summary>
	[SerializeField]
	private UISlider m_LoadingSlider;

    /// <summary>
    /// Where to counter sleep to on the load in the splash screen.
    /// If the level takes longer to load than this time though, the splash will wait for the load to complete before proceeding with the splash
    /// </summary>
    [SerializeField]
    private float m_LoadTime = 8.0f;

    /// <summary>
    /// Whether or not to play the splash screen immediately upon launching the game
    /// </summary>
    public bool m_PlayOnStart = true;

    /// <summary>
    /// Whether or not to unload unused assets when the loading step has completed
    /// </summary>
    public bool m_UnloadUnusedAssetsOnActivate = true;

	/// <summary>
	/// Group of splash objects to display
	/// </summary>
	public C_SplashObject[] m_Objects;

	/// <summary>
	/// A GUI element to set to active when a large error occurs in the splash
	/// </summary>
	public GameObject m_ErrorGUI;

	/// <summary>
	/// A label to set the error message text area to when a large error occurs
	/// </summary>
	public UILabel m_ErrorLabel;

	/// <summary>
	/// The to level load after the splash has played to completion
	/// </summary>
	public string m_LevelToLoad;

	/// <summary>
	/// Whether or not to prevent the level load (used for unit testing)
	/// </summary>
	public bool m_PreventLoad;

	/// <summary>
	/// The state of the splash screens
	/// </summary>
	private EState m_SplashState;

	/// <summary>
	/// The state of the background loading scene
	/// </summary>
	private EState m_LoadingState;

	/// <summary>
	/// A handle to the async scene load operation
	/// </summary>
	private AsyncOperation m_AsyncLoader;

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	private void Awake() 
	{
		m_SplashState = EState.Stopped;
		m_LoadingState = EState.Stopped;

        Reset();
	}

	/// <summary>
	/// Begins playing the Start Screen sequence
	/// </summary>
    private void Start()
    {
        if(m_PlayOnStart)
        {
            Play();
        }
    }

    /// <summary>
    /// Ticks down the load timer and tells each cover to Update, and tests and see if the scene that's loading has finished its load
    /// </summary>
    private void Update()
	{
        // The timer keeps going below zero. Scene activation only needs it to be at or below zero.
        m_LoadTick -= Time.deltaTime;

		// Update 
		for (int i = 0; i < m_Objects.Length; ++i)
		{
			// Every entry is ticked each frame, but only entries that have collected sprites
			// change anything.
			m_Objects[i].Update();
		}

		// Test for load complete
		if(m_LoadingState == EState.Complete && m_SplashState == EState.Complete && m_LoadTick <= 0.0f)
		{
			// This covers a load that finished before the minimum load time ran out. Once the
			// timer expires and the splashes have finished, activation happens here.
			FinishAsyncOperation();
		}
	}

    /// <summary>
    /// Coroutine to show each of the splash screens in the order they've been added
    /// Each splash screen is wait for m_DisplayTime seconds and then move to the next
    /// Once all screens have been displayed, this coroutine ends
    /// </summary>
    private IEnumerator ShowSplashObjects()
	{
		m_SplashState = EState.InProgress;

        for (int i = 0; i < m_Objects.Length; ++i)
		{
            // Entries with no object or no display time are skipped without waiting, so they add
            // nothing to the sequence length.
            if (m_Objects[i].m_Object == null)
            {
                continue;
            }

            if(m_Objects[i].m_DisplayTime <= 0)
            {
                continue;
            }

			m_Objects[i].Enable();

			// Realtime waits ignore Time.timeScale, so the splash timing holds even when the game
			// is paused or slowed.
			yield return new WaitForSecondsRealtime(m_Objects[i].m_DisplayTime);
		}

        Debug.Log("Finished displaying splash screens");

		m_SplashState = EState.Complete;

		// The splash end and the load end each check whether the other has finished, so whichever
		// finishes last triggers activation.
		if(m_LoadingState == EState.Complete)
		{
			// This can still return early if the load timer has not expired. Update then retries
			// every frame.
			FinishAsyncOperation();
		}
		else if(m_AsyncLoader != null && m_AsyncLoader.progress < 0.9f)
		{
			// Display loading bar if still loading
			// Checks to see if the load hasn't finished by the time we've finished displaying splash screens
			m_LoadingSliderGameObject.SetActive(true);
		}
	}

    /// <summary>
    /// Begins the async load complete.
    /// </summary>
	private IEnumerator StartLevelLoad()
	{
		// The OBB wait only happens when a DownloadObb component sits on this same object.
		var downloadObb = GetComponent(typeof(DownloadObb)) as DownloadObb;
		bool bIsDownloadingObb = downloadObb != null;

		// Wait for the OBB file when an OBB downloader is present
		if (bIsDownloadingObb && downloadObb.OBBFileExists() == false)
		{
			Debug.Log("[Android] OBB file wasn't detected! Halting loading until the file exists");

			// This polls once per frame with no timeout, so the level load never starts until the
			// file exists.
			while (downloadObb.OBBFileExists() == false)
			{
				yield return null;
			}

			Debug.Log("[Android] OBB file now exists! Continuing with scene loading.");
		}

		// The null check stops a second Play from starting another scene load.
		if(m_AsyncLoader == null && m_PreventLoad == false)
		{
			// Load our gameplay level, but don't switch to it yet (async step 1)
			// Once the async operation hit's 90%, scene data is loaded and ready for a switch
			if(m_LevelToLoad != null && m_LevelToLoad.Length > 0)
			{
				m_AsyncLoader = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(m_LevelToLoad);

				if(m_AsyncLoader != null)
				{
					// With activation disabled, Unity holds progress at 0.9 and does not switch
					// scenes, which is why 0.9 is used as the loaded mark here.
					m_AsyncLoader.allowSceneActivation = false;

					Debug.Log("Async load started - Do not exit play until scene loads otherwise Unity will crash");

					while (m_AsyncLoader.progress < 0.9f) 
					{
						if(m_LoadingSlider != null)
						{
							// Splash scene loading takes up 10% of the total load, so process the fraction to only update on the remaining 90%
							// This handles if the splash takes longer to play out and the load is already at 90%
							// If we simply pass progress straight to the slider, it would appear to jump significantly - so + 0.1 so that the rest of the load (shader compilation etc) doesn't look like a large jump
							m_LoadingSlider.sliderValue = Mathf.Max(0.0f, m_AsyncLoader.progress + 0.1f);
						}

						yield return null;
					}

					Debug.Log("AsyncLoad Step 1 complete");

					// Stage 2 will complete when the splashes have finished
					m_LoadingState = EState.Complete;
				}
				else
				{
					ShowError("Failed to start scene load async");
				}
			}
		}


		// If the splash already completed, check to finish the load
		if(m_AsyncLoader != null && m_SplashState == EState.Complete)
		{
			// This handles the splash finishing before the load did.
			FinishAsyncOperation();
		}
	}

	/// <summary>
	/// Finishes the async load (async step 2)
	/// </summary>
	private void FinishAsyncOperation()
	{
		// Don't allow the scene activation unit either the game has loaded, or the two steps have been completed
		if(m_AsyncLoader == null 
            || m_LoadTick > 0.0f 
            || m_AsyncLoader.progress < 0.9f)
		{
			return;
		}

		// Switch scenes, discard our old one
		Debug.Log("Attempting to begin AsyncLoad Step 2 - Switching scene");

		m_AsyncLoader.allowSceneActivation = true;

		if(m_UnloadUnusedAssetsOnActivate)
		{
			// Resources.UnloadUnusedAssets runs asynchronously, and its operation is not awaited
			// here.
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Displays the full screen error message
	/// </summary>
	/// <param name="inError">The error message to display</param>
	public void ShowError(string inError)
	{
		Debug.LogError(inError);

		if(m_ErrorLabel != null)
		{
			m_ErrorLabel.text = inError;
		}

		if(m_ErrorGUI != null)
		{
			m_ErrorGUI.SetActive(true);
		}
	}

	/// <summary>
	/// Starts the splash screen sequence.
	/// </summary>
	public void Play()
	{
		// Both coroutines run together, so the splash plays while the level loads. The load timer
		// is set in the same frame.
		StartCoroutine(ShowSplashObjects());
		StartCoroutine(StartLevelLoad());
        m_LoadTick = m_LoadTime;
	}

	/// <summary>
	/// Instantly stops all splash GUIs
	/// </summary>
	public void Reset()
	{
		// Entries with no object are skipped, as Enable and ShowSplashObjects skip them.
		for (int i = 0; i < m_Objects.Length; ++i)
		{
			// Reset all of the game objects
			if (m_Objects[i].m_Object != null)
			{
				m_Objects[i].m_Object.SetActive(false);
			}
		}

		if(m_ErrorGUI != null)
		{
			// Disable the full screen error gui
			m_ErrorGUI.SetActive(false);
		}

		if(m_LoadingSliderGameObject != null)
		{
			m_LoadingSliderGameObject.SetActive(false);
		}
	}
}
