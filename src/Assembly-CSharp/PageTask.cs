/*
 * Runs a multiple-choice assignment page. Depending on the current task's flag, it either asks the
 * user to start or goes straight to the questions, which it requests with message 70001. The 70001
 * handler rebuilds _TestInfoList, and ClearTestInfo followed by SetTestInfo draws the question at
 * _CurIndex. With flag 0 the user's picks are stored in each item's curAnswer; with flag 1 the
 * options are marked right or wrong and the answer and notes are shown. In answer mode, confirming
 * opens a summary built by Statistic, and its OK button submits the list with message 80000. When
 * that succeeds, the page closes and sends a follow-up request chosen by the current task type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using DG.Tweening.Core;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Hello;


/// <summary>
/// 任务页面
/// </summary>
public class PageTask : HelloPageBase {
    //------------------------------------ 作业提示页面 ------------------------------------//
    public CanvasGroup _StartDialog;
    public TextMeshProUGUI _StartDialogTitle;
    public TextMeshProUGUI _StartDialogTips;
    public Button _StartDialogCancel;
    public Button _StartDialogOK;

    //------------------------------------ 习题页面 ------------------------------------//

    public CanvasGroup _TestDialog;
    public GameObject _TestDialogBottom; //底部按钮栏
    public RectTransform _TestDialogBottomContent; //底部按钮栏

    public TextMeshProUGUI _TestDialogNum; //题号
    public TextMeshProUGUI _TestDialogType; //类型
    public TextMeshProUGUI _TestDialogTitle; //标题

    //------------------------------ 选项A
    public RectTransform _TestDialogA_RT;
    public Button _TestDialogA;
    public GameObject _TestDialogARight; //选项正确
    public GameObject _TestDialogAWrong; // 选项错误
    public GameObject _TestDialogASelect; //选中
    public TextMeshProUGUI _TestDialogAContent;

    //------------------------------ 选项B
    public RectTransform _TestDialogB_RT;
    public Button _TestDialogB;
    public GameObject _TestDialogBRight; //选项正确
    public GameObject _TestDialogBWrong; // 选项错误
    public GameObject _TestDialogBSelect; //选中
    public TextMeshProUGUI _TestDialogBContent;

    //------------------------------ 选项C
    public RectTransform _TestDialogC_RT;
    public Button _TestDialogC;
    public GameObject _TestDialogCRight; //选项正确
    public GameObject _TestDialogCWrong; // 选项错误
    public GameObject _TestDialogCSelect; //选中
    public TextMeshProUGUI _TestDialogCContent;

    //------------------------------ 选项D
    public RectTransform _TestDialogD_RT;
    public Button _TestDialogD;
    public GameObject _TestDialogDRight; //选项正确
    public GameObject _TestDialogDWrong; // 选项错误
    public GameObject _TestDialogDSelect; //选中
    public TextMeshProUGUI _TestDialogDContent;

    //------------------------------ 选项E
    public RectTransform _TestDialogE_RT;
    public Button _TestDialogE;
    public GameObject _TestDialogERight; //选项正确
    public GameObject _TestDialogEWrong; // 选项错误
    public GameObject _TestDialogESelect; //选中
    public TextMeshProUGUI _TestDialogEContent;

    public GameObject _Ans; //答案和我的答案

    public TextMeshProUGUI _MyAns; //我的答案
    public TextMeshProUGUI _RightAns; //答案
    public TextMeshProUGUI _Notes; //自定义解析

    public Button _BtnLast; //上一题，下一题，确定

    public Button _BtnNext;
    public Button _BtnConfirm;

    //---------------------------------- 交卷二次确认弹窗 -------------------------------------//

    public CanvasGroup _EndDialog;
    public TextMeshProUGUI _EndDialogTitle;
    public UnityEngine.UI.ProceduralImage.ProceduralImage _EndDialogPer;
    public TextMeshProUGUI _EndDialogPerNum;
    public TextMeshProUGUI _EndDialogTips;
    public Button _EndDialogBtnOK;
    public Button _EndDialogBtnCancel;

    /// <summary>
    /// Holds the questions from the last successful 70001 reply, in server order. Items without
    /// content, or with fewer than two or more than five options, are left out, so positions here
    /// may not match the server's numbering.
    /// </summary>
    List<TestInfo> _TestInfoList = new List<TestInfo>();
    /// <summary>
    /// Index of the question on screen and index of the final one. Both stay -1 until a non-empty
    /// reply arrives; after that _CurIndex runs from 0 to _LastIndex.
    /// </summary>
    int _CurIndex = -1;
    int _LastIndex = -1;

    /// <summary>
    /// Registers the page with HelloPage under its GameObject name, then wires every button field
    /// and both socket message ids to their handlers.
    /// </summary>
    private void Awake() {
        Init();
        HelloPage.Load(this.gameObject.name, this);

        _StartDialogCancel.onClick.AddListener(OnClickStartDialogCancel);
        _StartDialogOK.onClick.AddListener(OnClickStartDialogOK);
        
        _BtnLast.onClick.AddListener(OnClickLast);
        _BtnNext.onClick.AddListener(OnClickNext);
        _BtnConfirm.onClick.AddListener(OnClickConfirm);
        
        _TestDialogA.onClick.AddListener(OnClickA);
        _TestDialogB.onClick.AddListener(OnClickB);
        _TestDialogC.onClick.AddListener(OnClickC);
        _TestDialogD.onClick.AddListener(OnClickD);
        _TestDialogE.onClick.AddListener(OnClickE);
        
        _EndDialogBtnOK.onClick.AddListener(OnClickEndDialogBtnOK);
        _EndDialogBtnCancel.onClick.AddListener(OnClickEndDialogBtnCancel);
        
        HelloWebsocket.Ins.AddMsgListener(70001, OnMsg70001);
        HelloWebsocket.Ins.AddMsgListener(80000, OnMsg80000);
    }


    /// <summary>
    /// Removes exactly the set added in Awake, so the shared HelloWebsocket instance holds no
    /// handler of this destroyed page.
    /// </summary>
    void OnDestroy() {
        _StartDialogCancel.onClick.RemoveListener(OnClickStartDialogCancel);
        _StartDialogOK.onClick.RemoveListener(OnClickStartDialogOK);
        
        _BtnLast.onClick.RemoveListener(OnClickLast);
        _BtnNext.onClick.RemoveListener(OnClickNext);
        _BtnConfirm.onClick.RemoveListener(OnClickConfirm);
        
        _TestDialogA.onClick.RemoveListener(OnClickA);
        _TestDialogB.onClick.RemoveListener(OnClickB);
        _TestDialogC.onClick.RemoveListener(OnClickC);
        _TestDialogD.onClick.RemoveListener(OnClickD);
        _TestDialogE.onClick.RemoveListener(OnClickE);
        
        _EndDialogBtnOK.onClick.RemoveListener(OnClickEndDialogBtnOK);
        _EndDialogBtnCancel.onClick.RemoveListener(OnClickEndDialogBtnCancel);
        
        HelloWebsocket.Ins.DelMsgListener(70001, OnMsg70001);
        HelloWebsocket.Ins.DelMsgListener(80000, OnMsg80000);
    }


    /// <summary>
    /// Flag 0 goes through the start prompt first. Any other flag skips it and requests the
    /// questions at once, though SetTestInfo only reacts to flags 0 and 1.
    /// </summary>
    public override void OnOpen() {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        if (HelloState.Ins.CurTaskInfo.flag == 0) {
            ShowStartDialog();
        }
        else {
            ShowTestDialog();
        }
    }


    public override void OnClose() {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    // the program's task rows open it sliding in from the right
    public override void OnRightShiftIn() {
        base.OnRightShiftIn();
        OnOpen();
    }



    /// <summary>
    /// 开启开始作业提示弹窗
    /// </summary>
    void ShowStartDialog() {
        // Leaves only the start prompt visible among the three dialogs. The question count shown
        // comes from the task info's total, not from the loaded list.
        _StartDialog.alpha = 1;
        _StartDialog.interactable = true;
        _StartDialog.blocksRaycasts = true;

        _TestDialog.alpha = 0;
        _TestDialog.interactable = false;
        _TestDialog.blocksRaycasts = false;
        
        _EndDialog.alpha = 0;
        _EndDialog.interactable = false;
        _EndDialog.blocksRaycasts = false;

        _StartDialogTitle.text = HelloState.Ins.CurTaskInfo.name;
        _StartDialogTips.text = $"共包含<size=50><b>{HelloState.Ins.CurTaskInfo.total}</b></size>道题";
    }

    //开启作业内容显示弹窗
    void ShowTestDialog() {
        _StartDialog.alpha = 0;
        _StartDialog.interactable = false;
        _StartDialog.blocksRaycasts = false;

        _TestDialog.alpha = 1;
        _TestDialog.interactable = true;
        _TestDialog.blocksRaycasts = true;
        
        _EndDialog.alpha = 0;
        _EndDialog.interactable = false;
        _EndDialog.blocksRaycasts = false;

        // The bottom bar stays hidden until ShowTestDialogContent finds at least one question to
        // show.
        _TestDialogBottom.SetActive(false);

        HelloMessage.Ins.SendMsg70001(
            HelloState.Ins.CurTaskInfo.id,
            HelloState.Ins.CurTaskInfo.flag
        );
    }


    //开启弹窗二次确认
    void ShowEndDialog() {
        _EndDialog.alpha = 1;
        _EndDialog.interactable = true;
        _EndDialog.blocksRaycasts = true;
        
        // Statistic runs every time the dialog opens, so the title and progress reflect the
        // selections made so far.
        Statistic();
    }

    //关闭弹窗二次提示
    void HideEndDialog() {
        _EndDialog.alpha = 0;
        _EndDialog.interactable = false;
        _EndDialog.blocksRaycasts = false;
    }




    //--------------------------- 开始答题确认 ---------------------------------//

    // 作业开始弹窗
    void OnClickStartDialogCancel() {
        // Declining closes the whole page through HelloPage without contacting the server.
        HelloPage.Ins.CloseSecondaryPage();
    }

   
    void OnClickStartDialogOK() {
       ShowTestDialog();
    }



    //-------------------------- 开始答题 ---------------------------//

//习题接口

    void OnMsg70001(JsonData json) {
        Debug.Log("----------------------------------------- OnMsg70001");
        
        // A non-zero resp_code shows resp_msg as a warning and returns before the list is cleared.
        // The previous questions and the hidden bottom bar stay as they were.
        if ((int)json["resp_code"] != 0) {
            HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "提示", _Tips = json["resp_msg"].ToString() });
            Debug.Log("服务器错误：" + json["resp_msg"].ToString());
            return;
        }

        // Clearing first keeps a repeated reply from appending to the old questions.
        _TestInfoList.Clear();
        JsonData dataJson = json["datas"];
        foreach (JsonData jd_data in dataJson) {
            TestInfo ti = new TestInfo();
            ti.id = jd_data["id"].ToString();
            // Items without content are skipped entirely rather than added with blanks.
            if (jd_data.ContainsKey("content") && jd_data["content"] != null) {
                ti.content = jd_data["content"].ToString();
            }
            else {
                ti.content = "";
                Debug.LogWarning("习题内容为空...");
                continue;
            }
            
            // The content text is itself a serialized ExerciseInfo. It is turned back into UTF-8
            // bytes for ES3 to read.
            ExerciseInfo exeInfo = ES3.Deserialize<ExerciseInfo>(Encoding.UTF8.GetBytes(ti.content));

            ti.title = exeInfo._Title;
            ti.select_num = exeInfo._Content.Count;
            
            // Only two to five options fit the A–E slots; any other count drops the item. Unused
            // slots get empty strings, e.g. three options fill A, B and C and leave D and E blank.
            if (ti.select_num >= 2&&ti.select_num <= 5) //大于等于两个选项的题目是合法的
            {
                ti.A = exeInfo._Content[0];
                ti.B = exeInfo._Content[1];
                if (ti.select_num>=3)
                    ti.C = exeInfo._Content[2];
                else
                    ti.C = "";
                
                if (ti.select_num>=4)
                    ti.D = exeInfo._Content[3];
                else
                    ti.D = "";
                
                if (ti.select_num>=5)
                    ti.E = exeInfo._Content[4];
                else
                    ti.E = "";
                
                ti.answer = exeInfo._Answer;
                ti.tips = exeInfo._Parsing;
                
                // An answer longer than one character marks a multiple-choice item: "AC" gives
                // type 3 and "B" gives type 1. SetTestInfo labels only type 1 as single choice.
                ti.type = exeInfo._Answer.Length > 1 ? 3 : 1;
                // myAnswer holds the previously submitted letters that the review view compares
                // against; a missing or null value becomes empty.
                if (jd_data.ContainsKey("myAnswer") && jd_data["myAnswer"] != null) {
                    ti.myanswer = jd_data["myAnswer"].ToString();
                }
                else {
                    ti.myanswer = "";
                }
            
                _TestInfoList.Add(ti);
            }
        }
        
        ShowTestDialogContent();
    }


    void OnMsg80000(JsonData json) {
        Debug.Log("----------------------------------------- OnMsg80000");

        if ((int)json["resp_code"] != 0) {
            HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "提示", _Tips = json["resp_msg"].ToString() });
            Debug.Log("服务器错误：" + json["resp_msg"].ToString());
            return;
        }

        // After a successful submission the page closes, then one follow-up request for
        // CurClass.id is sent, chosen by CurTaskType. A type outside these three cases sends
        // nothing.
        HelloPage.Ins.CloseSecondaryPage();

        switch (HelloState.Ins.CurTaskType)
        {
            case (int)TaskType.PublicClass:
                HelloMessage.Ins.SendMsg70000(HelloState.Ins.CurClass.id);
                break;
            case (int)TaskType.PersonalClass:
                HelloMessage.Ins.SendMsg70003(HelloState.Ins.CurClass.id);
                break;
            case (int)TaskType.Visit:
                HelloMessage.Ins.SendMsg70004(HelloState.Ins.CurClass.id);
                break;
        }
    }


    /// <summary>
    /// 显示习题弹窗中的具体内容
    /// </summary>
    void ShowTestDialogContent() {
        // An empty list, whether the server sent none or every item was filtered out, closes the
        // page with a warning instead of showing the question view.
        if (_TestInfoList.Count == 0) {
            HelloEventSystem.Broadcast(new EventShowWarning() { _Title = "提示", _Tips = "该任务没有可作答的题目" });
            HelloPage.Ins.CloseSecondaryPage();
            return;
        }
        _TestDialogBottom.SetActive(true);

        // Always starts at the first question, even when the page is reopened.
        _CurIndex = 0;
        _LastIndex = _TestInfoList.Count - 1;

        ClearTestInfo();
        SetTestInfo();
    }

    //清除之前选项的浏览后选择状态，初始化
    void ClearTestInfo() {
        //A选项
        _TestDialogARight.SetActive(false);
        // Resets every marker and disables all five option buttons, so the view is read-only
        // unless SetTestInfo re-enables them for flag 0.
        _TestDialogAWrong.SetActive(false);
        _TestDialogASelect.SetActive(false);
        _TestDialogA.gameObject.SetActive(true);
        _TestDialogA.enabled = false;
        //B选项
        _TestDialogBRight.SetActive(false);
        _TestDialogBWrong.SetActive(false);
        _TestDialogBSelect.SetActive(false);
        _TestDialogB.gameObject.SetActive(true);
        _TestDialogB.enabled = false;
        //C选项
        _TestDialogCRight.SetActive(false);
        _TestDialogCWrong.SetActive(false);
        _TestDialogCSelect.SetActive(false);
        // C, D and E start hidden because a question may have only two options. SetTestInfo shows
        // the ones the current question has.
        _TestDialogC.gameObject.SetActive(false);
        _TestDialogC.enabled = false;
        //D选项
        _TestDialogDRight.SetActive(false);
        _TestDialogDWrong.SetActive(false);
        _TestDialogDSelect.SetActive(false);
        _TestDialogD.gameObject.SetActive(false);
        _TestDialogD.enabled = false;
        //E选项
        _TestDialogERight.SetActive(false);
        _TestDialogEWrong.SetActive(false);
        _TestDialogESelect.SetActive(false);
        _TestDialogE.gameObject.SetActive(false);
        _TestDialogE.enabled = false;
        
        _Ans.SetActive(false);
        _Notes.gameObject.SetActive(false);
        
        
        // Previous stays visible even on the first question, where OnClickLast does nothing.
        // SetTestInfo swaps Next for Confirm on the last question.
        _BtnLast.gameObject.SetActive(true);
        _BtnNext.gameObject.SetActive(true);
        _BtnConfirm.gameObject.SetActive(false);
    }

    
    /// <summary>
    /// 设置数据
    /// </summary>
    void SetTestInfo() {
        // _CurIndex is in range here, because callers set it only through ShowTestDialogContent or
        // the bounds-checked navigation handlers.
        TestInfo ti = _TestInfoList[_CurIndex];
        
        // Shows a 1-based position, e.g. index 2 of five loaded questions reads 3/5.
        _TestDialogNum.text = _CurIndex + 1 + "/" + (_LastIndex + 1);
        _TestDialogType.text = ti.type == 1 ? "单选题" : "多选题";
        _TestDialogTitle.text = ti.title;
        
        _TestDialogAContent.text = ti.A;
        _TestDialogBContent.text = ti.B;
        if (ti.select_num>=3) {
            _TestDialogC.gameObject.SetActive(true);
            _TestDialogCContent.text = ti.C;
        }
        if (ti.select_num>=4) {
            _TestDialogD.gameObject.SetActive(true);
            _TestDialogDContent.text = ti.D;
        }
        if (ti.select_num>=5) {
            _TestDialogE.gameObject.SetActive(true);
            _TestDialogEContent.text = ti.E;
        }
        
        //------------ 做题 -------------//
        
        if (HelloState.Ins.CurTaskInfo.flag == 0) {
            // Enabling all five does no harm for options that ClearTestInfo left inactive, since
            // an inactive button can't be clicked.
            _TestDialogA.enabled = true;
            _TestDialogB.enabled = true;
            _TestDialogC.enabled = true;
            _TestDialogD.enabled = true;
            _TestDialogE.enabled = true;
            
            // Selections are restored from curAnswer, which the option handlers fill slot by slot
            // with the letter or an empty string. Returning to a question therefore shows what was
            // picked before.
            if (ti.curAnswer[0] != null && ti.curAnswer[0].Equals("A")) {
                _TestDialogASelect.gameObject.SetActive(true);
            }
            if (ti.curAnswer[1] != null && ti.curAnswer[1].Equals("B")) {
                _TestDialogBSelect.gameObject.SetActive(true);
            }
            if (ti.select_num>=3) {
                if (ti.curAnswer[2] != null && ti.curAnswer[2].Equals("C")) {
                    _TestDialogCSelect.gameObject.SetActive(true);
                }
            }
            if (ti.select_num>=4) {
                if (ti.curAnswer[3] != null && ti.curAnswer[3].Equals("D")) {
                    _TestDialogDSelect.gameObject.SetActive(true);
                }
            }
            if (ti.select_num>=5) {
                if (ti.curAnswer[4] != null && ti.curAnswer[4].Equals("E")) {
                    _TestDialogESelect.gameObject.SetActive(true);
                }
            }
        }
        
        if (HelloState.Ins.CurTaskInfo.flag == 1) {
            // Review marking runs in two passes: each letter in myanswer first gets the wrong
            // marker, then each letter in the correct answer overrides it with the right marker.
            // For answer "AC" and myanswer "AB", A and C show right and B shows wrong; unchosen
            // wrong options show neither.
            if (ti.myanswer != null && ti.myanswer.IndexOf('A') > -1) {
                _TestDialogARight.SetActive(false);
                _TestDialogAWrong.SetActive(true);
            }
            if (ti.myanswer != null && ti.myanswer.IndexOf('B') > -1) {
                _TestDialogBRight.SetActive(false);
                _TestDialogBWrong.SetActive(true);
            }
            if (ti.select_num>=3) {
                if (ti.myanswer != null && ti.myanswer.IndexOf('C') > -1) {
                    _TestDialogCRight.SetActive(false);
                    _TestDialogCWrong.SetActive(true);
                }
            }
            if (ti.select_num>=4) {
                if (ti.myanswer != null && ti.myanswer.IndexOf('D') > -1) {
                    _TestDialogDRight.SetActive(false);
                    _TestDialogDWrong.SetActive(true);
                }
            }
            if (ti.select_num>=5) {
                if (ti.myanswer != null && ti.myanswer.IndexOf('E') > -1) {
                    _TestDialogERight.SetActive(false);
                    _TestDialogEWrong.SetActive(true);
                }
            }
            
            if (ti.answer != null && ti.answer.IndexOf('A') > -1) {
                _TestDialogARight.SetActive(true);
                _TestDialogAWrong.SetActive(false);
            }
            if (ti.answer != null && ti.answer.IndexOf('B') > -1) {
                _TestDialogBRight.SetActive(true);
                _TestDialogBWrong.SetActive(false);
            }
            if (ti.select_num>=3) {
                if (ti.answer != null && ti.answer.IndexOf('C') > -1) {
                    _TestDialogCRight.SetActive(true);
                    _TestDialogCWrong.SetActive(false);
                }
            }
            if (ti.select_num>=4) {
                if (ti.answer != null && ti.answer.IndexOf('D') > -1) {
                    _TestDialogDRight.SetActive(true);
                    _TestDialogDWrong.SetActive(false);
                }
            }
            if (ti.select_num>=5) {
                if (ti.answer != null && ti.answer.IndexOf('E') > -1) {
                    _TestDialogERight.SetActive(true);
                    _TestDialogEWrong.SetActive(false);
                }
            }

            // The answer panel and notes appear only in review mode, and ClearTestInfo hides them
            // again before each question is drawn.
            _Ans.SetActive(true);
            _MyAns.text = "我的答案：" + ti.myanswer;
            _RightAns.text = "答案：" + ti.answer;
            _Notes.gameObject.SetActive(true);
            _Notes.text = "解析：" + ti.tips;
        }

        // On the last question Next gives way to Confirm, the only path to submitting or closing
        // from the question view.
        if (_CurIndex == _LastIndex) {
            _BtnNext.gameObject.SetActive(false);
            _BtnConfirm.gameObject.SetActive(true);
        }

        // Forces the option and bottom-bar layouts to recalculate now, so their sizes fit the new
        // text in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_TestDialogA_RT);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_TestDialogB_RT);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_TestDialogC_RT);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_TestDialogD_RT);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_TestDialogE_RT);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_TestDialogBottomContent);
    }

    //习题点击选项操作
    void OnClickLast() {
        // The bounds check makes this a no-op on the first question. Each move redraws from
        // scratch, running ClearTestInfo before SetTestInfo.
        if (_CurIndex >= 1) {
            _CurIndex--;

            ClearTestInfo();
            SetTestInfo();
        }
    }

    void OnClickNext() {
        if (_CurIndex < _LastIndex) {
            _CurIndex++;

            ClearTestInfo();
            SetTestInfo();
        }
    }

    void OnClickConfirm() {
        // In review mode, confirming just closes the page. Otherwise it opens the submission
        // summary rather than submitting directly.
        if (HelloState.Ins.CurTaskInfo.flag == 1) {
            HelloPage.Ins.CloseSecondaryPage();
        }
        else {
            ShowEndDialog();
        }
    }

    //点击选项A,改变选中状态，是否选中
    void OnClickA() {
        // Toggles the A marker and mirrors it into slot 0 of the current item's curAnswer, storing
        // "A" or an empty string. B to E follow the same pattern with slots 1 to 4.
        _TestDialogASelect.SetActive(!_TestDialogASelect.activeSelf);

        if (_TestDialogASelect.activeSelf)
            _TestInfoList[_CurIndex].curAnswer[0] = "A";
        else
            _TestInfoList[_CurIndex].curAnswer[0] = "";
    }

    void OnClickB() {
        _TestDialogBSelect.SetActive(!_TestDialogBSelect.activeSelf);

        if (_TestDialogBSelect.activeSelf)
            _TestInfoList[_CurIndex].curAnswer[1] = "B";
        else
            _TestInfoList[_CurIndex].curAnswer[1] = "";
    }

    void OnClickC() {
        _TestDialogCSelect.SetActive(!_TestDialogCSelect.activeSelf);

        if (_TestDialogCSelect.activeSelf)
            _TestInfoList[_CurIndex].curAnswer[2] = "C";
        else
            _TestInfoList[_CurIndex].curAnswer[2] = "";
    }
    
    void OnClickD() {
        _TestDialogDSelect.SetActive(!_TestDialogDSelect.activeSelf);

        if (_TestDialogDSelect.activeSelf)
            _TestInfoList[_CurIndex].curAnswer[3] = "D";
        else
            _TestInfoList[_CurIndex].curAnswer[3] = "";
    }
    
    void OnClickE() {
        _TestDialogESelect.SetActive(!_TestDialogESelect.activeSelf);

        if (_TestDialogESelect.activeSelf)
            _TestInfoList[_CurIndex].curAnswer[4] = "E";
        else
            _TestInfoList[_CurIndex].curAnswer[4] = "";
    }

    //二次交卷确认
    void OnClickEndDialogBtnOK() {
        // Sends every loaded item, answered or not. The page stays open until OnMsg80000 reports
        // success and closes it.
        HelloMessage.Ins.SendMsg80000(
            HelloState.Ins.CurTaskInfo.id,
            _TestInfoList
        );
    }

    void OnClickEndDialogBtnCancel() {
        // Cancelling only hides the summary; all selections are kept.
        HideEndDialog();
    }


    //---------------- 统计作业内容 ---------------------//

    void Statistic() {
        // A question counts as answered when its curAnswer slots, joined together, are non-empty.
        // Unset or empty slots add nothing to the joined text.
        int total = _TestInfoList.Count;
        int done = 0;
        for (int i = 0; i < total; i++) {
            string str = "";
            for (int j = 0; j < _TestInfoList[i].curAnswer.Length; j++) {
                str += _TestInfoList[i].curAnswer[j];
            }
            if (str.Length > 0) {
                done++;
            }
        }

        // With every question answered, the tips line is hidden. Otherwise the bar fills by the
        // answered share, e.g. 3 of 4 gives fillAmount 0.75, a P0 label such as 75%, and a tip
        // naming 1 unanswered question.
        if (done == total) {
            _EndDialogTitle.text = "已全部作答，是否现在交卷？";
            _EndDialogPer.fillAmount = 1;
            _EndDialogPerNum.text = "100%";
            _EndDialogTips.gameObject.SetActive(false);
        }
        else {
            _EndDialogTitle.text = "您还有未作答的题，确认交卷？";
            float per = (float)done / (float)total;
            _EndDialogPer.fillAmount = per;
            _EndDialogPerNum.text = per.ToString("P0");
            _EndDialogTips.gameObject.SetActive(true);
            _EndDialogTips.text = $"-未答题{total - done}道-";
        }
    }
}
