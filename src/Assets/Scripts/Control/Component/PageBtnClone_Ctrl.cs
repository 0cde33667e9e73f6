/*
 * Page-number buttons that share one broadcast event so that a single button stays highlighted. A
 * click is ignored while HelloState reports a model loading; otherwise it sets IsLoadingModel and
 * broadcasts its page index. Every registered button then colors its background highlighted if the
 * index matches, and normal if not.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using DG.Tweening;

/// <summary>
/// 页码分离的事件处理
/// </summary>
public class EventOnActivePageBtn
{
    /// <summary>
    /// Zero-based page index of the button that was clicked.
    /// </summary>
    public int _Index;
}

/// <summary>
/// 页码
/// </summary>
public class PageBtnClone_Ctrl : HelloComponentCtrl
{
    private int _PageIndex;
    private Button _Btn;
    private ProceduralImage _BG;
    private Text _BtnText;

    /// <summary>
    /// 当文字为选中状态是的颜色
    /// </summary>
    private Color _Hightlight = new Color(96f / 255f, 212f / 255f, 202f / 255f);
    private Color _NormalColor = new Color(42f / 255f, 42f / 255f, 53f / 255f);

    public override void Init()
    {
        base.Init();
        _Btn = _View["/PageBtn"].GetComponent<Button>();
        _BG = _View["/PageBtn"].GetComponent<ProceduralImage>();
        _BtnText = _View["/PageBtn/Text"].GetComponent<Text>();

        _Btn.onClick.AddListener(OnClickBtn);
        
        // Registered in Init rather than Start, and removed in OnDestroy.
        HelloEventSystem.Register<EventOnActivePageBtn>(OnEventOnActivePageBtn);
    }
    
    public void Start()
    {

    }

    private void OnDestroy()
    {
        _Btn.onClick.RemoveListener(OnClickBtn);
        HelloEventSystem.UnRegister<EventOnActivePageBtn>(OnEventOnActivePageBtn);
    }

    /// <summary>
    /// 现实页码
    /// </summary>
    /// <param name="pageIndex"></param>
    public void SetInfo(int pageIndex)
    {
        _PageIndex = pageIndex;
        // Shown one-based, so index 0 displays 1.
        _BtnText.text = (_PageIndex + 1).ToString();
    }

    /// <summary>
    /// 跳转页面
    /// </summary>
    private void OnClickBtn()
    {
        // Setting the flag here blocks every button's clicks until IsLoadingModel is false again.
        if (!HelloTUnitySingleton<HelloState>.Ins.IsLoadingModel)
        {
            HelloTUnitySingleton<HelloState>.Ins.IsLoadingModel = true;
            HelloEventSystem.Broadcast<EventOnActivePageBtn>(new EventOnActivePageBtn() { _Index = _PageIndex });
        }
    }

    private void OnEventOnActivePageBtn(EventOnActivePageBtn e)
    {
        if (e._Index == _PageIndex)
        {
            _BG.color = _Hightlight;
        }
        else
        {
            _BG.color = _NormalColor;
        }
    }
}
