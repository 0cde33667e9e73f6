/*
 * One row in a chapter list for a knowledge model. It asks ResMgr for the model's local status and
 * lays out the row from the result. Only one of delete, download or update is usable at a time.
 * Download and update share one progress bar and one set of callbacks. When a download ends, the
 * row restores its button and checks the status again.
 */
using HelloX;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
[RequireComponent(typeof(LayoutElement))]
public class ChapterSubItem : MonoBehaviour
{
    public Image _BG;
    public Image _Process;
    public Text _KnowledgeName;
    public RectTransform _BtnOptGroup;
    bool _BtnOptState;

    public Text _UnKnow;
    public Button _BtnDel;
    public Button _BtnDownload;
    public Button _BtnUpdate;

    public Text _TxtDownload;
    public Image _IconDownload;
    public Image _IconDownloadPause;
    bool _BtnDownloadState;

    public Text _TxtUpdate;
    public Image _IconUpdate;
    public Image _IconUpdatePause;
    bool _BtnUpdateState;

    Knowledge _Knowledge;

    int _State = -1;//-1 未知 0已下载 1未下载  2需更新
    /// <summary>
    /// _State is set to -1 before the check starts, so every button handler returns early until the
    /// callback delivers a real status.
    /// </summary>
    public void SetInfo(Knowledge knowledge)
    {
        _Knowledge = knowledge;
        _KnowledgeName.text = knowledge._Name;
        _State = -1;
        CheckRes();
    }
    void CheckRes()
    {
        // The result arrives in a callback. Codes other than 0, 1 and 2 are handled like -1: the
        // unknown label shows, delete is disabled and the background is greyed.
        TSubUnitySingleton<ResMgr>.Ins.CheckModelVersion(_Knowledge._Model, (ret) =>
        {
            _State = ret;
            switch (ret)
            {
                case -1:
                    _UnKnow.gameObject.SetActive(true);
                    _BtnDel.interactable = false;
                    _BtnDownload.gameObject.SetActive(false);
                    _BtnUpdate.gameObject.SetActive(false);
                    SetEnable(false);
                    break;
                case 0:
                    _UnKnow.gameObject.SetActive(false);
                    _BtnDel.interactable = true;
                    _BtnDownload.gameObject.SetActive(false);
                    _BtnUpdate.gameObject.SetActive(false);
                    SetEnable(true);
                    break;
                case 1:
                    _UnKnow.gameObject.SetActive(false);
                    _BtnDel.interactable = false;
                    _BtnDownload.gameObject.SetActive(true);
                    _BtnUpdate.gameObject.SetActive(false);
                    SetEnable(true);
                    break;
                case 2:
                    _UnKnow.gameObject.SetActive(false);
                    _BtnDel.interactable = true;
                    _BtnDownload.gameObject.SetActive(false);
                    _BtnUpdate.gameObject.SetActive(true);
                    SetEnable(true);
                    break;
                default:
                    _UnKnow.gameObject.SetActive(true);
                    _BtnDel.interactable = false;
                    _BtnDownload.gameObject.SetActive(false);
                    _BtnUpdate.gameObject.SetActive(false);
                    SetEnable(false);
                    break;
            }
        });
    }
    /// <summary>
    /// Slides the option group between x = 0 and x = -100 over 0.3 seconds, flipping the flag each
    /// time.
    /// </summary>
    public void OnClickBtnOpt()
    {
        if (_BtnOptState)
        {
            _BtnOptGroup.DOAnchorPosX(0, 0.3f);
        }
        else
        {
            _BtnOptGroup.DOAnchorPosX(-100, 0.3f);
        }
        _BtnOptState = !_BtnOptState;
    }
    public void OnClickBtnDownload()
    {
        if (_State != 1)
        {
            return;
        }
        // The first click starts the download and turns the button into a cancel button; the next
        // click cancels it and fades the bar out.
        _BtnDownloadState = !_BtnDownloadState;
        Debug.Log("_BtnDownload==============="+_BtnDownloadState);
        if (_BtnDownloadState)
        {
            _IconDownload.gameObject.SetActive(false);
            _IconDownloadPause.gameObject.SetActive(true);
            _TxtDownload.text = "取消";

            TSubUnitySingleton<ResMgr>.Ins.DownloadModel(_Knowledge._Name, _Knowledge._Model, OnDownloadBegin, OnDownloadUpdate, OnDownloadEnd);
        }
        else
        {
            _IconDownload.gameObject.SetActive(true);
            _IconDownloadPause.gameObject.SetActive(false);
            _TxtDownload.text = "下载";

            _Process.DOFade(0, 1.6f);
            TSubUnitySingleton<ResMgr>.Ins.CancelDownLoadModel(_Knowledge._Name);
        }
    }
    public void OnClickBtnUpdate()
    {
        if (_State != 2)
        {
            return;
        }
        _BtnUpdateState = !_BtnUpdateState;
        if (_BtnUpdateState)
        {
            _IconUpdate.gameObject.SetActive(false);
            _IconUpdatePause.gameObject.SetActive(true);
            _TxtUpdate.text = "取消";

            TSubUnitySingleton<ResMgr>.Ins.DownloadModel(_Knowledge._Name, _Knowledge._Model, OnDownloadBegin, OnDownloadUpdate, OnDownloadEnd);
        }
        else
        {
            _IconUpdate.gameObject.SetActive(true);
            _IconUpdatePause.gameObject.SetActive(false);
            _TxtUpdate.text = "更新";

            _Process.DOFade(0, 1.6f);
            TSubUnitySingleton<ResMgr>.Ins.CancelDownLoadModel(_Knowledge._Name);
        }
    }
    public void OnClickBtnDelete()
    {
        // Delete is allowed only when a local copy exists (states 0 and 2).
        if (_State != 0 && _State != 2)
        {
            return;
        }
        // Calling OnClickBtnOpt here toggles the option group, so the group slides closed if it
        // was open.
        OnClickBtnOpt();
        TSubUnitySingleton<ResMgr>.Ins.RemoveModel(_Knowledge._Model);
        CheckRes();
        _BtnDownloadState = false;
    }
    void OnDownloadBegin(System.Object obj)
    {
        _Process.fillAmount = 0;
        // Stops any fade-out left from a cancelled or finished download, so the bar fades in to
        // 0.66 alpha.
        _Process.DOKill();
        _Process.DOFade(0.66f, 0.3f);
    }
    void OnDownloadUpdate(System.Object obj)
    {
        Debug.Log("   _Process.fillAmount============="+(float)obj );
        // The progress object must be a boxed float, otherwise the cast throws
        // InvalidCastException.
        _Process.fillAmount = (float)obj;
    }
    void OnDownloadEnd(System.Object obj)
    {
        _Process.fillAmount = 1;
        _Process.DOFade(0, 1.6f);
        // Reset runs before CheckRes while _State still holds the old 1 or 2, so it restores the
        // download or update button that was actually used.
        Reset();
        CheckRes();
        TSubUnitySingleton<ResMgr>.Ins.Refresh(_Knowledge);
    }
    void Reset()
    {
        switch (_State)
        {
            case 1:
                _IconDownload.gameObject.SetActive(true);
                _IconDownloadPause.gameObject.SetActive(false);
                _TxtDownload.text = "下载";
                _BtnDownloadState = false;
                break;
            case 2:
                _IconUpdate.gameObject.SetActive(true);
                _IconUpdatePause.gameObject.SetActive(false);
                _TxtUpdate.text = "更新";
                _BtnUpdateState = false;
                break;
        }
    }
    public void OnOpen()
    {
        // Only states 0 and 2 have a local model to load; after loading, the page closes.
        switch (_State)
        {
            case 0:
            case 2:
                TSubUnitySingleton<ResMgr>.Ins.LoadModelFile(_Knowledge);
                TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.LeftShift);
                break;
            default:
                break;
        }
    }
    void SetEnable(bool b)
    {
        if (b)
        {
            _BG.color = new Color(1, 1, 1, 1);
        }
        else
        {
            // A light grey background marks a row whose status is unknown.
            _BG.color = new Color(0.95f, 0.95f, 0.95f, 1);
        }
    }
}
