/*
 * Drives a four-tab bar: each button click highlights its tab through ShowPage and, if the tab
 * actually changed, asks HelloPage to close every page and show the matching one. _Page holds the
 * selected tab index and is the shared state that makes repeated clicks on the current tab do
 * nothing. Start attaches listeners to the buttons that Init looks up, so Init has to have run
 * first; OnDestroy detaches the same listeners and the EventShowPage handler. Opening fades the
 * bar in and selects the first tab. The resource and class tabs first check
 * HelloState.Ins.UserState and only broadcast a message when access is refused.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;


public class MainPage_UICtrl : HelloPageCtrl
{
    /// <summary>
    /// Index of the highlighted tab: 0 index, 1 resource, 2 class, 3 self page; -1 means none is
    /// selected.
    /// </summary>
    private int _Page;              // 当前页面

    private Button _IndexBtn;
    private Button _ResBtn;
    private Button _ClassBtn;
    private Button _HomeBtn;



    // 初始化
    public override void Init()
    {
        base.Init();

        _IndexBtn = _View["/MainPage/BG/IndexBtn"].GetComponent<Button>();
        _ResBtn = _View["/MainPage/BG/ResBtn"].GetComponent<Button>();
        _ClassBtn = _View["/MainPage/BG/ClassBtn"].GetComponent<Button>();
        _HomeBtn = _View["/MainPage/BG/HomeBtn"].GetComponent<Button>();

        // Starting at -1 means the first ShowPage call, with any of 0 to 3, counts as a change and
        // returns true.
        _Page = -1;
    }



    // Use this for initialization
    private void Start()
    {
        _IndexBtn.onClick.AddListener(OnClickIndexBtn);
        _ResBtn.onClick.AddListener(OnClickResBtn);
        _ClassBtn.onClick.AddListener(OnClickClassBtn);
        _HomeBtn.onClick.AddListener(OnClickHomeBtn);

        HelloEventSystem.Register<EventShowPage>(OnEventShowPage);
    }



    // On Destroy
    private void OnDestroy()
    {
        _IndexBtn.onClick.RemoveListener(OnClickIndexBtn);
        _ResBtn.onClick.RemoveListener(OnClickResBtn);
        _ClassBtn.onClick.RemoveListener(OnClickClassBtn);
        _HomeBtn.onClick.RemoveListener(OnClickHomeBtn);

        HelloEventSystem.UnRegister<EventShowPage>(OnEventShowPage);
    }



    // 打开
    public override void OnOpen()
    {
        base.OnOpen();

        _CanvasGroup.DOFade(1.0f, _ShowTime);
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        // Selects tab 0; if _Page is already 0 from an earlier open, ShowPage returns false and
        // IndexPage is not shown again.
        OnClickIndexBtn();
    }



    // 关闭
    public override void OnClose()
    {
        base.OnClose();

        // _Page is not reset here, so the selected tab survives a close and reopen.
        _CanvasGroup.DOFade(0.0f, _ShowTime);
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }



    // 点击 IndexBtn
    private async void OnClickIndexBtn()
    {
        // Page switching depends on ShowPage, so clicking the tab that is already selected neither
        // re-highlights nor reloads IndexPage.
        if (ShowPage(0) == true)
        {
            await HelloPage.Ins.CloseAllAndShow("IndexPage", PageOpenAndCloseType.Normal, PageOpenAndCloseType.Normal);
        }
    }



    // 点击 ResBtn
    private async void OnClickResBtn()
    {
        // 离线状态
        if (HelloState.Ins.UserState < 0)
        {
            // A negative UserState blocks this tab; returning before ShowPage keeps _Page and the
            // highlighted tab unchanged.
            HelloEventSystem.Broadcast<EventShowMessage>(new EventShowMessage
            {
                type = HMessageType.INFO,
                title = "提示!",
                message = "离线状态",
            });
            return;
        }


        if (ShowPage(1) == true)
        {
            await HelloPage.Ins.CloseAllAndShow("ResourcePage", PageOpenAndCloseType.Normal, PageOpenAndCloseType.Normal);
        }
    }



    // 点击 ClassBtn
    private async void OnClickClassBtn()
    {
        // 离线或已到期
        if (HelloState.Ins.UserState != 1)
        {
            // Stricter than the resource tab: only UserState exactly 1 passes, so for example
            // UserState 0 opens the resource page but is refused here.
            HelloEventSystem.Broadcast<EventShowMessage>(new EventShowMessage
            {
                type = HMessageType.INFO,
                title = "提示!",
                message = "离线或已到期",
            });
            return;
        }
       


        if (ShowPage(2) == true)
        {
            await HelloPage.Ins.CloseAllAndShow("ClassPage", PageOpenAndCloseType.Normal, PageOpenAndCloseType.Normal);
        }
    }



    // 点击 HomeBtn
    private async void OnClickHomeBtn()
    {
        if (ShowPage(3) == true)
        {
            await HelloPage.Ins.CloseAllAndShow("SelfPage", PageOpenAndCloseType.Normal, PageOpenAndCloseType.Normal);
        }
    }



    // 接受事件 - 显示页面
    private void OnEventShowPage(EventShowPage e)
    {
        // Only moves the highlight to tab 0 and updates _Page; CloseAllAndShow is not called, so
        // the page on screen is not changed here.
        ShowPage(0);
    }



    // 显示页面
    public bool ShowPage(int index)
    {
        // 检查
        if (_Page == index)
        {
            // Same tab as before: nothing to redraw, and false tells the click handlers to skip
            // reopening the page.
            return false;
        }

        // 记录
        _Page = index;


        // 表示
        switch (index)
        {
            // Each case activates the On child and deactivates the Off child of the chosen button,
            // and does the reverse for the other three; an index outside 0 to 3 matches no case,
            // yet is still stored in _Page and returns true.
            case 0: {
                    _View["/MainPage/BG/IndexBtn/Off"].gameObject.SetActive(false);
                    _View["/MainPage/BG/IndexBtn/On"].gameObject.SetActive(true);

                    _View["/MainPage/BG/ResBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/ResBtn/On"].gameObject.SetActive(false);

                    _View["/MainPage/BG/ClassBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/ClassBtn/On"].gameObject.SetActive(false);

                    _View["/MainPage/BG/HomeBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/HomeBtn/On"].gameObject.SetActive(false);
                }
                break;

            case 1: {
                    _View["/MainPage/BG/IndexBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/IndexBtn/On"].gameObject.SetActive(false);

                    _View["/MainPage/BG/ResBtn/Off"].gameObject.SetActive(false);
                    _View["/MainPage/BG/ResBtn/On"].gameObject.SetActive(true);

                    _View["/MainPage/BG/ClassBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/ClassBtn/On"].gameObject.SetActive(false);

                    _View["/MainPage/BG/HomeBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/HomeBtn/On"].gameObject.SetActive(false);
                }
                break;

            case 2: {
                    _View["/MainPage/BG/IndexBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/IndexBtn/On"].gameObject.SetActive(false);

                    _View["/MainPage/BG/ResBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/ResBtn/On"].gameObject.SetActive(false);

                    _View["/MainPage/BG/ClassBtn/Off"].gameObject.SetActive(false);
                    _View["/MainPage/BG/ClassBtn/On"].gameObject.SetActive(true);

                    _View["/MainPage/BG/HomeBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/HomeBtn/On"].gameObject.SetActive(false);
                }
                break;

            case 3: {
                    _View["/MainPage/BG/IndexBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/IndexBtn/On"].gameObject.SetActive(false);

                    _View["/MainPage/BG/ResBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/ResBtn/On"].gameObject.SetActive(false);

                    _View["/MainPage/BG/ClassBtn/Off"].gameObject.SetActive(true);
                    _View["/MainPage/BG/ClassBtn/On"].gameObject.SetActive(false);

                    _View["/MainPage/BG/HomeBtn/Off"].gameObject.SetActive(false);
                    _View["/MainPage/BG/HomeBtn/On"].gameObject.SetActive(true);
                }
                break;
        }

        return true;
    }
}
