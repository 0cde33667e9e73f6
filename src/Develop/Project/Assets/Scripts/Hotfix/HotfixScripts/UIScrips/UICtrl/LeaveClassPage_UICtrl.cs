/*
 * Bottom-sheet page that asks the user to confirm leaving the class in HelloState.CurMyClass by
 * retyping a random code. Each shift-in shows the class name and a new five-digit code. The leave
 * button compares the typed code with it, sends message 50004 with the class id on a match, and
 * shows an error otherwise. The 50004 reply shows success or failure and closes the page in both
 * cases. The file also declares EventShowPage, a payload holding a single int.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using LitJson;
using DG.Tweening;

public class LeaveClassPage_UICtrl : HelloPageCtrl
{
    private Button _Mask;
    private RectTransform _Content;
    private Text _Title;
    private InputField _Code;
    private InputField _CodeNum;
    private Button _Submit;

    public override void Init()
    {
        base.Init();
        _Mask = _View["/LeaveClassPage/Mask"].GetComponent<Button>();
        _Content = _View["/LeaveClassPage/BG"] as RectTransform;
        _Title = _View["/LeaveClassPage/BG/Title"].GetComponent<Text>();
        _Code = _View["/LeaveClassPage/BG/SubBG/Code"].GetComponent<InputField>();
        _CodeNum = _View["/LeaveClassPage/BG/SubBG/CodeNum"].GetComponent<InputField>();
        _Submit = _View["/LeaveClassPage/BG/SubBG/LeaveBtn"].GetComponent<Button>();
    }

    void Start()
    {
        _Mask.onClick.AddListener(OnClickMask);
        _Submit.onClick.AddListener(OnClickSubmit);

        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(50004, OnMsg50004);
    }

    void OnDestroy()
    {
        _Mask.onClick.RemoveListener(OnClickMask);
        _Submit.onClick.RemoveListener(OnClickSubmit);

        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(50004, OnMsg50004);
    }

    public override void OnBottomShiftIn()
    {
        base.OnBottomShiftIn();
        // As on the join page, the panel starts at y -1334 and slides to 0, and Flush then fills
        // the title and a fresh code.
        _Content.anchoredPosition = new Vector2(0, -1334);
        _Content.DOAnchorPosY(0, _ShowTime);
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
        Flush();
    }

    public override void OnBottomShiftOut()
    {
        base.OnBottomShiftOut();
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
        _Content.anchoredPosition = new Vector2(0, 0);
        _Content.DOAnchorPosY(-1334, _ShowTime).onComplete = () => {
            _CanvasGroup.alpha = 0;
        };
    }

    void OnClickMask()
    {
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }

    void OnClickSubmit()
    {
        // Exact string comparison: the typed text must match the shown code character for
        // character, e.g. "48213" against "48213". A mismatch sends nothing and keeps the page
        // open with the same code.
        if (_Code.text.Equals(_CodeNum.text))
        {
            //班级ID
            HelloTUnitySingleton<HelloMessage>.Ins.SendMsg50004(HelloTUnitySingleton<HelloState>.Ins.CurMyClass.id);
        }
        else
        {
            EventShowMessage data = new EventShowMessage();
            data.type = HMessageType.ERROR;
            data.title = "错误!";
            data.message = "验证码错误";
            HelloEventSystem.Broadcast(data);
        }
    }

    #region 消息

    void OnMsg50004(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg50004");
        int resp_code = (int)json["resp_code"];
        if (resp_code != 0)
        {
            EventShowMessage data = new EventShowMessage();
            data.type = HMessageType.ERROR;
            data.title = "错误!";
            data.message = "退出班级失败";
            HelloEventSystem.Broadcast(data);
            // Unlike a code mismatch, a server failure closes the page, so the next open shows a
            // new code.
            HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.None);
            return;
        }

        EventShowMessage ok_data = new EventShowMessage();
        ok_data.type = HMessageType.INFO;
        ok_data.title = "成功!";
        ok_data.message = "退出班级成功";
        HelloEventSystem.Broadcast(ok_data);
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }

    #endregion

    void Flush()
    {
        _Title.text = HelloTUnitySingleton<HelloState>.Ins.CurMyClass.name;
        // Range's int overload excludes its upper bound, so codes run from 10000 to 99998 and
        // always have five digits.
        int randNum = UnityEngine.Random.Range(10000, 99999);
        _CodeNum.text = randNum.ToString();
    }
}

public class EventShowPage
{
    public int page;
}
