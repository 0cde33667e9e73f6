/*
 * Fills one list item for a test task and shows either a start or a view button, based on its
 * flag. Both buttons stay hidden until SetInfo runs. Start stores the task details in HelloState
 * and broadcasts a tips event, while View stores them and opens TaskPage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class TestClone_Ctrl : HelloComponentCtrl
{

	TaskTestInfo _TTI;

	Text _Name;
	Text _Total;
	Text _Completed;
	Text _EndTime;

	Button _StartBtn;
	Button _ViewBtn;
	public override void Init()
	{
		base.Init();
		_Name = _View["/TestClone/BG/Name"].GetComponent<Text>();
		_Total = _View["/TestClone/BG/Total"].GetComponent<Text>();
		_Completed = _View["/TestClone/BG/Completed"].GetComponent<Text>();
		_EndTime = _View["/TestClone/BG/EndTime"].GetComponent<Text>();
		_StartBtn = _View["/TestClone/BG/StartBtn"].GetComponent<Button>();
		_StartBtn.gameObject.SetActive(false);
		_ViewBtn = _View["/TestClone/BG/ViewBtn"].GetComponent<Button>();
		_ViewBtn.gameObject.SetActive(false);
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

	public void SetInfo(TaskTestInfo tti)
	{
		_TTI = tti;

		_Name.text = _TTI.name;
		// Rich-text tags make the question count bold at size 36.
		_Total.text = "共<b><size=36>" + _TTI.total + "</size></b>道题";
		_Completed.text = _TTI.completed.ToString() + "人做已作答";
		_EndTime.text = "截止时间:" + _TTI.endTime;
		// A flag of 0 shows only the start button, and any other value shows only the view button.
		if (_TTI.flag == 0)
		{
			_StartBtn.gameObject.SetActive(true);
			_ViewBtn.gameObject.SetActive(false);
		}
		else
		{
			_StartBtn.gameObject.SetActive(false);
			_ViewBtn.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// This stores the total as well and does not navigate. It broadcasts EventShowTips with the
	/// task name and question count.
	/// </summary>
	void OnClickStart()
	{
		HelloTUnitySingleton<HelloState>.Ins.CurTaskID = _TTI.id;
		HelloTUnitySingleton<HelloState>.Ins.CurTaskTitle = _TTI.name;
		HelloTUnitySingleton<HelloState>.Ins.CurTaskFlag = _TTI.flag;
		HelloTUnitySingleton<HelloState>.Ins.CurTaskTotal = _TTI.total;
		HelloEventSystem.Broadcast(new EventShowTips()
		{
			title = _TTI.name,
			tip = "共包含" + _TTI.total + "道题"
		});
	}

	async void OnClickView()
	{
		// Unlike OnClickStart, this leaves CurTaskTotal unchanged before opening the page.
		HelloTUnitySingleton<HelloState>.Ins.CurTaskID = _TTI.id;
		HelloTUnitySingleton<HelloState>.Ins.CurTaskTitle = _TTI.name;
		HelloTUnitySingleton<HelloState>.Ins.CurTaskFlag = _TTI.flag;
		await HelloTUnitySingleton<HelloPage>.Ins.Show("TaskPage", PageOpenAndCloseType.Right);
	}
}
