/*
 * Draws a full-screen colour overlay that fades in, holds, then fades out. Update drives a state
 * machine through FadingIn, Full and FadingOut on one shared timer and writes m_CurrentFadeAlpha.
 * OnGUI turns that alpha into the overlay's opacity. StartFade or a StartFadeWithCallback overload
 * sets the durations and enters FadingIn; a callback stored by the latter runs once when Full is
 * reached. StopFade ends the cycle and frees the overlay texture, which OnGUI rebuilds on the next
 * fade.
 */
using UnityEngine;

public class ScreenFade : MonoBehaviour
{
    /// <summary>
    /// Signature of the callback that runs once the screen is fully covered.
    /// </summary>
    public delegate void OnFullFadeFoo();

    [System.Serializable]
    public class ScreenFadeParams
    {
        public bool m_Enable = false;
        public Color m_FadeToColor = Color.white;
        public float m_FadeInDuration = 0.5f;
        public float m_FullyOccludedDuration = 0.2f;
        public float m_FadeOutDuration = 0.5f;

        /// <summary>
        /// The parameterless constructor leaves fading disabled, with 0.4 s fades and a 0.2 s hold,
        /// replacing the field initialisers' 0.5 s fades.
        /// </summary>
        public ScreenFadeParams()
        {
            m_Enable = false;
            m_FadeInDuration = 0.4f;
            m_FadeOutDuration = 0.4f;
            m_FullyOccludedDuration = 0.2f;
            m_FadeToColor = Color.white;
        }

        /// <summary>
        /// StartFadeWithCallback copies these fields into StartFade, which takes their absolute
        /// values.
        /// </summary>
        public ScreenFadeParams(float p_FadeInTime, float p_FadeOutTime, float p_FullWaitTime, Color p_FadeColour)
        {
            m_Enable = true;
            m_FadeInDuration = p_FadeInTime;
            m_FadeOutDuration = p_FadeOutTime;
            m_FullyOccludedDuration = p_FullWaitTime;
            m_FadeToColor = p_FadeColour;
        }
    }

	// Fade state.
	public enum eFadeState
	{
		None,
		FadingIn,
		Full,
		FadingOut
	};

    #region Singleton
    private static ScreenFade m_Instance = null;
    /// <summary>
    /// Returns the first ScreenFade found in the scene; if there is none, adds one to the main
    /// camera's object. The result is cached in m_Instance.
    /// </summary>
    public static ScreenFade Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = Object.FindObjectOfType(typeof(ScreenFade)) as ScreenFade;
            }

            if (m_Instance == null)
            {
                m_Instance = Camera.main.gameObject.AddComponent<ScreenFade>();
            }

            return m_Instance;
        }
    }
    #endregion

    private ScreenFadeParams m_Parameters = new ScreenFadeParams();

    private eFadeState m_FadeState = eFadeState.None;
    private float m_ScreenFadeTime = 0.0f;		// The main timer for triggering the fading effect.

    private Texture2D m_FadeRectTexture = null;
    private GUIStyle m_FadeRectStyle = null;

    private float m_LastFadeAlpha = 0.0f;
    /// <summary>
    /// Fraction of the current phase elapsed, from 0 to at least 1; OnGUI uses it as opacity while
    /// fading in and inverts it while fading out. m_LastFadeAlpha is the value last drawn.
    /// </summary>
    private float m_CurrentFadeAlpha = 0.0f;

	void Start()
	{
		m_ScreenFadeTime = 0.0f;
	}

	// Update is called once per frame.
	void Update()
	{
        if (m_FadeState != eFadeState.None)
        {
            // Increment the fade timer.
            m_ScreenFadeTime += Time.deltaTime;
            
            // Fading in...
            if (m_FadeState == eFadeState.FadingIn)
            {
                // A zero fade-in completes on the first Update and skips the division.
                if (m_Parameters.m_FadeInDuration == 0.0f)
                {
                    m_CurrentFadeAlpha = 1.0f;
                }
                else
                {
                    // With a 0.4 s fade-in, 0.1 s elapsed gives alpha 0.25.
                    m_CurrentFadeAlpha = m_ScreenFadeTime / m_Parameters.m_FadeInDuration;
                }

                if (m_CurrentFadeAlpha >= 1.0f)
                {
                    m_FadeState = eFadeState.Full;
                    // Subtracting rather than zeroing carries the overshoot into the hold: timer
                    // 0.45 with a 0.4 s fade-in starts Full at 0.05.
                    m_ScreenFadeTime -= m_Parameters.m_FadeInDuration;
                }
            }
            // Screen is fully occluded...
            else if (m_FadeState == eFadeState.Full)
            {
                if (m_ScreenFadeTime >= m_Parameters.m_FullyOccludedDuration)
                {
                    m_FadeState = eFadeState.FadingOut;
                    // Leaving the hold restarts the timer at zero, so any overshoot here is
                    // dropped.
                    m_ScreenFadeTime = 0.0f;
                }

                // The callback runs on the first Full frame, even if the hold ends in that same
                // frame, and is cleared so it fires once per fade.
                if (m_OnFadeFullCallback != null)
                {
                    m_OnFadeFullCallback();
                    m_OnFadeFullCallback = null;
                }
            }
            // Fading out...
            else if (m_FadeState == eFadeState.FadingOut)
            {
                // A zero fade-out sets alpha to 1, which OnGUI draws as fully transparent, and the
                // fade ends this frame.
                if (m_Parameters.m_FadeOutDuration == 0.0f)
                {
                    m_CurrentFadeAlpha = 1.0f;
                }
                else
                {
                    m_CurrentFadeAlpha = m_ScreenFadeTime / m_Parameters.m_FadeOutDuration;
                }

                if (m_CurrentFadeAlpha >= 1.0f)
                {
                    m_FadeState = eFadeState.None;
                    // StopFade also frees the overlay texture.
                    StopFade();
                }
            }
        }
	}

    OnFullFadeFoo m_OnFadeFullCallback = null;

    /// <summary>
    /// Stores the callback before starting so that Update can call it when the screen is covered;
    /// this overload always fades to white.
    /// </summary>
    public void StartFadeWithCallback(float p_In, float p_Out, float p_Full, OnFullFadeFoo callback)
    {
        m_OnFadeFullCallback = callback;
        StartFade(p_In, p_Out, p_Full, Color.white);
    }

    public void StartFadeWithCallback(ScreenFadeParams p_Params, OnFullFadeFoo callback)
    {
        m_OnFadeFullCallback = callback;
        StartFade(p_Params.m_FadeInDuration, p_Params.m_FadeOutDuration, p_Params.m_FullyOccludedDuration, p_Params.m_FadeToColor);
    }

	// Starts the fading.
	public void StartFade()
	{
        // Setup all parameters..
        StartFade(0.5f, 0.5f, 0.2f, Color.white);
	}

    // Starts the fading with custom timings
    public void StartFade(float p_FadeInTime, float p_FadeOutTime, float p_FullWaitTime, Color p_FadeColour)
    {
        // Setup all parameters..
        m_Parameters.m_Enable = true;
        // Absolute values make a negative duration behave like its positive counterpart.
        m_Parameters.m_FadeInDuration = Mathf.Abs(p_FadeInTime);
        m_Parameters.m_FadeOutDuration = Mathf.Abs(p_FadeOutTime);
        m_Parameters.m_FullyOccludedDuration = Mathf.Abs(p_FullWaitTime);
        m_Parameters.m_FadeToColor = p_FadeColour;

        // Restarting zeroes the timer and alpha, so a call made mid-fade begins a fresh fade-in.
        m_FadeState = eFadeState.FadingIn;
        m_ScreenFadeTime = 0.0f;
        m_CurrentFadeAlpha = 0.0f;
    }

    

    // Stops the fading.
    void StopFade()
    {
        m_Parameters.m_Enable = false;
        m_FadeState = eFadeState.None;

        // Destroy releases the engine-side texture; dropping the reference alone would not.
        if (m_FadeRectTexture != null)
        {
            Destroy(m_FadeRectTexture);
            m_FadeRectTexture = null;
        }

        // Dropping the style is enough, because its background pointed at the texture just
        // destroyed.
        if (m_FadeRectStyle != null)
        {
            m_FadeRectStyle = null;
        }
    }

    // Called to draw the fade texture if we're rendering.
    void OnGUI()
    {
        if (m_FadeState != eFadeState.None)
        {
            if (m_FadeRectTexture == null)
            {
                // A 1x1 texture, point-filtered and clamped, so its single colour stretches evenly
                // over the screen.
                m_FadeRectTexture = new Texture2D(1, 1);
                m_FadeRectTexture.filterMode = FilterMode.Point;
                m_FadeRectTexture.wrapMode = TextureWrapMode.Clamp;
            }

            if (m_FadeRectStyle == null)
            {
                m_FadeRectStyle = new GUIStyle();
            }

            Color l_Color = m_Parameters.m_FadeToColor;

            switch (m_FadeState)
            {
                case eFadeState.FadingIn:
                    l_Color.a = m_CurrentFadeAlpha;
                    break;
                // The hold keeps the colour's own alpha, so a translucent m_FadeToColor stays
                // translucent at full coverage.
                case eFadeState.Full:
                    break;
                case eFadeState.FadingOut:
                    // Fading out inverts progress: alpha 0.25 is drawn at 0.75 opacity.
                    l_Color.a = 1.0f - m_CurrentFadeAlpha;
                    break;
            }

            // Only change the texture if it needs to, due to speed.
            if (Mathf.Abs(m_CurrentFadeAlpha - m_LastFadeAlpha) > 0.01f)
            {
                // SetPixel takes effect only after Apply uploads the texture; reassigning the
                // background keeps the style pointed at a rebuilt texture.
                m_FadeRectTexture.SetPixel(0, 0, l_Color);
                m_FadeRectTexture.Apply();
                m_FadeRectStyle.normal.background = m_FadeRectTexture;
            }

            // The box spans Screen.width by Screen.height, stretching the single pixel over the
            // whole screen.
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), GUIContent.none, m_FadeRectStyle);
            m_LastFadeAlpha = m_CurrentFadeAlpha;
        }
    }
}
