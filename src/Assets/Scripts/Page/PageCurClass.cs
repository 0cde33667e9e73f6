/*
 * Shows one class's material in four tabbed lists, each filled from a server reply. A Show method
 * turns on one panel and sends a request carrying HelloState.Ins.CurClass.id. The websocket
 * handler for the matching reply code (40000 for _KeJian, 70003 for _ZuoYe, 70004 for _KaoShi,
 * 70000 for _YuXi) checks the reply, rebuilds that tab's list and calls its Flush method. Flush
 * recycles the old rows through HelloCache and binds new ones. Handlers are added in Awake and
 * removed with the same delegates in OnDestroy, and a reply for a hidden tab still rebuilds that
 * tab's rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Hello;

/// <summary>
/// The open, close and stash overrides drive visibility and input through _CanvasGroup; none of
/// them deactivates the page object.
/// </summary>
public class PageCurClass : HelloPageBase
{
    /// <summary>
    /// The four tab panels; after any Show call exactly one of them is active.
    /// </summary>
    public GameObject _KeJian;
    public GameObject _ZuoYe;
    public GameObject _KaoShi;
    public GameObject _YuXi;
    /// <summary>
    /// Each root holds the rows of one tab, and each clone is the template instantiated when the
    /// cache has no spare row. The cache keys used below match these template field names.
    /// </summary>
    public Transform _KeJianRoot;
    public GameObject _KeJianClone;
    public Transform _ZuoYeRoot;
    public GameObject _ZuoYeClone;
    public Transform _KaoShiRoot;
    public GameObject _KaoShiClone;
    public Transform _YuXiRoot;
    public GameObject _YuXiClone;

    /// <summary>
    /// Latest parsed reply for each tab. A list is cleared only after a reply passes both checks,
    /// so a failed reply leaves the previous data and rows in place.
    /// </summary>
    private List<CourseInfo> _KeJianList = new List<CourseInfo>();
    private List<TaskInfo> _ZuoYeList = new List<TaskInfo>();
    private List<TaskInfo> _KaoShiList = new List<TaskInfo>();
    private List<TaskInfo> _YuXiList = new List<TaskInfo>();

    void Awake()
    {
        Init();
        HelloPage.Load(gameObject.name, this);

        HelloWebsocket.Ins.AddMsgListener(40000, OnMsg40000);

        HelloWebsocket.Ins.AddMsgListener(70000, OnMsg70000);
        HelloWebsocket.Ins.AddMsgListener(70003, OnMsg70003);
        HelloWebsocket.Ins.AddMsgListener(70004, OnMsg70004);
    }
    void OnDestroy()
    {
        // Must remove the same method groups that Awake registered, so a destroyed page receives
        // no further replies.
        HelloWebsocket.Ins.DelMsgListener(40000, OnMsg40000);

        HelloWebsocket.Ins.DelMsgListener(70000, OnMsg70000);
        HelloWebsocket.Ins.DelMsgListener(70003, OnMsg70003);
        HelloWebsocket.Ins.DelMsgListener(70004, OnMsg70004);
    }

    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1.0f;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
        // Tells listeners of the TaskType button group that index 0 is selected, so the group's
        // selection and the visible tab both start at the first entry.
        HelloEventSystem.Broadcast(new EventClickBtnRace { @group = "TaskType", no = 0 });

        // Every opening requests a fresh _KeJian list rather than reusing _KeJianList.
        ShowKeJian();
    }
    public override void OnClose()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }
    public override void OnStashOut()
    {
        // Input is cut before the slide starts, but alpha drops only when the tween completes, so
        // the page stays visible as it moves off. For example, with _ScreenWidth 1080 the page
        // moves from x 0 to x -1080 over _ShowTime.
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        _Self.anchoredPosition = new Vector2(0f, 0f);
        _Self.DOAnchorPosX(-_ScreenWidth, _ShowTime).onComplete = () =>
        {
            _CanvasGroup.alpha = 0;
        };
    }
    public override void OnStashIn()
    {
        // Mirror of OnStashOut: the page is shown at once at -_ScreenWidth, slid back to 0, and
        // made interactive only after it arrives.
        _CanvasGroup.alpha = 1;

        _Self.anchoredPosition = new Vector2(-_ScreenWidth, 0f);
        _Self.DOAnchorPosX(0f, _ShowTime).onComplete = () =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
    }

    public void OnClickBack()
    {
        // Passes PageOpenAndCloseType.Normal, whereas the other pages in this document pass None.
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.Normal);
    }

    public void ShowKeJian()
    {
        _KeJian.SetActive(true);
        _ZuoYe.SetActive(false);
        _KaoShi.SetActive(false);
        _YuXi.SetActive(false);

        // The reply arrives later through OnMsg40000; nothing here waits for it.
        HelloMessage.Ins.SendMsg40000(HelloState.Ins.CurClass.id);
    }
    public void ShowZuoYe()
    {
        _KeJian.SetActive(false);
        _ZuoYe.SetActive(true);
        _KaoShi.SetActive(false);
        _YuXi.SetActive(false);

        HelloMessage.Ins.SendMsg70003(HelloState.Ins.CurClass.id);
    }
    public void ShowKaoShi()
    {
        _KeJian.SetActive(false);
        _ZuoYe.SetActive(false);
        _KaoShi.SetActive(true);
        _YuXi.SetActive(false);

        HelloMessage.Ins.SendMsg70004(HelloState.Ins.CurClass.id);
    }
    public void ShowYuXi()
    {
        _KeJian.SetActive(false);
        _ZuoYe.SetActive(false);
        _KaoShi.SetActive(false);
        _YuXi.SetActive(true);

        HelloMessage.Ins.SendMsg70000(HelloState.Ins.CurClass.id);
    }

    void OnMsg40000(LitJson.JsonData json)
    {
        Debug.Log("----------------------------------------- OnMsg40000");
        // A non-zero resp_code shows the server's resp_msg and keeps the old list. The explicit
        // int cast expects resp_code to be a JSON integer.
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = json["resp_msg"].ToString() });
            return;
        }
        // A missing or null datas also keeps the previous rows, but an empty datas array passes
        // and clears the tab.
        if (!json.ContainsKey("datas") || json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = "获取数据失败" });
            return;
        }

        _KeJianList.Clear();
        foreach (LitJson.JsonData data in json["datas"])
        {
            CourseInfo item = new CourseInfo();
            // Every field is read with ToString, so each entry is expected to carry all five keys.
            item.id = data["id"].ToString();
            item.name = data["name"].ToString();
            item.createTime = data["createTime"].ToString();
            item.teacherName = data["teacherName"].ToString();
            item.image = data["image"].ToString();

            _KeJianList.Add(item);
        }

        // Rows are rebuilt only after the whole list has parsed, so an exception mid-loop leaves
        // the old rows on screen.
        Flush40000();
    }
    private void Flush40000()
    {
        // Pushes every current row into the pool before binding. It walks from the last child down
        // so indices stay valid if pushing detaches the child.
        for (int i = _KeJianRoot.childCount - 1; i >= 0; --i)
        {
            Transform item = _KeJianRoot.GetChild(i);
            HelloCache.Ins.PushCache("_KeJianClone", item.gameObject);
        }

        foreach (CourseInfo item in _KeJianList)
        {
            GameObject instance = HelloCache.Ins.PopCache("_KeJianClone");
            // A null pop means the pool is empty, so a row is cloned from the template and given a
            // new KeJianItem. A pooled row is expected to carry the KeJianItem added when it was
            // first created. For example, 3 old rows and 5 new courses reuse 3 pooled rows and
            // instantiate 2.
            if (instance == null)
            {
                instance = GameObject.Instantiate(_KeJianClone);
                instance.name = "KeJianItem";
                instance.gameObject.SetActive(true);
                // Passing false keeps the template's local layout values instead of its world
                // position. Scale is reset to one on both paths so reused rows match new ones.
                instance.transform.SetParent(_KeJianRoot, false);
                instance.transform.localScale = Vector3.one;
                KeJianItem script = instance.AddComponent<KeJianItem>();
                script.SetInfo(item);
            }
            else
            {
                instance.name = "KeJianItem";
                instance.gameObject.SetActive(true);
                instance.transform.SetParent(_KeJianRoot, false);
                instance.transform.localScale = Vector3.one;
                KeJianItem script = instance.GetComponent<KeJianItem>();
                script.SetInfo(item);
            }
        }
    }

    void OnMsg70000(LitJson.JsonData json)
    {
        Debug.Log("----------------------------------------- OnMsg70000");
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = json["resp_msg"].ToString() });
            return;
        }
        if (!json.ContainsKey("datas") || json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = "获取数据失败" });
            return;
        }

        _YuXiList.Clear();
        foreach (LitJson.JsonData data in json["datas"])
        {
            TaskInfo item = new TaskInfo();
            item.id = data["id"].ToString();
            item.name = data["name"].ToString();
            // total, completed and flag go through int.Parse, so a non-integer value throws
            // FormatException and stops the rebuild with the old rows still shown.
            item.total = int.Parse(data["total"].ToString());
            item.completed = int.Parse(data["completed"].ToString());
            item.flag = int.Parse(data["flag"].ToString());
            item.endTime = data["endTime"].ToString();

            _YuXiList.Add(item);
        }

        Flush70000();
    }
    /// <summary>
    /// Same pool-and-rebind steps as Flush40000, using YuXiItem rows and the "_YuXiClone" pool key.
    /// </summary>
    private void Flush70000()
    {
        for (int i = _YuXiRoot.childCount - 1; i >= 0; --i)
        {
            Transform item = _YuXiRoot.GetChild(i);
            HelloCache.Ins.PushCache("_YuXiClone", item.gameObject);
        }

        foreach (TaskInfo item in _YuXiList)
        {
            GameObject instance = HelloCache.Ins.PopCache("_YuXiClone");
            if (instance == null)
            {
                instance = GameObject.Instantiate(_YuXiClone);
                instance.name = "YuXiItem";
                instance.gameObject.SetActive(true);
                instance.transform.SetParent(_YuXiRoot, false);
                instance.transform.localScale = Vector3.one;
                YuXiItem script = instance.AddComponent<YuXiItem>();
                script.SetInfo(item);
            }
            else
            {
                instance.name = "YuXiItem";
                instance.gameObject.SetActive(true);
                instance.transform.SetParent(_YuXiRoot, false);
                instance.transform.localScale = Vector3.one;
                YuXiItem script = instance.GetComponent<YuXiItem>();
                script.SetInfo(item);
            }
        }
    }

    /// <summary>
    /// Handles the _ZuoYe reply with the same checks and TaskInfo fields as OnMsg70000.
    /// </summary>
    void OnMsg70003(LitJson.JsonData json)
    {
        Debug.Log("----------------------------------------- OnMsg70003");
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = json["resp_msg"].ToString() });
            return;
        }
        if (!json.ContainsKey("datas") || json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = "获取数据失败" });
            return;
        }

        _ZuoYeList.Clear();
        foreach (LitJson.JsonData data in json["datas"])
        {
            TaskInfo item = new TaskInfo();
            item.id = data["id"].ToString();
            item.name = data["name"].ToString();
            item.total = int.Parse(data["total"].ToString());
            item.completed = int.Parse(data["completed"].ToString());
            item.flag = int.Parse(data["flag"].ToString());
            item.endTime = data["endTime"].ToString();

            _ZuoYeList.Add(item);
        }

        Flush70003();
    }
    /// <summary>
    /// Same pool-and-rebind steps as Flush40000, using ZuoYeItem rows under the "_ZuoYeClone" key.
    /// </summary>
    private void Flush70003()
    {
        for (int i = _ZuoYeRoot.childCount - 1; i >= 0; --i)
        {
            Transform item = _ZuoYeRoot.GetChild(i);
            HelloCache.Ins.PushCache("_ZuoYeClone", item.gameObject);
        }

        foreach (TaskInfo item in _ZuoYeList)
        {
            GameObject instance = HelloCache.Ins.PopCache("_ZuoYeClone");
            if (instance == null)
            {
                instance = GameObject.Instantiate(_ZuoYeClone);
                instance.name = "ZuoYeItem";
                instance.gameObject.SetActive(true);
                instance.transform.SetParent(_ZuoYeRoot, false);
                instance.transform.localScale = Vector3.one;
                ZuoYeItem script = instance.AddComponent<ZuoYeItem>();
                script.SetInfo(item);
            }
            else
            {
                instance.name = "ZuoYeItem";
                instance.gameObject.SetActive(true);
                instance.transform.SetParent(_ZuoYeRoot, false);
                instance.transform.localScale = Vector3.one;
                ZuoYeItem script = instance.GetComponent<ZuoYeItem>();
                script.SetInfo(item);
            }
        }
    }

    /// <summary>
    /// Handles the _KaoShi reply with the same checks and TaskInfo fields as OnMsg70000.
    /// </summary>
    void OnMsg70004(LitJson.JsonData json)
    {
        Debug.Log("----------------------------------------- OnMsg70004");
        if ((int)json["resp_code"] != 0)
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = json["resp_msg"].ToString() });
            return;
        }
        if (!json.ContainsKey("datas") || json["datas"] == null)
        {
            HelloEventSystem.Broadcast(new EventShowWarning { _Title = "错误!", _Tips = "获取数据失败" });
            return;
        }

        _KaoShiList.Clear();
        foreach (LitJson.JsonData data in json["datas"])
        {
            TaskInfo item = new TaskInfo();
            item.id = data["id"].ToString();
            item.name = data["name"].ToString();
            item.total = int.Parse(data["total"].ToString());
            item.completed = int.Parse(data["completed"].ToString());
            item.flag = int.Parse(data["flag"].ToString());
            item.endTime = data["endTime"].ToString();

            _KaoShiList.Add(item);
        }

        Flush70004();
    }
    /// <summary>
    /// Same pool-and-rebind steps as Flush40000, using KaoShiItem rows under the "_KaoShiClone"
    /// key.
    /// </summary>
    private void Flush70004()
    {
        for (int i = _KaoShiRoot.childCount - 1; i >= 0; --i)
        {
            Transform item = _KaoShiRoot.GetChild(i);
            HelloCache.Ins.PushCache("_KaoShiClone", item.gameObject);
        }

        foreach (TaskInfo item in _KaoShiList)
        {
            GameObject instance = HelloCache.Ins.PopCache("_KaoShiClone");
            if (instance == null)
            {
                instance = GameObject.Instantiate(_KaoShiClone);
                instance.name = "KaoShiItem";
                instance.gameObject.SetActive(true);
                instance.transform.SetParent(_KaoShiRoot, false);
                instance.transform.localScale = Vector3.one;
                KaoShiItem script = instance.AddComponent<KaoShiItem>();
                script.SetInfo(item);
            }
            else
            {
                instance.name = "KaoShiItem";
                instance.gameObject.SetActive(true);
                instance.transform.SetParent(_KaoShiRoot, false);
                instance.transform.localScale = Vector3.one;
                KaoShiItem script = instance.GetComponent<KaoShiItem>();
                script.SetInfo(item);
            }
        }
    }
}
