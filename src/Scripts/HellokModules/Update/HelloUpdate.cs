   /*
    * Compares the running app's version with a version file downloaded from the server and, for
    * update codes 1 to 3, opens a store link and quits. CheckAppVersionAsync downloads to a temp
    * file, parses it, compares it with Application.version and dispatches on the comparison code.
    * The three update methods run identical steps.
    */
   using Hello;
using System.Threading.Tasks;

public class HelloUpdate : HelloTUnitySingleton<HelloUpdate> {
    public override void Awake() {
        base.Awake();
       
    }

    /// <summary>
    /// 检查遥控器app版本
    /// </summary>
    /// <returns></returns>
    public async Task<int> CheckAppVersionAsync() {
        /// 远程版本号
        string versionUrl = HelloState.Ins.GetNetFile("/Student/Android/Android.Version");
        /// 本地版本号存储文件
        string versionFile = HelloUtils.Ins.GetTempFile("/Android.Version");

        // A negative download result stops the check early and is reported to the caller as -1,
        // before any parsing.
        int re = await HelloUtils.Ins.DownloadFileAsync(versionUrl, versionFile);
        if (re < 0) {
            UnityEngine.Debug.Log($"网络错误，请连接后重试！url = {versionUrl}");
            return -1;
        }

        string remoteVersion = HelloUtils.Ins.ParseAppVersionFile(versionFile);
        string localVersion = UnityEngine.Application.version;
        re = HelloUtils.Ins.CompareVersion(remoteVersion, localVersion);

        // 版本比较结果
        UnityEngine.Debug.Log("更新状态：" + re);
        // Comparison -1 maps to -2, 0 means no update, 1 to 3 trigger an update, and any other
        // value maps to -100.
        switch (re) {
            case -1:
                UnityEngine.Debug.Log("内部错误：版本号错误！");
                return -2;
            case 1:
                VersionXUpdate();
                break;
            case 2:
                VersionYUpdate();
                break;
            case 3:
                VersionZUpdate();
                break;
            case 0: 
                break;
            default:
                UnityEngine.Debug.Log("内部错误：未知！");
                return -100;
        }

        // For 0 to 3 the comparison code itself is returned, although for 1 to 3 the app has
        // already asked to quit.
        return re;
    }
    public void VersionXUpdate()
    {

       UpdateApp();
        // Quit follows OpenURL, so the store link is requested before the app closes; in the Unity
        // editor Quit has no effect.
        UnityEngine.Application.Quit();
    }

    public void VersionYUpdate()
    {
        UpdateApp();
        UnityEngine.Application.Quit();
    }

    public void VersionZUpdate()
    {

        UpdateApp();
        UnityEngine.Application.Quit();
    }

    public void UpdateApp()
    {

        // The link uses a custom URL scheme, so whether anything opens depends on an app on the
        // device being registered for it.
        UnityEngine.Application.OpenURL("tmast://appdetails?pname=com.lanrador.AR");

    }
}
