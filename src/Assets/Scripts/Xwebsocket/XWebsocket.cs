/*
 * Keeps one WebSocketSharp connection and hands its callbacks to LoomMgr.QueueOnMainThread. Parsed
 * messages and connection events go into two locked queues that Update drains each frame. Messages
 * go to handlers registered by integer "code" through AddMsgListener, and events to handlers
 * registered by name through AddEventListener. While connected it sends "heart" every 30 seconds,
 * and after a close it tries Reconnect one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WebSocketSharp;
using LitJson;
using System;
using HelloX;

public enum Server
{
    DebugServer = 0,
    OnlineServer,
}

public enum Port
{
    DebugPort = 0,
    OfficialPort,
}

public class XWebsocket : TSubUnitySingleton<XWebsocket>
{
    public string _Protocol = "ws";

    private string _IP = "127.0.0.1";

    private string _Port = "9595";

    public string _Path = "/ws";

    public Server _ServerIP = Server.OnlineServer;

    public Port _ServerPort = Port.OfficialPort;

    private WebSocket _WS = null;

    /// <summary>
    /// Counts opens: the first one queues _Connect, later ones queue _Reconnect.
    /// </summary>
    private int _ConnectCount = 0;

    /// <summary>
    /// Seconds between heartbeats; _CurrentTime accumulates frame time towards this value.
    /// </summary>
    private float _IntervalTime = 30;

    private float _CurrentTime = 0;

    /// <summary>
    /// True from open to close; SendMsg refuses to send while it is false.
    /// </summary>
    private bool _State = false;
    public bool State
    {
        get
        {
            return _State;
        }
    }

    #region 消息监测
    public delegate void DoMsg(JsonData json);

    private Dictionary<int, DoMsg> _MsgListener = new Dictionary<int, DoMsg>();

    private Queue<JsonData> _Msg = new Queue<JsonData>();

    /// <summary>
    /// A second handler for the same code is combined into a multicast delegate, so all of them
    /// run, in the order they were added.
    /// </summary>
    public void AddMsgListener(int code, DoMsg handler)
    {
        if (_MsgListener.ContainsKey(code))
        {
            _MsgListener[code] = (DoMsg)Delegate.Combine(_MsgListener[code], handler);
        }
        else
        {
            _MsgListener.Add(code, handler);
        }
    }

    public void DelMsgListener(int code, DoMsg handler)
    {
        if (!_MsgListener.ContainsKey(code))
        {
            return;
        }
        // Once the last handler is removed the entry is deleted, and Update then logs that nobody
        // listens.
        _MsgListener[code] = (DoMsg)Delegate.Remove(_MsgListener[code], handler);
        if (_MsgListener[code] == null)
        {
            _MsgListener.Remove(code);
        }
    }
    #endregion

    #region 其它监听
    private Dictionary<string, DoEvent> _EventListener = new Dictionary<string, DoEvent>();

    private Queue<string> _Event = new Queue<string>();

    public delegate void DoEvent(string desc);

    public void AddEventListener(string name, DoEvent handler)
    {
        if (_EventListener.ContainsKey(name))
        {
            _EventListener[name] = (DoEvent)Delegate.Combine(_EventListener[name], handler);
        }
        else
        {
            _EventListener.Add(name, handler);
        }
    }

    public void DelEventListener(string name, DoEvent handler)
    {
        if (!_EventListener.ContainsKey(name))
        {
            return;
        }
        _EventListener[name] = (DoEvent)Delegate.Remove(_EventListener[name], handler);
        if (_EventListener[name] == null)
        {
            _EventListener.Remove(name);
        }
    }
    #endregion

    #region 消息回调
    private void _OnOpen(object obj)
    {
        EventArgs e = (EventArgs)obj;
        _State = true;

        _ConnectCount++;

        // Cancels pending Invoke calls, such as the Reconnect that _OnClose scheduled.
        CancelInvoke();

        lock (_Event)
        {
            if (_ConnectCount == 1)
            {
                _Event.Enqueue(XWebsocketEvent._Connect.ToString());
            }
            else
            {
                _Event.Enqueue(XWebsocketEvent._Reconnect.ToString());
            }
        }

        // Restarts the heartbeat timer, so the first heart goes out 30 seconds after opening.
        _CurrentTime = 0;
    }

    /// <summary>
    /// A message that fails to parse as JSON is dropped with a log line.
    /// </summary>
    private void _OnMessage(object obj)
    {
        try
        {
            MessageEventArgs e = (MessageEventArgs)obj;
            JsonData json = JsonMapper.ToObject(e.Data.ToString());

            lock (_Msg)
            {
                _Msg.Enqueue(json);
            }
        }
        catch (Exception)
        {
            Debug.Log("There is an Exception~~");
        }
    }

    private void _OnError(object obj)
    {
        ErrorEventArgs e = (ErrorEventArgs)obj;
        Debug.Log("===== OnError: " + e);
    }

    private void _OnClose(object obj)
    {
        CloseEventArgs e = (CloseEventArgs)obj;
        _State = false;

        lock (_Event)
        {
            _Event.Enqueue(XWebsocketEvent._Disconnect.ToString());
        }

        // Reconnect only acts if the socket is still Closed by the time it runs.
        Invoke("Reconnect", 1);
    }
    #endregion

    void Start()
    {
        if (_WS == null)
            Connect();
    }

    // Connects the one connection to server ("host:port"), or to the usual address when server is empty; an earlier connection is closed.
    public void Connect(string server = null)
    {

        if (_ServerIP == Server.OnlineServer)
        {
            _IP = "app.service.example";
        }
        else
        {
            _IP = "192.168.0.133";
        }

        if (_ServerPort == Port.OfficialPort)
        {
            _Port = "12001";
        }
        else
        {
            _Port = "22001";
        }

        if (string.IsNullOrEmpty(server))
            server = Environment.GetEnvironmentVariable("HELLO_SERVER");
        string address = _Protocol + "://" + (string.IsNullOrEmpty(server) ? _IP + ":" + _Port : server) + _Path;

        WebSocket old = _WS;
        _WS = new WebSocket(address);
        _WS.OnOpen += (sender, e) => TUnitySingleton<LoomMgr>.Ins.QueueOnMainThread(_OnOpen, e);
        _WS.OnMessage += (sender, e) => TUnitySingleton<LoomMgr>.Ins.QueueOnMainThread(_OnMessage, e);
        _WS.OnError += (sender, e) => TUnitySingleton<LoomMgr>.Ins.QueueOnMainThread(_OnError, e);
        _WS.OnClose += (sender, e) => { if (sender == _WS) TUnitySingleton<LoomMgr>.Ins.QueueOnMainThread(_OnClose, e); }; // not the closed earlier one
        _WS.ConnectAsync();
        // The old socket is closed only after _WS has been replaced, so its OnClose fails the
        // sender check and schedules no reconnect.
        if (old != null)
            old.CloseAsync();
    }

    void Update()
    {
        // Messages are handled before events each frame, and their handlers run while _Msg is
        // locked.
        lock (_Msg)
        {
            while (_Msg.Count > 0)
            {
                JsonData json = _Msg.Dequeue();

                if (json.ContainsKey("code"))
                {
                    // The code is read through ToString, so a number and a numeric string both
                    // work; a message without "code" is only logged.
                    int code = Convert.ToInt32(json["code"].ToString());
                    if (_MsgListener.ContainsKey(code))
                    {
                        _MsgListener[code](json);
                    }
                    else
                    {
                        Debug.Log("此消息没有监听者~~");
                    }
                }
                else
                {
                    Debug.Log("返回了错误的消息格式~~");
                }
            }
        }

        lock (_Event)
        {
            while (_Event.Count > 0)
            {
                string e = _Event.Dequeue();
                if (_EventListener.ContainsKey(e))
                {
                    // Event handlers receive the event's own name as their argument.
                    _EventListener[e](e);
                }
            }
        }

        if (_State)
        {
            _CurrentTime += Time.deltaTime;
            if (_CurrentTime > _IntervalTime)
            {
                // Subtracting keeps the overshoot, so the interval does not drift: 30.02 seconds
                // leaves 0.02.
                _CurrentTime -= _IntervalTime;
                SendMsg("heart");
                Debug.Log("-----------------Heart");
            }
        }
    }

    void OnDestroy()
    {
        _WS.CloseAsync();
    }

    private void SendMsg(string str)
    {
        // While disconnected nothing is sent: a _SendFailed event is queued and a
        // network-disconnected warning is broadcast.
        if (!_State)
        {
            lock (_Event)
            {
                _Event.Enqueue(XWebsocketEvent._SendFailed.ToString());
            }

            EventSystemType.Broadcast<EventOnMessage>(new EventOnMessage { _Content = "网络已断开", _Level = (int)EventOnMessage.Level.Warning });

            return;
        }

        _WS.Send(str);
    }

    public void SendMsg(JsonData json)
    {
        // The public overload serialises the JsonData to text first.
        SendMsg(JsonMapper.ToJson(json));
    }

    void Reconnect()
    {
        // Reuses the same socket and address; _Connecting is queued only when an attempt actually
        // starts.
        if (_WS.ReadyState == WebSocketState.Closed)
        {
            _WS.ConnectAsync();
            lock (_Event)
            {
                _Event.Enqueue(XWebsocketEvent._Connecting.ToString());
            }
        }
    }
}
