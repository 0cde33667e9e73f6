/*
 * Shows a scrollable list of purchasable books fetched over the websocket with message code 30002,
 * in either a full-list mode or a search mode chosen by isFuzzy. Requests go out from the
 * scrollbar, search and clear handlers, each using its own mode's page number. Every reply arrives
 * in OnMsg30002, including replies to 30002 requests sent by other pages. It merges the books into
 * the matching StudentInfo dictionary and calls Flush to rebuild all rows. The refresh flags make
 * the first reply after a restart empty the dictionary before merging, and isListenerChange allows
 * scroll paging only while the page is open.
 */
using DG.Tweening;
using HelloX;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseBookPage : _BasePage
{
    public Dropdown SelectConditionDrop;
    public InputField BookSearchInput;
    public GameObject PayBookItem;
    public float PayBookItemHeight;
    public Button ClearBtn;
    public RectTransform _Parent;
    public Scrollbar VerBar;
    /// <summary>
    /// Updated on every keystroke by BookSearchChange, so SendMsgFuzzy30002 sends the latest text
    /// even before editing ends.
    /// </summary>
    private string SearchText = "";

    /// <summary>
    /// Selects the mode. False uses pageNumber and _AllARBooks, and true uses FuzzyPageNumber and
    /// _FuzzyAllARBooks, both when sending and when the reply is stored.
    /// </summary>
    private bool isFuzzy = false;

    /// <summary>
    /// When true, the next successful reply in its mode clears that mode's dictionary first and
    /// then resets the flag, so page 1 replaces the list while later pages append to it.
    /// </summary>
    private bool isRefresh = true;
    private bool isFuzzyRefresh = true;

    private int pageNumber = 1;
    private int FuzzyPageNumber = 1;
    #region -- 初始化 --
    /// <summary>
    /// Set by OnOpen and cleared by OnClose; while false, scrollbar movement sends no requests.
    /// </summary>
    private bool isListenerChange = false;
    public override void Awake()
    {
        base.Awake();
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        VerBar.onValueChanged.AddListener(OnValueChanged);
        BookSearchInput.onValueChanged.AddListener(BookSearchChange);
        BookSearchInput.onEndEdit.AddListener(BookSearchEnd);
        // Registered once here and removed in OnDestroy; the handler receives every 30002 reply,
        // not only replies to this page's own requests.
        XWebsocket.Ins.AddMsgListener(30002, OnMsg30002);
    }

    private void BookSearchEnd(string arg0)
    {
        OnClickSearch();
    }

    private void BookSearchChange(string arg0)
    {
        SearchText = arg0;
        // The clear button shows only while the field holds text.
        if (arg0 == "" || arg0 == null)
        {
            ClearBtn.gameObject.SetActive(false);
        }
        else
        {
            ClearBtn.gameObject.SetActive(true);
        }
    }

    private void OnValueChanged(float value)
    {
        if (!isListenerChange) return;
        // At value 0 the next page of the current mode is requested and appended. At value 1 the
        // mode restarts at page 1 with its refresh flag set; for example, after three pages
        // pageNumber goes from 3 to 1 and the reply replaces the list. Only the restart shows the
        // loading overlay, which OnMsg30002 hides.
        if (value == 0)
        {
            if (!isFuzzy)
            {
                pageNumber++;
                SendMsg30002();
            }
            else
            {
                FuzzyPageNumber++;
                SendMsgFuzzy30002();
            }
        }
        else if (value == 1)
        {
            if (!isFuzzy)
            {
                pageNumber = 1;
                isRefresh = true;
                SendMsg30002();
            }else{
                FuzzyPageNumber = 1;
                isFuzzyRefresh = true;
                SendMsgFuzzy30002();
            }
            EventSystemType.Broadcast<EventShowLoading>(new EventShowLoading { _Pos = 1, _C = ColorE.Gray });
        }
    }

    private void OnMsg30002(JsonData json)
    {
        Debug.Log("------------------------------------------ 30002");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        // A non-zero resp_code only hides the loading overlay; the dictionaries and rows stay as
        // they were.
        if ((int)json["resp_code"] == 0)
        {
            if (!isFuzzy)
            {
                EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading { _Pos = 1 });
                if (isRefresh)
                {
                    StudentInfo.Ins._AllARBooks.Clear();
                    isRefresh = false;
                }
            }else if (isFuzzy)
            {
                EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading { _Pos = 1 });
                if (isFuzzyRefresh)
                {
                    StudentInfo.Ins._FuzzyAllARBooks.Clear();
                    isFuzzyRefresh = false;
                }
            }
            // Books are keyed by id, so a book repeated across pages overwrites its earlier entry
            // instead of adding a row. originalPrice is optional and becomes an empty string when
            // absent.
            foreach (JsonData temp in json["datas"])
            {
                Book mb = new Book();
                mb._ID = temp["id"].ToString();
                mb._BookName = temp["name"].ToString();
                mb._Pubisher = temp["publish"].ToString();
                mb._Version = temp["version"].ToString();
                mb._Author = temp["author"].ToString();
                mb._Major = temp["major"].ToString();
                mb._BookIcon = temp["image"].ToString();
                mb._TimeStamp = temp["timestamp"].ToString();
                mb._flag = (int)temp["flag"];
                mb._Price = temp["price"].ToString();
                mb._PurchNum = temp["buyers"].ToString();
                if(temp.ContainsKey("originalPrice"))
                    mb._OriginalPrice = temp["originalPrice"].ToString();
                else
                    mb._OriginalPrice = "";

                if (!isFuzzy)
                {
                    StudentInfo.Ins._AllARBooks[mb._ID] = mb;
                }else{
                    StudentInfo.Ins._FuzzyAllARBooks[mb._ID] = mb;
                }
            }
            Flush();
            
        }
        else
        {
            Debug.Log("失败~~");
            EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading { _Pos = 1 });
        }
    }

    private void Flush()
    {        
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // walks it and every old row is removed before the new ones show.
        for (int i = 0; i < _Parent.childCount; i++)
        {
            Destroy(_Parent.GetChild(i).gameObject);
        }
        if (!isFuzzy)
        {                  
        foreach (var mb in StudentInfo.Ins._AllARBooks.Values)
        {
            var temp = Instantiate(PayBookItem);
            temp.SetActive(true);
            temp.transform.SetParent(_Parent, false);
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localScale = Vector3.one;
            temp.GetComponent<PayBookItem>().SetData(mb);
        }
        // Content height is row height times row count; for example, 40 books at a
        // PayBookItemHeight of 120 gives 4800, which keeps the scroll range matched to the rows.
        _Parent.sizeDelta = new Vector2(_Parent.sizeDelta.x, PayBookItemHeight * StudentInfo.Ins._AllARBooks.Count);
        }else{
            foreach (var mb in StudentInfo.Ins._FuzzyAllARBooks.Values)
        {
            var temp = Instantiate(PayBookItem);
            temp.SetActive(true);
            temp.transform.SetParent(_Parent, false);
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localScale = Vector3.one;
            temp.GetComponent<PayBookItem>().SetData(mb);
        }
        _Parent.sizeDelta = new Vector2(_Parent.sizeDelta.x, PayBookItemHeight * StudentInfo.Ins._FuzzyAllARBooks.Count);
        }
        
    }

    public override void OnClose()
    {
        base.OnClose();
        _CanvasGroup.DOFade(0, _PageQuickSwitchTime);
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        isListenerChange = false;
    }

    public override void OnOpen()
    {
        base.OnOpen();
        _CanvasGroup.DOFade(1, _PageQuickSwitchTime);
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
        isListenerChange = true;
    }

    private void OnDestroy()
    {
        XWebsocket.Ins.DelMsgListener(30002, OnMsg30002);
    }
    #endregion

    #region -- 逻辑方法 --
    #endregion

    #region -- 界面逻辑 --
    public void OnClickReturn()
    {
        PageMgr.Ins.Close(PageOpenAndCloseType.None);
    }
    private void SendMsg30002()
    {
        JsonData jsonData = new JsonData();
        jsonData["code"] = 30002;
        jsonData["data"] = new JsonData();
        jsonData["data"].SetJsonType(JsonType.Object);
        jsonData["data"]["pageNumber"] = pageNumber;
        // Page size is fixed at 20 per request, and pageNumber starts at 1.
        jsonData["data"]["pageSize"] = 20;
        XWebsocket.Ins.SendMsg(jsonData);
    }

    public void OnClickClear()
    {
        // Setting the text fires BookSearchChange, which hides the clear button and empties
        // SearchText. The page then returns to full-list mode at page 1, and isRefresh makes the
        // reply clear the full list again before storing it.
        BookSearchInput.text = "";
        StudentInfo.Ins._AllARBooks.Clear();
        StudentInfo.Ins._FuzzyAllARBooks.Clear();

        pageNumber = 1;
        FuzzyPageNumber = 1;
        isFuzzy = false;
        isFuzzyRefresh = false;

        isRefresh = true;
        SendMsg30002();
    }
    public void OnClickSearch()
    {
        // Switches to search mode at page 1. Both dictionaries are emptied here, so the reply only
        // adds into _FuzzyAllARBooks, and isFuzzyRefresh can stay false. This runs at every end of
        // editing, including with empty text.
        StudentInfo.Ins._AllARBooks.Clear();
        StudentInfo.Ins._FuzzyAllARBooks.Clear();

        pageNumber = 1;
        FuzzyPageNumber = 1;
        isFuzzy = true;
        isFuzzyRefresh = false;

        isRefresh = true;
        SendMsgFuzzy30002();
    }


    private void SendMsgFuzzy30002()
    {
        JsonData jsonData = new JsonData();
        jsonData["code"] = 30002;
        jsonData["data"] = new JsonData();
        jsonData["data"].SetJsonType(JsonType.Object);
        jsonData["data"]["pageNumber"] = FuzzyPageNumber;
        jsonData["data"]["pageSize"] = 20;
        // Same request as SendMsg30002 plus the search text, paged by FuzzyPageNumber.
        jsonData["data"]["search"] = SearchText;
        XWebsocket.Ins.SendMsg(jsonData);
    }
    #endregion
}
