/*
 * Lists help topics as buttons that each open the detail page. Every topic handler stores a topic
 * key in HelloState.HelpPageKey and then asks HelloPage to show "HelpDetailPage" with a right-hand
 * transition; that page reads the key to pick its HelpConfigData record, so the key is how the two
 * pages talk. Init resolves the buttons by view path, Start subscribes their handlers and
 * OnDestroy removes the same ones. Slide-in and slide-out move the page across one screen width
 * over one second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HelpPage_UICtrl : HelloPageCtrl
{
    private Button _Back;
    private Button _SetUpBtn;
    private Button _RegistLoginBtn;
    private Button _GetStartBtn;
    private Button _BuyBtn;
    private Button _AuthorBtn;
    private Button _JoinClassBtn;
    private Button _TaskBtn;
    private Button _ModPwd;
    private Button _ModTel;

    /// <summary>
    /// Paths are relative to _View; renaming a node in the hierarchy means changing the matching
    /// string here.
    /// </summary>
    public override void Init()
    {
        base.Init();
        _Back = _View["/HelpPage/Back"].GetComponent<Button>();
        _SetUpBtn = _View["/HelpPage/ScrollView/Viewport/Content/SetUpBtn"].GetComponent<Button>();
        _RegistLoginBtn = _View["/HelpPage/ScrollView/Viewport/Content/RegistLoginBtn"].GetComponent<Button>();
        _GetStartBtn = _View["/HelpPage/ScrollView/Viewport/Content/GetStartBtn"].GetComponent<Button>();
        _BuyBtn = _View["/HelpPage/ScrollView/Viewport/Content/BuyBtn"].GetComponent<Button>();
        _AuthorBtn = _View["/HelpPage/ScrollView/Viewport/Content/AuthorBtn"].GetComponent<Button>();
        _JoinClassBtn = _View["/HelpPage/ScrollView/Viewport/Content/JoinClassBtn"].GetComponent<Button>();
        _TaskBtn = _View["/HelpPage/ScrollView/Viewport/Content/TaskBtn"].GetComponent<Button>();
        _ModPwd = _View["/HelpPage/ScrollView/Viewport/Content/ModPwd"].GetComponent<Button>();
        _ModTel = _View["/HelpPage/ScrollView/Viewport/Content/ModTel"].GetComponent<Button>();
    }

    /// <summary>
    /// Each AddListener here has a matching RemoveListener in OnDestroy; a button added to one list
    /// needs the other too.
    /// </summary>
    void Start()
    {
        _Back.onClick.AddListener(OnClickBack);
        _SetUpBtn.onClick.AddListener(OnClickSetUpBtn);
        _RegistLoginBtn.onClick.AddListener(OnClickRegistLoginBtn);
        _GetStartBtn.onClick.AddListener(OnClickGetStartBtn);
        _BuyBtn.onClick.AddListener(OnClickBuyBtn);
        _AuthorBtn.onClick.AddListener(OnClickAuthorBtn);
        _JoinClassBtn.onClick.AddListener(OnClickJoinClassBtn);
        _TaskBtn.onClick.AddListener(OnClickTaskBtn);
        _ModPwd.onClick.AddListener(OnClickModPwd);
        _ModTel.onClick.AddListener(OnClickModTel);
    }

    void OnDestroy()
    {
        _Back.onClick.RemoveListener(OnClickBack);
        _SetUpBtn.onClick.RemoveListener(OnClickSetUpBtn);
        _RegistLoginBtn.onClick.RemoveListener(OnClickRegistLoginBtn);
        _GetStartBtn.onClick.RemoveListener(OnClickGetStartBtn);
        _BuyBtn.onClick.RemoveListener(OnClickBuyBtn);
        _AuthorBtn.onClick.RemoveListener(OnClickAuthorBtn);
        _JoinClassBtn.onClick.RemoveListener(OnClickJoinClassBtn);
        _TaskBtn.onClick.RemoveListener(OnClickTaskBtn);
        _ModPwd.onClick.RemoveListener(OnClickModPwd);
        _ModTel.onClick.RemoveListener(OnClickModTel);
    }

    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();
        // Uses a fixed 1 second rather than _ShowTime; the CanvasGroup becomes visible and
        // clickable at once, while the tween is still running.
        _Self.anchoredPosition = new Vector2(_ScreenWidth, 0);
        _Self.DOAnchorPosX(0, 1f);
        _CanvasGroup.alpha = 1f;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();
        _Self.anchoredPosition = new Vector2(0, 0);
        // The CanvasGroup stays visible during the slide and is hidden only in onComplete, so the
        // page remains clickable until it is off screen.
        _Self.DOAnchorPosX(_ScreenWidth, 1f).onComplete = () =>
        {
            _CanvasGroup.alpha = 0f;
            _CanvasGroup.interactable = false;
            _CanvasGroup.blocksRaycasts = false;
        };
    }

    private void OnClickBack()
    {
        // Closes the secondary page with no transition type, unlike the Right transition used to
        // open the detail page.
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }

    /// <summary>
    /// The key is set before Show so it is already in place when the detail page loads; the string
    /// must match a HelpConfigData record key exactly.
    /// </summary>
    private async void OnClickSetUpBtn()
    {
        HelloTUnitySingleton<HelloState>.Ins.HelpPageKey = "SetUp";
        // As an async void handler it returns to the click event at the await, and nothing awaits
        // its completion.
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpDetailPage", PageOpenAndCloseType.Right);
    }

    private async void OnClickRegistLoginBtn()
    {
        HelloTUnitySingleton<HelloState>.Ins.HelpPageKey = "RegistLogin";
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpDetailPage", PageOpenAndCloseType.Right);
    }

    private async void OnClickGetStartBtn()
    {
        HelloTUnitySingleton<HelloState>.Ins.HelpPageKey = "GetStart";
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpDetailPage", PageOpenAndCloseType.Right);
    }

    private async void OnClickBuyBtn()
    {
        HelloTUnitySingleton<HelloState>.Ins.HelpPageKey = "Bug";
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpDetailPage", PageOpenAndCloseType.Right);
    }

    private async void OnClickAuthorBtn()
    {
        HelloTUnitySingleton<HelloState>.Ins.HelpPageKey = "Author";
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpDetailPage", PageOpenAndCloseType.Right);
    }

    private async void OnClickJoinClassBtn()
    {
        HelloTUnitySingleton<HelloState>.Ins.HelpPageKey = "JoinClass";
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpDetailPage", PageOpenAndCloseType.Right);
    }

    private async void OnClickTaskBtn()
    {
        HelloTUnitySingleton<HelloState>.Ins.HelpPageKey = "TaskBtn";
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpDetailPage", PageOpenAndCloseType.Right);
    }

    private async void OnClickModPwd()
    {
        HelloTUnitySingleton<HelloState>.Ins.HelpPageKey = "ModPwd";
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpDetailPage", PageOpenAndCloseType.Right);
    }

    private async void OnClickModTel()
    {
        HelloTUnitySingleton<HelloState>.Ins.HelpPageKey = "ModTel";
        // Last of the nine topic handlers, which differ only in the key they store.
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpDetailPage", PageOpenAndCloseType.Right);
    }
}
