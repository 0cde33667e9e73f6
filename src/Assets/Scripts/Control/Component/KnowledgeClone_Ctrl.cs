/*
 * Shows one knowledge entry as a clickable label whose text follows the noun data and language
 * held in HelloState. Init finds the button, background and text, and Start then hooks the click
 * and four broadcast events, which OnDestroy removes. SetInfo stores the raw name and a scene
 * object, and Refresh replaces the text with the noun's English or Chinese name once the noun
 * exists. A select event highlights only the entry whose noun matches and moves the parent toward
 * it, while a click passes the stored object to HelloModel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.Networking;
using System;
using DG.Tweening;

public class KnowledgeClone_Ctrl : HelloComponentCtrl
{
    /// <summary>
    /// Lookup key passed to GetNoun; it is also shown as-is until a noun is found.
    /// </summary>
    private string _Name = "";
    /// <summary>
    /// 当文字为选中状态是的颜色
    /// </summary>
    private Color _Hightlight = new Color(96f / 255f, 212f / 255f, 202f / 255f);
    private Color _NormalColor = new Color(145f / 255f, 162f / 255f, 172f / 255f);

    private GameObject _Go;
    private Button _KnowledgeBtn;
    private ProceduralImage _KnowledgeCloneBG;
    private Text _Knowledge;
    /// <summary>
    /// Set by the last successful Refresh and null until then, which keeps the entry unhighlighted
    /// on every select.
    /// </summary>
    private NounEntry _NE;
    
    public override void Init()
    {
        base.Init();
        _KnowledgeBtn = _View["/KnowledgeClone"].GetComponent<Button>();
        _KnowledgeCloneBG = _View["/KnowledgeClone"].GetComponent<ProceduralImage>();
        _Knowledge = _View["/KnowledgeClone/Knowledge"].GetComponent<Text>();
    }
    void Start()
    {
        // Init must have run before this, since the button reference is set there.
        _KnowledgeBtn.onClick.AddListener(OnClick);
        HelloEventSystem.Register<EventSelect>(OnEventSelect);
        HelloEventSystem.Register<EventUnSelect>(OnEventUnSelect);
        HelloEventSystem.Register<EventLanguageChange>(OnEventLanguageChange);
        HelloEventSystem.Register<EventNounLoadFinish>(OnEventNounLoadFinish);

    }

    private void OnDestroy()
    {
        _KnowledgeBtn.onClick.RemoveListener(OnClick);
        HelloEventSystem.UnRegister<EventSelect>(OnEventSelect);
        HelloEventSystem.UnRegister<EventUnSelect>(OnEventUnSelect);
        HelloEventSystem.UnRegister<EventLanguageChange>(OnEventLanguageChange);
        HelloEventSystem.UnRegister<EventNounLoadFinish>(OnEventNounLoadFinish);
    }

    public void SetInfo(string name,GameObject go)
    {
        _Name = name;
        _Go = go;
        _Knowledge.text = name;
        Refresh();
    }

    private void OnEventLanguageChange(EventLanguageChange e)
    {
        Refresh();
    }

    private void OnEventNounLoadFinish(EventNounLoadFinish e)
    {
        Refresh();
    }

    private void Refresh()
    {
        // When the noun is missing, for example before nouns finish loading, the label keeps its
        // previous text and the next EventNounLoadFinish tries again.
        var n = HelloTUnitySingleton<HelloState>.Ins.GetNoun(_Name);
        if (n == null)
            return;
        _NE = n;
        if (HelloTUnitySingleton<HelloState>.Ins.CnOrEn)
        {
            _Knowledge.text = _NE.en_name;
        }
        else
        {
            _Knowledge.text = _NE.cn_name;
        }
    }

    private void OnClick()
    {
        HelloTUnitySingleton<HelloModel>.Ins.ClickObject(_Go);
    }

    private void OnEventSelect(EventSelect e)
    {
        // Matching always uses cn_name, whatever language is displayed. Every entry hears each
        // select, so the entries that don't match reset to normal.
        if (_NE != null && _NE.cn_name.Equals(e.name))
        {
            _KnowledgeCloneBG.enabled = true;
            _Knowledge.color = _Hightlight;
            AdjustPosition();
        }
        else
        {
            _KnowledgeCloneBG.enabled = false;
            _Knowledge.color = _NormalColor;
        }
    }

    private void OnEventUnSelect(EventUnSelect e)
    {
        _KnowledgeCloneBG.enabled = false;
        _Knowledge.color = _NormalColor;
    }

    /// <summary>
    /// Sums the rect heights of the siblings before this item to get its offset, then tweens the
    /// parent's y only when it lies outside a band around the item. For example, with 60-high
    /// items, index 10 and 30 siblings: curHeight is 600, downHeight is 300 and the band runs from
    /// 270 to 630, so at y 100 it tweens to 500.
    /// </summary>
    private void AdjustPosition() {
        RectTransform Item = transform as RectTransform;
        RectTransform Content = transform.parent as RectTransform;
        float contentY = Content.anchoredPosition.y;
        float curHeight = 0;
        {
            int index = transform.GetSiblingIndex();
            for (int i = 0; i < index; i++) {
                RectTransform Temp = transform.parent.GetChild(i) as RectTransform;
                curHeight += Temp.rect.height;
            }
        }
        float downHeight = curHeight - 360 + Item.rect.height;
        float maxHeight = 0;
        for (int i = 0; i < transform.parent.childCount; i++) {
            RectTransform Temp = transform.parent.GetChild(i) as RectTransform;
            maxHeight += Temp.rect.height;
        }
        if (curHeight > maxHeight - 360) {
            curHeight = maxHeight - 360;
        }
        if (downHeight < 0) {
            downHeight = 0;
        }
        float upPosY = curHeight + Item.rect.height / 2;
        float downPosY = downHeight - Item.rect.height / 2;
        if (contentY < downPosY || contentY > upPosY) {
            float toPosY = downHeight + 200;
            if (toPosY > curHeight) {
                toPosY = curHeight;
            }
            // Runs after the curHeight cap, so if curHeight was clamped below downHeight the
            // target ends at downHeight.
            if (toPosY < downHeight) {
                toPosY = downHeight;
            }
            // Stops any running tween on the parent so repeated selections don't overlap.
            Content.DOKill();
            Content.DOAnchorPosY(toPosY, 0.618f);
        }
    }
} 
