/*
 * Book list page that rebuilds its rows from each successful reply to socket message 30000. Books
 * are keyed by id, and Flush replaces every child of _Parent with a copy of _BookItemClone per
 * book. It then sets the container height to rows times item height. The page slides in from x
 * -750 and accepts input only after the slide ends.
 */
using System.Collections.Generic;
using LitJson;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BookPage : _BasePage
{
    public RectTransform _Parent;
    public GameObject _BookItemClone;
    /// <summary>
    /// Height of one row, used to size _Parent in Flush.
    /// </summary>
    public float _BookItemCloneHeight = 340;

    /// <summary>
    /// Keyed by book id; a repeated id in a reply keeps the first entry.
    /// </summary>
    private Dictionary<string, Book> _Books = new Dictionary<string, Book>();

    public override void Awake()
    {
        base.Awake();
        // Visible but parked off-screen to the left and ignoring input until OnOpen.
        this._RectTransform.anchoredPosition = new Vector2(-750, 0);
        this._CanvasGroup.alpha = 1;
        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;

        XWebsocket.Ins.AddMsgListener(30000, OnMsg30000);
        HelloPage.Load("BookPage", this); // its view is CoursePage; ChapterPage opens it by this name

    }

    private void OnDestroy()
    {
        XWebsocket.Ins.DelMsgListener(30000, OnMsg30000);
    }

    public override void OnOpen()
    {
        base.OnOpen();

        this._RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            this._CanvasGroup.interactable = true;
            this._CanvasGroup.blocksRaycasts = true;
        };
    }

    public override void OnClose()
    {
        base.OnClose();

        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;

        this._RectTransform.DOAnchorPosX(-750, _PageSwitchTime);
    }

    public override void OnLeftShiftOut()
    {
        // Leaving by a left shift plays the same slide-out as closing.
        OnClose();
    }

    public void OnBtnClose()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
    }


    void OnMsg30000(JsonData json)
    {
        Debug.Log("------------------------------------------ 30000");

        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);

        // On a non-zero resp_code only logs are written, and the current list stays.
        if ((int)json["resp_code"] == 0)
        {
            _Books.Clear();

            foreach (JsonData data in json["datas"])
            {
                Book book = new Book();

                book._ID = data["id"].ToString();
                book._BookIcon = data["image"].ToString();
                book._BookName = data["name"].ToString();
                book._Pubisher = data["publish"].ToString();
                book._Version = data["version"].ToString();
                book._Author = data["author"].ToString();//主编
                book._Major = data["major"].ToString();

                if (!_Books.ContainsKey(book._ID))
                {
                    _Books.Add(book._ID, book);
                }
            }

            Flush();
        }
        Debug.Log("------------------------------------------");
    }

    void Flush()
    {
        for (int i = 0; i < this._Parent.childCount; i++)
        {
            // Destroy takes effect only at the end of the frame, so DetachChildren below unparents
            // the old rows at once and keeps them out of the new layout.
            Destroy(this._Parent.GetChild(i).gameObject);
        }
        this._Parent.DetachChildren();

        foreach (var book in _Books.Values)
        {
            GameObject bookItem = Object.Instantiate(_BookItemClone);
            bookItem.SetActive(true);

            // false keeps the row's local layout values rather than its world position.
            bookItem.transform.SetParent(this._Parent, false);
            bookItem.transform.localScale = Vector3.one;

            BookItem item = bookItem.GetComponent<BookItem>();
            item.SetInfo(book);
            // Each new row gets its BookItem's OnClick as its click handler.
            bookItem.GetComponent<Button>().onClick.AddListener(item.OnClick);
        }

        // Sizes the scroll content to fit all rows, for example three books at 340 give a height
        // of 1020.
        _Parent.sizeDelta = new Vector2(_Parent.sizeDelta.x, _BookItemCloneHeight * _Books.Count);
    }


}
