/*
 * Drives a fold-out menu of CanvasGroup buttons that _MainBtn opens and closes, and enables or
 * dims single entries in response to events. _ButtonsAlpha holds each entry's target alpha: Start
 * fills it, OnClickMainBtn fades to it when opening, and the event handlers update it. While the
 * menu is open (_On) a change is tweened, and the Button becomes interactable only when the fade
 * completes. While closed, only the stored alpha and Button.interactable change, to be shown on
 * the next open. Button.interactable marks a feature as available, while CanvasGroup.interactable
 * and blocksRaycasts follow open or closed.
 */
using DG.Tweening;
using GallaRio;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MainUI : MonoBehaviour
{
    /// <summary>
    /// Indices into _Buttons and _ButtonsAlpha; Start reads entries up to ID_MAX, so _Buttons needs
    /// at least six entries.
    /// </summary>
    private const int ID_Record = 0;
    private const int ID_Exercise = 1;
    private const int ID_3D = 2;
    private const int ID_EN = 3;
    private const int ID_AR = 4;
    private const int ID_RESET = 5;
    private const int ID_MAX = 6;
    private bool _On = false;
    private List<float> _ButtonsAlpha = new List<float>();
    public RectTransform _BG;
    public CanvasGroup[] _Buttons;
    public MainBtn _MainBtn;
    public float _Duration = 0.3f;
    public float _ItemHeight = 100;
    public float _TopOffset = 20;

    /// <summary>
    /// Enables the 3D entry once a model with animation is shown; a model without animation changes
    /// nothing.
    /// </summary>
    private void OnEventOnModelShow(EventOnModelShow e)
    {
        if (_On)
        {
            if (e._HasAnimation)
            {
                // DOKill(false) drops any running fade without firing its onComplete, so an
                // earlier callback cannot overwrite this state.
                _Buttons[ID_3D].DOKill(false);
                _Buttons[ID_3D].DOFade(1.0f, _Duration).onComplete = () =>
                {
                    _ButtonsAlpha[ID_3D] = 1.0f;

                    Button btn = _Buttons[ID_3D].GetComponent<Button>();
                    if (btn)
                    {
                        btn.interactable = true;
                    }
                };
            }
        }
        else
        {
            if (e._HasAnimation)
            {
                _ButtonsAlpha[ID_3D] = 1.0f;

                Button btn = _Buttons[ID_3D].GetComponent<Button>();
                if (btn)
                {
                    btn.interactable = true;
                }
            }
        }
    }

    private void OnEventOnModelHide(EventOnModelHide e)
    {
        if (_On)
        {
            // Covers ID_Exercise and ID_3D only; each is dimmed, disabled and has its MainSubBtn
            // cancelled.
            for (int i = ID_Exercise; i < ID_EN; ++i)
            {
                _Buttons[i].DOKill(false);
                _Buttons[i].DOFade(0.5f, _Duration);
                _ButtonsAlpha[i] = 0.5f;

                Button btn = _Buttons[i].GetComponent<Button>();
                if (btn)
                {
                    btn.interactable = false;
                }

                MainSubBtn msbBtn = _Buttons[i].gameObject.GetComponent<MainSubBtn>();
                if (msbBtn)
                {
                    msbBtn.Cancel();
                }
            }
        }
        else
        {
            // The closed menu stays at alpha 0; 0.5 is stored so the next open shows these entries
            // dimmed.
            for (int i = ID_Exercise; i < ID_EN; ++i)
            {
                _Buttons[i].DOKill(false);
                _Buttons[i].DOFade(0.0f, _Duration);
                _ButtonsAlpha[i] = 0.5f;

                Button btn = _Buttons[i].GetComponent<Button>();
                if (btn)
                {
                    btn.interactable = false;
                }

                MainSubBtn msbBtn = _Buttons[i].gameObject.GetComponent<MainSubBtn>();
                if (msbBtn)
                {
                    msbBtn.Cancel();
                }
            }
        }
    }

    /// <summary>
    /// The record entry follows the AR toggle: enabled with AR on; dimmed, disabled and cancelled
    /// with AR off.
    /// </summary>
    private void OnEventToogleAR(EventToogleAR e)
    {
        if (_On)
        {
            if (e._AR)
            {
                _Buttons[ID_Record].DOKill(false);
                _Buttons[ID_Record].DOFade(1.0f, _Duration).onComplete = () =>
                {
                    _ButtonsAlpha[ID_Record] = 1.0f;
                    Button btnAttention = _Buttons[ID_Record].GetComponent<Button>();
                    if (btnAttention)
                    {
                        btnAttention.interactable = true;
                    }
                };
            }
            else
            {
                _Buttons[ID_Record].DOKill(false);
                _Buttons[ID_Record].DOFade(0.5f, _Duration);
                _ButtonsAlpha[ID_Record] = 0.5f;

                Button btn = _Buttons[ID_Record].GetComponent<Button>();
                if (btn)
                {
                    btn.interactable = false;
                }

                MainSubBtn msbBtn = _Buttons[ID_Record].gameObject.GetComponent<MainSubBtn>();
                if (msbBtn)
                {
                    msbBtn.Cancel();
                }
            }
        }
        else
        {
            if (e._AR)
            {
                _ButtonsAlpha[ID_Record] = 1.0f;

                Button btn = _Buttons[ID_Record].GetComponent<Button>();
                if (btn)
                {
                    btn.interactable = true;
                }
            }
            else
            {
                _ButtonsAlpha[ID_Record] = 0.5f;

                Button btn = _Buttons[ID_Record].GetComponent<Button>();
                if (btn)
                {
                    btn.interactable = false;
                }

                MainSubBtn msbBtn = _Buttons[ID_Record].gameObject.GetComponent<MainSubBtn>();
                if (msbBtn)
                {
                    msbBtn.Cancel();
                }
            }
        }
    }

    /// <summary>
    /// Raised by RecordPanel.Hide, so the record sub-button leaves its active state when that panel
    /// closes.
    /// </summary>
    private void OnEventHideRecordPanel(EventHideRecordPanel e)
    {
        MainSubBtn msbBtn = _Buttons[ID_Record].gameObject.GetComponent<MainSubBtn>();
        if (msbBtn)
        {
            msbBtn.Cancel();
        }
    }

    /// <summary>
    /// Reply to request 70000; a resp_code of 0 with at least one item in datas enables the
    /// exercise entry, and any other reply leaves it as it is.
    /// </summary>
    private void OnMsg70000(JsonData json)
    {
        Debug.Log("------------------------------------------ 70000");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int)json["resp_code"] == 0)
        {
            if (json["datas"].Count > 0)
            {
                if (_On)
                {
                    _Buttons[ID_Exercise].DOKill(false);
                    _Buttons[ID_Exercise].DOFade(1.0f, _Duration).onComplete = () =>
                    {
                        _ButtonsAlpha[ID_Exercise] = 1.0f;

                        Button btn = _Buttons[ID_Exercise].GetComponent<Button>();
                        if (btn)
                        {
                            btn.interactable = true;
                        }
                    };
                }
                else
                {
                    _ButtonsAlpha[ID_Exercise] = 1.0f;

                    Button btn = _Buttons[ID_Exercise].GetComponent<Button>();
                    if (btn)
                    {
                        btn.interactable = true;
                    }
                }
            }
        }
    }

    private void Awake()
    {
        // Listeners added here are removed in OnDestroy with the same method groups. _ButtonsAlpha
        // is filled only in Start, so the handlers' indexing into it needs Start to have run
        // first.
        _MainBtn.AddClickListener(OnClickMainBtn);

        // 监听 服务器 教学解说回应
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(70000, OnMsg70000);

        GallaRio.EventSystemType.Register<EventOnModelShow>(OnEventOnModelShow);
        GallaRio.EventSystemType.Register<EventOnModelHide>(OnEventOnModelHide);
        GallaRio.EventSystemType.Register<EventToogleAR>(OnEventToogleAR);
        GallaRio.EventSystemType.Register<EventHideRecordPanel>(OnEventHideRecordPanel);
    }

    private void OnDestroy()
    {
        _MainBtn.DelClickListener(OnClickMainBtn);
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(70000, OnMsg70000);

        GallaRio.EventSystemType.UnRegister<EventOnModelShow>(OnEventOnModelShow);
        GallaRio.EventSystemType.UnRegister<EventOnModelHide>(OnEventOnModelHide);
        GallaRio.EventSystemType.UnRegister<EventToogleAR>(OnEventToogleAR);
        GallaRio.EventSystemType.UnRegister<EventHideRecordPanel>(OnEventHideRecordPanel);
    }

    Vector2[] _EndPoints = null;
    private void Start()
    {
        // End point i lies (count - i) * _ItemHeight above the origin, so the first button ends
        // highest; with six buttons and a height of 100, button 0 goes to 600 and button 5 to 100.
        List<Vector2> epList = new List<Vector2>();
        for (int i = 0; i < _Buttons.Length; i++)
        {
            epList.Add(new Vector2(0, (_Buttons.Length - i) * _ItemHeight));
        }
        _EndPoints = epList.ToArray();

        // Every entry starts collapsed at the origin, invisible and blocking no input, which
        // matches the closed menu.
        for (int i = 0; i < _Buttons.Length; ++i)
        {
            (_Buttons[i].transform as RectTransform).anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
            _Buttons[i].alpha = 0.0f;
            _Buttons[i].interactable = false;
            _Buttons[i].blocksRaycasts = false;
        }

        // Record, exercise and 3D start dimmed at 0.5 and disabled until their events enable them;
        // EN and RESET start at 1.0 and enabled.
        for (int i = 0; i < ID_EN; ++i)
        {
            _ButtonsAlpha.Add(0.5f);
            Button btn = _Buttons[i].GetComponent<Button>();
            if (btn)
            {
                btn.interactable = false;
            }
        }

        for (int i = ID_EN; i < ID_MAX; ++i)
        {
            _ButtonsAlpha.Add(1.0f);
            Button btn = _Buttons[i].GetComponent<Button>();
            if (btn)
            {
                btn.interactable = true;
            }
        }

        // Without a gyroscope the AR entry is dimmed and disabled, and no handler in this class
        // touches ID_AR again.
        if (!SystemInfo.supportsGyroscope)
        {
            _ButtonsAlpha[ID_AR] = 0.5f;
            Button btn = _Buttons[ID_AR].GetComponent<Button>();
            if (btn)
            {
                btn.interactable = false;
            }
        }
    }

    public void OnClickMainBtn(bool on)
    {
        _On = on;

        if (_On)
        {
            // The background grows by one item height per button plus 20, e.g. six buttons at 100
            // add 620.
            _BG.DOSizeDelta(new Vector2(_BG.sizeDelta.x, _BG.sizeDelta.y + _ItemHeight * _Buttons.Length + 20), _Duration);

            for (int i = 0; i < _Buttons.Length; i++)
            {
                (_Buttons[i].transform as RectTransform).DOAnchorPosY(_EndPoints[i].y, _Duration);
                CanvasGroup cg = _Buttons[i];
                // Each entry fades to its stored alpha, not to 1, so dimmed entries stay dimmed.
                // cg is copied into a local so each closure captures its own group rather than the
                // shared loop variable.
                _Buttons[i].DOFade(_ButtonsAlpha[i], _Duration).onComplete = () =>
                {
                    cg.interactable = true;
                    cg.blocksRaycasts = true;
                };
            }
        }
        else
        {
            _BG.DOSizeDelta(new Vector2(_BG.sizeDelta.x, _BG.sizeDelta.x), _Duration);

            for (int i = 0; i < _Buttons.Length; i++)
            {
                (_Buttons[i].transform as RectTransform).DOAnchorPosY(0.0f, _Duration);
                CanvasGroup cg = _Buttons[i];
                // Input is cut only when the fade-out finishes.
                _Buttons[i].DOFade(0.0f, _Duration).onComplete = () =>
                {
                    cg.interactable = false;
                    cg.blocksRaycasts = false;
                };
            }
        }
    }
}

/// <summary>
/// Empty marker type used only as an event payload with EventSystemType.
/// </summary>
internal class EventHideRecordPanel
{
}
