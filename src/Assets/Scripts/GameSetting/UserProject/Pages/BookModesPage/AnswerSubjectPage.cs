/*
 * Shows multiple-choice questions from a list filled by the reply to socket message 70000, one
 * question at a time, with previous/next navigation. A reply rebuilds SubjectsLis and calls Flush.
 * Flush runs DataInit, which resets the buttons, the nav arrows and the Subjects snapshot, then
 * SetShowSubject, which fills the current question. Clicking an option records the chosen letter
 * on that Subject, marks the correct option and the wrong one, and locks all options. Because the
 * choice is stored on the Subject, going back to an answered question redraws the same marks.
 */
using System.Collections.Generic;
using DG.Tweening;
using GallaRio;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class AnswerSubjectPage : _BasePage
{
    /// <summary>
    /// 题目
    /// </summary>
    public List<Subject> SubjectsLis = new List<Subject>();

    /// <summary>
    /// Subject at Subjects[index], set by SetShowSubject and read by OnClickBtn to check the
    /// clicked option.
    /// </summary>
    private Subject CurSubject;
    /// <summary>
    /// 选项按钮
    /// </summary>
    public List<Button> Btns;
    /// <summary>
    /// 题干
    /// </summary>
    public Text Title;
    /// <summary>
    /// 选项文本
    /// </summary>
    public Text A, B, C, D, E;
    /// <summary>
    ///   进度文本
    /// </summary>
    public Text ProgressText;
    /// <summary>
    /// 每一轮点击的哪个选项
    /// </summary>
    public string ClickOption = "";
    /// <summary>
    /// Shown or hidden by DataInit according to index and count.
    /// </summary>
    public GameObject PrevQuestionBtn;
    public GameObject NextQuestionBtn;
    /// <summary>
    /// 题数下标
    /// </summary>
    private int index = 0;
    /// <summary>
    /// 题目数
    /// </summary>
    private int count = 0;
    /// <summary>
    /// 题目
    /// </summary>
    private Subject[] Subjects;

    public override void Awake()
    {
        base.Awake();

        // The page starts at the origin but fully transparent and ignoring input until OnOpen.
        _RectTransform.anchoredPosition = new Vector2(0, 0);

        this._CanvasGroup.alpha = 0;
        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;

        foreach (var item in Btns)
        {
            // Since C# 5 a foreach variable is new on each pass, so each listener passes its own
            // button's transform.
            item.onClick.AddListener(() => { OnClickBtn(item.transform); });
        }

        XWebsocket.Ins.AddMsgListener(70000, OnMsg70000);
    }

    void OnMsg70000(JsonData json)
    {
        // index goes back to the first question even when the reply fails, though only a
        // successful reply redraws the page.
        index = 0;

        Debug.Log("------------------------------------------" + json["code"]);
        Debug.Log(json["resp_code"]);
        Debug.Log(json["resp_msg"]);

        if ((int)json["resp_code"] == 0)
        {
            SubjectsLis.Clear();

            foreach (JsonData data in json["datas"])
            {
                Subject subject = new Subject();

                // The content field holds JSON text, so it is parsed a second time to read the A
                // to E option texts.
                JsonData content = JsonMapper.ToObject(data["content"].ToString());

                subject._ModelId = data["modelId"].ToString();
                subject._Title = data["title"].ToString();
                subject._Answer = data["answer"].ToString();
                subject._A = content["A"].ToString();
                subject._B = content["B"].ToString();
                subject._C = content["C"].ToString();
                subject._D = content["D"].ToString();
                subject._E = content["E"].ToString();

                SubjectsLis.Add(subject);
            }

            // Redraws from the first question with the new list.
            Flush();
        }
        else
        {
            Debug.Log("失败");
        }
    }

    void OnClickBtn(Transform transform)
    {
        // The full button name is kept in ClickOption; only its first character becomes the stored
        // answer.
        ClickOption = transform.name;

        string str = CurSubject._Answer + "Btn";
        // Stored on the Subject so SetShowSubject can show this choice again after navigation; for
        // "CBtn" this is "C".
        CurSubject._MyAnswer = transform.name.Substring(0, 1);
        if (transform.name == str)
        {
            transform.GetComponent<ProceduralImage>().color = new Color(222 / 255f, 250f / 255f, 217f / 255f, 255f / 255f);
            transform.Find("Ok").gameObject.SetActive(true);
        }
        else
        {
            transform.GetComponent<ProceduralImage>().color = new Color(250f / 255f, 239f / 255f, 214f / 255f, 255f / 255f);
            transform.Find("No").gameObject.SetActive(true);

            // After a wrong pick, also finds the correct option's button and marks it with its
            // "Ok" child.
            foreach (Button item in Btns)
            {
                if (item.name == str)
                {
                    item.transform.GetComponent<ProceduralImage>().color = new Color(222 / 255f, 250f / 255f, 217f / 255f, 255f / 255f);
                    item.transform.Find("Ok").gameObject.SetActive(true);
                }
            }
        }

        // Locks every option, so each question takes one click until DataInit resets the buttons.
        foreach (Button item in Btns)
        {
            item.interactable = false;
        }
    }

    public override void OnClose()
    {
        base.OnClose();

        // Input is cut at once, while alpha is cleared only when the background fade ends, so the
        // slide-out stays visible.
        this._CanvasGroup.interactable = false;
        this._CanvasGroup.blocksRaycasts = false;

        float y = _RectTransform.Find("Content").GetComponent<RectTransform>().sizeDelta.y;
        // Slides the content to an anchored Y equal to its own height.
        _RectTransform.Find("Content").GetComponent<RectTransform>().DOAnchorPosY(y, _PageSwitchTime).SetEase(Ease.OutQuart);
        _RectTransform.Find("BG").GetComponent<Image>().DOFade(0, _PageSwitchTime).onComplete = () =>
        {
            this._CanvasGroup.alpha = 0;
        };
    }

    public override void OnOpen()
    {
        base.OnOpen();

        this._CanvasGroup.alpha = 1;
        this._CanvasGroup.interactable = true;
        this._CanvasGroup.blocksRaycasts = true;

        // Brings the content back to Y 0 and fades the background up to 0.72 alpha.
        _RectTransform.Find("Content").GetComponent<RectTransform>().DOAnchorPosY(0, _PageSwitchTime).SetEase(Ease.OutQuart);
        _RectTransform.Find("BG").GetComponent<Image>().DOFade(0.72f, _PageSwitchTime);
    }

    public void OnClickPrev()
    {
        // Not clamped here; DataInit hides Prev on the first question and Next on the last, which
        // keeps index in range.
        index--;
        Flush();
    }

    public void OnClickNext()
    {
        index++;
        Flush();
    }

    void Flush()
    {
        // Must run first: SetShowSubject reads the count and Subjects that DataInit sets, and it
        // only re-shows the buttons DataInit hid.
        DataInit();//数据初始化（长度，题目）

        SetShowSubject();//显示下标题目
    }
    /// <summary>
    /// 数据初始化
    /// </summary>
    void DataInit()
    {
        count = SubjectsLis.Count;

        // With no questions this returns before the buttons and arrows are touched, and
        // SetShowSubject then returns too.
        if (count == 0)
        {
            Debug.Log("未找到题目");
            return;
        }
        else if (count == 1)//只有一题
        {
            PrevQuestionBtn.SetActive(false);
            NextQuestionBtn.SetActive(false);
        }
        else if (index == 0)//第一题
        {
            PrevQuestionBtn.SetActive(false);
            NextQuestionBtn.SetActive(true);
        }
        else if (index == (count - 1))//最后一题
        {
            NextQuestionBtn.SetActive(false);
            PrevQuestionBtn.SetActive(true);
        }
        else
        {
            PrevQuestionBtn.SetActive(true);
            NextQuestionBtn.SetActive(true);
        }

        foreach (Button item in Btns)
        {
            //还原选项颜色
            item.transform.GetComponent<ProceduralImage>().color = new Color(1f, 1f, 1f, 1f);

            item.interactable = true;
            // Every option is hidden here; SetShowSubject re-shows only those with non-empty text.
            item.gameObject.SetActive(false);
            item.transform.Find("Ok").gameObject.SetActive(false);
            item.transform.Find("No").gameObject.SetActive(false);
        }

        Title.text = "";
        Subjects = SubjectsLis.ToArray();
    }

    /// <summary>
    /// 显示下标对应题目
    /// </summary>
    void SetShowSubject()
    {
        if (count == 0)
        {
            Debug.Log("未找到要显示的题目");
            return;
        }

        CurSubject = Subjects[index];
        // Progress reads, for index 1 of 5 questions, "2 / 5  题".
        this.Title.text = CurSubject._Title + "( )";
        ProgressText.text = ProgressText.text = (index + 1) + " / " + count + "  题";

        if (CurSubject._A != null && CurSubject._A != "")
        {
            // The option Text's parent is taken to be its button, so this re-shows the button that
            // DataInit hid.
            A.transform.parent.gameObject.SetActive(true);
            A.text = CurSubject._A;
        }
        if (CurSubject._B != null && CurSubject._B != "")
        {
            B.transform.parent.gameObject.SetActive(true);
            B.text = CurSubject._B;
        }
        if (CurSubject._C != null && CurSubject._C != "")
        {
            C.transform.parent.gameObject.SetActive(true);
            C.text = CurSubject._C;
        }
        if (CurSubject._D != null && CurSubject._D != "")
        {
            D.transform.parent.gameObject.SetActive(true);
            D.text = CurSubject._D;
        }
        if (CurSubject._E != null && CurSubject._E != "")
        {
            E.transform.parent.gameObject.SetActive(true);
            E.text = CurSubject._E;
        }

        // An empty or null _MyAnswer means the question has not been answered, and the options
        // stay clickable.
        if (CurSubject._MyAnswer != null && CurSubject._MyAnswer != "")
        {
            // For a correct answer only the correct option is marked; otherwise the chosen option
            // also gets the "No" mark.
            if (CurSubject._MyAnswer == CurSubject._Answer)
            {
                foreach (Button item in Btns)
                {
                    item.interactable = false;

                    if (item.transform.name == (CurSubject._Answer + "Btn"))
                    {
                        item.transform.GetComponent<ProceduralImage>().color = new Color(222 / 255f, 250f / 255f, 217f / 255f, 255f / 255f);
                        item.transform.Find("Ok").gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                foreach (Button item in Btns)
                {
                    item.interactable = false;

                    if (item.transform.name == (CurSubject._Answer + "Btn"))
                    {
                        item.transform.GetComponent<ProceduralImage>().color = new Color(222 / 255f, 250f / 255f, 217f / 255f, 255f / 255f);
                        item.transform.Find("Ok").gameObject.SetActive(true);
                    }
                    if (item.transform.name == (CurSubject._MyAnswer + "Btn"))
                    {
                        item.transform.GetComponent<ProceduralImage>().color = new Color(250f / 255f, 239f / 255f, 214f / 255f, 255f / 255f);
                        item.transform.Find("No").gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private void OnDestroy()
    {

        // Removes the handler so socket replies no longer reach a destroyed page.
        XWebsocket.Ins.DelMsgListener(70000, OnMsg70000);

    }

    void SendMsg70000()
    {

        // Builds a request with message code 70000, the code OnMsg70000 listens for.
        JsonData json = new JsonData();

        json["code"] = 70000;

        json["data"] = new JsonData();
        json["data"]["modelId"] = 1;//练习模式传1，考试模式传2
        XWebsocket.Ins.SendMsg(json);
    }
}
