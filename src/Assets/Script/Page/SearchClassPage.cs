/*
 * Lists classes the student can join. A search (from the search button, from ending an edit, or
 * from clearing) sends message 50002 with the search text, and OnMsg50002 rebuilds the shared
 * StudentInfo._AllClasses from the reply and redraws the list. Flush shows only classes not
 * already in StudentInfo._Classes, one SearchClassItem clone each, and sizes the content rect to
 * fit. A 50003 message triggers a fresh 50002 request with no search text. Pulling the scrollbar
 * to value 1 while the page is open clears the search and shows a loading indicator, which the
 * next successful 50002 reply hides.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HelloX;
using System;

public class SearchClassPage : _BasePage
{
    public RectTransform _Parent;
    /// <summary>
    /// Height of one list item; the content height is this value times the number of items.
    /// </summary>
    public float _ClassItemCloneHeight = 150;
    public GameObject _SearchClassItem;

    public Text ClassTipText;
    public InputField ClassSearch;
    public GameObject ClearBtn;

    public Scrollbar VerBar;//滚动条

    /// <summary>
    /// True only between OnOpen and OnClose, so scrollbar changes while the page is closed never
    /// trigger a reload.
    /// </summary>
    bool isListenerChange = false;
    string ClassSearchText = "";

    public override void Awake()
    {
        base.Awake();

        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        ClassSearch.onValueChanged.AddListener((string text) => { OnInputTextChange(text); });

        ClassSearch.onEndEdit.AddListener(OnClassSearchEnd);
        VerBar.onValueChanged.AddListener(OnValueChanged);

        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(50002, OnMsg50002);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(50003, OnMsg50003);
        HelloPage.Load("SearchClassPage", this); // its view is ClassesPage; ClassPage's Add opens it by this name
    }


    private void OnValueChanged(float value)
    {
        if (!isListenerChange)
        {
            return;
        }

        // Only the exact value 1 triggers, meaning the scrollbar is at that end of its range;
        // positions in between are ignored.
        if (value == 1)
        {
            OnClickClear();
            EventSystemType.Broadcast(new EventShowLoading()
            {
                _Pos = 1,
                _C = ColorE.Gray,
            });
        }
    }

    private void OnClassSearchEnd(string arg0)
    {
        OnClickSearch();
    }

    private void OnMsg50003(JsonData json)
    {
        // Any 50003 message refreshes the list with no search filter.
        SendMsg50002();
    }

    private void OnInputTextChange(string text)
    {
        if (text == "")
        {
            // The clear button is shown only while there is text to clear.
            ClearBtn.SetActive(false);
        }
        else
        {
            ClearBtn.SetActive(true);
        }
        //记录全局值
        ClassSearchText = text;
    }

    private void OnMsg50002(JsonData json)
    {
        Debug.Log("------------------------------------------ 50002");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int)json["resp_code"] == 0)
        {
            // Hides the loading indicator at position 1 that OnValueChanged showed.
            EventSystemType.Broadcast(new EventHideLoading()
            {
                _Pos = 1
            });

            // The cache is emptied first, so classes missing from this reply do not linger.
            TSingleton<StudentInfo>.Ins._AllClasses.Clear();

            foreach (JsonData item in json["datas"])
            {
                Debug.Log("     --------------------------------     ");
                Debug.Log(item["id"]);
                Debug.Log(item["name"]);
                Debug.Log(item["creator"]);
                Debug.Log(item["image"]);
                Class c = new Class();
                c._ID = item["id"].ToString();
                c._Name = item["name"].ToString();
                c._Creator = item["creator"].ToString();
                //加个判断来防止 班级没有icon而出现的获取捕获异常
                if (item.ContainsKey("image") && item["image"] != null)
                {
                    c._Icon = item["image"].ToString();
                }
                else
                {
                    c._Icon = null;
                }
                // A missing notice or createTime becomes an empty string.
                if (item["notice"] == null)
                {
                    c._Notice = "";
                }
                else
                {
                    c._Notice = item["notice"].ToString();
                }
                if (item["createTime"] == null)
                {
                    c._CreateTime = "";
                }
                else
                {
                    c._CreateTime = item["createTime"].ToString();
                }
                TSingleton<StudentInfo>.Ins._AllClasses.Add(c._ID, c);
            }

            //清除已经加入班级
            Flush();

        }
        else
        {
            Debug.Log("失败~~");
        }
    }

    private void Flush()
    {
        // Unity's Destroy takes effect later, so the children are also deactivated now and
        // detached below; this brings childCount to 0 before the new clones are added.
        for (int i = 0; i < _Parent.childCount; i++)
        {
            _Parent.GetChild(i).gameObject.SetActive(false);
            Destroy(_Parent.GetChild(i).gameObject);
        }
        _Parent.DetachChildren();
        foreach (var item in TSingleton<StudentInfo>.Ins._AllClasses)
        {
            // Classes the student already belongs to are skipped; e.g. 5 classes returned with 2
            // already joined gives 3 items.
            if (!TSingleton<StudentInfo>.Ins._Classes.ContainsKey(item.Key))
            {
                GameObject g = Instantiate(_SearchClassItem);
                g.SetActive(true);
                g.transform.SetParent(_Parent, false);
                g.transform.localPosition = Vector3.zero;
                g.transform.localScale = Vector3.one;
                g.GetComponent<SearchClassItem>().SetInfo(item.Value);

            }

        }
        // Sized after the clones are added: with 3 items and the default height of 150, the
        // content is 450 tall.
        _Parent.sizeDelta = new Vector2(_Parent.sizeDelta.x, _ClassItemCloneHeight * _Parent.childCount);

    }

    private void OnDestroy()
    {
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(50002, OnMsg50002);
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(50003, OnMsg50003);

    }

    public override void OnClose()
    {
        base.OnClose();
        _CanvasGroup.DOFade(0, 1);
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        isListenerChange = false;
    }

    public override void OnOpen()
    {
        base.OnOpen();

        _CanvasGroup.DOFade(1, 1);
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        isListenerChange = true;
    }

    public void OnClickReturn()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
    }

    public void OnClickSearch()
    {
        // The label marks the list as search results; the text sent is ClassSearchText as last
        // typed.
        ClassTipText.text = "搜索结果";
        SendMsg50002(ClassSearchText);
    }
    public void OnClickClear()
    {
        ClassTipText.text = "现有班级";
        // Setting the field fires onValueChanged, which empties ClassSearchText before it is sent,
        // so the request carries an empty search.
        ClassSearch.text = "";
        SendMsg50002(ClassSearchText);
    }
    /// <summary>
    /// A null search (the default, used by OnMsg50003) and an empty one are both sent under
    /// data.search; the reply arrives in OnMsg50002.
    /// </summary>
    private void SendMsg50002(string str = null)
    {
        JsonData jsonData = new JsonData();
        jsonData["code"] = 50002;
        jsonData["data"] = new JsonData();
        jsonData["data"].SetJsonType(JsonType.Object);

        jsonData["data"]["search"] = str;

        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(jsonData);
    }
}
