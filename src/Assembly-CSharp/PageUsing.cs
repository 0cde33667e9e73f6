/*
 * Shows or hides a notice page by toggling its CanvasGroup. It registers itself with HelloPage
 * under its GameObject name in Awake and closes through HelloPage when back is pressed.
 */
using UnityEngine;
using Hello;

/// <summary>
/// 使用须知
/// </summary>
public class PageUsing : HelloPageBase {
    public override void OnOpen() {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
    }

    public override void OnClose() {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }


    private void Awake() {
        Init();
        HelloPage.Load(this.gameObject.name, this);
    }

    /// <summary>
    /// 返回
    /// </summary>
    public void OnClickBack() {
        HelloPage.Ins.CloseSecondaryPage();
    }
}
