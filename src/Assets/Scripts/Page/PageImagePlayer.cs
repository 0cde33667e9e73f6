/*
 * Shows an image banner: OnOpen makes the page visible and calls _ImageBanner.Load, and a close
 * button found by path in _View closes the page.
 */
using UnityEngine;
using UnityEngine.UI;
using Hello;

public class PageImagePlayer : HelloPageBase
{
    public Button _BtnClose;
    public ImageBanner _ImageBanner;

    void Awake()
    {
        Init();
        HelloPage.Load(gameObject.name, this);

        // Replaces the inspector value of _BtnClose with the object at this path, so the path must
        // exist under _View.
        _BtnClose = _View["/PageImagePlayer/BtnClose"].GetComponent<Button>();
        _BtnClose.onClick.AddListener(OnClickClose);
    }
    void OnDestroy()
    {
        _BtnClose.onClick.RemoveListener(OnClickClose);
    }

    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        _ImageBanner.Load();
    }
    public override void OnClose()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    void OnClickClose()
    {
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }
}
