/*
 * Stores a target position, a reach distance and a type for movement.
 */
using System;


public class Waypoint
{
	public enum EType
	{
		Waypoint,
		Attack,
		Disband
	}
	
	public Waypoint(FixedVector2 vPos, FixedPoint fReachDistance)
	{
        this.Position = vPos;
        this.ReachDistance = fReachDistance;
        this.Type = EType.Waypoint;
    }

    public FixedVector2 Position { get; private set; }
    public FixedPoint ReachDistance { get; set; }
    /// <summary>
    /// The constructor sets this to Waypoint, and only this class or its subclasses can change it.
    /// </summary>
    public EType Type { get; protected set; }
}
