/*
 * Drives the scene camera from touch input and switches between a 3D orbit camera and an AR
 * camera. Update polls one-finger touches (raycast pick, rotate, double-tap focus, dragging a
 * split-off part) and two-finger touches, where pinch-scale or pan is chosen by whether the
 * fingers move against or along each other. In 3D these gestures move the camera itself; in AR
 * they go to HelloModel, which moves the model root. _IsDoTweening blocks gestures while a tween
 * or model reset runs, and _SpringLength holds the camera-to-focus distance that scales pan and
 * zoom speed. Init must run first, because most members use the objects it looks up.
 */
global using HelloCameraMgr = HelloCamera;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class HelloCamera : HelloTUnitySingleton<HelloCamera>
{
    GameObject _CameraRoot;
    GameObject _Light1;
    GameObject _Light2;

    GameObject _3DCameraObj;
    Camera _3DCamera;
    /// <summary>
    /// Chooses which camera MainCamera returns. It starts true to match Init, which activates the
    /// 3D camera and hides the AR one.
    /// </summary>
    bool _Is3D = true;
    GameObject _ARCameraObj;
    Camera _ARCamera;
    VoidARBehaviour _VoidAR;
    VideoRecordBehaviour _VoidARRecord;
    GameObject _AnimCameraObj;
    Camera _AnimCamera;
    RenderTexture _RenderTexture;
    Vector3 _CurLookAtPos = Vector3.zero;

    /// <summary>
    /// Set before a tween or model reset and cleared in its completion callback. While it is set,
    /// DClick, Move, Rotate and Scale return at once.
    /// </summary>
    bool _IsDoTweening = false;
    float _DoTweenDelta = 0.6f;

    float _TwoFingerDistance = 0f;
    /// <summary>
    /// Scale checks the min/max bound before taking its step, so the length can pass the bound by
    /// one step. For example, 9.99 grows to about 10.8.
    /// </summary>
    float _SpringLength = _SpringDefaultLength;
    const float _SpringDefaultLength = 2.0F;
    const float _SpringMinLength = 0.01F;
    const float _SpringMaxLength = 10.0F;
    float _MoveFactor = 1.3f;
    float _MoveSpeed = 0.001f;
    float _RotateSpeed = 0.2f;
    float _ScaleFactor = 1.3f;
    float _ScaleSpeed = 0.1f;

    bool _MouseLeftButtonDown = false;
    bool _MouseRightButtonDown = false;
    /// <summary>
    /// _FirstClicked holds the time of the last single tap; a tap ending less than Interval (0.5 s)
    /// later counts as a double tap.
    /// </summary>
    float _FirstClicked = 0;
    float _SecondClicked = 0;
    float Interval = 0.5f;
    Vector2 _LastScreenPosition = Vector2.zero;
    Vector3 _RayHitPoint = Vector3.zero;
    GameObject _RayHitObject = null;
    /// <summary>
    /// 0 turns part splitting off. Any value above 0 lets a picked part be dragged; 2 also
    /// highlights the part and snaps it back near the world origin.
    /// </summary>
    int _SplitState;
    /// <summary>
    /// _Threshold is the world distance from the origin within which a dragged part counts as back
    /// in place. _FloatThreshold is the pixel distance under which a touch counts as a tap and not
    /// a drag.
    /// </summary>
    float _Threshold = 0.05f;
    float _FloatThreshold = 10;

    /// <summary>
    /// Screen depth of the grabbed part and the world offset from the finger to the part, so the
    /// part keeps its grab point instead of jumping to the finger.
    /// </summary>
    Vector3 _ObjectScreenPoint;
    Vector3 _WorldPositionOffset;

    public RenderTexture RenderTexture
    {
        get => _RenderTexture;
        set => _RenderTexture = value;
    }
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
    private void Update()
    {
        // Each handler checks Input.touchCount for its own finger count, so at most one of them
        // acts in a frame.
        MouseLeftButtonUpdate();
        MouseRightButtonUpdate();
        MouseMiddleButtonUpdate();
    }
    public void Init()
    {
        // GameObject.Find and transform.Find match by name; if a name is not in the scene, the
        // next member access throws.
        _CameraRoot = GameObject.Find("CameraRoot");
        _Light1 = GameObject.Find("Directional Light");
        _Light2 = GameObject.Find("Directional Light Second");

        _3DCameraObj = _CameraRoot.transform.Find("3DCamera").gameObject;
        _3DCameraObj.SetActive(true);
        _3DCamera = _3DCameraObj.GetComponent<Camera>();

        _ARCameraObj = _CameraRoot.transform.Find("ARCamera").gameObject;
        _ARCameraObj.SetActive(false);
        _ARCamera = _ARCameraObj.GetComponent<Camera>();
        _VoidAR = _ARCameraObj.GetComponent<VoidARBehaviour>();
        _VoidARRecord = _ARCamera.GetComponent<VideoRecordBehaviour>();

        _AnimCameraObj = _CameraRoot.transform.Find("AnimCamera").gameObject;
        _AnimCameraObj.SetActive(true);
        _AnimCamera = _AnimCameraObj.GetComponent<Camera>();
        _AnimCamera.gameObject.SetActive(false);
        _RenderTexture = Resources.Load<RenderTexture>("AnimLook");

        // Passing false keeps the lights' local offsets, so they sit on the active camera and turn
        // with it; Set3D moves them between the two cameras.
        _Light1.transform.SetParent(_3DCameraObj.transform, false);
        _Light2.transform.SetParent(_3DCameraObj.transform, false);
    }

    public bool Is3D()
    {
        return _Is3D;
    }

    public void Set3D(bool b)
    {
        _Is3D = b;
        if (_Is3D)
        {
            _3DCameraObj.SetActive(true);
            _ARCameraObj.SetActive(false);

            _Light1.transform.SetParent(_3DCameraObj.transform, false);
            _Light2.transform.SetParent(_3DCameraObj.transform, false);
        }
        else
        {
            _3DCameraObj.SetActive(false);
            _ARCameraObj.SetActive(true);

            _Light1.transform.SetParent(_ARCameraObj.transform, false);
            _Light2.transform.SetParent(_ARCameraObj.transform, false);
        }

        // Each switch starts the newly active camera from the default view.
        ResetCamera();
    }

    public int SplitState()
    {
        return _SplitState;
    }

    // The camera state: 0 the 3D camera (taps raycast into the model), 4 the AR camera (the model moves on screen)
    public int GetState()
    {
        return _Is3D ? 0 : 4;
    }

    /// <summary>
    /// The inverse of GetState: 0 selects the 3D camera, and any other value selects AR.
    /// </summary>
    public void Set3D(int state)
    {
        Set3D(state == 0);
    }

    public Vector3 WorldToScreenPoint(Vector3 pos)
    {
        return MainCamera.WorldToScreenPoint(pos);
    }

    public Ray ScreenPointToRay(Vector3 pos)
    {
        return MainCamera.ScreenPointToRay(pos);
    }

    // Back to the view the shown 3D courseware page (HelloState.CurModelPageInfo) was made with
    public void ResetCameraForPPT()
    {
        if (!_Is3D)
        {
            ResetCamera();
            return;
        }
        ModelPageInfo page = HelloTUnitySingleton<HelloState>.Ins.CurModelPageInfo;
        Vector3 pos = new Vector3(page._PosX, page._PosY, page._PosZ);
        Vector3 eye = new Vector3(page._LookposX, page._LookposY, page._LookposZ);
        _IsDoTweening = true;
        // The zoom and pan speed factors follow the page's own eye distance. Input stays blocked
        // until the model reset completes, while the 1 s camera tween runs alongside it.
        _SpringLength = Vector3.Distance(pos, eye);
        MainCameraInit(pos, page._V3ros, eye);
        HelloModel.Ins.ModelRootReset(() =>
        {
            _IsDoTweening = false;
        });
    }
    public void SetSplitState(int state)
    {
        _SplitState = state;
    }
    public void ResetCamera()
    {
        _IsDoTweening = true;
        _SpringLength = _SpringDefaultLength;
        _CurLookAtPos = Vector3.zero;
        if (_Is3D)
        {
            // DOKill stops running tweens so they cannot fight the reset. The default pose sits 2
            // units from the origin, turned 180° about Y, which matches _SpringDefaultLength and a
            // focus of zero.
            _3DCamera.transform.DOKill();
            _3DCamera.transform.DOMove(new Vector3(0, 0, 2.0f), 1.0f);
            _3DCamera.transform.DORotate(new Vector3(0, 180f, 0), 1.0f);
            HelloModel.Ins.ModelRootReset(() =>
            {
                _IsDoTweening = false;
            });
        }
        else
        {
            // In AR, markerless tracking restarts; the camera pose itself is left to the tracker.
            VoidAR.GetInstance().startMarkerlessTracking();
            HelloModel.Ins.ModelRootReset(() =>
            {
                _IsDoTweening = false;
            });
        }
    }
    public void DClick(Vector3 pos)
    {
        if (_IsDoTweening)
            return;
        _IsDoTweening = true;
        _CurLookAtPos = pos;
        // For example, a camera at (0,0,2) and a tap at (0,0,0.5) give a spring length of 1.5.
        _SpringLength = Vector3.Distance(MainCamera.transform.position, pos);
        if (_Is3D)
        {
            // In 3D the camera only turns toward the point over 0.6 s; its position does not
            // change.
            MainCamera.transform.DOLookAt(_CurLookAtPos, _DoTweenDelta).onComplete = () =>
            {
                _IsDoTweening = false;
            };
        }
        else
        {
            HelloModel.Ins.ModelRootDClick(pos, () =>
            {
                _IsDoTweening = false;
            });
        }
        AdjustScale();
    }
    public void Move()
    {
        if (_IsDoTweening)
            return;
        Vector2 pos1 = Input.touches[0].position;
        Vector2 pos2 = Input.touches[1].position;
        float distance = Vector2.Distance(pos1, pos2);
        // Only the second finger's delta drives the pan. distfactor = (spring/2)^1.3 is 1 at the
        // default length, so 100 px pans 0.1 units; at length 4 it is about 2.46.
        Vector2 offset = Input.touches[1].deltaPosition;
        float distfactor = Mathf.Pow(_SpringLength / 2, _MoveFactor);
        if (_Is3D)
        {
            Vector3 pos = MainCamera.transform.position;
            pos -= MainCamera.transform.right * offset.x * _MoveSpeed * distfactor;
            pos -= MainCamera.transform.up * offset.y * _MoveSpeed * distfactor;
            // The camera moves opposite to the finger, so the scene appears to follow the finger.
            // In AR the model root is moved the same way instead.
            MainCamera.transform.position = pos;
        }
        else
        {
            Vector3 rootOffset = Vector3.zero;
            rootOffset += MainCamera.transform.right * offset.x * _MoveSpeed * distfactor;
            rootOffset += MainCamera.transform.up * offset.y * _MoveSpeed * distfactor;
            HelloModel.Ins.ModelRootMove(rootOffset);
        }
        // Refreshes the pinch baseline, so a Scale in a later frame compares against the current
        // finger spread.
        _TwoFingerDistance = distance;
        AdjustScale();
    }
    public void Rotate()
    {
        if (_IsDoTweening)
            return;
        Vector2 offset = Input.touches[0].deltaPosition;
        if (_Is3D)
        {
            // 0.2° per pixel, so a 50 px swipe turns 10°. Horizontal movement orbits the focus
            // about world up, and vertical movement orbits it about the camera's left axis.
            MainCamera.transform.RotateAround(_CurLookAtPos, Vector3.up, offset.x * _RotateSpeed);
            MainCamera.transform.RotateAround(_CurLookAtPos, -MainCamera.transform.right, offset.y * _RotateSpeed);
        }
        else
        {
            Vector3 rot = Vector3.zero;
            rot.x = offset.x * _RotateSpeed;
            rot.y = offset.y * _RotateSpeed;
            HelloModel.Ins.ModelRootRotate(rot, MainCamera.transform.right);
        }
        AdjustScale();
    }
    public void ScaleBegin()
    {
        Vector2 pos1 = Input.touches[0].position;
        Vector2 pos2 = Input.touches[1].position;
        // Records the starting finger spread for Scale. This runs even during a tween, so the
        // baseline is ready when input unblocks.
        _TwoFingerDistance = Vector2.Distance(pos1, pos2);
    }
    public void Scale()
    {
        if (_IsDoTweening)
            return;
        Vector2 pos1 = Input.touches[0].position;
        Vector2 pos2 = Input.touches[1].position;
        float distance = Vector2.Distance(pos1, pos2);
        // Fingers moving apart shorten the spring (zoom in). An unchanged spread falls into the
        // zoom-out branch.
        if (distance - _TwoFingerDistance > 0)     //Smaller
        {
            if (_SpringLength > _SpringMinLength)
            {
                // The step is 0.1·(spring/2)^1.3, e.g. 0.1 at length 2 and about 0.017 at 0.5, so
                // zoom slows near the focus. In 3D the camera moves along its forward axis by the
                // same step.
                float distfactor = Mathf.Pow(_SpringLength / 2, _ScaleFactor);
                _SpringLength -= _ScaleSpeed * distfactor;
                if (_Is3D)
                {
                    MainCamera.transform.position += (MainCamera.transform.forward * _ScaleSpeed * distfactor);
                }
                else
                {
                    // In AR only the direction is passed; HelloModel decides the model's scale
                    // step.
                    HelloModel.Ins.ModelRootScale(true);
                }
            }
        }
        else                                        //Larger
        {
            if (_SpringLength < _SpringMaxLength)
            {
                float distfactor = Mathf.Pow(_SpringLength / 2, _ScaleFactor);
                _SpringLength += _ScaleSpeed * distfactor;
                if (_Is3D)
                {
                    MainCamera.transform.position -= (MainCamera.transform.forward * _ScaleSpeed * distfactor);
                }
                else
                {
                    HelloModel.Ins.ModelRootScale(false);
                }
            }
        }

        _TwoFingerDistance = distance;
        AdjustScale();
    }
    public void MouseLeftButtonUpdate()
    {
        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                // A touch that starts over UI is left to the UI: the hit is cleared and
                // _MouseLeftButtonDown stays false, so later moves of that touch are ignored.
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    _RayHitObject = null;
                    return;
                }
                _MouseLeftButtonDown = true;

                //BeginDrag
                _LastScreenPosition = Input.touches[0].position;
                _RayHitObject = null;
                RaycastHit hitinfo;
                // Whatever part the finger lands on becomes the target for a tap, a double tap or
                // a split drag.
                if (Physics.Raycast(MainCamera.ScreenPointToRay(Input.touches[0].position), out hitinfo))
                {
                    _RayHitObject = hitinfo.transform.gameObject;
                    _RayHitPoint = hitinfo.point;

                    SplitBegin(hitinfo.transform);
                }
            }
            if (Input.touches[0].phase == TouchPhase.Moved && _MouseLeftButtonDown)
            {
                //Rotate
                if (_RayHitObject != null)
                {
                    // Dragging on a part moves that part only while splitting is on; otherwise any
                    // drag orbits the view.
                    if (_SplitState > 0)
                    {
                        Spliting();
                    }
                    else
                    {
                        Rotate();
                    }
                }
                else
                {
                    Rotate();
                }
            }
            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                if (_RayHitObject != null)
                {
                    _SecondClicked = Time.realtimeSinceStartup;
                    // A double tap needs both taps on a part. After a double tap, _FirstClicked
                    // keeps the earlier time, so another tap within 0.5 s of it also counts as a
                    // double tap.
                    if (_SecondClicked - _FirstClicked < Interval)
                    {
                        DClick(_RayHitPoint);
                    }
                    else
                    {
                        _FirstClicked = _SecondClicked;
                        //Info the object
                        if ((Input.touches[0].position - _LastScreenPosition).magnitude < _FloatThreshold)
                        {
                            HelloModel.Ins.ClickObject(_RayHitObject);
                        }
                    }

                    SplitEnd();
                }
                _MouseLeftButtonDown = false;
                _LastScreenPosition = Vector2.zero;
            }
        }
        else
        {
            // Covers no touch and extra fingers alike: a grabbed part is released and the
            // one-finger drag ends.
            if (_RayHitObject != null)
            {
                SplitEnd();
            }
            _MouseLeftButtonDown = false;
            _LastScreenPosition = Vector2.zero;
        }

    }
    public void MouseRightButtonUpdate()
    {
        if (Input.touchCount == 2)
        {
            // Index 1 is the second finger; a second finger that lands on UI starts no gesture.
            if (Input.touches[1].phase == TouchPhase.Began)
            {
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(1).fingerId))
                    return;
                _MouseRightButtonDown = true;
                ScaleBegin();
            }
            if (Input.touches[1].phase == TouchPhase.Moved && _MouseRightButtonDown)
            {
                Vector2 dir0 = Input.touches[0].deltaPosition;
                Vector2 dir1 = Input.touches[1].deltaPosition;
                // Opposite deltas mean a pinch, e.g. (5,0)·(-4,1) = -20 calls Scale, and matching
                // deltas pan. A dot of 0, such as one finger standing still, does nothing.
                float newdirection = Vector2.Dot(dir0, dir1);
                if (newdirection < 0)
                    Scale();
                else if (newdirection > 0)
                    Move();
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
    public void MouseMiddleButtonUpdate()
    {
    }
    public void StartRecord()
    {
        // The guards keep start and stop from repeating on a recorder already in that state.
        if (!_VoidARRecord.isRecording)
        {
            _VoidARRecord.StartRecording();
        }
    }
    public void StopRecord()
    {
        if (_VoidARRecord.isRecording)
        {
            _VoidARRecord.StopRecording();
        }
    }
    public void SplitBegin(Transform tr)
    {
        if(_SplitState>0)
        {
            HelloModel.Ins.SetSplitObject(tr.gameObject);
            // Stores the part's screen depth so later finger positions unproject onto the same
            // depth plane. The offset then keeps the part's position relative to the finger.
            _ObjectScreenPoint = MainCamera.WorldToScreenPoint(tr.position);
            Vector3 p = MainCamera.ScreenToWorldPoint(new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, _ObjectScreenPoint.z));
            _WorldPositionOffset = tr.position - p;
        }
    }
    public void Spliting()
    {
        if (_SplitState > 0)
        {
            var screenPoint = new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, _ObjectScreenPoint.z);
            // The part follows the finger on its original depth plane.
            var newPosition = MainCamera.ScreenToWorldPoint(screenPoint)+_WorldPositionOffset;
            HelloModel.Ins.SetSplitObjectPosition(newPosition);
            //新的世界坐标
            if (_SplitState == 2)
            {
                // In state 2, once the finger has moved at least 10 px from the start, the part is
                // highlighted while it is within 0.05 of the world origin.
                if ((_LastScreenPosition - Input.touches[0].position).magnitude >= _FloatThreshold)
                {
                    if (newPosition.magnitude < _Threshold)
                    {
                        HelloModel.Ins.OpenSplitObjectColor();
                    }
                    else
                    {
                        HelloModel.Ins.CloseSplitObjectColor();
                    }
                }
            }
        }
    }
    public void SplitEnd()
    {
        if (_SplitState > 0)
        {
            if (_SplitState == 2)
            {
                HelloModel.Ins.CloseSplitObjectColor();
                // At the Ended phase the lifting touch is still listed, so the snap check runs.
                // When SplitEnd is reached with no touches, the part stays where it was dropped.
                if (Input.touchCount > 0)
                {
                    Vector3 screenPoint = new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, _ObjectScreenPoint.z);
                    Vector3 newPosition = MainCamera.ScreenToWorldPoint(screenPoint) + _WorldPositionOffset;
                    // A part dropped within _Threshold of the origin snaps exactly to zero.
                    if (newPosition.magnitude < _Threshold)
                    {
                        HelloModel.Ins.SetSplitObjectPosition(Vector3.zero);
                    }
                }
            }

            // Releasing the part ends the split drag.
            HelloModel.Ins.SetSplitObject(null);
        }
    }

    /// <summary>
    /// Always moves the 3D camera, whichever mode is active. AdjustScale runs on every frame of the
    /// 1 s rotation.
    /// </summary>
    public void SetCamera(float posX, float posY, float posZ, float rotX,float rotY,float rotZ)
    {
        _3DCamera.transform.DOKill();
        _3DCamera.transform.DOMove(new Vector3(posX, posY, posZ),1.0f);
        _3DCamera.transform.DORotate(new Vector3(rotX, rotY, rotZ),1.0f).onUpdate=()=> { AdjustScale(); };
    }
    public void AdjustScale()
    {
        // Scales the object returned by HelloResource.Ins.LoadDZ.
        GameObject selfObject = HelloResource.Ins.LoadDZ();
        var newScale = GetCurScale(MainCamera.transform.position, selfObject.transform.position);
        selfObject.transform.localScale = new Vector3(newScale, newScale, newScale);
    }
    public float GetCurScale(Vector3 pos, Vector3 lookpos)
    {
        // For example, a distance of 2 gives (2/10)^1.3·24 ≈ 2.96, and a distance of 10 gives 24.
        return Mathf.Pow(Vector3.Distance(pos, lookpos) / _SpringMaxLength, _ScaleFactor) * 24;
    }

    public void MainCameraInit(Vector3 pos, Quaternion rot, Vector3 eye)
    {
        MainCamera.transform.DOKill();
        MainCamera.transform.DOMove(pos, 1.0f);
        MainCamera.transform.DORotate(rot.eulerAngles, 1.0f);
        // The focus changes at once, so a rotation made during the 1 s tween orbits the new eye
        // point.
        _CurLookAtPos=eye;
    }
    //Anim Camera
    public void AttachAnimCamera(Transform tf)
    {
        // A null target leaves the animation camera where it is.
        if (tf == null)
            return;

        _AnimCamera.gameObject.SetActive(true);
        _AnimCamera.transform.SetParent(tf,false);
        _AnimCamera.transform.localPosition = Vector3.zero;
        // Sits on the target with zero offset, turned 180° about Y like the default 3D view.
        _AnimCamera.transform.localRotation = Quaternion.Euler(new Vector3(0,180,0));
        _AnimCamera.transform.localScale = Vector3.one;
    }
    public void DettachAnimCamera()
    {
        _AnimCamera.gameObject.SetActive(false);
        // Returns to CameraRoot with an identity local transform, ready for the next attach.
        _AnimCamera.transform.SetParent(_CameraRoot.transform, false);
        _AnimCamera.transform.localPosition = Vector3.zero;
        _AnimCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);
        _AnimCamera.transform.localScale = Vector3.one;
    }
}
