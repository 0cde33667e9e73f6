/*
 * Privacy agreement page that slides in from the right and back out, 750 units along x, and
 * returns through PageMgr.
 */
using DG.Tweening;
using HelloX;

public class PrivacyAgreementPage : _BasePage
{
    #region -- 事件响应 --
    #endregion

    #region -- 逻辑方法 --
    #endregion

    #region -- 初始化 --
    public override void Awake()
    {
        base.Awake();
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.anchoredPosition = new UnityEngine.Vector2(750, 0);
    }

    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();

        // Input is enabled only after the slide finishes, so the page cannot be tapped while
        // moving. Shifting out disables input at once.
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
    #endregion

    #region -- 界面逻辑 --
    public void OnClickReturn()
    {
        PageMgr.Ins.Close(PageOpenAndCloseType.None);
    }
    #endregion
}
