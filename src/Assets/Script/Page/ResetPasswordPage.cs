/*
 * Runs the password reset screen the same way as registration. OnClickAssign validates the phone
 * number, password and verification code against the GetCode component, then SendMsg20003 sends
 * the number and the new password. OnMsg20003, registered in Awake, handles the server reply: on
 * success it returns to the login page, and on failure it shows the server message. OnOpen wipes
 * the fields and resets both the code requester and the password eye toggle.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using HelloX;
using DG.Tweening;

public class ResetPasswordPage : _BasePage
{
    public InputField Pwd;
    public InputField Tel;
    public InputField Code;
    public GameObject GetCode;
    public GameObject Eye;

    public override void Awake()
    {
        base.Awake();

        // The page stays hidden and unclickable until OnOpen fades it in.
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(20003, OnMsg20003);
    }

    private void OnMsg20003(JsonData json)
    {
        Debug.Log("--------------------" + json["code"]);
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        // Only resp_code 0 counts as success; otherwise resp_msg is appended to the failure text.
        if ((int)json["resp_code"] == 0)
        {
            TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
            TSubUnitySingleton<PageMgr>.Ins.Open("LoginPage", PageOpenAndCloseType.Normal);

            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "密码重置成功",
                _Level = 1
            });

        }
        else
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "密码重置失败:" + json["resp_msg"],
                _Level = 1
            });
        }
    }

    public override void OnClose()
    {
        base.OnClose();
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

        Pwd.text = "";
        Tel.text = "";
        Code.text = "";
        // Resetting GetCode discards the number and code from an earlier request, so they cannot
        // be reused on a later visit.
        GetCode.GetComponent<GetCode>().OnGetCodeReset();
        Eye.GetComponent<Eye>().OnResetEye();
    }

    private void OnDestroy()
    {
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(20003, OnMsg20003);
    }


    public void OnClickBack()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
        TSubUnitySingleton<PageMgr>.Ins.Open("LoginPage", PageOpenAndCloseType.Normal);
    }

    /// <summary>
    /// Checks run in order and stop at the first failure, each with its own message; unlike
    /// registration, there is no agreement tick.
    /// </summary>
    public void OnClickAssign()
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
        if (Tel.text != GetCode.GetComponent<GetCode>().telNo)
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
        if (Code.text != GetCode.GetComponent<GetCode>().code)
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "验证码错误",
                _Level = 1
            });
            return;
        }
        //验证码存活
        if (GetCode.GetComponent<GetCode>().isCodeValid == false)
        {
            EventSystemType.Broadcast(new EventOnMessage()
            {
                _Content = "验证码已过期",
                _Level = 1
            });
            return;
        }
        SendMsg20003();
    }

    /// <summary>
    /// Sends the phone number as the username with the new password; the answer arrives through
    /// OnMsg20003.
    /// </summary>
    private void SendMsg20003()
    {
        JsonData jsonData = new JsonData();
        jsonData["code"] = "20003";
        jsonData["data"] = new JsonData();
        jsonData["data"].SetJsonType(JsonType.Object);
        jsonData["data"]["username"] = Tel.text;
        jsonData["data"]["password"] = Pwd.text;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(jsonData);
    }
}
