/*
 * Fills one homework row from a TaskWorkInfo and wires its two buttons. Init caches the texts and
 * buttons from _View by fixed paths, so the row's root must be named WorkClone. SetInfo must run
 * before any click. Both buttons first copy the task into HelloState as the current task.
 */
using UnityEngine.UI;

// A homework of the class task board (as PreviewClone_Ctrl and TestClone_Ctrl for previews and exams).
public class WorkClone_Ctrl : HelloComponentCtrl
{
	TaskWorkInfo _TWI;

	Text _Name;
	Text _Total;
	Text _Completed;
	Text _EndTime;

	Button _StartBtn;
	Button _ViewBtn;

	public override void Init()
	{
		base.Init();
		_Name = _View["/WorkClone/BG/Name"].GetComponent<Text>();
		_Total = _View["/WorkClone/BG/Total"].GetComponent<Text>();
		_Completed = _View["/WorkClone/BG/Completed"].GetComponent<Text>();
		_EndTime = _View["/WorkClone/BG/EndTime"].GetComponent<Text>();
		_StartBtn = _View["/WorkClone/BG/StartBtn"].GetComponent<Button>();
		_ViewBtn = _View["/WorkClone/BG/ViewBtn"].GetComponent<Button>();
	}

	public void Start()
	{
		_StartBtn.onClick.AddListener(OnClickStart);
		_ViewBtn.onClick.AddListener(OnClickView);
	}

	public void OnDestroy()
	{
		_StartBtn.onClick.RemoveListener(OnClickStart);
		_ViewBtn.onClick.RemoveListener(OnClickView);
	}

	public void SetInfo(TaskWorkInfo twi)
	{
		_TWI = twi;
		_Name.text = _TWI.name;
		_Total.text = "共<b><size=36>" + _TWI.total + "</size></b>道题";
		_Completed.text = _TWI.completed + "人做已作答";
		_EndTime.text = "截止时间:" + _TWI.endTime;
		// A flag of 0 shows only Start and any other flag shows only View, so exactly one of the
		// two buttons is visible.
		_StartBtn.gameObject.SetActive(_TWI.flag == 0);
		_ViewBtn.gameObject.SetActive(_TWI.flag != 0);
	}

	void SetCurTask()
	{
		HelloTUnitySingleton<HelloState>.Ins.CurTaskID = _TWI.id;
		HelloTUnitySingleton<HelloState>.Ins.CurTaskTitle = _TWI.name;
		HelloTUnitySingleton<HelloState>.Ins.CurTaskFlag = _TWI.flag;
		HelloTUnitySingleton<HelloState>.Ins.CurTaskTotal = _TWI.total;
	}

	void OnClickStart()
	{
		SetCurTask();
		// Start opens no page itself; it only broadcasts EventShowTips with the task's name and
		// question count.
		HelloEventSystem.Broadcast(new EventShowTips() { title = _TWI.name, tip = "共包含" + _TWI.total + "道题" });
	}

	async void OnClickView()
	{
		SetCurTask();
		await HelloTUnitySingleton<HelloPage>.Ins.Show("TaskPage", PageOpenAndCloseType.Right);
	}
}
