using UnityEngine;

public sealed class ClickCollectLeafBillboard : BillboardComponent
{
    // Private Vars
    private float m_Time;

	//inspector properties=--
	[SerializeField]
	private float				m_RotationAmount		= 20;			// The amount to add to the z axis rotation
	[SerializeField] 
	private float				m_RotationSpeed			= 4;			// Object rotation speed

    // Unity Functions
	protected override void Update()
	{
		base.Update();

		m_Time += (Time.deltaTime * m_RotationSpeed);
		// The sine swings between -1 and 1, so each frame adds up to m_RotationAmount degrees
		// either way on top of the billboard rotation.
		float rotationValue = Mathf.Sin( m_Time );
		float rotationAmount = ( rotationValue * m_RotationAmount );

		m_Transform.localRotation *= Quaternion.Euler( Vector3.forward * rotationAmount );
	}
}
