/*
 * Drives the 3D battle camera in a Z-up world, swapping Y and Z whenever it hands vectors to
 * Unity's Y-up camera and transform. Position comes from the base entity and LookAt aims the
 * transform, so each operation that moves Position assigns LookAt afterwards to re-aim. Zoom and
 * AdjustVerticalAngle record where a ground point appears on screen and change distance or pitch.
 * They then project that same pixel back to the ground and shift the camera so the point stays
 * under it. Screen coordinates here have 0 at the top, and a GUI fade multiplier follows the
 * camera-to-target distance.
 */
using UnityEngine;
using System;

public class SmartCamera : Entity3D
{
    /// <summary>
    /// Lower bound GetEffectiveScale applies to Scale.
    /// </summary>
    protected static readonly FixedPoint    CAMERA_SCALE_MIN = (FixedPoint)0.01f;

    // Horisontal FOV is constant (as width is constant) while scaling SmartCamera
    // We are calculating vertical FOV base on aspect ratio.
    // when scale is 1.0
    // cameraWidth = Stage.ScreenWidth units
    // cameraHeight = Stage.ScreenWidth * Stage.ScreenHeight / Stage.ScreenWidth units
    // From this:
    protected static readonly FixedPoint    CAMERA_DEFAULT_HORISONTAL_ANGLE = (FixedPoint)90.0f;
    protected static readonly FixedPoint    ms_fHorisontalFOV = CAMERA_DEFAULT_HORISONTAL_ANGLE * MathFixed.Deg2Rad;
    /// <summary>
    /// Vertical FOV keeps the horizontal view's tangent ratio, tan(v/2) = tan(45°) × height /
    /// width, read once when the type is first used; 1920×1080 gives v ≈ 58.7°.
    /// </summary>
    protected static readonly FixedPoint    ms_fVerticalFOV = (MathFixed.Atan(MathFixed.Tan(CAMERA_DEFAULT_HORISONTAL_ANGLE / (FixedPoint)2.0f * (FixedPoint)Mathf.Deg2Rad) / (FixedPoint)Stage.ScreenWidth * (FixedPoint)Stage.ScreenHeight) * (FixedPoint)2.0f);

    protected CameraSoul    m_soul = null;
    protected FixedPoint    m_fClipPlaneNear = (FixedPoint)0.1f;
    protected FixedPoint    m_fClipPlaneFar = (FixedPoint)1000.0f;
    protected bool          m_bForceDimGUI;

    private FixedVector3    m_vUp = new Vector3(0.0f, 0.0f, 1.0f);
    private FixedVector3    m_vLookAt = Vector3.zero;
    protected FixedPoint    m_fGUIAlphaMult = (FixedPoint)1.0f;

    public SmartCamera()
    {
    }

    public FixedPoint ClipPlaneNear
    {
        get { return m_fClipPlaneNear; }
        set { m_fClipPlaneNear = value;  }
    }

    public FixedPoint ClipPlaneFar
    {
        get { return m_fClipPlaneFar; }
        set { m_fClipPlaneFar = value; }
    }

    public FixedVector3 Up
    {
        get { return m_vUp; }
        set { m_vUp = value; }
    }

    public FixedVector3 LookAt
    {
        get { return m_vLookAt; }
        set
        {
            m_vLookAt = value;

            FixedVector3    vForward = m_vLookAt - Position;
            FixedVector3    vUp = m_vUp;

            Global.Helper.SwapYZ(ref vForward);
            Global.Helper.SwapYZ(ref vUp);

            // When LookAt equals Position there is no direction to face, so the previous rotation
            // is kept.
            if(vForward.x != (FixedPoint)0 || vForward.y != (FixedPoint)0 || vForward.z != (FixedPoint)0)
            {
                GameObject.transform.rotation = Quaternion.LookRotation(vForward.ToVector3(), vUp.ToVector3());
            }            
        }
    }

    public CameraSoul Soul
    {
        get { return m_soul; }
        set { m_soul = value;  }
    }

    public FixedPoint GUIAlphaMult
    {
        get
        {
            return m_fGUIAlphaMult;
        }
    }

    public bool ForceDimGUI
    {
        get { return m_bForceDimGUI; }
        set
        {
            if (m_bForceDimGUI != value)
            {
                m_bForceDimGUI = value;
                UpdateGUIAlphaMult();
            }
        }
    }

    protected void UpdateGUIAlphaMult()
    {
        var distanceToCamera = (LookAt - Position).Magnitude();

        m_fGUIAlphaMult = (FixedPoint)1f;
        // At GUIFarFadeStart the multiplier is 1 and it falls to 0 at GUIFarFadeEnd, so halfway
        // between gives 0.5; inside GUINearFadeEnd it comes from InverseLerp between the near end
        // and start.
        if (distanceToCamera > Global.Consts.Battle.Camera.GUIFarFadeStart)
        {
            m_fGUIAlphaMult = MathFixed.InverseLerp(Global.Consts.Battle.Camera.GUIFarFadeEnd, Global.Consts.Battle.Camera.GUIFarFadeStart, distanceToCamera);
        }
        else if (distanceToCamera < Global.Consts.Battle.Camera.GUINearFadeEnd)
        {
            m_fGUIAlphaMult = MathFixed.InverseLerp(Global.Consts.Battle.Camera.GUINearFadeEnd, Global.Consts.Battle.Camera.GUINearFadeStart, distanceToCamera);
        }

        // Forced dimming quarters whatever the distance fade produced, e.g. 0.8 becomes 0.2.
        if (m_bForceDimGUI) m_fGUIAlphaMult *= (FixedPoint)0.25f;
    }

    public void Move(FixedVector3 vVector)
    {
        // Position moves first so the LookAt setter aims from the new spot; equal shifts keep the
        // view direction.
        Position = Position + vVector;
        LookAt = LookAt + vVector;
    }

    public void Zoom(FixedPoint fZoom, FixedVector3 vToGroundPos)
    {
        Vector3     vCameraLookAt = (Position - LookAt).ToVector3();
        float       fCamToLookAtMag = vCameraLookAt.magnitude;
        // A zoom above 1 shortens the camera-to-target distance by that factor, clamped to the
        // allowed range: distance 20 and zoom 2 give 10 unless the minimum is larger.
        float       fCamToLookAtMagNew = Mathf.Clamp(fCamToLookAtMag / fZoom.ToFloat(), Global.Consts.Battle.Camera.DistanceToLookAtMin, Global.Consts.Battle.Camera.DistanceToLookAtMax);
        // The ground point's pixel is recorded before moving; if it is far off screen nothing
        // moves here, and AdjustVerticalAngle returns early on the same test, leaving only the GUI
        // refresh.
        var vScreenPos = GetWorldToScreen(vToGroundPos);
        if (vScreenPos != null)
        {
            FixedVector2    vPosUnderCursor = (Vector3)vScreenPos.Value;

            // Scaling the offset keeps its direction, so the current rotation stays valid without
            // re-assigning LookAt.
            Position = LookAt + (FixedVector3)(vCameraLookAt * (fCamToLookAtMagNew / fCamToLookAtMag));
            
            Vector3?        posAtGround = FindPointOnGroundAtHeight(vPosUnderCursor, vToGroundPos.z.ToFloat());
            if(posAtGround != null)
            {
                FixedVector3    vMove = vToGroundPos - (FixedVector3)posAtGround.Value;
                Position += vMove;
                LookAt += vMove;
            }
        }

        AdjustVerticalAngle(vToGroundPos);

        UpdateGUIAlphaMult();
    }

    public void AdjustVerticalAngle(FixedVector3 vGroundPos)
    {
        var vScreenPos = GetWorldToScreen(vGroundPos);
        if (vScreenPos == null) return;

        var vScreenPosFixedPoint = (FixedVector3)(Vector3)vScreenPos.Value;
        FixedVector2    vPosGround = vScreenPosFixedPoint;

        // Only the horizontal heading of the camera offset survives; the new offset keeps the same
        // length, split into cos(angle) sideways and sin(angle) upward. A camera straight above
        // LookAt normalises to zero here and ends up directly above.
        Vector3     vCameraLookAtHorizontal = new Vector3((Position.x - LookAt.x).ToFloat(), (Position.y - LookAt.y).ToFloat(), 0.0f);
        vCameraLookAtHorizontal.Normalize();

        float       fDist = (Position - LookAt).ToVector3().magnitude;

        // Distance picks both pitch and target height: at minimum distance the angle is
        // ZoomMinAngleRad and LookAt is raised to 2.5, at maximum it is ZoomMaxAngleRad and 0;
        // halfway gives the mean angle and 1.25.
        float       fZoomRatio = Mathf.InverseLerp(Global.Consts.Battle.Camera.DistanceToLookAtMin, Global.Consts.Battle.Camera.DistanceToLookAtMax, fDist);
        float       fAngleNew = Mathf.Lerp(Global.Consts.Battle.Camera.ZoomMinAngleRad, Global.Consts.Battle.Camera.ZoomMaxAngleRad, fZoomRatio);

        float       fMinHeight = 2.5f;
        float       fMaxHeight = 0.0f;

        float       fAddHeight = Mathf.Lerp(fMinHeight, fMaxHeight,fZoomRatio);
        LookAt = new FixedVector3(LookAt.x, LookAt.y, (FixedPoint)fAddHeight);


        FixedVector3    vNewCameraDirection = (FixedVector3)(Mathf.Cos(fAngleNew) * vCameraLookAtHorizontal * fDist + new Vector3(0, 0, Mathf.Sin(fAngleNew) * fDist));
        Position = LookAt + vNewCameraDirection;

        // Self-assignment runs the LookAt setter so the rotation is rebuilt for the new Position.
        LookAt = LookAt;

        // The pixel recorded at the start is projected onto height 0 and the camera shifted so
        // vGroundPos returns under it; no shift happens if that pixel's ray misses the ground.
        FixedVector3?   vPosUnderCamera = (FixedVector3?)FindPointOnGround(vPosGround);
        if(vPosUnderCamera != null)
        {
            FixedVector3    vCorrection = vGroundPos - vPosUnderCamera.Value;
            Position += vCorrection;
            LookAt += vCorrection;
        }
    }

    public void RotateAroundPos(FixedPoint fAngle, FixedVector3 vToGroundPos)
    {
        // Turns camera and target together by fAngle degrees around the vertical axis through
        // vToGroundPos, keeping their distances to it; LookAt is assigned last so aiming uses the
        // new Position.
        Quaternion      rot = Quaternion.AngleAxis(fAngle.ToFloat(), new Vector3(0, 0, 1));
        Matrix4x4       transf = Matrix4x4.TRS(Vector3.zero, rot, Vector3.one);

        FixedVector3    vGroundToLookAt = LookAt - vToGroundPos;
        FixedVector3    vGroundToCamera = Position - vToGroundPos;

        vGroundToLookAt = (FixedVector3)transf.MultiplyVector(vGroundToLookAt.ToVector3());
        vGroundToCamera = (FixedVector3)transf.MultiplyVector(vGroundToCamera.ToVector3());

        Position = vToGroundPos + vGroundToCamera;
        LookAt = vToGroundPos + vGroundToLookAt;
    }

    public FixedVector3 GetForwardVector()
    {
        FixedVector3    vDirection = m_vLookAt - Position;
        vDirection.Normalize();

        return vDirection;
    }

    public FixedVector3 GetRightVector()
    {
        FixedVector3    vRight = FixedVector3.Cross(GetForwardVector(), m_vUp);
        vRight.Normalize();
        return vRight;
    }

    public FixedVector3 GetUpVector()
    {
        return FixedVector3.Cross(GetRightVector(), GetForwardVector());
    }

    public FixedPoint GetEffectiveScale()
    {
        return MathFixed.Max(CAMERA_SCALE_MIN, Scale);
    }

    public Matrix4x4 GetWorldToClip(FixedPoint fAspectRatio)
    {
        Quaternion      rot = Quaternion.LookRotation((m_vLookAt - Position).ToVector3(), m_vUp.ToVector3());
        Matrix4x4       camMatrix = Matrix4x4.TRS(Position.ToVector3(), rot, Vector3.one);
        Matrix4x4       projection = UnityEngine.Camera.main.projectionMatrix;

        Matrix4x4       projMatrix = camMatrix * projection;

        return projMatrix;
    }

    // Returns null if object is far outside the screen
    public FixedVector3? GetWorldToScreen(FixedVector3 vPosition)
    {
        // Y and Z are swapped for Unity's projection and the result's Y is flipped so 0 is the
        // top, which FindPointOnGroundAtHeight undoes; on a 1080-high screen Unity's y 1000
        // becomes 80.
        Vector3     vTmpPosition = new Vector3(vPosition.x.ToFloat(), vPosition.z.ToFloat(), vPosition.y.ToFloat());
        Vector3     vWorldToScreenPoint = m_gameObject.GetComponent<UnityEngine.Camera>().WorldToScreenPoint(vTmpPosition);

        Vector3     vScreenPoint = new Vector3(vWorldToScreenPoint.x, Stage.ScreenHeight - vWorldToScreenPoint.y, vWorldToScreenPoint.z);
        if (vScreenPoint.x < -Stage.ScreenWidth ||
             vScreenPoint.x > Stage.ScreenWidth * 2 ||
             vScreenPoint.y < -Stage.ScreenHeight ||
             vScreenPoint.y > Stage.ScreenHeight*2 ||
             vScreenPoint.z < FixedPoint.MinValue.ToFloat() ||
             vScreenPoint.y > FixedPoint.MaxValue.ToFloat())
        {
            return null;
        }

        return (FixedVector3)vScreenPoint;
    }

    private FixedVector3?  FindWorldVectorToNearPlane(FixedVector2 screenPos)
    {
        if (screenPos.x < (FixedPoint)0 || screenPos.x >= Stage.ScreenWidth ||
            screenPos.y < (FixedPoint)0 || screenPos.y >= Stage.ScreenHeight)
        {
            return null;
        }

        FixedVector3    vForward = GetForwardVector();

        FixedPoint      fScale = GetEffectiveScale();
        FixedPoint      fTangentVert = MathFixed.Tan(ms_fVerticalFOV / (FixedPoint)2.0f) / fScale;
        vForward -= GetUpVector() * fTangentVert * (screenPos.y / ((FixedPoint)Stage.ScreenHeight - (FixedPoint)1.0f) * (FixedPoint)2.0f - (FixedPoint)1.0f);

        FixedPoint      fTangentHoriz = MathFixed.Tan(ms_fHorisontalFOV / (FixedPoint)2.0f) / fScale;
        vForward += GetRightVector() * fTangentHoriz * (screenPos.x / ((FixedPoint)Stage.ScreenWidth - (FixedPoint)1.0f) * (FixedPoint)2.0f - (FixedPoint)1.0f);

        vForward *= m_fClipPlaneNear;

        return vForward;
    }

    public Vector3?  FindPointOnGround(FixedVector2 screenPos)
    {
        return FindPointOnGroundAtHeight(screenPos, 0.0f);
    }

    public Vector3? FindPointOnGroundAtHeight(FixedVector2 screenPos, float fHeight)
    {
        UnityEngine.Camera unityCamera = m_gameObject.GetComponent<UnityEngine.Camera>();

        // Flips Y back to Unity's bottom-up pixels, unprojects at depth 1 and swaps into Z-up
        // space; the ray from the camera through that point is then cut with the plane z =
        // fHeight.
        Vector3     vWorldPointUnderScreenPoint = unityCamera.ScreenToWorldPoint(new Vector3(screenPos.x.ToFloat(), ((FixedPoint)Stage.ScreenHeight - screenPos.y).ToFloat(), 1.0f));
        Global.Helper.SwapYZ(ref vWorldPointUnderScreenPoint);

        Vector3     vWorldRay = vWorldPointUnderScreenPoint - Position.ToVector3();

        // Rays not heading downward never reach the plane, so horizon and sky pixels give null.
        if(vWorldRay.z >= 0.0f)
        {
            return null;
        }

        // The ray is scaled by height above the plane over its descent: camera z 10, fHeight 0 and
        // ray z −0.5 give factor 20, landing at z 0.
        Vector3     vWorldPointAtPlane = Position.ToVector3() + vWorldRay * (Position.z.ToFloat() - fHeight) / -vWorldRay.z;

        return vWorldPointAtPlane;
    }

    public void Reset()
    {
        FixedVector3 lookAt = LookAt;
        // Puts the camera ZoomDistance1 from its target along a fixed normalised offset, then
        // re-aims by re-assigning the saved LookAt, resets pitch and target height through
        // AdjustVerticalAngle and refreshes the GUI fade.
        Position = LookAt + new FixedVector3((FixedPoint)0f, (FixedPoint)(-8.8f), (FixedPoint)11.7f).normalized * (FixedPoint)Global.Consts.Battle.Camera.ZoomDistance1;
        LookAt = lookAt;
        
        AdjustVerticalAngle(LookAt);
        UpdateGUIAlphaMult();
    }
}
