using System.Collections;
using UnityEngine;

/// <summary>
/// The base of every minigame; its settings component (T, on the same object) is m_Settings.
/// The life cycle: the play button ensures play, hands the game to the StoryBoardManager and
/// PrepareGame readies a run behind the instructions; once LetsPlay says it is ready, play is
/// pressed and GameStart runs it; ActiveUpdate runs each frame while running and not paused;
/// GameOver keeps the high score and best time in the MiniGameInfo and shows the score panel;
/// OnReset runs again ("try again"); CloseGame (after the game's CleanUpGame) returns the camera
/// and the GUI to the hub. SetPause stops the game's time. Scores go through AddScore with the
/// score multiplier; the modifiers run out in the game's time.
/// </summary>
public abstract class MiniGameMain<T> : MonoBehaviour, IMiniGame, IMiniGameModifiers where T : MinigameSettings
{
	private const string kEnsurePlayAdvert = "EnsurePlay";
	private const string kContinueAdvert = "Continue";

	public AudioClip m_Music;
	public AudioClip m_GameOverMusic;
	public float m_FadeTime = 0.2f;

	public CameraTarget m_GameCameraTarget;
	public CameraTarget m_ReturnCameraTarget;

	public string m_InstructionsGUI = "Instructions";
	public string m_GameGUI = "Game";
	public string m_PauseGUI = "Pause";
	public string m_GameOverGUI = "GameOver";
	public string m_ReturnGUI = "Roaming";

	/// <summary>
	/// Shown when a run beats the high score.
	/// </summary>
	public GameObject m_HighScoreMarker;

	[SerializeField]
	protected MiniGameInfo m_GameInfo;
	protected T m_Settings;
	protected CameraTargetController m_CameraController;

	protected bool m_bGameRunning = false;
	protected bool m_bGamePaused = false;
	protected bool m_bDidGameOver = false;
	protected bool m_InteractionsEnabled = false;
	private bool m_bIsActive = false;

	private float m_ScoreMultiplier = 1.0f;
	private float m_ScoreMultiplierTimeLeft = 0.0f;
	private float m_InvincibilityTimeLeft = 0.0f;
	private Coroutine m_ModifierCountdown;

	#region Properties
	public MiniGameInfo GameInfo
	{
		get { return m_GameInfo; }
		set { m_GameInfo = value; }
	}

	public T miniGameSettings { get { return m_Settings; } }

	/// <summary>
	/// Prepared and not closed since.
	/// </summary>
	public bool IsActive { get { return m_bIsActive; } }
	public bool IsPaused { get { return m_bGamePaused; } }

	public bool isInvincible { get { return m_InvincibilityTimeLeft > 0.0f; } }
	/// <summary>
	/// Seconds of invincibility left.
	/// </summary>
	public float invincibilityDuration { get { return m_InvincibilityTimeLeft; } }
	public bool HasScoreMultiplier { get { return m_ScoreMultiplierTimeLeft > 0.0f; } }
	public float ScoreMultiplier { get { return HasScoreMultiplier ? m_ScoreMultiplier : 1.0f; } }
	#endregion

	#region MonoBehaviour
	public virtual void Awake()
	{
		m_Settings = GetComponent<T>();
		m_CameraController = Camera.main.GetComponent<CameraTargetController>();
	}

	public virtual void Start()
	{
	}

	/// <summary>
	/// A game with its own Update drives its ActiveUpdate itself.
	/// </summary>
	void Update()
	{
		if (m_bGameRunning && !m_bGamePaused)
		{
			ActiveUpdate();
		}
	}

	protected virtual void ActiveUpdate()
	{
	}
	#endregion

	#region Life cycle
	/// <summary>
	/// Readies a run: the game becomes active, its music fades in and its instructions show.
	/// </summary>
	public virtual bool PrepareGame()
	{
		m_bIsActive = true;
		m_bDidGameOver = false;
		m_GameInfo.Score = 0;
		m_GameInfo.TimePlayed = 0.0f;
		VolumeController.FadeTo(m_Music, m_FadeTime);
		GUIController.SwitchToGroup(m_InstructionsGUI);
		return true;
	}

	/// <summary>
	/// Starts the prepared run with the game's GUI.
	/// </summary>
	public virtual bool GameStart()
	{
		if (!m_bIsActive || m_bGameRunning)
		{
			return false;
		}

		m_bGameRunning = true;
		m_bGamePaused = false;
		m_bDidGameOver = false;
		m_InteractionsEnabled = true;
		EnableHighScoreMarker(false);
		GUIController.SwitchToGroup(m_GameGUI);
		return true;
	}

	/// <summary>
	/// Ends the run: a beaten best time and high score are kept and saved, the items collected are
	/// recorded and the score panel tallies the score.
	/// </summary>
	public virtual bool GameOver()
	{
		if (!m_bGameRunning)
		{
			return false;
		}

		m_bGameRunning = false;
		m_bDidGameOver = true;
		m_InteractionsEnabled = false;
		ResetModifiers();

		if (m_GameInfo.TimePlayed > m_GameInfo.BestTimePlayed)
		{
			m_GameInfo.BestTimePlayed = m_GameInfo.TimePlayed;
		}
		if (m_GameInfo.Score > m_GameInfo.HighScore)
		{
			m_GameInfo.HighScore = m_GameInfo.Score;
			ShowHighScore();
		}
		m_GameInfo.Save();

		MinigameCollectable.OnGameOver();

		GUIController.SwitchToGroup(m_GameOverGUI);
		GUIScorePanel.Calculate();
		return true;
	}

	/// <summary>
	/// "Try again": back to the game's GUI with the score cleared; the game resets its own state.
	/// </summary>
	public virtual void OnReset()
	{
		if (m_bGamePaused)
		{
			SetPause(false);
		}
		m_bDidGameOver = false;
		m_GameInfo.Score = 0;
		m_GameInfo.TimePlayed = 0.0f;
		ResetModifiers();
		EnableHighScoreMarker(false);
		GUIController.SwitchToGroup(m_GameGUI);
	}

	public virtual void CleanUpGame()
	{
		ResetModifiers();
	}

	/// <summary>
	/// Closes the game: the camera goes back to GetReturnCameraTarget(), the hub's music and GUI
	/// come back.
	/// </summary>
	public virtual bool CloseGame()
	{
		if (!m_bIsActive)
		{
			return false;
		}

		if (m_bGamePaused)
		{
			SetPause(false);
		}
		m_bIsActive = false;
		m_bGameRunning = false;
		m_InteractionsEnabled = false;

		m_CameraController.QueueTarget(GetReturnCameraTarget(), CameraTargetController.ETransitionType.ETT_Lerp);
		VolumeController.FadeToMain(m_FadeTime);
		GUIController.SwitchToGroup(m_ReturnGUI);
		return true;
	}

	/// <summary>
	/// A pause stops the game's time and its updates until it is left.
	/// </summary>
	public virtual void SetPause(bool bPause)
	{
		m_bGamePaused = bPause;
		Time.timeScale = bPause ? 0.0f : 1.0f;
	}

	public virtual void ShowHighScore()
	{
		EnableHighScoreMarker(true);
	}

	public void EnableHighScoreMarker(bool b)
	{
		if (m_HighScoreMarker != null)
		{
			m_HighScoreMarker.SetActive(b);
		}
	}
	#endregion

	#region IMiniGame
	public CameraTarget GetReturnCameraTarget()
	{
		return m_ReturnCameraTarget;
	}

	/// <summary>
	/// The game's buttons send their clicks here (NGUI's button message) and are told apart by
	/// name.
	/// </summary>
	public virtual void OnClick(GameObject clickedObject)
	{
		switch (clickedObject.name)
		{
		case "PlayButton":
			OnPlayButtonClick();
			break;
		case "QuitButton":
			OnQuitButton();
			break;
		case "RestartButton":
			OnRestartButton();
			break;
		case "PauseButton":
			OnPauseButton();
			break;
		case "PauseBackButton":
			OnPauseBackButton();
			break;
		case "AdvertContinueButton":
			OnAdvertContinueButton();
			break;
		case "ContinueToQuitButton":
			OnContinueToQuitButton();
			break;
		case "EnsurePlayFailButton":
			OnEnsurePlayFailButton();
			break;
		}
	}

	public virtual void OnPress(GameObject pressedObject, bool bIsPressed)
	{
	}

	/// <summary>
	/// From the game's panel, play is ensured and the game prepares; pressed again once it is
	/// prepared, with its instructions up, it starts.
	/// </summary>
	public virtual void OnPlayButtonClick()
	{
		if (!m_bIsActive)
		{
			OnEnsurePlaySuccess();
		}
		else if (LetsPlay())
		{
			if (m_Settings.m_OnPlayVO != null)
			{
				m_Settings.m_OnPlayVO.Play();
			}
			GameStart();
		}
	}

	/// <summary>
	/// Play may go ahead: the story board is handed the game to press play once it is ready.
	/// </summary>
	public virtual void OnEnsurePlaySuccess()
	{
		StoryBoardManager.Instance.SetCurrentMiniGame(this);
		PrepareGame();
	}

	/// <summary>
	/// Where play could not be ensured, an advert watched to its end lets it go ahead.
	/// </summary>
	public virtual void OnEnsurePlayFailButton()
	{
		Advertisement.Show(kEnsurePlayAdvert, OnEnsurePlayAdvertFinished);
	}

	private void OnEnsurePlayAdvertFinished(bool bWatched)
	{
		if (bWatched)
		{
			OnEnsurePlaySuccess();
		}
	}

	/// <summary>
	/// After a run, an advert watched to its end gives another run; without one the game closes.
	/// </summary>
	public virtual void OnAdvertContinueButton()
	{
		if (!Advertisement.Show(kContinueAdvert, OnContinueAdvertFinished))
		{
			OnContinueToQuitButton();
		}
	}

	private void OnContinueAdvertFinished(bool bWatched)
	{
		if (bWatched)
		{
			OnReset();
		}
		else
		{
			OnContinueToQuitButton();
		}
	}

	public virtual void OnContinueToQuitButton()
	{
		OnQuitButton();
	}

	public virtual void OnQuitButton()
	{
		CloseGame();
	}

	public virtual void OnRestartButton()
	{
		OnReset();
	}

	public virtual void OnPauseButton()
	{
		if (m_bGameRunning && !m_bGamePaused)
		{
			SetPause(true);
			GUIController.SwitchToGroup(m_PauseGUI);
		}
	}

	public virtual void OnPauseBackButton()
	{
		if (m_bGamePaused)
		{
			SetPause(false);
			GUIController.SwitchToGroup(m_GameGUI);
		}
	}

	public string GetName()
	{
		return name;
	}

	/// <summary>
	/// Ready to play: prepared, and not yet running or over.
	/// </summary>
	public virtual bool LetsPlay()
	{
		return m_bIsActive && !m_bGameRunning && !m_bDidGameOver;
	}
	#endregion

	#region IMiniGameModifiers
	public void GrantInvincibility(float duration)
	{
		m_InvincibilityTimeLeft = Mathf.Max(m_InvincibilityTimeLeft, duration);
		StartModifierCountdown();
		OnInvincibilityChanged();
	}

	public void GrantScoreModifier(float multiplierValue, float duration)
	{
		m_ScoreMultiplier = multiplierValue;
		m_ScoreMultiplierTimeLeft = duration;
		StartModifierCountdown();
		OnScoreMultiplierChanged();
	}

	public virtual void AddScore(int baseAmount)
	{
		m_GameInfo.Score += Mathf.RoundToInt(baseAmount * ScoreMultiplier);
	}

	public int GetScore()
	{
		return m_GameInfo.Score;
	}

	public virtual void AddTimePlayed(float time)
	{
		m_GameInfo.TimePlayed += time;
	}

	protected virtual void OnScoreMultiplierChanged()
	{
	}

	protected virtual void OnInvincibilityChanged()
	{
	}

	private void StartModifierCountdown()
	{
		if (m_ModifierCountdown != null)
		{
			StopCoroutine(m_ModifierCountdown);
		}
		m_ModifierCountdown = StartCoroutine(CountDownModifiers());
	}

	/// <summary>
	/// The modifiers run out while the game runs unpaused.
	/// </summary>
	private IEnumerator CountDownModifiers()
	{
		while (isInvincible || HasScoreMultiplier)
		{
			yield return null;
			if (!m_bGameRunning || m_bGamePaused)
			{
				continue;
			}
			if (isInvincible && (m_InvincibilityTimeLeft -= Time.deltaTime) <= 0.0f)
			{
				m_InvincibilityTimeLeft = 0.0f;
				OnInvincibilityChanged();
			}
			if (HasScoreMultiplier && (m_ScoreMultiplierTimeLeft -= Time.deltaTime) <= 0.0f)
			{
				m_ScoreMultiplierTimeLeft = 0.0f;
				OnScoreMultiplierChanged();
			}
		}
		m_ModifierCountdown = null;
	}

	private void ResetModifiers()
	{
		bool bWasInvincible = isInvincible;
		bool bHadMultiplier = HasScoreMultiplier;
		m_InvincibilityTimeLeft = 0.0f;
		m_ScoreMultiplierTimeLeft = 0.0f;
		if (bWasInvincible)
		{
			OnInvincibilityChanged();
		}
		if (bHadMultiplier)
		{
			OnScoreMultiplierChanged();
		}
	}
	#endregion
}
