/*
 * Bottom-sheet page that confirms joining the class held in HelloState.CurOtherClass. Init looks
 * up the mask, the sliding panel, the name label and the join button in the view. Start wires the
 * clicks and the handler for websocket message 50003, and OnDestroy removes the same ones.
 * Shifting in slides the panel up and shows the class name, and the join button sends that class's
 * id. The reply either reports failure and leaves the page open, or reports success and closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using LitJson;
using DG.Tweening;

public class JoinClassPage_UICtrl : HelloPageCtrl
{
    private Button _Mask;
    private RectTransform _Content;
    private Text _ClassName;
    private Button _Submit;

    public override void Init()
    {
        base.Init();
        _Mask = _View["/JoinClassPage/Mask"].GetComponent<Button>();
        _Content = _View["/JoinClassPage/BG"] as RectTransform;
        _ClassName = _View["/JoinClassPage/BG/SubBG/ClassName"].GetComponent<Text>();
        _Submit = _View["/JoinClassPage/BG/SubBG/JoinBtn"].GetComponent<Button>();
    }

    void Start()
    {
        _Mask.onClick.AddListener(OnClickMask);
        _Submit.onClick.AddListener(OnClickSubmit);

        HelloTUnitySingleton<HelloWebsocket>.Ins.AddMsgListener(50003, OnMsg50003);
    }

    void OnDestroy()
    {
        _Mask.onClick.RemoveListener(OnClickMask);
        _Submit.onClick.RemoveListener(OnClickSubmit);

        HelloTUnitySingleton<HelloWebsocket>.Ins.DelMsgListener(50003, OnMsg50003);
    }

    public override void OnBottomShiftIn()
    {
        base.OnBottomShiftIn();
        // The panel is reset to y -1334 before it tweens to 0 over _ShowTime, so every open
        // replays the slide from the same start.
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
        // Input is cut off at once, but alpha drops to 0 only when the slide-out tween completes,
        // so the panel stays visible while it moves.
        _Content.DOAnchorPosY(-1334, _ShowTime).onComplete = () => {
            _CanvasGroup.alpha = 0;
        };
    }

    void OnClickMask()
    {
        // Tapping outside the panel closes this secondary page without sending anything.
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }

    void OnClickSubmit()
    {
        //班级ID
        HelloTUnitySingleton<HelloMessage>.Ins.SendMsg50003(HelloTUnitySingleton<HelloState>.Ins.CurOtherClass.id);
    }

    void Flush()
    {
        _ClassName.text = HelloTUnitySingleton<HelloState>.Ins.CurOtherClass.name;
    }

    #region 消息

    void OnMsg50003(JsonData json)
    {
        HelloDebugger.Log("----------------------------------------- OnMsg50003");
        int resp_code = (int)json["resp_code"];
        // Any nonzero resp_code counts as failure; the page stays open so the user can press join
        // again.
        if (resp_code != 0)
        {
            EventShowMessage data = new EventShowMessage();
            data.type = HMessageType.ERROR;
            data.title = "错误!";
            data.message = "加入班级失败";
            HelloEventSystem.Broadcast(data);
            return;
        }

        EventShowMessage ok_data = new EventShowMessage();
        ok_data.type = HMessageType.INFO;
        ok_data.title = "成功!";
        ok_data.message = "加入班级成功";
        HelloEventSystem.Broadcast(ok_data);
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }

    #endregion
}
