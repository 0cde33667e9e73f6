/*
 * Shows a draggable info panel, in the current language, for a clicked model part. A click event
 * calls Send40000, which stores the name in _Flag and sends request 40000. OnMsg40000 accepts only
 * the reply for that name, keeps the Chinese and English texts, and shows the panel through
 * SetInfo. A language change redraws from the stored texts through SetInfoInner without reopening
 * the panel, and hiding the model hides the panel. The public Rollback, Lucency and Hide methods
 * forward to ModelMgr.
 */
using DG.Tweening;
using GallaRio;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ZoneUI : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Name of the latest request; replies for any other name are dropped.
    /// </summary>
    string _Flag = "";

    public CanvasGroup _SelfCanvasGroup;
    public Text _Titile;
    public GameObject _Bottom;
    public Text _Describe;
    bool _IsShow = false;

    /// <summary>
    /// Both languages are kept so a language switch needs no new request.
    /// </summary>
    string _CnName = "";
    string _CnDescribe = "";
    string _EnName = "";
    string _EnDescribe = "";
    /// 拖拽相关
    //坐标位置偏移量
    private Vector3 m_offset;
    //物件坐标系
    private RectTransform m_rt;

    private void OnEventOnModelShow(EventOnModelShow e)
    {
    }

    private void OnEventOnModelHide(EventOnModelHide e)
    {
        HideSelf();
    }

    private void OnEventClickObject(EventClickObject e)
    {
        // Each click sends a new request and replaces _Flag, so only the most recent click can
        // fill the panel.
        Send40000(e._Name);
    }

    private void OnChangeLanguage()
    {
        // Only the text changes; a hidden panel stays hidden.
        if (TSubUnitySingleton<LanguageMgr>.Ins._Language == AppLanguage.En)
        {
            SetInfoInner(_EnName, _EnDescribe);
        }
        else
        {
            SetInfoInner(_CnName, _CnDescribe);
        }
    }

    void Awake()
    {
        GallaRio.EventSystemType.Register<EventOnModelShow>(OnEventOnModelShow);
        GallaRio.EventSystemType.Register<EventOnModelHide>(OnEventOnModelHide);
        GallaRio.EventSystemType.Register<EventClickObject>(OnEventClickObject);

        TSubUnitySingleton<LanguageMgr>.Ins.AddListenerOnChange(OnChangeLanguage);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(40000, OnMsg40000);

        m_rt = GetComponent<RectTransform>();
    }

    private void OnDestroy()
    {
        GallaRio.EventSystemType.UnRegister<EventOnModelShow>(OnEventOnModelShow);
        GallaRio.EventSystemType.UnRegister<EventOnModelHide>(OnEventOnModelHide);
        GallaRio.EventSystemType.UnRegister<EventClickObject>(OnEventClickObject);

        TSubUnitySingleton<LanguageMgr>.Ins.DelListenerOnChange(OnChangeLanguage);
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(40000, OnMsg40000);
    }

    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }

    /// <summary>
    /// These forwarders call ModelMgr directly; each passes null, and Luency and Hide also pass
    /// true, as arguments.
    /// </summary>
    public void Rollback()
    {
        TSubUnitySingleton<ModelMgr>.Ins.Rollback();
    }

    public void RollbackAll()
    {
        TSubUnitySingleton<ModelMgr>.Ins.RollbackAll();
    }

    public void Lucency()
    {
        TSubUnitySingleton<ModelMgr>.Ins.Luency(null, true);
    }

    public void LuencyOther()
    {
        TSubUnitySingleton<ModelMgr>.Ins.LuencyOther(null);
    }

    public void Hide()
    {
        TSubUnitySingleton<ModelMgr>.Ins.Hide(null, true);
    }

    public void HideOther()
    {
        TSubUnitySingleton<ModelMgr>.Ins.HideOther(null);
    }

    private void Send40000(string name)
    {
        _Flag = name;
        JsonData data = new JsonData();
        data["code"] = 40000; // 点击解说按钮
        data["data"] = new JsonData();
        data["data"].SetJsonType(JsonType.Object);
        data["data"]["chName"] = name;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(data);
    }

    private void OnMsg40000(JsonData json)
    {
        if ((int)json["resp_code"] == 0)
        {
            // Example: the user clicks A, then B; the reply for A arrives with chName A, which
            // differs from _Flag B, so it is ignored and the panel waits for B.
            if (json["datas"]["chName"].ToString().Equals(_Flag))
            {
                _CnName = json["datas"]["chName"].ToString();
                _CnDescribe = json["datas"]["chDescribe"].ToString();
                _EnName = json["datas"]["enName"].ToString();
                _EnDescribe = json["datas"]["enDescribe"].ToString();
                if (TSubUnitySingleton<LanguageMgr>.Ins._Language == AppLanguage.En)
                {
                    SetInfo(_EnName, _EnDescribe);
                }
                else
                {
                    SetInfo(_CnName, _CnDescribe);
                }
            }
        }
    }

    /// <summary>
    /// Opens the panel before filling it; an empty describe hides _Bottom so no blank description
    /// area shows.
    /// </summary>
    public void SetInfo(string title, string describe)
    {
        ShowSelf();

        _Titile.text = title;
        if (describe == "")
        {
            _Bottom.SetActive(false);
        }
        else
        {
            _Bottom.SetActive(true);
        }
        _Describe.text = describe;
    }

    /// <summary>
    /// Same as SetInfo but leaves visibility alone, for redrawing on a language change.
    /// </summary>
    private void SetInfoInner(string title, string describe)
    {
        _Titile.text = title;
        if (describe == "")
        {
            _Bottom.SetActive(false);
        }
        else
        {
            _Bottom.SetActive(true);
        }
        _Describe.text = describe;
    }

    /// <summary>
    /// 开始拖拽
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector3 pos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(m_rt, eventData.position, eventData.pressEventCamera, out pos);
        // The offset keeps the grabbed point under the pointer instead of snapping the pivot to
        // it.
        m_offset = transform.position - pos;
    }

    /// <summary>
    /// 拖拽中
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        SetDraggedPosition(eventData);
    }

    /// <summary>
    /// 结束拖拽
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// 设置拖动位置
    /// </summary>
    /// <param name="eventData"></param>
    private void SetDraggedPosition(PointerEventData eventData)
    {
        Vector3 pos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(m_rt, eventData.position, eventData.pressEventCamera, out pos);
        m_rt.position = ReturnZonePos(pos + m_offset);
    }

    /// <summary>
    /// Treats the world position as screen pixels: x stays between 0 and Screen.width, and y
    /// between 100 and Screen.height minus 88. Unlike RecordPanel, the panel width is not
    /// subtracted, so x may reach the right edge itself.
    /// </summary>
    private Vector3 ReturnZonePos(Vector3 pos)
    {
        if (pos.x < 0)
            pos.x = 0;
        if (pos.x > Screen.width)
            pos.x = Screen.width;

        if (pos.y < 100)
        {
            pos.y = 100;
        }
        if (pos.y > Screen.height - 88)
        {
            pos.y = Screen.height - 88;
        }

        return pos;
    }

    public void ShowSelf()
    {
        // _IsShow makes repeat calls no-ops, so an already shown panel is not faded again on every
        // reply.
        if (_IsShow)
        {
            return;
        }
        _IsShow = true;

        // DOKill(false) stops a running fade-out without its onComplete, so input is not switched
        // off after this show; input turns on only once the fade-in completes.
        _SelfCanvasGroup.DOKill(false);
        _SelfCanvasGroup.DOFade(1.0f, 0.6f).onComplete = () =>
        {
            _SelfCanvasGroup.interactable = true;
            _SelfCanvasGroup.blocksRaycasts = true;
        };
    }

    public void HideSelf()
    {
        if (!_IsShow)
        {
            return;
        }
        _IsShow = false;

        _SelfCanvasGroup.DOKill(false);
        // Input stays on until the fade-out ends.
        _SelfCanvasGroup.DOFade(0.0f, 0.6f).onComplete = () =>
        {
            _SelfCanvasGroup.interactable = false;
            _SelfCanvasGroup.blocksRaycasts = false;
        };
    }
}
