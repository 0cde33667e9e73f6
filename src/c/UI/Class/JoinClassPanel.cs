/*
 * Confirmation panel for joining a class. SetInfo stores the class id, and OnClickAddClass sends
 * message 50003 with that id and hides the panel.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class JoinClassPanel : MonoBehaviour
{
    public Text _ClassName;
    string _ClassID;
    Class _Class;
    public void SetInfo(Class classInfo)
    {
        _Class = classInfo;
        _ClassID = classInfo._ID;
        _ClassName.text = classInfo._Name;
    }
    public void OnClickCancel()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// SetInfo must run first, otherwise _ClassID is still null when the request is built.
    /// </summary>
    public void OnClickAddClass()
    {
        //添加班级请求
        SendMsg50003();
        gameObject.SetActive(false);
    }

    #region 加入班级
    void SendMsg50003()
    {
        JsonData jd = new JsonData();

        jd["code"] = 50003;

        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["id"] = _ClassID;

        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(jd);
    }
    #endregion
}
