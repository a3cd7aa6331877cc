/*
 * Picks a model by the distance between a point inside it and the camera ray through the ground
 * point.
 */
using UnityEngine;

public class BoundingSphere : BoundingShape
{
	public BoundingSphere(Model model) : base(model, EBoundsType.BoundingSphere)
	{
		
	}

	public FixedPoint Height
	{
		get { return m_model.Height; }
	}

	public override bool IsInContact(FixedVector3 vCameraPos, FixedVector3 vGroundPos, FixedPoint fCamVectorLen )
	{
		FixedPoint k = (FixedPoint)0.333f;

		// The test point sits at one third of the model height.
		FixedVector3 vTop = new FixedVector3(Position.x, Position.y, Height * k);

		FixedVector3 cross = FixedVector3.Cross(vTop - vCameraPos, vTop - vGroundPos);
		// The cross product's length equals the ray length times the distance, so fCamVectorLen
		// must be |vGroundPos - vCameraPos|.
		FixedPoint distancePointToSphereVector = cross.Magnitude() / fCamVectorLen;
	
	
		FixedPoint compareTo = Radius + Global.Consts.UI.Map.SphereSensitiveAreaAdd;
		bool contact = distancePointToSphereVector <= compareTo;

		return contact;
	}
}
