/*
 * Drives the registration screen. OnClickRegister checks the phone number, password, SMS code and
 * agreement tick in a fixed order, and only when all of them pass does SendMsg20004 send the
 * number and password over the shared websocket. The reply arrives later in OnMsg20004, which
 * Awake registers and OnDestroy removes; on success it swaps this page for the login page. The SMS
 * component holds the number and code from the code request, and the checks compare the typed
 * fields against them. OnOpen clears every input and the agreement state each time the page is
 * shown.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using HelloX;
using DG.Tweening;

public class RegisterPage : _BasePage
{
    public InputField Pwd;
    public InputField Tel;
    public InputField Code;
    public GameObject Sms;
    /// <summary>
    /// Set only by OnClickTickBtn and reset to false on every OnOpen; registration is refused while
    /// it is false.
    /// </summary>
    bool IsAgree = false;
    public GameObject Hide;
    public GameObject Show;
    public GameObject Eye;

    public override void Awake()
    {
        base.Awake();

        // The page starts fully hidden and unclickable; OnOpen fades it in and enables input
        // again.
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(20004, OnMsg20004);
    }

    private void OnMsg20004(JsonData json)
    {
        Debug.Log("--------------------" + json["code"]);
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        // A resp_code of 0 means success; any other value shows the server's resp_msg after the
        // failure text.
        if ((int)json["resp_code"] == 0)
        {
            // Closes this page before opening the login page, so the user lands on login with the
            // form left behind.
            TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
            TSubUnitySingleton<PageMgr>.Ins.Open("LoginPage", PageOpenAndCloseType.Normal);

            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "注册成功",
                _Level = 1
            });

        }
        else
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "注册失败:" + json["resp_msg"],
                _Level = 1
            });
        }

    }

    private void OnDestroy()
    {
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(20004, OnMsg20004);
    }

    public override void OnClose()
    {
        base.OnClose();
        // Input is blocked at once while the fade runs, so no click lands on a page that is going
        // away.
        _CanvasGroup.DOFade(0, _PageQuickSwitchTime);
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    public override void OnOpen()
    {
        base.OnOpen();
        _CanvasGroup.DOFade(1, _PageQuickSwitchTime);
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        //重置全部值
        Pwd.text = "";
        Tel.text = "";
        Code.text = "";
        // The SMS component is reset too, so a code requested on an earlier visit cannot satisfy
        // the checks in OnClickRegister.
        Sms.GetComponent<SMS>().ResetSMS();
        IsAgree = false;
        Hide.SetActive(true);
        Show.SetActive(false);
        Eye.GetComponent<Eye>().OnResetEye();
    }
    public void OnClickBack()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
        TSubUnitySingleton<PageMgr>.Ins.Open("LoginPage", PageOpenAndCloseType.Normal);
    }
    /// <summary>
    /// Each check broadcasts its own message and returns, so only the first failing rule is
    /// reported; e.g. a 5-character password with a wrong code reports only the password.
    /// </summary>
    public void OnClickRegister()
    {

        //手机号合法
        if (!TSingleton<RegularVerification>.Ins.UserTelNumeIsLegal(Tel.text))
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "请输入正确格式的手机号码",
                _Level = 1
            });
            return;
        }
        //判断获取验证码时的手机号和输入的是否一致
        if (Tel.text != Sms.GetComponent<SMS>().telNo)
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "手机号错误",
                _Level = 1
            });
            return;
        }
        //密码长度合法
        if (Pwd.text.Length < 6 || Pwd.text.Length > 18)
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "密码不合法,应为6-18个字母或数字的组合",
                _Level = 1
            });
            return;
        }
        //密码合法
        if (!TSingleton<RegularVerification>.Ins.UserPasswordIsLegal(Pwd.text))
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "密码不合法,应为6-18个字母或数字的组合",
                _Level = 1
            });
            return;
        }
        //验证码正确
        if (Code.text != Sms.GetComponent<SMS>().code)
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "验证码错误",
                _Level = 1
            });
            return;
        }
        //验证码存活
        if (Sms.GetComponent<SMS>().isCodeValid == false)
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "验证码已过期",
                _Level = 1
            });
            return;
        }
        //已阅读和隐私政策
        if (IsAgree == false)
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "请阅读并同意底部的声明与政策",
                _Level = 1
            });
            return;
        }
        SendMsg20004();
    }
    /// <summary>
    /// The phone number doubles as the username; the result comes back through OnMsg20004 rather
    /// than from this call.
    /// </summary>
    private void SendMsg20004()
    {
        JsonData jsonData = new JsonData();
        jsonData["code"] = "20004";
        jsonData["data"] = new JsonData();
        jsonData["data"].SetJsonType(JsonType.Object);
        jsonData["data"]["username"] = Tel.text;
        jsonData["data"]["password"] = Pwd.text;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(jsonData);
    }
    public void OnClickTickBtn()
    {
        // Each click flips the state; Hide and Show are the two visuals of the tick box, and
        // exactly one of them is active.
        IsAgree = !IsAgree;
        if (IsAgree)
        {
            Hide.SetActive(false);
            Show.SetActive(true);
        }
        else
        {
            Hide.SetActive(true);
            Show.SetActive(false);
        }

    }
    public void OnClickUseAgreement()
    {
        // Opened on top with a right shift, so this page and its typed values stay underneath.
        TSubUnitySingleton<PageMgr>.Ins.Open("UseAgreementPage", PageOpenAndCloseType.RightShift);
    }
    public void OnClickPrivacyAgreement()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("PrivacyAgreementPage", PageOpenAndCloseType.RightShift);
    }
}
