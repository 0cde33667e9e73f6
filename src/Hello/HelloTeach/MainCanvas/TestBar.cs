/*
 * Shows the current model's exercises one at a time. Show loads the list for
 * HelloState.CurModelKey, falling back to an empty list, and returns to the first question.
 * Reflesh redraws the question, the options that have text and the previous and next buttons from
 * _Index. Option buttons map to letters by their position, and a click checks that letter against
 * the answer string.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The quiz on the shown model (its exercise file, HelloState.GetExercise): one question at a time; choosing an option tells
// whether it is right and gives the answer. Closing it broadcasts EventHideExercise, on which its page hides it.
public class TestBar : MonoBehaviour
{
    public TextMeshProUGUI _No;
    public TextMeshProUGUI _Title;
    public Button[] _Options; // A..E, each with its text in a child
    public TextMeshProUGUI _Result;
    public Button _BtnLast;
    public Button _BtnNext;
    public Button _BtnClose;

    private List<ExerciseEntry> _Exercises = new List<ExerciseEntry>();
    private int _Index;

    void Awake()
    {
        for (int i = 0; i < _Options.Length; i++)
        {
            // Button i gets the letter 'A'+i, so the fourth button is "D". The per-iteration copy
            // lets each lambda keep its own letter instead of sharing the loop's i.
            string option = ((char)('A' + i)).ToString();
            _Options[i].onClick.AddListener(() => OnClickOption(option));
        }
        _BtnLast.onClick.AddListener(OnClickLast);
        _BtnNext.onClick.AddListener(OnClickNext);
        _BtnClose.onClick.AddListener(OnClickClose);
    }

    void OnDestroy()
    {
        // RemoveAllListeners is used because the option lambdas have no reference that
        // RemoveListener could match.
        foreach (Button btn in _Options)
            btn.onClick.RemoveAllListeners();
        _BtnLast.onClick.RemoveListener(OnClickLast);
        _BtnNext.onClick.RemoveListener(OnClickNext);
        _BtnClose.onClick.RemoveListener(OnClickClose);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        _Exercises = HelloState.Ins.GetExercise(HelloState.Ins.CurModelKey) ?? new List<ExerciseEntry>();
        _Index = 0;
        Reflesh();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void Reflesh()
    {
        _Result.text = "";
        if (_Exercises.Count == 0)
        {
            _No.text = "0/0";
            _Title.text = "";
            foreach (Button btn in _Options)
                btn.gameObject.SetActive(false);
            return;
        }

        ExerciseEntry ee = _Exercises[_Index];
        _No.text = (_Index + 1) + "/" + _Exercises.Count;
        _Title.text = ee.title;
        // There are five texts, so _Options can hold at most five buttons. A null or empty text
        // hides its option.
        string[] texts = { ee.A, ee.B, ee.C, ee.D, ee.E };
        for (int i = 0; i < _Options.Length; i++)
        {
            _Options[i].gameObject.SetActive(!string.IsNullOrEmpty(texts[i]));
            _Options[i].GetComponentInChildren<TextMeshProUGUI>(true).text = texts[i];
        }
        _BtnLast.gameObject.SetActive(_Index > 0);
        // Next shows only when a later question exists; with 3 questions and _Index at 2, it is
        // hidden.
        _BtnNext.gameObject.SetActive(_Index < _Exercises.Count - 1);
    }

    void OnClickOption(string option)
    {
        string answer = _Exercises[_Index].answer;
        // Contains lets one answer name several letters, so an answer of "AC" marks both A and C
        // as right.
        _Result.text = (answer.Contains(option) ? "回答正确！" : "回答错误！") + "答案：" + answer;
    }

    void OnClickLast()
    {
        if (_Index > 0)
        {
            _Index--;
            Reflesh();
        }
    }

    void OnClickNext()
    {
        if (_Index < _Exercises.Count - 1)
        {
            _Index++;
            Reflesh();
        }
    }

    void OnClickClose()
    {
        HelloEventSystem.Broadcast(new EventHideExercise());
    }
}
