/*
 * Shows short-lived messages and a loading overlay in response to events broadcast through
 * HelloEventSystem. Info, warning and error requests each fill the shared title-and-content panel,
 * show the matching header and schedule a hide two seconds later; _RefCount counts the pending
 * hides so the panel only disappears after the last one fires. Warning, success and
 * leveled-message events are translated into the same calls, and the waiting events simply toggle
 * the loading object. Handlers are registered in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Broadcast payload; title fills the header text of whichever header type selects, and message
/// fills the shared content text.
/// </summary>
public class EventShowMessage
{
    public HMessageType type;
    public string title;
    public string message;
}



// 显示等待
public class EventShowWaiting
{

}



// 关闭等待
public class EventHideWaiting
{

}



public class MessagePage_UICtrl : HelloPageCtrl
{
    /// <summary>
    /// Number of messages whose two-second timer has not yet run HideMessage; the panel stays
    /// visible while it is above zero.
    /// </summary>
    private int _RefCount;

    private GameObject _Message;

    private GameObject _TopInfo;
    private Text _TopInfoTitle;

    private GameObject _TopWarning;
    private Text _TopWarningTitle;
    
    private GameObject _TopError;
    private Text _TopErrorTitle;
    
    private Text _Content;

    private GameObject _Loading;
    private GameObject _LoadingIcon;


    // 初始化
    public override void Init()
    {
        base.Init();

        // The canvas itself is left visible and interactive; what appears is controlled by
        // activating _Message and _Loading instead.
        _CanvasGroup.alpha = 1.0f;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        _Message = _View["/MessagePage/Message"].gameObject;
        _Message.SetActive(false);

        _TopInfo = _View["/MessagePage/Message/TopInfo"].gameObject;
        _TopInfo.SetActive(false);
        _TopInfoTitle = _View["/MessagePage/Message/TopInfo/Info"].GetComponent<Text>();

        _TopWarning = _View["/MessagePage/Message/TopWarning"].gameObject;
        _TopWarning.SetActive(false);
        _TopWarningTitle = _View["/MessagePage/Message/TopWarning/Info"].GetComponent<Text>();

        _TopError = _View["/MessagePage/Message/TopError"].gameObject;
        _TopError.SetActive(false);
        _TopErrorTitle = _View["/MessagePage/Message/TopError/Info"].GetComponent<Text>();

        _Content = _View["/MessagePage/Message/Content"].GetComponent<Text>();


        _Loading = _View["/MessagePage/Loading"].gameObject;
        _Loading.SetActive(false);
        _LoadingIcon = _View["/MessagePage/Loading/Icon"].gameObject;

        // init icon
        Waiting_Ctrl waiting = _LoadingIcon.AddComponent<Waiting_Ctrl>();
        waiting.Init();
        waiting.SetSpeed(-3.0f);
    }



    // Use this for initialization
    private void Start()
    {
        HelloEventSystem.Register<EventShowMessage>(OnShowMessage);
        HelloEventSystem.Register<EventShowWaiting>(OnEventShowWaiting);
        HelloEventSystem.Register<EventHideWaiting>(OnEventHideWaiting);
        HelloEventSystem.Register<EventShowWarning>(OnEventShowWarning);
        HelloEventSystem.Register<EventShowSuccess>(OnEventShowSuccess);
        HelloEventSystem.Register<EventOnMessage>(OnEventOnMessage);
    }



    // On Destroy
    private void OnDestroy()
    {
        HelloEventSystem.UnRegister<EventShowMessage>(OnShowMessage);
        HelloEventSystem.UnRegister<EventShowWaiting>(OnEventShowWaiting);
        HelloEventSystem.UnRegister<EventHideWaiting>(OnEventHideWaiting);
        HelloEventSystem.UnRegister<EventShowWarning>(OnEventShowWarning);
        HelloEventSystem.UnRegister<EventShowSuccess>(OnEventShowSuccess);
        HelloEventSystem.UnRegister<EventOnMessage>(OnEventOnMessage);
    }



    // 显示 Info 信息
    private async void ShowInfo(string title, string info)
    {
        // Example: A shown at 0 s and B at 1 s raise the count to 2; A's hide at 2 s drops it to 1
        // and leaves B's text visible, and B's hide at 3 s reaches 0 and hides the panel.
        _RefCount += 1;
        _Message.SetActive(true);
        _TopInfo.SetActive(true);
        _TopWarning.SetActive(false);
        _TopError.SetActive(false);

        // Title and content overwrite whatever message is on screen, so only the latest request is
        // readable.
        _TopInfoTitle.text = title;
        _Content.text = info;

        await new WaitForSeconds(2.0f);

        HideMessage();
    }



    // 显示 Warning 信息
    private async void ShowWarning(string title, string info)
    {
        _RefCount += 1;
        _Message.SetActive(true);
        _TopInfo.SetActive(false);
        _TopWarning.SetActive(true);
        _TopError.SetActive(false);

        _TopWarningTitle.text = title;
        _Content.text = info;

        await new WaitForSeconds(2.0f);

        HideMessage();
    }



    // 显示 Error 信息
    private async void ShowError(string title, string info)
    {
        _RefCount += 1;
        _Message.SetActive(true);
        _TopInfo.SetActive(false);
        _TopWarning.SetActive(false);
        _TopError.SetActive(true);

        _TopErrorTitle.text = title;
        _Content.text = info;

        await new WaitForSeconds(2.0f);

        HideMessage();
    }



    // 隐藏信息
    private void HideMessage()
    {
        _RefCount -= 1;
        if (_RefCount <= 0)
        {
            _RefCount = 0;
            _Message.SetActive(false);
        }
    }



    // 显示等待
    private void ShowWaiting()
    {
        // Not counted: one EventHideWaiting hides the overlay no matter how many EventShowWaiting
        // events came before.
        _Loading.SetActive(true);
    }



    // 隐藏等待
    private void HideWaiting()
    {
        _Loading.SetActive(false);
    }



    // 收到显示信息请求
    public void OnShowMessage(EventShowMessage e)
    {
        // Types other than INFO, WARNING and ERROR match no case and show nothing.
        switch (e.type)
        {
            case HMessageType.INFO: {
                    ShowInfo(e.title, e.message);
                }
                break;

            case HMessageType.WARNING: {
                    ShowWarning(e.title, e.message);
                }
                break;

            case HMessageType.ERROR: {
                    ShowError(e.title, e.message);
                }
                break;
        }
    }



    // 警告、成功提示和分级消息也显示在这里
    private void OnEventShowWarning(EventShowWarning e) { ShowWarning(e._Title, e._Tips); }
    private void OnEventShowSuccess(EventShowSuccess e) { ShowInfo(e._Title, e._Tips); }
    /// <summary>
    /// _Level is cast straight to HMessageType with an empty title, so a level value that is not
    /// one of the three handled types is dropped by OnShowMessage.
    /// </summary>
    private void OnEventOnMessage(EventOnMessage e) { OnShowMessage(new EventShowMessage { type = (HMessageType)e._Level, title = "", message = e._Content }); }



    // 显示等待
    public void OnEventShowWaiting(EventShowWaiting e)
    {
        ShowWaiting();
    }



    // 关闭等待
    public void OnEventHideWaiting(EventHideWaiting e)
    {
        HideWaiting();
    }
}
