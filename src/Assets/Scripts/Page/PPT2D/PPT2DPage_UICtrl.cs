/*
 * Shows a course's slide pages in a scrollable list that slides in from the right. Entering the
 * page resets paging and sends request 40001 with the current course ID. The 40001 reply is
 * checked, its content is deserialized into the course, and Refresh rebuilds the first batch of
 * page items. Dragging to the bottom of the scroll view calls LoadMore, which appends the next
 * batch. Page items are either copied from a template or taken from a shared cache, and Refresh
 * first hands existing items back to that cache.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PPT2DPage_UICtrl : HelloPageCtrl
{
    /// <summary>
    /// Null until the first successful 40001 reply; a failed reply leaves the previous course in
    /// place.
    /// </summary>
    private CourseClass _Course = null;//该课程信息

    private Button _Back;

    private Text _PPTName;

    private CustomScrollRect _ScrollRect;

    private bool _Reflesh;

    private Transform _PageRoot;

    /// <summary>
    /// Template for page items; it stays under the viewport, while copies are parented under
    /// _PageRoot.
    /// </summary>
    private GameObject _PageClone;

    private GameObject _BottomClone;

    /// <summary>
    /// Number of pages built so far, and also the index where LoadMore starts; reset to 5 on each
    /// entry.
    /// </summary>
    private int _PageIndex;

    /// <summary>
    /// Batch size for each LoadMore call.
    /// </summary>
    private int _PageNum;

    public override void Init()
    {
        base.Init();

        _Back = _View["/PPT2DPage/Back"].GetComponent<Button>();

        _PPTName = _View["/PPT2DPage/Title"].GetComponent<Text>();

        _ScrollRect = _View["/PPT2DPage/PPTS"].GetComponent<CustomScrollRect>();
        _ScrollRect.Init();
        // The scroll view reports drag and scroll events back through these handlers, but only the
        // end-of-drag handler does any work.
        _ScrollRect.AddEvents(OnBeginDragDelegate, OnDragDelegate, OnEndDragDelegate, OnScrollDelegate);
        _Reflesh = false;

        _PageRoot = _View["/PPT2DPage/PPTS/Viewport/Content"];

        _PageClone = _View["/PPT2DPage/PPTS/Viewport/PageClone"].gameObject;

        _BottomClone = _View["/PPT2DPage/PPTS/Viewport/BottomClone"].gameObject;
    }


    private void OnBeginDragDelegate(PointerEventData eventData)
    {

    }

    private void OnDragDelegate(PointerEventData eventData)
    {

    }

    private void OnEndDragDelegate(PointerEventData eventData)
    {
        // A vertical normalized position of 0 means the content is scrolled to its bottom, so
        // releasing a drag there loads the next batch.
        if (_ScrollRect.verticalNormalizedPosition <= 0)
        {
            LoadMore();
        }
    }

    private void OnReachBottom()
    {

        LoadMore();
    }

    private void OnScrollDelegate(PointerEventData eventData)
    {

    }

    public void Start()
    {
        _Back.onClick.AddListener(OnClickBack);
        // Registration happens in Start and is undone in OnDestroy, so the handler stays
        // subscribed even while the page is shifted out.
        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(40001, OnMsg40001);
    }

    private void OnDestroy()
    {
        _Back.onClick.RemoveListener(OnClickBack);
        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(40001, OnMsg40001);
    }
    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();
        _Self.anchoredPosition = new Vector2(_ScreenWidth, 0);
        _Self.DOAnchorPosX(0, _ShowTime);
        // Visibility is restored at once so the page can be seen while it slides in; shift-out
        // hides it only after its slide ends.
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
        // Paging restarts at a first batch of five on each entry, before the request is sent, so
        // Refresh shows pages 0 to 4.
        _PageIndex = 5;
        _PageNum = 5;
        _PPTName.text = HelloTUnitySingleton<HelloState>.Ins.CurCourseName;
        HelloTUnitySingleton<HelloMessage>.Ins.SendMsg40001(HelloTUnitySingleton<HelloState>.Ins.CurCourseID);
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();
        _Self.anchoredPosition = new Vector2(0, 0);
        _Self.DOAnchorPosX(_ScreenWidth, _ShowTime).onComplete = () =>
        {
            _CanvasGroup.alpha = 0;
            _CanvasGroup.interactable = false;
            _CanvasGroup.blocksRaycasts = false;
        };
    }

    private void OnClickBack()
    {
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.Right);
    }

    private void OnMsg40001(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg40001");
        // A nonzero response code is an error: the server's message is shown and the current
        // course is kept.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = json["resp_msg"].ToString() });
            return;
        }
        if (!json.ContainsKey("datas") || json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowMessage() { type = HMessageType.ERROR, title = "错误!", message = "获取数据失败" });
            return;
        }

        // The course arrives as a string under datas.content and is turned into UTF-8 bytes
        // because the deserializer takes bytes.
        string data = json["datas"]["content"].ToString();
        byte[] bytesCourse = System.Text.Encoding.UTF8.GetBytes(data);
        _Course = ES3.Deserialize<CourseClass>(bytesCourse);

        Refresh();
    }

    private void Refresh()
    {
        // Walks the children backwards and hands each page and bottom item back to the cache, so
        // the rebuild below can reuse them instead of instantiating new ones.
        for (int i = _PageRoot.childCount - 1; i >= 0; i--)
        {
            Transform child = _PageRoot.GetChild(i);
            if (child.name.Equals("PageClone"))
            {
                HelloTUnitySingleton<HelloCache>.Ins.PushCache("_PageClone", child.gameObject);
            }
            else if (child.name.Equals("BottomClone"))
            {
                HelloTUnitySingleton<HelloCache>.Ins.PushCache("_BottomClone", child.gameObject);
            }
        }

        for (int i = 0; i < _Course._Pagelist.Count; i++)
        {
            // Builds at most _PageIndex pages: a course with 3 pages builds 3, and one with 12
            // builds the first 5.
            if (i >= _PageIndex) { break; }
            PageClass item = _Course._Pagelist[i];
            GameObject go = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_PageClone");
            // On a cache miss a fresh copy is made and its controller is added; a cached object
            // already has one, so it is fetched instead.
            if (go == null)
            {
                go = Instantiate(_PageClone);
                go.name = "PageClone";
                go.gameObject.SetActive(true);
                go.transform.SetParent(_PageRoot, false);
                go.transform.localScale = Vector3.one;

                PageClone_Ctrl pageClone = go.AddComponent<PageClone_Ctrl>();
                pageClone.Init();
                pageClone.SetInfo(item, _Course._WindowState);
            }
            else
            {
                go.name = "PageClone";
                go.gameObject.SetActive(true);
                go.transform.SetParent(_PageRoot, false);
                go.transform.localScale = Vector3.one;
                PageClone_Ctrl pageClone = go.GetComponent<PageClone_Ctrl>();
                pageClone.Init();
                pageClone.SetInfo(item, _Course._WindowState);
            }
        }
    }

    private void LoadMore()
    {
        // Ignores scrolling before any course has loaded.
        if (_Course == null) { return; }
        int index = _PageIndex + _PageNum;
        // Clamps the batch end to the page count. With 12 pages and paging at 5, the first call
        // builds 5 to 9 and sets 10, the next builds 10 and 11 and sets 12, and later calls build
        // nothing.
        if (index > _Course._Pagelist.Count)
        {
            index = _Course._Pagelist.Count;
        }
        for (int i = _PageIndex; i < index; i++)
        {
            PageClass item = _Course._Pagelist[i];
            GameObject go = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_PageClone");
            if (go == null)
            {
                go = Instantiate(_PageClone);
                go.name = "PageClone";
                go.gameObject.SetActive(true);
                go.transform.SetParent(_PageRoot, false);
                go.transform.localScale = Vector3.one;

                PageClone_Ctrl pageClone = go.AddComponent<PageClone_Ctrl>();
                pageClone.Init();
                pageClone.SetInfo(item, _Course._WindowState);
            }
            else
            {
                go.name = "PageClone";
                go.gameObject.SetActive(true);
                go.transform.SetParent(_PageRoot, false);
                go.transform.localScale = Vector3.one;
                PageClone_Ctrl pageClone = go.GetComponent<PageClone_Ctrl>();
                pageClone.Init();
                pageClone.SetInfo(item, _Course._WindowState);
            }
        }
        // Advances the paging position so the next call continues after the last built page.
        _PageIndex = index;
    }
}
