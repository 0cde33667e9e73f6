using UnityEngine;

// Stand-ins for the callbacks that the phone's pay SDKs (Alipay, WeChat) are handed: the SDKs can't be had here, so no result ever comes back through them.
public class SDKCallbackListener : AndroidJavaProxy
{
    public SDKCallbackListener() : base("com.lanrador.pay.PayCallback")
    {
    }
}

public class SDKWXCallbackListener : AndroidJavaProxy
{
    public SDKWXCallbackListener() : base("com.lanrador.pay.WXPayCallback")
    {
    }
}
