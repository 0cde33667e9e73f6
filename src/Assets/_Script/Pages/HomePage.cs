/*
 * Shows the signed-in student's profile on the home page and routes its buttons to other pages.
 * Awake hides the page and subscribes four websocket reply handlers, and OnDestroy removes the
 * same four; each handler acts only when resp_code is 0. The 20000 reply picks between an
 * unverified layout (the "1" zones) and a verified layout (the "2" zones) by whether datas has a
 * school, while 20010 always shows the verified layout. The 20001 and 20002 replies update the
 * phone and avatar and also write them into the shared StudentInfo singleton. Avatars download in
 * coroutines into one of two Image slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using HelloX;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HomePage : _BasePage
{
	public Image HeadImg;
	public Text Name;
	public Image Sex;
	public Text SchoolAndMajor;
	public Text TelNode;
	public Text NoNode;

	/// <summary>
	/// The handlers always switch all four zones together, so either both "1" zones or both "2"
	/// zones are active, never a mix.
	/// </summary>
	public GameObject InfoZone1;
	public GameObject InfoZone2;
	public GameObject FuncZone1;
	public GameObject FuncZone2;
	/// <summary>
	/// HeadImage2 and Tel2 are the avatar and phone slots filled on the unverified path; HeadImg,
	/// Name, SchoolAndMajor, TelNode and NoNode are filled on the verified path.
	/// </summary>
	public Image HeadImage2;
	public Text Tel2;
	/// <summary>
	/// Starts transparent and ignoring raycasts, so the page stays invisible until OnOpen fades it
	/// in. Listeners are added here rather than in OnOpen, so replies update the page even while it
	/// is hidden.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		_CanvasGroup.alpha = 0.0f;
		_CanvasGroup.interactable = false;
		_CanvasGroup.blocksRaycasts = false;

		TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(20000, OnMsg20000);
		TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(20002, OnMsg20002);
		TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(20010, OnMsg20010);
		TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(20001, OnMsg20001);
	}

	/// <summary>
	/// Reply to a phone change. On success, username goes to StudentInfo._Tel, to TelNode behind a
	/// label prefix and to Tel2 bare. Any non-zero code is only logged.
	/// </summary>
	private void OnMsg20001(JsonData json)
	{
		Debug.Log("------------------------------------------ 20001");
		Debug.Log(json["resp_code"]);
		Debug.Log(json["resp_msg"]);

		if ((int) json["resp_code"] == 0)
		{
			//读取数据
			if (json["datas"]["username"] != null)
			{
				TSingleton<StudentInfo>.Ins._Tel = json["datas"]["username"].ToString();
				TelNode.text = "手机：" + json["datas"]["username"];
				Tel2.text = json["datas"]["username"].ToString();
			}
		}
		else
		{
			Debug.Log("修改手机号失败");
		}
	}

	/// <summary>
	/// Switches straight to the verified layout on success without checking for a school. It then
	/// fills the same fields as the verified branch of OnMsg20000.
	/// </summary>
	private void OnMsg20010(JsonData json)
	{
		Debug.Log("------------------------------------------ 20010");
		Debug.Log(json["resp_code"]);
		Debug.Log(json["resp_msg"]);
		
		if ((int)json["resp_code"] == 0)
		{
			InfoZone1.SetActive(false);
			InfoZone2.SetActive(true);
			FuncZone1.SetActive(false);
			FuncZone2.SetActive(true);
			
			//读取数据
			if (json["datas"]["headImgUrl"] != null)
			{
				StartCoroutine(LoadHeadImg(json["datas"]["headImgUrl"].ToString()));
			}
			
			if (json["datas"]["nickname"] != null)
			{
				Name.text = json["datas"]["nickname"].ToString();
			}
			
			if (json["datas"]["professional"] != null)
			{
				// With a professional present, the two values are joined by two spaces: school "A"
				// and professional "B" give "A  B". Without one, the school is shown alone.
				SchoolAndMajor.text = json["datas"]["school"].ToString() +"  "+ json["datas"]["professional"].ToString();
			}
			else
			{
				SchoolAndMajor.text = json["datas"]["school"].ToString();
			}
			if (json["datas"]["username"] != null)
			{
				TelNode.text = "手机：" + json["datas"]["username"];
			}
			if (json["datas"]["workerId"] != null)
			{
				NoNode.text = "学号：" + json["datas"]["workerId"];
			}
		}
	}

	/// <summary>
	/// Reply to an avatar change. The URL is stored in StudentInfo._Head and loaded into both image
	/// slots, so whichever layout is active shows the new avatar.
	/// </summary>
	private void OnMsg20002(JsonData json)
	{
		Debug.Log("------------------------------------------ 20002");
		Debug.Log(json["resp_code"]);
		Debug.Log(json["resp_msg"]);
		
		if ((int)json["resp_code"] == 0)
		{
			if (json["datas"]["headImgUrl"] != null)
			{
				TSingleton<StudentInfo>.Ins._Head = json["datas"]["headImgUrl"].ToString();
				StartCoroutine(LoadHeadImg(json["datas"]["headImgUrl"].ToString()));
				StartCoroutine(LoadHead2Img(json["datas"]["headImgUrl"].ToString()));
			}
		}
	}

	/// <summary>
	/// Login reply; LoginPage subscribes to the same code. Here it only decides the layout: a null
	/// school means unverified.
	/// </summary>
	private void OnMsg20000(JsonData json)
	{
		Debug.Log("------------------------------------------ 20000");
		Debug.Log(json["resp_code"]);
		Debug.Log(json["resp_msg"]);

		if ((int) json["resp_code"] == 0)
		{
			if (json["datas"]["school"] == null)
			{
				//未认证
				Debug.Log("未认证或者认证失败");
				
				InfoZone1.SetActive(true);
				InfoZone2.SetActive(false);
				FuncZone1.SetActive(true);
				FuncZone2.SetActive(false);

				// On the unverified path only the bare phone and the second avatar slot are
				// filled; name, school and number labels keep their previous text.
				Tel2.text = json["datas"]["username"].ToString();
				
				if (json["datas"]["headImgUrl"] != null)
				{
					StartCoroutine(LoadHead2Img(json["datas"]["headImgUrl"].ToString()));
				}
			}
			else
			{
				Debug.Log("认证成功");
				//已认证
				InfoZone1.SetActive(false);
				InfoZone2.SetActive(true);
				FuncZone1.SetActive(false);
				FuncZone2.SetActive(true);
				
				//读取数据
				if (json["datas"]["headImgUrl"] != null)
				{
					StartCoroutine(LoadHeadImg(json["datas"]["headImgUrl"].ToString()));
				}
				
				if (json["datas"]["nickname"] != null)
				{
					Name.text = json["datas"]["nickname"].ToString();
				}
				
				if (json["datas"]["professional"] != null)
				{
					SchoolAndMajor.text = json["datas"]["school"] +"  "+ json["datas"]["professional"];
				}
				else
				{
					SchoolAndMajor.text = json["datas"]["school"].ToString();
				}
				if (json["datas"]["username"] != null)
				{
					TelNode.text = "手机：" + json["datas"]["username"];
				}
				if (json["datas"]["workerId"] != null)
				{
					NoNode.text = "学号：" + json["datas"]["workerId"];
				}
			}
		}
	}
	
	/// <summary>
	/// The URL first passes through AuthenticationA.CalculateAuthA with 24 before it is requested.
	/// On a network or HTTP error, the error is logged and the current sprite is kept. On success,
	/// the sprite covers the whole texture with a centred pivot.
	/// </summary>
	IEnumerator LoadHeadImg(string headImgUrl)
	{
		Uri uri = new Uri(TSingleton<AuthenticationA>.Ins.CalculateAuthA(headImgUrl,24));
		using UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri);
		yield return uwr.SendWebRequest();

		if (uwr.isNetworkError || uwr.isHttpError)
		{
			Debug.Log(uwr.error);
		}
		else
		{
			Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
			HeadImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
	}
	
	/// <summary>
	/// Same download as LoadHeadImg, but the result goes to HeadImage2.
	/// </summary>
	IEnumerator LoadHead2Img(string headImgUrl)
	{
		Uri uri = new Uri(TSingleton<AuthenticationA>.Ins.CalculateAuthA(headImgUrl,24));
		using UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri);
		yield return uwr.SendWebRequest();

		if (uwr.isNetworkError || uwr.isHttpError)
		{
			Debug.Log(uwr.error);
		}
		else
		{
			Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
			HeadImage2.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
	}

	/// <summary>
	/// Interaction is enabled at once while the fade is still running; IndexPage instead waits for
	/// the fade to complete.
	/// </summary>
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
		_CanvasGroup.DOFade(0.0f, _PageQuickSwitchTime);
		_CanvasGroup.interactable = false;
		_CanvasGroup.blocksRaycasts = false;
	}

	public void OnClickChangePassword()
	{
		TSubUnitySingleton<PageMgr>.Ins.Open("ChangePaswordPage", PageOpenAndCloseType.RightShift);
	}
	
	public void OnClickChangeTel()
	{
		TSubUnitySingleton<PageMgr>.Ins.Open("ChangeTelPage", PageOpenAndCloseType.RightShift);
	}

	public void OnClickClass()
	{
		// The 50000 request goes out before ClassPage opens; its reply is not handled in this
		// class.
		SendMsg50000();
		TSubUnitySingleton<PageMgr>.Ins.Open("ClassPage", PageOpenAndCloseType.RightShift);
	}

	public void OnClickHelp()
	{
		TSubUnitySingleton<PageMgr>.Ins.Open("HelpPage", PageOpenAndCloseType.RightShift);
	}

	public void OnDeclare()
	{
		
	}

	public void OnClickAbout()
	{
		
	}
	
	public void OnClickUploadHead()
	{
		TSubUnitySingleton<NativeMgr>.Ins.OpenGallery();
	}
	
	public void OnClickAuthent()
	{
		TSubUnitySingleton<PageMgr>.Ins.Open("AuthenticationPage", PageOpenAndCloseType.Normal);
	}
	
	/// <summary>
	/// Must remove exactly the code/handler pairs added in Awake, so the websocket singleton keeps
	/// no delegates into a destroyed page.
	/// </summary>
	private void OnDestroy()
	{
		TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(20000, OnMsg20000);
		TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(20002, OnMsg20002);
		TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(20010, OnMsg20010);
		TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(20001, OnMsg20001);
	}
	
	/// <summary>
	/// The message carries only a code field and no data object.
	/// </summary>
	void SendMsg50000()
	{
		JsonData json = new JsonData();
		json["code"] = 50000;
		TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
	}
}
