/*
 * Shows one preview task entry: its name, question count, number of people who answered and
 * deadline, plus either a start or a view button chosen by the task's flag. Either click copies
 * the task's id, title and flag into HelloState. Start also stores the total and broadcasts a tip
 * event, while view opens TaskPage.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Security.Policy;
using DG.Tweening.Plugins.Options;
using UnityEngine.Networking;

/// <summary>
/// 预习项
/// </summary>
public class PreviewClone_Ctrl : HelloComponentCtrl
{
    private TaskPreviewInfo _TPI;
    private Text _Name;
    private Text _Total;
    private Text _Completed;
    private Text _EndTime;
    private Button _StartBtn;
    private Button _ViewBtn;

    public override void Init()
    {
        base.Init();

        _Name = _View["/PreviewClone/BG/Name"].GetComponent<Text>();
        _Total = _View["/PreviewClone/BG/Total"].GetComponent<Text>();
        _Completed = _View["/PreviewClone/BG/Completed"].GetComponent<Text>();
        _EndTime = _View["/PreviewClone/BG/EndTime"].GetComponent<Text>();
        _StartBtn = _View["/PreviewClone/BG/StartBtn"].GetComponent<Button>();
        // Both buttons start hidden, so neither shows until SetInfo picks one.
        _StartBtn.gameObject.SetActive(false);
        _ViewBtn = _View["/PreviewClone/BG/ViewBtn"].GetComponent<Button>();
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

    public void SetInfo(TaskPreviewInfo tpi)
    {
        _TPI = tpi;
        _Name.text = _TPI.name;
        // Uses rich-text tags, so the count shows in bold at size 36.
        _Total.text = "共<b><size=36>"+ _TPI.total.ToString() + "</size></b>道题";
        _Completed.text = _TPI.completed.ToString() + "人做已作答";
        _EndTime.text = "截止时间:" + _TPI.endTime;
        // Flag 0 shows only the start button; any other value shows only the view button.
        if (_TPI.flag == 0)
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

    private void OnClickStart()
    {
        HelloTUnitySingleton<HelloState>.Ins.CurTaskID = _TPI.id;
        HelloTUnitySingleton<HelloState>.Ins.CurTaskTitle = _TPI.name;
        HelloTUnitySingleton<HelloState>.Ins.CurTaskFlag = _TPI.flag;
        HelloTUnitySingleton<HelloState>.Ins.CurTaskTotal = _TPI.total;
        // Start does not change pages here; it only sets state and raises EventShowTips with the
        // title and question count.
        HelloEventSystem.Broadcast<EventShowTips>(new EventShowTips() { title = _TPI.name, tip = $"共包含{_TPI.total}道题" }); ;
    }

    private async void OnClickView()
    {
        // CurTaskTotal is not set here, so it keeps whatever value HelloState held before.
        HelloTUnitySingleton<HelloState>.Ins.CurTaskID = _TPI.id;
        HelloTUnitySingleton<HelloState>.Ins.CurTaskTitle = _TPI.name;
        HelloTUnitySingleton<HelloState>.Ins.CurTaskFlag = _TPI.flag;
        await HelloTUnitySingleton<HelloPage>.Ins.Show("TaskPage", PageOpenAndCloseType.Right);
    }
}
