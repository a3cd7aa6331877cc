/*
 * Stores editor-set properties of a level object. In the scene view it draws two circles: blue for
 * the radius as entered, and white for the bounding radius that ItemDataManager derives from the
 * object type, side and that radius. CopyFromTo copies all seven instance fields from one object
 * to another.
 */
using UnityEngine;

public class LevelObjData : MonoBehaviour
{
	public const bool m_enableGizmos = true;

    public ELevelObj	m_levelObj;
	public ESide		m_side;

	public float		m_health = 1.0f;
	public int			m_level = 1;
	public float		m_radius = Global.Consts.Battle.LevelObjs.DefaultRadius.ToFloat();
    public GameObject   m_prfbReplaceOnDestruction;
    public bool         m_destructable;

	public static void CopyFromTo(LevelObjData from, LevelObjData to)
	{
        to.m_levelObj           = from.m_levelObj;
		to.m_side               = from.m_side;
        to.m_health             = from.m_health;
        to.m_level              = from.m_level;
        to.m_radius             = from.m_radius;
        to.m_prfbReplaceOnDestruction = from.m_prfbReplaceOnDestruction;
        to.m_destructable       = from.m_destructable;
	}

	void OnDrawGizmos()
	{
		FixedPoint fOriginalRadius = (FixedPoint)m_radius;
		DrawCircle(fOriginalRadius, Color.blue);

		FixedPoint fRadius = ItemDataManager.GetBoundingRadius(m_levelObj, m_side, (FixedPoint)m_radius);
		DrawCircle(fRadius, Color.white);

	}

	/// <summary>
	/// Approximates the circle with 20 straight segments in the XZ plane around the object. Segment
	/// k runs from angle k·2π/20 to (k+1)·2π/20, so segment 0 spans 0 to about 0.314 radians and
	/// the last one ends at 2π, closing the loop.
	/// </summary>
	private void DrawCircle(FixedPoint fRadius, Color color)
	{
		Gizmos.color = color;

		int numberOfLineSegments = 20;
		for(int lineSegment=0; lineSegment<numberOfLineSegments; ++lineSegment)
		{
			float angle = (lineSegment*2*Mathf.PI / numberOfLineSegments);
			FixedPoint fAngle = (FixedPoint)angle;
			FixedVector3 vFirst = new FixedVector3(fRadius * MathFixed.Cos(fAngle), (FixedPoint)0, fRadius * MathFixed.Sin(fAngle));
			vFirst += (FixedVector3)transform.position;

			FixedPoint fAngle2 = (FixedPoint)(((lineSegment+1)*2*Mathf.PI) / numberOfLineSegments);
			FixedVector3 vSecond = new FixedVector3(fRadius * MathFixed.Cos(fAngle2), (FixedPoint)0, fRadius * MathFixed.Sin(fAngle2));
			vSecond += (FixedVector3)transform.position;

			Gizmos.DrawLine(vFirst.ToVector3(), vSecond.ToVector3());
		}
	}

}
