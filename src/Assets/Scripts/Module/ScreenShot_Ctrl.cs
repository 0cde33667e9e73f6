/*
 * When recording stops, captures the screen into a full-screen Image and animates that snapshot
 * shrinking toward a corner and fading out. Play resets the transform, kills earlier tweens and
 * starts the capture coroutine, which builds the sprite and the tween sequence.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShot_Ctrl : HelloComponentCtrl
{
	Image _Image;

	Sequence seq;
	public override void Init()
	{
		base.Init();
		_Self.sizeDelta = new Vector2(Screen.width, Screen.height);
		_Self.localPosition = new Vector3(0, 0, 0);
		_Self.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		_Self.localScale = new Vector3(1, 1, 1);
		_Image = _Self.GetComponent<Image>();
		_Image.enabled = false;
		_Image.color = new Color(1, 1, 1, 0);
	}

	void Start()
	{
		HelloEventSystem.Register<EventStopRecord>(OnEventStopRecord);
	}

	void OnDestroy()
	{
		HelloEventSystem.UnRegister<EventStopRecord>(OnEventStopRecord);
	}

	public void Play()
	{
		_Self.localPosition = new Vector3(0, 0, 0);
		_Self.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		_Self.localScale = new Vector3(1f, 1f, 1f);
		_Image.enabled = true;
		// The earlier sequence is killed so its onComplete cannot hide the image during the new
		// capture.
		if (seq != null)
		{
			seq.Kill();
		}
		_Self.DOKill();
		_Image.DOKill();
		StartCoroutine(CaptureScreen());
	}

	public IEnumerator CaptureScreen()
	{
		// The coroutine waits for the end of the frame so ReadPixels reads the fully rendered
		// frame.
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		// The previous sprite and its texture are destroyed, so repeated captures do not keep old
		// textures alive.
		if (_Image.sprite != null)
		{
			Destroy(_Image.sprite.texture);
			Destroy(_Image.sprite);
		}
		_Image.sprite = Sprite.Create(tex, new Rect(0, 0, Screen.width, Screen.height), new Vector2(0.5f, 0.5f));
		_Image.color = new Color(1, 1, 1, 1);
		seq = DOTween.Sequence();
		// Move and scale run together for 1 s, the image then holds for 1 s and fades over 1 s,
		// and it is disabled at the end, about 3 s in total.
		seq.Append(_Self.DOLocalMove(new Vector3(660f, 1000f, 0), 1f));
		seq.Insert(0, _Self.DOScale(new Vector3(0.1f, 0.1f), 1f));
		seq.AppendInterval(1f);
		seq.Append(_Image.DOFade(0, 1f));

		seq.onComplete = () => {
			_Image.enabled = false;
		};
	}

	void OnEventStopRecord(EventStopRecord e)
	{
		Play();
	}
}
