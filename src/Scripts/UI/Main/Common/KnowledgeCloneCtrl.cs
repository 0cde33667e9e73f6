/*
 * Drives one entry in a list of marks. A click broadcasts EventCustomSelect with this entry's
 * name, and every registered entry handles it: the matching entry toggles between highlighted and
 * plain, while the others return to plain. Highlighting places the marker from
 * HelloResource.LoadDZ at the mark's position and rotation under the model root. It also scrolls
 * the list so the entry is visible, broadcasts EventShowZoneBar and moves the camera to the mark's
 * view. Unhighlighting hides the marker and broadcasts EventHideZoneBar. Handlers are registered
 * in Start and removed in OnDestroy.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

#region Event

/// <summary>
/// Broadcast payload naming the entry that was clicked.
/// </summary>
public class EventCustomSelect
{
    public string name;
}

/// <summary>
/// Payload with no data; each registered entry that receives it returns to its plain look.
/// </summary>
public class EventCustomUnSelect
{
}

#endregion

public class CustomKnowledgeClone_Ctrl: HelloComponentCtrl
{
    private MarkInfo _Mark;
    private string _Name = "";

    private Button _KnowledgeBtn;
    private ProceduralImage _KnowledgeCloneBG;
    private Text _Knowledge;

    public override void Init()
    {
        base.Init();

        _KnowledgeBtn = _View["/KnowledgeClone"].GetComponent<Button>();
        _KnowledgeCloneBG = _View["/KnowledgeClone"].GetComponent<ProceduralImage>();
        _Knowledge = _View["/KnowledgeClone/Knowledge"].GetComponent<Text>();
    }

    void Start()
    {
        _KnowledgeBtn.onClick.AddListener(OnClick);
        HelloEventSystem.Register<EventCustomSelect>(OnEventCustomSelect);
        HelloEventSystem.Register<EventCustomUnSelect>(OnEventCustomUnSelect);
    }

    void OnDestroy()
    {
        _KnowledgeBtn.onClick.RemoveListener(OnClick);
        HelloEventSystem.UnRegister<EventCustomSelect>(OnEventCustomSelect);
        HelloEventSystem.UnRegister<EventCustomUnSelect>(OnEventCustomUnSelect);
    }

    Color _Hightlight = new Color((float)96 / 255, (float)212 / 255, (float)202 / 255);
    Color _NormalColor = new Color((float)145 / 255, (float)162 / 255, (float)172 / 255);

    public void SetInfo(MarkInfo mark)
    {
        _Mark = mark;
        // A missing name becomes empty text, so the label and the comparison in
        // OnEventCustomSelect never see null.
        _Name = mark._Name == null ? "" : mark._Name;
        _Knowledge.text = _Name;
    }

    //点击的时候发送选择的命名,场景树组件收到会自动把自己高下
    void OnClick()
    {
        HelloEventSystem.Broadcast(new EventCustomSelect() { name = _Name });
        HelloModel.Ins.CancelSelectCurObject();
    }

    //选中的时候自己（场景树）高亮，地标打开，场景飞翔到地标
    void OnEventCustomSelect(EventCustomSelect e)
    {
        if (_Name != null && _Name.Equals(e.name))
        {
            // An enabled background marks this entry as highlighted, so clicking the same entry
            // twice turns the highlight off again.
            if (_KnowledgeCloneBG.enabled)
            {
                _KnowledgeCloneBG.enabled = false;
                _Knowledge.color = _NormalColor;
                HelloResource.Ins.LoadDZ().gameObject.SetActive(false);
                HelloEventSystem.Broadcast(new EventHideZoneBar());
            }
            else
            {
                _KnowledgeCloneBG.enabled = true;
                _Knowledge.color = _Hightlight;
                var dz = HelloResource.Ins.LoadDZ();
                dz.gameObject.SetActive(true);
                dz.transform.SetParent(HelloModel.Ins.ModelRoot, false);
                // Position and rotation come from the mark, in the model root's local space, at
                // 0.7 scale.
                dz.transform.localPosition = new Vector3(_Mark._PosX, _Mark._PosY, _Mark._PosZ);
                dz.transform.localScale = Vector3.one * 0.7f;
                dz.transform.localEulerAngles = new Vector3(_Mark._DirX, _Mark._DirY, _Mark._DirZ);
                AdjustPosition();

                HelloEventSystem.Broadcast(new EventShowZoneBar() { type = 1, name = _Name, mark = _Mark });
                HelloCamera.Ins.SetCamera(_Mark._CameraposX, _Mark._CameraposY, _Mark._CameraposZ, _Mark.CameradirX, _Mark._CameradirY, _Mark._CameradirZ);
            }
        }
        else
        {
            _KnowledgeCloneBG.enabled = false;
            _Knowledge.color = _NormalColor;
        }
    }

    //自己（场景树）高下
    void OnEventCustomUnSelect(EventCustomUnSelect e)
    {
        _KnowledgeCloneBG.enabled = false;
        _Knowledge.color = _NormalColor;

    }

    //位置自动调整
    private void AdjustPosition()
    {
        RectTransform cloneRT=this.transform as RectTransform;
        RectTransform boardRT = this.transform.parent as RectTransform;
        // Treats the parent's y offset as the list's scroll position and works out the range of
        // offsets in which this entry shows inside a 360-high view.
        float posY = boardRT.anchoredPosition.y;

        float maxY = 0;
        int index = this.transform.GetSiblingIndex();
        for (int i = 0; i < index; i++)
        {
            RectTransform rt = this.transform.parent.GetChild(i) as RectTransform;
            // The sum of the heights of earlier entries is the offset that puts this entry at the
            // top.
            maxY += rt.rect.height;
        }
        float minY = maxY - 360 + cloneRT.rect.height;//去掉一个RectMask上下两个的高度

        float heightAll = 0;
        for (int i = 0; i < this.transform.parent.childCount; i++)
        {
            RectTransform rt = this.transform.parent.GetChild(i) as RectTransform;
            heightAll += rt.rect.height;
        }
        // Example: ten entries 60 high, with this one at index 5. maxY 300 is cut to 600 - 360 =
        // 240, and minY is 300 - 360 + 60 = 0. Positions between -30 and 270 leave the list alone.
        // Outside that range the list scrolls to 0 + 200 = 200, which lies within 0..240, over
        // 0.618 seconds.
        if (maxY > heightAll - 360)
        {
            maxY = heightAll - 360;
        }
        if (minY < 0)
        {
            minY = 0;
        }
        float maxLimitY = maxY + cloneRT.rect.height / 2;
        float minLimitY = minY - cloneRT.rect.height / 2;
        if (posY < minLimitY || posY > maxLimitY)
        {
            float scrollY = minY + 200;
            if (scrollY > maxY)
                scrollY = maxY;
            if (scrollY < minY)
                scrollY = minY;

            boardRT.DOKill();
            boardRT.DOAnchorPosY(scrollY, 0.618f);
        }
    }

}
