using TMPro;
using UnityEngine.UI;

// A task of the class page (PageCurClass), as KeJianItem is a courseware: its name, number of questions, end time and how many
// have answered; entering it opens PageTask on it. YuXiItem, ZuoYeItem and KaoShiItem are the tasks of the class's three lists.
public abstract class TaskItem : HelloComponentBase
{
    private TaskInfo _TaskInfo;
    private TextMeshProUGUI _Title;
    private TextMeshProUGUI _Time;
    private TextMeshProUGUI _Total;
    private TextMeshProUGUI _Completed;
    private Button _BtnEnter;

    protected abstract TaskType ListType { get; }

    void Awake()
    {
        Init();
        _Title = _View["/" + name + "/Title"].GetComponent<TextMeshProUGUI>();
        _Time = _View["/" + name + "/TimeLabel/Time"].GetComponent<TextMeshProUGUI>();
        _Total = _View["/" + name + "/Total"].GetComponent<TextMeshProUGUI>();
        _Completed = _View["/" + name + "/Completed"].GetComponent<TextMeshProUGUI>();
        _BtnEnter = _View["/" + name + "/BtnEnter"].GetComponent<Button>();

        _BtnEnter.onClick.AddListener(OnClickEnter);
    }

    void OnDestroy()
    {
        _BtnEnter.onClick.RemoveListener(OnClickEnter);
    }

    public void SetInfo(TaskInfo ti)
    {
        _TaskInfo = ti;
        _Title.text = ti.name;
        _Time.text = ti.endTime;
        _Total.text = "共" + ti.total + "道题";
        _Completed.text = ti.completed + "人已作答";
    }

    void OnClickEnter()
    {
        HelloState.Ins.CurTaskInfo = _TaskInfo;
        HelloState.Ins.CurTaskType = (int)ListType;
        HelloPage.Ins.ShowSecondaryPage("PageTask", PageOpenAndCloseType.Normal);
    }
}
