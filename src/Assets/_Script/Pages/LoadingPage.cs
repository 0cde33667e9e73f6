/*
 * Drives two independent loading spinners, slot 0 and slot 1, through events broadcast elsewhere.
 * Showing a slot sets a flag that Update reads to spin it, tints it and fades it to 0.7 alpha.
 * Hiding clears the flag and fades it to 0. Pos values other than 0 and 1 are ignored.
 */
using DG.Tweening;
using HelloX;
using UnityEngine;
using UnityEngine.UI;

class EventHideLoading
{
	public int _Pos;
}

public class LoadingPage : _BasePage
{
	public Image _Loading;
	public Image _Loading2;
	
	public RectTransform _LoadingSelf;
	public RectTransform _LoadingSelf2;

	private bool _Loop = false;
	private bool _Loop2 = false;

	void OnEventShowLoading(EventShowLoading e)
	{
		ShowLoading(e._C, e._Pos);
	}
	
	void OnEventHideLoading(EventHideLoading e)
	{
		HideLoading(e._Pos);
	}

	public override void Awake()
	{
		base.Awake();
		EventSystemType.Register<EventShowLoading>(OnEventShowLoading);
		EventSystemType.Register<EventHideLoading>(OnEventHideLoading);
	}

	private void OnDestroy()
	{
		EventSystemType.UnRegister<EventShowLoading>(OnEventShowLoading);
		EventSystemType.UnRegister<EventHideLoading>(OnEventHideLoading);
	}

	// Update is called once per frame
	void Update()
	{
		if (_Loop)
		{
			Vector3 angles = _LoadingSelf.rotation.eulerAngles;
			// Rotates 360 degrees per second clockwise, whatever the frame rate; at 60 fps that is
			// 6 degrees per frame.
			angles.z -= 360 * Time.deltaTime;
			_LoadingSelf.rotation = Quaternion.Euler(angles);
		}

		if (_Loop2)
		{
			Vector3 angles2 = _LoadingSelf2.rotation.eulerAngles;
			angles2.z -= 360 * Time.deltaTime;
			_LoadingSelf2.rotation = Quaternion.Euler(angles2);
		}
	}

	public void ShowLoading(ColorE Color = ColorE.White, int Pos = 0)
	{
		if (Pos == 0)
		{
			_Loop = true;
			if (Color == ColorE.White)
			{
				// The three-argument Color has alpha 1, so the spinner turns opaque at once and
				// then fades down to 0.7. A ColorE other than White or Gray keeps the previous
				// tint and alpha.
				_Loading.color = new UnityEngine.Color(255 / 255f, 255 / 255f, 255 / 255f);
			}
			else if (Color == ColorE.Gray)
			{
				_Loading.color = new UnityEngine.Color(0.5921f, 0.5921f, 0.5921f);
			}

			// Killing running tweens first stops a pending hide fade from competing with this
			// fade-in.
			_Loading.DOKill();
			_Loading.DOFade(0.7f, 1.0f);
		}
		else if (Pos == 1)
		{
			_Loop2 = true;
			if (Color == ColorE.White)
			{
				_Loading2.color = new UnityEngine.Color(255 / 255f, 255 / 255f, 255 / 255f);
			}
			else if (Color == ColorE.Gray)
			{
				_Loading2.color = new UnityEngine.Color(0.5921f, 0.5921f, 0.5921f);
			}

			_Loading2.DOKill();
			_Loading2.DOFade(0.7f, 1.0f);
		}
	}

	public void HideLoading(int Pos = 0)
	{
		if (Pos == 0)
		{
			// Rotation stops at once, while the fade-out still takes a full second.
			_Loop = false;
			_Loading.DOKill();
			_Loading.DOFade(0.0f, 1.0f);
		}
		else if (Pos == 1)
		{
			_Loop2 = false;
			_Loading2.DOKill();
			_Loading2.DOFade(0.0f, 1.0f);
		}
	}
}
