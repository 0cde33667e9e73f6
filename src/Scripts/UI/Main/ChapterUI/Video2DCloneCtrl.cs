using UnityEngine.UI;

// A video on a courseware slide: tapping it plays the video in the player page.
public class Video2DClone_Ctrl : HelloComponentCtrl
{
    private string _Path;
    private Button _Enter;

    public override void Init()
    {
        base.Init();
        _Enter = _View["/Video2DClone"].GetComponent<Button>();
    }

    void Start()
    {
        // The listener is added in Start, so Init must already have set _Enter.
        _Enter.onClick.AddListener(OnClick);
    }

    void OnDestroy()
    {
        _Enter.onClick.RemoveListener(OnClick);
    }

    public void SetInfo(string path)
    {
        _Path = path;
    }

    private void OnClick()
    {
        // PlayerPage builds its URL from VideoPath when it opens, so this must be set before Show.
        HelloState.Ins.VideoPath = _Path;
        HelloPage.Ins.Show("PlayerPage", PageOpenAndCloseType.Normal);
    }
}
