using UnityEngine;

// The list of the shown model's knowledge points (PageMain): a row (KnowledgeClone_Ctrl) for each of its parts,
// made from the template row; a tap on a row selects that part.
public class KnowledgeBar : MonoBehaviour
{
    public RectTransform _Content;
    public GameObject _KnowledgeClone;

    void Awake()
    {
        HelloEventSystem.Register<EventShowKnowledgeBar>(OnEventShowKnowledgeBar);
        HelloEventSystem.Register<EventHideKnowledgeBar>(OnEventHideKnowledgeBar);
        Hide();
    }

    void OnDestroy()
    {
        HelloEventSystem.UnRegister<EventShowKnowledgeBar>(OnEventShowKnowledgeBar);
        HelloEventSystem.UnRegister<EventHideKnowledgeBar>(OnEventHideKnowledgeBar);
    }

    void OnEventShowKnowledgeBar(EventShowKnowledgeBar e)
    {
        Hide();
        foreach (var kv in HelloModel.Ins.GetKnowledgeList(e.go))
        {
            GameObject o = Instantiate(_KnowledgeClone);
            o.name = "KnowledgeClone";
            o.SetActive(true);
            o.transform.SetParent(_Content, false);
            o.transform.localScale = Vector3.one;

            KnowledgeClone_Ctrl ctrl = o.AddComponent<KnowledgeClone_Ctrl>();
            ctrl.Init();
            ctrl.SetInfo(kv.Key, kv.Value);
        }
        gameObject.SetActive(_Content.childCount > 0);
    }

    void OnEventHideKnowledgeBar(EventHideKnowledgeBar e)
    {
        Hide();
    }

    // empties the list and hides it
    void Hide()
    {
        foreach (Transform t in _Content)
            Destroy(t.gameObject);
        _Content.DetachChildren();
        gameObject.SetActive(false);
    }
}
