/*
 * Drives a state machine that finds or fetches the main expansion (OBB) file, loads it, then loads
 * the main scene. Once MakeActive is called, Update polls for the expansion path while in Default.
 * A missing OBB shows the downloader GUI and waits for the download button. A present OBB goes
 * straight to LoadOBB. DownloadingOBB polls until the file appears, LoadOBB loads it through WWW,
 * and OnOBBLoaded starts the scene load. Update then activates the scene near completion. Failures
 * switch to Error and hide both GUIs in favour of the splash screen's error view.
 */
using UnityEngine;
using System.Collections;

public class DownloadObb : MonoBehaviour
{
	/// <summary>
	/// Update acts only in Default and LoadingLevel; the states between them are set by coroutines
	/// while those run.
	/// </summary>
	public enum eDownloaderState
	{
		Default, WaitingInput, Downloading, LoadingOBB, LoadingLevel, AllDone, Error
	}
	
	public string m_MainSceneName = "Puppy_Parlour_Main";
	public GameObject m_OBBDownloaderGUI;
	public GameObject m_OBBLoadingGUI;
	public UILabel m_OBBLoadingCountLabel;
	public bool m_UnloadUnusedAssetsOnActivate = true;
	public bool m_ActivateOnStart = true;
	
	/// <summary>
	/// Update does nothing until MakeActive sets this.
	/// </summary>
	private bool m_IsActive = false;
	
	private string m_FullLog;
	
	private AsyncOperation m_AsyncLoader = null;
	private eDownloaderState m_CurrentState = eDownloaderState.Default;
		
	public UISlider m_ProgressBar;
	
	private string m_ExpPath;
	private bool m_IsWaitingOBB = false;
	private bool m_IsLoadingLevelFromOBB = false;
	private string m_MainPath;
	private bool m_IsShowingGUI = false;
	/// <summary>
	/// Starts at -1 so the first UpdateProgressBar call, with 0, always writes.
	/// </summary>
	private float m_PrevProgressValue = -1f;
	
	/// <summary>
	/// Linked to m_ProgressBar in Awake; UpdateProgressBar writes progress into it.
	/// </summary>
	IFRef<float> m_rProgressBar = new IFRef<float>(0);
	
	void Awake ()
	{
		if (m_ProgressBar != null)
		{
			GUISliderLink.SetLink(m_rProgressBar, m_ProgressBar);
		}
	}
	
	void Start()
	{		
		if (m_ActivateOnStart)
		{
			MakeActive();
		}
		
		UpdateProgressBar(0f);
	}
	
	private void UpdateProgressBar(float inValue)
	{
 		if (m_ProgressBar != null)
        {
			// Writes only when the value changes, so identical progress on consecutive frames is
			// not written again.
			if (inValue != m_PrevProgressValue)
			{
				m_rProgressBar.Value = inValue;
				m_PrevProgressValue = inValue;
			}
        }
	}
	
	public void MakeActive()
	{
		m_IsActive = true;
		
		Log("-->0. Activating the DownloadObb");
	}
	
	void Log(string t)
	{
		// Appending to the initial null works, because string concatenation treats null as empty.
		m_FullLog += t + "\n";
		print("OBB: " + t);
	}
	
	private void ShowErrorInSplash(string inError)
	{
		if (m_OBBDownloaderGUI != null)
		{
			m_OBBDownloaderGUI.SetActive(false);
		}
		
		if (m_OBBLoadingGUI != null)
		{
			m_OBBLoadingGUI.SetActive(false);
		}
		
		SplashScreen splashScreen = GetComponent<SplashScreen>();
		if (splashScreen != null)
		{
			splashScreen.ShowError("ERROR");
		}
	}
	
	void Update()
	{
		if(m_IsActive == false)
		{
			return;
		}
		
		if (m_CurrentState == eDownloaderState.Default)
		{
			// Polled every frame while the state stays Default.
			m_ExpPath = GooglePlayDownloader.GetExpansionFilePath();
			
			if (m_ExpPath == null)
			{
				// Repeats every frame while the path is missing; OnGUI draws the matching
				// on-screen message.
				Log("-->WARNING: GooglePlayDownloader.GetExpansionFilePath() returned null!");
			}
			else
			{
				m_MainPath = GooglePlayDownloader.GetMainOBBPath(m_ExpPath);
				
				// Shows the GUI once. Without a GUI object the state stays Default and this
				// warning repeats each frame.
				if ((m_MainPath == null) && (!m_IsShowingGUI))
				{
					Log("----1a. No OBB found so trying to show the GUI!");
					if (m_OBBDownloaderGUI != null)
					{
						m_OBBDownloaderGUI.SetActive(true);
						m_IsShowingGUI = true;
						m_CurrentState = eDownloaderState.WaitingInput;
					}
					else
					{
						Debug.LogWarning("Can't find GUI object for OBB Downloader! Set it up in the scene please");
					}
				}
				
				if ((m_MainPath != null) && (m_IsLoadingLevelFromOBB == false))
				{
					Log("----1b. Already found OBB so start loading main scene!");
					Log("-->expPath = " + m_ExpPath);
					Log("-->Main = " + m_MainPath);
					// Logs the part of the main path that follows the expansion directory prefix.
					Log("-->Main = " + m_MainPath.Substring(m_ExpPath.Length));
					if (m_OBBLoadingGUI != null)
					{
						m_OBBLoadingGUI.SetActive(true);
					}
					
					// StartCoroutine runs LoadOBB up to its first yield at once, so the state is
					// LoadingOBB before the next Update. The loading flag also blocks a second
					// load.
					StartCoroutine(LoadOBB());
				}
			}
		}
		
		else if (m_CurrentState == eDownloaderState.WaitingInput)
		{
			//wait for GUI input
		}
				
		else if (m_CurrentState == eDownloaderState.Downloading)
		{
		}
		
		else if (m_CurrentState == eDownloaderState.LoadingOBB)
		{
		}
		
		else if (m_CurrentState == eDownloaderState.LoadingLevel)
		{
			if (m_AsyncLoader != null)
			{
				// With allowSceneActivation off, Unity holds progress at 0.9, so reaching it means
				// the scene is ready; the bar then jumps to 1.
				if (m_AsyncLoader.progress >= 0.9f && !m_AsyncLoader.allowSceneActivation)
				{
					UpdateProgressBar(1f);
					
					m_AsyncLoader.allowSceneActivation = true;
						               
					if (m_UnloadUnusedAssetsOnActivate)
					{
						Resources.UnloadUnusedAssets();
					}
					
					m_CurrentState = eDownloaderState.AllDone;
				}
				else
				{
					UpdateProgressBar(m_AsyncLoader.progress);
				}
			}
		}
    }
	
	void OnGUI()
	{
		// GUI calls only work from OnGUI, so the warning that Update logs is drawn here.
		if (m_IsActive && m_CurrentState == eDownloaderState.Default && m_ExpPath == null)
		{
			GUI.Label(new Rect(10, 10, Screen.width-10, 20), "External storage is not available!");
		}
	}
	
	public void OnDownloadButtonClick()
	{
		Log("----Downloader starting fetching the OBB!");
		GooglePlayDownloader.FetchOBB();
		StartCoroutine(DownloadingOBB());
	}
	
	protected IEnumerator DownloadingOBB()
	{
		m_CurrentState = eDownloaderState.Downloading;
		
		Log("-->2.Waiting for OBB to download!");
		
		do
		{
			// Checks every half second with no time limit.
			yield return new WaitForSeconds(0.5f);
			
			m_MainPath = GooglePlayDownloader.GetMainOBBPath(m_ExpPath);
		} while (m_MainPath == null);
		
		StartCoroutine(LoadOBB());
	}
	
	protected IEnumerator LoadOBB()
	{
		m_CurrentState = eDownloaderState.LoadingOBB;
		
		if (m_IsLoadingLevelFromOBB == false) 
		{
			if (m_OBBDownloaderGUI != null)
			{
				m_OBBDownloaderGUI.SetActive(false);
			}
			
			if (m_OBBLoadingGUI != null)
			{
				m_OBBLoadingGUI.SetActive(true);
			}
			
			m_IsLoadingLevelFromOBB = true;
			string uri = "file://" + m_MainPath;
		
			Log("-->3. Starting to load the OBB: " + uri);
			
			WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
			while(!www.isDone)
			{
				Log("Loading OBB with progress: " + www.progress);
				UpdateProgressBar(www.progress);
				yield return null;
			}
			
			// On error the state becomes Error and the splash shows its error screen.
			if (!string.IsNullOrEmpty(www.error))
			{
				Log("---www error: " + www.error);
				m_CurrentState = eDownloaderState.Error;
				ShowErrorInSplash("ERROR");
			}
			else
			{
				UpdateProgressBar(1f);
				OnOBBLoaded();
			}
		}
	}
	
	protected void OnOBBLoaded()
	{
		Log("-->4.Starting to load the main level!");
		
		// Start the loading
		if(m_AsyncLoader == null) 
		{
			// The null check makes this run once, even if LoadOBB completes again.
			Log("Async Load Started - Do not exit play mode until scene loads - Unity will crash");
			m_AsyncLoader = Application.LoadLevelAsync(m_MainSceneName);
			
			if(m_AsyncLoader != null) 
			{
        		// Activation is held back until Update sees progress reach 0.9.
        		m_AsyncLoader.allowSceneActivation = false;
				m_CurrentState = eDownloaderState.LoadingLevel;
				
				if (m_OBBLoadingCountLabel != null)
				{
					m_OBBLoadingCountLabel.text = "2/2";
				}
			}
			else
			{
				Log("WARNING: Couldn't start loading level via m_AsyncLoader");
				m_CurrentState = eDownloaderState.Error;
				ShowErrorInSplash("ERROR");
			}
		}
	}
	
	/// <summary>
	/// Runs the same two-step lookup as Update, independent of the current state.
	/// </summary>
	public bool OBBFileExists()
	{
		bool anyObbFiles = false;
		
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		if (expPath != null)
		{
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			
			if (mainPath != null)
			{
				anyObbFiles = true; 
			}
		}
		
		return anyObbFiles;
	}
	
	private void OnClick()
	{
		if (m_CurrentState != eDownloaderState.WaitingInput)
		{
			return;
		}
		
		// Acts only when the last object hit by UICamera is named DownloadButton.
		switch(UICamera.lastHit.transform.gameObject.name)
		{
			case "DownloadButton":
				OnDownloadButtonClick();
			break;
		}
		
	}
}
