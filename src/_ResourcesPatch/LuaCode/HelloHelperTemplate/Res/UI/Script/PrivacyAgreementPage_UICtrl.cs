/*
 * Shows the privacy agreement as a secondary page. Init fetches the back button from the view, and
 * Start wires it to close the secondary page through the HelloPage singleton. The left-shift hooks
 * slide the page in from, or out to, x = -750 over _ShowTime.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 协议界面
/// </summary>
public class PrivacyAgreementPage_UICtrl : HelloPageCtrl
{

    private Button _Back;

    /// <summary>
    /// 初始化界面引用
    /// </summary>
    public override void Init()
	{
        base.Init();

        _Back = _View["/PrivacyAgreementPage/Back"].GetComponent<Button>();
    }

    /// <summary>
	/// 加载
	/// </summary>
	void Start()
	{
        //  点击退出按钮
        _Back.onClick.AddListener(OnClickBack);
    }

    void OnClickBack()
    {
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary();
    }

    /// <summary>
    /// 界面打开时在此处理逻辑
    /// </summary>
    public override void OnLeftShiftIn()
    {
        base.OnLeftShiftIn();

        _Self.anchoredPosition = new Vector2(-750f, 0);
        _Self.DOAnchorPosX(0, _ShowTime);
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// 界面关闭前的数据处理
    /// </summary>
    public override void OnLeftShiftOut()
    {
        base.OnLeftShiftOut();

        // The page snaps to x = 0 before tweening, so the slide-out always starts from the
        // on-screen position; the canvas group stays visible and interactive while it moves.
        _Self.anchoredPosition = new Vector2(0, 0);
        _Self.DOAnchorPosX(-750f, _ShowTime);
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
    }
}
