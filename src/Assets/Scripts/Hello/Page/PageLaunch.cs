/*
 * Runs the login screen: phone and password sign-in over the websocket, offline sign-in from a
 * cached reply, and the agreement dialog that gates sign-in. Awake resolves the UI under
 * /PageLaunch and registers the websocket event handlers and the handler for message 20000, which
 * OnDestroy removes. OnOpen restores the agreement tick and last phone number from ES3 and starts
 * the server connection, and OnLoginIn sends message 20000 only while the tick is set. OnMsg20000
 * checks the reply, caches it for offline use, fills HelloState.UserInfo and runs the table update
 * before opening PageLoading. OnOffLineSignIn replays the cached reply through OnMsg20000Local
 * without any update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using LitJson;
using Hello;

public class PageLaunch : HelloPageBase
{
    private TMP_InputField _Tel;

    private TMP_InputField _Pwd;

    private Button _LoginIn;

    private Button _OffLineLoginIn;

    private TextMeshProUGUI _Version;

    private GameObject _CheckedObject;

    /// <summary>
    /// _Checked is the agreement tick and _CheckedObject is its check-mark image; every change to
    /// one is mirrored on the other.
    /// </summary>
    private bool _Checked;

    /// <summary>
    /// Agreement dialog holding the agree, refuse and two protocol buttons; it opens on first
    /// launch and whenever sign-in is tried without the tick.
    /// </summary>
    private GameObject _ConformDialog;

    private Button _BtnAgree;

    private Button _BtnRefuse;

    private Button _BtnServiceProtocal;

    private Button _BtnPrivacyProtocal;

    private void Awake()
    {
        Init();

        HelloPage.Load(gameObject.name, this);

        _Tel = _View["/PageLaunch/Tel"].GetComponent<TMP_InputField>();
        _Pwd = _View["/PageLaunch/Pwd"].GetComponent<TMP_InputField>();

        _LoginIn = _View["/PageLaunch/SignIn"].GetComponent<Button>();
        _LoginIn.onClick.AddListener(OnLoginIn);

        _OffLineLoginIn = _View["/PageLaunch/OffLineSignIn"].GetComponent<Button>();

        _Version = _View["/PageLaunch/Version/No"].GetComponent<TextMeshProUGUI>();
        _Version.text = Application.version;

        _CheckedObject = _View["/PageLaunch/CheckZone/Check/Image"].gameObject;
        _Checked = false;

        _ConformDialog = _View["/PageLaunch/Conform"].gameObject;
        _BtnAgree = _View["/PageLaunch/Conform/BG/BtnAgree"].GetComponent<Button>();
        _BtnRefuse = _View["/PageLaunch/Conform/BG/BtnRefuse"].GetComponent<Button>();
        _BtnServiceProtocal = _View["/PageLaunch/Conform/BG/ServiceProtocal"].GetComponent<Button>();
        _BtnPrivacyProtocal = _View["/PageLaunch/Conform/BG/PrivacyProtocal"].GetComponent<Button>();

        HelloTUnitySingleton<HelloWebsocket>.Ins.AddEventListener(HelloWebsocketEvent._Connect, OnServerConnect);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddEventListener(HelloWebsocketEvent._Reconnect, OnServerReconnect);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddEventListener(HelloWebsocketEvent._Disconnect, OnServerDisconnect);

        // 20000 is the id under which the login reply is handled; OnDestroy removes the same id,
        // so both must change together.
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(20000, OnMsg20000);
    }

    private void OnDestroy()
    {
        _LoginIn.onClick.RemoveListener(OnLoginIn);

        HelloTUnitySingleton<HelloWebsocket>.Ins.DelEventListener(HelloWebsocketEvent._Connect, OnServerConnect);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelEventListener(HelloWebsocketEvent._Reconnect, OnServerReconnect);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelEventListener(HelloWebsocketEvent._Disconnect, OnServerDisconnect);

        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(20000, OnMsg20000);
    }

    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1f;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        // Only OnClickBtnAgree writes the "Hello" key, so its presence means the user agreed on an
        // earlier run and the dialog is skipped.
        if (ES3.KeyExists("Hello"))
        {
            _Checked = true;
            _CheckedObject.SetActive(true);
        }
        else
        {
            _ConformDialog.SetActive(true);
        }

        HelloTSingleton<HelloState>.Ins.Load();

        // 登录前的准备工作
        HelloTUnitySingleton<HelloDirector>.Ins.ConnectServer();

        // 查找最后的账号（密码不保存）
        if (ES3.KeyExists("Tel"))
        {
            _Checked = true;
            _CheckedObject.SetActive(true);
            _Tel.text = ES3.Load<string>("Tel");
        }
    }

    public override void OnClose()
    {
        _CanvasGroup.alpha = 0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    private void OnLoginIn()
    {
        // Without the tick nothing is sent and the dialog opens instead; agreeing there sets the
        // tick, and the next click sends.
        if(_Checked)
        {
            HelloTUnitySingleton<HelloMessage>.Ins.SendMsg20000(_Tel.text, _Pwd.text, 0);
        }
        else
        {
            _ConformDialog.SetActive(true);
        }
    }

    public void OnOffLineSignIn()
    {
        // LocalUserInfo holds the whole online login reply stored by OnMsg20000, so offline
        // sign-in works only after at least one successful online login on this device.
        if (ES3.KeyExists("LocalUserInfo"))
        {
            JsonData json = JsonMapper.ToObject(ES3.Load<string>("LocalUserInfo"));
            OnMsg20000Local(json);
        }
        else
        {
            HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning()
            {
                _Title = "提示",
                _Tips = "没有离线数据！"
            });
        }
    }


    private void OnServerConnect(string desc)
    {
    }

    private void OnServerReconnect(string desc)
    {
        
    }

    private void OnServerDisconnect(string desc)
    {
        
    }

    // 登录
    private async void OnMsg20000(JsonData json)
    {
        Debug.Log("----------------------------------------- OnMsg20000");

        // Any nonzero resp_code is a failure, and the server's resp_msg becomes the warning text.
        int err = (int)json["resp_code"];

        if (err != 0)
        {   // 登录失败
            HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning()
            {
                _Title = "提示",
                _Tips = json["resp_msg"].ToString()
            });
        }
        else
        {
            // A success code without a datas object is treated as an internal error and stops
            // before anything is saved.
            if (!json.ContainsKey("datas") || json["datas"] == null)
            {   // 服务器错误
                HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning()
                {
                    _Title = "提示",
                    _Tips = "内部错误！"
                });
                return;
            }

            // Once _IsLogin is set, further 20000 replies are ignored, so a repeated reply cannot
            // rerun the update or reopen PageLoading.
            if (HelloTUnitySingleton<HelloDirector>.Ins._IsLogin == true)
            {   // 防止一个账号在多个客户端登录
                return;
            }

            // 保存最后一次的登录账号（密码不保存）
            ES3.Save<string>("Tel", _Tel.text);
            // 保存离线账号信息
            ES3.Save<string>("LocalUserInfo", json.ToJson());

            // 保存本地登录状态
            UserInfo ui = new UserInfo();
            // id and username are read without checks and must be present; each optional field
            // below falls back to an empty string when it is missing or null.
            ui.id = json["datas"]["id"].ToString();
            ui.username = json["datas"]["username"].ToString();

            if (json["datas"].ContainsKey("nickname") && json["datas"]["nickname"] != null)
                ui.nickname = json["datas"]["nickname"].ToString();
            else
                ui.nickname = "";

            if (json["datas"].ContainsKey("headImgUrl") && json["datas"]["headImgUrl"] != null)
                ui.avatar = json["datas"]["headImgUrl"].ToString();
            else
                ui.avatar = "";

            if (json["datas"].ContainsKey("school") && json["datas"]["school"] != null)
                ui.school = json["datas"]["school"].ToString();
            else
                ui.school = "";

            if (json["datas"].ContainsKey("workerId") && json["datas"]["workerId"] != null)
                ui.no = json["datas"]["workerId"].ToString();
            else
                ui.no = "";

            if (json["datas"].ContainsKey("professional") && json["datas"]["professional"] != null)
                ui.major = json["datas"]["professional"].ToString();
            else
                ui.major = "";

            HelloTSingleton<HelloState>.Ins.UserInfo = ui;
            // UserState 0 marks an online session; PageIndex opens the class page only in this
            // state.
            HelloTSingleton<HelloState>.Ins.UserState = 0;


            // 进入下一个流程（首先执行Table更新）
            int ret = await HelloTUnitySingleton<HelloDirector>.Ins.StartUpdateAsync();
            // The result of StartUpdateAsync picks the branch: 0 means done and moves to
            // PageLoading, a negative value means failure, and a positive value means the update
            // is still running.
            if (ret == 0)
            {   // 直接更新完成
                // The current secondary page closes with no transition before PageLoading opens.
                HelloTUnitySingleton<HelloPage>.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
                HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageLoading", PageOpenAndCloseType.Normal);
            }
            else if (ret < 0)
            {   // 更新失败
                Debug.Log("更新错误！");
                HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning()
                {
                    _Title = "提示",
                    _Tips = "更新错误！"
                });
                // Returning here leaves _IsLogin false, so a later 20000 reply can run the whole
                // sequence again; Tel and LocalUserInfo were already saved above.
                return;
            }
            else
            {   // 正在更新
                Debug.Log("正在更新！");
                HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning()
                {
                    _Title = "提示",
                    _Tips = "正在更新！"
                });
            }

            // Reached for both 0 and positive results; in the positive case only the warning is
            // shown and no page change happens here.
            HelloTUnitySingleton<HelloDirector>.Ins._IsLogin = true;
        }
    }

    // 离线登录
    private void OnMsg20000Local(JsonData json)
    {
        // Uses the same field mapping as the online path, but skips the resp_code and datas
        // checks, since this JSON comes from the cache written only after those checks passed.
        Debug.Log("----------------------------------------- OnMsg20000Local");

        // 保存本地登录状态
        UserInfo ui = new UserInfo();
        ui.id = json["datas"]["id"].ToString();
        ui.username = json["datas"]["username"].ToString();

        if (json["datas"].ContainsKey("nickname") && json["datas"]["nickname"] != null)
            ui.nickname = json["datas"]["nickname"].ToString();
        else
            ui.nickname = "";

        if (json["datas"].ContainsKey("headImgUrl") && json["datas"]["headImgUrl"] != null)
            ui.avatar = json["datas"]["headImgUrl"].ToString();
        else
            ui.avatar = "";

        if (json["datas"].ContainsKey("school") && json["datas"]["school"] != null)
            ui.school = json["datas"]["school"].ToString();
        else
            ui.school = "";

        if (json["datas"].ContainsKey("workerId") && json["datas"]["workerId"] != null)
            ui.no = json["datas"]["workerId"].ToString();
        else
            ui.no = "";

        if (json["datas"].ContainsKey("professional") && json["datas"]["professional"] != null)
            ui.major = json["datas"]["professional"].ToString();
        else
            ui.major = "";

        HelloTSingleton<HelloState>.Ins.UserInfo = ui;
        // UserState -1 marks the offline session, which blocks the class page in PageIndex.
        HelloTSingleton<HelloState>.Ins.UserState = -1;


        // 进入下一个流程
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
        // Offline login skips StartUpdateAsync and leaves _IsLogin untouched, going straight to
        // PageLoading.
        HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageLoading", PageOpenAndCloseType.Normal);
    }


    public void OnClickForget()
    {
        HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageForget", PageOpenAndCloseType.Normal);
    }

    public void OnClickRegister()
    {
        HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageSignUp", PageOpenAndCloseType.Normal);
    }

    public void OnClickServerConfig()
    {
        HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageServerConfig", PageOpenAndCloseType.Normal);
    }

    public void OnClickCheck()
    {
        // Toggling the tick by hand does not touch the saved "Hello" key, so it affects only this
        // session.
        _Checked = !_Checked;
        if (_Checked)
            _CheckedObject.SetActive(true);
        else
            _CheckedObject.SetActive(false);
    }

    public void OnClickBtnAgree()
    {
        // 同时会把_Checked设置为选中状态
        _Checked = true;
        _CheckedObject.SetActive(true);
        // Closing the dialog does not resend the login; the user must press sign-in again.
        _ConformDialog.SetActive(false);

        // 保存用户已经同意风险
        ES3.Save<int>("Hello", 1);
    }

    /// <summary>
    /// Refusing only hides the dialog and leaves _Checked as it was, so a later sign-in without the
    /// tick reopens it.
    /// </summary>
    public void OnClickBtnRefuse()
    {
        // 取消本次操作
        _ConformDialog.SetActive(false);
    }

    public void OnClickBtnServiceProtocal()
    {
        HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageUsing", PageOpenAndCloseType.Normal);
    }

    public void OnClickBtnPrivacyProtocal()
    {
        HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PagePrivacy", PageOpenAndCloseType.Normal);
    }
}
