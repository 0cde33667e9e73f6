/*
 * Shows the checkout for one book and drives its payment. The page sits off-screen at x=750 and
 * slides in through OnRightShiftIn, which receives the Book, resets the cover image and fills the
 * text fields while the cover downloads in a coroutine. The order number and time come from a
 * 60000 reply. The user picks WeChat or Alipay, and OnClickPayNow sends 60004 or 60001 with that
 * order number; their replies are handed to the native payment bridge. When EventOnPayFinish
 * arrives with type 0, the page closes and broadcasts the book ID; a 60003 success requests the
 * purchased list with 30000.
 */
using DG.Tweening;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using HelloX;

/// <summary>
/// Carries the ID of the book just paid for to subscribers after a successful payment.
/// </summary>
internal class EventReturnBookID
{
    public string BookID;
}

//结算页面
public class SettleOrderPage : _BasePage
{
    //图片
    public Image BookIcon;
    //书名
    public Text BookName;
    //出版社
    public Text Publisher;
    //版本
    public Text Version;
    //作者/ 编著者
    public Text Author;
    //价格
    public Text Price;
    //购买人数
    public Text PurchNum;
    //下单时间
    public Text OrderDate;
    //订单号
    public Text OrderNo;
    //微信支付
    public Button WechatPayment;
    //支付宝支付
    public Button AlipayPayment;
    //paypal
    public Button PayPalPayment;
    /// <summary>
    /// Holds the WeChat and Alipay button objects in that order, so SetIconShow index 0 is WeChat
    /// and index 1 is Alipay.
    /// </summary>
    GameObject[] Payments = new GameObject[2];
    /// <summary>
    /// Name of the chosen payment button's GameObject; it is empty until a button is clicked, and
    /// OnClickPayNow compares against these names.
    /// </summary>
    string OnClickName = "";
    private Book _Book;
    /// <summary>
    /// The sprite assigned in the editor, kept so that downloaded covers can be told apart from it
    /// and released.
    /// </summary>
    private Sprite DefaultSprite;

    /// <summary>
    /// Needs _Book set first, which OnRightShiftIn does before calling it; e.g. a price of 30 gives
    /// the rich text "￥&lt;size=40&gt;30&lt;/size&gt;/年", with the number drawn larger.
    /// </summary>
    public void SetData()
    {
        StartCoroutine(LoadIcon(_Book));
        //书名
        BookName.text = _Book._BookName;
        //出版社
        Publisher.text = _Book._Pubisher + "出版";
        //版本
        Version.text = _Book._Version;
        //作者/ 编著者
        Author.text = "主编：" + _Book._Author;
        //价格
        Price.text = "￥<size=40>" + _Book._Price + "</size>/年";
        //购买人数
        PurchNum.text = _Book._PurchNum + "人已买";
    }
    IEnumerator LoadIcon(Book book)
    {
        // The cover address comes from CalculateAuthA, called with the book's icon path and 24,
        // not from the raw path.
        Uri uri = new Uri(TSingleton<AuthenticationA>.Ins.CalculateAuthA(book._BookIcon, 24));
        using UnityEngine.Networking.UnityWebRequest uwr = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(uri);
        yield return uwr.SendWebRequest();
        // On failure, only the error is logged and the default cover stays.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else
        {
            //获取外部的图片
            Texture2D texture = UnityEngine.Networking.DownloadHandlerTexture.GetContent(uwr);
            // Creates a sprite over the whole texture with a centred pivot; OnRightShiftIn
            // destroys it and its texture when the page is next filled.
            BookIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }


    public override void Awake()
    {
        base.Awake();
        // Alpha stays at 1; the page is hidden by placing it 750 units to the right rather than by
        // fading.
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        _RectTransform.anchoredPosition = new Vector2(750, 0);

        Payments[0] = WechatPayment.gameObject;
        Payments[1] = AlipayPayment.gameObject;

        // Captured before any download replaces it.
        DefaultSprite = BookIcon.sprite;

        EventSystemType.Register<EventOnPayFinish>(OnEventOnPayFinish);

        // All four listeners are removed in OnDestroy; 60001 and 60004 carry the Alipay and WeChat
        // payment data.
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(60000, OnMsg60000);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(60001, OnMsg60001);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(60003, OnMsg60003);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(60004, OnMsg60004);

        //微信
        WechatPayment.onClick.AddListener(() => { OnClickPay(WechatPayment.transform); });
        //支付宝
        AlipayPayment.onClick.AddListener(() => { OnClickPay(AlipayPayment.transform); });
    }
    private void OnDestroy()
    {
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(60000, OnMsg60000);
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(60001, OnMsg60001);
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(60003, OnMsg60003);
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(60004, OnMsg60004);

        EventSystemType.UnRegister<EventOnPayFinish>(OnEventOnPayFinish);
    }

    private void OnEventOnPayFinish(EventOnPayFinish obj)
    {
        //支付成功
        if (obj._Type == 0)
        {
            TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);

            // Broadcast after closing, so listeners receive the ID of the book just paid for.
            EventSystemType.Broadcast(new EventReturnBookID()
            {
                BookID = _Book._ID
            });
        }
    }

    //60000
    private void OnMsg60000(JsonData json)
    {
        Debug.Log("------------------------------------------" + json["code"]);
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int)json["resp_code"] == 0)
        {
            // OrderNo.text is what SendMsg60001 and SendMsg60004 later send as orderId.
            OrderDate.text = json["datas"]["createTime"].ToString();
            OrderNo.text = json["datas"]["orderId"].ToString();
        }
    }
    //60001
    private void OnMsg60001(JsonData json)
    {
        Debug.Log("======================" + json["datas"].ToString());
        Debug.Log("------------------------------------------" + json["code"]);
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int)json["resp_code"] == 0)
        {
            // For Alipay, the datas value is passed in its string form, while the WeChat path in
            // OnMsg60004 serialises datas to JSON text first.
            string tmp = json["datas"].ToString();
            TSubUnitySingleton<NativeMgr>.Ins.CallNativePay(tmp);
        }
        else
        {
            Debug.Log("支付失败");
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "支付失败",
                _Level = 1
            });
        }
    }
    //60003
    private void OnMsg60003(JsonData json)
    {
        Debug.Log("------------------------------------------ 60003");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int)json["resp_code"] == 0)
        {
            //购买之后更新已购列表
            SendMsg30000();
        }
    }

    private void OnMsg60004(JsonData json)
    {
        Debug.Log("------------------------------------------" + json["code"]);
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int)json["resp_code"] == 0)
        {
            string tmp = LitJson.JsonMapper.ToJson(json["datas"]);
            TSubUnitySingleton<NativeMgr>.Ins.CallWXNativePay(tmp);
        }
        else
        {
            Debug.Log("支付失败");
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "支付失败",
                _Level = 1
            });

        }

    }

    public override void OnRightShiftIn<T>(T t)
    {
        base.OnRightShiftIn(t);
        // The argument is cast with as, so anything other than a Book yields null.
        _Book = t as Book;

        // Input is enabled only once the slide to x=0 finishes, so taps during the animation are
        // ignored.
        _RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
        // A previously downloaded cover and its texture are destroyed before reverting to the
        // default, so repeated visits do not keep old textures; the default sprite itself is never
        // destroyed.
        if (BookIcon.sprite != DefaultSprite) { Destroy(BookIcon.sprite.texture); Destroy(BookIcon.sprite); }
        BookIcon.sprite = DefaultSprite;
        SetData();
    }
    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();
        // Input is blocked before the slide back to x=750 starts.
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.DOAnchorPosX(750, _PageSwitchTime);
    }


    //Transform transform 提高点击事件的泛用性
    private void OnClickPay(Transform transform)
    {
        // Selection relies on the button GameObject names "WechatPayment" and "AlipayPayment"; any
        // other name is recorded but highlights nothing.
        OnClickName = transform.name;
        Debug.Log(OnClickName);
        if (transform.name == "WechatPayment")
        {
            SetIconShow(0);
        }
        else if (transform.name == "AlipayPayment")
        {
            SetIconShow(1);

        }
    }

    private void SetIconShow(int selectedIndex)
    {
        // e.g. selectedIndex 1 shows YesImg on Alipay and NoImg on WeChat; each button needs
        // children named YesImg and NoImg.
        for (int i = 0; i < Payments.Length; i++)
        {
            if (i == selectedIndex)
            {
                Payments[i].transform.Find("YesImg").gameObject.SetActive(true);
                Payments[i].transform.Find("NoImg").gameObject.SetActive(false);
            }
            else
            {
                Payments[i].transform.Find("NoImg").gameObject.SetActive(true);
                Payments[i].transform.Find("YesImg").gameObject.SetActive(false);
            }
        }
    }


    public void OnClickReturn()
    {
        //返回到书籍详情界面
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
    }
    /// <summary>
    /// Refuses to pay when no method is chosen; otherwise WeChat goes through 60004 and Alipay
    /// through 60001, and the native payment starts only when the server reply arrives.
    /// </summary>
    public void OnClickPayNow()
    {
        if (OnClickName == "" || OnClickName == null)
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "请选择支付方式",
                _Level = 1
            });
            return;
        }

        if (OnClickName == "WechatPayment")
        {
            //微信支付
            Debug.Log("微信支付");
            SendMsg60004();
        }
        else if (OnClickName == "AlipayPayment")
        {
            Debug.Log("支付宝支付");
            SendMsg60001();
        }
    }

    //60001
    private void SendMsg60001()
    {
        JsonData jsonData = new JsonData();
        jsonData["code"] = 60001;
        jsonData["data"] = new JsonData();
        jsonData["data"].SetJsonType(JsonType.Object);
        jsonData["data"]["orderId"] = OrderNo.text;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(jsonData);
    }
    //60004
    private void SendMsg60004()
    {
        JsonData jsonData = new JsonData();
        jsonData["code"] = 60004;
        jsonData["data"] = new JsonData();
        jsonData["data"].SetJsonType(JsonType.Object);
        jsonData["data"]["orderId"] = OrderNo.text;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(jsonData);
    }
    //30000 已购
    private void SendMsg30000()
    {
        JsonData jsonData = new JsonData();
        jsonData["code"] = 30000;
        // Sends only the code, with no data object.
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(jsonData);
    }
}
