/*
 * Plays a network video on a full-screen page that has two control layouts. One layout is
 * unrotated and uses the first bar and close button; the other is rotated by -90 degrees and uses
 * the second set. OnOpen builds the URL from the user's server address and the video path, opens
 * it, shows the unrotated layout and starts playback. While _Start is true, Update copies the
 * player's position into both time labels and both sliders every frame, then stops and rewinds
 * when the end is reached. Start and stop update the buttons on both bars together, so switching
 * layouts always shows the matching button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine.SceneManagement;

public class PlayerPage_UICtrl : HelloPageCtrl
{
    // 当前状态
    private int _CurState;
    /// <summary>
    /// True while playback has been started by OnPlayerStart. Update refreshes the labels and
    /// sliders only while this is set, and OnPlayerStop clears it.
    /// </summary>
    private bool _Start;

    // UI设置
    private RectTransform _Player;

    // MediaPlayer
    private MediaPlayer _MediaPlayer;

    // 横屏
    private GameObject _MainBar1;
    private Button _StartBtn1;
    private Button _StopBtn1;
    private Text _Time1;
    private Slider _Slider1;
    private Button _FullScreen1;

    private Button _Close1;

    //////////////////////////

    // 竖屏
    private GameObject _MainBar2;
    private Button _StartBtn2;
    private Button _StopBtn2;
    private Text _Time2;
    private Slider _Slider2;
    private Button _FullScreen2;

    private Button _Close2;

    public override void Init()
    {
        base.Init();

        _CurState = 0;
        _Start = false;

        // <><><><><><><><><><><><> Player <><><><><><><><><><><><>

        _Player = _View["/PlayerPage/Player"] as RectTransform;
        // The same Player object supplies both the RectTransform that gets rotated and resized and
        // the MediaPlayer component.
        _MediaPlayer = _View["/PlayerPage/Player"].GetComponent<MediaPlayer>();

        // <><><><><><><><><><><><> 横屏 <><><><><><><><><><><><>

        _MainBar1 = _View["/PlayerPage/MainBar1"].gameObject;
        _StartBtn1 = _View["/PlayerPage/MainBar1/Start"].GetComponent<Button>();
        _StopBtn1 = _View["/PlayerPage/MainBar1/Stop"].GetComponent<Button>();
        _Time1 = _View["/PlayerPage/MainBar1/Time"].GetComponent<Text>();
        _Slider1 = _View["/PlayerPage/MainBar1/Slider"].GetComponent<Slider>();
        _FullScreen1 = _View["/PlayerPage/MainBar1/FullScreen"].GetComponent<Button>();

        _Close1 = _View["/PlayerPage/Close1"].GetComponent<Button>();

        // <><><><><><><><><><><><> 竖屏 <><><><><><><><><><><><>

        _MainBar2 = _View["/PlayerPage/MainBar2"].gameObject;
        _StartBtn2 = _View["/PlayerPage/MainBar2/Start"].GetComponent<Button>();
        _StopBtn2 = _View["/PlayerPage/MainBar2/Stop"].GetComponent<Button>();
        _Time2 = _View["/PlayerPage/MainBar2/Time"].GetComponent<Text>();
        _Slider2 = _View["/PlayerPage/MainBar2/Slider"].GetComponent<Slider>();
        _FullScreen2 = _View["/PlayerPage/MainBar2/FullScreen"].GetComponent<Button>();

        _Close2 = _View["/PlayerPage/Close2"].GetComponent<Button>();
    }

    public void Start()
    {
        // <><><><><><><><><><><><> 横屏 <><><><><><><><><><><><>

        _StartBtn1.onClick.AddListener(OnPlayerStart);
        _StopBtn1.onClick.AddListener(OnPlayerStop);

        _Close1.onClick.AddListener(OnPlayerClose);
        _FullScreen1.onClick.AddListener(OnPlayerFullScreen1);

        // <><><><><><><><><><><><> 竖屏 <><><><><><><><><><><><>

        _StartBtn2.onClick.AddListener(OnPlayerStart);
        _StopBtn2.onClick.AddListener(OnPlayerStop);

        _Close2.onClick.AddListener(OnPlayerClose);
        _FullScreen2.onClick.AddListener(OnPlayerFullScreen2);
    }

    private void OnDestroy()
    {
        // <><><><><><><><><><><><> 横屏 <><><><><><><><><><><><>

        _StartBtn1.onClick.RemoveListener(OnPlayerStart);
        _StopBtn1.onClick.RemoveListener(OnPlayerStop);

        _Close1.onClick.RemoveListener(OnPlayerClose);
        _FullScreen1.onClick.RemoveListener(OnPlayerFullScreen1);

        // <><><><><><><><><><><><> 竖屏 <><><><><><><><><><><><>

        _StartBtn2.onClick.RemoveListener(OnPlayerStart);
        _StopBtn2.onClick.RemoveListener(OnPlayerStop);

        _Close2.onClick.RemoveListener(OnPlayerClose);
        _FullScreen2.onClick.RemoveListener(OnPlayerFullScreen2);
    }

    void Update()
    {
        // Every check must pass before times are read: the player and its info exist, the duration
        // is positive (so the division below is defined), and playback has been started.
        if (_MediaPlayer != null && _MediaPlayer.Info != null && _MediaPlayer.Info.GetDurationMs() > 0f && _Start)
        {
            float currentTime = _MediaPlayer.Control.GetCurrentTimeMs();
            float totalTime = _MediaPlayer.Info.GetDurationMs();

            string currentFormatted = FormatTime(currentTime);
            string totalFormatted = FormatTime(totalTime);
            string combinedTime = $"{currentFormatted} / {totalFormatted}";

            // 更新 Text
            _Time1.text = combinedTime;
            _Time2.text = combinedTime;

            // 计算 progress 并更新 Slider
            float progress = Mathf.Clamp01(currentTime / totalTime);
            _Slider1.value = progress;
            _Slider2.value = progress;

            // Progress within one millionth of 1 counts as the end. OnPlayerStop clears _Start, so
            // once the labels and sliders are reset to zero here, Update leaves them alone until
            // playback starts again.
            if (progress >= 1.0f - 0.000001f)
            {
                OnPlayerStop();
                _MediaPlayer.Control.Rewind();

                string currentFormattedX = FormatTime(0);
                string combinedTimeX = $"{currentFormattedX} / {totalFormatted}";

                // 更新 Text
                _Time1.text = combinedTimeX;
                _Time2.text = combinedTimeX;

                _Slider1.value = 0;
                _Slider2.value = 0;
            }
        }

    }

    /// <summary>
    /// 毫秒转时分秒
    /// </summary>
    /// <param name="ms"></param>
    /// <returns></returns>
    string FormatTime(float ms)
    {
        // The int cast drops fractions of a second. Example: 3725400 ms gives 3725 s, which is
        // hours 1, minutes 125 / 60 = 2 and seconds 125 % 60 = 5, shown as 01:02:05. Hours are not
        // capped, so 100 or more hours prints three digits.
        int totalSeconds = (int)(ms / 1000f);
        int hours = totalSeconds / 3600;
        int minutes = totalSeconds % 3600 / 60;
        int seconds = totalSeconds % 3600 % 60;

        string hh = string.Format("{0:D2}", hours);
        string mm = string.Format("{0:D2}", minutes);
        string ss = string.Format("{0:D2}", seconds);

        return $"{hh}:{mm}:{ss}";
    }

    public override void OnOpen()
    {
        base.OnOpen();

        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        // <><><><><><><><><><><><> 打开网络视频 <><><><><><><><><><><><>

        string videoPath = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + HelloTUnitySingleton<HelloState>.Ins.VideoPath;

        // The video opens with autoplay off, and OnPlayerStart below begins playback. The total
        // shown right after opening uses whatever duration Info reports at that moment; Update
        // rewrites the label during playback once the duration is positive.
        _MediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, videoPath, false);
        float totalTime = _MediaPlayer.Info.GetDurationMs();

        string currentFormatted = FormatTime(0);
        string totalFormatted = FormatTime(totalTime);
        string combinedTime = $"{currentFormatted} / {totalFormatted}";

        _Time1.text = combinedTime;
        _Time2.text = combinedTime;

        // <><><><><><><><><><><><> 界面显示 <><><><><><><><><><><><>

        _CurState = 0;

        if (_CurState == 0)
        {
            // <><><><><><><><><><><><> 横屏布局 <><><><><><><><><><><><>

            _Player.rotation = Quaternion.Euler(0f, 0f, 0f);
            // In the unrotated layout the player rect takes the screen's width and height, and
            // only the first bar and close button stay active.
            _Player.sizeDelta = new Vector2(Screen.width, Screen.height);

            _MainBar1.SetActive(true);
            _Close1.gameObject.SetActive(true);

            _MainBar2.SetActive(false);
            _Close2.gameObject.SetActive(false);

            OnPlayerStart();
        }
        else
        {
            // <><><><><><><><><><><><> 竖屏布局 <><><><><><><><><><><><>

            _Player.rotation = Quaternion.Euler(0f, 0f, -90f);
            _Player.sizeDelta = new Vector2(Screen.height, Screen.width);

            _MainBar1.SetActive(false);
            _Close1.gameObject.SetActive(false);

            _MainBar2.SetActive(true);
            _Close2.gameObject.SetActive(true);

            OnPlayerStart();
        }
    }

    public override void OnClose()
    {
        base.OnClose();

        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// 视频播放
    /// </summary>
    private void OnPlayerStart()
    {
        _Start = true;
        // Both bars are updated, not just the visible one, so switching layouts during playback
        // still shows the stop button.
        _StartBtn1.gameObject.SetActive(false);
        _StopBtn1.gameObject.SetActive(true);
        _StartBtn2.gameObject.SetActive(false);
        _StopBtn2.gameObject.SetActive(true);

        _MediaPlayer.Control.Play();
    }

    /// <summary>
    /// 视频停止
    /// </summary>
    private void OnPlayerStop()
    {
        _Start = false;
        _StartBtn1.gameObject.SetActive(true);
        _StopBtn1.gameObject.SetActive(false);
        _StartBtn2.gameObject.SetActive(true);
        _StopBtn2.gameObject.SetActive(false);

        // Update's end check calls this before Rewind, so playback is halted first and then
        // returned to the start.
        _MediaPlayer.Control.Stop();
    }

    /// <summary>
    /// 视频关闭
    /// </summary>
    private void OnPlayerClose()
    {
        // Stopping first also clears _Start, so Update no longer writes to the labels or sliders
        // once the page is closed through HelloPage.
        OnPlayerStop();

        HelloTUnitySingleton<HelloPage>.Ins.Close();
    }

    /// <summary>
    /// 横屏切换竖屏
    /// </summary>
    private void OnPlayerFullScreen1()
    {
        _CurState = 1;

        // Rotating by -90 degrees and swapping width and height makes the rotated rect cover the
        // screen. For example, on a 1080 x 1920 screen the rect becomes 1920 wide by 1080 high
        // before rotation.
        _Player.rotation = Quaternion.Euler(0f, 0f, -90f);
        _Player.sizeDelta = new Vector2(Screen.height, Screen.width);

        _MainBar1.SetActive(false);
        _Close1.gameObject.SetActive(false);

        _MainBar2.SetActive(true);
        _Close2.gameObject.SetActive(true);
    }

    /// <summary>
    /// 竖屏切换横屏
    /// </summary>
    private void OnPlayerFullScreen2()
    {
        _CurState = 0;

        // Reverses OnPlayerFullScreen1: no rotation, the rect is sized to the screen again, and
        // the first bar and close button become active.
        _Player.rotation = Quaternion.Euler(0f, 0f, 0f);
        _Player.sizeDelta = new Vector2(Screen.width, Screen.height);

        _MainBar1.SetActive(true);
        _Close1.gameObject.SetActive(true);

        _MainBar2.SetActive(false);
        _Close2.gameObject.SetActive(false);
    }
}
