using UnityEngine;

/// <summary>
/// An object that masks fur behind it in its camera's FurLayerManager pre-pass: it is drawn with its
/// mask material on the "FurPrePass" layer, then gets its own materials back.
/// </summary>
public class NegativeFurShader : MonoBehaviour
{
	public Material m_MaskMaterial;

	private Renderer m_Renderer;
	private Material[] m_Materials;
	private int m_Layer;

	void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
	}

	void Start()
	{
		FurLayerManager manager = FindObjectOfType<FurLayerManager>();
		if (manager != null)
		{
			manager.AddNegativeFurObject(this);
		}
	}

	public void PrePassPreRender()
	{
		m_Layer = gameObject.layer;
		gameObject.layer = LayerMask.NameToLayer(FurShader.kPrePassLayerName);
		if (m_Renderer != null)
		{
			m_Materials = m_Renderer.sharedMaterials;
			Material[] mask = new Material[m_Materials.Length];
			for (int i = 0; i < mask.Length; ++i)
			{
				mask[i] = m_MaskMaterial;
			}
			m_Renderer.sharedMaterials = mask;
		}
	}

	public void PrePassPostRender()
	{
		gameObject.layer = m_Layer;
		if (m_Renderer != null && m_Materials != null)
		{
			m_Renderer.sharedMaterials = m_Materials;
		}
	}
}
