/*
 * Shows the usage agreement as a page that slides in from x=750 to 0 and back out, enabling input
 * only after the slide-in completes and disabling it before sliding out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using HelloX;

public class UseAgreementPage : _BasePage
{
    public override void Awake()
    {
        base.Awake();
        // Kept opaque; placing it off-screen is what hides it.
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.anchoredPosition = new Vector2(750, 0);
    }


    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();
        _RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
    }
    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.DOAnchorPosX(750, _PageSwitchTime);
    }

    public void OnClickReturn()
    {
        // Closes the current page through the page manager.
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
    }
}
