/*
 * Static strings used as XWebsocket event keys; XWebsocketDelegate listens on _Connect.
 */
using UnityEngine;

public class XWebsocketEvent
{
    // 连接
    public static string _Connect = "连接服务器成功~~";

    // 断开
    public static string _Disconnect = "网络已断开~~";

    // 正在连接
    public static string _Connecting = "正在连接中~~";

    // 重新连接
    public static string _Reconnect = "网络已连接~~";

    // 发送消息失败
    public static string _SendFailed = "发送消息失败~~";
}
