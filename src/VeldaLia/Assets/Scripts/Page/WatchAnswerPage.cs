using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

// The questions of a finished exercise group (90001) with the options the student chose, one at a time,
// laid out as AnswerQuestionPage but read only.
public class WatchAnswerPage : _BasePage
{
    public Text label;
    public Text Title;

    public Text AText;
    public Text BText;
    public Text CText;
    public Text DText;
    public Text EText;

    public Button ABtn;
    public Button BBtn;
    public Button CBtn;
    public Button DBtn;
    public Button EBtn;

    public GameObject NextQuestionBtn;
    public GameObject PrevQuestionBtn;
    public Text ProgressText;

    private List<Question> _Questions = new List<Question>();
    private int i = 0;

    public override void Awake()
    {
        base.Awake();
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        XWebsocket.Ins.AddMsgListener(90001, OnMsg90001);
    }

    private void OnDestroy()
    {
        XWebsocket.Ins.DelMsgListener(90001, OnMsg90001);
    }

    private void OnMsg90001(JsonData json)
    {
        if ((int)json["resp_code"] != 0)
            return;

        _Questions.Clear();
        foreach (JsonData data in json["datas"])
        {
            Question question = new Question();
            question._ID = data["id"].ToString();
            question._Title = data["title"].ToString();
            question._Type = data.ContainsKey("type") && data["type"] != null ? data["type"].ToString() : "单选题";

            JsonData jd = JsonMapper.ToObject(data["content"].ToString());
            question._A = jd.ContainsKey("A") && jd["A"] != null ? jd["A"].ToString() : "";
            question._B = jd.ContainsKey("B") && jd["B"] != null ? jd["B"].ToString() : "";
            question._C = jd.ContainsKey("C") && jd["C"] != null ? jd["C"].ToString() : "";
            question._D = jd.ContainsKey("D") && jd["D"] != null ? jd["D"].ToString() : "";
            question._E = jd.ContainsKey("E") && jd["E"] != null ? jd["E"].ToString() : "";

            // the options handed in, as letters ("AC") or as the JSON list they were sent in
            if (data.ContainsKey("myAnswer") && data["myAnswer"] != null)
            {
                foreach (char c in data["myAnswer"].ToString())
                {
                    if (c >= 'A' && c <= 'E')
                        question._MyAnswer.Add(c.ToString());
                }
            }
            _Questions.Add(question);
        }

        i = 0;
        Flush();
    }

    private void Flush()
    {
        int count = _Questions.Count;
        if (count == 0)
            return;

        PrevQuestionBtn.SetActive(i > 0);
        NextQuestionBtn.SetActive(i < count - 1);
        ProgressText.text = "" + (i + 1) + " / " + count + "  题";

        Question q = _Questions[i];
        label.text = q._Type;
        Title.text = q._Title + "(  )";
        SetOption(ABtn, AText, q._A, q._MyAnswer.Contains("A"));
        SetOption(BBtn, BText, q._B, q._MyAnswer.Contains("B"));
        SetOption(CBtn, CText, q._C, q._MyAnswer.Contains("C"));
        SetOption(DBtn, DText, q._D, q._MyAnswer.Contains("D"));
        SetOption(EBtn, EText, q._E, q._MyAnswer.Contains("E"));
    }

    // an option is shown if it has a text, marked if the student chose it
    private void SetOption(Button btn, Text text, string option, bool chosen)
    {
        text.transform.parent.gameObject.SetActive(option != "");
        text.text = option;
        btn.GetComponent<ProceduralImage>().color = chosen ? new Color(0.8588f, 0.9764f, 1f, 1f) : new Color(1f, 1f, 1f, 1f);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        _CanvasGroup.DOFade(1, 1f);
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
    }

    public override void OnClose()
    {
        base.OnClose();
        _CanvasGroup.DOFade(0, 1f);
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    public void OnClickNext()
    {
        i++;
        Flush();
    }

    public void OnClickPrev()
    {
        i--;
        Flush();
    }

    public void OnClickReturn()
    {
        TSubUnitySingleton<PageMgr>.Ins.Close();
    }
}
