/*
 * Changes the user's phone number after SMS verification. The page creates a five-digit code
 * itself, sends it to the new number, and starts a 61-second resend countdown and a 300-second
 * expiry timer. On submit it checks the password, the number and the code locally, then sends
 * 20001 with the new number and the password. The 20001 reply shows a message and closes the page
 * on success. Sliding in from the right clears the inputs and the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using DG.Tweening;
using HelloX;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ChangeTelPage : _BasePage
{
    public Button GetCode;
    public InputField PassInput;
    public InputField NewTelInput;
    public InputField VerifyCodeInput;
    public GameObject PassEye;
    public Text GetCodeText;
    /// <summary>
    /// Seconds left before a code can be requested again; OnTimeDown counts it down once a second.
    /// </summary>
    private int _Time = 61;
    private bool _TimeDown;
    private string telNo = "";
    public string code = "";
    /// <summary>
    /// Cleared by VerifyCodeTimer 300 seconds after the last code was made; OnClickAssign rejects
    /// the code once this is false.
    /// </summary>
    public bool isCodeValid = true;
    private Coroutine _VerifyCodeTimer;
    private static readonly RandomNumberGenerator CodeRng = RandomNumberGenerator.Create();

    public override void Awake()
    {
        base.Awake();
        _CanvasGroup.alpha = 1.0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.anchoredPosition = new Vector2(750, 0);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(20001, OnMsg20001);
    }

    void OnMsg20001(JsonData json)
    {
        Debug.Log("--------------------" + json["code"]);
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int) json["resp_code"] == 0)
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "手机号修改成功", _Level = 1});
            TSubUnitySingleton<PageMgr>.Ins.Close();
        }
        else
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "手机号修改失败:" + json["resp_msg"], _Level = 1});
        }
    }

    private void OnDestroy()
    {
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(20001, OnMsg20001);
    }

    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();
        _RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
        PassInput.text = "";
        NewTelInput.text = "";
        VerifyCodeInput.text = "";
        GetCode.interactable = true;
        _TimeDown = false;
        GetCodeText.text = "获取验证码";
        // Stops a running OnTimeDown countdown so that the button text and state just reset stay
        // that way.
        CancelInvoke();
        PassEye.GetComponent<Eye>().OnResetEye();
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.DOAnchorPosX(750, _PageSwitchTime);
    }

    public void OnClickReturn()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close();
    } 
    
    public void OnClickGetCode()
    {
        if (_TimeDown)
            return;

        if (!TSingleton<RegularVerification>.Ins.UserTelNumeIsLegal(NewTelInput.text))
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "请输入正确格式的手机号码", _Level = 1});
            return;
        }

        code = "";
        isCodeValid = true;
        // Each digit is drawn separately, so codes can start with 0; for example, 0, 4, 7, 1, 9
        // gives "04719".
        for (var i = 0; i < 5; i++)
            code += NextCodeDigit();
        telNo = NewTelInput.text;
        // A new code restarts the expiry timer, so the five minutes count from this code.
        if (_VerifyCodeTimer != null)
            StopCoroutine(_VerifyCodeTimer);
        _VerifyCodeTimer = StartCoroutine(VerifyCodeTimer());
        GetCode.interactable = false;
        _TimeDown = true;
        _Time = 61;
        TSingleton<AliyunSMS>.Ins.SendSMS(telNo, code);
        // The first tick runs at once: 61 becomes 60 at 0 s, 0 is reached at 60 s, and the tick at
        // 61 s stops the countdown and re-enables the button.
        InvokeRepeating("OnTimeDown", 0, 1);
    }

    private static int NextCodeDigit()
    {
        var bytes = new byte[1];
        do
        {
            CodeRng.GetBytes(bytes);
        } while (bytes[0] >= 250);
        return bytes[0] % 10;
    }

    private void OnTimeDown()
    {
        if (_Time == 0)
        {
            CancelInvoke("OnTimeDown");
            GetCode.interactable = true;
            _TimeDown = false;
            GetCodeText.text = "获取验证码";
        }
        else
        {
            _Time--;
            GetCodeText.text = _Time + "s后重新获取";
        }
    }
    
   
    public void OnClickAssign()
    {
        if (PassInput.text.Length < 6 || PassInput.text.Length > 18)
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "密码不合法,应为6-18个字母或数字的组合", _Level = 1});
            return;
        }
        if (!TSingleton<RegularVerification>.Ins.UserPasswordIsLegal(PassInput.text))
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "密码不合法,应为6-18个字母或数字的组合", _Level = 1});
            return;
        }

        if (!TSingleton<RegularVerification>.Ins.UserTelNumeIsLegal(NewTelInput.text))
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "请输入正确格式的手机号码", _Level = 1});
            return;
        }

        // The number must be the one the code went to; with no code requested telNo is empty, and
        // any legal number fails here.
        if (NewTelInput.text != telNo)
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "手机号错误", _Level = 1});
            return;
        }
        if (VerifyCodeInput.text != code)
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "验证码错误", _Level = 1});
            return;
        }

        if (!isCodeValid)
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "验证码已过期", _Level = 1});
            return;
        }

        // The stored Tel preference is read as the current number.
        if (NewTelInput.text == PlayerPrefs.GetString("Tel"))
        {
            EventSystemType.Broadcast(new EventOnMessage {_Content = "新手机号不能与旧手机号相同", _Level = 1});
            return;
        }

        SendMsg20001();
    }

    private IEnumerator VerifyCodeTimer()
    {
        yield return new WaitForSeconds(300);
        isCodeValid = false;
    }

    private void SendMsg20001()
    {
        var json = new JsonData();
        json["code"] = 20001;
        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);
        // The new number is sent under the username key along with the entered password.
        json["data"]["username"] = NewTelInput.text;
        json["data"]["password"] = PassInput.text;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }
}
