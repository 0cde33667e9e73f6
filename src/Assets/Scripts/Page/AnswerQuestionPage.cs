/*
 * Turns a 90001 reply from XWebsocket into Question objects, stores them by id in the shared
 * StudentInfo.Questions dictionary and shows them one at a time. Flush always runs DataInit before
 * SetShowQuestion. DataInit resets the option rows, tints and Prev/Next buttons and rebuilds the
 * id array, and SetShowQuestion then reads queids[index] and redraws. A chosen option is held
 * twice, in Question._MyAnswer and in the button's tint, and OnClickA reads the tint to decide
 * whether a click selects or clears. Each Question is a class kept in the dictionary, so answers
 * survive moving between questions until the next 90001 reply replaces them.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// 题目组装文本
/// </summary>
public class Question
{
    /// <summary>
    /// 题目stu_index
    /// </summary>
    public string _ID;

    /// <summary>
    /// 题干
    /// </summary>
    public string _Title;

    /// <summary>
    /// 选项A
    /// </summary>
    public string _A = "";

    /// <summary>
    /// 选项B
    /// </summary>
    public string _B = "";

    /// <summary>
    /// 选项C
    /// </summary>
    public string _C = "";

    /// <summary>
    /// 选项D
    /// </summary>
    public string _D = "";

    /// <summary>
    /// 选项E
    /// </summary>
    public string _E = "";

    /// <summary>
    /// 题目类型
    /// </summary>
    public string _Type;

    /// <summary>
    /// 已选答案
    /// </summary>
    public List<string> _MyAnswer = new List<string>();
}

public class AnswerQuestionPage : _BasePage
{
    /// <summary>
    /// Id of the question on screen; SetShowQuestion sets it from queids[index].
    /// </summary>
    public string _CurQuestionID = "";
    /// <summary>
    /// The same instance that is stored in StudentInfo.Questions, so OnClickA's edits to _MyAnswer
    /// land in the shared dictionary.
    /// </summary>
    public Question _CurQuestion;
    public Text label;
    public Text Title;

    public Text AText;
    public Text BText;
    public Text CText;
    public Text DText;
    public Text EText;

    /// <summary>
    /// Scratch list, refilled in every DataInit only to build queids.
    /// </summary>
    private List<string> quesId;

    public GameObject NextQuestionBtn;
    public GameObject PrevQuestionBtn;

    public Button ABtn;
    public Button BBtn;
    public Button CBtn;
    public Button DBtn;
    public Button EBtn;

    /// <summary>
    /// Question ids in the order the dictionary's Keys gave them; index selects from this array.
    /// </summary>
    private string[] queids;
    /// <summary>
    /// Position in queids; OnOpen resets it to 0 and Next/Prev move it by one.
    /// </summary>
    private int index = 0;

    public Text ProgressText;
    /// <summary>
    /// Question count from the last DataInit; zero makes both DataInit and SetShowQuestion stop
    /// early.
    /// </summary>
    private int count = 0;

    public GameObject SubmitPanel;

    /// <summary>
    /// The page starts hidden and unclickable until OnOpen fades it in. All five buttons share
    /// OnClickA and pass their own transform, whose name supplies the option letter.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        ABtn.onClick.AddListener(() => OnClickA(ABtn.transform));
        BBtn.onClick.AddListener(() => OnClickA(BBtn.transform));
        CBtn.onClick.AddListener(() => OnClickA(CBtn.transform));
        DBtn.onClick.AddListener(() => OnClickA(DBtn.transform));
        EBtn.onClick.AddListener(() => OnClickA(EBtn.transform));
        
        // Paired with DelMsgListener in OnDestroy, so the singleton stops calling this page once
        // it is destroyed.
        XWebsocket.Ins.AddMsgListener(90001, OnMsg90001);

    }
    
    /// <summary>
    /// On resp_code 0 the stored list is replaced wholesale; any other code only logs and leaves
    /// the shown questions as they were.
    /// </summary>
    private void OnMsg90001(JsonData json)
    {
        Debug.Log("------------------------------------------ 90001");
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);
        if ((int)json["resp_code"] == 0)
        {
            // Clearing here drops every earlier answer, since each entry below is a fresh
            // Question.
            TSingleton<StudentInfo>.Ins.Questions.Clear();

            foreach (JsonData data in json["datas"])
            {
                Question question = new Question();
                question._ID = data["id"].ToString();
                question._Title = data["title"].ToString();
                // A missing or empty type falls back to the 单选题 label, which OnClickA handles as
                // single choice.
                if (data.ContainsKey("type") && data["type"] != null && data["type"].ToString() != "")
                {
                    question._Type = data["type"].ToString();
                }
                else
                {
                    question._Type = "单选题";
                }

                // content is a JSON object serialised inside a string, so it is parsed a second
                // time; its keys A to E become the options.
                JsonData jd = JsonMapper.ToObject(data["content"].ToString());
                // An absent, null or empty option is stored as "", and SetShowQuestion then leaves
                // that row hidden.
                if (jd.ContainsKey("A") && jd["A"] != null && jd["A"].ToString() != "")
                {
                    question._A = jd["A"].ToString();
                }
                else
                {
                    question._A = "";
                }
                if (jd.ContainsKey("B") && jd["B"] != null && jd["B"].ToString() != "")
                {
                    question._B = jd["B"].ToString();
                }
                else
                {
                    question._B = "";
                }
                if (jd.ContainsKey("C") && jd["C"] != null && jd["C"].ToString() != "")
                {
                    question._C = jd["C"].ToString();
                }
                else
                {
                    question._C = "";
                }
                if (jd.ContainsKey("D") && jd["D"] != null && jd["D"].ToString() != "")
                {
                    question._D = jd["D"].ToString();
                }
                else
                {
                    question._D = "";
                }
                if (jd.ContainsKey("E") && jd["E"] != null && jd["E"].ToString() != "")
                {
                    question._E = jd["E"].ToString();
                }
                else
                {
                    question._E = "";
                }


                // With a repeated id the first question is kept and later ones are only logged.
                if (!TSingleton<StudentInfo>.Ins.Questions.ContainsKey(question._ID))
                {
                    TSingleton<StudentInfo>.Ins.Questions.Add(question._ID, question);
                }
                else
                {
                    Debug.Log("不可重复添加");
                }
            }

            // Redraws at the current index, not at 0; OnOpen is what resets the position.
            Flush();

        }
        else
        {
            Debug.Log("失败");
        }

    }
    /// <summary>
    /// DataInit must come first: it resets the tints and rebuilds queids, which SetShowQuestion
    /// then reads and re-tints.
    /// </summary>
    private void Flush()
    {
        // 数据
        DataInit();

        // 显示题目
        SetShowQuestion();
    }
    private void DataInit()
    {
        // With no questions it returns before touching the buttons, rows or queids, so the
        // previous screen stays as it was.
        count = TSingleton<StudentInfo>.Ins.Questions.Count;
        if (count == 0)
        {
            Debug.Log("未找到题目");
            return;
        }

        // At each end the button that would step out of range is hidden, which keeps index within
        // 0 to count-1. With count 5, index 0 shows only Next, index 4 only Prev, and index 2
        // both.
        if (count == 1)
        {
            PrevQuestionBtn.SetActive(false);
            NextQuestionBtn.SetActive(false);
        }
        else if (index == 0)
        {
            PrevQuestionBtn.SetActive(false);
            NextQuestionBtn.SetActive(true);
        }
        else if (index == count - 1)
        {
            NextQuestionBtn.SetActive(false);
            PrevQuestionBtn.SetActive(true);
        }
        else
        {
            PrevQuestionBtn.SetActive(true);
            NextQuestionBtn.SetActive(true);
        }

        // The position is shown one-based: index 2 of count 5 reads "3 / 5  题".
        ProgressText.text = "" + (index + 1) + " / " + count + "  题";
        // Each option's row is the Text's parent; all are hidden here and SetShowQuestion re-shows
        // the non-empty ones.
        AText.transform.parent.gameObject.SetActive(false);
        BText.transform.parent.gameObject.SetActive(false);
        CText.transform.parent.gameObject.SetActive(false);
        DText.transform.parent.gameObject.SetActive(false);
        EText.transform.parent.gameObject.SetActive(false);

        Title.text = "";
        label.text = "";

        // White is the unselected colour that OnClickA tests for; SetShowQuestion tints the saved
        // answers afterwards.
        ABtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
        BBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
        CBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
        DBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
        EBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);

        // 将需要提交的题目编号存进一个数组
        quesId = new List<string>();
        foreach (string s in TSingleton<StudentInfo>.Ins.Questions.Keys)
        {
            quesId.Add(s);
        }

        queids = quesId.ToArray();

    }
    /// <summary>
    /// Input is cut off at once, while the fade out takes one second.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();

        base._CanvasGroup.DOFade(0, 1f);
        base._CanvasGroup.interactable = false;
        base._CanvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Input is enabled at once while the fade runs. Resetting index does not redraw; the next
    /// Flush, such as the one after a 90001 reply, shows the first question.
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();

        base._CanvasGroup.DOFade(1, 1f);
        base._CanvasGroup.interactable = true;
        base._CanvasGroup.blocksRaycasts = true;
        index = 0;
    }
    /// <summary>
    /// Removes the handler added in Awake.
    /// </summary>
    private void OnDestroy()
    {
        XWebsocket.Ins.DelMsgListener(90001, OnMsg90001);

    }
    /// <summary>
    /// Relies on DataInit having reset every row and tint just before.
    /// </summary>
    private void SetShowQuestion()
    {

        if (count == 0)
        {
            Debug.Log("未找到要显示的题目");
            return;
        }
        // index is not checked here; it must already lie within queids.
        _CurQuestionID = queids[index];

        TSingleton<StudentInfo>.Ins.Questions.TryGetValue(_CurQuestionID, out _CurQuestion);

        // Each saved letter gets the light-blue selected tint, the exact colour that OnClickA
        // compares against.
        foreach (string a in _CurQuestion._MyAnswer)
        {
            if (a == "A")
            {
                ABtn.GetComponent<ProceduralImage>().color = new Color(0.8588f, 0.9764f, 1f, 1f);
            }
            if (a == "B")
            {
                BBtn.GetComponent<ProceduralImage>().color = new Color(0.8588f, 0.9764f, 1f, 1f);
            }
            if (a == "C")
            {
                CBtn.GetComponent<ProceduralImage>().color = new Color(0.8588f, 0.9764f, 1f, 1f);
            }
            if (a == "D")
            {
                DBtn.GetComponent<ProceduralImage>().color = new Color(0.8588f, 0.9764f, 1f, 1f);
            }
            if (a == "E")
            {
                EBtn.GetComponent<ProceduralImage>().color = new Color(0.8588f, 0.9764f, 1f, 1f);
            }
        }

        // An empty bracket is appended to the title to mark where the answer goes.
        Title.text = _CurQuestion._Title + "(  )";

        if (_CurQuestion._A != null && _CurQuestion._A != "")
        {
            AText.transform.parent.gameObject.SetActive(true);
            AText.text = _CurQuestion._A;
        }
        if (_CurQuestion._B != null && _CurQuestion._B != "")
        {
            BText.transform.parent.gameObject.SetActive(true);
            BText.text = _CurQuestion._B;
        }
        if (_CurQuestion._C != null && _CurQuestion._C != "")
        {
            CText.transform.parent.gameObject.SetActive(true);
            CText.text = _CurQuestion._C;
        }
        if (_CurQuestion._D != null && _CurQuestion._D != "")
        {
            DText.transform.parent.gameObject.SetActive(true);
            DText.text = _CurQuestion._D;
        }
        if (_CurQuestion._E != null && _CurQuestion._E != "")
        {
            EText.transform.parent.gameObject.SetActive(true);
            EText.text = _CurQuestion._E;
        }

        // label shows the type string as received.
        label.text = _CurQuestion._Type;
    }

    /// <summary>
    /// Flush redraws everything, including which of Prev and Next are visible at the new index.
    /// </summary>
    public void OnClickNext()
    {
        index++;
        Flush();
    }

    public void OnClickPrev()
    {
        index--;
        Flush();
    }

    // 按钮点击A
    public void OnClickA(Transform trans)
    {
        // 获取问题的选择
        string option = trans.name.Substring(0, 1);

        // The letter is the first character of the button's name, so the buttons must be named
        // ABtn to EBtn; "CBtn" gives "C". For a single-choice question the other four buttons are
        // reset to white before the clicked one is toggled.
        if (_CurQuestion._Type == "单选题")
        {
            if (trans.name == "ABtn")
            {
                BBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                CBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                DBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                EBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
            }
            if (trans.name == "BBtn")
            {
                ABtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                CBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                DBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                EBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
            }
            if (trans.name == "CBtn")
            {
                ABtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                BBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                DBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                EBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
            }
            if (trans.name == "DBtn")
            {
                ABtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                BBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                CBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                EBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
            }
            if (trans.name == "EBtn")
            {
                ABtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                BBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                CBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                DBtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                ABtn.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
            }


            // The button toggles by colour. White becomes tinted and the answer becomes only this
            // letter; tinted becomes white and the answer is emptied. A button in neither colour
            // is left alone.
            if (trans.GetComponent<ProceduralImage>().color == new Color(1f, 1f, 1f, 1f))
            {
                trans.GetComponent<ProceduralImage>().color = new Color(0.8588f, 0.9764f, 1f, 1f);

                _CurQuestion._MyAnswer.Clear();
                _CurQuestion._MyAnswer.Add(option);
            }
            else if (trans.GetComponent<ProceduralImage>().color == new Color(0.8588f, 0.9764f, 1f, 1f))
            {
                trans.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);

                _CurQuestion._MyAnswer.Clear();
            }

        }
        else if (_CurQuestion._Type == "多选题")
        {
            // For 多选题 only the clicked option toggles, adding or removing its letter and leaving
            // the others. A type other than these two labels ignores clicks.
            if (trans.GetComponent<ProceduralImage>().color == new Color(1f, 1f, 1f, 1f))
            {
                trans.GetComponent<ProceduralImage>().color = new Color(0.8588f, 0.9764f, 1f, 1f);

                _CurQuestion._MyAnswer.Add(option);
            }
            else if (trans.GetComponent<ProceduralImage>().color == new Color(0.8588f, 0.9764f, 1f, 1f))
            {
                trans.GetComponent<ProceduralImage>().color = new Vector4(1f, 1f, 1f, 1);
                _CurQuestion._MyAnswer.Remove(option);
            }
        }

    }


    /// <summary>
    /// Only shows the submit panel; nothing is sent from here.
    /// </summary>
    public void OnClickSubmit()
    {
        this.SubmitPanel.SetActive(true);
    }


}
