using UnityEngine;

/// <summary>
/// A fur-shelled object in its camera's FurLayerManager alpha pre-pass: for the pre-pass it is
/// drawn with its pre-pass material on the "FurPrePass" layer, then its own materials come back
/// with the alpha texture of its layer and its depth index.
/// </summary>
public class FurShader : MonoBehaviour
{
	/// <summary>
	/// Which fur layer an object shares; equal indices (compared by value) share one alpha texture.
	/// </summary>
	public class C_FurObjectIndex
	{
		private int m_Index;
		private int m_SubIndex;

		public C_FurObjectIndex(int p_Index, int p_SubIndex)
		{
			m_Index = p_Index;
			m_SubIndex = p_SubIndex;
		}

		public int GetIndex()
		{
			return m_Index;
		}

		public static bool operator ==(C_FurObjectIndex a, C_FurObjectIndex b)
		{
			return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.m_Index == b.m_Index && a.m_SubIndex == b.m_SubIndex);
		}

		public static bool operator !=(C_FurObjectIndex a, C_FurObjectIndex b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj as C_FurObjectIndex;
		}

		public override int GetHashCode()
		{
			return m_Index * 31 + m_SubIndex;
		}
	}

	public const string kPrePassLayerName = "FurPrePass";
	public const string kAlphaTextureName = "_FurAlphaTex";
	public const string kDepthIndexName = "_FurDepthIndex";

	public int m_LayerIndex = 0;
	public int m_LayerSubIndex = 0;
	public Material m_PrePassMaterial;

	private Renderer m_Renderer;
	private Material[] m_Materials;
	private int m_Layer;
	private C_FurObjectIndex m_Index;

	/// <summary>
	/// Distance in front of the camera of the last CalculateDepthForCamera.
	/// </summary>
	public float Depth { get; private set; }

	public C_FurObjectIndex Index
	{
		get { return m_Index; }
	}

	void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
		m_Index = new C_FurObjectIndex(m_LayerIndex, m_LayerSubIndex);
	}

	void Start()
	{
		FurLayerManager manager = FindObjectOfType<FurLayerManager>();
		if (manager != null)
		{
			manager.AddFurObject(this);
		}
	}

	public void CalculateDepthForCamera(Camera p_Camera)
	{
		Depth = Vector3.Dot(transform.position - p_Camera.transform.position, p_Camera.transform.forward);
	}

	public void PrePassPreRender()
	{
		m_Layer = gameObject.layer;
		gameObject.layer = LayerMask.NameToLayer(kPrePassLayerName);
		if (m_Renderer != null)
		{
			m_Materials = m_Renderer.sharedMaterials;
			Material[] prePass = new Material[m_Materials.Length];
			for (int i = 0; i < prePass.Length; ++i)
			{
				prePass[i] = m_PrePassMaterial;
			}
			m_Renderer.sharedMaterials = prePass;
		}
	}

	public void PrePassPostRender(Texture p_AlphaTexture, int p_DepthIdx)
	{
		gameObject.layer = m_Layer;
		if (m_Renderer != null && m_Materials != null)
		{
			m_Renderer.sharedMaterials = m_Materials;
			for (int i = 0; i < m_Materials.Length; ++i)
			{
				if (m_Materials[i] != null)
				{
					m_Materials[i].SetTexture(kAlphaTextureName, p_AlphaTexture);
					m_Materials[i].SetFloat(kDepthIndexName, p_DepthIdx);
				}
			}
		}
	}
}
