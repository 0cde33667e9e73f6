using UnityEngine;
using UnityEngine.UI;

// A knowledge point of a chapter: shows its name; tapping it opens its model in the 3D view of the home page.
public class TopicClone_Ctrl : HelloComponentCtrl
{
    private Topic _Topic;
    private Image _BG;
    private Text _TopicName;
    private Button _EnterBtn;

    public override void Init()
    {
        base.Init();
        _BG = _View["/TopicClone"].GetComponent<Image>();
        _EnterBtn = _View["/TopicClone"].GetComponent<Button>();
        _TopicName = _View["/TopicClone/TopicName"].GetComponent<Text>();
    }

    void Start()
    {
        _EnterBtn.onClick.AddListener(OnClickEnter);
    }

    void OnDestroy()
    {
        _EnterBtn.onClick.RemoveListener(OnClickEnter);
    }

    // rows alternate their shade
    public void SetBackground(int index)
    {
        _BG.color = index % 2 == 0 ? new Color(0.95f, 0.95f, 0.95f) : Color.white;
    }

    public void SetInfo(Topic topic)
    {
        _Topic = topic;
        _TopicName.text = topic.name;
    }

    async void OnClickEnter()
    {
        HelloTUnitySingleton<HelloDirector>.Ins.ShowRes(_Topic.res);
        HelloEventSystem.Broadcast(new EventShowPage());
        await HelloTUnitySingleton<HelloPage>.Ins.CloseAllAndShow("IndexPage", PageOpenAndCloseType.Normal, PageOpenAndCloseType.Normal);
    }
}
