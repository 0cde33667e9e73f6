/*
 * Shows the chapters of the current book as a list that slides in from either side. Opening or
 * shifting in writes the book name and sends a chapter request. The 30001 reply refills the
 * chapter list of StudentInfo's current book, and Flush rebuilds the rows from it, reusing row
 * objects kept in a stack. Input stays off while the page moves and is turned on only when the
 * slide-in tween finishes. Going back sends 30000, closes to the right and opens BookPage.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ChapterPage : _BasePage
{
    public Text _BookName;
    public float _ChapterItemCloneHeight = 100;
    public RectTransform _Parent;
    public GameObject _ChapterItemClone;

    /// <summary>
    /// Inactive row objects from earlier rebuilds; Flush pushes every current row here and pops
    /// rows back out before it instantiates new ones.
    /// </summary>
    private Stack<GameObject> _ChapterItemCache = new Stack<GameObject>();

    public override void Awake()
    {
        base.Awake();
        // The page starts 750 units left of its resting x of 0, the same spot that OnClose and
        // OnLeftShiftOut slide it back to.
        _RectTransform.anchoredPosition = new Vector2(-750, 0);
        _CanvasGroup.alpha = 1.0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(30001, OnMsg30001);
    }

    private void OnDestroy()
    {
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(30001, OnMsg30001);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        // No start position is set here, so the slide begins wherever the page is, which after
        // Awake or OnClose is x = -750.
        _RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
        UpdateInfo();
    }

    public override void OnClose()
    {
        base.OnClose();
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.DOAnchorPosX(-750, _PageSwitchTime);
    }

    public override void OnLeftShiftIn()
    {
        _RectTransform.anchoredPosition = new Vector2(-750, 0);
        _RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
        UpdateInfo();
    }
    
    public override void OnLeftShiftOut()
    {
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.DOAnchorPosX(-750, _PageSwitchTime);
    }

    public override void OnRightShiftIn()
    {
        _RectTransform.anchoredPosition = new Vector2(750, 0);
        _RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
        UpdateInfo();
    }

    public override void OnRightShiftOut()
    {
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.DOAnchorPosX(750, _PageSwitchTime);
    }

    void OnMsg30001(JsonData json)
    {
        Debug.Log("------------------------------------------ 30001");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        // The chapter list is cleared before resp_code is checked, so a failed or empty reply
        // leaves no chapters and Flush hides every row.
        TSingleton<StudentInfo>.Ins._CurBook._Chapters.Clear();
        if ((int) json["resp_code"] == 0 && json["datas"] != null && json["datas"]["bookChapter"] != null)
        {
            foreach (JsonData chapter in json["datas"]["bookChapter"])
            {
                Chapter chapterItem = new Chapter();
                chapterItem._Name = chapter["name"].ToString();
                // Each bookImg entry becomes one Knowledge with its name and model name.
                foreach (JsonData knowledges in chapter["bookImg"])
                {
                    Knowledge knowledge = new Knowledge();
                    knowledge._Name = knowledges["name"].ToString();
                    knowledge._Model = knowledges["modelName"].ToString();
                    chapterItem._Knowledges.Add(knowledge);
                }

                TSingleton<StudentInfo>.Ins._CurBook._Chapters.Add(chapterItem);
            }
        }
        Debug.Log("------------------------------------------");
        Flush();
    }

    public void OnBntBack()
    {
        SendMsg30000();
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.RightShift);
        TSubUnitySingleton<PageMgr>.Ins.Open("BookPage");
    }

    public void OnBntClose()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.LeftShift);
    }

    private void UpdateInfo()
    {
        _BookName.text = TSingleton<StudentInfo>.Ins._CurBook._BookName;
        // The reply is handled by OnMsg30001, which rebuilds the list; until then the rows from
        // the last rebuild stay visible.
        HelloTUnitySingleton<HelloMessage>.Ins.SendMsg30001();
    }

    private void Flush()
    {
        // Every child is deactivated and cached before DetachChildren unparents them all; for
        // example, 5 old rows and 3 chapters reuse 3 popped rows and leave 2 inactive in the
        // cache.
        for (var i = 0; i < _Parent.transform.childCount; ++i)
        {
            var child = _Parent.GetChild(i);
            child.gameObject.SetActive(false);
            _ChapterItemCache.Push(child.gameObject);
        }
        _Parent.DetachChildren();

        foreach (var chapter in TSingleton<StudentInfo>.Ins._CurBook._Chapters)
        {
            GameObject go;
            if (_ChapterItemCache.Count > 0)
                go = _ChapterItemCache.Pop();
            else
                go = Instantiate(_ChapterItemClone);
            go.SetActive(true);
            // Passing false keeps the row's local layout values instead of its world position, and
            // localScale is reset after reparenting.
            go.transform.SetParent(_Parent, false);
            go.transform.localScale = Vector3.one;
            var item = go.GetComponent<ChapterItem>();
            item.SetInfo(chapter);
            item.HideChild();
        }
    }

    private void SendMsg30000()
    {
        var json = new JsonData();
        json["code"] = 30000;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }
}
