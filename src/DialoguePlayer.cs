using UnityEngine;

/// <summary>
/// The dialogue box: shows a dialogue's localised line and plays its voice (the clip named after
/// its key in the language's audio folder). A line with a duration is dismissed when it has shown
/// that long, and its stop receiver is told (MESSAGE_OnDialogueStop); one the player presses away
/// tells it MESSAGE_OnDialogueStopPress. A line given with a portrait shows for a set time.
/// </summary>
public class DialoguePlayer : MonoBehaviour
{
    /// <summary>
    /// A line with no asset: the portrait's sprite name and the line (a key, or text as shown).
    /// </summary>
    public class Dialogue
    {
        public string m_Portrait;
        public string m_Line;

        public Dialogue(string p_Portrait, string p_Line)
        {
            m_Portrait = p_Portrait;
            m_Line = p_Line;
        }
    }

    public UILabel m_Label;
    public UISprite m_Portrait;
    public GameObject m_OnStopReceiver;
    public AudioSource m_VoiceSource;

    private bool m_Playing = false;
    private float m_TimeLeft = 0.0f;

    public bool HasOnStopReceiver
    {
        get { return m_OnStopReceiver != null; }
    }

    public void Play(DialoguePlayerAsset p_Asset)
    {
        Play(p_Asset, null);
    }

    /// <summary>
    /// Shows the asset's line, or the line of the given key instead.
    /// </summary>
    public void Play(DialoguePlayerAsset p_Asset, string p_Key)
    {
        if (p_Asset == null)
        {
            return;
        }
        gameObject.SetActive(true);
        string key = string.IsNullOrEmpty(p_Key) ? p_Asset.m_DialogueKey : p_Key;
        if (m_Label != null)
        {
            m_Label.text = Localization.Localize(key);
        }
        if (m_VoiceSource != null)
        {
            m_VoiceSource.clip = Resources.Load<AudioClip>(LanguageSelector.GetAudioFolder() + "/" + key);
            m_VoiceSource.Play();
        }
        m_TimeLeft = p_Asset.m_Duration;
        m_Playing = true;
    }

    /// <summary>
    /// Shows the line with its portrait, and hides the box after the duration.
    /// </summary>
    public void Play(Dialogue p_Dialogue, float p_Duration)
    {
        gameObject.SetActive(true);
        if (m_Label != null)
        {
            m_Label.text = Localization.Localize(p_Dialogue.m_Line);
        }
        if (m_Portrait != null)
        {
            m_Portrait.spriteName = p_Dialogue.m_Portrait;
        }
        m_Playing = true;
        CancelInvoke("Dismiss");
        Invoke("Dismiss", p_Duration);
    }

    /// <summary>
    /// Ends the line; with p_Dismiss the box is hidden as well.
    /// </summary>
    public void Stop(bool p_Dismiss)
    {
        m_Playing = false;
        if (m_VoiceSource != null)
        {
            m_VoiceSource.Stop();
        }
        if (p_Dismiss)
        {
            Dismiss();
        }
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (m_Playing && m_TimeLeft > 0.0f)
        {
            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft <= 0.0f)
            {
                Stop(true);
                if (HasOnStopReceiver)
                {
                    m_OnStopReceiver.SendMessage("MESSAGE_OnDialogueStop", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    void OnClick()
    {
        if (m_Playing && HasOnStopReceiver)
        {
            m_Playing = false;
            m_OnStopReceiver.SendMessage("MESSAGE_OnDialogueStopPress", SendMessageOptions.DontRequireReceiver);
        }
    }
}
