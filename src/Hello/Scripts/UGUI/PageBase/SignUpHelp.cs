/*
 * Slide-in help page. Awake hides it 750 units to the right with input off. OnRightShiftIn resets
 * the scroll content to its top and animates the page to x = 0. OnRightShiftOut disables input and
 * animates it back. Return asks PageMgr to close it.
 */
using DG.Tweening;
using UnityEngine;
public class SignUpHelp : _BasePage
{
    public RectTransform _Content;

    public override void Awake()
    {
        base.Awake();
        base.Awake();

        _CanvasGroup.alpha = 1.0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.anchoredPosition = new Vector2(750.0f, 0.0f);
    }

    public override void OnRightShiftIn()
    {
        _Content.localPosition = new Vector2(0.0f, 0.0f);
        base.OnRightShiftIn();

        // The completion callback is what makes the page clickable again.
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
