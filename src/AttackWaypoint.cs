/*
 * A waypoint of type Attack that keeps the soul it targets, set once.
 */
using System;

public class AttackWaypoint : Waypoint
{
	public AttackWaypoint( ModelSoul target, FixedVector2 vPos, FixedPoint fReachDistance ) : base( vPos, fReachDistance )
	{
		Type = EType.Attack;
		Target = target;
	}

	public ModelSoul Target { get; private set; }
}
