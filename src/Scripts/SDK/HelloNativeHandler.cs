/*
 * Forwards calls to the current Android activity and handles the results that come back. Awake
 * caches that activity, and the Call methods invoke Java methods on it by name. GetImagePath
 * uploads a chosen image under a new GUID file name, then reports the stored path through
 * SendMsg20002. PayResult and WXPayResult queue their work through HelloLoom, show a message, and
 * broadcast EventOnPayFinish.
 */
using UnityEngine;

public class HelloNative : HelloTUnitySingleton<HelloNative> {
    AndroidJavaClass _AJC;
    AndroidJavaObject _AJO;

	/// <summary>
	/// _AJO is set only here, so every Call method depends on Awake having run first.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
        _AJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        _AJO = _AJC.GetStatic<AndroidJavaObject>("currentActivity");
    }

	public void CallInstall(string apk)
	{
		_AJO.Call("InstallAPK", apk);
    }

	public void CallNativePay(string info)
	{
        // Each payment gets its own listener object passed to the Java side.
        SDKCallbackListener _SDKCallback = new SDKCallbackListener();
        _AJO.Call("CallPay", _SDKCallback, info);
    }

    public void CallWXNativePay(string info)
    {
        SDKWXCallbackListener _SDKWXCallback = new SDKWXCallbackListener();
        _AJO.Call("CallWXPay", _SDKWXCallback, info);
    }

    public void OpenGallery()
    {
        _AJO.Call("OpenGallery");
    }

    public void GetImagePath(string imagePath)
    {
        // The route is picked by an exact string match on UserInfo.ip; any other value uses the
        // HTTP upload branch.
        if (HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip.Equals("http://ayhx5.lanrador.com"))
        {
            string path = "UserInfo/Avatar/";
            string ex = System.IO.Path.GetExtension(imagePath);
            // For "photo.png" the key is "UserInfo/Avatar/<guid>.png", and the message sends it
            // with a leading "/".
            string key = path + System.Guid.NewGuid().ToString() + ex;
            string file = imagePath;

            HelloDebugger.Log(" KEY ==>> " + key);
            HelloDebugger.Log(" FILE ==>> " + file);
            HelloTUnitySingleton<AliyunOSS>.Ins.UploadFile1(key, file, OnBegin, OnFaield, OnSuccess, null);

            void OnBegin(object obj)
            {

            }

            void OnFaield(object obj)
            {

            }

            void OnSuccess(object obj)
            {
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg20002("/" + key);
            }
        }
        else
        {
            string uploadUrl = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + "/" + "upload/UserInfo/Avatar";
            string filePath = imagePath;
            string fileExtension = System.IO.Path.GetExtension(imagePath);
            string filename = System.Guid.NewGuid().ToString() + fileExtension;

            // ".jpg" gives "image/jpg"; a file with no extension gives an empty string and a null
            // content type.
            string contentType = fileExtension.Length > 0 ? "image/" + fileExtension.Substring(1) : null;
            HelloTUnitySingleton<HelloCommon>.Ins.UploadFileAsync(uploadUrl, filePath, filename, contentType, null, delegate {
                HelloTUnitySingleton<HelloMessage>.Ins.SendMsg20002("/UserInfo/Avatar/" + filename);
            });
        }
    }

    /// <summary>
    /// "9000" sets type 0 and switches to ResourceDetailPage before the message; "8000" and "6004"
    /// set type 1; anything else sets type 2. EventOnPayFinish is broadcast last in every branch.
    /// </summary>
    public void PayResult(string status)
    {
        HelloTUnitySingleton<HelloLoom>.Ins.QueueOnMainThread(
             async (obj) =>
             {
                 EventOnPayFinish _E = new EventOnPayFinish();
                 if (status.Equals("9000"))
                 {
                     _E._Type = 0;
                     HelloTUnitySingleton<HelloState>.Ins.SetCurBookFlag(1);
                     await HelloTUnitySingleton<HelloPage>.Ins.CloseAndShow("ResourceDetailPage", PageOpenAndCloseType.Right, PageOpenAndCloseType.Left);
                     HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.INFO, title = "成功!", message = "订单支付成功" });
                 }
                 else if (status.Equals("8000") || status.Equals("6004"))
                 {
                     _E._Type = 1;
                     HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.WARNING, title = "成功!", message = "订单正在处理中" });
                 }
                 else
                 {
                     _E._Type = 2;
                     HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "失败!", message = "订单支付失败" });
                 }
                 HelloEventSystem.Broadcast(_E);
             }, null
        );
    }

    public void WXPayResult(string status)
    {
        HelloTUnitySingleton<HelloLoom>.Ins.QueueOnMainThread(
            async (obj) =>
            {
                EventOnPayFinish _E = new EventOnPayFinish();
                // Only "0" counts as success here; every other status sets type 2.
                if (status.Equals("0"))
                {
                    _E._Type = 0;
                    HelloTUnitySingleton<HelloState>.Ins.SetCurBookFlag(1);
                    await HelloTUnitySingleton<HelloPage>.Ins.CloseAndShow("ResourceDetailPage", PageOpenAndCloseType.Right, PageOpenAndCloseType.Left);
                    HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.INFO, title = "成功!", message = "订单支付成功" });
                }
                else
                {
                    _E._Type = 2;
                    HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "失败!", message = "订单支付失败" });
                }
                HelloEventSystem.Broadcast(_E);
            }, null
        );
    }
}
