/*
 * Drives a page where the user enters an old password, a new phone number and an SMS code to
 * change the phone number. Requesting a code validates the number, draws a random five-digit code,
 * sends it by SMS and starts a one-second countdown that locks the button. Submitting checks the
 * inputs locally against the stored number and code, then sends message 20001. The reply handler
 * reports the result and, on success, closes the page.
 */
using System;
using System.Security.Cryptography;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ModifyTelPage_UICtrl : HelloPageCtrl
{
    private Button _Back;
    private InputField _OldPwd;
    private InputField _NewTel;
    private InputField _Code;
    private Button _GetCodeBtn;
    private Text _GetCodeBtnText;
    /// <summary>
    /// Last code sent by SMS; submit compares the typed code against its decimal text.
    /// </summary>
    private int _CodeNum;
    private Button _Submit;

    /// <summary>
    /// Cleared while a code request is counting down; Countdown sets it again when the count runs
    /// out.
    /// </summary>
    private bool _GetCodeBtnAble = true;
    private int _CurTime = 60;
    /// <summary>
    /// Number the last code was sent to; submit rejects any other number, so a number that never
    /// received a code fails.
    /// </summary>
    private string _Tel = "";
    public override void Init()
    {
        base.Init();
        this._Back = this._View["/ModifyTelPage/Back"].GetComponent<Button>();
        this._OldPwd = this._View["/ModifyTelPage/OldPwd"].GetComponent<InputField>();
        this._NewTel = this._View["/ModifyTelPage/NewTel"].GetComponent<InputField>();
        this._Code = this._View["/ModifyTelPage/Code"].GetComponent<InputField>();
        this._GetCodeBtn = this._View["/ModifyTelPage/GetCodeBtn"].GetComponent<Button>();
        this._GetCodeBtnText = this._View["/ModifyTelPage/GetCodeBtn/Text"].GetComponent<Text>();
        this._Submit = this._View["/ModifyTelPage/Submit"].GetComponent<Button>();
    }

    private void Start()
    {
        this._Back.onClick.AddListener(this.OnClickBack);
        this._GetCodeBtn.onClick.AddListener(this.OnClickGetCodeBtn);
        this._Submit.onClick.AddListener(this.OnClickSubmit);
        // Replies to message 20001 arrive here; OnDestroy removes the same listener so the shared
        // socket singleton stops calling into this page.
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(20001, this.OnMsg20001);
    }

    private void OnDestroy()
    {
        this._Back.onClick.RemoveListener(this.OnClickBack);
        this._GetCodeBtn.onClick.RemoveListener(this.OnClickGetCodeBtn);
        this._Submit.onClick.RemoveListener(this.OnClickSubmit);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(20001, this.OnMsg20001);
    }

    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();
        // Starting one screen width to the right and tweening x to 0 slides the page in from the
        // right; Submit is re-enabled in case an earlier request left it disabled.
        this._Self.anchoredPosition = new Vector2(_ScreenWidth, 0);
        this._Self.DOAnchorPosX(0, _ShowTime, false);
        this._CanvasGroup.alpha = 1;
        this._CanvasGroup.interactable = true;
        this._CanvasGroup.blocksRaycasts = true;
        _Submit.interactable = true;
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();
        this._Self.anchoredPosition = new Vector2(0, 0);
        // Input stays enabled during the slide out and is turned off only once the tween
        // completes.
        this._Self.DOAnchorPosX(_ScreenWidth, _ShowTime, false).onComplete = delegate()
        {
            this._CanvasGroup.alpha = 0;
            this._CanvasGroup.interactable = false;
            this._CanvasGroup.blocksRaycasts = false;
        };
    }

    private void OnClickBack()
    {
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }

    private void OnClickGetCodeBtn()
    {
        if (!this._GetCodeBtnAble)
        {
            return;
        }
        string tel = this._NewTel.text;
        if (!HelloTUnitySingleton<HelloCommon>.Ins.IsTel(tel))
        {
            HelloEventSystem.Broadcast(new EventShowMessage()
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "手机号码错误"
            });
            return;
        }
        // Locking here blocks repeat sends until the countdown ends.
        this._GetCodeBtnAble = false;
        this._Tel = tel;
        this._CodeNum = NextCode();
        HelloTUnitySingleton<AliyunSMS>.Ins.SendSMS(this._Tel, _CodeNum.ToString());

        this._CurTime = 60;
        // With zero delay the first tick runs at once, so the label shows 59 immediately.
        this.InvokeRepeating("Countdown", 0, 1f);

    }

    private static int NextCode()
    {
        byte[] bytes = new byte[4];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        // The random uint modulo 89999 lies in 0..89998, so the code ranges over 10000..99998 and
        // always has five digits.
        return 10000 + (int)(BitConverter.ToUInt32(bytes, 0) % 89999u);
    }

    private void Countdown()
    {
        this._CurTime--;
        this._GetCodeBtnText.text = this._CurTime.ToString();
        // Starting from 60, the ticks show 59 down to 0; the 61st tick brings the count to -1,
        // which restores the button and its label. CancelInvoke with no argument stops every
        // Invoke on this component.
        if (this._CurTime < 0)
        {
            this._GetCodeBtnAble = true;
            this._GetCodeBtnText.text = "获取验证码";
            this.CancelInvoke();
        }
    }

    private void OnClickSubmit()
    {
        string oldPwd = this._OldPwd.text;
        string tel = this._NewTel.text;
        string code = this._Code.text;
        if (!HelloTUnitySingleton<HelloCommon>.Ins.IsTel(tel))
        {
            HelloEventSystem.Broadcast(new EventShowMessage()
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "请输入正确的手机号码"
            });
            return;
        }
        // Ensures the code being checked was sent to this exact number, not to one edited after
        // the request.
        if (!tel.Equals(this._Tel))
        {
            HelloEventSystem.Broadcast(new EventShowMessage()
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "请先获取验证码"
            });
            return;
        }

        if (!HelloTUnitySingleton<HelloCommon>.Ins.IsPwd(oldPwd))
        {
            HelloEventSystem.Broadcast(new EventShowMessage()
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "密码为6~16位字符"
            });
            return;
        }

        // The typed code must equal the decimal text of the last sent code; only the old password
        // and the number go to the server.
        if (code.Equals("") || !code.Equals(this._CodeNum.ToString()))
        {
            HelloEventSystem.Broadcast(new EventShowMessage()
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "验证码错误"
            });
            return;
        }
        HelloTUnitySingleton<HelloMessage>.Ins.SendMsg20001(oldPwd, tel);
        // Disabled to block duplicate submits until the 20001 reply re-enables it.
        _Submit.interactable = false;
    }

    private void OnMsg20001(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg20001");
        // Any nonzero resp_code is a failure, and its resp_msg text is shown to the user.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage()
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = json["resp_msg"].ToString()
            });
            this._Submit.interactable = true;
            return;
        }
        HelloEventSystem.Broadcast(new EventShowMessage()
        {
            type = HMessageType.INFO,
            title = "成功!",
            message = "修改手机成功"
        });

        this._Submit.interactable = true;
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }
}
