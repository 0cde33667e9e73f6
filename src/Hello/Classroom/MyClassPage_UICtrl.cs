/*
 * Runs the My Class page with four tabs (preview, work, test, 3D), each backed by its own server
 * list request and scrollable list of rows. Selecting a tab through ShowTag marks its button,
 * shows its list and sends the request for the current class; the reply arrives through the
 * websocket listener registered under the same message number. That listener parses the JSON into
 * the tab's info list, and the matching Flush method moves every existing row into HelloCache
 * before rebuilding rows from cached or newly instantiated copies of a template. An EventFlushData
 * broadcast repeats the request for whichever tab is current. An EventShowTips broadcast opens a
 * small dialog whose start button opens TaskPage.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
// 我的班级选项卡交互类

public class MyClassPage_UICtrl : HelloPageCtrl
{
    /// <summary>
    /// One flag per tab index 0 to 3; Init sets all to false and each request sent for a tab sets
    /// that tab's flag to true.
    /// </summary>
    private bool[] _Lock = new bool[4];

    /// <summary>
    /// Index of the selected tab: 0 preview, 1 work, 2 test, 3 3D; both switches in ShowTag and
    /// OnEventFlushData use this mapping.
    /// </summary>
    private int _CurType;

    private Button _Back;

    /// <summary>
    /// Each tab has a button, a ProceduralImage background that is enabled only while the tab is
    /// selected, and a label that ShowTag turns white when selected and black otherwise; the work,
    /// test and 3D groups below use the same layout.
    /// </summary>
    private Button _PreviewBtn;
    private ProceduralImage _PreviewBG;
    private Text _PreviewText;

    private Button _WorkBtn;
    private ProceduralImage _WorkBG;
    private Text _WorkText;

    private Button _TestBtn;
    private ProceduralImage _TestBG;
    private Text _TestText;

    private Button _3DBtn;
    private ProceduralImage _3DBG;
    private Text _3DText;

    /// <summary>
    /// Each list has a root object active only for its tab, a template row under Viewport that new
    /// rows are instantiated from, and a Content transform holding the live rows; because the
    /// template is not a child of Content, the flush loops never push it into the cache.
    /// </summary>
    private GameObject _PreviewList;
    private GameObject _PreviewClone;
    private RectTransform _PreviewContent;

    private GameObject _WorkList;
    private GameObject _WorkClone;
    private RectTransform _WorkContent;

    private GameObject _TestList;
    private GameObject _TestClone;
    private RectTransform _TestContent;

    private GameObject _3DList;
    private GameObject _3DClone;
    private RectTransform _3DContent;

    /// <summary>
    /// Dialog opened by EventShowTips; the title and tip texts are filled from the event before it
    /// is shown.
    /// </summary>
    private GameObject _TipGO;
    private Text _TipTitle;
    private Text _TipTip;
    private Button _CancelBtn;
    private Button _StartBtn;

    /// <summary>
    /// Parsed rows of the last successful reply per tab; each reply handler clears its list before
    /// refilling it, so rows from an older reply are never mixed in.
    /// </summary>
    private List<TaskPreviewInfo> _TaskPreviewList = new List<TaskPreviewInfo>();
    private List<TaskWorkInfo> _TaskWorkList = new List<TaskWorkInfo>();
    private List<TaskTestInfo> _TaskTestList = new List<TaskTestInfo>();
    private List<Task3DInfo> _Task3DList = new List<Task3DInfo>();

    /// <summary>
    /// Looks up every widget by hierarchy path in _View and resets tab state; this must run before
    /// Start, which adds listeners to the buttons found here.
    /// </summary>
    public override void Init()
    {
        base.Init();

        // Starting at tab 0 makes the first OnRightShiftIn select and load the preview list.
        _CurType = 0;
        for (int i = 0; i < 4; i++)
        {
            _Lock[i] = false;
        }

        _Back = _View["/MyClassPage/Back"].GetComponent<Button>();

        _PreviewBtn = _View["/MyClassPage/Tabs/BG/PreviewBtn"].GetComponent<Button>();
        _PreviewBG = _View["/MyClassPage/Tabs/BG/PreviewBtn"].GetComponent<ProceduralImage>();
        _PreviewText = _View["/MyClassPage/Tabs/BG/PreviewBtn/Text"].GetComponent<Text>();

        _WorkBtn = _View["/MyClassPage/Tabs/BG/WorkBtn"].GetComponent<Button>();
        _WorkBG = _View["/MyClassPage/Tabs/BG/WorkBtn"].GetComponent<ProceduralImage>();
        _WorkText = _View["/MyClassPage/Tabs/BG/WorkBtn/Text"].GetComponent<Text>();

        _TestBtn = _View["/MyClassPage/Tabs/BG/TestBtn"].GetComponent<Button>();
        _TestBG = _View["/MyClassPage/Tabs/BG/TestBtn"].GetComponent<ProceduralImage>();
        _TestText = _View["/MyClassPage/Tabs/BG/TestBtn/Text"].GetComponent<Text>();

        _3DBtn = _View["/MyClassPage/Tabs/BG/3DBtn"].GetComponent<Button>();
        _3DBG = _View["/MyClassPage/Tabs/BG/3DBtn"].GetComponent<ProceduralImage>();
        _3DText = _View["/MyClassPage/Tabs/BG/3DBtn/Text"].GetComponent<Text>();

        _PreviewList = _View["/MyClassPage/PreviewList"].gameObject;
        _PreviewClone = _View["/MyClassPage/PreviewList/Viewport/PreviewClone"].gameObject;
        // The lookup is cast with as, so this node must carry a RectTransform or the field stays
        // null and Flush70000 fails on childCount.
        _PreviewContent = _View["/MyClassPage/PreviewList/Viewport/Content"] as RectTransform;

        _WorkList = _View["/MyClassPage/WorkList"].gameObject;
        _WorkClone = _View["/MyClassPage/WorkList/Viewport/WorkClone"].gameObject;
        _WorkContent = _View["/MyClassPage/WorkList/Viewport/Content"] as RectTransform;

        _TestList = _View["/MyClassPage/TestList"].gameObject;
        _TestClone = _View["/MyClassPage/TestList/Viewport/TestClone"].gameObject;
        _TestContent = _View["/MyClassPage/TestList/Viewport/Content"] as RectTransform;

        _3DList = _View["/MyClassPage/3DList"].gameObject;
        _3DClone = _View["/MyClassPage/3DList/Viewport/3DClone"].gameObject;
        _3DContent = _View["/MyClassPage/3DList/Viewport/Content"] as RectTransform;

        _TipGO = _View["/MyClassPage/Tips"].gameObject;
        // HideTips only touches _TipGO, so calling it before the tip texts and buttons are looked
        // up works.
        HideTips();

        _TipTitle = _View["/MyClassPage/Tips/BG/Title"].GetComponent<Text>();
        _TipTip = _View["/MyClassPage/Tips/BG/Tip"].GetComponent<Text>();
        _CancelBtn = _View["/MyClassPage/Tips/BG/CancelBtn"].GetComponent<Button>();
        _StartBtn = _View["/MyClassPage/Tips/BG/StartBtn"].GetComponent<Button>();
    }

    /// <summary>
    /// Wires the UI buttons, the two event-system events and the four websocket replies; OnDestroy
    /// removes each of these in the same grouping, so any listener added here needs a matching
    /// removal there.
    /// </summary>
    public void Start()
    {
        _Back.onClick.AddListener(OnClickBack);


        _PreviewBtn.onClick.AddListener(OnClickPreviewBtn);
        _WorkBtn.onClick.AddListener(OnClickWorkBtn);
        _TestBtn.onClick.AddListener(OnClickTestBtn);
        _3DBtn.onClick.AddListener(OnClick3DBtn);

        _CancelBtn.onClick.AddListener(OnClickCancelBtn);
        _StartBtn.onClick.AddListener(OnClickStartBtn);


        // EventShowTips opens the start dialog and EventFlushData re-requests the current tab's
        // list.
        HelloEventSystem.Register<EventShowTips>(OnEventShowTips);

        HelloEventSystem.Register<EventFlushData>(OnEventFlushData);

        // Each number is the reply to the SendMsg call of the same number in ShowTag and
        // OnEventFlushData: 70000 preview, 70003 work, 70004 test, 40000 3D.
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(70000, OnMsg70000);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(70003, OnMsg70003);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(70004, OnMsg70004);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(40000, OnMsg40000);
    }

    void OnDestroy()
    {
        _Back.onClick.RemoveListener(OnClickBack);


        _PreviewBtn.onClick.RemoveListener(OnClickPreviewBtn);
        _WorkBtn.onClick.RemoveListener(OnClickWorkBtn);
        _TestBtn.onClick.RemoveListener(OnClickTestBtn);
        _3DBtn.onClick.RemoveListener(OnClick3DBtn);

        _CancelBtn.onClick.RemoveListener(OnClickCancelBtn);
        _StartBtn.onClick.RemoveListener(OnClickStartBtn);


        HelloEventSystem.UnRegister<EventShowTips>(OnEventShowTips);

        HelloEventSystem.UnRegister<EventFlushData>(OnEventFlushData);

        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(70000, OnMsg70000);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(70003, OnMsg70003);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(70004, OnMsg70004);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(40000, OnMsg40000);
    }

    /// <summary>
    /// Slides the page in from the right edge: it is placed one screen width to the right and
    /// tweened to x = 0 over _ShowTime, while the canvas group is made visible and clickable at
    /// once, before the tween finishes.
    /// </summary>
    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();

        _Self.anchoredPosition = new Vector2(_ScreenWidth, 0);
        _Self.DOAnchorPosX(0, _ShowTime);
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        // Any dialog left open from the previous visit is closed before the page is shown again.
        HideTips();

        // Passing the current tab re-selects it, so every entry to the page sends a fresh request
        // for that tab's list even though the tab did not change.
        ShowTag(_CurType);
    }

    /// <summary>
    /// Slides the page out to the right; it stays visible and clickable while moving and is only
    /// hidden and made non-interactive once the tween completes.
    /// </summary>
    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();

        _Self.anchoredPosition = new Vector2(0, 0);
        _Self.DOAnchorPosX(_ScreenWidth, _ShowTime).onComplete = () =>
        {
            _CanvasGroup.alpha = 0;
            _CanvasGroup.interactable = false;
            _CanvasGroup.blocksRaycasts = false;
        };
    }

    #region UI事件
    /// <summary>
    /// Closes this secondary page with a rightward transition; the page then receives
    /// OnRightShiftOut.
    /// </summary>
    void OnClickBack()
    {
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.Right);
    }
    #endregion

    /// <summary>
    /// The guard skips re-clicking the selected tab, so no duplicate request is sent; the other
    /// three handlers guard the same way with their own index.
    /// </summary>
    void OnClickPreviewBtn()
    {
        if (_CurType != 0)
        {
            ShowTag(0);
        }
    }
    void OnClickWorkBtn()
    {
        if (_CurType != 1)
        {
            ShowTag(1);
        }
    }
    void OnClickTestBtn()
    {
        if (_CurType != 2)
        {
            ShowTag(2);
        }
    }
    void OnClick3DBtn()
    {
        if (_CurType != 3)
        {
            ShowTag(3);
        }
    }

    /// <summary>
    /// Resends the request for the current tab only, without touching the tab visuals; lists of
    /// other tabs keep their old rows until those tabs are selected again.
    /// </summary>
    void OnEventFlushData(EventFlushData e)
    {
        switch (_CurType)
        {
            case 0:
                _Lock[_CurType] = true;
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg70000(HelloTUnitySingleton<HelloState>.Ins.CurMyClassID);
                break;
            case 1:
                _Lock[_CurType] = true;
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg70003(HelloTUnitySingleton<HelloState>.Ins.CurMyClassID);
                break;
            case 2:
                _Lock[_CurType] = true;
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg70004(HelloTUnitySingleton<HelloState>.Ins.CurMyClassID);
                break;
            case 3:
                _Lock[_CurType] = true;
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg40000(HelloTUnitySingleton<HelloState>.Ins.CurMyClassID);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Switches tabs in two steps: first the old tab in _CurType is unmarked and its list hidden,
    /// then _CurType is updated and the new tab is marked, shown and its data requested.
    /// </summary>
    void ShowTag(int type)
    {
        // When type equals _CurType, as on OnRightShiftIn, this switch turns the tab off and the
        // second one turns it straight back on, leaving the visuals unchanged apart from the new
        // request.
        switch (_CurType)
        {
            case 0:
                _PreviewBG.enabled = false;
                _PreviewText.color = Color.black;
                _PreviewList.SetActive(false);
                break;
            case 1:
                _WorkBG.enabled = false;
                _WorkText.color = Color.black;
                _WorkList.SetActive(false);
                break;
            case 2:
                _TestBG.enabled = false;
                _TestText.color = Color.black;
                _TestList.SetActive(false);
                break;
            case 3:
                _3DBG.enabled = false;
                _3DText.color = Color.black;
                _3DList.SetActive(false);
                break;
            default:
                break;
        }

        _CurType = type;
        HelloTUnitySingleton<HelloState>.Ins.CurTaskType = type; // the list TaskPage refreshes after a hand-in

        // A type outside 0 to 3 falls to default, leaving no tab marked and no request sent, while
        // _CurType and CurTaskType still hold that value.
        switch (_CurType)
        {
            case 0:
                _PreviewBG.enabled = true;
                _PreviewText.color = Color.white;
                _PreviewList.SetActive(true);

                _Lock[_CurType] = true;
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg70000(HelloTUnitySingleton<HelloState>.Ins.CurMyClassID);
                break;
            case 1:
                _WorkBG.enabled = true;
                _WorkText.color = Color.white;
                _WorkList.SetActive(true);

                _Lock[_CurType] = true;
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg70003(HelloTUnitySingleton<HelloState>.Ins.CurMyClassID);
                break;
            case 2:
                _TestBG.enabled = true;
                _TestText.color = Color.white;
                _TestList.SetActive(true);

                _Lock[_CurType] = true;
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg70004(HelloTUnitySingleton<HelloState>.Ins.CurMyClassID);
                break;
            case 3:
                _3DBG.enabled = true;
                _3DText.color = Color.white;
                _3DList.SetActive(true);

                _Lock[_CurType] = true;
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg40000(HelloTUnitySingleton<HelloState>.Ins.CurMyClassID);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles the preview list reply: a non-zero resp_code shows the server's resp_msg as an
    /// error, a null datas shows a generic load failure, and either case returns before the stored
    /// list or rows change.
    /// </summary>
    void OnMsg70000(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg70000");
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "错误!", message = json["resp_msg"].ToString() });
            return;
        }
        if (json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "错误!", message = "获取数据失败" });
            return;
        }

        // Each entry of datas becomes one row; an empty array leaves the list empty, and the flush
        // then moves every existing row into the cache and creates none.
        _TaskPreviewList.Clear();
        foreach (JsonData item in json["datas"])
        {
            var info = new TaskPreviewInfo();
            info.id = item["id"].ToString();
            info.name = item["name"].ToString();
            // int.Parse throws on text that is not an integer, ending the loop with the list
            // holding only the entries before it and Flush70000 not called.
            info.total = int.Parse(item["total"].ToString());
            info.completed = int.Parse(item["completed"].ToString());
            info.flag = int.Parse(item["flag"].ToString());
            info.endTime = item["endTime"].ToString();
            _TaskPreviewList.Add(info);
        }

        Flush70000();
    }

    /// <summary>
    /// 刷新任务预习界面
    /// </summary>
    void Flush70000()
    {
        // Walks from the last child down to index 0, pushing every current row into the cache
        // under "_PreviewClone"; counting down keeps the loop valid if pushing detaches a child
        // and shifts the indices.
        for (int i = _PreviewContent.childCount - 1; i >= 0; i--)
        {
            var _Clone = _PreviewContent.GetChild(i);
            HelloTUnitySingleton<HelloCache>.Ins.PushCache("_PreviewClone", _Clone.gameObject);
        }

        // One row per info item, reusing cached rows first; for example, 5 existing rows and 3 new
        // items push 5, pop 3 and leave 2 in the cache without reactivating them.
        foreach (var item in _TaskPreviewList)
        {
            var clone = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_PreviewClone");
            // A null pop means the cache is empty, so a copy of the template is made and given its
            // controller; only new copies get AddComponent, which keeps one controller per row.
            if (clone == null)
            {
                clone = Instantiate(_PreviewClone.gameObject);
                clone.name = "PreviewClone";
                clone.gameObject.SetActive(true);
                // Passing false keeps the row's local layout values instead of its world position,
                // and scale is reset to one afterwards.
                clone.transform.SetParent(_PreviewContent, false);
                clone.transform.localScale = Vector3.one;

                var ctrl = clone.AddComponent<PreviewClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(item);
            }
            else
            {
                clone.name = "PreviewClone";
                clone.gameObject.SetActive(true);
                clone.transform.SetParent(_PreviewContent, false);
                clone.transform.localScale = Vector3.one;

                // A reused row already carries the controller added when it was first created, and
                // Init runs again before SetInfo binds the new item.
                var ctrl = clone.GetComponent<PreviewClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(item);
            }
        }
    }

    /// <summary>
    /// Same checks and parsing as OnMsg70000, filling the work list and then rebuilding its rows.
    /// </summary>
    void OnMsg70003(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg70003");
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "错误!", message = json["resp_msg"].ToString() });
            return;
        }
        if (json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "错误!", message = "获取数据失败" });
            return;
        }

        _TaskWorkList.Clear();
        foreach (JsonData item in json["datas"])
        {
            var info = new TaskWorkInfo();
            info.id = item["id"].ToString();
            info.name = item["name"].ToString();
            info.total = int.Parse(item["total"].ToString());
            info.completed = int.Parse(item["completed"].ToString());
            info.flag = int.Parse(item["flag"].ToString());
            info.endTime = item["endTime"].ToString();
            _TaskWorkList.Add(info);
        }

        Flush70003();
    }

    /// <summary>
    /// 刷新任务作业界面
    /// </summary>
    void Flush70003()
    {
        // Same recycle-then-rebuild as Flush70000, using the cache key "_WorkClone" and
        // WorkClone_Ctrl rows.
        for (int i = _WorkContent.childCount - 1; i >= 0; i--)
        {
            var _Clone = _WorkContent.GetChild(i);
            HelloTUnitySingleton<HelloCache>.Ins.PushCache("_WorkClone", _Clone.gameObject);
        }

        foreach (var item in _TaskWorkList)
        {
            var clone = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_WorkClone");
            if (clone == null)
            {
                clone = Instantiate(_WorkClone.gameObject);
                clone.name = "WorkClone";
                clone.gameObject.SetActive(true);
                clone.transform.SetParent(_WorkContent, false);
                clone.transform.localScale = Vector3.one;

                var ctrl = clone.AddComponent<WorkClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(item);
            }
            else
            {
                clone.name = "WorkClone";
                clone.gameObject.SetActive(true);
                clone.transform.SetParent(_WorkContent, false);
                clone.transform.localScale = Vector3.one;

                var ctrl = clone.GetComponent<WorkClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(item);
            }
        }
    }

    /// <summary>
    /// Same checks and parsing as OnMsg70000, filling the test list and then rebuilding its rows.
    /// </summary>
    void OnMsg70004(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg70004");
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "错误!", message = json["resp_msg"].ToString() });
            return;
        }
        if (json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "错误!", message = "获取数据失败" });
            return;
        }

        _TaskTestList.Clear();
        foreach (JsonData item in json["datas"])
        {
            var info = new TaskTestInfo();
            info.id = item["id"].ToString();
            info.name = item["name"].ToString();
            info.total = int.Parse(item["total"].ToString());
            info.completed = int.Parse(item["completed"].ToString());
            info.flag = int.Parse(item["flag"].ToString());
            info.endTime = item["endTime"].ToString();
            _TaskTestList.Add(info);
        }

        Flush70004();
    }

    /// <summary>
    /// 刷新任务测试界面
    /// </summary>
    void Flush70004()
    {
        // Same recycle-then-rebuild as Flush70000, using the cache key "_TestClone" and
        // TestClone_Ctrl rows.
        for (int i = _TestContent.childCount - 1; i >= 0; i--)
        {
            var _Clone = _TestContent.GetChild(i);
            HelloTUnitySingleton<HelloCache>.Ins.PushCache("_TestClone", _Clone.gameObject);
        }

        foreach (var item in _TaskTestList)
        {
            var clone = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_TestClone");
            if (clone == null)
            {
                clone = Instantiate(_TestClone.gameObject);
                clone.name = "TestClone";
                clone.gameObject.SetActive(true);
                clone.transform.SetParent(_TestContent, false);
                clone.transform.localScale = Vector3.one;

                var ctrl = clone.AddComponent<TestClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(item);
            }
            else
            {
                clone.name = "TestClone";
                clone.gameObject.SetActive(true);
                clone.transform.SetParent(_TestContent, false);
                clone.transform.localScale = Vector3.one;

                var ctrl = clone.GetComponent<TestClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(item);
            }
        }
    }

    /// <summary>
    /// Same error checks as OnMsg70000, but 3D entries carry creation time, teacher name and image
    /// text instead of counts, so no int parsing happens here.
    /// </summary>
    void OnMsg40000(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg40000");
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "错误!", message = json["resp_msg"].ToString() });
            return;
        }
        if (json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "错误!", message = "获取数据失败" });
            return;
        }

        _Task3DList.Clear();
        foreach (JsonData item in json["datas"])
        {
            var info = new Task3DInfo();
            info.id = item["id"].ToString();
            info.name = item["name"].ToString();
            info.createTime = item["createTime"].ToString();
            // The JSON key teacherName is stored in the info's teacher field.
            info.teacher = item["teacherName"].ToString();
            info.image = item["image"].ToString();
            _Task3DList.Add(info);
        }

        Flush40000();
    }

    /// <summary>
    /// 刷新3D课程界面
    /// </summary>
    void Flush40000()
    {
        // Same recycle-then-rebuild as Flush70000, using the cache key "_3DClone" and
        // T3DClone_Ctrl rows.
        for (int i = _3DContent.childCount - 1; i >= 0; i--)
        {
            var _Clone = _3DContent.GetChild(i);
            HelloTUnitySingleton<HelloCache>.Ins.PushCache("_3DClone", _Clone.gameObject);
        }

        foreach (var item in _Task3DList)
        {
            var clone = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_3DClone");
            if (clone == null)
            {
                clone = Instantiate(_3DClone.gameObject);
                clone.name = "3DClone";
                clone.gameObject.SetActive(true);
                clone.transform.SetParent(_3DContent, false);
                clone.transform.localScale = Vector3.one;

                var ctrl = clone.AddComponent<T3DClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(item);
            }
            else
            {
                clone.name = "3DClone";
                clone.gameObject.SetActive(true);
                clone.transform.SetParent(_3DContent, false);
                clone.transform.localScale = Vector3.one;

                var ctrl = clone.GetComponent<T3DClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(item);
            }
        }
    }

    /// <summary>
    /// Shows the dialog and fills both texts; calling it while the dialog is open just replaces the
    /// texts.
    /// </summary>
    void ShowTips(string title, string tip)
    {
        _TipGO.SetActive(true);
        _TipTitle.text = title;
        _TipTip.text = tip;
    }

    void HideTips()
    {
        _TipGO.SetActive(false);
    }

    /// <summary>
    /// Relays the event's title and tip to the dialog; it is registered only between Start and
    /// OnDestroy.
    /// </summary>
    void OnEventShowTips(EventShowTips e)
    {
        ShowTips(e.title, e.tip);
    }

    void OnClickCancelBtn()
    {
        HideTips();
    }

    /// <summary>
    /// Closes the dialog and opens TaskPage with a rightward transition; as an async void handler,
    /// any exception from Show is not returned to the button.
    /// </summary>
    async void OnClickStartBtn()
    {
        // Hiding before the await means the dialog is already closed while the page transition
        // runs.
        HideTips();

        await HelloTUnitySingleton<HelloPage>.Ins.Show("TaskPage", PageOpenAndCloseType.Right);
    }
}
