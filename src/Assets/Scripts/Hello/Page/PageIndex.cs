/*
 * Drives the home page's slide-out side menu and its menu buttons. OnClickLeft slides the _Right
 * panel from x 216 to 0 and shows the _BG mask. Clicking the mask, or any EventHidePageIndex
 * broadcast, reverses both. The menu handlers therefore close the panel by broadcasting that event
 * before opening a secondary page through HelloPage. The open, close and stash overrides toggle
 * the inherited canvas group's visibility and input, and the stash pair slides the whole page by
 * _ScreenWidth over _ShowTime.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Hello;

public class PageIndex : HelloPageBase
{
    private Button _BG;

    private Button _Left;

    private RectTransform _Right;

    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1f;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        _BG.gameObject.SetActive(false);
        // Reset the panel to its closed position (x 216) so the page always opens with the menu
        // hidden, whatever state it was left in.
        _Right.anchoredPosition = new Vector2(216, 0);
    }

    public override void OnClose()
    {
        _CanvasGroup.alpha = 0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    public override void OnStashOut()
    {
        // Input and visibility drop at once, before the page slides one screen width to the left.
        _CanvasGroup.alpha = 0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _Self.anchoredPosition = new Vector2(0, 0);
        _Self.DOAnchorPosX(-_ScreenWidth, _ShowTime).onComplete = () => { };
    }

    public override void OnStashIn()
    {
        // Start one screen width to the left and slide back to 0; input returns only when the
        // tween completes, so taps during the slide are ignored.
        _Self.anchoredPosition = new Vector2(-_ScreenWidth, 0);
        _Self.DOAnchorPosX(0, _ShowTime).onComplete = () =>
        {
            _CanvasGroup.alpha = 1f;
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
    }

    private void Awake()
    {
        Init();

        HelloPage.Load(gameObject.name, this);

        _BG = _View["/PageIndex/BG"].GetComponent<Button>();
        _BG.gameObject.SetActive(false);

        _Left = _View["/PageIndex/Left"].GetComponent<Button>();
        _Right = _View["/PageIndex/Right"] as RectTransform;

        _BG.onClick.AddListener(OnClickBG);
        _Left.onClick.AddListener(OnClickLeft);

        // This page listens to the same event its own menu handlers broadcast, so any sender can
        // close the side panel; OnDestroy removes the registration to match.
        HelloEventSystem.Register<EventHidePageIndex>(OnEventHidePageIndex);
    }

    private void OnDestroy()
    {
        _BG.onClick.RemoveListener(OnClickBG);
        _Left.onClick.RemoveListener(OnClickLeft);

        HelloEventSystem.UnRegister<EventHidePageIndex>(OnEventHidePageIndex);
    }

    private void OnEventHidePageIndex(EventHidePageIndex e)
    {
        _BG.gameObject.SetActive(false);
        // Same closing motion as OnClickBG: the mask hides and the panel returns to x 216 in 0.1
        // s.
        _Right.DOAnchorPos(new Vector2(216, 0), 0.1f);
    }

    // 点击背景遮罩
    public void OnClickBG()
    {
        Debug.Log("OnClickBG()");

        _BG.gameObject.SetActive(false);
        _Right.DOAnchorPos(new Vector2(216, 0), 0.1f);
    }

    // 显示父容器
    public void OnClickLeft()
    {
        Debug.Log("OnClickLeft()");

        _BG.gameObject.SetActive(true);
        _Right.DOAnchorPos(new Vector2(0, 0), 0.1f);
    }

    public void OnClickHome()
    {
        Debug.Log("OnClickHome()");
    }

    public void OnClickClass()
    {
        Debug.Log("OnClickClass()");

        // PageLaunch sets UserState to 0 after an online login and to -1 after an offline one, so
        // an offline session lands in the warning branch.
        if(HelloTSingleton<HelloState>.Ins.UserState == 0)
        {
            // The model is cleared and listeners are told to clear and disable before the panel
            // closes and PageMyClass opens.
            HelloTUnitySingleton<HelloDirector>.Ins.ClearModel();

            HelloEventSystem.Broadcast<EventClearDZAndMark>(new EventClearDZAndMark());
            HelloEventSystem.Broadcast<EventDisableBtns>(new EventDisableBtns());
            HelloEventSystem.Broadcast<EventHidePageIndex>(new EventHidePageIndex());
            HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageMyClass", PageOpenAndCloseType.Normal);
        }
        else
        {
            HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning()
            {
                _Title = "提示",
                _Tips = "离线登录不可用！"
            });
        }
    }

    public void OnClickSelf()
    {
        Debug.Log("OnClickSelf()");

        // The broadcast reaches this page's own OnEventHidePageIndex, which closes the panel
        // before PageSelf opens.
        HelloEventSystem.Broadcast<EventHidePageIndex>(new EventHidePageIndex());
        HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageSelf", PageOpenAndCloseType.Normal);
    }

    public void OnClickHelp()
    {
        Debug.Log("OnClickHelp()");

        HelloEventSystem.Broadcast<EventHidePageIndex>(new EventHidePageIndex());
        HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageHelp", PageOpenAndCloseType.Normal);
    }
}
