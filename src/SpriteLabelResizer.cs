using UnityEngine;

/// <summary>
/// Resizes sprites depending on their label dimensions
/// </summary>
public sealed class SpriteLabelResizer : MonoBehaviour 
{
	/// <summary>
	/// These are bit flags, so a value of 3 scales both width and height.
	/// </summary>
	[System.Flags]
	public enum EScaler
	{
		Width = 1 << 0,
		Height = 1 << 1,
	};

	// Cached monobehaviours
	// Reference to the label source of this sprite (recommended to be a child)
	[SerializeField]
	private UILabel m_Label;

    // Either null or a reference to this game object's sprite component
    private UISprite m_Sprite;

	/// <summary>
	/// Cached transform of the label
	/// </summary>
	private Transform m_LabelTransform;

	/// <summary>
	/// Cached transform of this sprite
	/// </summary>
	private Transform m_Transform;

	/// <summary>
	/// The method to scale this sprite by (use flags!)
	/// </summary>
	[SerializeField]
	private EScaler m_ScaleBy = EScaler.Width;

    /// <summary>
    /// Padding to add onto the final size of this sprite
    /// Order: left, right, top and bottom
    /// </summary>
    [SerializeField]
    private Vector4 m_Padding = Vector4.zero;

	/// <summary>
	/// Gets the scale by associated with this sprite
	/// </summary>
	public EScaler scaleBy { get { return m_ScaleBy; } }

    private void Awake()
    {
        if(m_Label == null)
        {
            // Without a label, the component disables itself, so Update never runs.
            enabled = false;
            return;
        }

        // This assumes a UISprite sits on the same object, because the pivot is read without a
        // null check.
        m_Sprite = GetComponent(typeof(UISprite)) as UISprite;
        m_LabelTransform = m_Label.transform;
        m_Transform = this.transform;

        // Slave to label, but watch out for pivots
        if (m_Sprite.pivot != m_Label.pivot)
        {
            // Matching pivots keep the sprite anchored to the label as its size changes.
            m_Sprite.pivot = m_Label.pivot;
        }
    }

    private void Update()
	{
		if(m_ScaleBy != 0)
		{
            Vector3 scale = m_Transform.localScale;

            if ((m_ScaleBy & EScaler.Width) != 0)
            {
                // Width is the label's scaled width plus both horizontal sprite borders plus left
                // and right padding. For example, 100 × 1 + 8 + 8 + 4 + 4 = 124.
                scale.x = (m_Label.relativeSize.x * m_LabelTransform.localScale.x) + m_Sprite.border.x + m_Sprite.border.z + (m_Padding.x + m_Padding.z);
            }

            if ((m_ScaleBy & EScaler.Height) != 0)
            {
                // Height uses the top and bottom borders and the top and bottom padding.
                scale.y = (m_Label.relativeSize.y * m_LabelTransform.localScale.y) + m_Sprite.border.y + m_Sprite.border.w + (m_Padding.y + m_Padding.w);
            }

            m_Transform.localScale = scale;
		}
	}
}
