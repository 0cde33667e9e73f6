/*
 * Resets a password using an SMS code checked on the device. OnClickGetCode validates the phone
 * number, remembers it, makes a five-digit code, sends it, and starts a once-per-second countdown
 * that hides the resend button. OnClickOK checks the number, password and typed code against the
 * stored ones before sending request 20003. OnMsg20003 closes the page on success.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Hello;

public class PageForget : HelloPageBase
{
    public TMP_InputField _Tel;
    /// <summary>
    /// Number the last code was sent to; OnClickOK refuses any other number.
    /// </summary>
    private string _TelNum;
    public TMP_InputField _Pwd;
    public TMP_InputField _Code;
    public Button _BtnGetCode;
    public TextMeshProUGUI _Time;

    /// <summary>
    /// _CodeNum is -1 before any code is sent; _TimeNum holds the seconds left in the countdown.
    /// </summary>
    private int _CodeNum = -1;
    private int _TimeNum = -1;

    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        _BtnGetCode.gameObject.SetActive(true);
        _Time.gameObject.SetActive(false);
    }
    public override void OnClose()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    void Awake()
    {
        Init();
        HelloPage.Load(gameObject.name, this);

        HelloWebsocket.Ins.AddMsgListener(20003, OnMsg20003);
    }
    void OnDestroy()
    {
        HelloWebsocket.Ins.DelMsgListener(20003, OnMsg20003);
    }

    public void OnClickBack()
    {
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }

    public void OnClickGetCode()
    {
        _TelNum = _Tel.text;
        if (!HelloUtils.Ins.IsTel(_TelNum))
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = "手机号码错误！" });
            return;
        }

        using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            byte[] bytes = new byte[4];
            rng.GetBytes(bytes);
            // ToUInt32 % 89999 gives 0 to 89998, so the code falls between 10000 and 99998 and
            // always has five digits. For example, a raw value of 100000 gives 10000 + 10001 =
            // 20001.
            _CodeNum = 10000 + (int)(System.BitConverter.ToUInt32(bytes, 0) % 89999u);
        }
        AliyunSMS.Ins.SendSMS(_TelNum, _CodeNum.ToString());

        _BtnGetCode.gameObject.SetActive(false);
        _Time.gameObject.SetActive(true);
        _TimeNum = 59;
        _Time.text = "重新获取(" + _TimeNum + ")";
        // The first tick comes after one second, then one every second until TimeChange cancels
        // itself.
        InvokeRepeating("TimeChange", 1, 1);

        HelloEventSystem.Broadcast(new EventShowSuccess { _Title = "成功", _Tips = "已发送验证码！" });
    }
    void TimeChange()
    {
        // The label counts from 59 down to 0 over 59 ticks. The tick after it shows 0 cancels the
        // repeat and restores the button, about 60 seconds after sending.
        if (_TimeNum == 0)
        {
            CancelInvoke("TimeChange");
            _BtnGetCode.gameObject.SetActive(true);
            _Time.gameObject.SetActive(false);
            return;
        }
        --_TimeNum;
        _Time.text = "重新获取(" + _TimeNum + ")";
    }

    public void OnClickOK()
    {
        string telNum = _Tel.text;
        string pwd = _Pwd.text;
        string codeNum = _Code.text;

        if (!HelloUtils.Ins.IsTel(telNum))
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = "请输入正确的手机号码！" });
            return;
        }
        if (!telNum.Equals(_TelNum))
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = "请先获取验证码！" });
            return;
        }
        if (!HelloUtils.Ins.IsPwd(pwd))
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = "密码为6~16位字符！" });
            return;
        }
        // The typed code must match the stored code's text exactly.
        if (codeNum.Equals("") || !codeNum.Equals(_CodeNum.ToString()))
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = "验证码错误！" });
            return;
        }

        HelloMessage.Ins.SendMsg20003(telNum, pwd);
    }

    void OnMsg20003(LitJson.JsonData json)
    {
        Debug.Log("----------------------------------------- OnMsg20003");
        // On failure the page stays open so the user can try again.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "提示", _Tips = json["resp_msg"].ToString() });
            Debug.Log("服务器错误：" + json["resp_msg"].ToString());
            return;
        }
        HelloEventSystem.Broadcast(new EventShowSuccess { _Title = "成功", _Tips = "修改密码成功！" });
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }
}
