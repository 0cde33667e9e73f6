/*
 * Password-change page: it checks the old and new passwords locally, sends them with
 * HelloMessage.Ins.SendMsg20011, and handles the server reply arriving on websocket message 20011.
 * Submit is disabled between sending and the reply, then re-enabled whichever way the reply goes;
 * on success the secondary page is closed. Slide-in and slide-out transitions move the page
 * horizontally by _ScreenWidth.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;


public class ModifyPwdPage_UICtrl : HelloPageCtrl
{
    private Button _Back;
    private InputField _OldPwd;
    private InputField _NewPwd;
    private Button _Submit;



    // 初始化
    public override void Init()
    {
        base.Init();

        _Back = _View["/ModifyPwdPage/Back"].GetComponent<Button>();
        _OldPwd = _View["/ModifyPwdPage/OldPwd"].GetComponent<InputField>();
        _NewPwd = _View["/ModifyPwdPage/NewPwd"].GetComponent <InputField>();
        _Submit = _View["/ModifyPwdPage/Submit"].GetComponent<Button>();
    }



    // Use this for initialization
    private void Start()
    {
        _Back.onClick.AddListener(OnClickBack);
        _Submit.onClick.AddListener(OnSubmit);

        // The reply handler stays registered for this page's whole lifetime, not just while a
        // request is pending.
        HelloWebsocket.Ins.AddMsgListener(20011, OnMsg20011);
    }



    // On Destroy
    private void OnDestroy()
    {
        _Back.onClick.RemoveListener(OnClickBack);
        _Submit.onClick.RemoveListener(OnSubmit);

        HelloWebsocket.Ins.DelMsgListener(20011, OnMsg20011);
    }



    // 右移入
    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();

        // Starts one screen width to the right and slides to 0; Submit is re-enabled here, so a
        // disable left from an earlier submit does not carry into the new visit.
        _Self.anchoredPosition = new Vector2(_ScreenWidth, 0.0f);

        _Self.DOAnchorPosX(0.0f, _ShowTime);
        _CanvasGroup.alpha = 1.0f;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
        _Submit.interactable = true;

    }



    // 右移出
    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();

        _Self.anchoredPosition = new Vector2(0.0f, 0.0f);

        // Alpha and input are turned off only in onComplete, so the page stays visible while it
        // slides out.
        _Self.DOAnchorPosX(_ScreenWidth, _ShowTime)
            .onComplete = delegate ()
            {
                _CanvasGroup.alpha = 0.0f;
                _CanvasGroup.interactable = false;
                _CanvasGroup.blocksRaycasts = false;
            };
    }



    // 点击返回
    private void OnClickBack()
    {
        HelloPage.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }



    // 提交
    private void OnSubmit()
    {
        string oldPwd = _OldPwd.text;
        string newPwd = _NewPwd.text;

        // 检查
        if (!HelloCommon.Ins.IsPwd(oldPwd))
        {
            HelloEventSystem.Broadcast<EventShowMessage>(new EventShowMessage()
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "密码为6~16位字符",
            });

            return;
        }


        // Both fields must pass IsPwd; either failing shows the same error and nothing is sent.
        if (!HelloCommon.Ins.IsPwd(newPwd))
        {
            HelloEventSystem.Broadcast<EventShowMessage>(new EventShowMessage()
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "密码为6~16位字符",
            });

            return;
        }

        HelloMessage.Ins.SendMsg20011(oldPwd, newPwd);
        // Stays disabled until OnMsg20011 runs, which keeps repeated taps from sending more change
        // requests.
        _Submit.interactable = false;
    }



    // 修改密码
    private void OnMsg20011(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg20011");

        // A non-zero resp_code is a failure; resp_msg is shown as the error and the page stays
        // open for another try.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast<EventShowMessage>(new EventShowMessage
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = json["resp_msg"].ToString(),
            });

            _Submit.interactable = true;

            return;
        }


        HelloEventSystem.Broadcast<EventShowMessage>(new EventShowMessage
        {
            type = HMessageType.INFO,
            title = "成功!",
            message = "修改密码成功",
        });

        _Submit.interactable = true;

        HelloPage.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }
}
