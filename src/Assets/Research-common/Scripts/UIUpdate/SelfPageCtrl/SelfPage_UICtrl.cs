/*
 * Runs the profile page, showing the signed-in user's avatar and verified details from the shared
 * HelloState singleton and sending menu taps to other pages. Init looks up widgets by path under
 * _View. Start wires the button clicks and the handlers for websocket messages 20010, 20001 and
 * 20002, and OnDestroy removes the same ones. On resp_code 0, each handler saves the raw reply
 * with ES3 under "MsgUserInfo", builds a new UserInfo from "datas" and replaces HelloState's
 * UserInfo. FlushUserInfo and LoadAvatar read that shared state back into the widgets.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The page derives from HelloPageCtrl, which supplies the _View lookup and the _CanvasGroup used
/// below.
/// </summary>
public class SelfPage_UICtrl : HelloPageCtrl
{
    /// <summary>
    /// LoadAvatar sets this texture, and sets it to null when a load returns no texture.
    /// </summary>
    RawImage _Avatar;
    Button _AvatarUploadBtn;

    /// <summary>
    /// This is the container for the verified-info rows; FlushUserInfo hides it whenever school is
    /// null or empty.
    /// </summary>
    GameObject _AuthGO;
    Text _AuthName;
    Text _AuthTel;
    Text _AuthSchool;
    Text _AuthMajor;
    Text _AuthNo;

    Button _ModPwdBtn;
    Button _ModTelBtn;
    Button _HelpBtn;

    /// <summary>
    /// Every widget is resolved only here, and Start and OnDestroy dereference the buttons, so Init
    /// must run before Start or those calls throw a NullReferenceException.
    /// </summary>
    public override void Init()
    {
        base.Init();

        _Avatar = _View["/SelfPage/Info/Avatar/Header"].GetComponent<RawImage>();
        // The tap target is the whole Avatar node, while the texture goes on its child Header.
        _AvatarUploadBtn = _View["/SelfPage/Info/Avatar"].GetComponent<Button>();
        _AuthGO = _View["/SelfPage/Info/InfoAuth"].gameObject;
        _AuthName = _View["/SelfPage/Info/InfoAuth/NameAndTel/Name"].GetComponent<Text>();
        _AuthTel = _View["/SelfPage/Info/InfoAuth/NameAndTel/Tel"].GetComponent<Text>();
        _AuthSchool = _View["/SelfPage/Info/InfoAuth/School/Text"].GetComponent<Text>();
        _AuthMajor= _View["/SelfPage/Info/InfoAuth/Major/Text"].GetComponent<Text>();
        _AuthNo= _View["/SelfPage/Info/InfoAuth/No/Text"].GetComponent<Text>();

        _ModPwdBtn = _View["/SelfPage/MenuZone/List/ModPwd"].GetComponent<Button>();
        _ModTelBtn = _View["/SelfPage/MenuZone/List/ModTel"].GetComponent<Button>();
        _HelpBtn = _View["/SelfPage/MenuZone/List/Help"].GetComponent<Button>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Each registration here is paired with a removal in OnDestroy; dropping a removal would
        // keep a handler registered on the button or the websocket singleton after this page is
        // destroyed.
        _AvatarUploadBtn.onClick.AddListener(OnClickUpload);

        _ModPwdBtn.onClick.AddListener(OnClickModPwdBtn);
        _ModTelBtn.onClick.AddListener(OnClickModTelBtn);
        _HelpBtn.onClick.AddListener(OnClickHelpBtn);

        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(20010, OnMsg20010);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(20001, OnMsg20001);
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(20002, OnMsg20002);

    }

    void OnDestroy()
    {
        _AvatarUploadBtn.onClick.RemoveListener(OnClickUpload);

        _ModPwdBtn.onClick.RemoveListener(OnClickModPwdBtn);
        _ModTelBtn.onClick.RemoveListener(OnClickModTelBtn);
        _HelpBtn.onClick.RemoveListener(OnClickHelpBtn);

        // These removals must pass the same message ids and methods that Start registered, or the
        // handlers stay attached.
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(20010, OnMsg20010);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(20001, OnMsg20001);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(20002, OnMsg20002);
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();

        // All three settings are needed: alpha alone would show the page, but it would take no
        // input without interactable and blocksRaycasts.
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        // The page reloads from HelloState on every open, so changes made since the last open
        // appear.
        FlushUserInfo();
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();

        // OnClose undoes all three settings, so a hidden page neither draws nor catches taps.
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    void OnClickUpload()
    {
        // A UserState below zero counts as offline here, and the gallery is not opened in that
        // case.
        if(HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "当前离线状态",
            });

            return;
        }

        // The method returns right after opening the gallery; the avatar shown here changes only
        // on a later FlushUserInfo or message 20010.
        HelloTUnitySingleton<HelloNative>.Ins.OpenGallery();
    }

    /// <summary>
    /// Because the method is async void, the button event cannot observe when the page transition
    /// finishes or any exception it raises.
    /// </summary>
    async void OnClickModPwdBtn()
    {
        if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "当前离线状态",
            });

            return;
        }

        await HelloTUnitySingleton<HelloPage>.Ins.Show("ModifyPwdPage", PageOpenAndCloseType.Right);
    }


    async void OnClickModTelBtn()
    {
        if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = "当前离线状态",
            });

            return;
        }

        await HelloTUnitySingleton<HelloPage>.Ins.Show("ModifyTelPage", PageOpenAndCloseType.Right);
    }

    async void OnClickHelpBtn()
    {
        // The help page opens even while offline, unlike the password and phone pages.
        await HelloTUnitySingleton<HelloPage>.Ins.Show("HelpPage", PageOpenAndCloseType.Right);
    }

    #region 业务逻辑
    void OnMsg20010(JsonData json) //认证
    {
        HelloDebugger.Log("----------------------------------------- OnMsg20010");

        // When resp_code is not 0, resp_msg is shown as an error, and both the saved copy and
        // HelloState stay unchanged.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = json["resp_msg"].ToString(),
            });

            return;
        }

        //本地保存以为恢复
        ES3.Save("MsgUserInfo", json.ToJson());


        // id and username are read without a key check, so both must be present in "datas".
        UserInfo userInfo = new UserInfo();
        userInfo.id = json["datas"]["id"].ToString();
        userInfo.username = json["datas"]["username"].ToString();
        // This handler also checks for a null value, so a key whose value is JSON null becomes ""
        // here instead of being converted.
        if (json["datas"].ContainsKey("nickname") && json["datas"]["nickname"] != null)
        {
            userInfo.nickname = json["datas"]["nickname"].ToString();
        }
        else
        {
            userInfo.nickname = "";
        }
        if (json["datas"].ContainsKey("headImgUrl") && json["datas"]["headImgUrl"] != null)
        {
            userInfo.avatar = json["datas"]["headImgUrl"].ToString();
        }
        else
        {
            userInfo.avatar = "";
        }
        if (json["datas"].ContainsKey("school") && json["datas"]["school"] != null)
        {
            userInfo.school = json["datas"]["school"].ToString();
        }
        else
        {
            userInfo.school = "";
        }
        if (json["datas"].ContainsKey("workerId") && json["datas"]["workerId"] != null)
        {
            userInfo.no = json["datas"]["workerId"].ToString();
        }
        else
        {
            userInfo.no = "";
        }
        if (json["datas"].ContainsKey("professional") && json["datas"]["professional"] != null)
        {
            userInfo.major = json["datas"]["professional"].ToString();
        }
        else
        {
            userInfo.major = "";
        }
        if (json["datas"].ContainsKey("serviceDeadline") && json["datas"]["serviceDeadline"] != null)
        {
            userInfo.serviceDeadline = json["datas"]["serviceDeadline"].ToString();
        }
        else
        {
            userInfo.serviceDeadline = "";
        }
        // All three handlers reset isLate to 0.
        userInfo.isLate = 0;
        // This handler never reads ip from the reply, so it keeps the previous server prefix;
        // without this line LoadAvatar would build the avatar URL from an empty ip.
        userInfo.ip = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip;

        HelloTUnitySingleton<HelloState>.Ins.UserInfo = userInfo;

        // The info block is shown even if school came back empty, unlike in FlushUserInfo.
        _AuthGO.SetActive(true);

        // LoadAvatar is not awaited, so the labels below fill at once and the avatar appears
        // later.
        LoadAvatar();
        _AuthName.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.nickname;
        _AuthTel.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.username;
        _AuthSchool.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.school;
        _AuthMajor.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.major;
        _AuthNo.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.no;
    }

    void OnMsg20001(JsonData json) //登陆
    {
        HelloDebugger.Log("----------------------------------------- OnMsg20001");

        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = json["resp_msg"].ToString(),
            });

            return;
        }

        //本地保存以为恢复
        ES3.Save("MsgUserInfo", json.ToJson());


        UserInfo userInfo = new UserInfo();
        userInfo.id = json["datas"]["id"].ToString();
        userInfo.username = json["datas"]["username"].ToString();

        // Only the presence of each key is checked here; a missing key gives "".
        if (json["datas"].ContainsKey("nickname"))
        {
            userInfo.nickname = json["datas"]["nickname"].ToString();
        }
        else
        {
            userInfo.nickname = "";
        }

        if (json["datas"].ContainsKey("headImgUrl"))
        {
            userInfo.avatar = json["datas"]["headImgUrl"].ToString();
        }
        else
        {
            userInfo.avatar = "";
        }

        if (json["datas"].ContainsKey("school"))
        {
            userInfo.school = json["datas"]["school"].ToString();
        }
        else
        {
            userInfo.school = "";
        }

        if (json["datas"].ContainsKey("workerId"))
        {
            userInfo.no = json["datas"]["workerId"].ToString();
        }
        else
        {
            userInfo.no = "";
        }

        if (json["datas"].ContainsKey("professional"))
        {
            userInfo.major = json["datas"]["professional"].ToString();
        }
        else
        {
            userInfo.major = "";
        }

        if (json["datas"].ContainsKey("serviceDeadline"))
        {
            userInfo.serviceDeadline = json["datas"]["serviceDeadline"].ToString();
        }
        else
        {
            userInfo.serviceDeadline = "";
        }
        userInfo.isLate = 0;


        // ip becomes the prefix that LoadAvatar puts before the avatar path to build the URL; if
        // it is missing, an error is logged and the prefix is "".
        if(json["datas"].ContainsKey("ip"))
        {
            userInfo.ip = json["datas"]["ip"].ToString();
        }
        else
        {
            userInfo.ip = "";
            HelloDebugger.LogError("资源服务器地址为空...");
        }

        HelloTUnitySingleton<HelloState>.Ins.UserInfo = userInfo;

        // After a login only the phone label is refreshed, and only when school is non-empty; the
        // other labels and the avatar keep their old values until FlushUserInfo runs, for example
        // on the next OnOpen.
        if (HelloTUnitySingleton<HelloState>.Ins.UserInfo.school != null && !HelloTUnitySingleton<HelloState>.Ins.UserInfo.school.Equals(""))
        {
            _AuthTel.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.username;
        }
    }

    void OnMsg20002(JsonData json) //自动登陆
    {
        HelloDebugger.Log("----------------------------------------- OnMsg20002");

        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage
            {
                type = HMessageType.ERROR,
                title = "错误!",
                message = json["resp_msg"].ToString(),
            });

            return;
        }

        //本地保存以为恢复
        ES3.Save("MsgUserInfo", json.ToJson());


        UserInfo userInfo = new UserInfo();
        userInfo.id = json["datas"]["id"].ToString();
        userInfo.username = json["datas"]["username"].ToString();
        if (json["datas"].ContainsKey("nickname"))
        {
            userInfo.nickname = json["datas"]["nickname"].ToString();
        }
        else
        {
            userInfo.nickname = "";
        }

        if (json["datas"].ContainsKey("headImgUrl"))
        {
            userInfo.avatar = json["datas"]["headImgUrl"].ToString();
        }
        else
        {
            userInfo.avatar = "";
        }

        if (json["datas"].ContainsKey("school"))
        {
            userInfo.school = json["datas"]["school"].ToString();
        }
        else
        {
            userInfo.school = "";
        }

        if (json["datas"].ContainsKey("workerId"))
        {
            userInfo.no = json["datas"]["workerId"].ToString();
        }
        else
        {
            userInfo.no = "";
        }

        if (json["datas"].ContainsKey("professional"))
        {
            userInfo.major = json["datas"]["professional"].ToString();
        }
        else
        {
            userInfo.major = "";
        }

        if (json["datas"].ContainsKey("serviceDeadline"))
        {
            userInfo.serviceDeadline = json["datas"]["serviceDeadline"].ToString();
        }
        else
        {
            userInfo.serviceDeadline = "";
        }
        userInfo.isLate = 0;

        if (json["datas"].ContainsKey("ip"))
        {
            userInfo.ip = json["datas"]["ip"].ToString();
        }
        else
        {
            userInfo.ip = "";
            HelloDebugger.LogError("资源服务器地址为空...");
        }

        HelloTUnitySingleton<HelloState>.Ins.UserInfo = userInfo;

        // Auto-login refreshes the whole page, unlike a plain login.
        FlushUserInfo();
    }

    #endregion

    /// <summary>
    /// The avatar loads first, whatever the school value. A null or empty school is treated as
    /// unverified: the block is hidden and the labels keep their old text.
    /// </summary>
    void FlushUserInfo()
    {
        LoadAvatar();
        if (HelloTUnitySingleton<HelloState>.Ins.UserInfo.school == null || HelloTUnitySingleton<HelloState>.Ins.UserInfo.school.Equals(""))
        {
            _AuthGO.SetActive(false);
            return;
        }

        _AuthGO.SetActive(true);
        _AuthName.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.nickname;
        _AuthTel.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.username;
        _AuthSchool.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.school;
        _AuthMajor.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.major;
        _AuthNo.text = HelloTUnitySingleton<HelloState>.Ins.UserInfo.no;
    }

    async void LoadAvatar()
    {
        // With no avatar path, whatever texture is already shown stays in place.
        if (HelloTUnitySingleton<HelloState>.Ins.UserInfo.avatar == null || HelloTUnitySingleton<HelloState>.Ins.UserInfo.avatar.Equals(""))
        {
            return;
        }

        if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
        {
            //离线情况下
            string localFile = Application.persistentDataPath + HelloTUnitySingleton<HelloState>.Ins.UserInfo.avatar;
            var texture = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2DLocal(localFile);
            if (texture)
            {
                _Avatar.texture = texture;
            }
            else
            {
                _Avatar.texture = null;
            }
        }
        else
        {
            // Online, the URL is ip + avatar, so an ip "H" with an avatar "/img/a.png" gives
            // "H/img/a.png". The same local path that the offline branch reads is passed along
            // with it.
            string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + HelloTUnitySingleton<HelloState>.Ins.UserInfo.avatar;
            HelloDebugger.Log("avatar url: " + url);
            string localFile = Application.persistentDataPath + HelloTUnitySingleton<HelloState>.Ins.UserInfo.avatar;
            var texture = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2D(url, localFile);
            // texture is a Unity Object, so this check is false for both null and destroyed
            // textures, and either case clears the avatar.
            if (texture)
            {
                _Avatar.texture = texture;
            }
            else
            {
                _Avatar.texture = null;
            }
        }
    }

}
