/// <summary>
/// Picks a ground target when the ground point lies within the model's radius plus a sensitivity
/// margin, measured in x and y only; the camera arguments are not used.
/// </summary>
public class BoundingCircle : BoundingShape
{
	public BoundingCircle(Model model) : base(model, EBoundsType.GroundCircle)
	{
	}

	public override bool IsInContact(FixedVector3 vCameraPos, FixedVector3 vGroundPos, FixedPoint fCamVectorLen)
	{
		FixedVector2 vDistanceVector = Position - new FixedVector2 (vGroundPos.x, vGroundPos.y);
		FixedPoint dist = vDistanceVector.Magnitude();
		FixedPoint compareTo = Radius + Global.Consts.UI.Map.CircleSensitiveAreaAdd;
		
		bool contact = dist <= compareTo;

		return contact;
	}
}
