/*
 * Lists books on the home page. Opening the page or pressing search sends a 30002 request with the
 * page number, page size and search text, and the websocket reply handled in OnMsg30002 replaces
 * HelloState's book collection. Flush then rebuilds the list: it returns every existing row to the
 * HelloCache pool under the key _Book2Clone, then fills one pooled or newly cloned row per book
 * through Course2Clone_Ctrl.SetInfo. The _Flush flag is set while the list is rebuilt, and
 * requests are skipped while it is set.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 首页界面
/// </summary>
public class ResourcePage_UICtrl : HelloPageCtrl
{
    private InputField _Search;
    private Button _SearchBtn;

    private RectTransform _Content;
    private RectTransform _Book2Clone;
    /// <summary>
    /// The page number and size are sent unchanged with every request; nothing in this class
    /// changes them.
    /// </summary>
    private int _PageNumber = 1;
    private int _PageSize = 100;
    
    private bool _Flush;

    /// <summary>
    /// 初始化界面引用
    /// </summary>
    public override void Init()
	{
        base.Init();

        _Search = _View["/ResourcePage/Search"].GetComponent<InputField>();
        _SearchBtn = _View["/ResourcePage/Search/Btn"].GetComponent<Button>();

        _Content = _View["/ResourcePage/BookList/Viewport/Content"] as RectTransform;
        _Book2Clone = _View["/ResourcePage/BookList/Viewport/Book2Clone"] as RectTransform;

        _Flush = false;
    }

    /// <summary>
	/// 加载
	/// </summary>
	void Start()
	{
        //  搜索
        _SearchBtn.onClick.AddListener(OnClickSearchBtn);

        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(30002, OnMsg30002);
    }
	
    /// <summary>
    /// 销毁
    /// </summary>
    void OnDestroy()
    {
        //  搜索
        _SearchBtn.onClick.RemoveListener(OnClickSearchBtn);

        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(30002, OnMsg30002);
    }

    /// <summary>
    /// 界面打开时在此处理逻辑
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();

        // The page rests at y = 100 in every open path, including both ends of the left slide.
        _Self.anchoredPosition = new Vector2(0.0f, 100.0f);
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
        
        if (!_Flush)
        {
            HelloTUnitySingleton<HelloMessage>.Ins.SendMsg30002(_PageNumber, _PageSize, _Search.text);
        }
    }

    /// <summary>
    /// 界面关闭前的数据处理
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();

        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }
    /// <summary>
    /// 界面打开时在此处理逻辑
    /// </summary>
    public override void OnLeftShiftIn()
    {
        base.OnLeftShiftIn();

        _Self.anchoredPosition = new Vector2(-750f, 100.0f);
        // This slide uses a fixed one-second tween rather than _ShowTime.
        _Self.DOAnchorPosX(0, 1f);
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

        _Self.anchoredPosition = new Vector2(0.0f, 100.0f);
        _Self.DOAnchorPosX(-750f, 1f).onComplete = () =>
        {
            _CanvasGroup.alpha = 0;
            _CanvasGroup.interactable = false;
            _CanvasGroup.blocksRaycasts = false;
        };
    }

    void OnClickSearchBtn()
    {
        if (!_Flush)
        {
            HelloTUnitySingleton<HelloMessage>.Ins.SendMsg30002(_PageNumber, _PageSize, _Search.text);
        }
    }

    async void OnMsg30002(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg30002");

        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "获取课程列表失败" });

            return;
        }

        // An absent datas field clears the stored books and rebuilds an empty list.
        if(json["datas"] == null)
        {
            HelloTUnitySingleton<HelloState>.Ins.ClearBooks();
            
            Flush();

            return;
        }

        // The books are cleared before parsing, so the collection holds only this reply's results.
        HelloTUnitySingleton<HelloState>.Ins.ClearBooks();
        foreach (JsonData bookJson in json["datas"])
        {
            Book b = new Book();
            b.id = bookJson["id"].ToString();
            b.icon = bookJson["icon"].ToString();
            b.name = bookJson["name"].ToString();
            //  如果版本为空串，LitJson会认为是Null，为方便后续处理，在这里赋值为空格
            if (bookJson["version"] != null)
            {
                b.version = bookJson["version"].ToString();
            }
            else
            {
                b.version = " ";
            }
            b.publish = bookJson["publish"].ToString();
            b.author = bookJson["author"].ToString();
            // Every parsed book starts with isLate 0 and an empty chapter list. Its flag is kept
            // as sent and later decides whether the detail page shows the buy or the use button.
            b.isLate = 0;
            b.flag = (int)bookJson["flag"];
            b.chapters = new List<Chapter>();

            HelloTUnitySingleton<HelloState>.Ins.AddBook(b);
        }

        Flush();
    }

    void Flush()
    {
        _Flush = true;
        
        // Every current row goes back to the pool before the rebuild, so rows are reused across
        // searches rather than cloned each time.
        for (int i = _Content.childCount - 1; i >= 0; i--)
        {
            Transform t = _Content.GetChild(i);
            HelloTUnitySingleton<HelloCache>.Ins.PushCache("_Book2Clone", t.gameObject);
        }

        int index = 0;
        //  按消息返回的先后顺序刷
        foreach (KeyValuePair<string, Book> kvp in HelloTUnitySingleton<HelloState>.Ins.Books)
        {
            Book b = kvp.Value;

            GameObject o = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_Book2Clone");
            // An empty pool yields null, in which case the template row is cloned, activated and
            // given a Course2Clone_Ctrl that is initialised once. Pooled rows already carry that
            // component and only get SetInfo.
            if (o == null)
            {
                o = GameObject.Instantiate(_Book2Clone.gameObject);
                o.name = "Book2Clone";
                o.gameObject.SetActive(true);
                o.transform.SetParent(_Content, false);
                o.transform.localScale = Vector3.one;

                Course2Clone_Ctrl ctrl = o.AddComponent<Course2Clone_Ctrl>();
                ctrl.Init();

                // If a book's data makes SetInfo throw, the error is logged as a warning and the
                // row stays in the list, so one bad entry does not stop the rest.
                try
                {
                    ctrl.SetInfo(b);
                }
                catch (Exception e)
                {
                    HelloDebugger.LogWarning(e);
                }
            }
            else
            {
                o.name = "Book2Clone";
                o.gameObject.SetActive(true);
                // SetParent with false keeps the row's local position and rotation rather than its
                // world position, and the scale is then reset to one.
                o.transform.SetParent(_Content, false);
                o.transform.localScale = Vector3.one;

                Course2Clone_Ctrl ctrl = o.GetComponent<Course2Clone_Ctrl>();

                try
                {
                    ctrl.SetInfo(b);
                }
                catch (Exception e)
                {
                    HelloDebugger.LogWarning(e);
                }
            }
            
            index++;
        }

        _Flush = false;
    }
}
