/*
 * Fills one exercise-group row from an ExerciseGroup and handles its two buttons. Start stores the
 * group ID on the StudentInfo singleton and hands the group to the StartAnswerPanel under the
 * root's ExercisePage(Clone). Watch stores the same ID, opens WatchAnswerPage and sends a 90001
 * message carrying the group's id and flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExerciseGroupItem : MonoBehaviour
{
    public Text _ExerciseName;
    public Text _ExerciseNum;
    public Text _PreviewPerNum;

    public GameObject StartAnswerBtn;
    public GameObject WatchAnswerBtn;
    private ExerciseGroup _ExGroup;
    /// <summary>
    /// Flags "0" and "2" show Start and "1" shows Watch; any other flag leaves both buttons as they
    /// were.
    /// </summary>
    public void SetInfo(ExerciseGroup exGroup)
    {
        _ExGroup = exGroup;
        _ExerciseName.text = exGroup._TaskName;
        _ExerciseNum.text = "共" + exGroup._Total + "道题";
        _PreviewPerNum.text = exGroup._Completed + "位同学已预习";
        if(exGroup._Flag== "0")
        {
            StartAnswerBtn.SetActive(true);
            WatchAnswerBtn.SetActive(false);
        }
        else if(exGroup._Flag=="1")
        {
            StartAnswerBtn.SetActive(false);
            WatchAnswerBtn.SetActive(true);
        }
        else if(exGroup._Flag == "2")
        {
            StartAnswerBtn.SetActive(true);
            WatchAnswerBtn.SetActive(false);
        }
    }

    public void OnClickStartAnswer()
    {
        TSingleton<StudentInfo>.Ins._CurExerciseGroupID = _ExGroup._ID;
        // The panel is found by name from the hierarchy root, so an ExercisePage(Clone) with a
        // StartAnswerPanel child must exist; if either is missing, Find returns null and this line
        // throws.
        StartAnswerPanel panel = transform.root.Find("ExercisePage(Clone)").Find("StartAnswerPanel").GetComponent<StartAnswerPanel>();
        // Data is set before the panel is activated, so it appears already showing this group.
        panel.SetData(_ExGroup);
        transform.root.Find("ExercisePage(Clone)").Find("StartAnswerPanel").gameObject.SetActive(true);
    }
    public void OnClickWatchAnswer()
    {
        //看解析
        TSingleton<StudentInfo>.Ins._CurExerciseGroupID = _ExGroup._ID;
        TSubUnitySingleton<PageMgr>.Ins.Open("WatchAnswerPage", PageOpenAndCloseType.Normal);
        SendMsg90001();
    }

    private void SendMsg90001()
    {
        LitJson.JsonData json = new LitJson.JsonData();
        json["code"] = "90001";
        json["data"] = new LitJson.JsonData();
        json["data"].SetJsonType(LitJson.JsonType.Object);
        json["data"]["id"] = _ExGroup._ID;
        json["data"]["flag"] = _ExGroup._Flag;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }
}
