/*
 * Drives the launch screen through the update and loading stages. It reacts to events broadcast
 * during resource handling and calls the next ResMgr step when a stage ends. OnCompareNoFile picks
 * the first screen: an update prompt, a first-use prompt, or a progress bar with a UI version
 * check. The buttons then start an APK download, a store redirect, or the version check. Progress
 * events feed the _Process fill bar, and finishing UI resource loading chains into the model
 * version file download. When that finishes, the Main scene loads and is switched to 0.7 seconds
 * after the load's third callback.
 */
using DG.Tweening;
using HelloX;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Where the app was installed from: an app-store install updates through that store.
public enum Platform
{
    /// <summary>
    /// Default; an update downloads the APK through ResMgr.
    /// </summary>
    NULL,
    /// <summary>
    /// An update opens the store page through RateToOther instead of downloading.
    /// </summary>
    ApplicationTreasure,
}

public class LogoPage : MonoBehaviour 
{
    /// <summary>
    /// Application id placed in the store URI by OnClickUpdate.
    /// </summary>
    private static string PackageName = "com.lanrador.AR";
    #region -- A. 属性 --
    public CanvasGroup _Self;
    public GameObject _HotfixNode;
    public GameObject _FirstLoginNode;
    public GameObject _ProcessNode;
    public Image _Process;
    public Text _Tip;
    public GameObject _SpotImgs;
    public GameObject _TipNode;
    #endregion

    #region -- B. 初始化 --
    private void Awake()
    {
        // Each Register here has a matching UnRegister in OnDestroy; keep the two lists in step
        // when adding or removing an event.
        EventSystemType.Register<EventOnCompareNoFile>(OnCompareNoFile);
        EventSystemType.Register<EventOnDownloadAPK>(OnEventOnDownloadAPK);
        EventSystemType.Register<EventOnDownloadRes>(OnEventOnDownloadRes);
        EventSystemType.Register<EventOnDownloadResFinish>(OnEventOnDownloadResFinish);
        EventSystemType.Register<EventOnCheckRes>(OnEventOnCheckRes);
        EventSystemType.Register<EventOnCheckResFinish>(OnEventOnCheckResFinish);
        EventSystemType.Register<EventOnCheckResError>(OnEventOnCheckResError);
        EventSystemType.Register<EventOnNoUpdate>(OnEventOnNoUpdate);
        EventSystemType.Register<EventOnLoadUIRes>(OnEventOnLoadUIRes);
        EventSystemType.Register<EventOnModelVersionFileDownloading>(OnModelVersionFileDownloading);
        EventSystemType.Register<EventOnModelVersionFileLoadFinish>(OnModelVersionFileLoadFinish);
    }
    void Start()
    {

    }
    private void OnDestroy()
    {
        EventSystemType.UnRegister<EventOnCompareNoFile>(OnCompareNoFile);
        EventSystemType.UnRegister<EventOnDownloadAPK>(OnEventOnDownloadAPK);
        EventSystemType.UnRegister<EventOnDownloadRes>(OnEventOnDownloadRes);
        EventSystemType.UnRegister<EventOnDownloadResFinish>(OnEventOnDownloadResFinish);
        EventSystemType.UnRegister<EventOnCheckRes>(OnEventOnCheckRes);
        EventSystemType.UnRegister<EventOnCheckResFinish>(OnEventOnCheckResFinish);
        EventSystemType.UnRegister<EventOnCheckResError>(OnEventOnCheckResError);
        EventSystemType.UnRegister<EventOnNoUpdate>(OnEventOnNoUpdate);
        EventSystemType.UnRegister<EventOnLoadUIRes>(OnEventOnLoadUIRes);
        EventSystemType.UnRegister<EventOnModelVersionFileDownloading>(OnModelVersionFileDownloading);
        EventSystemType.UnRegister<EventOnModelVersionFileLoadFinish>(OnModelVersionFileLoadFinish);
    }
    #endregion

    #region -- C. 逻辑处理 --





    void Update()
    {

    }


    /// <summary>
    /// 热更结束显示开始界面
    /// </summary>
    private void OnCompareNoFile(EventOnCompareNoFile e)
    {
        // _Update true means an update is required, so only the update prompt is shown and the
        // flow waits for OnClickUpdate.
        if (e._Update)
        {
            _HotfixNode.SetActive(true);
            _FirstLoginNode.SetActive(false);
            _SpotImgs.SetActive(false);
            _ProcessNode.SetActive(false);
            _Process.fillAmount = 0;
            _Tip.text = "正在下载中...";


        }
        else
        {
            // IsFirstUse reads 0 until OnClickEnter stores 1, so the first-use prompt appears only
            // until the user presses Enter. Later launches go straight to the UI version check.
            int usedBefore = PlayerPrefs.GetInt("IsFirstUse", 0);
            Debug.Log("--------------- First Time Start -----------------" + usedBefore);
            if (usedBefore == 0)
            {
                _HotfixNode.SetActive(false);
                _FirstLoginNode.SetActive(true);
                _SpotImgs.SetActive(true);
                _ProcessNode.SetActive(false);
                _Process.fillAmount = 0;
                _Tip.text = "正在更新中...";

            }
            else
            {
                _HotfixNode.SetActive(false);
                _FirstLoginNode.SetActive(false);
                _SpotImgs.SetActive(false);
                _ProcessNode.SetActive(true);
                _Process.fillAmount = 0;
                _Tip.text = "正在更新中...";

                ResMgr.Ins.CheckUIVersion();



            }


        }

    }

    public void OnClickUpdate()
    {
        _HotfixNode.SetActive(false);
        _FirstLoginNode.SetActive(false);
        _SpotImgs.SetActive(false);
        _ProcessNode.SetActive(true);
        // Only ApplicationTreasure leaves through the store; every other value downloads the APK
        // in-app.
        if(CurPlatform == Platform.ApplicationTreasure)
        {
            RateToOther(PackageName, "com.tencent.android.qqdownloader");
        }
        else
        {
            ResMgr.Ins.DownloadAPK();
        }
        
    }

    public void OnClickEnter()
    {
        _HotfixNode.SetActive(false);
        _FirstLoginNode.SetActive(false);
        _SpotImgs.SetActive(false);
        _ProcessNode.SetActive(true);
        PlayerPrefs.SetInt("IsFirstUse", 1);
        ResMgr.Ins.CheckUIVersion();
    }

    /// <summary>
    /// Public, so it can be set on the component; it is read only by OnClickUpdate.
    /// </summary>
    public Platform CurPlatform = Platform.NULL;
    private void OnEventOnDownloadAPK(EventOnDownloadAPK e)
    {
        Debug.Log("EventOnDownloadAPK = " + e._Per);
        _Process.fillAmount = e._Per;


    }

    private void OnEventOnDownloadRes(EventOnDownloadRes e)
    {
        _Process.fillAmount = e._Per;
    }

    private void OnEventOnDownloadResFinish(EventOnDownloadResFinish e)
    {
        // Each stage finish resets the bar to 0 so the next stage's progress starts empty, and the
        // tip text names the next stage.
        _Process.fillAmount = 0;
        _Tip.text = "正在效验文件...";
    }

    private void OnEventOnCheckRes(EventOnCheckRes e)
    {
        _Process.fillAmount = e._Per;
    }

    private void OnEventOnCheckResFinish(EventOnCheckResFinish e)
    {
        _Process.fillAmount = 0;
        _Tip.text = "正在加载中...";

    }

    private void OnEventOnCheckResError(EventOnCheckResError e)
    {
        // A check error only shows the tip node; no further step is started from here.
        _TipNode.SetActive(true);
    }

    private void OnEventOnNoUpdate(EventOnNoUpdate e)
    {
        Debug.Log("EventOnDownloadEnd");
        // No update is needed, so loading of UI resources starts directly.
        _Process.fillAmount = 0;
        _Tip.text = "正在加载中...";
        ResMgr.Ins.LoadUIRes();

    }

    private void OnEventOnLoadUIRes(EventOnLoadUIRes e)
    {
        _Process.fillAmount = e._Per;
        // Image clamps fillAmount to the range 0 to 1, so a reported value of 1 or more ends this
        // stage and starts the model version file download.
        if (_Process.fillAmount >= 1)
        {
            _Process.fillAmount = 0;
            _Tip.text = "正在加载中...";


            ResMgr.Ins.DownloadModelVersionFile();
        }
    }
    public void OnLoadFinish()
    {
        // Loads the Main scene with four callbacks. The progress callback reuses the fill bar, and
        // the third schedules OnComplete by name, so renaming OnComplete breaks that Invoke
        // without a compile error.
        SceneMgr.Ins.LoadScene("Main", () =>
        {
            Debug.Log("Begin load scene...");
        },
        (float process) =>
        {
            _Process.fillAmount = process;
        },
        () =>
        {
            Invoke("OnComplete", 0.7f);
        },
        () =>
        {
            Debug.Log("End load scene...");
        });

    }
    #endregion

    #region -- D. 数据响应 --
    private void OnModelVersionFileDownloading(EventOnModelVersionFileDownloading e)
    {
        Debug.Log("EventOnDownloadModelVersionFile = " + e._Per);
        _Process.fillAmount = e._Per;
    }

    private void OnModelVersionFileLoadFinish(EventOnModelVersionFileLoadFinish e)
    {
        // Last stage of the chain; it leads to the scene load.
        OnLoadFinish();
    }

    public void OnComplete()
    {
        SceneMgr.Ins.Change();
    }


    public static void RateToOther(string appPkg,string marketPkg)
    {
        // AndroidJavaClass needs an Android runtime, so in the editor this does nothing.
        if (Application.isEditor) return;
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "market://details?id=" + appPkg);

        intentObject.Call<AndroidJavaObject>("setData", uriObject);
        intentObject.Call<AndroidJavaObject>("setPackage", marketPkg);


        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("startActivity", intentObject);
    }

    public void CloseApp()
    {
        Application.Quit();
    }
    #endregion
}
