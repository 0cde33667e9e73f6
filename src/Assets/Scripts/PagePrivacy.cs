/*
 * A plain secondary page shown and hidden through its CanvasGroup; its back button closes it with
 * PageOpenAndCloseType.None.
 */
using DG.Tweening;
using Hello;
using UnityEngine;
using UnityEngine.UI;

public class PagePrivacy : HelloPageBase
{
    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
    }

    public override void OnClose()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    private void Awake()
    {
        Init();

        HelloPage.Load(gameObject.name, this); // 设置成功返回页
    }

    public void OnClickBack()
    {
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }
}
