using UnityEngine;

/// <summary>
/// On Start, measures the attached mesh scaled in x and z and stores a rectangle centred on the
/// object's x, z position as Bounds.
/// </summary>
public class Zone : MonoBehaviour
{
	protected FixedRect m_rectBounds;
	
	public FixedRect Bounds
	{
		get { return m_rectBounds; }
		set { m_rectBounds = value; }
	}
	
	public void Start()
	{
		Mesh mesh = ((MeshFilter) gameObject.GetComponent("MeshFilter")).mesh;

		FixedPoint fWidth = (FixedPoint)(mesh.bounds.size.x * gameObject.transform.localScale.x);
		FixedPoint fDepth = (FixedPoint)(mesh.bounds.size.z * gameObject.transform.localScale.z);
		
		// The corner is the centre minus half the size; e.g. x=10 with width 4 starts at 8.
		m_rectBounds = new FixedRect((FixedPoint)gameObject.transform.position.x - fWidth / 2, (FixedPoint)gameObject.transform.position.z - fDepth / 2, fWidth, fDepth);
	}
}
