/*
 * Shows the details of the book held in HelloState.CurBook and lets the user buy it or open its
 * chapters. Each slide-in, from the left or the right, first picks which bottom button to show
 * from the book's flag. It then fills the banner, text fields and detail image from CurBook, so
 * CurBook must be set before the page is shown. A pay-finished event switches the page to the use
 * button. Back, buy and use each close this page and open ResourcePage, OrderPage or ChapterPage
 * through the HelloPage singleton, with matching slide directions.
 */
using DG.Tweening;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 课程详情界面
/// </summary>
public class ResourceDetailPage_UICtrl : HelloPageCtrl
{
    private Button _Back;

    private RectTransform _Banner;
    /// <summary>
    /// This controller is added to the banner object at runtime and initialised once in Init;
    /// LoadBookInfo asks it to reload its image on every showing.
    /// </summary>
    private Banner_Ctrl _BannerCtrl;
    private TextMeshProUGUI _Publish;
    private TextMeshProUGUI _Author;
    private TextMeshProUGUI _BookName;
    private TextMeshProUGUI _Price;
    private TextMeshProUGUI _BuyersNumber;

    private Image _DetailImage;

    private Button _BuyNow;
    private Button _UseNow;
    
    /// <summary>
    /// 初始化界面引用
    /// </summary>
    public override void Init()
	{
        base.Init();

        _Back = _View["/ResourceDetailPage/Top/Back"].GetComponent<Button>();

        _Banner = _View["/ResourceDetailPage/Content/Viewport/Content/Banner"] as RectTransform;
        _BannerCtrl = _Banner.gameObject.AddComponent<Banner_Ctrl>();
        _BannerCtrl.Init();

        _Publish = _View["/ResourceDetailPage/Content/Viewport/Content/Banner/Info1/Left"].GetComponent<TextMeshProUGUI>();
        _Author = _View["/ResourceDetailPage/Content/Viewport/Content/Banner/Info1/Right"].GetComponent<TextMeshProUGUI>();
        _BookName = _View["/ResourceDetailPage/Content/Viewport/Content/Info2/BookName"].GetComponent<TextMeshProUGUI>();
        _Price = _View["/ResourceDetailPage/Content/Viewport/Content/Info3/PriceRoot/Price"].GetComponent<TextMeshProUGUI>();
        _BuyersNumber = _View["/ResourceDetailPage/Content/Viewport/Content/Info3/BuyersRoot/Number"].GetComponent<TextMeshProUGUI>();

        _DetailImage = _View["/ResourceDetailPage/Content/Viewport/Content/Detail"].GetComponent<Image>();

        _BuyNow = _View["/ResourceDetailPage/Bottom/BuyBtn"].GetComponent<Button>();
        // Both action buttons start hidden; SetPageUI shows exactly one of them when the page
        // slides in.
        _BuyNow.gameObject.SetActive(false);
        _UseNow = _View["/ResourceDetailPage/Bottom/UseBtn"].GetComponent<Button>();
        _UseNow.gameObject.SetActive(false);
    }

    /// <summary>
	/// 加载
	/// </summary>
	void Start()
	{
        //  点击退出按钮
        _Back.onClick.AddListener(OnClickBack);

        //  点击购买按钮
        _BuyNow.onClick.AddListener(OnClickBuy);

        //  点击使用按钮
        _UseNow.onClick.AddListener(OnClickUse);

        // The listener stays registered for the page's lifetime, so a payment that finishes while
        // this page exists flips it to the use button without reloading the book.
        HelloEventSystem.Register<EventOnPayFinish>(OnEventOnPayFinish);
    }

    /// <summary>
    /// 销毁
    /// </summary>
    void OnDestroy()
    {
        //  点击退出按钮
        _Back.onClick.RemoveListener(OnClickBack);

        //  点击购买按钮
        _BuyNow.onClick.RemoveListener(OnClickBuy);

        //  点击使用按钮
        _UseNow.onClick.RemoveListener(OnClickUse);

        HelloEventSystem.UnRegister<EventOnPayFinish>(OnEventOnPayFinish);
    }

    /// <summary>
    /// 界面打开时在此处理逻辑
    /// </summary>
    public override void OnLeftShiftIn()
    {
        base.OnLeftShiftIn();

        _Self.anchoredPosition = new Vector2(-750f, 0);
        _Self.DOAnchorPosX(0, _ShowTime);
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        SetPageUI();
        // 加载数据
        LoadBookInfo();
    }

    /// <summary>
    /// 界面关闭前的数据处理
    /// </summary>
    public override void OnLeftShiftOut()
    {
        base.OnLeftShiftOut();

        _Self.anchoredPosition = new Vector2(0, 0);
        // The page is hidden and made non-interactive only once the slide finishes, so it stays
        // visible while it moves off-screen.
        _Self.DOAnchorPosX(-750f, _ShowTime).onComplete = () =>
        {
            _CanvasGroup.alpha = 0;
            _CanvasGroup.interactable = false;
            _CanvasGroup.blocksRaycasts = false;
        };
    }
    /// <summary>
    /// 界面打开时在此处理逻辑
    /// </summary>
    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();

        // The page slides in from the right edge, one screen width away, instead of from x = -750
        // as the left entry does.
        _Self.anchoredPosition = new Vector2(_ScreenWidth, 0);
        _Self.DOAnchorPosX(0, _ShowTime);
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        SetPageUI();
        // 加载数据
        LoadBookInfo();
    }

    /// <summary>
    /// 界面关闭前的数据处理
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

    async void OnClickBack()
    {
        // CurBookID is cleared before the list page opens, while CurBook itself is left as it is.
        HelloTUnitySingleton<HelloState>.Ins.CurBookID = "";

        await HelloTUnitySingleton<HelloPage>.Ins.CloseAndShow("ResourcePage", PageOpenAndCloseType.Right, PageOpenAndCloseType.Left);
    }

    async void OnClickBuy()
    {
        await HelloTUnitySingleton<HelloPage>.Ins.CloseAndShow("OrderPage", PageOpenAndCloseType.Left, PageOpenAndCloseType.Right);
    }

    async void OnClickUse()
    {
        await HelloTUnitySingleton<HelloPage>.Ins.CloseAndShow("ChapterPage", PageOpenAndCloseType.Left, PageOpenAndCloseType.Right);
    }

    /// <summary>
    /// Every field is filled from CurBook. The detail image loads asynchronously after the text is
    /// set, so the text can appear before the image.
    /// </summary>
    void LoadBookInfo()
    {
        _BannerCtrl.LoadBannerImage();

        _Publish.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.publish;
        _Author.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.author;
        _BookName.text = "        " + HelloTUnitySingleton<HelloState>.Ins.CurBook.name;
        _Price.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.price.ToString();
        _BuyersNumber.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.buyers.ToString();

        LoadDetailImage();
    }

    async void LoadDetailImage()
    {
        // The detail image name is derived by replacing the last four characters of the icon path
        // with 0.jpg, so /books/a12.png becomes /books/a120.jpg. An icon shorter than four
        // characters makes Substring throw.
        string intro = HelloTUnitySingleton<HelloState>.Ins.CurBook.icon.Substring(0, HelloTUnitySingleton<HelloState>.Ins.CurBook.icon.Length - 4) + "0.jpg";

        // A negative UserState loads the image only from the persistent data folder. Otherwise the
        // image is requested from UserInfo.ip joined with the same relative name, and the local
        // path is passed along.
        if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
        {
            string path = Application.persistentDataPath + intro;

            Texture2D t = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2DLocal(path);
            // A Texture2D converts to false when it is null or destroyed, so a failed load clears
            // the sprite rather than leaving the previous book's image.
            if (t)
            {
                _DetailImage.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                _DetailImage.sprite = null;
            }
        }
        else
        {
            string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + intro;
            string path = Application.persistentDataPath + intro;

            Texture2D t = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2D(url, path);
            if (t)
            {
                _DetailImage.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                _DetailImage.sprite = null;
            }
        }
    }

    void ShowBuyBtn()
    {
        _BuyNow.gameObject.SetActive(true);
        _UseNow.gameObject.SetActive(false);
    }

    void ShowUseBtn()
    {
        _BuyNow.gameObject.SetActive(false);
        _UseNow.gameObject.SetActive(true);
    }

    void SetPageUI()
    {
        // A flag of 0 shows the buy button; any other value shows the use button.
        if (HelloTUnitySingleton<HelloState>.Ins.CurBook.flag == 0)
        {
            ShowBuyBtn();
        }
        else
        {
            ShowUseBtn();
        }
    }

    void OnEventOnPayFinish(EventOnPayFinish e)
    {
        ShowUseBtn();
    }
}
