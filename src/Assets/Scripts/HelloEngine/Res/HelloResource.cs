/*
 * Loads UI prefabs, model prefabs and noun and exercise text assets from AssetBundles, caching
 * both the bundles and the loaded assets by key, and drives the app-version check and the UI
 * hot-update pipeline. All four loaders share one locker dictionary: a second request for a key
 * already being loaded waits on HelloWaitForUpdate until the first removes its entry, then finds
 * the result in the cache. The UI update runs in order: CheckUIVersionAsync fills _NeedUpdate and
 * _NeedDelete, DownloadFileAsync fetches into temp files, CheckFileAsync verifies their MD5s,
 * UnzipFileAsync copies them into the remote directory under an app.lock marker, and the app
 * restarts. GetFile and UIUpdateAsync both read that marker, so an interrupted copy is redone on
 * the next start and local files are used until it finishes. Init must run before LoadModelAsync,
 * which parents its instances under the root Init creates.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using LitJson;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Threading.Tasks;
using HelloExtension;

public class HelloResource : HelloTUnitySingleton<HelloResource>
{
	//缓存
	private Dictionary<string, bool> _LoadingLocker = new Dictionary<string, bool>();
	/// <summary>
	/// UI bundles, keyed by the caller's name as given (not lowercased); Clear unloads and empties
	/// these together with _CacheUIGOs.
	/// </summary>
	private Dictionary<string, AssetBundle> _CacheUIABs = new Dictionary<string, AssetBundle>();
	private Dictionary<string, GameObject> _CacheUIGOs = new Dictionary<string, GameObject>();
	/// <summary>
	/// Model bundles are shared by LoadModelAsync, LoadNounAsync and LoadExerciseAsync, so one
	/// bundle per model supplies its prefab, noun file and exercise file.
	/// </summary>
	private Dictionary<string, AssetBundle> _CacheModelABs = new Dictionary<string, AssetBundle>();
	private Dictionary<string, GameObject> _CacheModelGOs = new Dictionary<string, GameObject>();
	private Dictionary<string, TextAsset> _CacheModelNouns = new Dictionary<string, TextAsset>();
	private Dictionary<string, TextAsset> _CacheModelExercises = new Dictionary<string, TextAsset>();

	//内部
	private Dictionary<string, VersionEntry> _NeedUpdate = new Dictionary<string, VersionEntry>();
	/// <summary>
	/// Filled together with _NeedUpdate by CheckUIVersionAsync and consumed by UnzipFileAsync; both
	/// live only in memory, so a restart loses them until the next comparison.
	/// </summary>
	private Dictionary<string, VersionEntry> _NeedDelete = new Dictionary<string, VersionEntry>();
	private Transform _PrefabRoot;
	/// <summary>
	/// _CurSize is the size of the file in progress and _CurUpdateSize the sum of files already
	/// finished; the progress callbacks combine them with _NeedUpdateSize.
	/// </summary>
	private int _CurSize;
	private int _CurUpdateSize;
	private int _NeedUpdateSize;
	private GameObject _DZ;

	public void Init()
	{
		// The root is inactive, so model instances parented under it stay hidden while cached.
		_PrefabRoot = new GameObject("PrefabRoot").transform;
		_PrefabRoot.gameObject.SetActive(false);
	}


	//===============================================================================
	//Resource-Version
	//===============================================================================

	/// <summary>
	/// 预加载资源Version
	/// </summary>
	public async Task PreloadResVersion()
	{
		// When UserState is negative, the version files already in the temp directory are parsed
		// without downloading; otherwise each one is downloaded first.
		if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
		{
			var versionInfo = new Dictionary<string, VersionEntry>();
			// When the same key appears in several version files, the entry from the earliest file
			// in HelloConfig.ResVersions is kept.
			foreach (var v in HelloConfig.ResVersions)
			{
				string tFile = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile("/AutoGen/Res" + v);
				var vInfo = ParseVersionFile(tFile);
				foreach (var key in vInfo.Keys)
				{
					if (!versionInfo.ContainsKey(key))
					{
						versionInfo.Add(key, vInfo[key]);
					}
				}
			}
			HelloTUnitySingleton<HelloState>.Ins.ResVersion = versionInfo;
			// Listeners are told parsing is done even if some files were missing, in which case
			// those files contribute no entries.
			HelloEventSystem.Broadcast(new EventParseVersionFileFinish());
		}
		else
		{
			var versionInfo = new Dictionary<string, VersionEntry>();
			foreach (var v in HelloConfig.ResVersions)
			{
				string tFile = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile("/AutoGen/Res" + v);
				//下载Version
				string ver = "/" + Application.version;
				// The server path includes the running app version, so each release reads its own
				// resource version files.
				string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + "/Student" + ver + "/Android/AutoGen/Res" + v;
				await HelloTUnitySingleton<HelloCommon>.Ins.DownloadFileAsync(url, tFile, null);

				var vInfo = ParseVersionFile(tFile);
				foreach (var key in vInfo.Keys)
				{
					if (!versionInfo.ContainsKey(key))
					{
						versionInfo.Add(key, vInfo[key]);
					}
				}
			}

			HelloTUnitySingleton<HelloState>.Ins.ResVersion = versionInfo;
			HelloEventSystem.Broadcast(new EventParseVersionFileFinish());
		}
	}

	public Task LoadResConfigAsync()
	{
		return PreloadResVersion();
	}

	public async Task<GameObject> LoadUIAsync(string name)
	{
		// The locker only holds keys whose load is in progress; once a waiting call gets past this
		// loop, Add below cannot hit a duplicate key.
		while (IsLoading(name))
		{
			await new HelloWaitForUpdate();
		}
		_LoadingLocker.Add(name, true);

		if (!_CacheUIGOs.ContainsKey(name))
		{
			if (!_CacheUIABs.ContainsKey(name))
			{
				// The bundle file name is lowercased, while the asset path below uses the name as
				// given.
				string path = "/" + name.ToLower();
				string file = GetFile("/AutoGen/UI", path + ".ab");
				var ab = await AssetBundle.LoadFromFileAsync(file);
				if (ab == null)
				{
					HelloDebugger.LogError("AssetBundle.LoadFromFileAsync(file) ~~");
					// Every early return removes the lock entry; otherwise later calls for this
					// key would wait forever.
					_LoadingLocker.Remove(name);
					return null;
				}
				_CacheUIABs.Add(name, ab);
			}

			var obj = await _CacheUIABs[name].LoadAssetAsync<UnityEngine.Object>("Assets/Prefab/" + name + ".prefab");
			if (obj == null)
			{
				HelloDebugger.LogError("LoadAssetAsync<UnityEngine.Object>(name) ~~");
				_LoadingLocker.Remove(name);
				return null;
			}

			var ui = obj as GameObject;
			if (ui == null)
			{
				HelloDebugger.LogError("obj as GameObject ~~");
				_LoadingLocker.Remove(name);
				return null;
			}
			// The prefab asset itself is cached with no instance made, unlike LoadModelAsync.
			_CacheUIGOs.Add(name, ui);
		}

		_LoadingLocker.Remove(name);
		return _CacheUIGOs[name];
	}

	/// <summary>
	/// 加载器械模型
	/// </summary>
	/// <param name="model"></param>
	/// <returns></returns>
	public async Task<GameObject> LoadModelAsync(string model)
	{
		while (IsLoading(model))
		{
			await new HelloWaitForUpdate();
		}
		_LoadingLocker.Add(model, true);

		if (!_CacheModelGOs.ContainsKey(model))
		{
			if (!_CacheModelABs.ContainsKey(model))
			{
				// GetRemoteFile is used directly rather than GetFile, so models have no local
				// fallback. No separator is added, so a model "/Pump" reads "/AutoGen/Res/pump.ab"
				// and then the asset "Assets/Package/Prefabs/Pump.prefab".
				string remoteFile = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile("/AutoGen/Res" + model.ToLower() + ".ab");
				var ab = await AssetBundle.LoadFromFileAsync(remoteFile);
				if (ab == null)
				{
					HelloDebugger.LogError("AssetBundle.LoadFromFileAsync(file) ~~");
					_LoadingLocker.Remove(model);
					return null;
				}
				_CacheModelABs.Add(model, ab);
			}

			var obj = await _CacheModelABs[model].LoadAssetAsync<UnityEngine.Object>("Assets/Package/Prefabs" + model + ".prefab");
			if (obj == null)
			{
				HelloDebugger.LogError("LoadAssetAsync<UnityEngine.Object>(name) ~~");
				_LoadingLocker.Remove(model);
				return null;
			}

			var go = obj as GameObject;
			if (go == null)
			{
				HelloDebugger.LogError("obj as GameObject ~~");
				_LoadingLocker.Remove(model);
				return null;
			}

			// The cached object is this hidden instance, with its name reset to the asset's name
			// and its transform reset; every later call returns the same instance.
			go = GameObject.Instantiate(go, _PrefabRoot, false);
			go.name = obj.name;
			go.transform.position = Vector3.zero;
			go.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			go.transform.localScale = Vector3.one;
			_CacheModelGOs.Add(model, go);
		}

		_LoadingLocker.Remove(model);
		return _CacheModelGOs[model];
	}

	public async Task<TextAsset> LoadNounAsync(string model)
	{
		while (IsLoading(model))
		{
			await new HelloWaitForUpdate();
		}
		_LoadingLocker.Add(model, true);

		if (!_CacheModelNouns.ContainsKey(model))
		{
			// If LoadModelAsync already opened this model's bundle, it is reused here instead of
			// being loaded again.
			if (!_CacheModelABs.ContainsKey(model))
			{
				string path = model.ToLower();
				string remoteFile = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile("/AutoGen/Res" + path + ".ab");
				var ab = await AssetBundle.LoadFromFileAsync(remoteFile);
				if (ab == null)
				{
					HelloDebugger.LogError("AssetBundle.LoadFromFileAsync(file) ~~");
					_LoadingLocker.Remove(model);
					return null;
				}
				_CacheModelABs.Add(model, ab);
			}

			// The noun file lives in the model bundle at "Assets/Package/Noun" + model +
			// ".noun.bytes".
			var obj = await _CacheModelABs[model].LoadAssetAsync<UnityEngine.Object>("Assets/Package/Noun" + model + ".noun.bytes");
			if (obj == null)
			{
				_LoadingLocker.Remove(model);
				return null;
			}

			var noun = obj as TextAsset;
			if (noun == null)
			{
				HelloDebugger.LogError("obj as TextAsset ~~");
				_LoadingLocker.Remove(model);
				return null;
			}
			_CacheModelNouns.Add(model, noun);
		}

		_LoadingLocker.Remove(model);
		return _CacheModelNouns[model];
	}

	public async Task<TextAsset> LoadExerciseAsync(string model)
	{
		while (IsLoading(model))
		{
			await new HelloWaitForUpdate();
		}
		_LoadingLocker.Add(model, true);

		if (!_CacheModelExercises.ContainsKey(model))
		{
			if (!_CacheModelABs.ContainsKey(model))
			{
				string path = model.ToLower();
				string remoteFile = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile("/AutoGen/Res" + path + ".ab");
				var ab = await AssetBundle.LoadFromFileAsync(remoteFile);
				if (ab == null)
				{
					HelloDebugger.LogError("AssetBundle.LoadFromFileAsync(file) ~~");
					_LoadingLocker.Remove(model);
					return null;
				}
				_CacheModelABs.Add(model, ab);
			}

			// The exercise file sits in the same bundle, at "Assets/Package/Exercise" + model +
			// ".exer.bytes".
			var obj = await _CacheModelABs[model].LoadAssetAsync<UnityEngine.Object>("Assets/Package/Exercise" + model + ".exer.bytes");
			if (obj == null)
			{
				_LoadingLocker.Remove(model);
				return null;
			}

			var exercise = obj as TextAsset;
			if (exercise == null)
			{
				HelloDebugger.LogError("obj as TextAsset ~~");
				_LoadingLocker.Remove(model);
				return null;
			}
			_CacheModelExercises.Add(model, exercise);
		}

		_LoadingLocker.Remove(model);
		return _CacheModelExercises[model];
	}


	/// <summary>
	/// Fire-and-forget: callers get no task, and completion is signalled only by
	/// EventNounLoadFinish.
	/// </summary>
	public async void LoadModelNoun(string model)
	{
		TextAsset obj = await LoadNounAsync(model);
		if (obj == null)
		{
			HelloDebugger.LogWarning("LoadNounAsync(name) ~~");
			return;
		}

		ParseNoun(obj.text);
		HelloEventSystem.Broadcast(new EventNounLoadFinish());
	}

	private void ParseNoun(string noun)
	{
		// Lines are split on "\r\n" only, and blank lines are dropped. Each line must hold at
		// least four '|' fields, Chinese name, English name, Chinese description, English
		// description; fewer makes the indexing throw.
		string[] lines = noun.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			string[] datas = lines[i].Split(new char[] { '|' });

			var entry = new NounEntry();
			entry.cn_name = datas[0];
			entry.en_name = datas[1];
			entry.cn_desc = datas[2];
			entry.en_desc = datas[3];
			HelloTUnitySingleton<HelloState>.Ins.AddNoun(entry);
		}
	}

	public async void LoadModelExercise(string model)
	{
		TextAsset obj = await LoadExerciseAsync(model);
		if (obj == null)
		{
			HelloDebugger.LogWarning("LoadExerciseAsync(name) ~~");
			return;
		}

		List<ExerciseEntry> exercises = ParseExercise(obj.text);
		// The list is stored even when empty, but the refresh and button events fire only when at
		// least one exercise was parsed.
		HelloTUnitySingleton<HelloState>.Ins.AddExercise(model, exercises);
		if (exercises.Count > 0)
		{
			HelloEventSystem.Broadcast(new EventRefreshExercise() { model = model });
			HelloEventSystem.Broadcast(new EventEnableExerciseBtn());
		}
	}

	private List<ExerciseEntry> ParseExercise(string exercise)
	{
		var result = new List<ExerciseEntry>();
		// Each line is "x|title|json|answer": field 0 is not read, field 2 must be a JSON object
		// with keys A to E, and the answer is uppercased, so "b" is stored as "B".
		string[] lines = exercise.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			string[] datas = lines[i].Split(new char[] { '|' });

			var entry = new ExerciseEntry();
			entry.title = datas[1];
			JsonData js = JsonMapper.ToObject(datas[2]);
			entry.A = js["A"].ToString();
			entry.B = js["B"].ToString();
			entry.C = js["C"].ToString();
			entry.D = js["D"].ToString();
			entry.E = js["E"].ToString();
			entry.answer = datas[3].ToUpper();
			result.Add(entry);

		}
		return result;
	}

	/// <summary>
	/// True while some loader holds this key, whether it is a UI name or a model name, since both
	/// share one locker.
	/// </summary>
	public bool IsLoading(string key)
	{
		if (_LoadingLocker.ContainsKey(key))
		{
			return true;
		}
		return false;
	}

	//===============================================================================
	//分界线
	//===============================================================================

	public async Task<bool> AppUpdateAsync()
	{
		// CheckAppVersionAsync returns -1 on download failure, 1 when the server version is newer
		// and 0 otherwise. Only 0 lets startup continue with true.
		int ret = await CheckAppVersionAsync();
		if (ret < 0)
		{
			//更新失败

			if (HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip.Equals("http://service.example"))
			{
				// The error text depends on whether the configured server address equals the fixed
				// address in the condition.
				HelloEventSystem.Broadcast(new EventShowMessage()
				{
					type = HMessageType.ERROR,
					title = "更新失败！",
					message = "请检查当前是否连网络。",
				});
			}
			else
			{
				HelloEventSystem.Broadcast(new EventShowMessage()
				{
					type = HMessageType.ERROR,
					title = "更新失败！",
					message = "请检查当前是否连接校园网。",
				});
			}
			return false;
		}
		else if (ret > 0)
		{
			//更新版本
			ret = await UpdateAppAsync();
			if (ret < 0)
			{
				HelloEventSystem.Broadcast(new EventShowMessage()
				{
					type = HMessageType.ERROR,
					title = "错误!",
					message = "更新失败，请重新启动",
				});
				// Both branches return false: on success UpdateAppAsync has already opened the
				// store and called Application.Quit.
				return false;
			}
			else
			{
				return false;
			}
		}
		return true;
	}

	public async Task<int> CheckAppVersionAsync()
	{
		string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + "/Student/Android.Version";
		string tFile = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile("/Student/Android.Version");
		int ret = await HelloTUnitySingleton<HelloCommon>.Ins.DownloadFileAsync(url, tFile, null);
		if (ret < 0)
		{
			return -1;
		}

		float version = ParseAppVersionFile(tFile);
		// Versions compare as decimal numbers, so "1.10" counts as 1.1, which is lower than "1.2".
		if (float.Parse(Application.version, CultureInfo.InvariantCulture) < version)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// A missing file or empty first line gives 0, which never exceeds a parsed app version, so no
	/// update is reported.
	/// </summary>
	private float ParseAppVersionFile(string file)
	{
		if (!File.Exists(file))
		{
			return 0;
		}

		using (StreamReader sr = new StreamReader(file))
		{
			string line = sr.ReadLine();
			if (line != null)
			{
				return float.Parse(line, CultureInfo.InvariantCulture);
			}
			else
			{
				return 0;
			}
		}
	}

	/// <summary>
	/// The update is handed off to a store link and the app quits; no download happens on this
	/// path.
	/// </summary>
	public async Task<int> UpdateAppAsync()
	{
		//直接跳转应用市场
		Application.OpenURL("tmast://appdetails?pname=com.lanrador.AR");
		Application.Quit();

		return 0;
	}

	/// <summary>
	/// Downloads the APK into the temp directory, reporting progress through OnDownLoadingAPK. It
	/// returns -1 on failure, and the end event is only sent on success.
	/// </summary>
	private async Task<int> DownloadAPK()
	{
		HelloEventSystem.Broadcast(new EventBeginAPKDownload());

		string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + "/Student.apk";
		string tFile = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile("/Student.apk");
		int ret = await HelloTUnitySingleton<HelloCommon>.Ins.DownloadFileAsync(url, tFile, OnDownLoadingAPK);
		if (ret < 0)
		{
			return -1;
		}

		HelloEventSystem.Broadcast<EventEndAPKDownload>();
		return 0;
	}

	private void OnDownLoadingAPK(float per)
	{
		HelloEventSystem.Broadcast(new EventDownloadingAPKFile() { per = per });
	}

	private void InstallAPK()
	{
		string file = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile("/Student.apk");
		// Installs from the same temp path DownloadAPK writes to, so the download must finish
		// first.
		HelloTUnitySingleton<HelloNative>.Ins.CallInstall(file);
	}

	//===============================================================================
	//分界线
	//===============================================================================

	/// <summary>
	/// 直接更新UI，主要针对APP首次启动是的情况，那时候CLR ASSEMBLY 已加载，因此需要退出APP给系统重启赋值资源。
	/// </summary>
	/// <returns></returns>
	public async Task<bool> UIUpdateAsync()
	{
		// Calling it first is required even when resuming: it repopulates _NeedUpdate and
		// _NeedDelete, which UnzipFileAsync below relies on.
		int ret = await CheckUIVersionAsync();
		if (ret < 0)
		{
			HelloEventSystem.Broadcast(new EventShowMessage()
			{
				type = HMessageType.ERROR,
				title = "错误!",
				message = "更新失败，请重新启动",
			});
			return false;
		}
		//处理上次更新中的状态：其更新列表已随重启丢失，由上面的比较重新取得
		if (IsLock())
		{
			// The lock file means an earlier copy did not finish, so the copy is redone from the
			// temp files without downloading or checking again.
			await UnzipFileAsync();

			//重启
			HelloDebugger.Log("----------------------------------------------------------从新启动...");
			// Returning false tells the caller not to continue startup, because the app is
			// restarting.
			HelloTUnitySingleton<HelloDirector>.Ins.RestartApp();
			return false;
		}
		//检测更新
		else if (ret > 0)
		{
			//更新准备
			ret = await DownloadFileAsync();
			if (ret < 0)
			{

				HelloEventSystem.Broadcast(new EventShowMessage()
				{
					type = HMessageType.ERROR,
					title = "错误!",
					message = "更新失败，请重新启动",
				});
				return false;
			}

			// Verification runs only after every download succeeded, and any MD5 mismatch aborts
			// before a file reaches the remote directory.
			ret = await CheckFileAsync();
			if (ret < 0)
			{
				HelloEventSystem.Broadcast(new EventShowMessage()
				{
					type = HMessageType.ERROR,
					title = "错误!",
					message = "更新失败，请重新启动",
				});
				return false;
			}

			//解压文件

			await UnzipFileAsync();

			//重启
			HelloDebugger.Log("----------------------------------------------------------从新启动...");
			HelloTUnitySingleton<HelloDirector>.Ins.RestartApp();
			return false;
		}
		return true;
	}

	private async Task<int> CheckUIVersionAsync()
	{
		//下载
		string ver = "/" + Application.version;
		string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + "/Student" + ver + "/Android/AutoGen/UI/UI.Version";
		string tFile = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile("/AutoGen/UI/UI.Version");
		int ret = await HelloTUnitySingleton<HelloCommon>.Ins.DownloadFileAsync(url, tFile, null);
		if (ret < 0)
		{
			return -1;
		}

		//解析
		var tVersion = ParseVersionFile(tFile);
		// The comparison baseline is the UI.Version in the remote directory; if it is absent,
		// every server entry counts as new.
		string lFile = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile("/AutoGen/UI/UI.Version");
		var lVersion = ParseVersionFile(lFile);

		//提取
		_NeedUpdateSize = 0;
		// Example: server has a (md5 x) and b, local has a (md5 y) and c. Then a and b go to
		// update, c goes to delete, the size total is a's plus b's, and the result is 1.
		_NeedUpdate.Clear();
		foreach (var key in tVersion.Keys)
		{
			if (lVersion.ContainsKey(key))
			{
				if (!tVersion[key].md5.Equals(lVersion[key].md5))
				{
					_NeedUpdateSize += tVersion[key].size;
					_NeedUpdate.Add(key, tVersion[key]);
				}
			}
			else
			{
				_NeedUpdateSize += tVersion[key].size;
				_NeedUpdate.Add(key, tVersion[key]);
			}
		}

		_NeedDelete.Clear();
		foreach (var key in lVersion.Keys)
		{
			if (!tVersion.ContainsKey(key))
			{
				_NeedDelete.Add(key, lVersion[key]);
			}
		}

		// Deletions alone also count as an update, so the copy step runs and the new version file
		// is written.
		if (_NeedUpdate.Count > 0 || _NeedDelete.Count > 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Each non-empty line is "name|md5|size". A missing file gives an empty dictionary, and a
	/// repeated name makes Add throw.
	/// </summary>
	public Dictionary<string, VersionEntry> ParseVersionFile(string file)
	{
		var versions = new Dictionary<string, VersionEntry>();
		if (File.Exists(file))
		{
			using (StreamReader sr = new StreamReader(file))
			{
				string line = sr.ReadLine();
				while (line != null)
				{
					//处理header
					if (line.Equals(""))
					{
						line = sr.ReadLine();
						continue;
					}

					string[] temps = line.Split(new char[] { '|' });
					var entry = new VersionEntry();
					entry.name = temps[0];
					entry.md5 = temps[1];
					entry.size = int.Parse(temps[2]);
					versions.Add(entry.name, entry);

					line = sr.ReadLine();
				}
			}
		}
		return versions;
	}

	/// <summary>
	/// Stops at the first failed download and returns -1; the end event is broadcast either way.
	/// </summary>
	private async Task<int> DownloadFileAsync()
	{
		int result = 0;
		HelloEventSystem.Broadcast(new EventBeginDownload());

		_CurUpdateSize = 0;
		foreach (var key in _NeedUpdate.Keys)
		{
			_CurSize = _NeedUpdate[key].size;
			HelloEventSystem.Broadcast(new EventBeginDownloadFile() { name = _NeedUpdate[key].name });

			string ver = "/" + Application.version;
			// The version key is a path suffix used for the server URL and for the temp file, so
			// the later steps find the files by the same key.
			string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + "/Student" + ver + "/Android" + key;
			string tFile = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile(key);
			int ret = await HelloTUnitySingleton<HelloCommon>.Ins.DownloadFileAsync(url, tFile, OnDownLoading);

			if (ret < 0)
			{
				result = -1;
				break;
			}

			_CurUpdateSize += _NeedUpdate[key].size;
		}

		HelloEventSystem.Broadcast(new EventEndDownload());
		return result;
	}

	private void OnDownLoading(float per)
	{
		// Overall fraction across all files. Example: total 300, finished 100, current file 200 at
		// 0.5 gives (100 + 100) / 300 ≈ 0.67. A zero total reports 1.
		HelloEventSystem.Broadcast(new EventDownloadingFile()
		{
			per = _NeedUpdateSize == 0 ? 1f : (_CurUpdateSize + (_CurSize * per)) / (float)(_NeedUpdateSize)
		});
	}

	private async Task<int> CheckFileAsync()
	{
		int result = 0;
		HelloEventSystem.Broadcast(new EventBeginCheck());

		_CurUpdateSize = 0;
		foreach (var key in _NeedUpdate.Keys)
		{
			_CurSize = _NeedUpdate[key].size;
			HelloEventSystem.Broadcast(new EventBeginCheckFile() { name = _NeedUpdate[key].name });
			string tFile = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile(key);
			// Progress from the MD5 check is reported with the same event type as downloading,
			// scaled the same way.
			bool bOk = await HelloTUnitySingleton<HelloCommon>.Ins.CheckFileMD5(tFile, _NeedUpdate[key].md5, OnChecking);
			if (!bOk)
			{
				result = -1;
				break;
			}
			_CurUpdateSize += _NeedUpdate[key].size;
		}

		HelloEventSystem.Broadcast(new EventEndCheck());
		return result;
	}

	private void OnChecking(float per)
	{
		HelloEventSystem.Broadcast(new EventDownloadingFile()
		{
			per = _NeedUpdateSize == 0 ? 1f : (_CurUpdateSize + (_CurSize * per)) / (float)(_NeedUpdateSize)
		});
	}

	private async Task UnzipFileAsync()
	{
		HelloEventSystem.Broadcast(new EventBeginUnzip());

		//创建locker
		string locker = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile("/app.lock");
		// The lock is created before any file is deleted or replaced and removed only after every
		// copy, so a crash midway leaves it behind for IsLock to detect.
		if (!File.Exists(locker))
		{
			File.Create(locker).Dispose();
		}

		//删除
		foreach (var key in _NeedDelete.Keys)
		{
			// Deleted keys map to the same remote path scheme as updates; a file already gone is
			// only logged.
			string lFile = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile(key);
			if (File.Exists(lFile))
			{
				File.Delete(lFile);
			}
			else
			{
				HelloDebugger.LogWarning("Warning: File.Delete(lFile) 文件不存在。");
			}
		}

		//更新
		_CurUpdateSize = 0;
		foreach (var key in _NeedUpdate.Keys)
		{
			_CurSize = _NeedUpdate[key].size;
			HelloEventSystem.Broadcast(new EventBeginUnzipFile() { name = _NeedUpdate[key].name });

			string fromFile = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile(key);
			string toFile = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile(key);
			// Files are copied as-is from temp to remote; no archive is unpacked here.
			await HelloTUnitySingleton<HelloCommon>.Ins.CopyFile(fromFile, toFile, OnUnziping);
			_CurUpdateSize += _NeedUpdate[key].size;
		}

		string fromVersionFile = HelloTUnitySingleton<HelloCommon>.Ins.GetTempFile("/AutoGen/UI/UI.Version");
		string toVersionFile = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile("/AutoGen/UI/UI.Version");
		// The version file is copied after all resources, so the local version file is only
		// replaced once every updated file is in place.
		await HelloTUnitySingleton<HelloCommon>.Ins.CopyFile(fromVersionFile, toVersionFile, null);

		//删除
		File.Delete(locker);

		HelloEventSystem.Broadcast(new EventEndUnzip());
	}

	private void OnUnziping(float per)
	{
		HelloEventSystem.Broadcast(new EventUnzipingFile()
		{
			per = _NeedUpdateSize == 0 ? 1f : (_CurUpdateSize + (_CurSize * per)) / (float)(_NeedUpdateSize)
		});
	}

	//===============================================================================
	//分界线
	//===============================================================================

	public string GetFile(string path, string filename)
	{
		//热更文件
		string remoteFile = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile(path + filename);
		// While an update is half-applied, remote files may be mixed old and new, so the local
		// copy is returned instead.
		if (IsLock())
		{
			HelloDebugger.LogWarning("Warning: 使用本地文件(Locking) ~~");
			return HelloTUnitySingleton<HelloCommon>.Ins.GetLocalFile(path + filename);
		}

		// Falls back to the local file when no updated copy exists, such as on a first install.
		if (!File.Exists(remoteFile))
		{
			HelloDebugger.LogWarning("Warning: 使用本地文件 ~~");
			return HelloTUnitySingleton<HelloCommon>.Ins.GetLocalFile(path + filename);
		}

		return remoteFile;
	}

	private bool IsLock()
	{
		string locker = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile("/app.lock");
		if (File.Exists(locker))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resets only the UI caches and the locker; model bundles and instances stay loaded.
	/// Unload(true) also unloads assets already loaded from those bundles.
	/// </summary>
	public void Clear()
	{
		_LoadingLocker.Clear();
		_CacheUIGOs.Clear();

		foreach (var k in _CacheUIABs.Keys)
		{
			_CacheUIABs[k].Unload(true);
		}

		_CacheUIABs.Clear();
	}

	public GameObject LoadDZ()
	{
		// Unity's null check also treats a destroyed object as null, so a destroyed instance is
		// recreated on the next call.
		if (_DZ == null)
		{
			var asset = Resources.Load<GameObject>("dingzi");
			_DZ = GameObject.Instantiate<GameObject>(asset);
			_DZ.name = "#DZ#";
		}
		return _DZ;
	}
}
