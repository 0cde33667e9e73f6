/*
 * Test helper that registers a handler for message code 20000 to log the login response fields,
 * and sends a login message whenever the connect event fires. The handler is removed again when
 * the object is destroyed.
 */
using GallaRio;
using System;
using LitJson;
using UnityEngine;

public class XWebsocketDelegate : TUnitySingleton<XWebsocketDelegate>
{
    // 处理登录消息show
    private void OnMsg20000(JsonData json)
    {
        Debug.Log("-----------------------------------------------------------");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        Debug.Log(json["datas"]["id"]);
        Debug.Log(json["datas"]["username"]);
        Debug.Log(json["datas"]["nickname"]);
        Debug.Log(json["datas"]["headImgUrl"]);
        Debug.Log(json["datas"]["sex"]);
        Debug.Log(json["datas"]["school"]);
        Debug.Log(json["datas"]["studentId"]);
        Debug.Log(json["datas"]["professional"]);
    }

    void Start()
    {
        // 登陆消息
        XWebsocket.Ins.AddMsgListener(20000, OnMsg20000);

        // The connect event is keyed by the _Connect string, and each connection sends a new
        // login.
        XWebsocket.Ins.AddEventListener(XWebsocketEvent._Connect, (string desc) => 
        {
            Debug.Log(desc);
            XWebsocketDelegate.Ins.SendLoginMsg();
        });
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    private void OnDestroy()
    {
        XWebsocket.Ins.DelMsgListener(20000, OnMsg20000);
    }

    /// <summary>
    /// 发送登陆消息
    /// </summary>
    public void SendLoginMsg()
    {
        // Builds an object with code 20000 and a data object holding username and password.
        JsonData j = new JsonData();
        j["code"] = 20000;

        j["data"] = new JsonData();
        // Setting the type to Object makes data serialise as a JSON object.
        j["data"].SetJsonType(JsonType.Object);
        j["data"]["username"] = "user";
        j["data"]["password"] = "admin";

        XWebsocket.Ins.SendMsg(j);
    }

}
