/*
 * Shows the current class's preview tasks and test tasks as two tab lists, with a dot on each tab.
 * Clicking a tab records it in SelectedBtn, swaps the text colours and visible lists, and sends a
 * 90000 request for type 1 or 2; a successful 11000 reply re-sends the request for whichever tab
 * is selected. The 90000 reply refills both task dictionaries by type, sets each tab's dot when
 * any task has flag 0, and rebuilds only the selected tab's list. Opening fades the page in and
 * selects the preview tab without sending a request; closing fades it out and destroys both lists.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ExercisePage : _BasePage
{
    /// <summary>
    /// Tasks of type 1 keyed by task id; ExerciseTestGroups holds type 2 the same way, and both are
    /// refilled from every 90000 reply.
    /// </summary>
    private Dictionary<string, ExerciseGroup> ExercisePreviewGroups = new Dictionary<string, ExerciseGroup>();
    private Dictionary<string, ExerciseGroup> ExerciseTestGroups = new Dictionary<string, ExerciseGroup>();
    /// <summary>
    /// Set from StudentInfo on each 90000 reply; both request builders read its ID.
    /// </summary>
    private Class _Class;
    private string _ClassID;
    public Text _ClassName;
    public float _ClassItemCloneHeight = 140.6f;
    public RectTransform _Parent;
    public RectTransform _TestParent;
    public GameObject _ExerciseGroupItemClone;
    public GameObject Empty;
    public Transform PreviewBtn;
    public Transform TestBtn;
    public GameObject PreviewCircleImg;
    public GameObject TestCircleImg;
    /// <summary>
    /// True when at least one task of that type in the last reply has flag 0; these flags drive
    /// PreviewCircleImg and TestCircleImg.
    /// </summary>
    private bool IsShowPreCircle;
    private bool IsShowTestCircle;

    /// <summary>
    /// Either PreviewBtn or TestBtn; FlushPre and FlushTest rebuild their list only when it names
    /// their tab.
    /// </summary>
    private string SelectedBtn = "PreviewBtn";
    private string DefaultPreStr="";
    private string ClickPreStr="";
    private string DefaultTestStr="";
    private string ClickTestStr="";

    public GameObject Exercise;
    public GameObject ExerciseTest;
    // Use this for initialization
    public override void Awake()
    {
        base.Awake();
        _CanvasGroup.alpha =0.0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(90000, OnMsg90000);
        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(11000, OnMsg11000);
        SelectedBtn = "PreviewBtn";
        // Rich-text labels for each tab in a default and a highlighted colour, swapped by OnOpen
        // and the two click handlers.
        DefaultPreStr= "<color=#B1B9C1>预习任务</color>";
        ClickPreStr= "<color=#22B4D0>预习任务</color>";
        DefaultTestStr= "<color=#B1B9C1>测验任务</color>";
        ClickTestStr = "<color=#22B4D0>测验任务</color>";
    }


    void OnMsg90000(JsonData json)
    {
        // Empty is shown first and is hidden only by a flush that builds at least one row for the
        // selected tab.
        Empty.SetActive(true);
        IsShowPreCircle = false;
        IsShowTestCircle = false;
        // The class is read from StudentInfo before resp_code is checked, so the title updates
        // even for a failed reply.
        _Class = TSingleton<StudentInfo>.Ins._CurClass;
        _ClassID = TSingleton<StudentInfo>.Ins._CurClassID;
        _ClassName.text = _Class._Name;
        Debug.Log("------------------------------------------ 90000");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int) json["resp_code"] == 0)
        {
            ExercisePreviewGroups.Clear();
            // Both lists are cleared on every successful reply, and each task then goes to the
            // list matching its own type, so a reply with only type 1 tasks leaves the test list
            // empty.
            ExerciseTestGroups.Clear();

            foreach (JsonData task in json["datas"])
            {
                
                Debug.Log(task["id"]);
                Debug.Log(task["taskName"]);
                Debug.Log(task["coursewareId"]);
                Debug.Log(task["type"]);
                Debug.Log(task["total"]);
                Debug.Log(task["completed"]);
                Debug.Log(task["flag"]);
                ExerciseGroup exerciseGroup = new ExerciseGroup();
                exerciseGroup._ID = task["id"].ToString();
                exerciseGroup._TaskName = task["taskName"].ToString();
                exerciseGroup._CoursewareId = task["coursewareId"].ToString();
                exerciseGroup._Type = task["type"].ToString();
                exerciseGroup._Total = task["total"].ToString();
                exerciseGroup._Completed = task["completed"].ToString();
                exerciseGroup._Flag = task["flag"].ToString();
                // Convert.ToDateTime throws FormatException on a time string it can't parse, which
                // ends the handler for the rest of the reply.
                exerciseGroup._BeginTime = System.Convert.ToDateTime(task["beginTime"].ToString());
                exerciseGroup._EndTime = System.Convert.ToDateTime(task["endTime"].ToString());

                if (exerciseGroup._Type == "1")
                {
                    // Add throws on a repeated task id. The list is rebuilt after every added
                    // preview task, so with 3 tasks the rows are built 3 times and the last pass
                    // shows all of them.
                    ExercisePreviewGroups.Add(exerciseGroup._ID, exerciseGroup);
                    if (exerciseGroup._Flag == "0")
                    {
                        IsShowPreCircle = true; 
                    }
                    FlushPre();
                }
                else if (exerciseGroup._Type == "2")
                {
                    ExerciseTestGroups.Add(exerciseGroup._ID, exerciseGroup);
                    if (exerciseGroup._Flag == "0")
                    {
                        IsShowTestCircle = true;
                    }
                    FlushTest();
                }
            }
            // A type with no tasks got no flush inside the loop, so these calls clear its dot and,
            // if its tab is selected, its rows.
            if (ExercisePreviewGroups.Count == 0) FlushPre();
            if (ExerciseTestGroups.Count == 0) FlushTest();
        }
        else
        {
            Debug.Log("失败");
        }
    }


    private void FlushTest()
    {
        if (IsShowTestCircle)
        {
            TestCircleImg.SetActive(true);
        }
        else
        {
            TestCircleImg.SetActive(false);
        }

        if (SelectedBtn == "TestBtn")
        {
            if (ExerciseTestGroups.Count == 0)
            {
                // Rows are destroyed, but Empty is left shown as OnMsg90000 set it.
                for (var i = 0; i < _TestParent.childCount; i++)
                    Destroy(_TestParent.GetChild(i).gameObject);
            }
            else
            {
                for (var i = 0; i < _TestParent.childCount; i++)
                    Destroy(_TestParent.GetChild(i).gameObject);
                foreach (var exerciseGroup in ExerciseTestGroups.Values)
                {
                    var go = Instantiate(_ExerciseGroupItemClone);
                    go.SetActive(true);
                    go.transform.SetParent(_TestParent, false);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    var item = go.GetComponent<ExerciseGroupItem>();
                    item.SetInfo(exerciseGroup);
                }

                // Height is row height times task count; for example, 4 tests give 4 × 140.6 =
                // 562.4.
                _TestParent.sizeDelta = new Vector2(_TestParent.sizeDelta.x,
                    _ClassItemCloneHeight * ExerciseTestGroups.Count);
                // New rows were just parented here, so childCount is above zero and Empty is
                // hidden.
                if (_TestParent.transform.childCount > 0)
                {
                    Empty.SetActive(false);
                }
                else
                {
                    Empty.SetActive(true);
                }
                
            }    
        }  
    }

    void OnMsg11000(JsonData json)
    {
        Debug.Log("------------------------------------------ 11000");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int) json["resp_code"] == 0)
        {
            // On success the task list of the selected tab is requested again.
            if (SelectedBtn == "PreviewBtn")
            {
                SendMsg90000T1();
            }

            if (SelectedBtn == "TestBtn")
            {
                SendMsg90000T2();
            }
        }
        else
        {
            Debug.Log("失败");
        }
    }

    private void FlushPre()
    {
        if (IsShowPreCircle)
        {
            PreviewCircleImg.SetActive(true);
        }
        else
        {
            PreviewCircleImg.SetActive(false);
        }
        
        if (SelectedBtn == "PreviewBtn")
        {
            if (ExercisePreviewGroups.Count == 0)
            {
                for (var i = 0; i < _Parent.childCount; i++)
                    Destroy(_Parent.GetChild(i).gameObject);
            }
            else
            {
                for (var i = 0; i < _Parent.childCount; i++)
                    Destroy(_Parent.GetChild(i).gameObject);
                foreach (var exerciseGroup in ExercisePreviewGroups.Values)
                {
                    var go = Instantiate(_ExerciseGroupItemClone);
                    go.SetActive(true);
                    go.transform.SetParent(_Parent, false);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    var item = go.GetComponent<ExerciseGroupItem>();
                    item.SetInfo(exerciseGroup);
                }

                _Parent.sizeDelta = new Vector2(_Parent.sizeDelta.x,
                    _ClassItemCloneHeight * ExercisePreviewGroups.Count);
                
                if (_Parent.transform.childCount > 0)
                {
                    Empty.SetActive(false);
                }
                else
                {
                    Empty.SetActive(true);
                }
            }    
        } 
    }

    private void OnDestroy()
    {
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(90000, OnMsg90000);
        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(11000, OnMsg11000);
    }

    public override void OnClose()
    {
        base.OnClose();
        // The fade runs over one second while input is cut at once.
        _CanvasGroup.DOFade(0.0f, 1.0f);
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        // Both lists and both dots are cleared so the next open shows no stale rows before its
        // reply arrives.
        for (var i = 0; i < _Parent.childCount; i++)
            Destroy(_Parent.GetChild(i).gameObject);
        for (var i = 0; i < _TestParent.childCount; i++)
            Destroy(_TestParent.GetChild(i).gameObject);
        TestCircleImg.SetActive(false);
        Empty.SetActive(true);
        PreviewCircleImg.SetActive(false);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        // Input is enabled immediately, not after the fade; no 90000 request is sent here, so the
        // lists stay empty until a tab is clicked or an 11000 reply comes.
        _CanvasGroup.DOFade(1.0f, 1.0f);
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
        SelectedBtn = "PreviewBtn";
        // Find looks up a child named Text under each tab button.
        PreviewBtn.Find("Text").GetComponent<Text>().text=ClickPreStr;
        TestBtn.Find("Text").GetComponent<Text>().text=DefaultTestStr;
        _Parent.gameObject.SetActive(true);
        Exercise.SetActive(true);
        ExerciseTest.SetActive(false);
        _TestParent.gameObject.SetActive(false);
    }

   
    public void OnClickReturn()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close();
    }

    private void SendMsg90000T1()
    {
        var json = new JsonData();
        json["code"] = 90000;
        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);
        // Type "1" matches the task type that OnMsg90000 files under ExercisePreviewGroups;
        // SendMsg90000T2 sends "2" for the test list.
        json["data"]["classId"] = _Class._ID;
        json["data"]["type"] = "1";
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }

    private void SendMsg90000T2()
    {
        var json = new JsonData();
        json["code"] = 90000;
        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);
        json["data"]["classId"] = _Class._ID;
        json["data"]["type"] = "2";
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }

    public void OnClickPreview()
    {
        // SelectedBtn is set before the request so that the reply rebuilds the preview list.
        SelectedBtn = "PreviewBtn";
        PreviewBtn.Find("Text").GetComponent<Text>().text=ClickPreStr;
        TestBtn.Find("Text").GetComponent<Text>().text=DefaultTestStr;
        _Parent.gameObject.SetActive(true);
        _TestParent.gameObject.SetActive(false);
        Exercise.SetActive(true);
        ExerciseTest.SetActive(false);
        SendMsg90000T1();
    }

    public void OnClickTest()
    {
        // Switches all tab state to the test list before requesting type 2.
        SelectedBtn = "TestBtn";
        PreviewBtn.Find("Text").GetComponent<Text>().text=DefaultPreStr;
        TestBtn.Find("Text").GetComponent<Text>().text=ClickTestStr;
        _Parent.gameObject.SetActive(false);
        _TestParent.gameObject.SetActive(true);
        Exercise.SetActive(false);
        ExerciseTest.SetActive(true);
        SendMsg90000T2();
    }
}
