/*
 * Drives a bar of toolbar buttons for a shown 3D model and keeps each toggle button's
 * on/off/disabled look in step with an integer state field. Other code controls it mostly through
 * HelloEventSystem events, which are registered in Awake and removed in OnDestroy, and each
 * handler forwards to a public Enable or Disable method. Clicks flip a button's state, redraw it
 * through its SetBtn method, and then act on HelloModel, HelloCameraMgr or HelloState, or
 * broadcast record-bar and exercise events. The Record button depends on the AR button: it is only
 * usable while AR is on, so AR must be set before Record.
 */
using UnityEngine;
using UnityEngine.UI;
using Hello;

public class MainBar : MonoBehaviour
{
    /// <summary>
    /// Show and Hide switch these four objects together; the button fields below are not touched by
    /// them.
    /// </summary>
    public GameObject _ObjBG;
    public GameObject _ObjBtnRes;
    public GameObject _ObjLine;
    public GameObject _ObjBtnZone;

    public Button _BtnReset;
    
    public Button _BtnAR;
    public GameObject _BtnARDis;
    public GameObject _BtnAROff;
    public GameObject _BtnAROn;
    /// <summary>
    /// Each toggle button uses one shared encoding: -1 means disabled with the Dis image shown, 0
    /// means enabled and off, and 1 means enabled and on. Every handler writes the field first and
    /// then passes it to the matching SetBtn method, so the field and the visuals stay in step.
    /// </summary>
    public int _BtnARState = -1;

    public Button _BtnRecord;
    public GameObject _BtnRecordDis;
    public GameObject _BtnRecordOff;
    public GameObject _BtnRecordOn;
    public int _BtnRecordState = -1;

    public Button _BtnSplit;
    public GameObject _BtnSplitDis;
    public GameObject _BtnSplitOff;
    public GameObject _BtnSplitOn;
    public int _BtnSplitState = -1;
    
    public Button _BtnAnim;
    public GameObject _BtnAnimDis;
    public GameObject _BtnAnimOff;
    public GameObject _BtnAnimOn;
    public int _BtnAnimState = -1;
    
    public Button _BtnCN;
    public GameObject _BtnCNDis;
    public GameObject _BtnCNOff;
    public GameObject _BtnCNOn;
    public int _BtnCNState = -1;

    /// <summary>
    /// Test has no state field; it is only switched through Button.interactable and has no on/off
    /// look.
    /// </summary>
    public Button _BtnTest;

    void Awake()
    {
        HelloEventSystem.Register<EventDisableBtns>(OnEventDisableBtns);
        HelloEventSystem.Register<EventEnableBtnReset>(OnEventEnableBtnReset);
        HelloEventSystem.Register<EventEnableBtnAR>(OnEventEnableBtnAR);
        HelloEventSystem.Register<EventEnableBtnRecord>(OnEventEnableBtnRecord);
        HelloEventSystem.Register<EventEnableBtnSplit>(OnEventEnableBtnSplit);
        HelloEventSystem.Register<EventEnableBtnAnim>(OnEventEnableBtnAnim);
        HelloEventSystem.Register<EventEnableBtnCN>(OnEventEnableBtnCN);
        HelloEventSystem.Register<EventEnableBtnTest>(OnEventEnableBtnTest);
        HelloEventSystem.Register<EventPlayAnim>(OnEventPlayAnim);
        HelloEventSystem.Register<EventEnableCommonBtn>(OnEventEnableCommonBtn);
        HelloEventSystem.Register<EventRecordClose>(OnEventRecordClose);

        // All buttons start disabled after registration, and they stay that way until an Enable
        // event arrives.
        DisableBtns();
    }

    void OnDestroy()
    {
        // The same eleven handlers registered in Awake are removed here, so the event system keeps
        // no delegates to a destroyed bar.
        HelloEventSystem.UnRegister<EventDisableBtns>(OnEventDisableBtns);
        HelloEventSystem.UnRegister<EventEnableBtnReset>(OnEventEnableBtnReset);
        HelloEventSystem.UnRegister<EventEnableBtnAR>(OnEventEnableBtnAR);
        HelloEventSystem.UnRegister<EventEnableBtnRecord>(OnEventEnableBtnRecord);
        HelloEventSystem.UnRegister<EventEnableBtnSplit>(OnEventEnableBtnSplit);
        HelloEventSystem.UnRegister<EventEnableBtnAnim>(OnEventEnableBtnAnim);
        HelloEventSystem.UnRegister<EventEnableBtnCN>(OnEventEnableBtnCN);
        HelloEventSystem.UnRegister<EventEnableBtnTest>(OnEventEnableBtnTest);
        HelloEventSystem.UnRegister<EventPlayAnim>(OnEventPlayAnim);
        HelloEventSystem.UnRegister<EventEnableCommonBtn>(OnEventEnableCommonBtn);
        HelloEventSystem.UnRegister<EventRecordClose>(OnEventRecordClose);
    }

    public void Show()
    {
        _ObjBG.SetActive(true);
        _ObjBtnRes.SetActive(true);
        _ObjLine.SetActive(true);
        _ObjBtnZone.SetActive(true);
    }

    public void Hide()
    {
        _ObjBG.SetActive(false);
        _ObjBtnRes.SetActive(false);
        _ObjLine.SetActive(false);
        _ObjBtnZone.SetActive(false);
    }

    void OnEventDisableBtns(EventDisableBtns e)
    {
        DisableBtns();
    }
    
    void OnEventEnableBtnReset(EventEnableBtnReset e)
    {
        EnableBtnReset();
    }
    
    void OnEventEnableBtnAR(EventEnableBtnAR e)
    {
        EnableBtnAR();
    }
    
    void OnEventEnableBtnRecord(EventEnableBtnRecord e)
    {
        EnableBtnRecord();
    }
    
    void OnEventEnableBtnSplit(EventEnableBtnSplit e)
    {
        EnableBtnSplit();
    }
    
    void OnEventEnableBtnAnim(EventEnableBtnAnim e)
    {
        EnableBtnAnim();
    }
    
    void OnEventEnableBtnCN(EventEnableBtnCN e)
    {
        EnableBtnCN();
    }

    void OnEventEnableBtnTest(EventEnableBtnTest e)
    {
        EnableBtnTest();
    }

    // the buttons every shown model has (HelloDirector.ShowRes)
    void OnEventEnableCommonBtn(EventEnableCommonBtn e)
    {
        // AR is enabled before Record because EnableBtnRecord reads _BtnARState; if the order were
        // swapped, Record would see the old AR state, for example -1, and stay disabled.
        EnableBtnReset();
        EnableBtnAR();
        EnableBtnRecord();
        EnableBtnCN();
    }

    // the record bar closed itself
    void OnEventRecordClose(EventRecordClose e)
    {
        // Only the button state and its look are resynced here; no EventOnHideRecordBar is
        // broadcast, because the bar is already closed.
        _BtnRecordState = 0;
        SetBtnRecord(_BtnRecordState);
    }

    void OnEventPlayAnim(EventPlayAnim e)
    {
        // The state is forced to 1 even if the button was disabled (-1), so this also makes the
        // Anim button usable and shows it as on while fluid and animation play.
        _BtnAnimState = 1;
        SetBtnAnim(_BtnAnimState);
        
        HelloModel.Ins.PlayFluid();
        HelloModel.Ins.PlayAnim();
    }

    public void DisableBtns()
    {
        // Reset and Test are switched with Button.interactable, while the toggle buttons are
        // switched with Button.enabled inside their SetBtn methods.
        _BtnReset.interactable = false;
        
        _BtnARState = -1;
        SetBtnAR(_BtnARState);
        
        _BtnRecordState = -1;
        SetBtnRecord(_BtnRecordState);
        
        _BtnSplitState = -1;
        SetBtnSplit(_BtnSplitState);
        // The split state -1 is also written to HelloState, so its split flag matches the disabled
        // button.
        HelloState.Ins.SetSplitState(_BtnSplitState);
        
        _BtnAnimState = -1;
        SetBtnAnim(_BtnAnimState);
        
        _BtnCNState = -1;
        SetBtnCN(_BtnCNState);

        _BtnTest.interactable = false;
    }

    public void EnableBtnReset()
    {
        _BtnReset.interactable = true;
    }

    public void EnableBtnAR()
    {
        const int camera_state_raycast = 0;
        const int camera_state_free_screen = 4;
        // Only camera states 0 and 4 map to AR off and on. Any other state leaves _BtnARState as
        // it was, which is -1 after DisableBtns, so the button stays disabled.
        switch (HelloCameraMgr.Ins.GetState())
        {
            case camera_state_raycast:
                _BtnARState = 0;
                SetBtnAR(_BtnARState);
                break;
            case camera_state_free_screen:
                _BtnARState = 1;
                SetBtnAR(_BtnARState);
                break;
        }
    }
    
    public void EnableBtnRecord()
    {
        // Record is enabled (off) only when AR is on. For example, AR 1 gives Record 0, while AR 0
        // or -1 gives Record -1. Any other AR value leaves Record unchanged.
        switch (_BtnARState)
        {
            case -1:
                _BtnRecordState = -1;
                SetBtnRecord(_BtnRecordState);
                break;
            case 0:
                _BtnRecordState = -1;
                SetBtnRecord(_BtnRecordState);
                break;
            case 1:
                _BtnRecordState = 0;
                SetBtnRecord(_BtnRecordState);
                break;
        }
    }
    
    public void EnableBtnSplit()
    {
        _BtnSplitState = 0;
        SetBtnSplit(_BtnSplitState);
    }
    
    public void EnableBtnAnim()
    {
        _BtnAnimState = 0;
        SetBtnAnim(_BtnAnimState);
    }
    
    public void EnableBtnCN()
    {
        // CnOrEn true is shown as the CN button on (1) and false as off (0), so the button
        // reflects the current language flag.
        if (HelloState.Ins.CnOrEn)
        {
            _BtnCNState = 1;
            SetBtnCN(_BtnCNState);
        }
        else
        {
            _BtnCNState = 0;
            SetBtnCN(_BtnCNState);
        }
    }

    public void EnableBtnTest()
    {
        _BtnTest.interactable = true;
    }

    public void OnClickBtnRes()
    {
        Debug.Log("OnClickBtnRes");

        // With a current book the chapter page opens; without one, a message is sent first and the
        // course page opens.
        if (HelloState.Ins.CurBook != null)
        {
            HelloPage.Ins.ShowSecondaryPage("ChapterPage", PageOpenAndCloseType.Normal);
        }
        else
        {
            HelloMessage.Ins.SendMsg30000();
            HelloPage.Ins.ShowSecondaryPage("CoursePage", PageOpenAndCloseType.Normal);
        }
    }
    
    public void OnClickBtnBack()
    {
        HelloDirector.Ins.ClearModel();
        // The model is cleared before the stashed pages are popped, and ShowMainAll then restores
        // the main pages.
        HelloPage.Ins.StashPop(PageOpenAndCloseType.Stash, PageOpenAndCloseType.Stash);
        HelloPage.Ins.ShowMainAll(); // the main pages the 3D courseware page hid (PageClone_Ctrl)
    }

    public void OnClickBtnReset()
    {
        Debug.Log("OnClickBtnReset");

        HelloModel.Ins.Reset();
        HelloCameraMgr.Ins.ResetCamera();
    }

    public void OnClickBtnResetForPPT()
    {
        Debug.Log("OnClickBtnResetForPPT");

        HelloModel.Ins.Reset();
        // This differs from OnClickBtnReset only in which camera reset is called.
        HelloCameraMgr.Ins.ResetCameraForPPT();
    }

    public void OnClickBtnAR()
    {
        Debug.Log("OnClickBtnAR");

        // Clicks on a disabled (-1) button do nothing, even though SetBtnAR(-1) already disables
        // the Button component.
        if (_BtnARState < 0)
        {
            return;
        }
        else if (_BtnARState == 0)
        {
            _BtnARState = 1;
            SetBtnAR(_BtnARState);

            _BtnRecordState = 0;
            SetBtnRecord(_BtnRecordState);

            // Set3D(4) and Set3D(0) use the same numbers as camera_state_free_screen and
            // camera_state_raycast in EnableBtnAR, so a later EnableBtnAR reads back the AR state
            // set here.
            HelloCameraMgr.Ins.Set3D(4);
        }
        else
        {
            _BtnARState = 0;
            SetBtnAR(_BtnARState);

            // Any open record bar is hidden before the Record button is disabled, so turning AR
            // off never leaves the bar showing with an unusable button.
            HelloEventSystem.Broadcast(new EventOnHideRecordBar());
            
            _BtnRecordState = -1;
            SetBtnRecord(_BtnRecordState);

            HelloCameraMgr.Ins.Set3D(0);
        }
    }

    public void OnClickBtnRecord()
    {
        Debug.Log("OnClickBtnRecord");

        if (_BtnRecordState < 0)
        {
            return;
        }
        else if (_BtnRecordState == 0)
        {
            _BtnRecordState = 1;
            SetBtnRecord(_BtnRecordState);

            // Record on shows the record bar and Record off hides it; only the events are
            // broadcast here, and the bar itself handles them.
            HelloEventSystem.Broadcast(new EventOnShowRecordBar());
        }
        else
        {
            _BtnRecordState = 0;
            SetBtnRecord(_BtnRecordState);

            HelloEventSystem.Broadcast(new EventOnHideRecordBar());
        }
    }

    public void OnClickBtnSplit()
    {
        Debug.Log("OnClickBtnSplit");

        if (_BtnSplitState < 0)
        {
            return;
        }
        else if (_BtnSplitState == 0)
        {
            _BtnSplitState = 1;
            SetBtnSplit(_BtnSplitState);
            // HelloState receives the same 0/1 value as the button, keeping the shared split flag
            // in step with the toggle.
            HelloState.Ins.SetSplitState(1);
        }
        else
        {
            _BtnSplitState = 0;
            SetBtnSplit(_BtnSplitState);
            HelloState.Ins.SetSplitState(0);
        }
    }

    public void OnClickBtnAnim()
    {
        Debug.Log("OnClickBtnAnim");

        if (_BtnAnimState < 0)
        {
            return;
        } else if (_BtnAnimState == 0)
        {
            _BtnAnimState = 1;
            SetBtnAnim(_BtnAnimState);
            
            // Turning on starts fluid then animation, and turning off stops both in the same
            // order, so the two always run together.
            HelloModel.Ins.PlayFluid();
            HelloModel.Ins.PlayAnim();
        }
        else
        {
            _BtnAnimState = 0;
            SetBtnAnim(_BtnAnimState);
            
            HelloModel.Ins.StopFluid();
            HelloModel.Ins.StopAnim();
        }
    }

    public void OnClickBtnCN()
    {
        Debug.Log("OnClickBtnCN");

        if (_BtnCNState < 0)
        {
            return;
        }
        else if (_BtnCNState == 0)
        {
            _BtnCNState = 1;
            SetBtnCN(_BtnCNState);

            // The language flag is written here so that a later EnableBtnCN restores the button in
            // the same on/off position.
            HelloState.Ins.CnOrEn = true;
        }
        else
        {
            _BtnCNState = 0;
            SetBtnCN(_BtnCNState);
            
            HelloState.Ins.CnOrEn = false;
        }
    }

    public void OnClickBtnTest()
    {
        Debug.Log("OnClickBtnTest");

        // Test only broadcasts; whatever shows the exercise reacts to EventShowExercise.
        HelloEventSystem.Broadcast(new EventShowExercise());
    }

    /// <summary>
    /// Maps a state to the Button's enabled flag and to which of the Dis, Off and On images is
    /// active. Values other than -1, 0 and 1 change nothing, and the three SetBtn methods below
    /// follow the same layout.
    /// </summary>
    void SetBtnAR(int state)
    {
        switch (state)
        {
            case -1:
                _BtnAR.enabled = false;
                _BtnARDis.gameObject.SetActive(true);
                _BtnAROff.gameObject.SetActive(false);
                _BtnAROn.gameObject.SetActive(false);
                break;
            case 0:
                _BtnAR.enabled = true;
                _BtnARDis.gameObject.SetActive(false);
                _BtnAROff.gameObject.SetActive(true);
                _BtnAROn.gameObject.SetActive(false);
                break;
            case 1:
                _BtnAR.enabled = true;
                _BtnARDis.gameObject.SetActive(false);
                _BtnAROff.gameObject.SetActive(false);
                _BtnAROn.gameObject.SetActive(true);
                break;
        }
    }
    
    void SetBtnRecord(int state)
    {
        switch (state)
        {
            case -1:
                _BtnRecord.enabled = false;
                _BtnRecordDis.gameObject.SetActive(true);
                _BtnRecordOff.gameObject.SetActive(false);
                _BtnRecordOn.gameObject.SetActive(false);
                break;
            case 0:
                _BtnRecord.enabled = true;
                _BtnRecordDis.gameObject.SetActive(false);
                _BtnRecordOff.gameObject.SetActive(true);
                _BtnRecordOn.gameObject.SetActive(false);
                break;
            case 1:
                _BtnRecord.enabled = true;
                _BtnRecordDis.gameObject.SetActive(false);
                _BtnRecordOff.gameObject.SetActive(false);
                _BtnRecordOn.gameObject.SetActive(true);
                break;
        }
    }
    
    void SetBtnSplit(int state)
    {
        switch (state)
        {
            case -1:
                _BtnSplit.enabled = false;
                _BtnSplitDis.gameObject.SetActive(true);
                _BtnSplitOff.gameObject.SetActive(false);
                _BtnSplitOn.gameObject.SetActive(false);
                break;
            case 0:
                _BtnSplit.enabled = true;
                _BtnSplitDis.gameObject.SetActive(false);
                _BtnSplitOff.gameObject.SetActive(true);
                _BtnSplitOn.gameObject.SetActive(false);
                break;
            case 1:
                _BtnSplit.enabled = true;
                _BtnSplitDis.gameObject.SetActive(false);
                _BtnSplitOff.gameObject.SetActive(false);
                _BtnSplitOn.gameObject.SetActive(true);
                break;
        }
    }

    void SetBtnAnim(int state)
    {
        switch (state)
        {
            case -1:
                _BtnAnim.enabled = false;
                _BtnAnimDis.gameObject.SetActive(true);
                _BtnAnimOff.gameObject.SetActive(false);
                _BtnAnimOn.gameObject.SetActive(false);
                break;
            case 0:
                _BtnAnim.enabled = true;
                _BtnAnimDis.gameObject.SetActive(false);
                _BtnAnimOff.gameObject.SetActive(true);
                _BtnAnimOn.gameObject.SetActive(false);
                break;
            case 1:
                _BtnAnim.enabled = true;
                _BtnAnimDis.gameObject.SetActive(false);
                _BtnAnimOff.gameObject.SetActive(false);
                _BtnAnimOn.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// CN uses the same -1/0/1 layout as the other toggles; here 1 (On) stands for CnOrEn true.
    /// </summary>
    void SetBtnCN(int state)
    {
        switch (state)
        {
            case -1:
                _BtnCN.enabled = false;
                _BtnCNDis.gameObject.SetActive(true);
                _BtnCNOff.gameObject.SetActive(false);
                _BtnCNOn.gameObject.SetActive(false);
                break;
            case 0:
                _BtnCN.enabled = true;
                _BtnCNDis.gameObject.SetActive(false);
                _BtnCNOff.gameObject.SetActive(true);
                _BtnCNOn.gameObject.SetActive(false);
                break;
            case 1:
                _BtnCN.enabled = true;
                _BtnCNDis.gameObject.SetActive(false);
                _BtnCNOff.gameObject.SetActive(false);
                _BtnCNOn.gameObject.SetActive(true);
                break;
        }
    }
}
