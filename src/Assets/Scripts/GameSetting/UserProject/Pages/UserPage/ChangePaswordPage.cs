/*
 * Password change page that slides in from the right and sends the old and new passwords as socket
 * message 20011. OnClickAssign checks both passwords before sending. OnMsg20011 shows the result
 * and closes the page on success. Each slide-in clears the fields and resets the show-password
 * toggles.
 */
using DG.Tweening;
using GallaRio;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ChangePaswordPage : _BasePage
{
    public InputField OldPassword;
    public InputField NewPassword;
    public Button AssignBtn;
    public GameObject OldPassEye;
    public GameObject NewPassEye;
    public override void Awake()
    {
        base.Awake();

        // Opaque but parked off-screen at x 750 and ignoring input until OnRightShiftIn.
        this._CanvasGroup.alpha = 1;
        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;


        this._RectTransform.anchoredPosition = new Vector2(750, 0);

        XWebsocket.Ins.AddMsgListener(20011, OnMsg20011);
    }

    void OnMsg20011(JsonData json)
    {
        Debug.Log("--------------------" + json["code"]);
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);

        if ((int)json["resp_code"] == 0)
        {
            EventSystemType.Broadcast(new EventOnMessage() { _Content = "修改密码成功", _Level = 1 });
            // Success closes the page; on failure the page stays open with the server's resp_msg
            // shown.
            TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
        }
        else
        {
            EventSystemType.Broadcast(new EventOnMessage() { _Content = "修改密码失败:" + json["resp_msg"], _Level = 1 });
        }
    }
    private void OnDestroy()
    {
        XWebsocket.Ins.DelMsgListener(20011, OnMsg20011);
    }

    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();
        this._RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            this._CanvasGroup.interactable = true;
            this._CanvasGroup.blocksRaycasts = true;
        };

        // Fields and eye toggles are reset on each entry so earlier input is not shown again.
        OldPassword.text = "";
        NewPassword.text = "";
        OldPassEye.GetComponent<Eye>().OnResetEye();
        NewPassEye.GetComponent<Eye>().OnResetEye();
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();

        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;

        // Input is already off while the page slides back to x 750.
        this._RectTransform.DOAnchorPosX(750, _PageSwitchTime);
    }

    public void OnClickReturn()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
    }

    public void OnClickAssign()
    {
        // Checks run in order and only the first failure is shown: length 6 to 18 inclusive, then
        // UserPasswordIsLegal, for the old password and then the new one. A 5-character password
        // fails here, and an 18-character one passes on to the rule check.
        if (OldPassword.text.Length < 6 || OldPassword.text.Length > 18)
        {
            EventSystemType.Broadcast(new EventOnMessage() { _Content = "旧密码不合法,应为6-18个字母或数字的组合", _Level = 1 });
        }
        else if (!TSingleton<RegularVerification>.Ins.UserPasswordIsLegal(OldPassword.text))
        {
            EventSystemType.Broadcast(new EventOnMessage() { _Content = "旧密码不合法,应为6-18个字母或数字的组合", _Level = 1 });
        }
        else if (NewPassword.text.Length < 6 || NewPassword.text.Length > 18)
        {
            EventSystemType.Broadcast(new EventOnMessage() { _Content = "新密码不合法,应为6-18个字母或数字的组合", _Level = 1 });
        }
        else if (!TSingleton<RegularVerification>.Ins.UserPasswordIsLegal(NewPassword.text))
        {
            EventSystemType.Broadcast(new EventOnMessage() { _Content = "新密码不合法,应为6-18个字母或数字的组合", _Level = 1 });
        }
        else if (OldPassword.text == NewPassword.text)
        {
            EventSystemType.Broadcast(new EventOnMessage() { _Content = "新密码不能与旧密码相同", _Level = 1 });
        }
        else
        {
            SendMsg20011();
        }
    }


    void SendMsg20011()
    {
        JsonData json = new JsonData();

        json["code"] = 20011;

        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);

        // Both fields are sent as typed.
        json["data"]["oldPassword"] = OldPassword.text;
        json["data"]["newPassword"] = NewPassword.text;

        XWebsocket.Ins.SendMsg(json);
    }
}
