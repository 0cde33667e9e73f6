/*
 * Lists the student's classes, which are kept in StudentInfo's class dictionary, and keeps them in
 * step with the server. Opening sends 50000, and the 50000 reply rebuilds the dictionary and
 * either shows the Empty placeholder or recreates one row per class. Successful 50003 and 50004
 * replies trigger a fresh 50000 request, so any change they report is followed by a full reload.
 * The add button sends 50002 and opens the class search page.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;

public class ClassPage : _BasePage
{
    public float _ClassItemCloneHeight = 150.83f;
    public RectTransform _Parent;
    public GameObject _ClassItemClone;
    public GameObject Empty;

    public override void Awake()
    {
        base.Awake();
        _CanvasGroup.alpha = 1.0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        // The page waits 750 units to the right; OnOpen snaps it to 0 and OnRightShiftOut slides
        // it back here.
        _RectTransform.anchoredPosition = new Vector2(750, 0);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(50000, OnMsg50000);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(50004, OnMsg50004);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(50003, OnMsg50003);
        
    }
    
    void OnMsg50003(JsonData json)
    {
        Debug.Log("------------------------------------------ 50003");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int) json["resp_code"] == 0)
        {
            SendMsg50000();
        }
    }

    void OnMsg50004(JsonData json)
    {
        Debug.Log("------------------------------------------ 50004");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int) json["resp_code"] == 0)
        {
            SendMsg50000();
        }
    }

    private void OnDestroy()
    {
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(50000, OnMsg50000);
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(50004, OnMsg50004);
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(50003, OnMsg50003);
    }

    void OnMsg50000(JsonData json)
    {
        Debug.Log("------------------------------------------ 50000");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int) json["resp_code"] == 0)
        {
            // The dictionary is keyed by class id, so Add throws if one reply repeats an id; a
            // failed reply leaves the old classes in place.
            TSingleton<StudentInfo>.Ins._Classes.Clear();
            foreach (JsonData cls in json["datas"])
            {
                Class clss = new Class();

                clss._ID = cls["id"].ToString();
                clss._Name = cls["name"].ToString();
                clss._Creator = cls["creator"].ToString();
                // image, notice and createTime may be null and become empty strings, while id,
                // name and creator are read directly.
                if (cls["image"] == null)
                    clss._Icon = "";
                else
                    clss._Icon = cls["image"].ToString();
                if (cls["notice"] == null)
                    clss._Notice = "";
                else
                    clss._Notice = cls["notice"].ToString();

                if (cls["createTime"] == null)
                    clss._CreateTime = "";
                else
                    clss._CreateTime = cls["createTime"].ToString();

                TSingleton<StudentInfo>.Ins._Classes.Add(clss._ID, clss);
            }

            if (TSingleton<StudentInfo>.Ins._Classes.Count == 0)
            {
                // With no classes the old rows are destroyed and only the placeholder remains.
                for (var i = 0; i < _Parent.childCount; i++)
                    Destroy(_Parent.GetChild(i).gameObject);
                Empty.SetActive(true);
            }else
            {
                Empty.SetActive(false);
                Flush();
            }

           
        }
        else
        {
            Debug.Log("失败~~");
        }
    }

    private void Flush()
    {
        for (var i = 0; i < _Parent.childCount; i++)
            Destroy(_Parent.GetChild(i).gameObject);
        foreach (var cls in TSingleton<StudentInfo>.Ins._Classes.Values)
        {
            var go = Instantiate(_ClassItemClone);
            go.SetActive(true);
            go.transform.SetParent(_Parent, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            var item = go.GetComponent<ClassItem>();
            item.SetInfo(cls);
        }

        // Content height is row height times class count; for example, 3 classes give 3 × 150.83 =
        // 452.49, so the parent fits every row.
        _Parent.sizeDelta = new Vector2(_Parent.sizeDelta.x,
            _ClassItemCloneHeight * TSingleton<StudentInfo>.Ins._Classes.Count);
    }

    public void OnClickAdd()
    {
        SendMsg50002();
        TSubUnitySingleton<PageMgr>.Ins.Open("SearchClassPage");
    }

    private void SendMsg50000()
    {
        var json = new JsonData();
        json["code"] = 50000;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }

    private void SendMsg50002()
    {
        var json = new JsonData();
        json["code"] = 50002;
        // data is sent as an empty JSON object rather than left unset, so the message carries a
        // data field.
        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }
    // the program opens and closes it in place as the main page's Class tab; it asks for the classes when it opens
    public override void OnOpen()
    {
        base.OnOpen();
        _RectTransform.anchoredPosition = Vector2.zero;
        Show();
        SendMsg50000();
    }

    public override void OnClose()
    {
        // Only Hide is called, so the page keeps its position and its rows until the next open
        // reloads them.
        Hide();
    }

    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();
        // Input turns on only after the slide to x = 0 ends.
        _RectTransform.DOAnchorPosX(0, _PageSwitchTime).onComplete = () =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _RectTransform.DOAnchorPosX(750, _PageSwitchTime);
    }

    public void OnClickReturn()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close();
    }
}
