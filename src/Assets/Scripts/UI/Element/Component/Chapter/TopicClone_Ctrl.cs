using System.IO;
using UnityEngine;
using UnityEngine.UI;

// A knowledge point of a chapter: shows its name; tapping it opens its model in the 3D view of the home page. The model's package
// (HelloState.ResVersion, read from the server's Res version files at login) is first fetched from beside those files when it is
// missing or not the listed one (KnowledgeItem's check); a package the version files don't list can't be opened.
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
        // Even rows are light grey and odd rows white.
        _BG.color = index % 2 == 0 ? new Color(0.95f, 0.95f, 0.95f) : Color.white;
    }

    public void SetInfo(Topic topic)
    {
        _Topic = topic;
        _TopicName.text = topic.name;
    }

    async void OnClickEnter()
    {
        // The key uses the lower-cased res. A package missing from ResVersion shows a warning and
        // is never downloaded.
        string key = HelloCommon.Ins.GetResVersionKey(_Topic.res.ToLower());
        string file = HelloCommon.Ins.GetRemoteFile(key);
        if (!HelloState.Ins.ResVersion.TryGetValue(key, out VersionEntry ve))
        {
            HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.WARNING, title = "提示", message = "没有该资源配置文件" });
            return;
        }
        // Short-circuit: the MD5 is checked only when the file exists. A mismatch triggers a fresh
        // download.
        if (!File.Exists(file) || !await HelloCommon.Ins.CheckFileMD5(file, ve.md5))
        {
            HelloEventSystem.Broadcast(new EventShowWaiting());
            // The URL carries the app version and the Android folder. A negative ret means
            // failure.
            int ret = await HelloCommon.Ins.DownloadFileAsync(HelloState.Ins.GetNetFile("/Student/" + Application.version + "/Android" + key), file);
            HelloEventSystem.Broadcast(new EventHideWaiting());
            if (ret < 0)
            {
                HelloEventSystem.Broadcast(new EventShowMessage { type = HMessageType.ERROR, title = "下载失败！", message = _Topic.name });
                return;
            }
        }
        // ShowRes gets the res in its original case, not the lower-cased key.
        HelloTUnitySingleton<HelloDirector>.Ins.ShowRes(_Topic.res);
        HelloEventSystem.Broadcast(new EventShowPage());
        await HelloTUnitySingleton<HelloPage>.Ins.CloseAllAndShow("IndexPage", PageOpenAndCloseType.Normal, PageOpenAndCloseType.Normal);
    }
}
