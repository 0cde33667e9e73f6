/*
 * Downloads resources over HTTP into persistent storage, checks app, UI and model versions against
 * listed MD5 hashes, and loads the resulting asset bundles. The app check runs CheckNoFile, then
 * CompareNo, which broadcasts whether DownloadAPK and InstallAPK should follow. The UI update
 * chain runs in order: CheckUIVersion, CompareVersionFile, UpdateFiles, CheckFiles,
 * SaveVersionFile and LoadUIRes, after which GetGO can serve prefabs from _AllABs. Models are
 * listed by DownloadModelVersionFile and LoadModelVersionFile, checked by CheckModelVersion,
 * fetched by DownloadModel, shown by LoadModelFile and dropped by Refresh or RemoveModel. Every
 * download goes through LoadObject, and progress reaches the UI only through EventSystemType
 * broadcasts.
 */
using DG.Tweening;
using GallaRio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class ResMgr : TSubUnitySingleton<ResMgr>
{
    // ab桶路径
    public static string _DomainName = "https://res.example/";

    // 无桶文件名称
    public static string _NoFile = "xno";
    // APK文件名称
    public static string _APK = "S4.apk";
    // UI桶文件路径
    public static string _UIPath = "UI";
    // UIversion路径文件名称
    public static string _UIVersionFile = "xversion";
    // model桶文件路径
    public static string _ModelPath = "Model";
    // modelversion路径文件名称
    public static string _ModelVersionFile = "xversion";
    // 头像文件名称
    public static string _HeadPath = "HeadImages";
    //ab桶路径(也是版本上传OSS的路径)
    public static string _BucketPath;

    // 加载进度
    private long cur;
    /// <summary>
    /// Byte counters for LoadUIRes progress: total is the summed size of every listed UI bundle,
    /// and cur grows as each LoadFile finishes.
    /// </summary>
    private long total;

    // 存储文件名称和对应的ab包资源
    private Dictionary<string, AssetBundle> _AllABs = new Dictionary<string, AssetBundle>();
    // 存储文件名称和对应的资源对象
    private Dictionary<string, GameObject> _AllGOs = new Dictionary<string, GameObject>();
    // 版本文件文件信息数据
    private Dictionary<string, FileEntry> _Files = new Dictionary<string, FileEntry>();
    // 版本文件bak文件信息数据
    private Dictionary<string, FileEntry> _FileBaks = new Dictionary<string, FileEntry>();
    // 需要更新的文件信息数据
    private Dictionary<string, FileEntry> _UpdateFiles = new Dictionary<string, FileEntry>();
    // 模型数据
    private Dictionary<string, FileEntry> _ModelFiles = new Dictionary<string, FileEntry>();
    // 存储文件名称和对应的ab包资源
    private Dictionary<string, AssetBundle> _AllModelABs = new Dictionary<string, AssetBundle>();
    // 存储文件名称和对应的资源对象
    private Dictionary<string, GameObject> _AllModelGOs = new Dictionary<string, GameObject>();

    // 存储协程，销毁使用
    private Dictionary<string, Coroutine> _ModelCoroutines = new Dictionary<string, Coroutine>();

    public override void Awake()
    {
        base.Awake();
        // Every local path and remote key below is built from this value, so it must be set before
        // any check or download; for example, version 1.2 gives student/1.2/Android, which keeps
        // each app version's resources in their own folder.
        _BucketPath = "student/" + Application.version + "/Android";
    }

    // 组件销毁时调用
    private void OnDestroy()
    {
    }

    /// <summary>
    /// 获得资源对象
    /// </summary>
    /// <param name="ab_name">ab名称</param>
    /// <param name="res_name">资源名称</param>
    public GameObject GetGO(string ab_name,string res_name)
    {
        // Returns null until LoadUIRes has put the named bundle into _AllABs.
        if (!_AllABs.ContainsKey(ab_name))
        {
            return null;
        }

        // Prefabs are cached by res_name alone, so a later call with the same res_name returns the
        // cached object whatever ab_name is passed.
        if (!_AllGOs.ContainsKey(res_name))
        {
            // The prefab asset itself is cached and returned, not an instance of it.
            GameObject go = _AllABs[ab_name].LoadAsset(res_name) as GameObject;
            _AllGOs.Add(res_name, go);
            return go;
        }

        return _AllGOs[res_name];
    }

    /// <summary>
    /// 加载模型版本文件
    /// </summary>
    public void LoadModelFile(Knowledge knowledge)
    {
        // The loading layer shown here is hidden near the end of LoadModelFileInner, once the
        // model has been placed.
        ShowLoading();
        StartCoroutine(LoadModelFileInner(knowledge));
    }

    /// <summary>
    /// 加载模型版本文件内部
    /// </summary>
    private IEnumerator LoadModelFileInner(Knowledge knowledge)
    {
        // Hides and detaches whatever model is shown, so only the requested one ends up under
        // ModelRoot.
        HideModel();

        GameObject go;
        // 内存不存在
        if (!_AllModelGOs.ContainsKey(knowledge._Model))
        {
            // 读本地文件
            string file_path = Application.persistentDataPath + "/" + _BucketPath + "/" + _ModelPath + "/" + knowledge._Model + ".ab";
            // Reads the bundle that DownloadModel saved at this same path; both the bundle file
            // and the asset inside it are named after knowledge._Model.
            AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(file_path);
            yield return abcr;

            AssetBundleRequest abr = abcr.assetBundle.LoadAssetAsync(knowledge._Model);
            yield return abr;

            // The instance is named after the model so RefreshInner can find it among ModelRoot's
            // children, and it stays inactive until it is placed.
            go = Instantiate(abr.asset as GameObject);
            go.name = knowledge._Model;
            go.SetActive(false);

            // 存储到内存
            _AllModelABs.Add(knowledge._Model, abcr.assetBundle);
            // Caching both the bundle and the instance lets later calls for this model skip the
            // disk load and reuse the same object.
            _AllModelGOs.Add(knowledge._Model, go);
        }
        else
        {
            go = _AllModelGOs[knowledge._Model];
        }

        go.SetActive(true);
        // Passing false keeps local values, which are then reset so the model sits at the root's
        // origin with no rotation and unit scale.
        go.transform.SetParent(ModelMgr.Ins.ModelRoot, false);

        // 安装位置父物体
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.Euler(0, 0, 0);
        go.transform.localScale = Vector3.one;

        ModelMgr.Ins.Reset(go);

        CameraMgr.Ins.ResetCamera();

        HideLoading();
        // The broadcast goes out after the model is placed and carries the knowledge list and
        // animation flag read from this instance.
        EventSystemType.Broadcast(new EventOnModelShow
        {
            _Knowledge = knowledge,
            _KnowledgeDic = ModelMgr.Ins.GetKnowledgeList(go),
            _HasAnimation = ModelMgr.Ins.HasAnim(go)
        });

        ModelMgr.Ins.GetExercises(knowledge._Model);
    }

    /// <summary>
    /// 刷新模型
    /// </summary>
    /// <param name="name">模型名称</param>
    public void Refresh(Knowledge knowledge)
    {
        StartCoroutine(RefreshInner(knowledge));
    }

    /// <summary>
    /// 刷新模型内部
    /// </summary>
    /// <param name="name">模型名称</param>
    public IEnumerator RefreshInner(Knowledge knowledge)
    {
        // 内存存在
        if (_AllModelGOs.ContainsKey(knowledge._Model))
        {
            // Detects whether the cached instance is on screen by matching the child name set in
            // LoadModelFileInner.
            bool nowshow = false;
            for (int i = 0; i < ModelMgr.Ins.ModelRoot.childCount; i++)
            {
                if (ModelMgr.Ins.ModelRoot.GetChild(i).gameObject.name.Equals(knowledge._Model))
                {
                    nowshow = true;
                }
            }

            // Hides only when this model is shown, so refreshing a model that is off screen leaves
            // the current one in place.
            if (nowshow)
            {
                HideModel();
            }

            // 如果内存存在，销毁go
            if (_AllModelGOs.ContainsKey(knowledge._Model))
            {
                // Destroys the cached instance and drops its entry, so the next LoadModelFile
                // builds a fresh one.
                DestroyImmediate(_AllModelGOs[knowledge._Model]);
                _AllModelGOs[knowledge._Model] = null;
                _AllModelGOs.Remove(knowledge._Model);
            }

            // 如果内存存在，销毁ab
            if (_AllModelABs.ContainsKey(knowledge._Model))
            {
                // Unload(true) also frees the assets loaded from the bundle, so the next
                // LoadModelFile reads the file from disk again, for example after a new download.
                _AllModelABs[knowledge._Model].Unload(true);
                _AllModelABs[knowledge._Model] = null;
                _AllModelABs.Remove(knowledge._Model);
            }
        }
        // All work above runs in the coroutine's first step, and it never waits.
        yield break;
    }

    /// <summary>
    /// 关闭模型
    /// </summary>
    public void HideModel()
    {
        // RollbackAll is called before the children are hidden.
        ModelMgr.Ins.RollbackAll();

        // 隐藏
        for (int i = 0; i < ModelMgr.Ins.ModelRoot.childCount; i++)
        {
            // Instances are only deactivated and then detached, not destroyed; they stay in
            // _AllModelGOs so LoadModelFileInner can re-parent them.
            ModelMgr.Ins.ModelRoot.GetChild(i).gameObject.SetActive(false);
        }

        // 释放引用
        ModelMgr.Ins.ModelRoot.DetachChildren();
        ModelMgr.Ins.ClearGO();

        // Listeners are told only after the root has been emptied.
        EventSystemType.Broadcast(new EventOnModelHide());
    }

    /// <summary>
    /// 检查无桶文件
    /// </summary>
    public void CheckNoFile()
    {
        // The remote key has no persistentDataPath prefix, while the local file mirrors the same
        // relative path.
        string nofile = _BucketPath + "/" + _NoFile;
        string nopath = Application.persistentDataPath + "/" + _BucketPath;
        string nofilepath = Application.persistentDataPath + "/" + _BucketPath + "/" + _NoFile;

        if (!Directory.Exists(nopath))
        {
            Directory.CreateDirectory(nopath);
        }

        // Deleting the old copy first means a failed download leaves no file; CompareNo then fails
        // to open it, falls into its catch and reports no update.
        if (File.Exists(nofilepath))
        {
            File.Delete(nofilepath);
        }

        StartCoroutine(LoadObject(nofile, nofilepath,
            delegate (object obj)
            {
                Debug.Log("Download No File~~");
            },
            delegate (object obj)
            {

            },
            delegate (object obj)
            {
                // LoadObject calls the end callback whether or not the request succeeded.
                CompareNo();
            }
        ));
    }

    /// <summary>
    /// 比较更新
    /// </summary>
    private void CompareNo()
    {
        Debug.Log("Compare No~~");

        string nofilepath = Application.persistentDataPath + "/" + _BucketPath + "/" + _NoFile;
        try
        {
            // The first line of the downloaded file is read as the newest app version.
            using (FileStream fs2 = new FileStream(nofilepath, FileMode.Open))
            using (StreamReader sr2 = new StreamReader(fs2))
            {
                // 读取App版本
                float newapp = float.Parse(sr2.ReadLine(), CultureInfo.InvariantCulture);
                // Both versions are compared as floats. For example, a line of 1.3 against an app
                // version of 1.2 broadcasts an update. A version string that is not a plain
                // number, such as 1.2.3, throws, and the catch below reports no update.
                float nowapp = float.Parse(Application.version, CultureInfo.InvariantCulture);

                // 比较App版本
                if (nowapp < newapp)
                {
                    Debug.Log("需要更新 App~~");
                    EventSystemType.Broadcast(new EventOnCompareNoFile { _Update = true });
                }
                else
                {
                    Debug.Log("不需要更新 App~~");
                    EventSystemType.Broadcast(new EventOnCompareNoFile { _Update = false });
                }
            }
        }
        catch (Exception)
        {
            // A missing or unreadable file is treated as no update needed.
            Debug.Log("不需要更新 App~~");
            EventSystemType.Broadcast(new EventOnCompareNoFile { _Update = false });
        }
    }

    /// <summary>
    /// 下载APK文件
    /// </summary>
    public void DownloadAPK()
    {
        object param = "apk";
        // The APK sits under student/ directly, not inside the versioned bucket path.
        string apk = "student/" + _APK;
        string apkpath = Application.persistentDataPath + "/student";
        string apkfilepath = Application.persistentDataPath + "/student/" + _APK;

        if (!Directory.Exists(apkpath))
        {
            Directory.CreateDirectory(apkpath);
        }

        if (File.Exists(apkfilepath))
        {
            File.Delete(apkfilepath);
        }

        StartCoroutine(LoadObject(apk, apkfilepath,
            delegate (object obj)
            {
                Debug.Log("Download APK File~~");
            },
            delegate (object obj)
            {
                // 发送广播下载进度
                EventSystemType.Broadcast(new EventOnDownloadAPK { _Per = (float)obj });
            },
            delegate (object obj)
            {
                // This runs even when the download failed, because LoadObject calls the end
                // callback either way.
                InstallAPK();
            }
            , param));
    }

    /// <summary>
    /// 安装APK
    /// </summary>
    private void InstallAPK()
    {
        string path = Application.persistentDataPath + "/student/" + _APK;
        // Hands the local APK path to the native layer for installation.
        NativeMgr.Ins.CallInstall(path);
    }

    /// <summary>
    /// 检查UI版本
    /// </summary>
    public void CheckUIVersion()
    {
        string file = _BucketPath + "/" + _UIPath + "/" + _UIVersionFile;
        string path = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath;
        string filepath = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath + "/" + _UIVersionFile;

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // Removes the previous version file so that CompareVersionFile reads only the freshly
        // downloaded one.
        if (File.Exists(filepath))
        {
            File.Delete(filepath);
        }

        StartCoroutine(LoadObject(file, filepath,
            delegate (object obj)
            {
                Debug.Log("DownloadUIVersionFile~~");
            },
            delegate (object obj)
            {

            },
            delegate (object obj)
            {
                CompareVersionFile();
            }
        ));
    }

    /// <summary>
    /// 比较版本文件
    /// </summary>
    private void CompareVersionFile()
    {
        string newfile = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath + "/" + _UIVersionFile;
        // The _bak copy is written by SaveVersionFile only after every updated bundle passed its
        // MD5 check, so it records the last verified set.
        string oldfile = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath + "/" + _UIVersionFile + "_bak";

        try
        {
            if (File.Exists(oldfile))
            {
                using (FileStream fs1 = new FileStream(newfile, FileMode.Open))
                using (StreamReader sr1 = new StreamReader(fs1))
                using (FileStream fs2 = new FileStream(oldfile, FileMode.Open))
                using (StreamReader sr2 = new StreamReader(fs2))
                {
                    // 读取新版文件
                    string tempFE = sr1.ReadLine();
                    while (tempFE != null)
                    {
                        // Each line has the form name|md5|size. For example, main|<md5>|2048 gives
                        // name main and size 2048.
                        string[] temp = tempFE.Split('|');
                        FileEntry fe = new FileEntry();
                        fe._Name = temp[0];
                        fe._MD5 = temp[1];
                        fe._Size = long.Parse(temp[2]);
                        // A duplicate name makes Add throw; the catch below logs it, and
                        // UpdateFiles still runs with whatever was collected.
                        _Files.Add(temp[0], fe);
                        tempFE = sr1.ReadLine();
                    }

                    // 读取旧版文件
                    string tempFEBak = sr2.ReadLine();
                    while (tempFEBak != null)
                    {
                        string[] temp = tempFEBak.Split('|');
                        FileEntry fe = new FileEntry();
                        fe._Name = temp[0];
                        fe._MD5 = temp[1];
                        fe._Size = long.Parse(temp[2]);
                        _FileBaks.Add(temp[0], fe);
                        tempFEBak = sr2.ReadLine();
                    }

                    // 检测是否下载过
                    foreach (FileEntry fe in _Files.Values)
                    {
                        // 检测列表中
                        if (_FileBaks.ContainsKey(fe._Name))
                        {
                            FileEntry fe2 = _FileBaks[fe._Name];
                            // 比较版本
                            if (!fe._MD5.Equals(fe2._MD5))
                            {
                                _UpdateFiles.Add(fe._Name, fe);
                            }
                        }
                        else // 检测列表不存在
                        {
                            _UpdateFiles.Add(fe._Name, fe);
                        }
                    }
                }
            }
            else
            {
                // With no backup, as on a first run, every listed bundle is queued for download.
                using (FileStream fs1 = new FileStream(newfile, FileMode.Open))
                using (StreamReader sr1 = new StreamReader(fs1))
                {
                    // 读取新版文件
                    string tempFE = sr1.ReadLine();
                    while (tempFE != null)
                    {
                        string[] temp = tempFE.Split('|');
                        FileEntry fe = new FileEntry();
                        fe._Name = temp[0];
                        fe._MD5 = temp[1];
                        fe._Size = long.Parse(temp[2]);
                        _UpdateFiles.Add(temp[0], fe);
                        tempFE = sr1.ReadLine();
                    }
                }
            }
        }
        catch (Exception)
        {
            Debug.Log("检查版本文件错误~~");
        }
        finally
        {
            // UpdateFiles runs even after an error; with nothing queued its total is 0 and it
            // broadcasts EventOnNoUpdate.
            UpdateFiles();
        }
    }

    /// <summary>
    /// 更新文件
    /// </summary>
    private void UpdateFiles()
    {
        // These locals, not the fields of the same names, are captured and shared by every
        // download callback below.
        long cur = 0;
        long total = 0;
        foreach (FileEntry fe in _UpdateFiles.Values)
        {
            total += fe._Size;
        }

        Debug.Log("本次更新大小：" + total);

        // A non-zero byte total is the only test for work to do, so entries whose sizes are all
        // zero also end in EventOnNoUpdate.
        if (total > 0)
        {
            object param = "UI";
            foreach (FileEntry fe in _UpdateFiles.Values)
            {
                string file = _BucketPath + "/" + _UIPath + "/" + fe._Name+".ab";
                string path = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath+"/"+fe._Name + ".ab";

                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                // All downloads start at once as parallel coroutines. Each callback captures its
                // own fe, because a foreach variable is fresh on each pass.
                StartCoroutine(LoadObject(file, path,
                    delegate (object obj)
                    {

                    },
                    delegate (object obj)
                    {
                        // Overall progress is bytes already finished plus this file's partial
                        // bytes. For example, with files of 100 and 300 bytes, the first done and
                        // the second at 0.5, the result is (300*0.5+100)/400 = 0.625.
                        float per = (float)obj;
                        // 发送广播下载进度
                        EventSystemType.Broadcast(new EventOnDownloadRes { _Per = (fe._Size * per + cur) / total});
                    },
                    delegate (object obj)
                    {
                        // Finished files add their full size whether or not the download
                        // succeeded, so CheckFiles runs once, when the last one ends.
                        cur += fe._Size;
                        if (cur == total)
                        {
                            // 发送广播下载完成
                            EventSystemType.Broadcast(new EventOnDownloadResFinish());

                            CheckFiles();
                        }
                    }
                    ,param
                    ));
            }
        }
        else
        {
            EventSystemType.Broadcast(new EventOnNoUpdate());
        }
    }

    /// <summary>
    /// 检测文件完整性
    /// </summary>
    public void CheckFiles()
    {
        // Progress here counts files, not bytes. check turns false on any missing file or hash
        // mismatch. With an empty _UpdateFiles, nothing is broadcast.
        bool check = true;
        long cur = 0;
        long total = _UpdateFiles.Count;

        foreach (var fe in _UpdateFiles.Values)
        {
            string path = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath + "/" + fe._Name + ".ab";
            if (File.Exists(path))
            {
                // CheckMgr hashes the file and later passes the hash string to the second
                // callback, where it is compared with the listed MD5.
                CheckMgr.Ins.AddTask(path,
                    delegate (object obj)
                    {

                    },
                    delegate (object obj)
                    {
                        string md5 = (string)obj;
                        if (!md5.Equals(fe._MD5))
                        {
                            check = false;
                        }
                        cur++;
                        // 发送广播校检进度
                        EventSystemType.Broadcast(new EventOnCheckRes { _Per = (float)cur / total });

                        // For example, with three files progress goes 1/3, 2/3, then 1, and the
                        // outcome is decided only on the last report.
                        if (cur == total)
                        {
                            if (check)
                            {
                                // 发送广播校检完成
                                EventSystemType.Broadcast(new EventOnCheckResFinish());
                                SaveVersionFile();
                            }
                            else
                            {
                                // The backup is left as it was, so the next CheckUIVersion queues
                                // the same changed bundles again.
                                EventSystemType.Broadcast(new EventOnCheckResError());
                            }
                        }
                    });
            }
            else
            {
                // A missing file counts as a failure but still advances the count, so the final
                // event still fires.
                check = false;
                cur++;
                // 发送广播校检进度
                EventSystemType.Broadcast(new EventOnCheckRes { _Per = (float)cur / total });

                if (cur == total)
                {
                    if (check)
                    {
                        // 发送广播校检完成
                        EventSystemType.Broadcast(new EventOnCheckResFinish());
                        SaveVersionFile();
                    }
                    else
                    {
                        EventSystemType.Broadcast(new EventOnCheckResError());
                    }
                }
            }

        }
    }

    /// <summary>
    /// 保存版本文件
    /// </summary>
    public void SaveVersionFile()
    {
        string path = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath;
        string versionfile = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath + "/" + _UIVersionFile;
        string bakfile = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath + "/" + _UIVersionFile + "_bak";

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // Overwriting the backup marks the downloaded version as verified; later comparisons queue
        // only bundles whose MD5 changes after this.
        File.Copy(versionfile, bakfile, true);

        LoadUIRes();
    }

    /// <summary>
    /// 加载UI资源
    /// </summary>
    public void LoadUIRes()
    {
        // 加载版本文件
        _Files.Clear();
        // Loads from the verified backup, not from the freshly downloaded version file.
        using (FileStream fs1 = new FileStream(Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath + "/" + _UIVersionFile + "_bak", FileMode.Open))
        using (StreamReader sr1 = new StreamReader(fs1))
        {
            // 读取新版文件
            string tempFE = sr1.ReadLine();
            while (tempFE != null)
            {
                string[] temp = tempFE.Split('|');
                FileEntry fe = new FileEntry();
                fe._Name = temp[0];
                fe._MD5 = temp[1];
                fe._Size = long.Parse(temp[2]);
                _Files.Add(temp[0], fe);
                tempFE = sr1.ReadLine();
            }
        }

        // The field counters are reset before LoadFile coroutines start adding to cur.
        cur = 0;
        total = 0;
        foreach (FileEntry fe in _Files.Values)
        {
            total += fe._Size;
        }

        foreach (FileEntry fe in _Files.Values)
        {
            // Every bundle loads concurrently, so they may finish in any order.
            StartCoroutine(LoadFile(fe));
        }
    }

    /// <summary>
    /// 加载文件
    /// </summary>
    private IEnumerator LoadFile(FileEntry fe)
    {
        string path = Application.persistentDataPath + "/" + _BucketPath + "/" + _UIPath + "/" + fe._Name + ".ab";
        AssetBundleCreateRequest abc = AssetBundle.LoadFromFileAsync(path);
        yield return abc;
        _AllABs.Add(fe._Name, abc.assetBundle);
        // For example, with bundles of 100 and 300 bytes, if the 300-byte one finishes first the
        // progress broadcast is 0.75.
        cur += fe._Size;
        // 发送广播加载进度
        EventSystemType.Broadcast(new EventOnLoadUIRes { _Per = (float)cur / total});
    }

    #region 模型下载与更新

    /// <summary>
    /// 下载模型版本文件
    /// </summary>
    public void DownloadModelVersionFile()
    {
        object param = "ModelVersion";
        string file = _BucketPath + "/" + _ModelPath + "/" + _ModelVersionFile;
        string path = Application.persistentDataPath + "/" + _BucketPath + "/" + _ModelPath + "/" + _ModelVersionFile;
        string basepath = Application.persistentDataPath + "/" + _BucketPath + "/" + _ModelPath;

        if (!Directory.Exists(basepath))
        {
            Directory.CreateDirectory(basepath);
        }

        // Deleting the old list first means a failed download leaves LoadModelVersionFile with no
        // file to open.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        StartCoroutine(LoadObject(file, path,
            delegate (object obj)
            {
                Debug.Log("DownloadModelVersionFile~~");
            },
            delegate (object obj)
            {
                // 广播下载进度
                EventSystemType.Broadcast(new EventOnModelVersionFileDownloading { _Per = (float)obj});
            },
            delegate (object obj)
            {
                LoadModelVersionFile();
            }
            , param));

    }

    /// <summary>
    /// 加载模型版本文件
    /// </summary>
    public void LoadModelVersionFile()
    {
        string file = Application.persistentDataPath + "/" + _BucketPath + "/" + _ModelPath + "/" + _ModelVersionFile;

        // Clearing first makes each load replace the model list rather than add to it.
        _ModelFiles.Clear();
        using (FileStream fs1 = new FileStream(file, FileMode.Open))
        using (StreamReader sr1 = new StreamReader(fs1))
        {
            // 读取新版文件
            string tempFE = sr1.ReadLine();
            while (tempFE != null)
            {
                string[] temp = tempFE.Split('|');
                FileEntry fe = new FileEntry();
                fe._Name = temp[0];
                fe._MD5 = temp[1];
                fe._Size = long.Parse(temp[2]);
                _ModelFiles.Add(temp[0], fe);
                tempFE = sr1.ReadLine();
            }
        }

        // 广播下载队列
        EventSystemType.Broadcast(new EventOnModelVersionFileLoadFinish());
    }

    /// <summary>
    /// 检查模型版本
    /// 校验MD5
    /// </summary>
    public void CheckModelVersion(string id, Action<int> action = null)
    {
        // Results are reported as -1 when the id is not listed, 1 when the file is missing, 0 when
        // the MD5 matches and 2 when it differs. The callback is invoked directly, so the caller
        // needs to supply one.
        if (!_ModelFiles.ContainsKey(id))
        {
            action.Invoke(-1);
            return;
        }

        string file = Application.persistentDataPath + "/" + _BucketPath + "/" + _ModelPath + "/" + id + ".ab";
        if (!File.Exists(file))
        {
            action.Invoke(1);
            return;
        }

        // Hashing finishes later, so the 0 or 2 result arrives asynchronously, after this method
        // has returned.
        CheckMgr.Ins.AddTask(file,
            delegate (object obj)
            {
            },
            delegate (object obj)
            {
                string md5 = (string)obj;
                string listedMd5 = _ModelFiles[id]._MD5;
                if (md5.Equals(listedMd5))
                {
                    action.Invoke(0);
                    return;
                }
                action.Invoke(2);
            });
    }

    /// <summary>
    /// 下载模型
    /// </summary>
    public void DownloadModel(string name, string id, Action<object> cb_begin = null, Action<object> cb_update = null, Action<object> cb_end = null)
    {
        string file = _BucketPath + "/" + _ModelPath + "/" + id + ".ab";
        string path = Application.persistentDataPath + "/" + _BucketPath + "/" + _ModelPath + "/" + id + ".ab";
        string basepath = Application.persistentDataPath + "/" + _BucketPath + "/" + _ModelPath;

        if (!Directory.Exists(basepath))
        {
            Directory.CreateDirectory(basepath);
        }

        // LoadObject writes only once a request completes, so a download cancelled after this
        // delete leaves no file, and CheckModelVersion then reports 1.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        // Downloads are keyed by name, not id, and a request for a name already downloading starts
        // no second coroutine.
        if (!_ModelCoroutines.ContainsKey(name))
        {
            // name is also passed as param, so LoadObject removes this entry when the download
            // ends.
            _ModelCoroutines.Add(name, StartCoroutine(LoadObject(file, path, cb_begin, cb_update, cb_end, name)));
        }
    }

    /// <summary>
    /// 移除模型
    /// </summary>
    public void RemoveModel(string id)
    {
        // 如果内存存在，销毁go
        if (_AllModelGOs.ContainsKey(id))
        {
            DestroyImmediate(_AllModelGOs[id]);
            _AllModelGOs[id] = null;
            _AllModelGOs.Remove(id);
        }

        // 如果内存存在，销毁ab
        if (_AllModelABs.ContainsKey(id))
        {
            // Unload(true) also frees the assets loaded from the bundle.
            _AllModelABs[id].Unload(true);
            _AllModelABs[id] = null;
            _AllModelABs.Remove(id);
        }

        // 删除本地文件
        string path = Application.persistentDataPath + "/" + _BucketPath + "/" + _ModelPath + "/" + id + ".ab";
        if (File.Exists(path))
        {
            // After the file is removed, CheckModelVersion reports 1 for this id until it is
            // downloaded again.
            File.Delete(path);
        }
    }

    #endregion

    /// <summary>
    /// 显示加载层
    /// </summary>
    public void ShowLoading()
    {
        EventSystemType.Broadcast(new EventShowLoading());
    }

    /// <summary>
    /// 隐藏加载层
    /// </summary>
    public void HideLoading()
    {
        EventSystemType.Broadcast(new EventHideLoading());
    }

    /// <summary>
    /// 删除头像图标
    /// </summary>
    /// <param name="HeadImgName"></param>
    public void DeleteHeadImg(string HeadImgName)
    {
        // Head images are keyed under student/ directly, outside the versioned bucket path.
        string file = "student/" + _HeadPath + "/" + HeadImgName;
        AliyunOSS.Ins.DeleteAuthObject2(file);
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="key">路径</param>
    /// <param name="filePath">保存地址</param>
    /// <param name="cb_begin">开始回调</param>
    /// <param name="cb_update">更新回调</param>
    /// <param name="cb_end">结束回调</param>
    /// <returns></returns>
    private IEnumerator LoadObject(string key, string filePath, Action<object> cb_begin = null, Action<object> cb_update = null, Action<object> cb_end = null, object param = null)
    {
        // The begin callback runs before the request is built.
        if (cb_begin != null)
        {
            cb_begin("开始下载");
        }

        // The request URL is _DomainName plus key, passed through AuthenticationA.CalculateAuthA.
        string urlStr = AuthenticationA.Ins.CalculateAuthA(_DomainName + key, 24);
        Uri uri = new Uri(urlStr);

        using UnityWebRequest uwr = UnityWebRequest.Get(uri.ToString());

        // The request is not yielded on; the loop below polls it once per frame and reports
        // downloadProgress from 0 to 1.
        uwr.SendWebRequest();
        
        // 该部分用延时来实现
        while (!uwr.isDone)
        {
            if (cb_update != null)
            {
                cb_update(uwr.downloadProgress);
            }
            // Unity treats a yielded value it does not recognise as waiting one frame.
            yield return 1;
        }

        if (uwr.isDone)
        {
            // On error the failure is only logged and nothing is written, but the end callback
            // below still runs.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                byte[] data = uwr.downloadHandler.data;

                // Every caller deletes any existing file first, so the bytes are written to an
                // empty file.
                using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate))
                {
                    fs.Write(data, 0, uwr.downloadHandler.data.Length);
                    fs.Flush();
                    fs.Close();
                }
            }

            if (cb_end != null)
            {
                cb_end("下载完成");
            }

            // param doubles as the _ModelCoroutines key, and removing it here lets a later
            // DownloadModel for the same name start again.
            if (param != null && _ModelCoroutines.ContainsKey(param.ToString()))
            {
                _ModelCoroutines.Remove(param.ToString());
            }
        }
    }

    /// <summary>
    /// 取消下载模型
    /// </summary>
    /// <param name="key"></param>
    public void CancelDownLoadModel(string key)
    {
        // A stopped coroutine never reaches the write or the end callback, and removing the entry
        // lets the same name be downloaded again.
        if (_ModelCoroutines.ContainsKey(key))
        {
            // 停止下载
            StopCoroutine(_ModelCoroutines[key]);
            _ModelCoroutines.Remove(key);
        }
    }
}
