/*
 * Identity form with school, name and number fields that sends them as socket message 20010.
 * OnClickAuth checks the fields are non-empty before sending. OnMsg20010 shows a success or
 * failure message from the reply and closes the current page on success. The page fades in and out
 * through its CanvasGroup.
 */
using DG.Tweening;
using GallaRio;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class AuthenticationPage : _BasePage
{
    public InputField School;
    public InputField Name;
    public InputField No;

    public override void Awake()
    {
        base.Awake();

        // Hidden and ignoring input until OnOpen.
        this._CanvasGroup.alpha = 0;
        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;

        XWebsocket.Ins.AddMsgListener(20010, OnMsg20010);
    }

    void OnMsg20010(JsonData json)
    {
        Debug.Log("--------------------" + json["code"]);
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);

        if ((int)json["resp_code"] == 0)
        {
            // Success shows a message and closes the current page through PageMgr.
            EventSystemType.Broadcast<EventOnMessage>(new EventOnMessage() { _Content = "认证成功", _Level = 1 });
            TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
        }
        else
        {
            // On failure the server's resp_msg is added to the message and the page stays open so
            // the user can try again.
            EventSystemType.Broadcast(new EventOnMessage() { _Content = "认证失败:" + json["resp_msg"], _Level = 1 });
        }

    }

    public override void OnClose()
    {
        base.OnClose();


        this._CanvasGroup.DOFade(0, _PageSwitchTime);

        // Input is disabled at once, while the fade plays out.
        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;
    }

    public override void OnOpen()
    {
        base.OnOpen();

        this._CanvasGroup.DOFade(1, _PageSwitchTime);

        // Input is enabled at once rather than when the fade-in completes.
        this._CanvasGroup.interactable = true;
        this._CanvasGroup.blocksRaycasts = true;
    }

    public void OnCilckCancel()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
    }

    public void OnClickAuth()
    {
        // Fields are checked in order, school, name, number, and only the first empty one is
        // reported.
        if (School.text == null || School.text == "")
        {
            EventSystemType.Broadcast<EventOnMessage>(new EventOnMessage() { _Content = "学校不能为空", _Level = 1 });
        }
        else if (Name.text == null || Name.text == "")
        {
            EventSystemType.Broadcast<EventOnMessage>(new EventOnMessage() { _Content = "姓名不能为空", _Level = 1 });
        }
        else if (No.text == null || No.text == "")
        {
            EventSystemType.Broadcast<EventOnMessage>(new EventOnMessage() { _Content = "学号不能为空", _Level = 1 });
        }
        else
        {
            SendMsg20010();
        }
    }

    void SendMsg20010()
    {

        JsonData json = new JsonData();

        // The code is sent as the string "20010" here, not as a number.
        json["code"] = "20010";

        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);

        json["data"]["school"] = School.text;
        // The Name field is sent as nickname and the No field as workerId.
        json["data"]["nickname"] = Name.text;
        json["data"]["workerId"] = No.text;


        XWebsocket.Ins.SendMsg(json);
    }

    private void OnDestroy()
    {
        XWebsocket.Ins.DelMsgListener(20010, OnMsg20010);

    }

    void SendMsg20000()
    {

        JsonData json = new JsonData();

        json["code"] = 20000;

        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);

        // Sends the saved "Tel" preference as the username and the password text of the LoginPage
        // that FindObjectOfType returns.
        json["data"]["username"] = PlayerPrefs.GetString("Tel");
        json["data"]["password"] = FindObjectOfType<LoginPage>()._Pwd.text;

        XWebsocket.Ins.SendMsg(json);
    }
}
