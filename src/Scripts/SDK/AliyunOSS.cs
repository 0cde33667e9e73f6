/*
 * Sends files to the logged-in user's resource server over HTTP. An upload awaits
 * HelloCommon.UploadFileAsync and reports through the begin, failure and success callbacks; a
 * delete sends a DELETE request, polls it each frame and logs any error.
 */
using System;
using System.IO;
using HelloExtension;
using UnityEngine;
using UnityEngine.Networking;

// Stand-in for the Aliyun OSS object storage: objects go to the resource server's HTTP upload (the login's ip), under their key.
public class AliyunOSS : HelloTUnitySingleton<AliyunOSS>
{
    public void Init()
    {
    }

    public async void UploadFile1(string key, string file, Action<object> onBegin, Action<object> onFailed, Action<object> onSuccess, Action<object> onProgress)
    {
        onBegin?.Invoke(key);
        // The key's folder, with backslashes turned to slashes, is the upload path, so key
        // "a/b/c.png" posts to ip + "/upload/a/b" as "c.png", typed image/png.
        string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + "/upload/" + Path.GetDirectoryName(key).Replace('\\', '/');
        string mime = "image/" + Path.GetExtension(key).TrimStart('.');
        int ret = await HelloTUnitySingleton<HelloCommon>.Ins.UploadFileAsync(url, file, Path.GetFileName(key), mime, p => onProgress?.Invoke(p));
        // Only a negative result counts as failure.
        if (ret < 0)
            onFailed?.Invoke(key);
        else
            onSuccess?.Invoke(key);
    }

    public void UploadFile2(string key, string file, Action<object> onBegin, Action<object> onFailed, Action<object> onSuccess)
    {
        UploadFile1(key, file, onBegin, onFailed, onSuccess, null);
    }

    public async void DeleteAuthObject2(string file)
    {
        using var uwr = new UnityWebRequest(HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + "/" + file) { method = "DELETE" };
        uwr.SendWebRequest();
        while (!uwr.isDone)
            await new HelloWaitForUpdate();
        if (uwr.isNetworkError || uwr.isHttpError)
            HelloDebugger.LogError(uwr.error);
    }
}
