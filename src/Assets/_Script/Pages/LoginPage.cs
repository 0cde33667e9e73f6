/*
 * Login screen over the websocket. The login button is enabled only while the socket State is
 * true: it is refreshed on connect, reconnect and disconnect, disabled while a request is pending
 * and re-enabled when a 20000 reply arrives. The first successful reply copies the profile into
 * StudentInfo, saves the phone as "Tel" in PlayerPrefs (read by IndexPage), closes the page,
 * broadcasts EventLoginSuccess and requests the book list. _IsLogin then marks the session:
 * reconnects resend credentials, and a 20012 kick clears it and reopens this page.
 */
using DG.Tweening;
using HelloX;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty marker event; IndexPage listens for it to decide on showing the guide.
/// </summary>
public class EventLoginSuccess
{
	
}

public class LoginPage : _BasePage
{
	public InputField _Tel;
	public InputField _Pwd;
	public Button _Login;
	
	/// <summary>
	/// True after the first successful login. It stops repeat navigation on later 20000 replies and
	/// enables automatic re-login on reconnect.
	/// </summary>
	private bool _IsLogin;

	public override void Awake()
	{
		base.Awake();
		_CanvasGroup.alpha = 0.0f;
		_CanvasGroup.interactable = false;
		_CanvasGroup.blocksRaycasts = false;

		TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(20012, OnMsg20012);
	}

	void OnMsg20012(JsonData json)
	{
		Debug.Log("------------------------------------------ 20012");
		Debug.Log(json["resp_code"]);
		Debug.Log(json["resp_msg"]);
		
		// Only resp_code 1 is acted on, as the account being used on another device; any other
		// code is ignored.
		if ((int)json["resp_code"] == 1)
		{
			_IsLogin = false;
			EventSystemType.Broadcast(new EventOnMessage()
			{
				_Content = "该账号在其他设备登录",
				_Level = 1
			});
			TSubUnitySingleton<PageMgr>.Ins.Open("LoginPage", PageOpenAndCloseType.Normal);
		}
	}

	public override void OnOpen()
	{
		base.OnOpen();
		_CanvasGroup.DOFade(1.0f, _PageQuickSwitchTime);
		_CanvasGroup.interactable = true;
		_CanvasGroup.blocksRaycasts = true;
	}

	public override void OnClose()
	{
		base.OnClose();
		// Closing fades over _PageSwitchTime, while opening uses _PageQuickSwitchTime.
		_CanvasGroup.DOFade(0.0f, _PageSwitchTime);
		_CanvasGroup.interactable = false;
		_CanvasGroup.blocksRaycasts = false;
	}

	// Start is called before the first frame update
	void Start()
    {
	    TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(20000, OnMsg20000);
	    TSubUnitySingleton<XWebsocket>.Ins.AddEventListener(XWebsocketEvent._Connect, OnConnect);
	    TSubUnitySingleton<XWebsocket>.Ins.AddEventListener(XWebsocketEvent._Reconnect, OnReconnect);
	    TSubUnitySingleton<XWebsocket>.Ins.AddEventListener(XWebsocketEvent._Disconnect, OnDisconnect);
	    // Sets the button's initial state from the current connection, before any connect event
	    // fires.
	    _Login.interactable = TSubUnitySingleton<XWebsocket>.Ins.State;

	    // Prefills the phone field with the last successful login's number.
	    if (PlayerPrefs.HasKey("Tel"))
	    {
		    string tel = PlayerPrefs.GetString("Tel");
		    _Tel.text = tel;
	    }
    }
	
	void OnDestroy()
	{
		TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(20000, OnMsg20000);
		TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(20012, OnMsg20012);
		TSubUnitySingleton<XWebsocket>.Ins.DelEventListener(XWebsocketEvent._Connect, OnConnect);
		TSubUnitySingleton<XWebsocket>.Ins.DelEventListener(XWebsocketEvent._Reconnect, OnReconnect);
		TSubUnitySingleton<XWebsocket>.Ins.DelEventListener(XWebsocketEvent._Disconnect, OnDisconnect);
	}

	void SendMsg20000()
	{
		JsonData json = new JsonData();
		json["code"] = 20000;
		json["data"] = new JsonData();
		json["data"].SetJsonType(JsonType.Object);
		json["data"]["username"] = _Tel.text;
		json["data"]["password"] = _Pwd.text;
		TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
	}
	
	/// <summary>
	/// Used on reconnect: the phone comes from PlayerPrefs rather than the input field.
	/// </summary>
	void SendMsg20000(string tel,string pwd)
	{
		JsonData json = new JsonData();
		json["code"] = 20000;
		json["data"] = new JsonData();
		json["data"].SetJsonType(JsonType.Object);
		json["data"]["username"] = tel;
		json["data"]["password"] = pwd;
		TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
	}

	void OnMsg20000(JsonData json)
	{
		Debug.Log("------------------------------------------ 20000");
		Debug.Log(json["resp_code"]);
		Debug.Log(json["resp_msg"]);

		if ((int) json["resp_code"] == 0)
		{
			TSingleton<StudentInfo>.Ins._Id = json["datas"]["id"].ToString();
			TSingleton<StudentInfo>.Ins._Tel = json["datas"]["username"].ToString();
			// Optional fields are copied only when present; absent ones leave the earlier
			// StudentInfo values unchanged.
			if (json["datas"]["headImgUrl"] != null)
			{
				TSingleton<StudentInfo>.Ins._Head = json["datas"]["headImgUrl"].ToString();
			}
			if (json["datas"]["school"] != null)
			{
				TSingleton<StudentInfo>.Ins._School = json["datas"]["school"].ToString();
			}
			if (json["datas"]["sex"] != null)
			{
				// int.Parse throws if the sex value's string is not an integer.
				TSingleton<StudentInfo>.Ins._Sex = int.Parse(json["datas"]["sex"].ToString());
			}
			if (json["datas"]["professional"] != null)
			{
				TSingleton<StudentInfo>.Ins._Major = json["datas"]["professional"].ToString();
			}
			if (json["datas"]["workerId"] != null)
			{
				TSingleton<StudentInfo>.Ins._No = json["datas"]["workerId"].ToString();
			}
			if (json["datas"]["nickname"] != null)
			{
				TSingleton<StudentInfo>.Ins._Name = json["datas"]["nickname"].ToString();
			}

			// Only the first success navigates and requests books; re-login replies after a
			// reconnect just refresh StudentInfo.
			if (!_IsLogin)
			{
				PlayerPrefs.SetString("Tel", _Tel.text);
				TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
				EventSystemType.Broadcast(new EventLoginSuccess()
				{
					
				});
				SendMsg30000();
			}

			_IsLogin = true;
		}
		else
		{
			EventSystemType.Broadcast(new EventOnMessage()
			{
				_Content = json["resp_msg"].ToString(),
				_Level = 1
			});
		}
		
		// Re-enabled after every reply, success or failure, so the user can retry.
		_Login.interactable = true;
		Debug.Log("------------------------------------------");
	}
	
	void OnConnect(string desc)
	{
		_Login.interactable = TSubUnitySingleton<XWebsocket>.Ins.State;
	}
	
	void OnReconnect(string desc)
	{
		_Login.interactable = TSubUnitySingleton<XWebsocket>.Ins.State;
		// Resends only when a session existed and a phone is saved; the password is whatever the
		// field still holds.
		if (_IsLogin && PlayerPrefs.HasKey("Tel"))
		{
			string tel = PlayerPrefs.GetString("Tel");
			string pwd = _Pwd.text;
			SendMsg20000(tel,pwd);
		}
	}
	
	void OnDisconnect(string desc)
	{
		_Login.interactable = TSubUnitySingleton<XWebsocket>.Ins.State;
	}

	public void OnClickLogin()
	{
		// Empty fields broadcast a level-1 message and return without sending or disabling the
		// button.
		if (_Tel.text == null || _Tel.text == "")
		{
			EventSystemType.Broadcast(new EventOnMessage()
			{
				_Content = "手机号不能为空",
				_Level = 1
			});
			return;
		}
		
		if (_Pwd.text == null || _Pwd.text == "")
		{
			EventSystemType.Broadcast(new EventOnMessage()
			{
				_Content = "密码不能为空",
				_Level = 1
			});
			return;
		}
		
		SendMsg20000();
		// Stays disabled until a 20000 reply or a connection event resets it.
		_Login.interactable = false;
	}

	public void OnClickNewRegister()
	{
		TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
		TSubUnitySingleton<PageMgr>.Ins.Open("RegisterPage", PageOpenAndCloseType.Normal);
	}
	
	public void OnClickForget()
	{
		TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
		TSubUnitySingleton<PageMgr>.Ins.Open("ResetPasswordPage", PageOpenAndCloseType.Normal);
	}
	
	/// <summary>
	/// Same request as IndexPage.SendMsg30000; its reply updates the badge there.
	/// </summary>
	void SendMsg30000()
	{
		JsonData json = new JsonData();
		json["code"] = 30000;
		TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
	}
}
