/*
 * Handles camera and model touch interaction in two modes. In 3D mode the 3D camera itself moves.
 * In AR mode the AR camera stays put, and ModelMgr moves, rotates and scales the model root
 * instead. Update polls touches every frame: one finger taps to select, double-taps to focus, or
 * drags to rotate; two fingers pinch to scale or drag together to pan. _IsDoTweening is set while
 * a reset or focus animation runs and blocks gestures until that animation's callback clears it.
 * _SpringLength is a virtual viewing distance, checked against its bounds before each zoom step,
 * that scales both pan and zoom steps.
 */
using DG.Tweening;
using UnityEngine;

public class CameraMgr : TSubUnitySingleton<CameraMgr>
{
    #region Camera
    // The Camera In 3D
    public Camera _3DCamera;
    // The Camera In AR
    public Camera _ARCamera;
    // Get the Camera
    public Camera MainCamera
    {
        get
        {
            if (_Is3D)
                return _3DCamera;
            else
                return _ARCamera;
        }
    }
    /// <summary>
    /// One-finger and two-finger handling both run each frame. Each one checks touchCount itself,
    /// so at most one of them reacts.
    /// </summary>
    private void Update()
    { 
        MouseLeftButtonUpdate();
        MouseRightButtonUpdate();
        MouseMiddleButtonUpdate();
    }
    #endregion

    #region Transform
    // Whether In 3D
    private bool _Is3D = true;
    public bool Is3D()
    {
        return _Is3D;
    }
    // Whether is in DoTweening
    private bool _IsDoTweening = false;
    // Look At Position
    private Vector3 _CurLookAtPos = Vector3.zero;
    // Do Tween Delta
    private float _DoTweenDelta = 0.6f;
    // Current Length InSpring
    private float _SpringLength = _SpringDefaultLength;
    // For Follow
    private float _MoveFactor = 1.2f;
    /// <summary>
    /// World units moved per pixel of finger movement, before scaling by the spring length.
    /// </summary>
    private float _MoveSpeed = 0.001f;
    private float _RotateSpeed = 0.2f;
    /// <summary>
    /// _ScaleFactor is the exponent and _ScaleSpeed the base step used by Scale.
    /// </summary>
    private float _ScaleFactor = 1.5f;
    private float _ScaleSpeed = 0.5f;
    // Touch Two Point
    private float _TwoFingerDistance;
    // Default 3D Length
    private const float _SpringDefaultLength = 2.0f;
    // Min 3D Length
    private const float _SpringMinLength = 0.5f;
    // Max 3D Length
    private const float _SpringMaxLength = 10.0f;
    // Switch Mode
    public void Set3D(bool b)
    {
        // The flag changes before ResetCamera runs, so the reset takes the branch for the new
        // mode.
        _Is3D = b;
        // 3D
        if (_Is3D)
        {
            _3DCamera.gameObject.SetActive(true);
            _ARCamera.gameObject.SetActive(false);
        }
        // AR
        else
        {
            // Tweens on the 3D camera are killed before it is hidden, so a reset or focus tween
            // does not keep running on an inactive camera.
            _3DCamera.transform.DOKill();
            _3DCamera.gameObject.SetActive(false);
            _ARCamera.gameObject.SetActive(true);
        }
        // Reset Camera
        ResetCamera();
    }
    /// <summary>
    /// Sets the gesture gate, which only ModelMgr's ModelRootReset callback clears, in both modes.
    /// In 3D mode it restores _SpringLength to 2, which matches the camera's new distance at z = 2,
    /// and tweens the camera there over one second facing 180 degrees of yaw. Only the 3D branch
    /// resets _SpringLength; the AR branch restarts VoidAR markerless tracking instead.
    /// </summary>
    public void ResetCamera()
    {
        _IsDoTweening = true;
        if (_Is3D)
        {
            _SpringLength = _SpringDefaultLength;
            _3DCamera.transform.DOKill();
            _3DCamera.transform.DOMove(new Vector3(0, 0, 2.0f), 1.0f);
            _3DCamera.transform.DORotate(new Vector3(0, 180.0f, 0), 1.0f);
            TSubUnitySingleton<ModelMgr>.Ins.ModelRootReset(()=> {
                _IsDoTweening = false;
            });
        }
        else
        {
            VoidAR.GetInstance().startMarkerlessTracking();
            TSubUnitySingleton<ModelMgr>.Ins.ModelRootReset(() => {
                _IsDoTweening = false;
            });
        }
    }
    /// <summary>
    /// Ignored while another animation runs. In 3D mode the camera turns to face the tapped point
    /// over 0.6 s, and that point becomes the pivot Rotate orbits around. In AR mode ModelMgr
    /// handles the point instead.
    /// </summary>
    public void DClick(Vector3 pos)
    {
        if (_IsDoTweening)
            return;
        _IsDoTweening = true;
        _CurLookAtPos = pos;
        if (_Is3D)
        {
            MainCamera.transform.DOLookAt(_CurLookAtPos, _DoTweenDelta).OnComplete(()=> {
                _IsDoTweening = false;
            });
        }
        else
        {
            TSubUnitySingleton<ModelMgr>.Ins.ModelRootDClick(pos, () => {
                _IsDoTweening = false;
            });
        }
    }
    /// <summary>
    /// Double-tap window in seconds, measured with Time.realtimeSinceStartup.
    /// </summary>
    float Interval = 0.2f;
    /// <summary>
    /// Reads Input.touches[1], so it needs two touches; it is only called from the two-finger
    /// handler. Only the second finger's delta is used. The step factor is (_SpringLength / 2)^1.2.
    /// At the default length 2 it is 1, so a 100-pixel drag moves 100 × 0.001 = 0.1 units. At
    /// length 10 it is 5^1.2 ≈ 6.9, so the same drag moves about 0.69 units.
    /// </summary>
    public void Move()
    {
        if (_IsDoTweening)
            return;
        Vector2 touch0 = Input.touches[0].position;
        Vector2 touch1 = Input.touches[1].position;
        float twoFingerDistance = Vector2.Distance(touch0, touch1);
        Vector2 touchDeltaPosition = Input.touches[1].deltaPosition;
        float curSpringLength = Mathf.Pow(_SpringLength / 2.0f, _MoveFactor);
        if (_Is3D)
        {
            Vector3 pos = MainCamera.transform.position;
            // The camera moves against the drag, so the scene appears to follow the finger.
            pos -= MainCamera.transform.right * touchDeltaPosition.x * _MoveSpeed * curSpringLength;
            pos -= MainCamera.transform.up * touchDeltaPosition.y * _MoveSpeed * curSpringLength;
            MainCamera.transform.position = pos;
        }
        else
        {
            Vector3 modelRootPos = Vector3.zero;
            // In AR mode the offset is built along the camera's axes but applied to the model
            // root, in the drag's own direction.
            modelRootPos += MainCamera.transform.right * touchDeltaPosition.x * _MoveSpeed * curSpringLength;
            modelRootPos += MainCamera.transform.up * touchDeltaPosition.y * _MoveSpeed * curSpringLength;
            TSubUnitySingleton<ModelMgr>.Ins.ModelRootMove(modelRootPos);
        }
        // Keeping the spread current stops a later pinch from comparing against a stale distance.
        _TwoFingerDistance = twoFingerDistance;
    }
    /// <summary>
    /// In 3D mode horizontal drag yaws around world up and vertical drag pitches around the
    /// camera's negative right axis, both pivoting on _CurLookAtPos. At 0.2 degrees per pixel, a
    /// 50-pixel drag turns 10 degrees.
    /// </summary>
    public void Rotate()
    {
        if (_IsDoTweening)
            return;
        Vector2 touchDeltaPosition = Input.touches[0].deltaPosition;
        if (_Is3D)
        {
            MainCamera.transform.RotateAround(_CurLookAtPos, Vector3.up, touchDeltaPosition.x * _RotateSpeed);
            MainCamera.transform.RotateAround(_CurLookAtPos, -MainCamera.transform.right, touchDeltaPosition.y * _RotateSpeed);
        }
        else
        {
            Vector3 modelRootRot = Vector3.zero;
            modelRootRot.x = touchDeltaPosition.x * _RotateSpeed;
            modelRootRot.y = touchDeltaPosition.y * _RotateSpeed;
            TSubUnitySingleton<ModelMgr>.Ins.ModelRootRotate(modelRootRot, MainCamera.transform.right);
        }
    }
    /// <summary>
    /// Records the starting finger spread when the second finger lands, so the first Scale has a
    /// baseline.
    /// </summary>
    public void ScaleBegin()
    {
        Vector2 touch0 = Input.touches[0].position;
        Vector2 touch1 = Input.touches[1].position;
        _TwoFingerDistance = Vector2.Distance(touch0, touch1);
    }
    /// <summary>
    /// A growing spread zooms in; a shrinking or unchanged spread zooms out. The step is 0.5 ×
    /// (_SpringLength / 10)^1.5. At length 2 that is 0.5 × 0.089 ≈ 0.045 units, so zoom slows as
    /// the view gets closer. The bound is checked before each step, so _SpringLength can land
    /// slightly past 0.5 or 10. In AR mode only the direction goes to ModelMgr, but _SpringLength
    /// is still updated.
    /// </summary>
    public void Scale()
    {
        if (_IsDoTweening)
            return;
        Vector2 touch0 = Input.touches[0].position;
        Vector2 touch1 = Input.touches[1].position;
        float twoFingerDistance = Vector2.Distance(touch0, touch1);
        if (twoFingerDistance - _TwoFingerDistance > 0.0f)
        {
            if (_SpringLength > _SpringMinLength)
            {
                float curSpringLength = Mathf.Pow(_SpringLength / _SpringMaxLength, _ScaleFactor);
                _SpringLength -= _ScaleSpeed * curSpringLength;
                
                if (_Is3D)
                {
                    MainCamera.transform.position += MainCamera.transform.forward * _ScaleSpeed * curSpringLength;
                }
                else
                {
                    TSubUnitySingleton<ModelMgr>.Ins.ModelRootScale(true);
                }
            }
        }
        else
        {
            if (_SpringLength < _SpringMaxLength)
            {
                float curSpringLength = Mathf.Pow(_SpringLength / _SpringMaxLength, _ScaleFactor);
                _SpringLength += _ScaleSpeed * curSpringLength;
                if (_Is3D)
                {
                    MainCamera.transform.position -= MainCamera.transform.forward * _ScaleSpeed * curSpringLength;
                }
                else
                {
                    TSubUnitySingleton<ModelMgr>.Ins.ModelRootScale(false);
                }
            }
        }
        _TwoFingerDistance = twoFingerDistance;
    }
    #endregion

    #region Touch
    // Is Left Mouse Button Down
    private bool _MouseLeftButtonDown = false;
    /// <summary>
    /// _FirstClicked holds the time of the last single tap and _SecondClicked the time of the
    /// current tap.
    /// </summary>
    private float _FirstClicked = 0.0f;
    private float _SecondClicked = 0.0f;
    // Is Right Mouse Button Down
    private bool _MouseRightButtonDown = false;
    public void MouseLeftButtonUpdate()
    {
        {
            if (Input.touchCount == 1)
            {
                // TouchPhase.Began Where Touch
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    // Touches that start on a UI element are ignored, so a button press does not
                    // also select or rotate.
                    if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        return;
                    _SecondClicked = Time.realtimeSinceStartup;
                    // DClick
                    if (_SecondClicked - _FirstClicked < Interval)
                    {
                        RaycastHit hit;
                        if (Physics.Raycast(MainCamera.ScreenPointToRay(Input.touches[0].position), out hit))
                        {
                            DClick(hit.point);
                        }

                    }
                    else
                    {
                        // A single tap starts a new double-tap window, arms rotation, and passes
                        // any hit object to ModelMgr.
                        _FirstClicked = _SecondClicked;
                        _MouseLeftButtonDown = true;
                        RaycastHit hit;
                        if (Physics.Raycast(MainCamera.ScreenPointToRay(Input.touches[0].position), out hit))
                        {
                            TSubUnitySingleton<ModelMgr>.Ins.ClickObject(hit.transform.gameObject);
                        }
                    }
                }
                // TouchPhase.Moved Where TouchMove With Delta
                if (Input.touches[0].phase == TouchPhase.Moved)
                {
                    if (_MouseLeftButtonDown)
                    {
                        Rotate();
                    }
                }
                // TouchPhase.Ended Where TouchUp
                if (Input.touches[0].phase == TouchPhase.Ended)
                {
                    _MouseLeftButtonDown = false;
                }
            }
            else
            {
                // Any touch count other than one disarms rotation, so going from two fingers down
                // to one needs a fresh touch before rotating.
                _MouseLeftButtonDown = false;
            }
            
        }
    }
    /// <summary>
    /// Two-finger gestures key off the second touch's phase, so the gesture arms only when the
    /// second finger lands and not over UI.
    /// </summary>
    public void MouseRightButtonUpdate()
    {
        {
            if (Input.touchCount == 2)
            {
                if (Input.touches[1].phase == TouchPhase.Began)
                {
                    if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(1).fingerId))
                        return;
                    _MouseRightButtonDown = true;
                    ScaleBegin();
                }
                if (Input.touches[1].phase == TouchPhase.Moved)
                {
                    if (_MouseRightButtonDown)
                    {
                        Vector2 touchDeltaPosition0 = Input.touches[0].deltaPosition;
                        Vector2 touchDeltaPosition1 = Input.touches[1].deltaPosition;

                        // Fingers moving in opposite directions give a negative dot product and a
                        // pinch. For example (5,0)·(-4,0) = -20, so Scale runs. Fingers moving the
                        // same way give a positive product and a pan. A product of exactly zero,
                        // such as one finger still, does nothing.
                        float curMultiply = Vector2.Dot(touchDeltaPosition0, touchDeltaPosition1);
                        // Zoom
                        if (curMultiply < 0.0f)
                        {
                            Scale();
                        }
                        // Move
                        else if(curMultiply > 0.0f)
                        {
                            Move();
                        }
                    }
                }
                if (Input.touches[1].phase == TouchPhase.Ended)
                {
                    _MouseRightButtonDown = false;
                }
            }
            else
            {
                _MouseRightButtonDown = false;
            }
        }
    }
    #endregion

    #region Init&Release
    /// <summary>
    /// _ARCamera must be assigned before Awake, since the AR and recording components are read from
    /// its GameObject here.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        vab = _ARCamera.gameObject.GetComponent<VoidARBehaviour>();
        vrb = _ARCamera.gameObject.GetComponent<VideoRecordBehaviour>();
    }
    #endregion

    #region Other
    public void MouseMiddleButtonUpdate()
    {
    }

    VoidARBehaviour vab;
    VideoRecordBehaviour vrb;
    /// <summary>
    /// Starts recording only when none is running, so repeated calls do nothing.
    /// </summary>
    public void StartRecord()
    {
        if (!vrb.isRecording)
            vrb.StartRecording();
    }
    /// <summary>
    /// Stops recording only if it is running, so calling it while idle does nothing.
    /// </summary>
    public void StopRecord()
    {
        if (vrb.isRecording)
            vrb.StopRecording();
    }
    #endregion
}
