/*
 * Drives one expandable chapter row. SetInfo binds a Chapter and sizes the open height from its
 * topic count, and the enter button toggles between a list of topic rows and the collapsed height.
 * Topic rows are taken from the HelloCache pool under the key _TopicClone and returned to it.
 * Every height change broadcasts EventOnSizeChange so the containing list can follow.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public class ChapterClone_Ctrl : HelloComponentCtrl
{
    private Chapter _Chapter;

    private bool _On;

    private float _MinHeight;
    private float _MaxHeight;

    private Text _ChapterName;
    private Button _EnterBtn;

    /// 主题列表
    private RectTransform _TopicListRoot;
    private RectTransform _TopicClone;

    public override void Init()
    {
        base.Init();
        _On = false;
        // The height set in the prefab is the collapsed height; SetInfo derives the open height
        // from it.
        _MinHeight = _Self.sizeDelta.y;
        _MaxHeight = _MinHeight;
        _ChapterName = _View["/ChapterClone/ChapterName"].GetComponent<Text>();
        _EnterBtn = _View["/ChapterClone/EnterBtn"].GetComponent<Button>();
        _TopicListRoot = _View["/ChapterClone/TopicsList/Viewport/Content"] as RectTransform;
        _TopicClone = _View["/ChapterClone/TopicsList/Viewport/TopicClone"] as RectTransform;
    }

    void Start()
    {
        _EnterBtn.onClick.AddListener(OnClickEnter);
    }

    void OnDestroy()
    {
        _EnterBtn.onClick.RemoveListener(OnClickEnter);
    }

    public void SetInfo(Chapter chapter)
    {
        _Chapter = chapter;
        _ChapterName.text = chapter.name;
        // Each topic adds 90 units, so a 120-unit row with 3 topics opens to 390. chapter.topics
        // must be non-null.
        _MaxHeight = _MinHeight + _Chapter.topics.Count * 90;
        // Collapses at once if the row was open, so a reused row never shows the previous
        // chapter's topics.
        Reset();
    }

    void OnClickEnter()
    {
        _On = !_On;

        if (_On)
        {
            // Returns any rows still under the list to the pool first, including rows a close
            // tween left behind when a reopen killed it before onComplete. It walks from the last
            // child so the indices stay valid if caching detaches children.
            for (int i = _TopicListRoot.childCount - 1; i >= 0; --i)
            {
                Transform child = _TopicListRoot.GetChild(i);
                HelloTUnitySingleton<HelloCache>.Ins.PushCache("_TopicClone", child.gameObject);
            }

            int index = 0;
            foreach (Topic topic in _Chapter.topics)
            {
                // Counts from 1, so the first topic gets background 1.
                index++;

                GameObject obj = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_TopicClone");

                if (obj == null)
                {
                    // When the pool is empty, a new row is built from the hidden template and
                    // given a TopicClone_Ctrl. Pooled rows already carry one, so the other branch
                    // only fetches it.
                    obj = GameObject.Instantiate(_TopicClone.gameObject);
                    obj.name = "TopicClone";
                    obj.gameObject.SetActive(true);
                    obj.transform.SetParent(_TopicListRoot, false);
                    obj.transform.localScale = Vector3.one;
                    TopicClone_Ctrl topicCloneCtrl = obj.AddComponent<TopicClone_Ctrl>();
                    topicCloneCtrl.Init();
                    topicCloneCtrl.SetBackground(index);
                    topicCloneCtrl.SetInfo(topic);
                }
                else
                {
                    obj.name = "TopicClone";
                    obj.gameObject.SetActive(true);
                    obj.transform.SetParent(_TopicListRoot, false);
                    obj.transform.localScale = Vector3.one;
                    TopicClone_Ctrl topicCloneCtrl = obj.GetComponent<TopicClone_Ctrl>();
                    topicCloneCtrl.SetBackground(index);
                    topicCloneCtrl.SetInfo(topic);
                }
            }
            // Killing the running tween lets a quick second click reverse from the current height.
            _Self.DOKill();
            _Self.DOSizeDelta(new Vector2(_Self.sizeDelta.x, _MaxHeight), 0.382f).
                 onUpdate = () =>
                 {
                     HelloEventSystem.Broadcast<EventOnSizeChange>(new EventOnSizeChange());
                 };
        }
        else
        {
            _Self.DOKill();
            Tween tween = _Self.DOSizeDelta(new Vector2(_Self.sizeDelta.x, _MinHeight), 0.382f);
            tween.onUpdate = () =>
                 {
                     HelloEventSystem.Broadcast<EventOnSizeChange>(new EventOnSizeChange());
                 };
            // Rows go back to the pool only after the shrink finishes, so they stay visible while
            // the row closes.
            tween.onComplete = () =>
                 {
                     for (int i = _TopicListRoot.childCount - 1; i >= 0; --i)
                     {
                         Transform child = _TopicListRoot.GetChild(i);
                         HelloTUnitySingleton<HelloCache>.Ins.PushCache("_TopicClone", child.gameObject);
                     }
                 };
        }
    }

    void Reset()
    {
        if (!_On)
        {
            return;
        }

        _On = false;
        _Self.DOKill();
        // Snaps straight to the collapsed height without a tween, then notifies listeners once.
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, _MinHeight);
        HelloEventSystem.Broadcast<EventOnSizeChange>(new EventOnSizeChange());

        for (int i = _TopicListRoot.childCount - 1; i >= 0; --i)
        {
            Transform child = _TopicListRoot.GetChild(i);
            HelloTUnitySingleton<HelloCache>.Ins.PushCache("_TopicClone", child.gameObject);
        }
    }
}

/// <summary>
/// Empty message: the broadcast carries no data, only the fact that a height changed.
/// </summary>
internal class EventOnSizeChange
{

}
