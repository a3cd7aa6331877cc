/*
 * Simulates a projectile arcing from a launch point to a target in fixed-point math, with z as
 * height. SetTargetPos works out the flat path, fly time and upward speed so that the arc ends at
 * the target's height. Update advances time, places the projectile on the arc and aims it at a
 * point slightly ahead. After landing, time keeps running for the tail until IsOver.
 */
using System;
using UnityEngine;

public class Balistics
{
	private readonly Phase m_phase = new Phase();
	
	public Phase Phase
	{
		get { return m_phase; }
	}
	public FixedPoint Time { get; private set; }
	public FixedPoint ProjectileFlyTime { get; private set; }
	/// <summary>
	/// Fly time plus the combined tail length divided by horizontal speed; IsOver compares Time
	/// against this.
	/// </summary>
	public FixedPoint TotalTime { get; private set; }

	public FixedPoint HorizontalSpeed { get; private set; }
	public FixedPoint VerticalSpeed { get; set; }
	public FixedVector3 HorizontalVector { get; private set; }

	public FixedVector3 LaunchPos { get; private set; }
	public FixedVector3 TargetPos { get; private set; }

	public FixedVector3 Position { get; set; }
	public FixedVector3 Rotation { get; set; }

	public bool IsOver
	{
		get { return Time >= TotalTime; }
	}

	public Balistics(FixedVector3 vLaunchPos, FixedVector3 vTargetPos, FixedPoint fHolizontalSpeed)
	{
		LaunchPos = vLaunchPos;
		HorizontalSpeed = fHolizontalSpeed;

		// Must run after LaunchPos and HorizontalSpeed are set, because it measures from the
		// launch point and divides by the speed.
		SetTargetPos(vTargetPos);
	}

	/// <summary>
	/// fValue 0 gives LaunchPos and 1 gives the target's x, y and z; the horizontal part is linear
	/// while the height follows the parabola.
	/// </summary>
	public FixedVector3 GetPositionAtValue(FixedPoint fValue)
	{
		//The X, Y component is just the horizontal vector multiplied by the phase value

		FixedPoint fFlyValue = fValue * ProjectileFlyTime;

		//The Z component uses the fly time rather than the phase:
		// VerticalSpeed * t - g * t^2 / 2, where t = fValue * ProjectileFlyTime

		FixedVector3 vResult = LaunchPos + HorizontalVector * fValue + new FixedVector3(0, 0, VerticalSpeed * fFlyValue - Global.Consts.Battle.Physics.GravityForProjectiles * fFlyValue * fFlyValue * (FixedPoint)0.5f);

		
		return vResult;
	}

	public void SetTargetPos(FixedVector3 vTargetPos)
	{
		TargetPos = vTargetPos;

		HorizontalVector = new FixedVector3(vTargetPos.x, vTargetPos.y, 0) - new FixedVector3(LaunchPos.x, LaunchPos.y, 0);

		FixedPoint fHorizontalLength = (HorizontalVector).Magnitude();

		// Distance / Speed = time

		FixedPoint fTime = fHorizontalLength / HorizontalSpeed;

		// ProjectileFlyTime is a divisor below and in Update, so it must be nonzero.
		ProjectileFlyTime = fTime;

		// Solves LaunchPos.z + Vz*T - g*T*T/2 = target z for Vz; e.g. a flat 50 units at speed 10
		// gives T=5, and with g=10 Vz=25, so the arc peaks at 31.25 when t=2.5.
		VerticalSpeed = Global.Consts.Battle.Physics.GravityForProjectiles * ProjectileFlyTime * (FixedPoint)0.5f - (LaunchPos.z - vTargetPos.z) / ProjectileFlyTime;

		TotalTime = ProjectileFlyTime + (Global.Consts.Battle.Particles.ProjectilesTail.TailSecondDist + Global.Consts.Battle.Particles.ProjectilesTail.TailNextQuadsLen * Global.Consts.Battle.Particles.ProjectilesTail.Quads) / HorizontalSpeed;

	}

	public void Update(FixedPoint fDeltaTime)
	{
		Time += fDeltaTime;

		// Clamping holds the projectile at the target while the extra tail time runs out.
		m_phase.Value = MathFixed.Clamp01(Time / ProjectileFlyTime);

		Position = GetPositionAtValue(m_phase.Value);


		// At the end of the flight Rotation is no longer updated and keeps the last heading.
		if (!m_phase.IsAtMax())
		{
			Phase phase = new Phase(m_phase.Value);
			phase.Increment( (FixedPoint)0.01f, ProjectileFlyTime );


			FixedVector3 vNextPos = GetPositionAtValue(phase.Value);

			Rotation = new FixedVector3(0, Global.Math.FindRotationAroundZ(Position, vNextPos) + 90, Global.Math.FindRotationVertical(Position, vNextPos));
		}

	}
}
