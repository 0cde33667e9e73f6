using LitJson;
using UnityEngine;

// A class of the student's in ClassPage, shown as a search result is: tapping it opens the class's exercises;
// its intro and leave buttons open the page's IntroPanel and ExitPanel for it.
public class ClassItem : SearchClassItem
{
    private Class _Class;

    public new void SetInfo(Class class1)
    {
        _Class = class1;
        base.SetInfo(class1);
    }

    public void OnClickClass()
    {
        TSingleton<StudentInfo>.Ins._CurClassID = _Class._ID;
        TSingleton<StudentInfo>.Ins._CurClass = _Class;
        SendMsg90000();
        TSubUnitySingleton<PageMgr>.Ins.Open("ExercisePage");
    }

    public void OnClickIntro()
    {
        Transform panel = GetComponentInParent<ClassPage>().transform.Find("IntroPanel");
        panel.GetComponent<IntroPanel>().SetInfo(_Class);
        panel.gameObject.SetActive(true);
    }

    public void OnClickExit()
    {
        Transform panel = GetComponentInParent<ClassPage>().transform.Find("ExitPanel");
        panel.GetComponent<ExitPanel>().Init(_Class);
        panel.gameObject.SetActive(true);
    }

    // the class's preview tasks, which ExercisePage shows first
    void SendMsg90000()
    {
        JsonData json = new JsonData();
        json["code"] = 90000;
        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);
        json["data"]["classId"] = _Class._ID;
        json["data"]["type"] = "1";
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }
}
