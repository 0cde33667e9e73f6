/*
 * Hosts the main screen's toolbars and switches them in response to broadcast events. _State
 * chooses between MainBar (false) and ObjBar (true) through Show: one is shown and the other
 * hidden on open and on every ObjBar event. RecordBar and TestBar are shown and hidden
 * independently by their own events. Awake hides all four bars and registers seven event handlers,
 * and OnDestroy removes the same seven.
 */
using UnityEngine;
using DG.Tweening;
using Hello;

public class PageMain : HelloPageBase
{
    private bool _State;

    private MainBar _MainBarSrc;
    private ObjBar _ObjBarSrc;
    private RecordBar _RecordBarSrc;
    private TestBar _TestBarSrc;

    private RectTransform _ScreenShotSelf;

    private ScreenShot _ScreenShotCtrl;

    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1f;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        // Every open starts on the main toolbar, whatever was showing when the page last closed.
        _State = false;
        Show(_State);
    }

    public override void OnClose()
    {
        _CanvasGroup.alpha = 0f;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    public override void OnStashOut()
    {
        // Input is cut at once, but alpha drops only after the slide finishes, so the page stays
        // visible while it moves off.
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;

        _Self.anchoredPosition = new Vector2(0, 0);
        _Self.DOAnchorPosX(-_ScreenWidth, _ShowTime).onComplete = () =>
        {
            _CanvasGroup.alpha = 0f;
        };
    }

    public override void OnStashIn()
    {
        // The page is visible from the start of the slide; input comes back only when the tween
        // completes.
        _CanvasGroup.alpha = 1f;

        _Self.anchoredPosition = new Vector2(-_ScreenWidth, 0);
        _Self.DOAnchorPosX(0, _ShowTime).onComplete = () =>
        {
            _CanvasGroup.interactable = true;
            _CanvasGroup.blocksRaycasts = true;
        };
    }

    private void Awake()
    {
        Init();

        HelloPage.Load(gameObject.name, this);

        _MainBarSrc = _View["/PageMain/MainBar"].GetComponent<MainBar>();
        _MainBarSrc.Hide();

        _ObjBarSrc = _View["/PageMain/ObjBar"].GetComponent<ObjBar>();
        _ObjBarSrc.Hide();

        _RecordBarSrc = _View["/PageMain/RecordBar"].GetComponent<RecordBar>();
        _RecordBarSrc.Hide();

        _TestBarSrc = _View["/PageMain/TestBar"].GetComponent<TestBar>();
        _TestBarSrc.Hide();

        HelloEventSystem.Register<EventOnShowObjBar>(OnEventOnShowObjBar);
        HelloEventSystem.Register<EventOnHideObjBar>(OnEventOnHideObjBar);
        HelloEventSystem.Register<EventOnCloseObjBar>(OnEventOnCloseObjBar);

        HelloEventSystem.Register<EventOnShowRecordBar>(OnEventOnShowRecordBar);
        HelloEventSystem.Register<EventOnHideRecordBar>(OnEventOnHideRecordBar);

        HelloEventSystem.Register<EventShowExercise>(OnEventShowExercise);
        HelloEventSystem.Register<EventHideExercise>(OnEventHideExercise);
    }

    private void OnDestroy()
    {
        HelloEventSystem.UnRegister<EventOnShowObjBar>(OnEventOnShowObjBar);
        HelloEventSystem.UnRegister<EventOnHideObjBar>(OnEventOnHideObjBar);
        HelloEventSystem.UnRegister<EventOnCloseObjBar>(OnEventOnCloseObjBar);

        HelloEventSystem.UnRegister<EventOnShowRecordBar>(OnEventOnShowRecordBar);
        HelloEventSystem.UnRegister<EventOnHideRecordBar>(OnEventOnHideRecordBar);

        HelloEventSystem.UnRegister<EventShowExercise>(OnEventShowExercise);
        HelloEventSystem.UnRegister<EventHideExercise>(OnEventHideExercise);
    }

    private void OnEventOnShowObjBar(EventOnShowObjBar e)
    {
        _State = true;
        Show(_State); 

        // The event's name goes through HelloUtils.GetShowName before ObjBar receives it.
        _ObjBarSrc.OnClickObject(HelloTUnitySingleton<HelloUtils>.Ins.GetShowName(e.name));
    }

    private void OnEventOnHideObjBar(EventOnHideObjBar e)
    {
        _State = false;
        Show(_State);
    }

    private void OnEventOnCloseObjBar(EventOnCloseObjBar e)
    {
        // Unlike the hide event, closing also deselects the current object in HelloModel.
        _State = false; 
        Show(_State);

        HelloTUnitySingleton<HelloModel>.Ins.CancelSelectCurObject();
    }

    private void OnEventOnShowRecordBar(EventOnShowRecordBar e)
    {
        // Recording starts after the bar is shown and stops before it is hidden.
        _RecordBarSrc.Show();
        _RecordBarSrc.StartRecord();
    }

    private void OnEventOnHideRecordBar(EventOnHideRecordBar e)
    {
        _RecordBarSrc.StopRecord();
        _RecordBarSrc.Hide();
    }

    private void OnEventShowExercise(EventShowExercise e)
    {
        _TestBarSrc.Show();
    }

    private void OnEventHideExercise(EventHideExercise e)
    {
        _TestBarSrc.Hide();
    }


    /// <summary>
    /// true switches to the object toolbar and false back to the main one; each call shows one of
    /// the pair and hides the other.
    /// </summary>
    private void Show(bool state)
    {
        if (state)
        {   // 切换到Obj工具栏
            _MainBarSrc.Hide();
            _ObjBarSrc.Show();
        }
        else
        {   // 切换到 Main
            _MainBarSrc.Show();
            _ObjBarSrc.Hide();
        }
    }
}
