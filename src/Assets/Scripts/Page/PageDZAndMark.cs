/*
 * Mirrors two object lists from HelloModel as numbered rows under _DZAndMarkRoot. Reflesh first
 * pools the existing rows through Clear, then binds a row for each DZ object followed by one for
 * each Mark object. All rows are cloned from one template and told apart by their name and the
 * component added. Both methods run from events registered in Awake and unregistered in OnDestroy.
 * Numbering runs through both lists: with 3 DZ and 2 Mark objects, DZ rows get 1 to 3 and Mark
 * rows get 4 and 5.
 */
using System.Collections.Generic;
using UnityEngine;
using Hello;

public class PageDZAndMark : HelloPageBase
{
    public GameObject _DZAndMarkClone;
    public RectTransform _DZAndMarkRoot;

    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
    }
    public override void OnClose()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    void Awake()
    {
        Init();
        HelloPage.Load(gameObject.name, this);

        HelloEventSystem.Register<EventRefleshDZAndMark>(OnEventRefleshDZAndMark);
        HelloEventSystem.Register<EventClearDZAndMark>(OnEventClearDZAndMark);
    }
    void OnDestroy()
    {
        HelloEventSystem.UnRegister<EventRefleshDZAndMark>(OnEventRefleshDZAndMark);
        HelloEventSystem.UnRegister<EventClearDZAndMark>(OnEventClearDZAndMark);
    }
    void OnEventRefleshDZAndMark(EventRefleshDZAndMark e) { Reflesh(); }
    void OnEventClearDZAndMark(EventClearDZAndMark e) { Clear(); }

    void Clear()
    {
        // Only children named exactly DZ_X or MARK_X are pooled, each after its component's own
        // Clear; any other child stays under the root. The loop walks from the end so indices stay
        // valid if pushing detaches a child.
        for (int i = _DZAndMarkRoot.childCount - 1; i >= 0; --i)
        {
            Transform item = _DZAndMarkRoot.GetChild(i);
            if (item.gameObject.name.Equals("DZ_X"))
            {
                DZ script = item.GetComponent<DZ>();
                if (script) { script.Clear(); }
                HelloCache.Ins.PushCache("DZ_X", item.gameObject);
            }
            else if (item.gameObject.name.Equals("MARK_X"))
            {
                Mark script = item.GetComponent<Mark>();
                if (script) { script.Clear(); }
                HelloCache.Ins.PushCache("MARK_X", item.gameObject);
            }
        }
    }
    public void Reflesh()
    {
        Clear();

        // Starts at 1 and is not reset between the two lists.
        int NO = 1;
        List<GameObject> DZList = HelloModel.Ins.GetDZList();
        // A null list from the model adds no rows of that kind.
        if (DZList != null)
        {
            foreach (GameObject item in DZList)
            {
                GameObject instance = HelloCache.Ins.PopCache("DZ_X");
                if (instance == null)
                {
                    instance = GameObject.Instantiate(_DZAndMarkClone);
                    instance.name = "DZ_X";
                    instance.SetActive(true);
                    // Passing true keeps world position during reparenting, unlike the tab lists
                    // that pass false; scale is forced back to one afterwards.
                    instance.transform.SetParent(_DZAndMarkRoot, true);
                    instance.transform.localScale = Vector3.one;
                    DZ script = instance.AddComponent<DZ>();
                    // A throwing SetNo is logged as a warning and the loop goes on. The row stays
                    // active and NO still advances, so later numbers do not shift.
                    try { script.SetNo(item, NO); } catch (System.Exception e) { Debug.LogWarning(e); }
                }
                else
                {
                    instance.name = "DZ_X";
                    instance.SetActive(true);
                    instance.transform.SetParent(_DZAndMarkRoot, true);
                    instance.transform.localScale = Vector3.one;
                    // A pooled DZ_X row is expected to hold the DZ component added when it was
                    // created.
                    DZ script = instance.GetComponent<DZ>();
                    try { script.SetNo(item, NO); } catch (System.Exception e) { Debug.LogWarning(e); }
                }
                ++NO;
            }
        }
        List<GameObject> MarkList = HelloModel.Ins.GetMarkList();
        if (MarkList != null)
        {
            foreach (GameObject item in MarkList)
            {
                GameObject instance = HelloCache.Ins.PopCache("MARK_X");
                if (instance == null)
                {
                    instance = GameObject.Instantiate(_DZAndMarkClone);
                    instance.name = "MARK_X";
                    instance.SetActive(true);
                    instance.transform.SetParent(_DZAndMarkRoot, true);
                    instance.transform.localScale = Vector3.one;
                    Mark script = instance.AddComponent<Mark>();
                    try { script.SetNo(item, NO); } catch (System.Exception e) { Debug.LogWarning(e); }
                }
                else
                {
                    instance.name = "MARK_X";
                    instance.SetActive(true);
                    instance.transform.SetParent(_DZAndMarkRoot, true);
                    instance.transform.localScale = Vector3.one;
                    Mark script = instance.GetComponent<Mark>();
                    try { script.SetNo(item, NO); } catch (System.Exception e) { Debug.LogWarning(e); }
                }
                ++NO;
            }
        }
    }
}
