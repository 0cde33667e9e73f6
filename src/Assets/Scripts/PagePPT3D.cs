/*
 * Drives a page that steps through the current model's pages and loads one 3D model page at a
 * time. OnOpen reads the page count from HelloState, builds one numbered button per page, sets the
 * arrow buttons and loads page 0. After that, the arrows and the number buttons change
 * _CurModelPageNo, close any object or mark bar, and reload the model. Event handlers move _State
 * between the main, object and mark bars, and Show places the bars and the page-number strip for
 * that state. Record and exercise bars are toggled by their own events, and closing or stashing
 * the page clears the model and marks.
 */
using DG.Tweening;
using Hello;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PagePPT3D : HelloPageBase
{
    // 页面跳转按钮
    public GameObject _BtnLeft;
    public GameObject _BtnRight;

    public Transform _PageNoRoot;
    public GameObject _PageNoItemClone;

    private int _State; // 0.Main 1.Object 2.Mark

    private MainBar _MainBarSrc;
    private ObjBar _ObjBarSrc;
    private MarkBar _MarkBarSrc;
    private RecordBar _RecordBarSrc;
    private TestBar _TestBarSrc;

    private RectTransform _PageNoRT;

    private RectTransform _ScreenShotSelf;
    private ScreenShot _ScreenShotCtrl;

    // 当前模型页
    private int _CurModelPageNo;
    // 总模型页数
    private int _TotalModelPageNum;

    #region 打开和关闭
    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        _State = 0;
        Show(_State);

        // _TotalModelPageNum must be set before GenPageNo and SetLeftAndRight, because both read
        // it.
        _CurModelPageNo = 0;
        _TotalModelPageNum = HelloState.Ins.CurModelInfo._ModelPagelist.Count;

        GenPageNo();
        // Sent after GenPageNo so the new number buttons already exist; it tells buttons of group
        // PageNoItem that index _CurModelPageNo is the default.
        HelloEventSystem.Broadcast<EventDefaultBtnRace>(new EventDefaultBtnRace { group = "PageNoItem", no = _CurModelPageNo });

        // 设置翻页按钮状态
        SetLeftAndRight();
        // 加载模型页
        ShowModel();
    }

    public override void OnClose()
    {
        // 清除 模型以及DZ
        HelloDirector.Ins.ClearModel();
        // 清除标记
        HelloEventSystem.Broadcast<EventClearDZAndMark>(new EventClearDZAndMark { });
        // 禁用按钮
        HelloEventSystem.Broadcast<EventDisableBtns>(new EventDisableBtns { });

        // Leaving alpha at 0 is what the record handlers check, so they ignore start and stop
        // requests while the page is closed.
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    public override void OnStashOut()
    {
        // 清除 模型以及DZ
        HelloDirector.Ins.ClearModel();

        // 清除标记
        HelloEventSystem.Broadcast<EventClearDZAndMark>(new EventClearDZAndMark { });

        // 禁用按钮
        HelloEventSystem.Broadcast<EventDisableBtns>(new EventDisableBtns { });

        // Same teardown as OnClose: model, marks and buttons are cleared before the CanvasGroup is
        // hidden.
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }
    #endregion

    #region 初始化 和 销毁
    private void Awake()
    {
        Init();

        HelloPage.Load(gameObject.name, this); // 设置成功返回页

        // Every bar starts hidden; Show later picks which of the main, object and mark bars is
        // visible, while the record and test bars appear only through their own events.
        _MainBarSrc = _View["/PagePPT3D/MainBar"].GetComponent<MainBar>();
        _MainBarSrc.Hide();

        _ObjBarSrc = _View["/PagePPT3D/ObjBar"].GetComponent<ObjBar>();
        _ObjBarSrc.Hide();

        _MarkBarSrc = _View["/PagePPT3D/MarkBar"].GetComponent<MarkBar>();
        _MarkBarSrc.Hide();

        _RecordBarSrc = _View["/PagePPT3D/RecordBar"].GetComponent<RecordBar>();
        _RecordBarSrc.Hide();

        _TestBarSrc = _View["/PagePPT3D/TestBar"].GetComponent<TestBar>();
        _TestBarSrc.Hide();

        _PageNoRT = _View["/PagePPT3D/PageNo"].GetComponent<RectTransform>();

        // These handlers stay registered until OnDestroy, so they also run while the page is
        // closed unless a handler checks alpha.
        HelloEventSystem.Register<EventOnShowMarkBar>(OnEventOnShowMarkBar);
        HelloEventSystem.Register<EventOnCloseMarkBar>(OnEventOnCloseMarkBar);

        HelloEventSystem.Register<EventOnShowObjBar>(OnEventOnShowObjBar);
        HelloEventSystem.Register<EventOnHideObjBar>(OnEventOnHideObjBar);
        HelloEventSystem.Register<EventOnCloseObjBar>(OnEventOnCloseObjBar);

        HelloEventSystem.Register<EventOnShowRecordBar>(OnEventOnShowRecordBar);
        HelloEventSystem.Register<EventOnHideRecordBar>(OnEventOnHideRecordBar);

        HelloEventSystem.Register<EventShowExercise>(OnEventShowExercise);
        HelloEventSystem.Register<EventHideExercise>(OnEventHideExercise);

        HelloEventSystem.Register<EventClickBtnRace>(OnEventClickBtnRace);
    }

    void OnDestroy()
    {
        HelloEventSystem.UnRegister<EventOnShowMarkBar>(OnEventOnShowMarkBar);
        HelloEventSystem.UnRegister<EventOnHideMarkBar>(OnEventOnHideMarkBar);
        HelloEventSystem.UnRegister<EventOnCloseMarkBar>(OnEventOnCloseMarkBar);

        HelloEventSystem.UnRegister<EventOnShowObjBar>(OnEventOnShowObjBar);
        HelloEventSystem.UnRegister<EventOnHideObjBar>(OnEventOnHideObjBar);
        HelloEventSystem.UnRegister<EventOnCloseObjBar>(OnEventOnCloseObjBar);

        HelloEventSystem.UnRegister<EventOnShowRecordBar>(OnEventOnShowRecordBar);
        HelloEventSystem.UnRegister<EventOnHideRecordBar>(OnEventOnHideRecordBar);

        HelloEventSystem.UnRegister<EventShowExercise>(OnEventShowExercise);
        HelloEventSystem.UnRegister<EventHideExercise>(OnEventHideExercise);

        HelloEventSystem.UnRegister<EventClickBtnRace>(OnEventClickBtnRace);
    }

    /// <summary>
    /// Opening the object bar switches to state 1 and passes it the display name that HelloUtils
    /// derives from the event's name.
    /// </summary>
    private void OnEventOnShowObjBar(EventOnShowObjBar e)
    {
        _State = 1;
        Show(_State);
        _ObjBarSrc.OnClickObject(HelloUtils.Ins.GetShowName(e.name));
    }

    private void OnEventOnHideObjBar(EventOnHideObjBar e)
    {
        _State = 0;
        Show(_State);
    }

    /// <summary>
    /// Unlike the hide event, closing also cancels the current object selection in HelloModel.
    /// </summary>
    private void OnEventOnCloseObjBar(EventOnCloseObjBar e)
    {
        _State = 0;
        Show(_State);
        // 取消选中
        HelloModel.Ins.CancelSelectCurObject();
    }

    // ------------------------- Mark ---------------------------
    private void OnEventOnShowMarkBar(EventOnShowMarkBar e)
    {
        _State = 2;
        Show(_State);

        _MarkBarSrc.OnShowMarkInfo(e.mark_info);
    }

    private void OnEventOnHideMarkBar(EventOnHideMarkBar e)
    {
        _State = 0;
        Show(_State);
    }

    private void OnEventOnCloseMarkBar(EventOnCloseMarkBar e)
    {
        _State = 0;
        Show(_State);
    }

    // ------------------------- Record ---------------------------
    private void OnEventOnShowRecordBar(EventOnShowRecordBar e)
    {
        // Requests are ignored while the page is hidden (alpha 0), for example after OnClose or
        // OnStashOut.
        if (_CanvasGroup.alpha == 0)
        {
            return;
        }

        _RecordBarSrc.Show();
        _RecordBarSrc.StartRecord();
    }

    private void OnEventOnHideRecordBar(EventOnHideRecordBar e)
    {
        if (_CanvasGroup.alpha == 0)
        {
            return;
        }

        _RecordBarSrc.StopRecord();
        _RecordBarSrc.Hide();
    }
    #endregion

    // ------------------------- Exercise ---------------------------
    private void OnEventShowExercise(EventShowExercise e)
    {
        _TestBarSrc.Show();
    }

    private void OnEventHideExercise(EventHideExercise e)
    {
        _TestBarSrc.Hide();
    }

    /// <summary>
    /// Reacts only to clicks in group PageNoItem, and not while a model is still loading.
    /// </summary>
    private void OnEventClickBtnRace(EventClickBtnRace e)
    {
        if (!e.group.Equals("PageNoItem"))
        {
            return;
        }

        if (HelloState.Ins.IsLoadingModel)
        {
            return;
        }

        // e.no is the index that GenPageNo gave the button through SetInfo.
        _CurModelPageNo = e.no;

        // These broadcasts also reach this class's own handlers, which return _State to 0, cancel
        // the object selection and show the main bar before the new page loads.
        HelloEventSystem.Broadcast<EventOnCloseObjBar>(new EventOnCloseObjBar { });
        HelloEventSystem.Broadcast<EventOnCloseMarkBar>(new EventOnCloseMarkBar { });

        // 设置翻页按钮状态
        SetLeftAndRight();
        // 加载模型页
        ShowModel();
    }

    /// <summary>
    /// Only states 0, 1 and 2 change anything. The page-number strip sits at y 283 in state 0 and
    /// is raised to y 431 when the object or mark bar is shown; its x and z are kept.
    /// </summary>
    private void Show(int state)
    {
        switch (state)
        {
            case 0: // 推荐视图
                _MainBarSrc.Show();
                _ObjBarSrc.Hide();
                _MarkBarSrc.Hide();

                _PageNoRT.anchoredPosition3D = new Vector3(_PageNoRT.anchoredPosition3D.x, 283, _PageNoRT.anchoredPosition3D.z);
                break;
            case 1: // 物体动画视图
                _MainBarSrc.Hide();
                _ObjBarSrc.Show();
                _MarkBarSrc.Hide();

                _PageNoRT.anchoredPosition3D = new Vector3(_PageNoRT.anchoredPosition3D.x, 431, _PageNoRT.anchoredPosition3D.z);
                break;
            case 2: // 标记视图
                _MainBarSrc.Hide();
                _ObjBarSrc.Hide();
                _MarkBarSrc.Show();

                _PageNoRT.anchoredPosition3D = new Vector3(_PageNoRT.anchoredPosition3D.x, 431, _PageNoRT.anchoredPosition3D.z);
                break;
        }
    }

    // 加载当前模型页
    public void ShowModel()
    {
        List<ModelPageInfo> pagelist = HelloState.Ins.CurModelInfo._ModelPagelist;
        // An out-of-range index, including any index when the list is empty, loads nothing and
        // leaves CurModelPageInfo as it was.
        if (_CurModelPageNo < 0 || _CurModelPageNo >= pagelist.Count)
        {
            return;
        }

        ModelPageInfo mpinfo = pagelist[_CurModelPageNo];
        // Stored in HelloState before the load call, so the loaders and other code can read the
        // page being shown.
        HelloState.Ins.CurModelPageInfo = mpinfo;

        // _BookType 1 takes the single-model loader; every other value, for example 0 or 2, takes
        // the multiple-model loader.
        if (mpinfo._BookType == 1)
        {
            Debug.Log("当前页类型 ： _BookType = " + mpinfo._BookType);
            HelloDirector.Ins.LoadModelPage_Single(mpinfo);
        }
        else
        {
            Debug.Log("当前页类型 ： _BookType = " + mpinfo._BookType);
            HelloDirector.Ins.LoadModelPage_Multiple(mpinfo);
        }
    }

    // 点翻页按钮
    public void OnClickLeft()
    {
        // Ignored during a model load or on the first page. Otherwise, for example from page 2, it
        // moves to 1, closes the bars, makes number button 1 the default, updates the arrows and
        // loads page 1.
        if (HelloState.Ins.IsLoadingModel)
        {
            return;
        }

        if (_CurModelPageNo <= 0)
        {
            return;
        }

        _CurModelPageNo--;

        HelloEventSystem.Broadcast<EventOnCloseObjBar>(new EventOnCloseObjBar { });
        HelloEventSystem.Broadcast<EventOnCloseMarkBar>(new EventOnCloseMarkBar { });
        HelloEventSystem.Broadcast<EventDefaultBtnRace>(new EventDefaultBtnRace { group = "PageNoItem", no = _CurModelPageNo });

        // 设置翻页按钮状态
        SetLeftAndRight();
        // 加载模型页
        ShowModel();
    }

    public void OnClickRight()
    {
        if (HelloState.Ins.IsLoadingModel)
        {
            return;
        }

        // The last valid index is _TotalModelPageNum - 1, so with 5 pages a click on page 4 stops
        // here.
        if (_CurModelPageNo >= _TotalModelPageNum - 1)
        {
            return;
        }

        _CurModelPageNo++;

        HelloEventSystem.Broadcast<EventOnCloseObjBar>(new EventOnCloseObjBar { });
        HelloEventSystem.Broadcast<EventOnCloseMarkBar>(new EventOnCloseMarkBar { });
        HelloEventSystem.Broadcast<EventDefaultBtnRace>(new EventDefaultBtnRace { group = "PageNoItem", no = _CurModelPageNo });

        // 设置翻页按钮状态
        SetLeftAndRight();
        // 加载模型页
        ShowModel();
    }

    // 设置左右翻页按钮的隐藏与现实
    private void SetLeftAndRight()
    {
        // With 3 pages, page 0 hides the left arrow and shows the right one, page 1 shows both,
        // and page 2 hides the right one. With no pages both arrows are hidden, since 0 >= -1.
        if (_CurModelPageNo <= 0)
        {
            _BtnLeft.SetActive(false);
        }
        else
        {
            _BtnLeft.SetActive(true);
        }

        if (_CurModelPageNo >= _TotalModelPageNum - 1)
        {
            _BtnRight.SetActive(false);
        }
        else
        {
            _BtnRight.SetActive(true);
        }
    }

    #region PageNo 生成
    private void GenPageNo()
    {
        // Returns existing number buttons to the HelloCache pool under key PageNoItem; the loop
        // stops before index 0, so the first child of _PageNoRoot is not pooled.
        for (int i = _PageNoRoot.childCount - 1; i > 0; i--)
        {
            var tr = _PageNoRoot.GetChild(i);
            HelloCache.Ins.PushCache("PageNoItem", tr.gameObject);
        }

        for (int i = 0; i < _TotalModelPageNum; i++)
        {
            // Reuses a pooled button when one is available, otherwise instantiates
            // _PageNoItemClone. Both paths set the same name, parent, scale and SetInfo, so button
            // i reports index i when clicked.
            var go = HelloCache.Ins.PopCache("PageNoItem");
            if (go == null)
            {
                go = GameObject.Instantiate(_PageNoItemClone);
                go.name = "PageNoItem";
                go.gameObject.SetActive(true);
                go.transform.SetParent(_PageNoRoot, false);
                go.transform.localScale = Vector3.one;

                var comp = go.GetComponent<HelloBtnRace>();
                if (comp)
                {
                    comp.SetInfo("PageNoItem", i);
                }
            }
            else
            {
                go.name = "PageNoItem";
                go.gameObject.SetActive(true);
                go.transform.SetParent(_PageNoRoot, false);
                go.transform.localScale = Vector3.one;

                var comp = go.GetComponent<HelloBtnRace>();
                if (comp)
                {
                    comp.SetInfo("PageNoItem", i);
                }
            }
        }
    }
    #endregion
}
