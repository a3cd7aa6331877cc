/*
 * Drives a camera both from scripted requests and from keyboard and mouse input. Public calls such
 * as MoveToLookAtPos, Rotate and Zoom only record a goal, a duration and a curve, and reset a
 * Phase. Update then advances each Phase by the frame time and turns the progress into a per-frame
 * move, zoom or rotation. After that it applies WASD movement and rotation, and finally clamps the
 * viewed ground point to zoom-dependent borders. Every programmatic move also shifts
 * m_vRotationCenter, so the orbit pivot keeps its place relative to the view.
 */
using System;
using System.Linq;
using UnityEngine;

public class CameraSoul : Soul
{
    // PROTECTED //
    protected bool m_bCameraFPSMode = false;
    protected bool m_bIgnoreBorders = false;

    protected bool m_bMoveCameraLeft = false;
    protected bool m_bMoveCameraRight = false;
    protected bool m_bMoveCameraForward = false;
    protected bool m_bMoveCameraBackwards = false;

    protected bool m_bRotateCameraLeft = false;
    protected bool m_bRotateCameraRight = false;

    /// <summary>
    /// Degrees to turn around m_vRotationCenter on the next Update; Update zeroes it after applying
    /// it, so each value is used once.
    /// </summary>
    protected FixedPoint m_fRotateDegrees = 0.0f;
    protected FixedPoint m_fRotateOverTime = 0.0f;

	protected bool m_bBendMovement = false;

    /// <summary>
    /// Starting at Phase.MAX means no timed rotation runs until Rotate resets the phase to
    /// Phase.MIN; the move and zoom phases work the same way.
    /// </summary>
    protected Phase m_rotationPhase = new Phase(Phase.MAX);
    /// <summary>
    /// Total angle of the timed rotation; RotateOverTime turns it into a per-frame share written to
    /// m_fRotateDegrees.
    /// </summary>
    protected float m_fFinalRotationDegrees = 0.0f;
    /// <summary>
    /// Pivot for scripted rotation; each programmatic move adds its offset here so the pivot
    /// follows the view.
    /// </summary>
    protected FixedVector3 m_vRotationCenter = Vector3.zero;

    protected bool m_bRotateAccelerating = false;
    protected float m_fRotationAcceleration = 0.0f;

	protected bool m_bBendZoom = false;

    protected float m_fCameraRotMouseX = 0.0f;
    protected float m_fCameraRotMouseY = 0.0f;

	protected float m_fMoveAcceleration = 0.0f;
	protected float m_fMoveDeceleration = 0.0f;
	protected bool m_bMoveAccelerating = false;
	
    /// <summary>
    /// Whole ground offset of an unbent timed move, scaled each frame by GetMoveAmountFromPhase.
    /// </summary>
    protected FixedVector3 m_vMoveOverTime = FixedVector3.zero;
	/// <summary>
	/// Ground point seen when a bent move starts; it keeps its previous value if no ground point is
	/// found.
	/// </summary>
	protected FixedVector3 m_vStartingMovePos = Vector3.zero;
	protected FixedVector3 m_vFinalMovePos = Vector3.zero;
	protected Vector2 m_vMoveBend1 = Vector2.zero;
	protected Vector2 m_vMoveBend2 = Vector2.zero;
	
    protected Phase m_movePhase = new Phase(Phase.MAX);
    protected FixedPoint m_fMoveOverTime = 0.0f;

    protected Phase m_zoomPhase = new Phase(Phase.MAX);
    protected FixedPoint m_fZoomOverTime = 0.0f;
    /// <summary>
    /// Zoom factor applied so far in the current zoom, starting at 1; each frame only the ratio to
    /// the new value is passed to the camera.
    /// </summary>
    protected float m_fZoomValueNow;
    protected float m_fZoomValueGoal;
    protected float m_fZoomAcceleration;
	protected Vector2 m_vZoomBend = Vector2.zero;
    protected FixedVector2 m_vZoomAtScreenPos;

    protected SmartCamera m_camera = null;

    // PUBLIC //

	public CameraSoul() {}

    public bool CameraFPSMode
    {
        set { m_bCameraFPSMode = value; }
        get { return m_bCameraFPSMode; }
    }

    public bool IgnoreBorders
    {
        set { m_bIgnoreBorders = value; }
        get { return m_bIgnoreBorders; }
    }

    public bool MovementEnabled = true;

    public Phase MovePhase { get { return m_movePhase; } }

    public SmartCamera Camera
    {
        get { return m_camera; }
        set { m_camera = value; }
    }

    /// <summary>
    /// Treats the ground point under the screen point at half width and 44% of height as what the
    /// camera looks at. The result is the offset from that point to vPos, or zero when no ground is
    /// hit, so a failed lookup leaves the camera where it is.
    /// </summary>
    public FixedVector3 MoveRequiredToLookAt(FixedVector3 vPos)
    {
        FixedVector3 moveNeeded = FixedVector3.zero;

        FixedVector2 screenPosCheck = new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight * 0.440f);
        FixedVector3? currentLookedAtPoint = this.m_camera.FindPointOnGround(screenPosCheck);

        if (currentLookedAtPoint != null)
        {
            FixedVector3 theCurrentLookedAtPoint = (FixedVector3)currentLookedAtPoint;
            FixedVector3 theAskedToLookAtPoint = vPos;
            moveNeeded = theAskedToLookAtPoint - theCurrentLookedAtPoint;
        }

        return moveNeeded;
    }

	/// <summary>
	/// Records a curved move from the currently viewed ground point to the entity, which
	/// BentMoveToLookAtSomething reads through a spline using the two bend offsets; a duration of
	/// zero or less jumps at once.
	/// </summary>
	public void MoveToLookAtEntity(Entity3D entity, FixedPoint fOverTime, Vector2 vBend1, Vector2 vBend2)
	{
        if (fOverTime <= 0.0f)
        {
            MoveToLookAtEntity(entity);
        }
        else
        {
            FixedVector2 screenPosCheck = new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight * 0.440f);
            FixedVector3? currentLookedAtPoint = this.m_camera.FindPointOnGround(screenPosCheck);

            if (currentLookedAtPoint != null)
            {
                m_vStartingMovePos = (FixedVector3)currentLookedAtPoint;
            }

            m_vFinalMovePos = entity.Position;
			m_fMoveOverTime = fOverTime;
            m_movePhase.Value = Phase.MIN;

			m_bBendMovement = true;
			m_vMoveBend1 = vBend1;
			m_vMoveBend2 = vBend2;
        }
	}

    /// <summary>
    /// The offset is captured now, so if the entity moves later the timed move still ends where the
    /// entity was at this call.
    /// </summary>
    public void MoveToLookAtEntity(Entity3D entity, FixedPoint fOverTime)
    {
        if (fOverTime <= 0.0f)
        {
            MoveToLookAtEntity(entity);
        }
        else
        {
            m_fMoveOverTime = fOverTime;
            m_vMoveOverTime = MoveRequiredToLookAt(entity.Position);
            m_bBendMovement = false;
            m_movePhase.Value = Phase.MIN;
        }
    }

    /// <summary>
    /// Instant move; the rotation pivot is shifted by the same offset so a later Rotate still
    /// orbits the same spot.
    /// </summary>
    public void MoveToLookAtEntity(Entity3D entity)
    {
        FixedVector3 moveNeeded = MoveRequiredToLookAt(entity.Position);
        m_camera.Move(moveNeeded);
        m_vRotationCenter += moveNeeded;
    }

    public void MoveToLookAtPos(FixedVector3 vPos, FixedPoint fOverTime, Vector2 vBend1, Vector2 vBend2)
    {
        if (fOverTime <= 0.0f)
        {
            MoveToLookAtPos(vPos);
        }
        else
        {
            FixedVector2 screenPosCheck = new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight * 0.440f);
            FixedVector3? currentLookedAtPoint = this.m_camera.FindPointOnGround(screenPosCheck);

            if (currentLookedAtPoint != null)
            {
                m_vStartingMovePos = (FixedVector3)currentLookedAtPoint;
            }

            m_vFinalMovePos = vPos;
            m_fMoveOverTime = fOverTime;
            m_movePhase.Value = Phase.MIN;

            m_bBendMovement = true;
            m_vMoveBend1 = vBend1;
            m_vMoveBend2 = vBend2;
        }
    }

    public void MoveToLookAtPos(FixedVector3 vPos, FixedPoint fOverTime)
    {
        if (fOverTime <= 0.0f)
        {
            MoveToLookAtPos(vPos);
        }
        else
        {
            m_fMoveOverTime = fOverTime;
            m_vMoveOverTime = MoveRequiredToLookAt(vPos);
            m_bBendMovement = false;
            m_movePhase.Value = Phase.MIN;
        }
    }

	public void MoveToLookAtPos(FixedVector3 vPos, FixedPoint fOverTime, float fAcceleration, float fDeceleration)
	{
		MoveToLookAtPos(vPos, fOverTime);
		m_bMoveAccelerating = true;
		m_fMoveAcceleration = fAcceleration;
		m_fMoveDeceleration = fDeceleration;
	}
	
    public void MoveToLookAtPos(FixedVector3 vPos)
    {
        FixedVector3 moveNeeded = MoveRequiredToLookAt(vPos);
        m_camera.Move(moveNeeded);
        m_vRotationCenter += moveNeeded;
    }

    /// <summary>
    /// Turns the full angle on the next Update, orbiting around vRotationPoint; calling this twice
    /// before Update keeps only the last angle.
    /// </summary>
    public void Rotate(FixedVector3 vRotationPoint, FixedPoint fDegrees)
    {
        m_fRotateDegrees = fDegrees;
        m_vRotationCenter = vRotationPoint;
    }

    /// <summary>
    /// A duration of zero or less falls back to the one-step rotation; otherwise RotateOverTime
    /// spreads fDegrees across the phase.
    /// </summary>
    public void Rotate(FixedVector3 vRotationPoint, FixedPoint fDegrees, FixedPoint fOverTime)
    {
        if (fOverTime <= 0.0f)
        {
            Rotate((FixedVector3)vRotationPoint.ToVector3(), (FixedPoint)fDegrees.ToFloat());
        }
        else
        {
            m_fRotateOverTime = fOverTime;
            m_vRotationCenter = vRotationPoint;
            m_fFinalRotationDegrees = fDegrees.ToFloat();
            m_rotationPhase.Value = Phase.MIN;
        }
    }

    /// <summary>
    /// Same as the timed rotation, but Update uses RotateAcceleratingOverTime until that phase
    /// finishes.
    /// </summary>
    public void Rotate(FixedVector3 vRotationPoint, FixedPoint fDegrees, FixedPoint fOverTime, FixedPoint fAcceleration)
    {
        Rotate(vRotationPoint, fDegrees, fOverTime);
        m_fRotationAcceleration = fAcceleration.ToFloat();
        m_bRotateAccelerating = true;
    }

	/// <summary>
	/// Blends linear progress half and half with an ease-out curve. For a phase value of 0.5, end
	/// is 1 - 0.25 = 0.75 and progress is 0.5*0.5 + 0.75*0.5 = 0.625 of m_vMoveOverTime; values of
	/// 0 and 1 give 0 and 1.
	/// </summary>
	protected FixedVector3 GetMoveAmountFromPhase(Phase phase)
	{
		FixedPoint end = 1.0f - (1.0f - phase.Value) * (1.0f - phase.Value);
		FixedPoint decelerationAmount = 0.5f;
		FixedPoint progress = phase.Value * (1.0f-decelerationAmount) + end*decelerationAmount;
		return m_vMoveOverTime*progress;
	}

    protected void MoveToLookAtSomething(FixedPoint fDeltaTime)
    {
        if (!m_movePhase.IsAtMax())
        {
			// Only the difference between the eased totals before and after this frame's increment
			// is applied, so the per-frame moves add up to m_vMoveOverTime over the whole phase.
			FixedVector3 oldMoveTotal = GetMoveAmountFromPhase(m_movePhase);
            m_movePhase.Increment(fDeltaTime, m_fMoveOverTime);
			FixedVector3 newMoveTotal = GetMoveAmountFromPhase(m_movePhase);
			FixedVector3 neededMove = newMoveTotal-oldMoveTotal;
            m_camera.Move(neededMove);
            m_vRotationCenter += neededMove;
        }
    }

    protected void ZoomOverTime(FixedPoint fDeltaTime)
    {
        if (m_zoomPhase.IsAtMax()) return;

        m_zoomPhase.Increment(fDeltaTime, m_fZoomOverTime);

        // The phase advances before the anchor lookup. If no ground is found, the frame applies
        // nothing and m_fZoomValueNow stays unchanged, so the next successful frame's ratio makes
        // up the missed part.
        FixedVector3? anchor = m_camera.FindPointOnGround(m_vZoomAtScreenPos);

        if (anchor == null) return;

        		
		// Example: with an acceleration of 2 and InvValue at 0.5, the transition is 1 - 0.25 =
		// 0.75; for a goal of 2 that lerps to 1.75.
		float zoomValueNowTrans = 1 - Mathf.Pow(m_zoomPhase.InvValue.ToFloat(), m_fZoomAcceleration); 
		float zoomValueNow = Mathf.Lerp( 1,m_fZoomValueGoal, zoomValueNowTrans);
		// Relative step: if 1.5 was already applied and 1.75 is wanted now, the camera zooms by
		// 1.75 / 1.5 ≈ 1.167.
		FixedPoint zoomMove  = zoomValueNow / m_fZoomValueNow;
		
        m_camera.Zoom( zoomMove , (Vector3)anchor);
        m_fZoomValueNow = zoomValueNow;
    }
	
    protected void BentZoomOverTime(FixedPoint fDeltaTime)
    {
        if (m_zoomPhase.IsAtMax()) return;

        m_zoomPhase.Increment(fDeltaTime, m_fZoomOverTime);

        FixedVector3? anchor = m_camera.FindPointOnGround(m_vZoomAtScreenPos);

        if (anchor == null) return;

        		
		// Spline from 1 to the goal, whose inner control points are pushed by m_vZoomBend, read at
		// the plain phase value.
		float zoomValueNow = Global.Math.GetSpline(1.0f, 1.0f+m_vZoomBend.x, m_fZoomValueGoal+m_vZoomBend.y, m_fZoomValueGoal, m_zoomPhase.Value.ToFloat());
		FixedPoint zoomMove  = zoomValueNow / m_fZoomValueNow;
		
        m_camera.Zoom( zoomMove , (Vector3)anchor);
        m_fZoomValueNow = zoomValueNow;
    }

    protected void RotateOverTime(FixedPoint fDeltaTime)
    {
        if (m_rotationPhase.IsAtMax()) return;

        // Rotation delta for this frame. Example: with 90 degrees, a phase going from 0.25 to 0.5
        // gives 22.5 then 45, so 22.5 degrees are applied.
        FixedPoint oldAmount = MathFixed.Lerp(0, m_fFinalRotationDegrees, m_rotationPhase.Value);
        m_rotationPhase.Increment(fDeltaTime, m_fRotateOverTime);
        m_fRotateDegrees = MathFixed.Lerp(0, m_fFinalRotationDegrees, m_rotationPhase.Value) - oldAmount;
    }

    protected void RotateAcceleratingOverTime(FixedPoint fDeltaTime)
    {
        if (m_rotationPhase.IsAtMax())
        {
            // Clearing the flag here makes Update use the linear RotateOverTime path for later
            // rotations that don't ask for acceleration.
            m_bRotateAccelerating = false;
            return;
        }

        // Eases in by raising the phase to a power. Example: with an acceleration of 2, a phase of
        // 0.5 covers 0.25 of the angle.
        FixedPoint accelerated = MathFixed.Pow(m_rotationPhase.Value, m_fRotationAcceleration);
        FixedPoint oldAmount = MathFixed.Lerp(0, m_fFinalRotationDegrees, accelerated);
        m_rotationPhase.Increment(fDeltaTime, m_fRotateOverTime);
        accelerated = MathFixed.Pow(m_rotationPhase.Value, m_fRotationAcceleration);
        m_fRotateDegrees = MathFixed.Lerp(0, m_fFinalRotationDegrees, accelerated) - oldAmount;
    }

    /// <summary>
    /// Every Zoom overload restarts the phase and resets m_fZoomValueNow to 1, so a running zoom is
    /// replaced rather than combined; fZoomGoal is a factor relative to the view at the time of the
    /// call.
    /// </summary>
    public void Zoom(float fZoomGoal, FixedVector2 vScreenPos)
    {
        m_zoomPhase.Value = Phase.MIN;
        m_fZoomValueNow = 1.0f;
        m_fZoomValueGoal = fZoomGoal;
        m_fZoomOverTime = 0.0f;
        m_vZoomAtScreenPos = vScreenPos;
        m_fZoomAcceleration = 1.0f;
		m_bBendZoom = false;
    }

    public void Zoom(float fZoomGoal, FixedPoint fOverTime, float fAcceleration, FixedVector2 vScreenPos)
    {
        m_zoomPhase.Value = Phase.MIN;
        m_fZoomValueNow = 1.0f;
        m_fZoomValueGoal = fZoomGoal;
        m_fZoomOverTime = fOverTime;
        m_vZoomAtScreenPos = vScreenPos;
        m_fZoomAcceleration = fAcceleration;
		m_bBendZoom = false;
    }

    public void Zoom(float fZoomGoal, FixedPoint fOverTime, FixedVector2 vScreenPos, Vector2 vBend)
    {
        m_zoomPhase.Value = Phase.MIN;
        m_fZoomValueNow = 1.0f;
        m_fZoomValueGoal = fZoomGoal;
        m_fZoomOverTime = fOverTime;
        m_vZoomAtScreenPos = vScreenPos;
        m_bBendZoom = true;
        m_vZoomBend = vBend;
    }

    /// <summary>
    /// Whichever preset distance the camera is closer to, it zooms toward the other one, using the
    /// zoom-out time when it is nearer ZoomDistance1 and the zoom-in time otherwise.
    /// </summary>
    public void ToggleZoom( FixedVector2 vScreenPos )
    {
        float fCurrentDistance = (m_camera.Position - m_camera.LookAt).ToVector3().magnitude;
        FixedPoint fZoomIn = MathFixed.Abs(fCurrentDistance - Global.Consts.Battle.Camera.ZoomDistance1);
        FixedPoint fZoomOut = MathFixed.Abs(fCurrentDistance - Global.Consts.Battle.Camera.ZoomDistance2);
        float fZoomValue = (fZoomIn < fZoomOut) ? Global.Consts.Battle.Camera.ZoomDistance2 : Global.Consts.Battle.Camera.ZoomDistance1;
        FixedPoint fZoomTime = (fZoomIn < fZoomOut) ? Global.Consts.Battle.Camera.SlowZoomOutTime : Global.Consts.Battle.Camera.SlowZoomInTime;
        // The goal is the ratio of the current distance to the target distance. Example: current
        // 20 and target 40 give 0.5.
        float fZoomNormalized = fCurrentDistance / fZoomValue;
        float fZoomAcceleration = Global.Consts.Battle.Camera.ZoomAcceleration;
        Zoom(fZoomNormalized, fZoomTime, fZoomAcceleration, vScreenPos);
    }

    protected void BentMoveToLookAtSomething(FixedPoint fDeltaTime)
    {
		// Reaching the end clears the flag, but this call still increments and moves once more,
		// landing on the spline's end point, which is the final position.
		if (m_movePhase.IsAtMax())
        {
			m_bBendMovement = false;
		}
		
        m_movePhase.Increment(fDeltaTime, m_fMoveOverTime);
		
		FixedVector3 moveNeeded = FixedVector3.zero;
		
		// Only x and y come from the spline, and z stays zero; the spline returns absolute ground
		// positions, not deltas.
		moveNeeded.x = Global.Math.GetSpline(m_vStartingMovePos.x, m_vStartingMovePos.x + m_vMoveBend1.x, m_vFinalMovePos.x + m_vMoveBend2.x, m_vFinalMovePos.x, m_movePhase.Value);
		moveNeeded.y = Global.Math.GetSpline(m_vStartingMovePos.y, m_vStartingMovePos.y + m_vMoveBend1.y, m_vFinalMovePos.y + m_vMoveBend2.y, m_vFinalMovePos.y, m_movePhase.Value);
		
		// Moves instantly so that the spline point is seen, measured against the ground point
		// currently in view, so each frame corrects toward the curve.
		MoveToLookAtPos(moveNeeded);
    }

    protected void ControlCamera(FixedPoint fDeltaTime)
    {
        if (Input.GetKeyDown(KeyCode.C)) //for easy switching from the default perspective to FPS perspective
        {
            m_bCameraFPSMode = !m_bCameraFPSMode;
        }

        m_bMoveCameraLeft = Input.GetKey(KeyCode.A);
        m_bMoveCameraRight = Input.GetKey(KeyCode.D);
        m_bMoveCameraForward = Input.GetKey(KeyCode.W);
        m_bMoveCameraBackwards = Input.GetKey(KeyCode.S);

        // Cursor offset from the screen center. With Unity's bottom-left mouse origin, X is
        // positive to the right of center and Y is positive below center.
        m_fCameraRotMouseX = -(Stage.ScreenWidth / 2 - Input.mousePosition.x);
        m_fCameraRotMouseY = (Stage.ScreenHeight / 2 - Input.mousePosition.y);
    }

    /// <summary>
    /// Scripted motion runs first, only when MovementEnabled; input, WASD movement, rotation and
    /// the border clamp then run every frame in that order.
    /// </summary>
    public override void Update(FixedPoint fDeltaTime)
    {


        if (MovementEnabled)
        {
			if (m_bBendMovement) {
				BentMoveToLookAtSomething(fDeltaTime);
			} 
			else {
				MoveToLookAtSomething(fDeltaTime);
			}
			
			if (m_bBendZoom) {
            	BentZoomOverTime(fDeltaTime);
			}
			else {
            	ZoomOverTime(fDeltaTime);
			}
            if (m_bRotateAccelerating)
            {
                RotateAcceleratingOverTime(fDeltaTime);
            }
            else
            {
                RotateOverTime(fDeltaTime);
            }
        }

        ControlCamera(fDeltaTime);

        //ok, let's now move according to controls
        FixedPoint moveSpeed = 5.0f;
        FixedVector3 moveVector = FixedVector3.zero;
        FixedVector3 forward = (m_camera.LookAt - m_camera.Position);
        // Outside FPS mode the height part is dropped before normalizing, so WASD slides parallel
        // to the ground.
        if (!m_bCameraFPSMode) forward.z = 0.0f; //only take z coordinate into account together with mouse in FPS mode
        forward.Normalize();
        FixedVector3 sidewards = FixedVector3.Cross(forward, m_camera.Up);
        if (m_bMoveCameraLeft) moveVector -= sidewards;
        if (m_bMoveCameraRight) moveVector += sidewards;
        if (m_bMoveCameraForward) moveVector += forward;
        if (m_bMoveCameraBackwards) moveVector -= forward;
        // Normalizing keeps diagonal movement from being faster; the camera then moves 5 units per
        // second, with Position and LookAt shifted together.
        if (moveVector.SqrMagnitude() > 0)
        {
            moveVector.Normalize();
            moveVector *= moveSpeed * fDeltaTime;
            m_camera.Position += moveVector;
            m_camera.LookAt += moveVector;
        }


        // Rotation is needed for a scripted angle, for exactly one of the left and right flags, or
        // in FPS mode for any cursor offset from the center.
        if (m_fRotateDegrees != 0.0f || (m_bRotateCameraLeft ^ m_bRotateCameraRight) || (m_bCameraFPSMode && (m_fCameraRotMouseX != 0 || m_fCameraRotMouseY != 0)))
        {
            FixedPoint rotateSpeed = Mathf.PI / 2;
            FixedVector3 z_vector        = m_camera.LookAt - m_camera.Position;
            FixedVector3 y_vector        = m_camera.LookAt - m_vRotationCenter;
            FixedVector3 y_vector_orig   = m_camera.Position  - m_vRotationCenter;
            FixedPoint z_rotate             = 0.0f;
            FixedPoint y_rotate             = 0.0f;
            if (m_bRotateCameraLeft) z_rotate -= rotateSpeed * fDeltaTime;
            if (m_bRotateCameraRight) z_rotate += rotateSpeed * fDeltaTime;
            if (m_bCameraFPSMode)
            {
                // In FPS mode the key rotation turns the other way, and the cursor offset adds yaw
                // and pitch scaled by 0.14 and a quarter turn per second; the offsets are then
                // zeroed so each reading is used once.
                z_rotate *= -1.0f;
                FixedPoint lookAroundSpeed = 0.14f;
                z_rotate -= m_fCameraRotMouseX * lookAroundSpeed * rotateSpeed * fDeltaTime;
                y_rotate -= m_fCameraRotMouseY * lookAroundSpeed * rotateSpeed * fDeltaTime;
                m_fCameraRotMouseX = 0;
                m_fCameraRotMouseY = 0;
            }
            // Yaw around the world z axis, including the scripted degrees, combined with pitch
            // around the sidewards axis computed for WASD movement.
            Quaternion rotater = Quaternion.AngleAxis((z_rotate + m_fRotateDegrees).ToFloat(), new Vector3(0,0,1)) * Quaternion.AngleAxis(y_rotate.ToFloat(), sidewards.ToVector3());
            Matrix4x4 transform = Matrix4x4.TRS(Vector3.zero, rotater, Vector3.one);
            z_vector        = (FixedVector3)(transform.MultiplyVector( z_vector.ToVector3() ));
            // Scripted angles orbit both Position and LookAt around the rotation center. Otherwise
            // FPS mode turns LookAt around Position, and the default mode swings Position around
            // LookAt.
            if (m_fRotateDegrees != 0)
            {
                y_vector        = (FixedVector3)(transform.MultiplyVector(  y_vector.ToVector3()  ));
                y_vector_orig   = (FixedVector3)(transform.MultiplyVector(  y_vector_orig.ToVector3()  ));
                m_camera.Position = m_vRotationCenter + y_vector_orig;
                m_camera.LookAt = m_vRotationCenter + y_vector;
            }
            else if (m_bCameraFPSMode)
            {
                m_camera.LookAt = m_camera.Position + z_vector;
            }
            else
            {
                m_camera.Position = m_camera.LookAt - z_vector;
            }

            m_fRotateDegrees = 0.0f;
        }

        // Borders are interpolated between the low and high zoom rectangles by camera distance,
        // then the ground point at the screen center is clamped into them.
        if (!m_bCameraFPSMode && !m_bIgnoreBorders)
        {
            FixedVector2 screenCenter = new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2);
            FixedVector3? lookAtObj = m_camera.FindPointOnGround(screenCenter);

            if (lookAtObj != null)
            {
                FixedVector3 lookAt = (FixedVector3)lookAtObj;
                FixedPoint distance = (m_camera.Position - m_camera.LookAt).Magnitude();
                FixedPoint normalized = MathFixed.InverseLerp(Global.Consts.Battle.Camera.DistanceToLookAtMin, Global.Consts.Battle.Camera.DistanceToLookAtMax, distance);
                FixedPoint minX = MathFixed.Lerp(Global.Consts.Battle.Camera.CameraBordersLowZoom.xMin, Global.Consts.Battle.Camera.CameraBordersHighZoom.xMin, normalized);
                FixedPoint maxX = MathFixed.Lerp(Global.Consts.Battle.Camera.CameraBordersLowZoom.xMax, Global.Consts.Battle.Camera.CameraBordersHighZoom.xMax, normalized);
                FixedPoint minZ = MathFixed.Lerp(Global.Consts.Battle.Camera.CameraBordersLowZoom.yMin, Global.Consts.Battle.Camera.CameraBordersHighZoom.yMin, normalized);
                FixedPoint maxZ = MathFixed.Lerp(Global.Consts.Battle.Camera.CameraBordersLowZoom.yMax, Global.Consts.Battle.Camera.CameraBordersHighZoom.yMax, normalized);
                FixedPoint nx = MathFixed.Clamp(lookAt.x, minX, maxX);
                // The rectangle's y limits are applied to the ground point's y coordinate; its z
                // is kept.
                FixedPoint nz = MathFixed.Clamp(lookAt.y, minZ, maxZ);
                FixedVector3 nlookAt = new FixedVector3(nx, nz, lookAt.z);
                // The camera is moved by the clamp correction, and the rotation pivot by the same
                // amount so it stays aligned.
                m_camera.Move(nlookAt - lookAt);
                m_vRotationCenter += nlookAt - lookAt;
            }
        }
    }
}
