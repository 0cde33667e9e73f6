/*
 * Shows a short progress bar after login while the resource config loads, then moves on to the
 * main pages. OnOpen calls StartLoad, which awaits LoadResConfigAsync, picks a total bar time from
 * a random extra minus the time the load took, and sets _Start. Update then fills the bar each
 * frame. Once past that total, it opens PageMain, PageIndex and, unless disabled, PageHelp.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using TMPro;
using Hello;

public class PageLoading : HelloPageBase
{
    private bool _Start;
    private float _Total;
    private float _Cur;

    private ProceduralImage _Process;
    private TextMeshProUGUI _Tips;

    public override void OnOpen()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        StartLoad();
    }

    public override void OnClose()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    private void Awake()
    {
        Init();

        HelloPage.Load(gameObject.name, this);

        // Seeds Unity's random generator from the clock's tick count cast to int, so the bar
        // length varies between runs.
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

        _Process = _View["/PageLoading/ProcessBar/Process"].GetComponent<ProceduralImage>();
        _Tips = _View["/PageLoading/Tips"].GetComponent<TextMeshProUGUI>();
    }

    private async void Update()
    {
        if (_Start)
        {
            _Cur += Time.deltaTime;
            // The fill is elapsed time over total; the label shows it as a whole percentage, with
            // the number in a larger size tag.
            _Process.fillAmount = _Cur / _Total;
            _Tips.text = "<size=118>" + ((int)(_Process.fillAmount * 100)).ToString() + "</size>%";
            if(_Cur > _Total)
            {
                // _Start is cleared before the await so later frames skip this block and the pages
                // open only once.
                _Start = false;
                
                await Task.Delay(TimeSpan.FromSeconds(0.36f));
                Debug.Log("进入主场景...");
                HelloTUnitySingleton<HelloPage>.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
                HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageMain", PageOpenAndCloseType.Normal);
                HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageIndex", PageOpenAndCloseType.Normal);

                // PageHelp opens when HelpNo is missing or stored as 1; any other stored value
                // suppresses it.
                if (ES3.KeyExists("HelpNo"))
                {
                    if(ES3.Load<int>("HelpNo", 1) == 1)
                    {
                        HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageHelp", PageOpenAndCloseType.Normal);
                    }
                }
                else
                {
                    HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage("PageHelp", PageOpenAndCloseType.Normal);
                }
            }
        }
    }

    private void OnDestroy()
    {
    }

    private async void StartLoad()
    {
        // 加载资源文件
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        sw.Start();
        await HelloTUnitySingleton<HelloResource>.Ins.LoadResConfigAsync();

        sw.Stop();
        Debug.Log("总共等待了 ：" + this.name + " : " + sw.ElapsedMilliseconds + "毫秒");

        int interval = UnityEngine.Random.Range(0, 100);
        // Base 0.36 s plus up to 0.495 s of random extra, minus the load time: interval 40 and a
        // 100 ms load give 0.36 + 0.2 - 0.1 = 0.46 s.
        _Total = 0.36f + interval / 100f * 0.5f - sw.ElapsedMilliseconds * 0.001f;
        _Cur = 0;
        _Start = true;
    }
}
