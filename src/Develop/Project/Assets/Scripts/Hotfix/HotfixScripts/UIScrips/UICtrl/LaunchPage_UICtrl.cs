/*
 * Login and launch screen that signs in online through message 20000 or offline from a cached
 * reply, then shows a loading view during the update check and finally hands over to the main
 * page. OnMsg20000 validates the server reply, saves the account and the raw reply with ES3, and
 * keeps the password only in a static field. It then fills HelloState.UserInfo and UserState and
 * starts CheckUpdate. The offline button rebuilds UserInfo from the saved reply through
 * OnMsg20000Local and sets UserState to -1, which makes OnReconnect skip automatic re-login.
 * Download, check and unzip events raised during the update drive the loading text and the
 * progress bar.
 */
using System.Threading.Tasks;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.ProceduralImage;

using LitJson;

public class LaunchPage_UICtrl : HelloPageCtrl
{
    /// <summary>
    /// The two halves of the page, with one active at a time: OnOpen shows the login half and
    /// CheckUpdate swaps to the loading half.
    /// </summary>
    private GameObject _LoginObj;
    private GameObject _LoadingObj;

    //登陆界面
    private Button _OnLineLoginBtn;
    private Button _OffLineLoginBtn;
    private Button _ForgetBtn;
    private Button _RegisterBtn;
    private InputField _Account;
    private InputField _Password;
    //本次运行登录成功的密码，只在内存中，不保存
    private static string _LoginPassword;

    //加载界面
    private Text _Desc;
    private GameObject _ProcessBar;
    private ProceduralImage _Process;

    public override void Init()
    {
        base.Init();
        _LoginObj = _View["/LaunchPage/Login"].gameObject;
        _LoadingObj = _View["/LaunchPage/Loading"].gameObject;
        _OnLineLoginBtn = _View["/LaunchPage/Login/OnLineLogin"].GetComponent<Button>();
        _OffLineLoginBtn = _View["/LaunchPage/Login/OffLineLogin"].GetComponent<Button>();
        _ForgetBtn = _View["/LaunchPage/Login/Forget"].GetComponent<Button>();
        _RegisterBtn = _View["/LaunchPage/Login/Register"].GetComponent<Button>();
        _Account = _View["/LaunchPage/Login/Account"].GetComponent<InputField>();
        _Password = _View["/LaunchPage/Login/Password"].GetComponent<InputField>();

        _Desc = _View["/LaunchPage/Loading/Desc"].GetComponent<Text>();
        _ProcessBar = _View["/LaunchPage/Loading/Process"].gameObject;
        _Process = _View["/LaunchPage/Loading/Process/Value"].GetComponent<ProceduralImage>();
    }

    /// <summary>
    /// Each registration here has a matching removal in OnDestroy; a new handler must be added in
    /// both places, or it stays registered after the page is destroyed.
    /// </summary>
    void Start()
    {
        _OnLineLoginBtn.onClick.AddListener(OnClickOnLineLogin);
        _OffLineLoginBtn.onClick.AddListener(OnClickOffLineLogin);
        _ForgetBtn.onClick.AddListener(OnClickForget);
        _RegisterBtn.onClick.AddListener(OnClickRegister);

        HelloEventSystem.Register<EventBeginAPKDownload>(OnEventBeginAPKDownload);
        HelloEventSystem.Register<EventDownloadingAPKFile>(OnEventDownloadingAPKFile);
        HelloEventSystem.Register<EventEndAPKDownload>(OnEventEndAPKDownload);

        HelloEventSystem.Register<EventBeginDownload>(OnEventBeginDownload);
        HelloEventSystem.Register<EventBeginDownloadFile>(OnEventBeginDownloadFile);
        HelloEventSystem.Register<EventDownloadingFile>(OnEventDownloadingFile);
        HelloEventSystem.Register<EventEndDownload>(OnEventEndDownload);

        HelloEventSystem.Register<EventBeginCheck>(OnEventBeginCheck);
        HelloEventSystem.Register<EventBeginCheckFile>(OnEventBeginCheckFile);
        HelloEventSystem.Register<EventCheckingFile>(OnEventCheckingFile);
        HelloEventSystem.Register<EventEndCheck>(OnEventEndCheck);

        HelloEventSystem.Register<EventBeginUnzip>(OnEventBeginUnzip);
        HelloEventSystem.Register<EventBeginUnzipFile>(OnEventBeginUnzipFile);
        HelloEventSystem.Register<EventUnzipingFile>(OnEventUnzipingFile);
        HelloEventSystem.Register<EventEndUnzip>(OnEventEndUnzip);

        HelloTUnitySingleton<HelloWebsocket>.Ins.AddEventListener(HelloWebsocketEvent._Reconnect, OnReconnect);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(20000, OnMsg20000);
    }

    void OnDestroy()
    {
        _OnLineLoginBtn.onClick.RemoveListener(OnClickOnLineLogin);
        _OffLineLoginBtn.onClick.RemoveListener(OnClickOffLineLogin);
        _ForgetBtn.onClick.RemoveListener(OnClickForget);
        _RegisterBtn.onClick.RemoveListener(OnClickRegister);

        HelloEventSystem.UnRegister<EventBeginAPKDownload>(OnEventBeginAPKDownload);
        HelloEventSystem.UnRegister<EventDownloadingAPKFile>(OnEventDownloadingAPKFile);
        HelloEventSystem.UnRegister<EventEndAPKDownload>(OnEventEndAPKDownload);

        HelloEventSystem.UnRegister<EventBeginDownload>(OnEventBeginDownload);
        HelloEventSystem.UnRegister<EventBeginDownloadFile>(OnEventBeginDownloadFile);
        HelloEventSystem.UnRegister<EventDownloadingFile>(OnEventDownloadingFile);
        HelloEventSystem.UnRegister<EventEndDownload>(OnEventEndDownload);

        HelloEventSystem.UnRegister<EventBeginCheck>(OnEventBeginCheck);
        HelloEventSystem.UnRegister<EventBeginCheckFile>(OnEventBeginCheckFile);
        HelloEventSystem.UnRegister<EventCheckingFile>(OnEventCheckingFile);
        HelloEventSystem.UnRegister<EventEndCheck>(OnEventEndCheck);

        HelloEventSystem.UnRegister<EventBeginUnzip>(OnEventBeginUnzip);
        HelloEventSystem.UnRegister<EventBeginUnzipFile>(OnEventBeginUnzipFile);
        HelloEventSystem.UnRegister<EventUnzipingFile>(OnEventUnzipingFile);
        HelloEventSystem.UnRegister<EventEndUnzip>(OnEventEndUnzip);

        HelloTUnitySingleton<HelloWebsocket>.Ins.DelEventListener(HelloWebsocketEvent._Reconnect, OnReconnect);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(20000, OnMsg20000);
    }

    #region Public

    public override void OnOpen()
    {
        base.OnOpen();
        _CanvasGroup.DOFade(1, _ShowTime);
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        _LoginObj.SetActive(true);
        _LoadingObj.SetActive(false);

        // The fields are prefilled only when an earlier successful login saved an account. The
        // password comes from the static field, so it is empty in a fresh run even though the
        // account is remembered.
        if (ES3.KeyExists("account"))
        {
            string account = ES3.Load<string>("account");
            string pswd = _LoginPassword;
            _Account.text = account;
            _Password.text = pswd;
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        _CanvasGroup.DOFade(0, _ShowTime);
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    #endregion

    #region 点击

    void OnClickOnLineLogin()
    {
        string account = _Account.text;
        string password = _Password.text;
        HelloTUnitySingleton<HelloMessage>.Ins.SendMsg20000(account, password);
    }

    /// <summary>
    /// Works without a server. If OnMsg20000 cached a reply, it is parsed back into UserInfo;
    /// otherwise UserInfo is cleared. UserState -1 marks the session as offline, so OnReconnect
    /// will not log in. This path goes straight to the main page without CheckUpdate.
    /// </summary>
    async void OnClickOffLineLogin()
    {
        if (ES3.KeyExists("MsgUserInfo"))
        {
            var userInfo = ES3.Load<string>("MsgUserInfo");
            OnMsg20000Local(LitJson.JsonMapper.ToObject(userInfo));
        }
        else
        {
            HelloTUnitySingleton<HelloState>.Ins.UserInfo = null;
        }
        HelloTUnitySingleton<HelloState>.Ins.UserState = -1;
        // Called on both login paths before the main page is reached.
        HelloTUnitySingleton<HelloResource>.Ins.PreloadResVersion();
        await EnterManPage();
    }

    private async void OnClickForget()
    {
        await HelloTUnitySingleton<HelloPage>.Ins.Show("ForgetPage", PageOpenAndCloseType.Normal);
    }

    private async void OnClickRegister()
    {
        await HelloTUnitySingleton<HelloPage>.Ins.Show("RegisterPage", PageOpenAndCloseType.Normal);

    }

    #endregion

    #region 响应

    /// <summary>
    /// The download, check and unzip handlers share one pattern: Begin shows the bar at 0, per-file
    /// events change the label, progress events copy e.per into fillAmount, and End sets it to 1.
    /// e.per is assigned as is, so it is expected to be a 0–1 fraction.
    /// </summary>
    void OnEventBeginAPKDownload(EventBeginAPKDownload e)
    {
        _Desc.text = "开始下载APK";
        _ProcessBar.SetActive(true);
        _Process.fillAmount = 0;
    }

    void OnEventDownloadingAPKFile(EventDownloadingAPKFile e)
    {
        _Process.fillAmount = e.per;
    }

    void OnEventEndAPKDownload(EventEndAPKDownload e)
    {
        _Desc.text = "下载完成";
        _Process.fillAmount = 1;
    }

    void OnEventBeginDownload(EventBeginDownload e)
    {
        _Desc.text = "开始下载";
        _ProcessBar.SetActive(true);
        _Process.fillAmount = 0;
    }

    void OnEventBeginDownloadFile(EventBeginDownloadFile e)
    {
        _Desc.text = "正在下载 : " + e.name;
    }

    void OnEventDownloadingFile(EventDownloadingFile e)
    {
        _Process.fillAmount = e.per;
    }

    void OnEventEndDownload(EventEndDownload e)
    {
        _Desc.text = "下载完成";
        _Process.fillAmount = 1;
    }

    void OnEventBeginCheck(EventBeginCheck e)
    {
        _Desc.text = "开始效验";
        _ProcessBar.SetActive(true);
        _Process.fillAmount = 0;
    }

    void OnEventBeginCheckFile(EventBeginCheckFile e)
    {
        _Desc.text = "正在效验 : " + e.name;
    }

    void OnEventCheckingFile(EventCheckingFile e)
    {
        _Process.fillAmount = e.per;
    }

    void OnEventEndCheck(EventEndCheck e)
    {
        _Desc.text = "效验完成";
        _Process.fillAmount = 1;
    }

    void OnEventBeginUnzip(EventBeginUnzip e)
    {
        _Desc.text = "开始解压";
        _ProcessBar.SetActive(true);
        _Process.fillAmount = 0;
    }

    void OnEventBeginUnzipFile(EventBeginUnzipFile e)
    {
        _Desc.text = "正在解压 : " + e.name;
    }

    void OnEventUnzipingFile(EventUnzipingFile e)
    {
        _Process.fillAmount = e.per;
    }

    void OnEventEndUnzip(EventEndUnzip e)
    {
        _Desc.text = "解压完成";
        _Process.fillAmount = 1;
    }

    /// <summary>
    /// Resends the login after the websocket reconnects, using the saved account and the in-memory
    /// password. Offline sessions (UserState -1) return early, and nothing is sent if no account
    /// was ever saved.
    /// </summary>
    void OnReconnect(string desc)
    {
        if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
        {
            return;
        }
        if (ES3.KeyExists("account"))
        {
            string account = ES3.Load<string>("account");
            string pswd = _LoginPassword;
            HelloTUnitySingleton<HelloMessage>.Ins.SendMsg20000(account, pswd);
        }
    }

    #endregion

    #region 消息

    void OnMsg20000(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg20000");
        // resp_code 0 means success; any other value shows the reply's resp_msg and leaves the
        // user on the login form.
        int resp_code = (int)json["resp_code"];
        if (resp_code != 0)
        {
            EventShowMessage data = new EventShowMessage();
            data.type = HMessageType.ERROR;
            data.title = "错误!";
            data.message = json["resp_msg"].ToString();
            HelloEventSystem.Broadcast(data);
            return;
        }

        JsonData datas = json["datas"];
        // A success reply without datas is treated as an error too, so nothing is saved and no
        // state changes.
        if (datas == null)
        {
            EventShowMessage data = new EventShowMessage();
            data.type = HMessageType.ERROR;
            data.title = "错误!";
            data.message = "用户数据错误";
            HelloEventSystem.Broadcast(data);
            return;
        }

        // Account and password are read from the input fields when the reply arrives, not from
        // what was sent, and are stored only after both checks pass. The whole reply is kept so
        // OnMsg20000Local can rebuild UserInfo offline.
        string account = _Account.text;
        string pswd = _Password.text;
        ES3.Save<string>("account", account);
        _LoginPassword = pswd;
        ES3.Save<string>("MsgUserInfo", json.ToJson());
        UserInfo userInfo = new UserInfo();
        userInfo.id = datas["id"].ToString();
        userInfo.username = datas["username"].ToString();
        // Optional fields fall back to an empty string when missing; id and username are read
        // without a check and must be present.
        if (datas.ContainsKey("nickname"))
        {
            userInfo.nickname = datas["nickname"].ToString();
        }
        else
        {
            userInfo.nickname = "";
        }
        if (datas.ContainsKey("headImgUrl"))
        {
            userInfo.avatar = datas["headImgUrl"].ToString();
        }
        else
        {
            userInfo.avatar = "";
        }
        //学校
        if (datas.ContainsKey("school"))
        {
            userInfo.school = datas["school"].ToString();
        }
        else
        {
            userInfo.school = "";
        }
        //工号
        if (datas.ContainsKey("workerId"))
        {
            userInfo.no = datas["workerId"].ToString();
        }
        else
        {
            userInfo.no = "";
        }
        //专业
        if (datas.ContainsKey("professional"))
        {
            userInfo.major = datas["professional"].ToString();
        }
        else
        {
            userInfo.major = "";
        }
        //服务截止时间
        if (datas.ContainsKey("serviceDeadline"))
        {
            userInfo.serviceDeadline = datas["serviceDeadline"].ToString();
        }
        else
        {
            userInfo.serviceDeadline = "";
        }
        //是否过期
        userInfo.isLate = 0;

        //资源服IP
        if (datas.ContainsKey("ip"))
        {
            userInfo.ip = datas["ip"].ToString();
        }
        else
        {
            userInfo.ip = "";
            // A missing ip is logged as an error, but login continues with an empty address.
            HelloDebugger.LogError("资源服务器地址为空...");
        }
        HelloTUnitySingleton<HelloState>.Ins.UserInfo = userInfo;
        HelloDebugger.LogWarning("IP = " + HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip);

        //用户需要进入个人信息页
        if (userInfo.school.Equals(""))
        {
            HelloTUnitySingleton<HelloState>.Ins.UserState = 0;
        }
        else
        {
            //可以查看内容
            if (userInfo.isLate == 0)
            {
                HelloTUnitySingleton<HelloState>.Ins.UserState = 1;
            }
            else
            {
                HelloTUnitySingleton<HelloState>.Ins.UserState = 2;
            }
        }
        HelloTUnitySingleton<HelloResource>.Ins.PreloadResVersion();
        // CheckUpdate is async void and not awaited, so this handler returns while the update
        // check continues.
        CheckUpdate();
    }

    //离线登陆拿到消息
    void OnMsg20000Local(JsonData json)
    {
        // Rebuilds UserInfo from the reply saved by OnMsg20000 using the same field mapping. It
        // has no resp_code or datas check, since only replies that passed those checks were saved.
        // It leaves UserState to the caller.
        HelloDebugger.Log("----------------------------------------- OnMsg20000Local");
        JsonData datas = json["datas"];
        UserInfo userInfo = new UserInfo();
        userInfo.id = datas["id"].ToString();
        userInfo.username = datas["username"].ToString();
        if (datas.ContainsKey("nickname"))
        {
            userInfo.nickname = datas["nickname"].ToString();
        }
        else
        {
            userInfo.nickname = "";
        }
        if (datas.ContainsKey("headImgUrl"))
        {
            userInfo.avatar = datas["headImgUrl"].ToString();
        }
        else
        {
            userInfo.avatar = "";
        }
        //学校
        if (datas.ContainsKey("school"))
        {
            userInfo.school = datas["school"].ToString();
        }
        else
        {
            userInfo.school = "";
        }
        //工号
        if (datas.ContainsKey("workerId"))
        {
            userInfo.no = datas["workerId"].ToString();
        }
        else
        {
            userInfo.no = "";
        }
        //专业
        if (datas.ContainsKey("professional"))
        {
            userInfo.major = datas["professional"].ToString();
        }
        else
        {
            userInfo.major = "";
        }
        //服务截止时间
        if (datas.ContainsKey("serviceDeadline"))
        {
            userInfo.serviceDeadline = datas["serviceDeadline"].ToString();
        }
        else
        {
            userInfo.serviceDeadline = "";
        }
        //是否过期
        if (datas.ContainsKey("isLate"))
        {
            // The cast needs isLate stored as a JSON integer; any other JSON type makes the cast
            // fail.
            userInfo.isLate = (int)datas["isLate"];
        }
        else
        {
            userInfo.isLate = 0;
        }
        //资源服IP
        if (datas.ContainsKey("ip"))
        {
            userInfo.ip = datas["ip"].ToString();
        }
        else
        {
            userInfo.ip = "";
            HelloDebugger.LogError("资源服务器地址为空...");
        }
        HelloTUnitySingleton<HelloState>.Ins.UserInfo = userInfo;
    }

    #endregion

    //检查是否更新资源和APK
    async void CheckUpdate()
    {
        //切换加载图
        _LoginObj.SetActive(false);
        // Switches to the loading half with the bar hidden; each Begin event shows the bar again
        // once a download, check or unzip starts.
        _LoadingObj.SetActive(true);
        _Desc.text = "检查更新";
        _ProcessBar.SetActive(false);

        // A false result leaves the page on the loading view and does not enter the main page.
        if (!await HelloTUnitySingleton<HelloDirector>.Ins.CheckUpdate())
        {
            return;
        }
        await EnterManPage();
    }

    //进入主页
    async Task EnterManPage()
    {
        // Both login paths end here: every open page is closed and MainPage is shown, with the
        // normal transition for both steps.
        await HelloTUnitySingleton<HelloPage>.Ins.CloseAllAndShowMain("MainPage", PageOpenAndCloseType.Normal, PageOpenAndCloseType.Normal);
    }
}
