using UnityEngine;

public sealed class UIPlatformSwitcher : MonoBehaviour
{
    // Cached components
    [SerializeField]
    private UISprite m_Sprite;
    [SerializeField]
    private UILabel m_Label;

    // Sprite atlas entries for each platform
    [SerializeField]
    [Header("Sprite")]
    private string m_AndroidSpriteName = string.Empty;
    [SerializeField]
    private string m_iosSpriteName = string.Empty;

    // Localization keys for each platform
    [SerializeField]
    [Header("Label")]
    [Localize]
    private string m_AndroidLabelKey = string.Empty;
    [SerializeField]
    [Localize]
    private string m_IosLabelKey = string.Empty;

	private void Awake() 
    {
	    if(m_Sprite != null)
        {
            // The iOS entries are applied on the iOS player, the Android entries everywhere else.
            m_Sprite.spriteName = Application.platform == RuntimePlatform.IPhonePlayer ? m_iosSpriteName : m_AndroidSpriteName;
        }

        if(m_Label != null)
        {
            m_Label.text = Localization.Localize(Application.platform == RuntimePlatform.IPhonePlayer ? m_IosLabelKey : m_AndroidLabelKey);
        }
	}
}
