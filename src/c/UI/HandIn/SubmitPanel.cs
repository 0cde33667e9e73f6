/*
 * Hand-in confirmation panel. Each time it is shown, it counts the answered questions in the
 * shared StudentInfo and shows progress and the number left. Submitting sends every answer in
 * message 11000, closes the current page and hides itself.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class SubmitPanel : MonoBehaviour
{
    public Text Tip;
    public Image ProgressImage;
    public Text Text2;

    float TotalCount;
    float CompleteCount;
    public void OnEnable()
    {
        CompleteCount = 0;
        TotalCount = TSingleton<StudentInfo>.Ins.Questions.Count;
        // A question counts as answered when its _MyAnswer list has at least one entry.
        foreach (var item in TSingleton<StudentInfo>.Ins.Questions.Values)
        {
            if (item._MyAnswer.Count != 0)
            {
                CompleteCount++;
            }
        }

        if (CompleteCount == TotalCount)
        {
            Tip.text = "你已完成答题，确认交卷？";
        }
        else
        {
            Tip.text = "你还有未答题，确认交卷？";
        }

        // Counts are floats, so this is a true fraction: 3 of 4 answered gives 0.75 fill and the
        // text "1道".
        ProgressImage.fillAmount = CompleteCount / TotalCount;
        Text2.text = (TotalCount - CompleteCount).ToString() + "道";
    }

    public void OnClickSubmit()
    {
        SendMsg11000();
        TSubUnitySingleton<PageMgr>.Ins.Close(PageOpenAndCloseType.None);
        gameObject.SetActive(false);
    }
    public void OnClickContinue()
    {
        gameObject.SetActive(false);
    }
    #region 11000 添加答题记录
    private void SendMsg11000()
    {
        JsonData jd = new JsonData();

        // The code is set as the string "11000", whereas the class panels send an int code.
        jd["code"] = "11000";

        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["exerciseClassId"] = TSingleton<StudentInfo>.Ins._CurExerciseGroupID;
        jd["data"]["result"] = new JsonData();

        int index = 0;
        foreach (var item in TSingleton<StudentInfo>.Ins.Questions.Values)
        {
            index++;
            JsonData jd1 = new JsonData();
            jd1["id"] = item._ID;
            // qid is the 1-based position in the dictionary's enumeration order, not a key stored
            // on the question.
            jd1["qid"] = index.ToString();
            JsonData list = new JsonData();
            foreach (var one in item._MyAnswer)
            {
                list.Add(one);
            }
            // The answer list is serialized into a JSON string, so "answer" is a string field
            // holding an array's JSON text, not a nested array.
            jd1["answer"] = list.ToJson();
            jd["data"]["result"].Add(jd1);
        }

        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(jd);
    }
    #endregion
}
