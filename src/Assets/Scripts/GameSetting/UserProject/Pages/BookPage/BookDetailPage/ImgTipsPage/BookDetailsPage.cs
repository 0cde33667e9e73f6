/*
 * Detail page for one Book, slid in from the right with the book as its argument. The main button
 * is set to buy or use from the book's _flag. Buying sends 60000 and opens SettleOrderPage. Using
 * stores the book in StudentInfo, sends 30001 and broadcasts EventOnUseBook. An EventOnPayFinish
 * of type 0 turns the button into "use", and a preview image is loaded over the network for each
 * book shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GallaRio;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// Carries no data; broadcasting it is the signal that a book was put into use.
/// </summary>
class EventOnUseBook
{
}
public class BookDetailsPage : _BasePage
{
    Book _Book;
    public GameObject _ActivityDeadLine;
    public Text _Price;
    public Text _OriginalText;
    public Text _PurseNums;
    public Text _Name;
    public Text _Version;
    public Text _Publish;
    public Text _Author;
    public Button _BtnBuyAndUse;
    public Text _BtnText;
    public Image _TipsImg1;
    public RectTransform _Content;

    public ImageZone _ImageZone;

    /// <summary>
    /// Only pay results with _Type 0 switch the button; other types leave it as it is.
    /// </summary>
    void OnEventOnPayFinish(EventOnPayFinish obj)
    {
        if (obj._Type == 0)
        {
            _BtnBuyAndUse.interactable = true;
            _BtnText.text = "已购买,立即使用";
            // Listeners are cleared first so the button never runs both the buy and the use
            // handlers.
            _BtnBuyAndUse.onClick.RemoveAllListeners();
            _BtnBuyAndUse.onClick.AddListener(OnClickUseNow);
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Fully opaque but parked off-screen at x 750 and ignoring input until OnRightShiftIn.
        this._CanvasGroup.alpha = 1;
        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;

        this._RectTransform.anchoredPosition = new Vector2(750, 0);

        EventSystemType.Register<EventOnPayFinish>(this.OnEventOnPayFinish);
    }

    private void OnDestroy()
    {
        EventSystemType.UnRegister<EventOnPayFinish>(this.OnEventOnPayFinish);
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();

        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;

        this._RectTransform.DOAnchorPosX(750, _PageSwitchTime);
    }

    public void SetData()
    {

        // Only _flag 0 and 1 are handled; any other value leaves the button as the previous book
        // set it.
        if (_Book._flag == 0)
        {
            _BtnBuyAndUse.interactable = true;
            _BtnText.text = "立即购买";
            _BtnBuyAndUse.onClick.RemoveAllListeners();
            _BtnBuyAndUse.onClick.AddListener(OnClickBuyNow);
        }
        else if (_Book._flag == 1)
        {
            _BtnBuyAndUse.interactable = true;
            _BtnText.text = "已购买,立即使用";
            _BtnBuyAndUse.onClick.RemoveAllListeners();
            _BtnBuyAndUse.onClick.AddListener(OnClickUseNow);
        }

        _Price.text = "￥<size=40>" + _Book._Price + "</size>/年";

        // Both are hidden first so a discount shown for an earlier book does not remain.
        _OriginalText.gameObject.SetActive(false);
        _ActivityDeadLine.SetActive(false);
        // A discount shows only when the original price is non-empty and differs from the price,
        // for example price "99" with original "199".
        if (_Book._OriginalPrice != null && _Book._OriginalPrice != "" && _Book._OriginalPrice != _Book._Price)
        {
            _OriginalText.text = "  原价￥" + _Book._OriginalPrice + "/年";

            _ActivityDeadLine.SetActive(true);
            _OriginalText.gameObject.SetActive(true);
        }

        _PurseNums.text = _Book._PurchNum + "人已买";
        _Name.text = _Book._BookName + "    " + _Book._Version;
        _Publish.text = _Book._Pubisher + "出版";
        _Author.text = "主编：" + _Book._Author;


        StartCoroutine(LoadTipImg(_Book));

    }

    public void OnClickBuyNow()
    {
        SendMsg60000();

        // Opens SettleOrderPage with the same Book, sliding in from the right.
        TSubUnitySingleton<PageMgr>.Ins.Open<Book>(_Book, "SettleOrderPage", PageOpenAndCloseType.RightShift);
    }

    public void OnClickUseNow()
    {
        // Stores the current book for other code that reads StudentInfo before the use message and
        // event go out.
        TSingleton<StudentInfo>.Ins._CurBookID = _Book._ID;
        TSingleton<StudentInfo>.Ins._CurBook = _Book;
        SendMsg30001();
        GallaRio.EventSystemType.Broadcast(new EventOnUseBook());
    }

    public void OnClickReturn()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
    }


    void SendMsg60000()
    {

        JsonData json = new JsonData();

        json["code"] = 60000;

        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);

        json["data"]["bookId"] = _Book._ID;
        XWebsocket.Ins.SendMsg(json);
    }

    IEnumerator LoadTipImg(Book book)
    {
        // Drops the last four characters of the icon path and appends "0.jpg", so "x/cover.png"
        // becomes "x/cover0.jpg"; an icon path shorter than four characters makes Substring throw.
        Uri uri = new Uri(TSingleton<AuthenticationA>.Ins.CalculateAuthA(_Book._BookIcon.Substring(0, _Book._BookIcon.Length - 4) + "0.jpg", 24));
        using UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri);
        yield return uwr.SendWebRequest();

        // On failure the error is only logged and _TipsImg1 keeps the null sprite set in
        // OnRightShiftIn.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else
        {
            Texture2D texture = ((DownloadHandlerTexture)uwr.downloadHandler).texture;
            // The sprite covers the whole texture with its pivot at the center.
            this._TipsImg1.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
    void SendMsg30001()
    {

        JsonData json = new JsonData();

        json["code"] = 30001;

        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);

        json["data"]["id"] = _Book._ID;
        XWebsocket.Ins.SendMsg(json);
    }

    public override void OnRightShiftIn<T>(T t)
    {
        base.OnRightShiftIn<T>(t);
        // The as cast leaves _Book null when the argument is not a Book; SetData and
        // ImageZone.Reset both need it set first.
        _Book = t as Book;

        this._RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            this._CanvasGroup.interactable = true;
            this._CanvasGroup.blocksRaycasts = true;
        };

        // Scrolls the content back to the top for each book shown.
        _Content.anchoredPosition = new Vector2(_Content.anchoredPosition.x, 0);

        // Destroys the previous book's sprite and texture before a new load starts, since these
        // loaded images are not freed otherwise.
        if (this._TipsImg1.sprite != null) { Destroy(this._TipsImg1.sprite.texture); Destroy(this._TipsImg1.sprite); }
        this._TipsImg1.sprite = null;

        SetData();
        _ImageZone.Reset(_Book);
    }
}
