/*
 * Help overlay whose buttons close it; the "never" button first stores 0 under the key HelpNo
 * through ES3.
 */
using UnityEngine;
using Hello;

public class PageHelp : HelloPageBase
{
    void Awake()
    {
        Init();
        HelloPage.Load(gameObject.name, this);
    }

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

    /// <summary>
    /// Only logs, so a click on the mask does not close the page.
    /// </summary>
    public void OnClickMask()
    {
        Debug.Log("------------------------------");
    }

    public void OnClickBtnNever()
    {
        Debug.Log("------------------------------");
        ES3.Save<int>("HelpNo", 0);
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }
    public void OnClickBtnOK()
    {
        Debug.Log("------------------------------");
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
    }
}
