/*
 * Landing page shown after login, with a badge that marks new books and a newbie guide panel. Its
 * PlayerPrefs keys are suffixed with the saved "Tel" value, so each phone number on the device
 * keeps its own book count and guide choice. EventLoginSuccess opens the guide unless that account
 * dismissed it; the panel slides in only after its image downloads. The 30000 reply sets the
 * badge, and the book-list button clears it by saving the current count before opening BookPage or
 * ChapterPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HelloX;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class IndexPage : _BasePage
{
	public RectTransform NewbieGuideZone;
	public Image GuideImg;

	public GameObject Spot;

	/// <summary>
	/// Entry count from the latest successful 30000 reply; it stays 0 until a reply arrives.
	/// </summary>
	private int _CacheBookNum;
	
	public override void Awake()
	{
		base.Awake();
		_CanvasGroup.alpha = 0.0f;
		_CanvasGroup.interactable = false;
		_CanvasGroup.blocksRaycasts = false;
		TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(30000, OnMsg30000);
		NewbieGuideZone.gameObject.SetActive(false);
		EventSystemType.Register<EventLoginSuccess>(OnEventLoginSuccess);
	}

	void OnDestroy()
	{
		TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(30000, OnMsg30000);
		EventSystemType.UnRegister<EventLoginSuccess>(OnEventLoginSuccess);
	}

	void OnMsg30000(JsonData json)
	{
		Debug.Log("------------------------------------------ 30000");
		Debug.Log(json["resp_code"]);
		Debug.Log(json["resp_msg"]);
		
		if ((int) json["resp_code"] == 0)
		{
			_CacheBookNum = json["datas"].Count;
			Debug.Log("==========================:" + _CacheBookNum);
			// Stored count 3 with a reply of 5 shows the dot; a reply of 3 hides it. The default
			// of 0 means any non-empty list shows the dot for an account with nothing saved.
			if (_CacheBookNum > PlayerPrefs.GetInt("BookNum" + PlayerPrefs.GetString("Tel"), 0))
			{
				Spot.SetActive(true);
			}
			else
			{
				Spot.SetActive(false);
			}
		}
	}

	IEnumerator LoadIcon()
	{
		Uri uri = new Uri("https://assets.example/student/新手引导.png");
		using UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri);
		yield return uwr.SendWebRequest();

		if (uwr.isNetworkError || uwr.isHttpError)
		{
			Debug.Log(uwr.error);
		}
		else
		{
			Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
			GuideImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			// The slide-in runs only after a successful download, so on an error the panel is
			// active but stays where it was placed.
			OpenNewbieGuideZone();
		}
	}
	
	void OnEventLoginSuccess(EventLoginSuccess obj)
	{
		// 0 means not dismissed. OnClickNotTip stores 1 and OnClickKnow stores 0, so only the
		// former stops the guide at the next login.
		if (PlayerPrefs.GetInt("IsShowGuide" + PlayerPrefs.GetString("Tel"), 0) == 0)
		{
			NewbieGuideZone.gameObject.SetActive(true);
			StartCoroutine(LoadIcon());
		}
	}

	public override void OnOpen()
	{
		base.OnOpen();
		// Input is enabled only when the fade-in completes, and disabled on close only when the
		// fade-out completes.
		_CanvasGroup.DOFade(1.0f, _PageQuickSwitchTime).onComplete = () =>
		{
			_CanvasGroup.interactable = true;
			_CanvasGroup.blocksRaycasts = true;
		};
	}

	public override void OnClose()
	{
		base.OnClose();
		_CanvasGroup.DOFade(0.0f, _PageQuickSwitchTime).onComplete = () =>
		{
			_CanvasGroup.interactable = false;
			_CanvasGroup.blocksRaycasts = false;
		};
		// Closing this page also hides the model managed by ResMgr.
		TSubUnitySingleton<ResMgr>.Ins.HideModel();
	}
	
	public void OnClickBookList()
	{
		// The count is saved only when positive, so a click before any 30000 reply does not
		// overwrite the stored count with 0.
		if (_CacheBookNum > 0)
		{
			PlayerPrefs.SetInt("BookNum" + PlayerPrefs.GetString("Tel"), _CacheBookNum);
			Spot.SetActive(false);
		}

		// An empty _CurBookID requests the book list and opens BookPage; otherwise ChapterPage
		// opens directly with a left shift.
		if (TSingleton<StudentInfo>.Ins._CurBookID.Equals(""))
		{
			SendMsg30000();
			TSubUnitySingleton<PageMgr>.Ins.Open("BookPage", PageOpenAndCloseType.Normal);
		}
		else
		{
			TSubUnitySingleton<PageMgr>.Ins.Open("ChapterPage", PageOpenAndCloseType.LeftShift);
		}
	}
	
	public void OnClickBtnScan()
	{
		TSubUnitySingleton<PageMgr>.Ins.Open("ScanPage", PageOpenAndCloseType.Normal);
	}
	
	void SendMsg30000()
	{
		JsonData json = new JsonData();
		json["code"] = 30000;
		TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
	}
	
	void SendMsg30001()
	{
		JsonData json = new JsonData();
		json["code"] = 30001;
		json["data"] = new JsonData();
		json["data"].SetJsonType(JsonType.Object);
		json["data"]["id"] = TSingleton<StudentInfo>.Ins._CurBookID;
		TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
	}

	public void OnClickNotTip()
	{
		PlayerPrefs.SetInt("IsShowGuide" + PlayerPrefs.GetString("Tel"), 1);
		CloseNewbieGuideZone();
	}
	
	public void OnClickKnow()
	{
		PlayerPrefs.SetInt("IsShowGuide" + PlayerPrefs.GetString("Tel"), 0);
		CloseNewbieGuideZone();
	}

	void OpenNewbieGuideZone()
	{
		// Slides the panel to anchored y 300 over one second.
		NewbieGuideZone.DOAnchorPosY(300, 1.0f).SetEase(Ease.OutQuart);
	}
	
	void CloseNewbieGuideZone()
	{
		// Moves the panel Screen.height + 300 up, off screen, then deactivates it, so
		// OnEventLoginSuccess must reactivate it before the next slide-in.
		NewbieGuideZone.DOAnchorPosY(Screen.height + 300, 1.0f).SetEase(Ease.OutQuart).onComplete = () =>
		{
			NewbieGuideZone.gameObject.SetActive(false);
		};
	}
}
