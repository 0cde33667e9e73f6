/*
 * Shows the logged-in user's profile: avatar, nickname, username and, once a school is known,
 * school, major and number. Opening the page or an EventUserInfoReflesh runs Reflesh, which reads
 * HelloState.UserInfo and loads the avatar from a local file or the network. A 20002 websocket
 * reply replaces UserInfo, stores the raw JSON with ES3 and refreshes the view. Closing destroys
 * the avatar texture, and the edit buttons open other secondary pages only when UserState is 0.
 */
using Hello;
using LitJson;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Empty marker event; broadcasting it makes PageSelf run Reflesh again.
/// </summary>
public class EventUserInfoReflesh
{
}

public class PageSelf : HelloPageBase
{
    public RawImage _Avatar;
    public TextMeshProUGUI _Name;
    public TextMeshProUGUI _Tel;
    public TextMeshProUGUI _School;
    public TextMeshProUGUI _Major;
    public TextMeshProUGUI _No;
    public GameObject _SchoolGo;
    public GameObject _MajorGo;
    public GameObject _NoGo;
    public Button _BtnRegister;

    #region 初始化和销毁
    void Awake()
    {
        Init();

        HelloPage.Load(gameObject.name, this); // 设置成功返回页

        // The 20002 listener and the refresh event stay registered until OnDestroy, not only while
        // the page is open.
        HelloWebsocket.Ins.AddMsgListener(20002, OnMsg20002);
        HelloEventSystem.Register<EventUserInfoReflesh>(OnEventUserInfoReflesh);
    }

    private void OnDestroy()
    {
        HelloWebsocket.Ins.DelMsgListener(20002, OnMsg20002);
        HelloEventSystem.UnRegister<EventUserInfoReflesh>(OnEventUserInfoReflesh);
    }
    #endregion

    #region 打开和关闭
    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        Reflesh();
    }

    public override void OnClose()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        // Clear destroys the avatar texture while the page is hidden; OnOpen loads it again
        // through Reflesh.
        Clear();
    }
    #endregion

    #region 获取个人信息回调 20002
    public void OnMsg20002(JsonData json)
    {
        Debug.Log("----------------------------------------- OnMsg20002");
        // A non-zero resp_code shows the server's resp_msg and leaves the stored user info
        // unchanged.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning
            {
                _Title = "提示",
                _Tips = json["resp_msg"].ToString(),
            });
            return;
        }

        // A reply with no datas, or with datas null, shows a generic error instead.
        if (!json.ContainsKey("datas") || json["datas"] == null)
        {
            HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning
            {
                _Title = "提示",
                _Tips = "内部错误！",
            });
            return;
        }

        // The whole reply is saved as JSON under LocalUserInfo before it is parsed.
        ES3.Save<string>("LocalUserInfo", json.ToJson());

        UserInfo userinfo = new UserInfo();
        // id and username are read without a presence check. The other fields fall back to an
        // empty string when missing or null; for example, no school key gives school = "", which
        // later hides the school rows.
        userinfo.id = json["datas"]["id"].ToString();
        userinfo.username = json["datas"]["username"].ToString();
        if (json["datas"].ContainsKey("nickname") && json["datas"]["nickname"] != null)
        {
            userinfo.nickname = json["datas"]["nickname"].ToString();
        }
        else
        {
            userinfo.nickname = "";
        }
        if (json["datas"].ContainsKey("headImgUrl") && json["datas"]["headImgUrl"] != null)
        {
            userinfo.avatar = json["datas"]["headImgUrl"].ToString();
        }
        else
        {
            userinfo.avatar = "";
        }
        if (json["datas"].ContainsKey("school") && json["datas"]["school"] != null)
        {
            userinfo.school = json["datas"]["school"].ToString();
        }
        else
        {
            userinfo.school = "";
        }
        if (json["datas"].ContainsKey("workerId") && json["datas"]["workerId"] != null)
        {
            userinfo.no = json["datas"]["workerId"].ToString();
        }
        else
        {
            userinfo.no = "";
        }
        if (json["datas"].ContainsKey("professional") && json["datas"]["professional"] != null)
        {
            userinfo.major = json["datas"]["professional"].ToString();
        }
        else
        {
            userinfo.major = "";
        }

        // UserInfo in HelloState is replaced before Reflesh, so the view shows the new values.
        HelloState.Ins.UserInfo = userinfo;

        Reflesh();

        HelloEventSystem.Broadcast<EventShowSuccess>(new EventShowSuccess
        {
            _Title = "成功",
            _Tips = "修改头像成功！",
        });
    }
    #endregion

    #region 事件系统
    private void OnEventUserInfoReflesh(EventUserInfoReflesh e)
    {
        Reflesh();
    }
    #endregion

    #region 点击事件
    public void OnClickBack()
    {
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }

    public void OnClickAvatar()
    {
        Debug.Log("OnClickAvatar");
        // Only UserState 0 allows this; any other value, which Reflesh treats as offline login,
        // shows a warning instead.
        if (HelloState.Ins.UserState == 0)
        {
            HelloNative.Ins.OpenGallery();
        }
        else
        {
            HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning
            {
                _Title = "提示",
                _Tips = "离线登录不可用！",
            });
        }
    }

    public void OnClickModPwd()
    {
        Debug.Log("OnClickModPwd");
        if (HelloState.Ins.UserState == 0)
        {
            HelloPage.Ins.ShowSecondaryPage("PageModPwd", PageOpenAndCloseType.Normal);
        }
        else
        {
            HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning
            {
                _Title = "提示",
                _Tips = "离线登录不可用！",
            });
        }
    }

    public void OnClickModTel()
    {
        Debug.Log("OnClickModTel");
        if (HelloState.Ins.UserState == 0)
        {
            HelloPage.Ins.ShowSecondaryPage("PageModTel", PageOpenAndCloseType.Normal);
        }
        else
        {
            HelloEventSystem.Broadcast<EventShowWarning>(new EventShowWarning
            {
                _Title = "提示",
                _Tips = "离线登录不可用！",
            });
        }
    }
    #endregion

    // 刷新界面
    public async void Reflesh()
    {
        // The method awaits the texture load, so the text fields below are set only after the
        // avatar has loaded or failed.
        UserInfo ui = HelloState.Ins.UserInfo;
        Texture old = _Avatar.texture;

        string file = HelloUtils.Ins.GetRemoteFile(ui.avatar);
        // The local path comes from the avatar value. Offline login always reads the local file,
        // even when it is absent; online login downloads only when the file is missing.
        if (HelloState.Ins.UserState != 0 || File.Exists(file)) // 离线登录 或 本地文件存在
        {
            Texture2D tex = await HelloUtils.Ins.ReadLocalTexture2DAsync(file);
            if (tex)
            {
                _Avatar.texture = tex;
            }
            else
            {
                Debug.Log("加载失败：找不到文件... file = " + file);
                _Avatar.texture = null;
            }
        }
        else // 不存在，在线登录
        {
            string url = HelloState.Ins.GetNetFile(ui.avatar);
            Texture2D tex = await HelloUtils.Ins.ReadNetTexture2DAsync(url, file);
            if (tex)
            {
                _Avatar.texture = tex;
            }
            else
            {
                Debug.Log("下载失败：找不到文件... url = " + url);
                _Avatar.texture = null;
            }
        }
        // The previous texture is destroyed only after the new texture, or null, has been
        // assigned, so the RawImage no longer refers to it.
        Destroy(old); // 旧头像已换下

        _Name.text = ui.nickname;
        _Tel.text = ui.username;

        // A null or empty school shows the register button and hides the school, major and number
        // rows; otherwise those rows are filled from UserInfo.
        if (ui.school == null || ui.school.Equals(""))
        {
            _BtnRegister.gameObject.SetActive(true);

            _SchoolGo.gameObject.SetActive(false);
            _MajorGo.gameObject.SetActive(false);
            _NoGo.gameObject.SetActive(false);
        }
        else
        {
            _BtnRegister.gameObject.SetActive(false);

            _SchoolGo.gameObject.SetActive(true);
            _School.text = ui.school;
            _MajorGo.gameObject.SetActive(true);
            _Major.text = ui.major;
            _NoGo.gameObject.SetActive(true);
            _No.text = ui.no;
        }
    }

    public void Clear()
    {
        if (_Avatar.texture)
        {
            // The texture is freed at once and the reference is cleared.
            DestroyImmediate(_Avatar.texture);
            _Avatar.texture = null;
        }
    }

    public void OnClickServiceProtocal()
    {
        HelloPage.Ins.ShowSecondaryPage("PageUsing", PageOpenAndCloseType.Normal);
    }

    public void OnClickPrivacyProtocal()
    {
        HelloPage.Ins.ShowSecondaryPage("PagePrivacy", PageOpenAndCloseType.Normal);
    }

    public void OnClickBtnRegister()
    {
        HelloPage.Ins.ShowSecondaryPage("PageAuth", PageOpenAndCloseType.Normal);
    }
}
