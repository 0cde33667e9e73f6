/*
 * Shows the QR scanning page with a fade. The ScanQRcode component is started when the page opens
 * and its OnClose is called when the page closes, so scanning is tied to the page being shown.
 */
using DG.Tweening;
using UnityEngine;

public class ScanPage : _BasePage
{
    public GameObject ScanQRCode;//二维码扫描

    public override void Awake()
    {
        base.Awake();

        // The page starts hidden and unclickable until OnOpen.
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    public override void OnOpen()
    {
        base.OnOpen();
        _CanvasGroup.DOFade(1, _PageSwitchTime);

        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        ScanQRCode.GetComponent<ScanQRcode>().Init();
    }

    public override void OnClose()
    {
        base.OnClose();
        _CanvasGroup.DOFade(0, _PageSwitchTime);

        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        ScanQRCode.GetComponent<ScanQRcode>().OnClose();
    }

    public void OnBntClose()
    {
        // Closes the current page through the page manager.
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
    }
}
