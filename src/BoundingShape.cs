/*
 * Base for pick shapes whose centre (x, y) and radius are read live from a Model, so they follow
 * it. Subclasses supply IsInContact and pass a fixed bounds type.
 */
using UnityEngine;

public abstract class BoundingShape
{
	public abstract bool IsInContact(FixedVector3 vCameraPos, FixedVector3 vGroundPos, FixedPoint fCamVectorLen );

	public EBoundsType BoundType { get; private set; }
	
	public FixedVector2 Position
	{
		get { return (FixedVector2)m_model.Position; }
	}

	public FixedPoint Radius
	{
		get { return m_model.Radius; }
	}

	protected Model m_model;

	protected BoundingShape(Model model, EBoundsType eType)
	{
		m_model = model;
		BoundType = eType;
	}
}
