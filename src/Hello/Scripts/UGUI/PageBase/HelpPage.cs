/*
 * Top-level help menu that uses the same right-slide behaviour as its detail pages. Awake parks it
 * at x = 750 with input off. Shift-in tweens it to 0 and enables input when the tween finishes.
 * Shift-out blocks input and tweens it back out. Each button opens one detail page through PageMgr
 * by its name string with the RightShift open type. Return closes the menu with no animation type.
 */
using DG.Tweening;
using UnityEngine;

public class HelpPage : _BasePage
{
	public override void Awake()
	{
		base.Awake();
		base.Awake();

        _CanvasGroup.alpha = 1.0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        // The page starts off-screen to the right, so the first shift-in animates it into view.
        _RectTransform.anchoredPosition = new Vector2(750.0f, 0.0f);
    }

    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();

        // Unlike the detail pages, this menu has no scroll content to reset before sliding in.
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

    public void OnClickDownInstall()
    {
        // Each name string passed to PageMgr matches one detail page class.
        TSubUnitySingleton<PageMgr>.Ins.Open("DownloadInstallationHelp", PageOpenAndCloseType.RightShift);
    }

    public void OnClickSign()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("SignUpHelp", PageOpenAndCloseType.RightShift);
    }

    public void OnClickOperationHelp()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("OperationHelp", PageOpenAndCloseType.RightShift);
    }

    public void OnClickPurchasingHelp()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("PurchasingHelp", PageOpenAndCloseType.RightShift);
    }

    public void OnClickAutheSchoolHelp()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("AutheSchoolHelp", PageOpenAndCloseType.RightShift);
    }

    public void OnClickJoinClass()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("JoinClassHelp", PageOpenAndCloseType.RightShift);
    }

    public void OnClickClassTask()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("ClassTaskHelp", PageOpenAndCloseType.RightShift);
    }

    public void OnClickChangePass()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("ChangePassHelp", PageOpenAndCloseType.RightShift);
    }

    public void OnClickChangeTel()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("ChangeTelHelp", PageOpenAndCloseType.RightShift);
    }
}
