using UnityEngine;

/// <summary>
/// One pooled piece of the chase runner's track: its path from the start connection to the end
/// connection (a curve in the piece's own space, placed in the world when the piece is attached),
/// the collectables placed on it, its bounds for the camera, and the hooks the runners call as they
/// enter, move along and leave it.
/// </summary>
public class RunnerJigsawPiece : PoolParentComponent
{
	[SerializeField] private Transform m_StartConnection;
	[SerializeField] private Transform m_EndConnection;

	/// <summary>
	/// The path in the piece's own space, on the ground plane.
	/// </summary>
	[SerializeField] private Bezier2D m_Curve = new Bezier2D();

	private Bezier2D m_WorldCurve = new Bezier2D();
	private Renderer[] m_Renderers;

	public ICurve curve
	{
		get { return m_WorldCurve; }
	}

	public Transform startConnection
	{
		get { return m_StartConnection; }
	}

	public Transform endConnection
	{
		get { return m_EndConnection; }
	}

	protected override void Awake()
	{
		base.Awake();
		m_Renderers = GetComponentsInChildren<Renderer>(true);
	}

	/// <summary>
	/// Hangs the piece from its start connection, puts that on p_AttachTo (the world's origin or the
	/// previous piece's end connection) and places the path in the world. The caller has already
	/// moved the start connection out from under the piece.
	/// </summary>
	public void Activate(Transform p_AttachTo)
	{
		transform.SetParent(m_StartConnection, true);
		m_StartConnection.position = p_AttachTo.position;
		m_StartConnection.rotation = p_AttachTo.rotation;
		gameObject.SetActive(true);

		m_WorldCurve.SetPoints(new Vector3[]
		{
			transform.TransformPoint(m_Curve.p0),
			transform.TransformPoint(m_Curve.p1),
			transform.TransformPoint(m_Curve.p2),
			transform.TransformPoint(m_Curve.p3),
		});
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The world box around the piece's renderers.
	/// </summary>
	public Bounds GetPieceBounds()
	{
		Bounds bounds = new Bounds();
		GetPieceBounds(ref bounds);
		return bounds;
	}

	public void GetPieceBounds(ref Bounds p_Bounds)
	{
		p_Bounds = new Bounds(transform.position, Vector3.zero);
		for (int i = 0; i < m_Renderers.Length; ++i)
		{
			p_Bounds.Encapsulate(m_Renderers[i].bounds);
		}
	}

	public virtual void OnEnter(RunnerJigsawMain.RunnerData p_Player)
	{
	}

	public virtual void OnUpdate(RunnerJigsawMain.RunnerData p_Player)
	{
	}

	public virtual void OnExit(RunnerJigsawMain.RunnerData p_Player)
	{
	}
}
