/*
 * Bridges Unity to the current Android activity: Awake caches that activity once, and the public
 * methods forward install, payment and gallery requests to named Java methods on it. Strings
 * coming back from outside enter through GetImagePath, PayResult and WXPayResult. A picked image
 * is uploaded under a new key, and its URL is then sent over the websocket. Payment results are
 * moved onto the main thread and rebroadcast as a text message plus an EventOnPayFinish.
 */
using UnityEngine;
using System;
using LitJson;
using System.IO;
using GallaRio;

public class NativeMgr : TSubUnitySingleton<NativeMgr>
{
    //类初始化
    public override void Awake()
    {
        base.Awake();

        //获的jar包中的某个类，第一个参数com.unity3d.player.UnityPlayer是不可变的
        //UnityPlayer类是unity中调用Android的桥梁类
        _AJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // Every Call below goes to this cached activity, so calling any method before Awake has
        // run throws on a null _AJO.
        _AJO = _AJC.GetStatic<AndroidJavaObject>("currentActivity");
    }

    private AndroidJavaClass _AJC;
    private AndroidJavaObject _AJO;

    public void CallInstall(string apk)
    {
        _AJO.Call("InstallAPK", apk);
    }

    public void CallNativePay(string info)
    {
        SDKCallbackListener sdkListener = new SDKCallbackListener();
        _AJO.Call("CallPay", sdkListener, info);
    }

    public void CallWXNativePay(string info)
    {
        SDKWXCallbackListener sdkListener = new SDKWXCallbackListener();
        _AJO.Call("CallWXPay", sdkListener, info);
    }

    #region 图片选择

    public void OpenGallery()
    {
        _AJO.Call("OpenGallery");
    }

    public void GetImagePath(string imagePath)
    {
        string fileDir = "student/HeadImages/";
        string ext = Path.GetExtension(imagePath);
        // For "/sdcard/a.jpg", ext is ".jpg" and key is "student/HeadImages/<new guid>.jpg"; a
        // path without an extension gives a key with no suffix.
        string key = fileDir + Guid.NewGuid().ToString() + ext;
        string filePath = imagePath;
        Debug.Log(" Ext ==>> " + ext);
        Debug.Log(" KEY ==>> " + key);
        Debug.Log(" FILE ==>> " + filePath);
        // The first callback only logs; the third appends key to a fixed host and passes that URL
        // to ModifyHead.
        TSingleton<AliyunOSS>.Ins.UploadFile2(key, filePath, (object obj) =>
        {
            Debug.Log("-----------------------Start-----------------------------");
        },
        (object obj) =>
        {

        }, (object obj) =>
        {
            string url = "https://xyz.lanrador.com/" + key;
            Debug.Log(" URL ==>> " + url);
            ModifyHead(url);
        });
    }

    private void ModifyHead(string url)
    {
        JsonData wMsg = new JsonData();
        wMsg["code"] = 20002;
        wMsg["data"] = new JsonData();
        // Marking data as an object first yields {"code":20002,"data":{"headImgUrl":url}}.
        wMsg["data"].SetJsonType(JsonType.Object);
        wMsg["data"]["headImgUrl"] = url;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(wMsg);
    }

    #endregion

    #region 支付相关

    public void PayResult(string status)
    {
        // Queuing moves the broadcasts onto the main thread, whatever thread delivers status.
        TUnitySingleton<LoomMgr>.Ins.QueueOnMainThread((param) =>
        {
            EventOnPayFinish evt = new EventOnPayFinish();
            // "9000" gives _Type 0, "8000" or "6004" give _Type 1, anything else gives 2; a null
            // status throws inside the queued action.
            if (status.Equals("9000"))
            {
                evt._Type = 0;
                EventSystemType.Broadcast(new EventOnMessage() { _Content = "订单支付成功", _Level = 0 });
            }
            else if (status.Equals("8000") || status.Equals("6004"))
            {
                //等待处理
                evt._Type = 1;
                EventSystemType.Broadcast(new EventOnMessage() { _Content = "订单正在处理中", _Level = 1 });
            }
            else
            {
                evt._Type = 2;
                EventSystemType.Broadcast(new EventOnMessage() { _Content = "订单支付失败", _Level = 1 });
            }
            EventSystemType.Broadcast(evt);
        });
    }

    public void WXPayResult(string status)
    {
        TUnitySingleton<LoomMgr>.Ins.QueueOnMainThread((param) =>
        {
            EventOnPayFinish evt = new EventOnPayFinish();
            // Only "0" counts as success here, so _Type is 0 or 2, never 1.
            if (status.Equals("0"))
            {
                evt._Type = 0;
                EventSystemType.Broadcast(new EventOnMessage() { _Content = "订单支付成功", _Level = 0 });
            }
            else
            {
                evt._Type = 2;
                EventSystemType.Broadcast(new EventOnMessage() { _Content = "订单支付失败", _Level = 1 });
            }
            EventSystemType.Broadcast(evt);
        });
    }

    #endregion

}

class EventOnDownloadResFinish
{
}

class EventOnCheckRes
{
    /// <summary>
    /// _Per is the only field among these four classes.
    /// </summary>
    public float _Per;
}

class EventOnCheckResFinish
{
}

class EventOnCheckResError
{
}
