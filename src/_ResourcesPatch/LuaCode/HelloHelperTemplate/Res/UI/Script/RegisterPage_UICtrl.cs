/*
 * Drives the registration form: a phone number, password, school, number, name and SMS code are
 * read from input fields and checked locally before a 20004 request is sent. Requesting a code
 * validates the phone and stores it in _Tel, draws a random five-digit code into _CodeNum, sends
 * it by SMS through the AliyunSMS singleton, and starts a once-per-second countdown that locks the
 * button. Submitting compares the typed account and code against _Tel and _CodeNum, so a code must
 * be requested first. The server reply to 20004 arrives through the websocket listener registered
 * in Start, which either shows the reply's error message or closes the page.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 注册界面
/// </summary>
public class RegisterPage_UICtrl : HelloPageCtrl
{
    private Button _Back;

    private InputField _Account;
    private InputField _Password;
    private InputField _School;
    private InputField _No;
    private InputField _Name;
    private InputField _Code;
    private Button _GetCodeBtn;
    private Text _GetCodeBtnText;
    /// <summary>
    /// This flag is cleared while a code countdown runs; OnClickGetCodeBtn returns early until
    /// Countdown sets it back.
    /// </summary>
    private bool _GetCodeBtnAble = true;
    private int _CurTime = 60;
    /// <summary>
    /// The phone number that the current _CodeNum was sent to; submission requires the account
    /// field to still match it.
    /// </summary>
    private string _Tel = "";
    /// <summary>
    /// The last generated code, which stays 0 until a code is requested.
    /// </summary>
    private int _CodeNum = 0;

    private Button _Check;
    private GameObject _CheckedObject;
    /// <summary>
    /// The agreement checkbox state, reset to unchecked each time the page opens.
    /// </summary>
    private bool _Checked = false;
    private Button _PrivacyBtn;
    private Button _UserBtn;

    private Button _Confirm;

    /// <summary>
    /// 初始化界面引用
    /// </summary>
    public override void Init()
	{
        base.Init();

        _Back = _View["/RegisterPage/Back"].GetComponent<Button>();

        _Account = _View["/RegisterPage/Account"].GetComponent<InputField>();
        _Password = _View["/RegisterPage/Password"].GetComponent<InputField>();
        _School = _View["/RegisterPage/School"].GetComponent<InputField>();
        _No = _View["/RegisterPage/No"].GetComponent<InputField>();
        _Name = _View["/RegisterPage/Name"].GetComponent<InputField>();
        _Code = _View["/RegisterPage/Code"].GetComponent<InputField>();
        _GetCodeBtn = _View["/RegisterPage/Code/GetCode"].GetComponent<Button>();
        _GetCodeBtnText = _View["/RegisterPage/Code/GetCode/Text"].GetComponent<Text>();

        _Check = _View["/RegisterPage/Protocol/Check"].GetComponent<Button>();
        _CheckedObject = _View["/RegisterPage/Protocol/Check/Checked"].gameObject;
        _PrivacyBtn = _View["/RegisterPage/Protocol/PrivacyProtocol"].GetComponent<Button>();
        _UserBtn = _View["/RegisterPage/Protocol/UseProtocol"].GetComponent<Button>();

        _Confirm = _View["/RegisterPage/Confirm"].GetComponent<Button>();
    }

    /// <summary>
	/// 加载
	/// </summary>
	void Start()
	{
        //  点击退出按钮
        _Back.onClick.AddListener(OnClickBack);

        //  获取验证码
        _GetCodeBtn.onClick.AddListener(OnClickGetCodeBtn);

        //  是否已读取协议
        _Check.onClick.AddListener(OnClickCheck);
        _PrivacyBtn.onClick.AddListener(OnClickPrivacy);
        _UserBtn.onClick.AddListener(OnClickUser);

        //  点击确认按钮
        _Confirm.onClick.AddListener(OnClickSubmit);

        // Server replies with message id 20004 are routed to OnMsg20004 for as long as this page
        // exists; OnDestroy removes the listener.
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(20004, OnMsg20004);
    }

    /// <summary>
    /// 销毁
    /// </summary>
    void OnDestroy()
    {
        //  点击退出按钮
        _Back.onClick.RemoveListener(OnClickBack);

        //  获取验证码
        _GetCodeBtn.onClick.RemoveListener(OnClickGetCodeBtn);

        //  是否已读取协议
        _Check.onClick.RemoveListener(OnClickCheck);

        //  点击确认按钮
        _Confirm.onClick.RemoveListener(OnClickSubmit);

        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(20004, OnMsg20004);
    }

    /// <summary>
    /// 界面打开时在此处理逻辑
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();

        //  界面渐出
        _CanvasGroup.DOFade(1, _ShowTime);
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        // Every opening requires the user to tick the agreement again.
        _Checked = false;
        _CheckedObject.SetActive(false);
    }

    /// <summary>
    /// 界面关闭前的数据处理
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();

        //  界面渐出
        _CanvasGroup.DOFade(0, _ShowTime);
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    void OnClickBack()
    {
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary();
    }

    void OnClickGetCodeBtn()
    {
        if (!_GetCodeBtnAble)
        {
            return;
        }

        string account = _Account.text;

        if (!HelloTUnitySingleton<HelloCommon>.Ins.IsTel(account))
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "手机号码错误" });

            return;
        }

        _GetCodeBtnAble = false;
        _Tel = account;
        _CodeNum = NextSecureCode();
        HelloTUnitySingleton<AliyunSMS>.Ins.SendSMS(_Tel, _CodeNum.ToString());

        _CurTime = 60;
        // Countdown runs immediately and then every second. Starting from 60 it shows 59, 58 … 0,
        // and on the call that reaches -1 it restores the label and stops.
        InvokeRepeating("Countdown", 0f, 1f);
    }

    /// <summary>
    /// 生成验证码（10000~99998）
    /// </summary>
    int NextSecureCode()
    {
        byte[] bytes = new byte[4];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        // The 32-bit random value modulo 89999 lies in 0..89998, so the code lies in 10000..99998
        // and always has five digits; for example, 123456 % 89999 = 33457 gives 43457.
        return 10000 + (int)(BitConverter.ToUInt32(bytes, 0) % 89999);
    }

    /// <summary>
    /// 获取验证码倒计时
    /// </summary>
    void Countdown()
    {
        _CurTime--;
        _GetCodeBtnText.text = _CurTime.ToString();

        if (_CurTime < 0)
        {
            _GetCodeBtnAble = true;
            _GetCodeBtnText.text = "获取验证码";

            // CancelInvoke without arguments cancels every Invoke pending on this component, not
            // only Countdown.
            CancelInvoke();
        }
    }

    void OnClickCheck()
    {
        _Checked = !_Checked;
        _CheckedObject.SetActive(_Checked);
    }

    async void OnClickPrivacy()
    {
        await HelloTUnitySingleton<HelloPage>.Ins.Show("PrivacyAgreementPage", PageOpenAndCloseType.Left);
    }

    async void OnClickUser()
    {
        await HelloTUnitySingleton<HelloPage>.Ins.Show("UserAgreementPage", PageOpenAndCloseType.Left);
    }

    void OnClickSubmit()
    {
        string account = _Account.text;
        string password = _Password.text;
        string school = _School.text;
        string no = _No.text;
        string name = _Name.text;
        string code = _Code.text;

        if (!HelloTUnitySingleton<HelloCommon>.Ins.IsTel(account))
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "请输入正确的手机号码"});

            return;
        }

        // _Tel only holds a number after a code was sent to it, so a number changed after
        // requesting a code is rejected here.
        if (!account.Equals(_Tel))
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "请先获取验证码" });

            return;
        }

        if (!HelloTUnitySingleton<HelloCommon>.Ins.IsPwd(password))
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "密码为6~16位字符" });

            return;
        }

        // The code is compared only with the _CodeNum kept on this page; it is not passed to
        // SendMsg20004.
        if (code.Equals("") || !code.Equals(_CodeNum.ToString()))
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "验证码错误" });

            return;
        }

        if (!_Checked)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "阅读并同意协议" });

            return;
        }

        // This line is reached only once all checks pass; the result comes back asynchronously in
        // OnMsg20004.
        HelloTUnitySingleton<HelloMessage>.Ins.SendMsg20004(account, password, school, no, name);
    }

    void OnMsg20004(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg20004");

        // A non-zero resp_code means failure, and its resp_msg text is shown as-is; success shows
        // a message and closes the page.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = json["resp_msg"].ToString() });

            return;
        }

        HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.INFO, title = "成功!", message = "新用户注册成功" });

        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary();
    }
}
