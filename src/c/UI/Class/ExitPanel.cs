/*
 * Confirmation panel for leaving a class. Init shows a random five-digit code that the user must
 * type back before the leave request is sent. OnClickDel checks the typed text, sends message
 * 50004 with the class id, and hides the panel at once. The server reply arrives later through the
 * 50004 listener. That listener is registered in Awake and removed only in OnDestroy, so it still
 * handles the reply after the panel has been hidden.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ExitPanel : MonoBehaviour
{
    Class _Class;
    public Text _ClassName;
    string _ClassID;
    public Text CheckText;
    public InputField CheckInput;
    string CheckString = "";
    /// <summary>
    /// Builds the code from five calls to Random.Range(0, 10), whose upper bound is exclusive, so
    /// each digit is 0 to 9 and a result such as "04719" keeps its leading zero. Any previous input
    /// is cleared so an old code cannot match.
    /// </summary>
    public void Init(Class classInfo)
    {
        CheckString = "";
        CheckInput.text = "";
        for (int i = 0; i < 5; i++)
        {
            CheckString += Random.Range(0, 10).ToString();
        }
        CheckText.text = CheckString;
        _Class = classInfo;
        _ClassName.text = classInfo._Name;
        _ClassID = classInfo._ID;
    }
    public void OnClickCancel()
    {
        gameObject.SetActive(false);
    }
    public void OnClickDel()
    {
        // An empty entry and a wrong entry each broadcast their own warning and return without
        // sending anything.
        if (CheckInput.text == null || CheckInput.text == "")
        {
            HelloX.EventSystemType.Broadcast(new EventOnMessage() { _Content = "验证码为空", _Level = 1 });
            return;
        }
        if (CheckInput.text != CheckString)
        {
            HelloX.EventSystemType.Broadcast(new EventOnMessage() { _Content = "验证码错误", _Level = 1 });
            return;
        }


        SendMsg50004();
        gameObject.SetActive(false);
    }

    void Awake()
    {
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(50004, OnMsg50004);
    }

    void OnDestroy()
    {
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(50004, OnMsg50004);
    }

    // 服务器回复后再提示
    void OnMsg50004(JsonData json)
    {
        // A resp_code of 0 counts as success; any other code shows the server's resp_msg text as
        // the warning.
        if ((int)json["resp_code"] == 0)
            HelloX.EventSystemType.Broadcast(new EventOnMessage() { _Content = "退出班级成功", _Level = 0 });
        else
            HelloX.EventSystemType.Broadcast(new EventOnMessage() { _Content = json["resp_msg"].ToString(), _Level = 1 });
    }

    #region 退出班级
    void SendMsg50004()
    {
        JsonData jd = new JsonData();

        jd["code"] = 50004;

        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // Only the class id captured in Init goes into the payload.
        jd["data"]["id"] = _ClassID;

        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(jd);
    }
    #endregion




}
