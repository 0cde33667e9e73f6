/*
 * Confirmation panel for an exercise group. SetData fills the title, the count and the
 * type-specific wording, and decides whether Start can be clicked. Starting opens
 * AnswerQuestionPage, hides the panel and sends the same 90001 message as the group row.
 */
using UnityEngine;
using UnityEngine.UI;
using HelloX;

public class StartAnswerPanel : MonoBehaviour
{
    public Text Title;
    public Text NumShow;
    public Text Tip;
    public Text StartBtnText;
    
    private ExerciseGroup _exGroup;

    public Button StartBtn;

    public void SetData(ExerciseGroup exGroup)
    {
        this._exGroup = exGroup;
        Title.text = exGroup._TaskName;
        NumShow.text = exGroup._Total+"道";
        // Types "1" (preview) and "2" (test) set the wording; any other type keeps whatever text
        // the previous group left.
        if (_exGroup._Type == "1")
        {
            Tip.text = "预习题目包含:";
            StartBtnText.text = "开始预习";
        }
        else if(_exGroup._Type=="2")
        {
            Tip.text = "测试题目包含:";
            StartBtnText.text = "开始测试";
        }

        // Flag "2" means answering has not opened yet, so a level-1 message is shown and Start is
        // disabled. Otherwise Start is enabled only for a positive total, and int.Parse throws if
        // _Total is not an integer string.
        if (exGroup._Flag == "2")
        {
            EventSystemType.Broadcast<EventOnMessage>(new EventOnMessage { _Content ="未到答题时间", _Level = 1 });
            StartBtn.interactable = false;
        }
        else if (int.Parse(exGroup._Total)<=0)
        {
            StartBtn.interactable = false;
        }
        else
        {
            StartBtn.interactable = true;
        }
    }

    public void OnClickReturn()
    {
        gameObject.SetActive(false);
    }

    public void OnClickStartPreview()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open("AnswerQuestionPage", PageOpenAndCloseType.Normal);
        gameObject.SetActive(false);

        SendMsg90001();
    }

    private void SendMsg90001()
    {
        LitJson.JsonData json = new LitJson.JsonData();
        json["code"] = "90001";
        json["data"] = new LitJson.JsonData();
        json["data"].SetJsonType(LitJson.JsonType.Object);
        json["data"]["id"] = _exGroup._ID;
        json["data"]["flag"] = _exGroup._Flag;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }
}
