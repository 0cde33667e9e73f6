/*
 * Always-visible overlay that turns EventOnMessage broadcasts into toast items. It does the same
 * for the websocket disconnect, connecting and reconnect events. Each message clones _MsgObject
 * under _Root, and the MsgItem on the clone shows it and moves it. Every listener added in Awake
 * is removed in OnDestroy.
 */
using HelloX;
using UnityEngine;

internal class EventOnMessage
{
    public enum Level { Normal, Warning, Error }
    /// <summary>
    /// Holds a Level value cast to int, for example (int)Level.Warning is 1. The default content is
    /// used when a sender sets only the level.
    /// </summary>
    public int _Level = 0;
    public string _Content = "出错了~~";
}

public class MessagePage : _BasePage
{
    public Transform _Root;
    public GameObject _MsgObject;

    #region -- 事件 --
    private void OnEventOnMessage(EventOnMessage e)
    {
        AddMessage(e._Content, e._Level);
    }

    private void OnConnect(string desc)
    {
    }

    private void OnDisconnect(string desc)
    {
        AddMessage("网络已断开", (int)EventOnMessage.Level.Warning);
    }

    private void OnConnecting(string desc)
    {
        AddMessage("正在连接中...", (int)EventOnMessage.Level.Warning);
    }
    private void OnReconnect(string desc)
    {
        AddMessage("网络已连接", (int)EventOnMessage.Level.Warning);
    }
    #endregion


    #region -- 初始化 --
    public override void Awake()
    {
        base.Awake();
        // Fully visible but neither interactable nor raycast-blocking, so touches pass through to
        // the pages below.
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        EventSystemType.Register<EventOnMessage>(OnEventOnMessage);
        XWebsocket.Ins.AddEventListener(XWebsocketEvent._Connect, OnConnect);
        XWebsocket.Ins.AddEventListener(XWebsocketEvent._Disconnect, OnDisconnect);
        XWebsocket.Ins.AddEventListener(XWebsocketEvent._Connecting, OnConnecting);
        XWebsocket.Ins.AddEventListener(XWebsocketEvent._Reconnect, OnReconnect);
    }
    private void OnDestroy()
    {
        EventSystemType.UnRegister<EventOnMessage>(OnEventOnMessage);
        XWebsocket.Ins.DelEventListener(XWebsocketEvent._Connect, OnConnect);
        XWebsocket.Ins.DelEventListener(XWebsocketEvent._Disconnect, OnDisconnect);
        XWebsocket.Ins.DelEventListener(XWebsocketEvent._Connecting, OnConnecting);
        XWebsocket.Ins.DelEventListener(XWebsocketEvent._Reconnect, OnReconnect);
    }
    #endregion

    #region -- 逻辑方法 --
    public void AddMessage(string content, int level = 0)
    {
        var obj = Instantiate(_MsgObject);
        obj.SetActive(true);
        // worldPositionStays false keeps the template's local layout under _Root.
        obj.transform.SetParent(_Root, false);
        var temp = obj.GetComponent<MsgItem>();
        temp.SetInfo(content, level);
        temp.Move();
    }
    #endregion
}
