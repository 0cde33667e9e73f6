/*
 * Help page with separate iOS and Android lists that slides in from the right. Awake parks it at x
 * = 750 with input off. Shift-in resets both lists' scroll positions and tweens the page to 0,
 * enabling input once it arrives. Shift-out disables input and slides the page back out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class DownloadInstallationHelp : _BasePage
{
    public GameObject iOSHelpList;
    public GameObject AndroidHelpList;

    public RectTransform _iOSContent;
    public RectTransform _AndroidContent;

	public override void Awake()
	{
		base.Awake();
		base.Awake();

        _CanvasGroup.alpha = 1.0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.anchoredPosition = new Vector2(750.0f, 0.0f);

        // Awake always shows the Android list and hides the iOS one. This class never switches
        // them.
        iOSHelpList.SetActive(false);
        AndroidHelpList.SetActive(true);
    }

    public override void OnRightShiftIn()
    {
        // Both content panels are reset, so whichever list is visible opens scrolled to the top.
        _iOSContent.localPosition = new Vector2(0.0f, 0.0f);
        _AndroidContent.localPosition = new Vector2(0.0f, 0.0f);
        base.OnRightShiftIn();

        // Clicks are allowed only after the slide ends.
        _RectTransform.DOAnchorPosX(0.0f, _PageSwitchTime, false).onComplete = (() =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        });
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();

        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        _RectTransform.DOAnchorPosX(750.0f, _PageSwitchTime, false);
    }

    public void OnClickReturn()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
    }
}
