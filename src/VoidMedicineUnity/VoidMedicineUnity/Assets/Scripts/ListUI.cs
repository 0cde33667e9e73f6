/*
 * Side panel that lists the knowledge items of the shown model. On a model-show event it recycles
 * the current rows into a stack, then reuses or instantiates one KnowledgeListItem per dictionary
 * entry, fades in and later shifts the content. On hide, or when the dictionary is empty, it fades
 * out. A ListUISwitch slides the panel in and out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using HelloX;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ListUI : MonoBehaviour
{
    public RectTransform _Self;
    public CanvasGroup _SelfCanvasGroup;

    public ListUISwitch _Switch;
    public RectTransform _Content;
    public GameObject _KnowledgeListItemClone;

    /// <summary>
    /// Pool of deactivated, detached rows that later show events reuse instead of instantiating new
    /// ones.
    /// </summary>
    private Stack<GameObject> _KnowledgeListItemCache = new Stack<GameObject>();

    private void Awake()
    {
        _Switch.AddClickListener(OnClickListSwitch);
        EventSystemType.Register<EventOnModelShow>(OnEventOnModelShow);
        EventSystemType.Register<EventOnModelHide>(OnEventOnModelHide);
    }

    private void Start()
    {

    }

    private void OnDestroy()
    {
        _Switch.DelClickListener(OnClickListSwitch);
        EventSystemType.UnRegister<EventOnModelShow>(OnEventOnModelShow);
        EventSystemType.UnRegister<EventOnModelHide>(OnEventOnModelHide);
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// Slides the panel to anchored x 0 when on and to x 120 when off, each over 0.6 s.
    /// </summary>
    public void OnClickListSwitch(bool on)
    {
        if(on)
        {
            _Self.DOAnchorPosX(0, 0.6f);
        }
        else
        {
            _Self.DOAnchorPosX(120, 0.6f);
        }
    }

    void OnEventOnModelShow(EventOnModelShow e)
    {
        for(int i = 0;i< _Content.childCount;++i)
        {
            GameObject go = _Content.GetChild(i).gameObject;
            go.SetActive(false);
            _KnowledgeListItemCache.Push(go);
        }
        // Children are detached only after the loop, so GetChild indices stay valid while
        // iterating.
        _Content.DetachChildren();

        if (e._KnowledgeDic.Count > 0)
        {
            GameObject go;
            foreach (KeyValuePair<string, GameObject> kv in e._KnowledgeDic)
            {
                if (_KnowledgeListItemCache.Count > 0)
                {
                    go = _KnowledgeListItemCache.Pop();
                }
                else
                {
                    go = GameObject.Instantiate(_KnowledgeListItemClone);
                }
                go.SetActive(true);
                // worldPositionStays false keeps the prefab's local layout under the new parent.
                go.transform.SetParent(_Content, false);
                go.transform.localScale = Vector3.one;

                go.GetComponent<KnowledgeListItem>().SetInfo(kv.Key, kv.Value);
            }
            ShowSelf();
            // SetPos runs 0.1 s later rather than now, so it reads the content size after the new
            // rows have been added.
            Invoke("SetPos", 0.1f);
        }
        else
        {
            HideSelf();
        }
    }

    void OnEventOnModelHide(EventOnModelHide e)
    {
        for (int i = 0; i < _Content.childCount; ++i)
        {
            GameObject go = _Content.GetChild(i).gameObject;
            go.SetActive(false);
            _KnowledgeListItemCache.Push(go);
        }
        _Content.DetachChildren();
        HideSelf();
    }

    void SetPos()
    {
        Vector2 size = _Content.sizeDelta;
        // Content taller than 600 moves down by half the overflow. A height of 800 gives y = -(800
        // - 600) / 2 = -100, reached by a single 0.5 s jump.
        if(size.y>600)
        {
            Vector3 pos = _Content.anchoredPosition;
            pos.y = -(size.y - 600) / 2;
            _Content.DOJumpAnchorPos(pos, 1, 1, 0.5f);
            Debug.Log(pos);
        }
    }

    public void ShowSelf()
    {
        // Killing the running fade stops an earlier HideSelf completion from turning interaction
        // off after this show. Input is enabled only when the fade-in finishes, and HideSelf
        // disables it only when its fade-out ends.
        _SelfCanvasGroup.DOKill();
        _SelfCanvasGroup.DOFade(1, 0.6f).onComplete = () =>
        {
            _SelfCanvasGroup.interactable = true;
            _SelfCanvasGroup.blocksRaycasts = true;
        };
    }

    public void HideSelf()
    {
        _SelfCanvasGroup.DOKill();
        _SelfCanvasGroup.DOFade(0, 0.6f).onComplete = () =>
        {
            _SelfCanvasGroup.interactable = false;
            _SelfCanvasGroup.blocksRaycasts = false;
        };
    }
}
