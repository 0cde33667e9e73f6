/*
 * The send-code button on the reset-password page. After checking the phone number, it builds a
 * five-digit code, sends it by SMS and locks the button for a 60-second countdown. It also starts
 * a five-minute timer that clears isCodeValid. code, telNo and isCodeValid are public fields
 * holding the values from the latest send.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetCode : MonoBehaviour
{
    private int _Time = 61;
    public Text _Text;
    public Button _Button;
    public string code = "";
    public string telNo = "";
    private bool _TimeDown = false;
    public bool isCodeValid = true;
    public GameObject ResetPasswordPage;
    private Coroutine _VerifyCodeCoroutine;

    public void OnClick()
    {
        if (_TimeDown)
            return;
        if(!TSingleton<RegularVerification>.Ins.UserTelNumeIsLegal(ResetPasswordPage.GetComponent<ResetPasswordPage>().Tel.text))
        {
            HelloX.EventSystemType.Broadcast(new EventOnMessage() { _Content = "请输入正确格式的手机号码", _Level = (int)EventOnMessage.Level.Warning });
            return;
        }
        isCodeValid = true;
        code = "";
        using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            var buffer = new byte[4];
            for (var i = 0; i < 5; i++)
            {
                rng.GetBytes(buffer);
                // Each digit is a random 32-bit value modulo 10, appended as text, so leading
                // zeros are kept.
                code += System.BitConverter.ToUInt32(buffer, 0) % 10;
            }
        }
        telNo = ResetPasswordPage.GetComponent<ResetPasswordPage>().Tel.text;
        if (_VerifyCodeCoroutine != null)
            StopCoroutine(_VerifyCodeCoroutine);
        _VerifyCodeCoroutine = StartCoroutine(VerifyCodeTimer());
        _Button.interactable = false;
        _TimeDown = true;
        // The first OnTimeDown runs at once and drops this to 60. The label then counts from 60s
        // to 0s, and the button returns one tick later.
        _Time = 61;
        TSingleton<AliyunSMS>.Ins.SendSMS(telNo, code);
        InvokeRepeating("OnTimeDown", 0f, 1f);
    }

    void OnTimeDown()
    {
        if (_Time == 0)
        {
            _Button.interactable = true;
            _TimeDown = false;
            _Text.text = "获取验证码";
            CancelInvoke("OnTimeDown");
            return;
        }
        _Time--;
        _Text.text = _Time + "s后重新获取";
    }

    IEnumerator VerifyCodeTimer()
    {

        yield return new WaitForSeconds(5 * 60);
        isCodeValid = false;

    }

    public void OnGetCodeReset()
    {
        _Button.interactable = true;
        _TimeDown = false;
        _Text.text = "获取验证码";
        // Cancels the countdown but does not stop the five-minute validity timer.
        CancelInvoke();
    }

}
