/*
 * Gathers shared helpers, reachable everywhere through the global alias HelloUtils: path builders
 * that append slash-prefixed fragments to Unity base directories, and UnityWebRequest uploads,
 * downloads and texture loads. Those requests poll isDone, awaiting HelloWaitForUpdate between
 * checks while reporting progress. File hashing and copying hop to a background thread and back.
 * Further helpers sign CDN URLs, check phone numbers and passwords with regexes, and read and
 * compare version strings. Request helpers log failures and signal them by -1, null or "" rather
 * than throwing.
 */
global using HelloUtils = HelloCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using HelloExtension;
using UnityEngine;
using UnityEngine.Networking;

public class HelloCommon : HelloTUnitySingleton<HelloCommon>
{
    public string GetResVersionKey(string name)
    {
        // Joins the resource folder, the name and a ".ab" extension, so a name of "/ui" gives
        // "/AutoGen/Res/ui.ab"; name must carry its own leading slash.
        return HelloConfig.ResFilePath + name + ".ab";
    }

    /// <summary>
    /// 获取临时文件目录
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public string GetTempFile(string file)
    {
        // Like the other path helpers, file is appended with no separator added, so it must begin
        // with "/"; "/a.zip" becomes persistentDataPath + "/Temp/a.zip".
        return Application.persistentDataPath + "/Temp" + file;
    }
    
    /// <summary>
    /// 获取本地可持久化文件路径
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public string GetRemoteFile(string file)
    {
        return Application.persistentDataPath + file;
    }
    /// <summary>
    /// 获取内部文件路径
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public string GetLocalFile(string file)
    {
        return Application.streamingAssetsPath + file;
    }
    /// <summary>
    /// 获取本地资源路径
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public string GetPrefab(string file)
    {
        return "Assets" + file;
    }

    /// <summary>
    /// 上传本地文件
    /// </summary>
    /// <param name="url"></param>
    /// <param name="file"></param>
    /// <param name="filename"></param>
    /// <param name="mimetype"></param>
    /// <param name="OnUpdate"></param>
    /// <param name="OnFinish"></param>
    /// <returns></returns>
    public async Task<int> UploadFileAsync(string url, string file, string filename, string mimetype, Action<float> OnUpdate = null, Action OnFinish = null)
    {
        // The whole file is read into memory synchronously before the request is built, and it is
        // sent as a single multipart field named "file".
        byte[] data = File.ReadAllBytes(file);
        var formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormFileSection("file", data, filename, mimetype));

        UnityWebRequest uwr = UnityWebRequest.Post(url, formData);
        uwr.SendWebRequest();

        // Polls once per awaited update until the request completes, passing the upload fraction
        // (0 to 1) to OnUpdate on each pass.
        while (!uwr.isDone)
        {
            if (OnUpdate != null)
            {
                OnUpdate(uwr.uploadProgress);
            }
             await new HelloWaitForUpdate();
        }

        // OnFinish runs on both outcomes; only the return value, -1 or 0, tells the caller whether
        // the upload failed.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            HelloDebugger.LogError("url ：" + url);
            HelloDebugger.LogError(uwr.error);

            if (OnFinish != null)
            {
                OnFinish();
            }
            return -1;
        }
        else
        {
            if (OnFinish != null)
            {
                OnFinish();
            }
        }
        return 0;
    }

   
    /// <summary>
    /// 下载文件
    /// </summary>
    /// <param name="url"></param>
    /// <param name="file"></param>
    /// <returns></returns>
    public async Task<int> DownloadFileAsync(string url,string file, Action<float> action = null)
    {

        using UnityWebRequest uwr = UnityWebRequest.Get(url);

        uwr.SendWebRequest();

        while (!uwr.isDone)
        {
            if(action != null)
            {
                action(uwr.downloadProgress);
            }
            await new HelloWaitForUpdate();
        }

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            HelloDebugger.LogError("url ：" + url);
            HelloDebugger.LogError(uwr.error);

            // On failure nothing is written and the progress callback never receives its final 1.
            return -1;
        }
        else
        {
            // The target directory is created first so File.Open can succeed; FileMode.Create then
            // replaces any existing file with the full response body held in memory.
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            using (FileStream fileStream = File.Open(file, FileMode.Create))
            {
                fileStream.Write(uwr.downloadHandler.data, 0, uwr.downloadHandler.data.Length);
            }
            if (action != null)
            {
                action(1);
            }
        }
        return 0;
    }

    /// <summary>
    /// 加载贴图
    /// </summary>
    /// <param name="url"></param>
    /// <param name="file"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public async Task<Texture2D> LoadTexture2D(string url, string file, Action<float> action = null)
    {

        UnityWebRequest uwr = new UnityWebRequest(url);
        // Passing true makes the decoded texture readable; the same handler still exposes the raw
        // bytes, which are also saved to file below.
        var downloadTexture = new DownloadHandlerTexture(true);
        uwr.downloadHandler = downloadTexture;

        uwr.SendWebRequest();

        while (!uwr.isDone)
        {
            if (action != null)
            {
                action(uwr.downloadProgress);
            }
            await new HelloWaitForUpdate();
        }

        // Unlike DownloadFileAsync, failure still reports progress 1 so a progress display can
        // close, and null is returned instead of -1.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            HelloDebugger.LogWarning("url = " + url);
            HelloDebugger.LogWarning(uwr.error);

            if (action != null)
            {
                action(1);
            }
            return null;
        }
        else
        {
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            using (FileStream fileStream = File.Open(file, FileMode.Create))
            {
                fileStream.Write(uwr.downloadHandler.data, 0, uwr.downloadHandler.data.Length);
            }
            if (action != null)
            {
                action(1);
            }
            return downloadTexture.texture;
        }
    }

    /// <summary>
    /// 加载本地贴图
    /// </summary>
    /// <param name="file"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public async Task<Texture2D> LoadTexture2DLocal(string file, Action<float> action = null)
    {
        file = "file://" + file;

        UnityWebRequest uwr = new UnityWebRequest(file);
        var downloadTexture = new DownloadHandlerTexture(true);
        uwr.downloadHandler = downloadTexture;

        uwr.SendWebRequest();

        while (!uwr.isDone)
        {
            if (action != null)
            {
                action(uwr.downloadProgress);
            }
            await new HelloWaitForUpdate();
        }

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            HelloDebugger.LogWarning("file = " + file);
            HelloDebugger.LogWarning(uwr.error);

            if (action != null)
            {
                action(1);
            }
            return null;
        }
        else
        {
            if (action != null)
            {
                action(1);
            }
            return downloadTexture.texture;
        }
    }
    /// <summary>
    /// check file md5
    /// </summary>
    /// <param name="file"></param>
    /// <param name="md5"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public async Task<bool> CheckFileMD5(string file, string md5, Action<float> action = null)
    {
        // The starting thread id is kept so that, after switching, the code can warn if the hash
        // did not actually run on another thread.
        var main = Thread.CurrentThread.ManagedThreadId;

        await new HelloWaitForBackgroundThread();

        var other = Thread.CurrentThread.ManagedThreadId;

        // Hashing runs after HelloWaitForBackgroundThread so a large file does not block the
        // calling thread; execution resumes through HelloWaitForUpdate before the callback runs.
        var fileMd5 = HelloSafety.CalcFileMD5(file);

        await new HelloWaitForUpdate();

        if(main == other)
        {
            HelloDebugger.LogWarning("Warning: (mainID == otherID)");
        }

        if (action != null)
        {
            action(1);
        }
        // The comparison ignores case, so "abc" matches "ABC"; the progress callback fires once,
        // with 1, before the result is returned.
        return fileMd5.ToUpper().Equals(md5.ToUpper());
    }
    /// <summary>
    /// 拷贝文件
    /// </summary>
    /// <param name="src"></param>
    /// <param name="des"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public async Task CopyFile(string src, string des, Action<float> action = null)
    {
        var main = Thread.CurrentThread.ManagedThreadId;

        await new HelloWaitForBackgroundThread();

        var other = Thread.CurrentThread.ManagedThreadId;

        // Directory creation and the copy (true lets it replace an existing des) both run on the
        // background thread before control returns via HelloWaitForUpdate.
        string dir = Path.GetDirectoryName(des);
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.Copy(src, des, true);

        await new HelloWaitForUpdate();

        if (main == other)
        {
            HelloDebugger.LogWarning("Warning: (mainID == otherID)");
        }

        if (action != null)
        {
            action(1);
        }
    }
    /// <summary>
    /// 下载文件
    /// </summary>
    /// <param name="url"></param>
    /// <param name="file"></param>
    /// <param name="doing"></param>
    /// <param name="done"></param>
    /// <returns></returns>
    public IEnumerator DownLoadFile(string url, string file, Action<float> doing = null, Action done = null)
    {
        // Coroutine form of DownloadFileAsync; when run as a Unity coroutine, yielding 1 waits one
        // frame between isDone checks.
        UnityWebRequest uwr = UnityWebRequest.Get(url);

        uwr.SendWebRequest();

        while (!uwr.isDone)
        {
            if (doing != null)
                doing(uwr.downloadProgress);
            yield return 1;
        }

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            HelloDebugger.LogWarning("url ：" + url);
            HelloDebugger.LogWarning(uwr.error);

            // Both branches call doing(1) and done(), so the caller cannot tell failure from
            // success through these callbacks; only the log and the file on disk differ.
            if (doing != null)
                doing(1);
            if (done != null)
                done();
        }
        else
        {
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            using (FileStream fileStream = File.Open(file, FileMode.Create))
            {
                fileStream.Write(uwr.downloadHandler.data, 0, uwr.downloadHandler.data.Length);
            }
            if (doing != null)
                doing(1);
            if (done != null)
                done();
        }
    }
    /// <summary>
    /// 生成授权地址
    /// </summary>
    /// <param name="url"></param>
    /// <param name="hour"></param>
    /// <returns></returns>
    public string CalculateAuthA(string url, int hour = 0)
    {
        string pvk = "YOUR_CDN_AUTH_KEY";
        // Ticks are converted to whole seconds (10,000,000 per second) and pushed forward by
        // hour*3600 + 1800; with hour = 2 the timestamp lies 9000 seconds further ahead.
        long ts = (DateTime.UtcNow.Ticks - 621355968000000000) / 10000000 + hour * 3600 + 1800;
        string rand_str = Guid.NewGuid().ToString("N");
        string uid = "0";

        // The hash input is the part of url after ".com" joined by "-" with timestamp, random
        // string, uid and key; if ".com" is absent, IndexOf gives -1, so the hashed part starts at
        // index 3. The query repeats the same fields, with the hash in place of the key.
        string sstr = HelloSafety.HashString(url.Substring(url.IndexOf(".com") + 4) + "-" + ts + "-" + rand_str + "-" + uid + "-" + pvk);
        return url + "?auth_key=" + ts + "-" + rand_str + "-" + uid + "-" + sstr;
    }

    /// <summary>
    /// 手机号验证
    /// </summary>
    /// <param name="tel"></param>
    /// <returns></returns>
    public bool IsTel(string tel)
    {
        bool isTel = false;
        if (_TelRgx.IsMatch(tel))
        {
            isTel = true;
        }
        return isTel;
    }

    /// <summary>
    /// Matches exactly 11 digits: a leading 1, then a digit from 3 to 9, then nine more; a null
    /// argument makes IsMatch throw.
    /// </summary>
    Regex _TelRgx = new Regex(@"^[1][3-9][0-9]{9}$");

    /// <summary>
    /// 密码验证
    /// </summary>
    /// <param name="pwd"></param>
    /// <returns></returns>
    public bool IsPwd(string pwd)
    {
        bool isPwd = false;
        if (_PwdRgx.IsMatch(pwd))
        {
            isPwd = true;
        }
        return isPwd;
    }
    /// <summary>
    /// Accepts any 6 to 16 characters other than a line break, with no class of character required.
    /// </summary>
    Regex _PwdRgx = new Regex(@"^.{6,16}$");
    /// <summary>
    /// 下载内部文件
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public async Task<string> LoadStreamAssetFile(string url)
    {
        UnityWebRequest uwr = UnityWebRequest.Get(url);

        uwr.SendWebRequest();

        while (!uwr.isDone)
        {
            await new HelloWaitForUpdate();
        }

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            HelloDebugger.LogError("url ：" + url);
            HelloDebugger.LogError(uwr.error);

            // An empty string stands for failure, so an empty file cannot be told apart from a
            // failed request.
            return "";
        }
        else
        {
            return uwr.downloadHandler.text;
        }
    }

    // The members above under other names
    public Task<Texture2D> ReadLocalTexture2DAsync(string file)
    {
        return LoadTexture2DLocal(file);
    }

    public Task<Texture2D> ReadNetTexture2DAsync(string url, string file)
    {
        return LoadTexture2D(url, file);
    }

    public string GetShowName(string name)
    {
        return HelloModel.GetShowName(name);
    }

    /// <summary>
    /// 下载文件（开始、进度、结束的回调）
    /// </summary>
    public async Task<int> DownloadFileAsync(string url, string file, Hello.HelloAction onBegin, Hello.HelloAction<float> onUpdate, Hello.HelloAction<int> onEnd)
    {
        // onBegin is awaited before the download and onEnd(ret) after it, but the lambda adapts
        // onUpdate to Action<float>, so progress callbacks are not awaited.
        await onBegin();
        int ret = await DownloadFileAsync(url, file, per => onUpdate(per));
        await onEnd(ret);
        return ret;
    }

    /// <summary>
    /// 读取App版本文件（第一行，如 "1.2.3"）
    /// </summary>
    public string ParseAppVersionFile(string file)
    {
        // Returns "" when the file is missing or empty; otherwise only the first line, trimmed, so
        // "  1.2.3  " yields "1.2.3".
        if (!File.Exists(file))
            return "";
        using (StreamReader sr = new StreamReader(file))
        {
            string line = sr.ReadLine();
            return line == null ? "" : line.Trim();
        }
    }

    /// <summary>
    /// 比较版本号 remote 与 local（x.y.z）：remote 的 x、y、z 更新时返回 1、2、3，否则 0，版本号错误返回 -1
    /// </summary>
    public int CompareVersion(string remote, string local)
    {
        string[] r = remote.Split('.');
        string[] l = local.Split('.');
        // Only the first three parts are compared and a missing part counts as 0; "1.3.0" against
        // "1.2.9" returns 2, "1.2" against "1.2.1" returns 0, and "1.x" returns -1.
        for (int i = 0; i < 3; i++)
        {
            int rv = 0, lv = 0;
            if ((i < r.Length && !int.TryParse(r[i], out rv)) || (i < l.Length && !int.TryParse(l[i], out lv)))
                return -1;
            // The first difference decides at once: a newer remote part returns its 1-based
            // position, an older one returns 0 without checking later parts.
            if (rv != lv)
                return rv > lv ? i + 1 : 0;
        }
        return 0;
    }
}
