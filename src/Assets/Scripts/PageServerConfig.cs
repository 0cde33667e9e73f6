/*
 * Lets the user choose between the official server and a self-set IP and port. A two-button group
 * named ServerConfig, with index 0 for the custom server and 1 for the official one, writes the
 * choice into HelloState.UseSchoolServerConfig and enables or clears the input fields. OK copies
 * the fields, saves the state and reconnects; Back reloads the saved state to drop the change.
 */
using DG.Tweening;
using Hello;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static HelloNative;

public class PageServerConfig : HelloPageBase
{
    private TMP_InputField _IP;
    private TMP_InputField _PORT;

    #region 初始化和销毁
    private void Awake()
    {
        Init();

        HelloPage.Load(gameObject.name, this); // 设置成功返回页

        _IP = _View["/PageServerConfig/Bottom/IP"].GetComponent<TMP_InputField>();
        _PORT = _View["/PageServerConfig/Bottom/PORT"].GetComponent<TMP_InputField>();

        HelloEventSystem.Register<EventDefaultBtnRace>(OnEventDefaultBtnRace);
        HelloEventSystem.Register<EventClickBtnRace>(OnEventClickBtnRace);
    }

    private void OnDestroy()
    {
        HelloEventSystem.UnRegister<EventDefaultBtnRace>(OnEventDefaultBtnRace);
        HelloEventSystem.UnRegister<EventClickBtnRace>(OnEventClickBtnRace);
    }
    #endregion

    #region 打开和关闭
    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        if (HelloState.Ins.UseSchoolServerConfig) // 客户自己设置
        {
            // This broadcast also reaches this page's own OnEventDefaultBtnRace, which sets the
            // same flag and field values again.
            HelloEventSystem.Broadcast<EventDefaultBtnRace>(new EventDefaultBtnRace { group = "ServerConfig", no = 0 });
            _IP.interactable = true;
            _PORT.interactable = true;
            _IP.text = HelloState.Ins.PriIP;
            _PORT.text = HelloState.Ins.PriPort;
        }
        else // 使用官方服务器
        {
            HelloEventSystem.Broadcast<EventDefaultBtnRace>(new EventDefaultBtnRace { group = "ServerConfig", no = 1 });
            _IP.interactable = false;
            _PORT.interactable = false;
            // For the official server the fields are emptied and locked; the stored PriIP and
            // PriPort are not changed.
            _IP.text = "";
            _PORT.text = "";
        }
    }

    public override void OnClose()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }
    #endregion

    #region 事件监听
    /// <summary>
    /// Default selections are handled the same way as clicks. For example, no = 1 sets
    /// UseSchoolServerConfig false and locks and empties the fields, while no = 0 enables them and
    /// fills in PriIP and PriPort.
    /// </summary>
    private void OnEventDefaultBtnRace(EventDefaultBtnRace e)
    {
        if (!e.group.Equals("ServerConfig"))
        {
            return;
        }

        HelloState.Ins.UseSchoolServerConfig = e.no == 0;
        if (HelloState.Ins.UseSchoolServerConfig)
        {
            _IP.interactable = true;
            _PORT.interactable = true;
            _IP.text = HelloState.Ins.PriIP;
            _PORT.text = HelloState.Ins.PriPort;
        }
        else
        {
            _IP.interactable = false;
            _PORT.interactable = false;
            _IP.text = "";
            _PORT.text = "";
        }
    }

    /// <summary>
    /// Handles a click in the ServerConfig group exactly as OnEventDefaultBtnRace handles a default
    /// selection.
    /// </summary>
    private void OnEventClickBtnRace(EventClickBtnRace e)
    {
        if (!e.group.Equals("ServerConfig"))
        {
            return;
        }

        HelloState.Ins.UseSchoolServerConfig = e.no == 0;
        if (HelloState.Ins.UseSchoolServerConfig)
        {
            _IP.interactable = true;
            _PORT.interactable = true;
            _IP.text = HelloState.Ins.PriIP;
            _PORT.text = HelloState.Ins.PriPort;
        }
        else
        {
            _IP.interactable = false;
            _PORT.interactable = false;
            _IP.text = "";
            _PORT.text = "";
        }
    }
    #endregion

    public void OnClickBack()
    {
        HelloState.Ins.Load(); // 放弃未确认的服务器选择
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }

    public void OnClickOK()
    {
        // Field text is copied only for the custom server, so choosing the official server keeps
        // the last custom IP and port in HelloState.
        if (HelloState.Ins.UseSchoolServerConfig)
        {
            // 保存数据
            HelloState.Ins.PriIP = _IP.text;
            HelloState.Ins.PriPort = _PORT.text;
        }
        // The choice is saved, then the connection is restarted, and only after that is the page
        // closed.
        HelloState.Ins.Save();

        // 重连服务器
        HelloDirector.Ins.ConnectServer();

        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }
}
