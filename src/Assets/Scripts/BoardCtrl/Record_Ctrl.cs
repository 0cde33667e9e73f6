/*
 * Drives a draggable recording bar: Show fades it in and starts recording, Hide fades it out and
 * stops it, and the toggle button switches recording on and off while the bar stays open. _Open
 * tracks whether the bar is shown and _On whether recording runs, and each public method returns
 * early when its state already holds. TurnOn and TurnOff animate the play/stop button and the bar
 * width, start or stop the camera recording, and start or cancel a one-second timer that updates
 * an elapsed-time label. Init must run before Start, which wires the buttons it looks up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Record_Ctrl : HelloComponentCtrl
{
	RectTransform _RecordBarSelf;
	CanvasGroup _RecordBar;
	Button _ToggleBtn;
	RectTransform _PlayAndStop;
	public UniformModifier _PlayAndStopUM;
	GameObject _OnObj;
	GameObject _OffObj;
	Button _CloseBtn;
	Text _ShowTime;

	bool _Open;
	bool _On;

	int _Min;
	int _Sec;

	public override void Init()
	{
		base.Init();
		_RecordBarSelf = _View["/RecordBar"] as RectTransform;
		var hdc = _RecordBarSelf.gameObject.AddComponent<HelloDragComponentCtrl>();
		hdc.Init();
		hdc.SetHandler("/RecordBar");

		_RecordBar = _View["/RecordBar"].GetComponent<CanvasGroup>();
		// The bar starts invisible and ignores clicks and raycasts until Show fades it in.
		_RecordBar.alpha = 0;
		_RecordBar.interactable = false;
		_RecordBar.blocksRaycasts = false;

		_ToggleBtn = _View["/RecordBar/BtnToggle"].GetComponent<Button>();
		_PlayAndStop = _View["/RecordBar/BtnToggle/PlayAndStop"] as RectTransform;
		_PlayAndStopUM = _View["/RecordBar/BtnToggle/PlayAndStop"].GetComponent<UniformModifier>();

		_OnObj = _View["/RecordBar/On"].gameObject;
		_OffObj = _View["/RecordBar/Off"].gameObject;
		_CloseBtn = _View["/RecordBar/Off/BtnClose"].GetComponent<Button>();
		_ShowTime = _View["/RecordBar/On/Text"].GetComponent<Text>();

		_Open = false;
		_On = false;
	}

	void Start()
	{
		_ToggleBtn.onClick.AddListener(OnToggle);
		_CloseBtn.onClick.AddListener(OnClickClose);
	}

	void OnDestroy()
	{
		_ToggleBtn.onClick.RemoveListener(OnToggle);
		_CloseBtn.onClick.RemoveListener(OnClickClose);
	}

	public void Show()
	{
		if (_Open)
		{
			return;
		}
		_Open = true;
		// Clicks are accepted only once the 0.6 s fade-in completes.
		_RecordBar.DOFade(1f, 0.6f).onComplete = () => {
			_RecordBar.interactable = true;
			_RecordBar.blocksRaycasts = true;
		};
		TurnOn();
	}

	public void Hide()
	{
		if (!_Open)
		{
			return;
		}
		_Open = false;
		_RecordBar.interactable = false;
		_RecordBar.blocksRaycasts = false;
		// Killing the fade-in here stops its onComplete from turning interaction back on after the
		// bar is hidden.
		_RecordBar.DOKill();
		_RecordBar.DOFade(0, 0.6f);
		TurnOff();
		HelloEventSystem.Broadcast(new EventRecordClose());
	}

	void OnToggle()
	{
		if (_On)
		{
			TurnOff();
		}
		else
		{
			TurnOn();
		}
	}

	public void TurnOn()
	{
		if (_On)
		{
			return;
		}
		_On = true;
		// The radius changes by 50 per second of frame time, not by tween progress, so over 0.6 s
		// it drops by about 30 (for example 35 to 5), and it is clamped at 5.
		_PlayAndStop.DOSizeDelta(new Vector2(24, 24), 0.6f).onUpdate = () => {
			_PlayAndStopUM.Radius -= Time.deltaTime * 50;
			if(_PlayAndStopUM.Radius < 5)
			{
				_PlayAndStopUM.Radius = 5;
			}
		};
		_OnObj.SetActive(true);
		_OffObj.SetActive(false);
		// This stops a running TurnOff width tween, so its onComplete cannot swap the On and Off
		// objects back.
		_RecordBarSelf.DOKill();
		_RecordBarSelf.DOSizeDelta(new Vector2(180, 80), 0.6f);
		_Min = 0;
		_Sec = 0;
		_ShowTime.text = "00:00";
		// The timer is invoked by method name, first after 1 s and then every second.
		InvokeRepeating("EverySecond", 1, 1);
		HelloTUnitySingleton<HelloCamera>.Ins.StartRecord();
	}

	public void TurnOff()
	{
		if (!_On)
		{
			return;
		}
		_On = false;
		_PlayAndStop.DOSizeDelta(new Vector2(60, 60), 0.6f).onUpdate = () => {
			_PlayAndStopUM.Radius += Time.deltaTime * 50;
			if(_PlayAndStopUM.Radius > 35)
			{
				_PlayAndStopUM.Radius = 35;
			}
		};
		// The On and Off views swap only after the widening tween completes.
		_RecordBarSelf.DOSizeDelta(new Vector2(222, 80), 0.6f).onComplete = () => {
			_OnObj.SetActive(false);
			_OffObj.SetActive(true);
		};
		// This cancels every Invoke on this component, which stops the elapsed-time timer.
		CancelInvoke();
		HelloTUnitySingleton<HelloCamera>.Ins.StopRecord();
		HelloEventSystem.Broadcast(new EventStopRecord());
	}

	public void EverySecond()
	{
		++_Sec;
		// Example: at 00:59 the next tick gives 01:00.
		if (_Sec >= 60)
		{
			_Sec = 0;
			_Min++;
		}
		// Under 100 minutes the label shows two-digit minutes, such as 05:07. From 100 to 998 it
		// shows three. When minutes reach 999 the timer stops, and the label keeps "998:59".
		if (_Min < 100)
		{
			_ShowTime.text = string.Format("{0:D2}:{1:D2}", _Min, _Sec);
		}
		else if (_Min < 999)
		{
			_ShowTime.text = string.Format("{0:D3}:{1:D2}", _Min, _Sec);
		}
		else
		{
			CancelInvoke();
		}
	}

	void OnClickClose()
	{
		Hide();
	}
}
