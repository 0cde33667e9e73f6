/*
 * Shows an image banner as a full page that appears and disappears by CanvasGroup state rather
 * than sliding. Init attaches and initialises an ImageBanner_Ctrl on the banner node, OnOpen makes
 * the page visible and calls its Load, and the close button closes the page through HelloPage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImagePage_UICtrl : HelloPageCtrl
{
    private Button _Close;
    private RectTransform _Banner;
    private ImageBanner_Ctrl _BannerCtl;

    public override void Init()
    {
        base.Init();
        _Close = _View["/ImagePage/Close"].GetComponent<Button>();
        _Banner = _View["/ImagePage/ImageBanner"] as RectTransform;

        _BannerCtl = _Banner.gameObject.AddComponent<ImageBanner_Ctrl>();
        _BannerCtl.Init();
    }

    void Start()
    {
        _Close.onClick.AddListener(OnClickClose);
    }

    void OnDestroy()
    {
        _Close.onClick.RemoveListener(OnClickClose);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        _CanvasGroup.alpha = 1f;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        // Load runs on every open, after the page is made visible.
        _BannerCtl.Load();
    }

    public override void OnClose()
    {
        base.OnClose();
        _CanvasGroup.alpha = 0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    private void OnClickClose()
    {
        HelloTUnitySingleton<HelloPage>.Ins.Close();
    }
}
