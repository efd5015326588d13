using UnityEngine;

/// <summary>
/// Scales sprite using its atlas sprite outer rectangle dimensions
/// </summary>
public sealed class SpriteScaler : MonoBehaviour 
{
	/// <summary>
	/// How the sprite should scale itself
	/// </summary>
	public enum ScaleType
	{
		None,
		Width,
		Height,
		ToFit,
		Fill,
	};

    /// <summary>
    /// The type of rescale to perform
    /// </summary>
    [SerializeField]
    private ScaleType m_ScaleType;

    /// <summary>
    /// Cached reference of the UISprite
    /// </summary>
    private UISprite m_Sprite;

    /// <summary>
    /// Reference to this gameobject's transform
    /// </summary>
    private Transform m_Transform;

    /// <summary>
    /// The string of the sprite used in the last frame
    /// If it changes from the last frame, rescale it!
    /// </summary>
    private string m_LastKnownSprite;

    /// <summary>
    /// The original size of the object before we went rescaling
    /// </summary>
    private Vector3 m_OriginalScale = Vector3.zero;

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    private void Awake()
    {
        // The sprite may be on a child. The scale changes are applied to this object's transform.
        m_Sprite = GetComponentInChildren(typeof(UISprite)) as UISprite;
        m_Transform = this.transform;

        // Cache the original scale of the sprite so we don't go haywire scaling off-size when this component has trouble fitting proper resources in it
        m_OriginalScale = m_Transform.localScale;
    }

    private void Start()
    {
        if(m_Sprite != null)
        {
            m_LastKnownSprite = m_Sprite.spriteName;
        }

        Rescale();
    }

    private void Update()
    {
        // Rescaling only happens when the sprite name changes, not on every frame.
        if (m_Sprite != null && m_LastKnownSprite != m_Sprite.spriteName)
        {
            Rescale();

            m_LastKnownSprite = m_Sprite.spriteName;
        }
    }

    private void Rescale()
    {
        // Can only do a rescale with a sprite
        if (m_Sprite != null)
        {
            UIAtlas.Sprite atlasSprite = m_Sprite.GetAtlasSprite();
            ScaleType runTimeScaleType = m_ScaleType;

            // Calculate the run-time scaletype
            if (runTimeScaleType == ScaleType.ToFit)
            {
                // Each atlas dimension is compared with the original local scale on the same axis.
                bool bFitsWidth = atlasSprite.outer.width > m_OriginalScale.x;
                bool bFitsHeight = atlasSprite.outer.height > m_OriginalScale.y;

                if (bFitsWidth == true && bFitsHeight == false)
                {
                    runTimeScaleType = ScaleType.Height;
                }
                else if (bFitsHeight == true && bFitsWidth == false)
                {
                    runTimeScaleType = ScaleType.Width;
                }
                else if (atlasSprite.outer.width > atlasSprite.outer.height)
                {
                    runTimeScaleType = ScaleType.Height;
                }
                else
                {
                    runTimeScaleType = ScaleType.Width;
                }
            }

            // Scale to fit
            switch(runTimeScaleType)
            {
                case ScaleType.Fill:
                    m_Transform.localScale = m_OriginalScale;
                    break;
                case ScaleType.Width:
                    // This keeps the original height and derives the width from the aspect ratio.
                    // A 200×100 sprite at height 50 gets a width of 100.
                    float widthScale = atlasSprite.outer.width / atlasSprite.outer.height;
                    Vector3 widthScaledScale = m_OriginalScale;
                    widthScaledScale.x = widthScaledScale.y * widthScale;

                    m_Transform.localScale = widthScaledScale;
                    break;
                case ScaleType.Height:
                    // This keeps the original width and derives the height. A 100×200 sprite at
                    // width 50 gets a height of 100.
                    float heightScale = atlasSprite.outer.height / atlasSprite.outer.width;
                    Vector3 heightScaledScale = m_OriginalScale;
                    heightScaledScale.y = heightScaledScale.x * heightScale;

                    m_Transform.localScale = heightScaledScale;
                    break;
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(this.transform.position, this.transform.lossyScale);
    }
}
