/*
 * Runs the order page for the current book. When the page slides in, it fills in the book details
 * from shared state, clears any order number it holds and requests a new order over the websocket
 * (message 60000). The reply stores the order number, which the pay button needs. The pay button
 * sends 60004 or 60001, depending on which of the two payment toggles is selected, and those
 * replies pass their data payload to native payment calls. Start adds the button and message
 * listeners and OnDestroy removes them, so the two lists must stay paired.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using RenderHeads.Media.AVProVideo;
using UnityEngine.SceneManagement;
using UnityEngine.UI.ProceduralImage;
using System;
using LitJson;

public class OrderPage_UICtrl : HelloPageCtrl
{
    // <>>>>>>>>>> Top
    private Button _Back; 
    // <>>>>>>>>>> BookInfo
    private ProceduralImage _Icon;
    private TextMeshProUGUI _BookName;
    private TextMeshProUGUI _Version;
    private TextMeshProUGUI _Publish;
    private TextMeshProUGUI _Author;
    private TextMeshProUGUI _Price;

    // <>>>>>>>>>> OrderInfo
    private TextMeshProUGUI _OrderDate;
    private TextMeshProUGUI _OrderNo;

    // <>>>>>>>>>> Bottom
    private TextMeshProUGUI _OrderPrice;
    /// <summary>
    /// Selected payment option: 0 is the WE toggle and 1 is the ZHI toggle. OnClickPayBtn sends
    /// 60004 for 0 and 60001 for any other value.
    /// </summary>
    private int _PayState;

    private Button _WEBtn;
    private GameObject _WE_0;
    private GameObject _WE_1;

    private Button _ZHIBtn;
    private GameObject _ZHI_0;
    private GameObject _ZHI_1;

    /// <summary>
    /// Order number from the latest 60000 reply. It stays empty until that reply arrives, and
    /// OnClickPayBtn treats empty as having no order.
    /// </summary>
    private string _OrderNoStr;

    private Button _PayBtn;

    public override void Init()
    {
        base.Init();

        // <>>>>>>>>>> Top
        _Back = _View["/OrderPage/Top/Back"].GetComponent<Button>();
        // <>>>>>>>>>> BookInfo
        _Icon = _View["/OrderPage/BookInfo/Icon"].GetComponent<ProceduralImage>();
        _BookName = _View["/OrderPage/BookInfo/BookName"].GetComponent<TextMeshProUGUI>();
        _Version = _View["/OrderPage/BookInfo/Version"].GetComponent<TextMeshProUGUI>();
        _Publish = _View["/OrderPage/BookInfo/Publish"].GetComponent<TextMeshProUGUI>();
        _Author = _View["/OrderPage/BookInfo/Author"].GetComponent<TextMeshProUGUI>();
        _Price = _View["/OrderPage/BookInfo/PriceRoot/Price"].GetComponent<TextMeshProUGUI>();

        // <>>>>>>>>>> OrderInfo
        _OrderDate = _View["/OrderPage/OrderInfo/BG/DateInfo/Date"].GetComponent<TextMeshProUGUI>();
        _OrderNo = _View["/OrderPage/OrderInfo/BG/NoInfo/No"].GetComponent<TextMeshProUGUI>();

        // <>>>>>>>>>> Bottom
        _OrderPrice = _View["/OrderPage/Bottom/PriceRoot/Price"].GetComponent<TextMeshProUGUI>();
        // Starts on the WE option, matching the check marks set just below. OnRightShiftIn leaves
        // this value unchanged, so a choice made on one visit carries over to the next.
        _PayState = 0;

        // Each option has an UnCheck child and a Check child, and only one of the pair is active.
        // The two click handlers keep the WE and ZHI options in opposite states.
        _WEBtn = _View["/OrderPage/Bottom/BG/WEBuyBtn"].GetComponent<Button>();
        _WE_0 = _View["/OrderPage/Bottom/BG/WEBuyBtn/UnCheck"].gameObject;
        _WE_0.SetActive(false);
        _WE_1 = _View["/OrderPage/Bottom/BG/WEBuyBtn/Check"].gameObject;
        _WE_1.SetActive(true);

        _ZHIBtn = _View["/OrderPage/Bottom/BG/ZHIBuyBtn"].GetComponent<Button>();
        _ZHI_0 = _View["/OrderPage/Bottom/BG/ZHIBuyBtn/UnCheck"].gameObject;
        _ZHI_0.SetActive(true);
        _ZHI_1 = _View["/OrderPage/Bottom/BG/ZHIBuyBtn/Check"].gameObject;
        _ZHI_1.SetActive(false);

        _PayBtn = _View["/OrderPage/Bottom/PayBtn"].GetComponent<Button>();

    }

    void Start()
    {
        // <>>>>>>>>>> Top
        _Back.onClick.AddListener(OnClickBack);

        // <>>>>>>>>>> Bottom
        _WEBtn.onClick.AddListener(OnClickWEBtn);
        _ZHIBtn.onClick.AddListener(OnClickZHIBtn);
        _PayBtn.onClick.AddListener(OnClickPayBtn);

        // <>>>>>>>>>> 6000
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(60000, OnMsg60000);
        // Replies are routed by message id. 60000 creates the order, 60004 and 60001 return
        // payment data for the two options, and 60003 is handled only to report a failed server
        // callback. Each AddMsgListener needs a matching DelMsgListener in OnDestroy.
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(60001, OnMsg60001);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(60004, OnMsg60004);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(60003, OnMsg60003);
    }

    private void OnDestroy()
    {
        // <>>>>>>>>>> Top
        _Back.onClick.RemoveListener(OnClickBack);

        // <>>>>>>>>>> Bottom
        _WEBtn.onClick.RemoveListener(OnClickWEBtn);
        _ZHIBtn.onClick.RemoveListener(OnClickZHIBtn);
        _PayBtn.onClick.RemoveListener(OnClickPayBtn);

        // <>>>>>>>>>> 6000
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(60000, OnMsg60000);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(60001, OnMsg60001);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(60004, OnMsg60004);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(60003, OnMsg60003);
    }

    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();

        // The page starts one screen width to the right and slides to x = 0 over one second. The
        // canvas group is enabled at once, so the page is usable during the slide.
        _Self.anchoredPosition = new Vector2(_ScreenWidth, 0);
        _Self.DOAnchorPosX(0, 1.0f, false);
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        LoadBookInfo();
        // Clearing the order number before requesting a new one stops the pay button from sending
        // an earlier order while the 60000 reply is pending.
        _OrderNoStr = "";
        HelloTUnitySingleton<HelloMessage>.Ins.SendMsg60000();
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();

        _Self.anchoredPosition = new Vector2(0, 0);
        // The canvas group is disabled only when the slide-out tween completes, so the page stays
        // visible and clickable while it moves away.
        _Self.DOAnchorPosX(_ScreenWidth, 1.0f, false).onComplete = () =>
        {
            _CanvasGroup.alpha = 0;
            _CanvasGroup.interactable = false;
            _CanvasGroup.blocksRaycasts = false;
        };
    }

    private async void OnClickBack()
    {
        // Closes this page and shows the resource detail page. The two PageOpenAndCloseType values
        // choose the slide directions.
        await HelloTUnitySingleton<HelloPage>.Ins.CloseAndShow("ResourceDetailPage", PageOpenAndCloseType.Right, PageOpenAndCloseType.Left);
    }

    private void OnClickWEBtn()
    {
        _PayState = 0;

        _WE_0.SetActive(false);
        _WE_1.SetActive(true);
        _ZHI_0.SetActive(true);
        _ZHI_1.SetActive(false);

    }

    private void OnClickZHIBtn()
    {
        _PayState = 1;

        _WE_0.SetActive(true);
        _WE_1.SetActive(false);
        _ZHI_0.SetActive(false);
        _ZHI_1.SetActive(true);
    }

    private void OnClickPayBtn()
    {
        // An empty value means no 60000 reply has set an order number yet, so the user gets an
        // error message and nothing is sent.
        if (_OrderNoStr.Equals(""))
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "没有订单号" });
            return;
        }

        // Both requests carry the order number, and their replies arrive in OnMsg60004 and
        // OnMsg60001.
        if (_PayState == 0)
        {
            HelloTUnitySingleton<HelloMessage>.Ins.SendMsg60004(_OrderNoStr);
        }
        else
        {
            HelloTUnitySingleton<HelloMessage>.Ins.SendMsg60001(_OrderNoStr);
        }
    }


    #region <><><><><><><><><><><><> 加载书本基本信息 <><><><><><><><><><><><>

    // 加载书本基本信息
    private void LoadBookInfo()
    {
        // LoadBookIcon is async and is not awaited. The text fields below are set at once, and the
        // icon appears when its texture finishes loading.
        LoadBookIcon();

        _BookName.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.name;
        _Version.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.version;
        _Publish.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.publish;
        _Author.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.author;

        // The same price is shown both in the book details and in the bottom total.
        _Price.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.price.ToString();

        _OrderPrice.text = HelloTUnitySingleton<HelloState>.Ins.CurBook.price.ToString();
    }

    // 加载书籍图标-是否登录
    private async void LoadBookIcon()
    {
        string _ImagePath = HelloTUnitySingleton<HelloState>.Ins.CurBook.icon;

        // A negative UserState reads the icon only from local storage, at persistentDataPath plus
        // the icon path. Otherwise the URL is built from the user's server address plus the same
        // path, and the local file path is passed alongside it.
        if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
        {
            string _FilePath = Application.persistentDataPath + _ImagePath;
            Texture2D _Texture2D = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2DLocal(_FilePath);

            // If no texture is returned, the sprite is cleared instead of keeping the previous
            // book's icon. A loaded texture becomes a sprite that covers the whole texture, with a
            // centred pivot.
            if (_Texture2D)
            {
                _Icon.sprite = Sprite.Create(_Texture2D, new Rect(0f, 0f, _Texture2D.width, _Texture2D.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                _Icon.sprite = null;
            }
        }
        else
        {
            string _RemoteUrl = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + _ImagePath;
            string _FilePath = Application.persistentDataPath + _ImagePath;
            Texture2D _Texture2D = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2D(_RemoteUrl, _FilePath); ;

            if (_Texture2D)
            {
                _Icon.sprite = Sprite.Create(_Texture2D, new Rect(0f, 0f, _Texture2D.width, _Texture2D.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                _Icon.sprite = null;
            }
        }
    }
    #endregion


    #region <><><><><><><><><><><><> 6000 处理 <><><><><><><><><><><><>

    // 创建订单请求
    private void OnMsg60000(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg60000");

        // A nonzero resp_code or a missing datas object stops here with an error message. This
        // leaves _OrderNoStr empty, so payment stays blocked.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "创建订单失败" });
            return;
        }
        if (json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "创建订单错误" });
            return;
        }

        _OrderDate.text = json["datas"]["createTime"].ToString();

        _OrderNoStr = json["datas"]["orderId"].ToString();
        _OrderNo.text = _OrderNoStr;

    }

    // 支付宝支付请求
    private void OnMsg60001(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg60001");

        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "支付宝支付失败" });
            return;
        }

        // This handler passes datas to CallNativePay as its ToString text. OnMsg60004 instead
        // serializes datas to JSON with JsonMapper before calling CallWXNativePay.
        string _String = json["datas"].ToString();
        HelloTUnitySingleton<HelloNative>.Ins.CallNativePay(_String);
    }

    // 微信支付请求
    private void OnMsg60004(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg60004");

        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "微信支付失败: Code:6004" });
            return;
        }

        string _String = JsonMapper.ToJson(json["datas"]);
        HelloTUnitySingleton<HelloNative>.Ins.CallWXNativePay(_String);
    }

    //服务器回调支付
    private void OnMsg60003(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg60003");

        // Only the failure case is handled. A zero resp_code ends here without changing the page.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "服务器回调支付失败" });
            return;
        }
    }

    #endregion

}
