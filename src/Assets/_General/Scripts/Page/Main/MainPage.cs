/*
 * Bottom navigation page whose three tab buttons each empty the page stack, open one page and
 * close the other two buttons. The Class tab also clears both StudentInfo book dictionaries and
 * sends a 30002 request for page 1, whose reply PurchaseBookPage's listener stores and draws. An
 * EventOnUseBook broadcast switches to the index tab and then opens ChapterPage over it.
 */
using DG.Tweening;
using HelloX;
using LitJson;
using UnityEngine;

public class MainPage : _BasePage
{
    public ComBtn _BtnIndex;
    public ComBtn _BtnClass;
    public ComBtn _BtnHome;

    #region -- 事件响应 --
    private void OnEventOnUseBook(EventOnUseBook e)
    {
        // Order matters: OnClickIndex empties the stack, so opening ChapterPage first would get it
        // removed.
        OnClickIndex();
        PageMgr.Ins.Open("ChapterPage", PageOpenAndCloseType.LeftShift);
    }
    #endregion

    #region -- 逻辑方法 --
    #endregion

    #region -- 初始化 --
    public override void Awake()
    {
        base.Awake();
        // Hidden and click-through until OnOpen fades it in.
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _BtnIndex.AddClickListener(OnClickIndex);
        _BtnClass.AddClickListener(OnClickClass);
        _BtnHome.AddClickListener(OnClickHome);
        EventSystemType.Register<EventOnUseBook>(OnEventOnUseBook);
    }

    private void OnDestroy()
    {
        _BtnIndex.DelClickListener(OnClickIndex);
        _BtnClass.DelClickListener(OnClickClass);
        _BtnHome.DelClickListener(OnClickHome);
        EventSystemType.UnRegister<EventOnUseBook>(OnEventOnUseBook);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        _CanvasGroup.DOFade(1, _PageQuickSwitchTime);
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
    }

    public override void OnClose()
    {
        base.OnClose();
        _CanvasGroup.DOFade(0, _PageQuickSwitchTime);
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }
    #endregion

    #region -- 界面逻辑 --
    public void OnClickIndex()
    {
        PageMgr.Ins.Empty();
        PageMgr.Ins.Open("IndexPage", PageOpenAndCloseType.Normal);
        _BtnClass.Close();
        _BtnHome.Close();
    }

    public void OnClickClass()
    {
        // Emptied before the request so the reply's rows start from an empty list.
        StudentInfo.Ins._FuzzyAllARBooks.Clear();
        StudentInfo.Ins._AllARBooks.Clear();
        SendMsg30002();
        PageMgr.Ins.Empty();
        PageMgr.Ins.Open("PurchaseBookPage", PageOpenAndCloseType.Normal);
        _BtnIndex.Close();
        _BtnHome.Close();
    }

    public void OnClickHome()
    {
        PageMgr.Ins.Empty();
        PageMgr.Ins.Open("HomePage", PageOpenAndCloseType.Normal);
        _BtnIndex.Close();
        _BtnClass.Close();
    }

    private void SendMsg30002()
    {
        JsonData o = new JsonData();
        o["code"] = 30002;
        o["data"] = new JsonData();
        o["data"].SetJsonType(JsonType.Object);
        // Always page 1 with size 20, matching the first request of PurchaseBookPage's full-list
        // mode.
        o["data"]["pageNumber"] = 1;
        o["data"]["pageSize"] = 20;
        XWebsocket.Ins.SendMsg(o);
    }
    #endregion
}
