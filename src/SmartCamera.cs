/*
 * Strategy-style camera over a Unity camera GameObject. Gameplay space treats z as height, so
 * every exchange with Unity swaps y and z. Position and LookAt define the view, and setting LookAt
 * re-aims the transform from the current position, so every move sets Position first. Move, Zoom,
 * RotateAroundPos and Reset change both points, and Zoom and Reset also refresh the GUI fade
 * factor. Ground picking casts the main camera's screen ray against a horizontal plane.
 */
using UnityEngine;
using System;

public class SmartCamera : Entity3D
{
  protected CameraSoul m_soul;

  protected float m_fHorisontalFOV = Mathf.PI / 2;
  /// <summary>
  /// Derived from the 90° horizontal FOV and the screen aspect at construction, as
  /// atan(tan(45°)·h/w)·2. At 1920x1080 that is atan(0.5625)·2, about 1.055 rad.
  /// </summary>
  protected float m_fVerticalFOV = Mathf.Atan((Mathf.Tan((Mathf.PI / 4.0f)) / Screen.width) * Screen.height) * 2;

  protected float m_fClipPlaneNear = 0.1f;
  protected float m_fClipPlaneFar = 1000.0f;

  protected const float CAMERA_SCALE_MIN = 0.01f;
  protected const float CAMERA_DEFAULT_HORISONTAL_ANGLE = 90.0f;

  /// <summary>
  /// Up in gameplay space is +z.
  /// </summary>
  private Vector3 m_vUp = new Vector3(0, 0, 1);
  private Vector3 m_vLookAt = Vector3.zero;

  protected float m_fGUIAlphaMult = 1;


  public SmartCamera()
  {
  }

  public float ClipPlaneNear
  {
    get { return m_fClipPlaneNear; }
    set { m_fClipPlaneNear = value; }
  }

  public float ClipPlaneFar
  {
    get { return m_fClipPlaneFar; }
    set { m_fClipPlaneFar = value; }
  }

  public Vector3 Up
  {
    get { return m_vUp; }
    set { m_vUp = value; }
  }

  public Vector3 LookAt
  {
    get { return m_vLookAt; }
    set
    {
      m_vLookAt = value;
      // Uses the transform's current position. Setting LookAt before Position would aim from the
      // old position.
      Vector3 vForward = new Vector3(m_vLookAt.x, m_vLookAt.z, m_vLookAt.y) - GameObject.transform.position;
      Vector3 vUp = new Vector3(m_vUp.x, m_vUp.z, m_vUp.y);

      GameObject.transform.rotation = Quaternion.LookRotation(vForward, vUp);
    }
  }

  public CameraSoul Soul
  {
    get { return m_soul; }
    set { m_soul = value; }
  }

  public float GUIAlphaMult
  {
    get { return m_fGUIAlphaMult; }
  }

  protected void UpdateGUIAlphaMult()
  {
    float fZoomDist = (LookAt - Position).magnitude;
    // End and Start are passed as a and b, so the result is 1 at GUIFadeDistanceStart and 0 at
    // GUIFadeDistanceEnd, linear and clamped in between.
    m_fGUIAlphaMult = Mathf.InverseLerp(Global.Consts.Battle.Camera.GUIFadeDistanceEnd, Global.Consts.Battle.Camera.GUIFadeDistanceStart, fZoomDist);
  }

  public void Move(Vector3 vVector)
  {
    Position += vVector;
    LookAt += vVector;
  }

  public void Zoom(float fZoom, Vector3 vToGroundPos)
  {
    // fZoom above 1 moves closer. For example, distance 20 with fZoom 2 gives a target of 10, and
    // Position is scaled halfway toward the ground point.
    float fBaseDist = (vToGroundPos - Position).magnitude; // This is current zoom distance to point under cursor
    float fTargetDist = fBaseDist / fZoom; // This is where we are going to get after zoom

    Vector3 vBasePosition = Position;
    Vector3 vBaseLookAt = LookAt;

    Position = vToGroundPos + (Position - vToGroundPos) * (fTargetDist / fBaseDist);
    // Re-picks the look point under the screen centre. Value throws if the centre ray does not
    // reach the ground.
    LookAt = FindPointOnGround(new Vector2(Screen.width / 2, Screen.height / 2)).Value;

    float fBasePosLookAtDist = (vBasePosition - vBaseLookAt).magnitude;
    float fPosLookAtDist = (Position - LookAt).magnitude;
    float fToLookAtDist = Mathf.Clamp(fPosLookAtDist, Global.Consts.Battle.Camera.DistanceToLookAtMin, Global.Consts.Battle.Camera.DistanceToLookAtMax);

    // Keeps only the part of the move that stays within the distance limits. For example, a base
    // of 10, new 4 and minimum 6 give (6-10)/(4-10)≈0.67. If the distance did not change,
    // InverseLerp returns 0 and the zoom is undone.
    float fDistLerp = Mathf.InverseLerp(fBasePosLookAtDist, fPosLookAtDist, fToLookAtDist);
    Position = Vector3.Lerp(vBasePosition, Position, fDistLerp);
    LookAt = Vector3.Lerp(vBaseLookAt, LookAt, fDistLerp);


    AdjustVerticalAngle();

    UpdateGUIAlphaMult();
  }

  public void AdjustVerticalAngle()
  {
  }

  public void RotateAroundPos(float fAngle, Vector3 vToGroundPos)
  {
    // AngleAxis takes degrees, and the axis is vertical in gameplay space.
    Quaternion quaternion = Quaternion.AngleAxis(fAngle, new Vector3(0, 0, 1));
    Matrix4x4 worldMatrix = Matrix4x4.TRS(Vector3.zero, quaternion, Vector3.one);

    Vector3 lookAtPointOffset = LookAt - vToGroundPos;
    Vector3 positionOffset = Position - vToGroundPos;

    lookAtPointOffset = worldMatrix.MultiplyVector(lookAtPointOffset);
    positionOffset = worldMatrix.MultiplyVector(positionOffset);

    // Both offsets are rotated about the same point, so the view turns around vToGroundPos.
    // Position is set first for the LookAt setter.
    Position = vToGroundPos + positionOffset;
    LookAt = vToGroundPos + lookAtPointOffset;
  }

  public Vector3 GetForwardVector()
  {
    Vector3 vRes = m_vLookAt - Position;
    vRes.Normalize();
    return vRes;
  }

  public Vector3 GetRightVector()
  {
    // Crossing with the configured up vector gives the horizontal right direction. GetUpVector
    // then recomputes an up that is perpendicular to forward.
    Vector3 vRes = Vector3.Cross(GetForwardVector(), m_vUp);
    vRes.Normalize();
    return vRes;
  }

  public Vector3 GetUpVector()
  {
    return Vector3.Cross(GetRightVector(), GetForwardVector());
  }

  public float GetEffectiveScale()
  {
    // Floors Scale so the field-of-view division in FindWorldVectorToNearPlane never divides by
    // zero.
    return Mathf.Max(CAMERA_SCALE_MIN, Scale);
  }

  public Matrix4x4 GetWorldToClip(float fAspectRatio)
  {
    Vector3 vPos = new Vector3(Position.x, Position.z, Position.y);
    Vector3 vLookAt = new Vector3(m_vLookAt.x, m_vLookAt.z, m_vLookAt.y);
    Vector3 vUp = new Vector3(m_vUp.x, m_vUp.z, m_vUp.y);
    Quaternion rotation = Quaternion.LookRotation(vLookAt - vPos, vUp);
    Matrix4x4 transform = Matrix4x4.TRS(vPos, rotation, Vector3.one);

    // World z is height, so y and z are swapped before the view transform.
    Matrix4x4 swap = Matrix4x4.identity;
    swap[1, 1] = 0; swap[1, 2] = 1; swap[2, 1] = 1; swap[2, 2] = 0;
    // Applied right to left to a point: the y/z swap first, then world to camera, then z negated,
    // because Unity projection matrices expect a view space that looks down -z.
    Matrix4x4 view = Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.inverse * swap;

    Matrix4x4 projection = Camera.main.projectionMatrix;
    Matrix4x4 m = projection * view;

    return m;
  }

  public Vector3? GetWorldToScreen(Vector3 vPosition)
  {
    Vector3 vEpicStrangePos = m_gameObject.GetComponent<Camera>().WorldToScreenPoint(new Vector3(vPosition.x, vPosition.z, vPosition.y));
    // Flips y so screen positions are measured from the top. FindPointOnGroundAtHeight flips them
    // back.
    Vector3 vRes = new Vector3(vEpicStrangePos.x, Screen.height - vEpicStrangePos.y, vEpicStrangePos.z);
    return vRes;
  }

  private Vector3? FindWorldVectorToNearPlane(Vector2 screenPos)
  {
    // Positions off screen give null.
    if (screenPos.x < 0 || screenPos.x >= Screen.width || screenPos.y < 0 || screenPos.y >= Screen.height)
    {
      return null;
    }

    Vector3 vTopLeftInCamSpace = GetForwardVector();

    float fScale = GetEffectiveScale();

    float fPosYLength = Mathf.Tan(m_fVerticalFOV / 2) / fScale;
    // Maps the pixel to -1..1 across the screen, with row 0 on the upward side. Tan(FOV/2)/scale
    // is the half-extent at unit distance, so a larger scale narrows the view.
    vTopLeftInCamSpace -= GetUpVector() * fPosYLength * (screenPos.y / (Screen.height - 1) * 2 - 1);

    float fPosXLength = Mathf.Tan(m_fHorisontalFOV / 2) / fScale;
    vTopLeftInCamSpace += GetRightVector() * fPosXLength * (screenPos.x / (Screen.width - 1) * 2 - 1);

    // The result is an offset from the camera position to the near plane, not a point.
    vTopLeftInCamSpace *= m_fClipPlaneNear;

    return vTopLeftInCamSpace;
  }

  public Vector3? FindPointOnGround(Vector2 screenPos)
  {
    return FindPointOnGroundAtHeight(screenPos, 0);
  }

  public Vector3? FindPointOnGroundAtHeight(Vector2 screenPos, float fHeight)
  {
    Camera cam = Camera.mainCamera;
    // Points on the near and far planes along the pixel's ray, with y flipped back to Unity's
    // bottom-origin screen space. Despite its name, nearToFarVecU holds the far point.
    Vector3 vPointOnNearClipPlane = cam.ScreenToWorldPoint(new Vector3(screenPos.x, Screen.height - screenPos.y, cam.nearClipPlane));
    Vector3 nearToFarVecU = cam.ScreenToWorldPoint(new Vector3(screenPos.x, Screen.height - screenPos.y, cam.farClipPlane));

    float temp = vPointOnNearClipPlane.y;
    vPointOnNearClipPlane.y = vPointOnNearClipPlane.z;
    vPointOnNearClipPlane.z = temp;

    temp = nearToFarVecU.y;
    nearToFarVecU.y = nearToFarVecU.z;
    nearToFarVecU.z = temp;

    Vector3 nearToFarVec = nearToFarVecU - vPointOnNearClipPlane;

    // Null unless the ray starts above fHeight and ends below it.
    if (((vPointOnNearClipPlane.z <= fHeight) || (nearToFarVecU.z >= fHeight)))
    {
      return null;
    }

    // The ray parameter is (nearZ - h)/(-dz). For example, near z 10, far z -90 and h 0 give
    // 10/100, so the hit is 10% along the ray.
    Vector3 vRes = vPointOnNearClipPlane + nearToFarVec * (vPointOnNearClipPlane.z - fHeight) / (-nearToFarVec.z);
    return vRes;
  }

  public void Reset()
  {
    Vector3 vBaseLookAt = LookAt;

    // Puts the camera behind (-y) and above (+z) the look point at ZoomDistance1. LookAt is
    // reassigned to re-aim from the new position.
    Position = LookAt + new Vector3(0, -8.8f, 11.7f).normalized * Global.Consts.Battle.Camera.ZoomDistance1;
    LookAt = vBaseLookAt;

    AdjustVerticalAngle();

    UpdateGUIAlphaMult();
  }
}
