/*
 * Drives a sign-up page where the user requests a five-digit code by SMS, waits out a resend
 * countdown, then submits phone number, password, code and agreement tick. The code and the number
 * it was sent to are kept in fields and checked in OnClickOK before message 20004 goes to the
 * server. The server's reply reaches the listener registered in Awake, which shows the result and
 * closes the page on success.
 */
using LitJson;
using UnityEngine;
using Hello;
using System;
using UnityEngine.UI;
using TMPro;

public class PageSignUp : HelloPageBase
{
    public TMP_InputField _Tel;
    /// <summary>
    /// Number the last code was sent to; submitting requires the entered number to equal it.
    /// </summary>
    string _TelNum;
    public TMP_InputField _Pwd;
    public TMP_InputField _Code;
    public Button _BtnGetCode;
    public TextMeshProUGUI _Time;
    /// <summary>
    /// Last generated code, -1 until one is requested, so no entered code can match before then.
    /// </summary>
    int _CodeNum = -1;
    /// <summary>
    /// Seconds left in the resend countdown.
    /// </summary>
    int _TimeNum = -1;

    public GameObject _CheckedObject;
    bool _Checked;

    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
        // Stops a countdown left running from an earlier visit; the stored code and number are
        // kept.
        CancelInvoke("TimeChange");
        _BtnGetCode.gameObject.SetActive(true);
        _Time.gameObject.SetActive(false);
        _Checked = false;
        _CheckedObject.SetActive(false);
    }

    public override void OnClose()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    private void Awake()
    {
        Init();
        HelloPage.Load(gameObject.name, this);

        // Paired with the removal in OnDestroy so the handler is not called after this object is
        // destroyed.
        HelloWebsocket.Ins.AddMsgListener(20004, OnMsg20004);
    }

    private void OnDestroy()
    {
        HelloWebsocket.Ins.DelMsgListener(20004, OnMsg20004);
    }

    public void OnClickBack()
    {
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }

    public void OnClickGetCode()
    {
        _TelNum = _Tel.text;
        if (!HelloUtils.Ins.IsTel(_TelNum)) { HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "错误!", _Tips = "手机号码错误！" }); return; }

        // A new request replaces the previous code, so only the latest one is accepted.
        _CodeNum = CreateCode();
        AliyunSMS.Ins.SendSMS(_TelNum, _CodeNum.ToString());

        _BtnGetCode.gameObject.SetActive(false);
        _Time.gameObject.SetActive(true);
        _TimeNum = 59;
        _Time.text = "重新获取(" + _TimeNum + ")";
        // First tick after one second, then every second; TimeChange shows 59 down to 0 and
        // restores the button on the tick after 0, about 60 seconds after the click.
        InvokeRepeating("TimeChange", 1, 1);
        HelloEventSystem.Broadcast(new EventShowSuccess() { _Title = "成功", _Tips = "已发送验证码！" });
    }

    int CreateCode()
    {
        byte[] bytes = new byte[4];
        using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            rng.GetBytes(bytes);
        }
        // The remainder is 0 to 89998, giving codes 10000 to 99998; for example, a raw value of
        // 90000 leaves 1 and yields 10001.
        return 10000 + (int)(BitConverter.ToUInt32(bytes, 0) % 89999u);
    }

    void TimeChange()
    {
        if (_TimeNum == 0) { CancelInvoke("TimeChange"); _BtnGetCode.gameObject.SetActive(true); _Time.gameObject.SetActive(false); return; }

        _TimeNum--;
        _Time.text = "重新获取(" + _TimeNum + ")";
    }

    public void OnClickAgree()
    {
        _Checked = !_Checked;
        if (_Checked) { _CheckedObject.SetActive(true); }
        else { _CheckedObject.SetActive(false); }
    }

    public void OnClickBtnUsing()
    {
        HelloPage.Ins.ShowSecondaryPage("PageUsing", PageOpenAndCloseType.Normal);
    }

    public void OnClickBtnPrivacy()
    {
        HelloPage.Ins.ShowSecondaryPage("PagePrivacy", PageOpenAndCloseType.Normal);
    }

    public void OnClickOK()
    {
        string tel = _Tel.text;
        string pwd = _Pwd.text;
        string code = _Code.text;

        if (!HelloUtils.Ins.IsTel(tel)) { HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "错误!", _Tips = "请输入正确的手机号码！" }); return; }
        if (!tel.Equals(_TelNum)) { HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "错误!", _Tips = "请先获取验证码！" }); return; }
        if (!HelloUtils.Ins.IsPwd(pwd)) { HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "错误!", _Tips = "密码为6~16位字符！" }); return; }
        // Empty input is rejected outright; otherwise it must equal the decimal text of the stored
        // code.
        if (code.Equals("") || !code.Equals(_CodeNum.ToString())) { HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "错误!", _Tips = "验证码错误！" }); return; }
        if (!_Checked) { HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "错误!", _Tips = "阅读并同意协议！" }); return; }

        
        HelloMessage.Ins.SendMsg20004(tel, pwd);
    }

    void OnMsg20004(JsonData json)
    {
        Debug.Log("----------------------------------------- OnMsg20004");

        // A nonzero resp_code counts as failure and its resp_msg is shown; zero means the account
        // was created.
        if ((int)json["resp_code"] != 0) { HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "提示", _Tips = json["resp_msg"].ToString() }); Debug.Log("服务器错误：" + json["resp_msg"].ToString()); }
        else
        {
            HelloEventSystem.Broadcast(new EventShowSuccess() { _Title = "成功", _Tips = "注册账号成功！" });
            HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
        }
    }
}
