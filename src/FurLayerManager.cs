/*
 * Renders fur objects in extra pre-pass layers before the attached camera draws. Each OnPreRender
 * copies the current camera into a hidden camera that draws only the "FurPrePass" layer. It then
 * sorts registered fur objects by depth, groups them by Index into at most m_MaxLayers layers,
 * sends distant and overflow objects to one background layer, drops empty layers and renders each
 * layer into a temporary alpha texture that its objects receive. OnPostRender releases those
 * textures, so they live only between the two camera events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FurLayerManager : MonoBehaviour
{
    /// <summary>
    /// Groups the objects that share one Index and renders them together into one temporary
    /// texture.
    /// </summary>
    class C_FurLayer
    {
		private const int     m_MaxOuterMaterials = 4;

        public RenderTexture  m_AlphaTexture;
		private float		  m_AlphaTexScale;

		private static Shader m_OuterShader;
        /// <summary>
        /// Shared by all layers: m_LayersMaxDepthIdx holds the largest sorted position any layer
        /// holds this frame, and Render turns it into a relative depth offset.
        /// </summary>
        private static int	  m_LayersMaxIndex = 0;
		private static int	  m_LayersMaxDepthIdx = 0;

		private int			m_DepthIdx = 0;

        public List<FurShader>		              m_Objects = new List<FurShader>();
        private FurShader.C_FurObjectIndex        m_Index = new FurShader.C_FurObjectIndex(-1, -1);
        
        public C_FurLayer(FurShader.C_FurObjectIndex index, float alphaTexScale)
        {
            m_Index = index;
			m_AlphaTexScale = alphaTexScale;
            if (m_LayersMaxIndex < m_Index.GetIndex())
                m_LayersMaxIndex = m_Index.GetIndex();            
        }

        #region Public Interface
        public float NumObjects
        {
            get { return m_Objects.Count; }
        }

        public FurShader.C_FurObjectIndex Index
        {
            get { return m_Index; }
        }

        public bool InUse
        {
            get { return m_Objects.Count > 0; }
        }

        /// <summary>
        /// depthIdx is the object's position in the depth-sorted list; the layer keeps the largest
        /// and raises the shared maximum. For example, objects at positions 2 and 5 give the layer
        /// depth 5. A negative value, which the background layer passes as -1, overwrites the
        /// layer's depth and leaves the shared maximum alone.
        /// </summary>
        public void AddObject(FurShader obj, int depthIdx)
        {
            if (obj == null)
                return;

            m_Objects.Add(obj);

			if (depthIdx < 0)
                m_DepthIdx = depthIdx;
            else
            {
				if ( m_DepthIdx < depthIdx )
					m_DepthIdx = depthIdx;

				if ( m_LayersMaxDepthIdx < m_DepthIdx )
					m_LayersMaxDepthIdx = m_DepthIdx;
			}
        }

		public void Reset()
		{
			// This zeroes the shared maximum as well, so after ResetLayers all layers start again
			// from 0.
			m_LayersMaxDepthIdx = m_DepthIdx = 0;
			m_Objects.Clear();
		}

        public void Render(Camera camera, Shader alphaShader, List<NegativeFurShader> negativeObjects)
        {
            for (int i = 0; i < m_Objects.Count; ++i)
                m_Objects[i].PrePassPreRender();

			// Null entries are removed from the caller's shared list in place, and --i checks the
			// element that moved into their slot.
			for ( int i = 0 ; i < negativeObjects.Count ; ++i )
			{
				if ( negativeObjects[i] == null )
				{
					negativeObjects.RemoveAt( i );
					--i;
				}
				else
					negativeObjects[i].PrePassPreRender();
			}

			// Screen size times the scale, so 1920x1080 at 0.5 gives 960x540, with a 16-bit depth
			// buffer.
			m_AlphaTexture = RenderTexture.GetTemporary((int)(Screen.width * m_AlphaTexScale), (int)(Screen.height * m_AlphaTexScale), 16);

			// The shadow distance is saved and restored around the render, so only the pre-pass
			// draws with shadows off and the main camera keeps its setting.
			float shadowDistanceOnMemento = QualitySettings.shadowDistance;

			// Workaround for laggy as hecked shadows when dynamic shadows is not properly disabled :/
			QualitySettings.shadowDistance = 0;
			camera.targetTexture = m_AlphaTexture;
            camera.Render();
			QualitySettings.shadowDistance = shadowDistanceOnMemento;

            for (int i = 0; i < m_Objects.Count; ++i)
				m_Objects[i].PrePassPostRender(m_AlphaTexture, m_LayersMaxDepthIdx - m_DepthIdx);

			for ( int i = 0 ; i < negativeObjects.Count ; ++i )
				negativeObjects[i].PrePassPostRender();
		}

		public void PostRender()
		{
			// Releases only a texture taken this frame; setting it to null stops a second release.
			if ( m_AlphaTexture )
			{
				RenderTexture.ReleaseTemporary( m_AlphaTexture );
				m_AlphaTexture = null;
			}
		}        
		#endregion
    }

    private C_FurLayer               m_BackGroundLayer;

    private Camera					 m_FurCamera;
    private Shader					 m_AlphaShader;

    public  int						 m_MaxLayers = 4;
	public	float					 m_AlphaTextureScale = 1.0f;
	/// <summary>
	/// Objects whose Depth is above this go straight to the background layer.
	/// </summary>
	public	float					 m_BackLayerThreashold = 20f;

	public  bool                     m_UseNegativeFurRendering = true;

    private List<C_FurLayer>         m_Layers = new List<C_FurLayer>();
    private List<FurShader>          m_Objects = new List<FurShader>();
    private List<NegativeFurShader>  m_NegativeObjects = new List<NegativeFurShader>();

    public void AddFurObject(FurShader obj)
    {
        if (obj != null)
            m_Objects.Add(obj);
    }

	public void AddNegativeFurObject( NegativeFurShader obj )
	{
		if ( m_UseNegativeFurRendering && obj != null )
			m_NegativeObjects.Add( obj );
	}

	void Start()
    {
        m_AlphaShader = (Shader)Resources.Load("AdditiveAlpha", typeof(Shader));
        m_FurCamera = new GameObject().AddComponent<Camera>();
        m_FurCamera.gameObject.name = "FurCamera";
        m_FurCamera.gameObject.hideFlags = HideFlags.HideAndDontSave;
        // Kept disabled so it draws only through the explicit Render calls.
        m_FurCamera.enabled = false;		
    }

	void OnDestroy()
	{
		// HideAndDontSave objects are not cleaned up with the scene, so the hidden camera is
		// destroyed here by hand.
		DestroyImmediate( m_FurCamera.gameObject );

		for ( int i = 0 ; i < m_Layers.Count ; ++i )
		{
			m_Layers[i].Reset();
		}
	}

	void OnPreRender()
    {
		// Camera.current is the camera about to render. The clear colour is transparent black, so
		// the texture holds only what the pre-pass objects draw.
		m_FurCamera.CopyFrom(Camera.current);
		m_FurCamera.backgroundColor = new Color(0, 0, 0, 0);
        m_FurCamera.cullingMask = 1 << LayerMask.NameToLayer("FurPrePass");

        // Order matters: reset empties last frame's groups, allocation refills them, and removal
        // drops empty layers before rendering.
        ResetLayers();
        AllocateObjectsToLayers();
        RemoveUnusedLayers();

        RenderLayers();
    }

	void OnPostRender()
	{
		for ( int i = 0 ; i < m_Layers.Count ; ++i )
		{
			m_Layers[i].PostRender();
		}

		if ( m_BackGroundLayer != null )
			m_BackGroundLayer.PostRender();
	}

    #region Private Methods
    private static int CompareFurObjects(FurShader c1, FurShader c2)
    {
        // Nearly equal depths compare as equal, and List.Sort is unstable, so the order of such
        // objects can differ from frame to frame.
        if (Mathf.Approximately(c1.Depth, c2.Depth))
            return 0;

        return c1.Depth < c2.Depth ? -1 : 1;
    }

    private void AllocateObjectsToLayers()
    {
        for (int i = 0; i < m_Objects.Count; ++i)
        {
            if (m_Objects[i] != null)
                m_Objects[i].CalculateDepthForCamera(Camera.current);
            else
            {
                // Destroyed objects are pruned here, and --i checks the element that shifted into
                // their slot.
                m_Objects.RemoveAt(i);
                --i;
            }
        }

        m_Objects.Sort(CompareFurObjects);

        for (int i = 0; i < m_Objects.Count; ++i)
        {
            // With m_MaxLayers at 1, every object goes to the background layer.
            bool addToBackLayer = m_Objects[i].Depth > m_BackLayerThreashold || m_MaxLayers == 1;

            if (addToBackLayer == false)
            {
                bool added = false;

                // Look for a match in all the existing layers
                for (int j = 0; j < m_Layers.Count; ++j)
                {
                    if (m_Layers[j].Index == m_Objects[i].Index)
                    {
                        // The sorted position i becomes the layer's depth index.
                        m_Layers[j].AddObject(m_Objects[i], i);
                        added = true;
                        break;
                    }
                }

                // If not found then we need to create it
                if (added == false)
                {
                    // For example, with a limit of 4 and four layers already holding other
                    // indices, a fifth distinct index goes to the background layer.
                    if (m_Layers.Count < m_MaxLayers)
                    {
                        C_FurLayer layer = new C_FurLayer(m_Objects[i].Index, m_AlphaTextureScale);
                        m_Layers.Add(layer);
                        layer.AddObject(m_Objects[i], i);
                    }
                    else
                        addToBackLayer = true;
                }
            }

            if ( addToBackLayer )
            {
                if ( m_BackGroundLayer == null )
                {
                    // Add to the background layer
                    m_BackGroundLayer = new C_FurLayer( new FurShader.C_FurObjectIndex( -1, -1 ), m_AlphaTextureScale );
                }
                
                m_BackGroundLayer.AddObject( m_Objects[i], -1 );
            }
        }
    }

    private void ResetLayers()
    {
        for (int i = 0; i < m_Layers.Count; ++i)
        {
            m_Layers[i].Reset();
        }

        if ( m_BackGroundLayer != null )
            m_BackGroundLayer.Reset();
    }

    /// <summary>
    /// Surviving layers keep their order, and new layers are appended during allocation.
    /// </summary>
    private void RemoveUnusedLayers()
    {
        for (int i = 0; i < m_Layers.Count; )
        {
            if (!m_Layers[i].InUse)
                m_Layers.RemoveAt(i);
            else
                ++i;
        }

        if ( m_BackGroundLayer != null && !m_BackGroundLayer.InUse )
        {
            m_BackGroundLayer = null;
        }
    }

    private void RenderLayers()
    {
        // Regular layers render before the background layer.
        for (int i = 0; i < m_Layers.Count; ++i)
            m_Layers[i].Render(m_FurCamera, m_AlphaShader, m_NegativeObjects);

        if ( m_BackGroundLayer != null )
            m_BackGroundLayer.Render( m_FurCamera, m_AlphaShader, m_NegativeObjects );
    }
    #endregion
}
