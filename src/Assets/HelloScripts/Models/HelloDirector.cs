/*
 * Starts, restarts and drives what the app shows. Init logs the runtime environment and creates
 * one GameObject per service singleton. StartApp then initialises several of those services and
 * launches the first page once HelloPage's preload finishes, and RestartApp clears state and runs
 * StartApp again. Models are shown through ShowRes, or through LoadModelPage and Show3DPPTRes for
 * courseware pages. Both paths start from ResetRes and put a waiting indicator around the load
 * through events. Shared results go to HelloState (CurModelKey, IsLoadingModel), and UI changes
 * are broadcast through HelloEventSystem.
 */
using System.Threading.Tasks;
using UnityEngine;

public class HelloDirector : HelloTUnitySingleton<HelloDirector>
{
    /// <summary>
    /// This must run before StartApp, because StartApp and the other methods reach each service
    /// only through its singleton Ins.
    /// </summary>
    public void Init()
    {
        HelloDebugger.LogWarning("--------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- -----");
        HelloDebugger.LogWarning("                                                                          程 序 启 动");
        HelloDebugger.LogWarning("--------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- -----");

        HelloDebugger.LogWarning("--------- ----- --------- ----- Main Thread = " + System.Threading.Thread.CurrentThread.ManagedThreadId);
        HelloDebugger.LogWarning("--------- ----- --------- ----- Application.platform = " + Application.platform);
        HelloDebugger.LogWarning("--------- ----- --------- ----- Application verison = " + Application.version);
        HelloDebugger.LogWarning("--------- ----- --------- ----- Application.persistentDataPath = " + Application.persistentDataPath);
        HelloDebugger.LogWarning("--------- ----- --------- ----- Application.streamingAssetsPath = " + Application.streamingAssetsPath);

        // Unity runs Awake as soon as AddComponent is called on an active object, so the
        // components are set up in the order listed here.
        GameObject goCommon = new GameObject("HelloCommon");
        goCommon.AddComponent<HelloCommon>();

        GameObject goNative = new GameObject("HelloNative");
        goNative.AddComponent<HelloNative>();

        GameObject goCoroutine = new GameObject("HelloCoroutine");
        goCoroutine.AddComponent<HelloExtension.HelloCoroutine>();

        GameObject goLoom = new GameObject("HelloLoom");
        goLoom.AddComponent<HelloLoom>();

        GameObject goState = new GameObject("HelloState");
        goState.AddComponent<HelloState>();

        GameObject goCache = new GameObject("HelloCache");
        goCache.AddComponent<HelloCache>();

        GameObject goWebsocket = new GameObject("HelloWebsocket");
        goWebsocket.AddComponent<HelloWebsocket>();

        GameObject goMessage = new GameObject("HelloMessage");
        goMessage.AddComponent<HelloMessage>();

        GameObject goResource = new GameObject("HelloResource");
        goResource.AddComponent<HelloResource>();

        GameObject goPage = new GameObject("HelloPage");
        goPage.AddComponent<HelloPage>();
        // PageMgr is placed on the same GameObject as HelloPage.
        goPage.AddComponent<PageMgr>();

        GameObject goModel = new GameObject("HelloModel");
        goModel.AddComponent<HelloModel>();

        GameObject goCamera = new GameObject("HelloCamera");
        goCamera.AddComponent<HelloCamera>();

        GameObject goSMS = new GameObject("AliyunSMS");
        goSMS.AddComponent<AliyunSMS>();

        GameObject goOSS = new GameObject("AliyunOSS");
        goOSS.AddComponent<AliyunOSS>();
        
        HelloDebugger.LogWarning("--------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- -----");

        // The object returned by LoadDZ starts hidden, and ResetRes hides it again before each
        // model load.
        HelloTUnitySingleton<HelloResource>.Ins.LoadDZ().SetActive(false);
    }

    public void Done()
    {
        HelloDebugger.LogWarning("--------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- -----");
        HelloDebugger.LogWarning("                                                                          程 序 结 束");
        HelloDebugger.LogWarning("--------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- ----- --------- -----");
    }

    /// <summary>
    /// This is async void, so the caller continues as soon as PreLoad is awaited and cannot tell
    /// when Launch has run.
    /// </summary>
    public async void StartApp()
    {
        HelloDebugger.LogWarning("--------- ----- StartApp()");

        HelloTUnitySingleton<HelloCache>.Ins.Init();
        HelloTUnitySingleton<HelloResource>.Ins.Init();
        HelloTUnitySingleton<HelloPage>.Ins.Init();
        HelloTUnitySingleton<HelloModel>.Ins.Init();
        HelloTUnitySingleton<HelloCamera>.Ins.Init();
        HelloTUnitySingleton<AliyunSMS>.Ins.Init();
        HelloTUnitySingleton<AliyunOSS>.Ins.Init();

        // Launch runs only after PreLoad has completed.
        await HelloTUnitySingleton<HelloPage>.Ins.PreLoad();
        HelloTUnitySingleton<HelloPage>.Ins.Launch();
    }

    /// <summary>
    /// Init is not repeated here, so the GameObjects it created are reused and only the cleared
    /// services are initialised again.
    /// </summary>
    public void RestartApp()
    {
        HelloTSingleton<HelloDB>.Ins.Clear();
        HelloTUnitySingleton<HelloPage>.Ins.Clear();
        HelloTUnitySingleton<HelloResource>.Ins.Clear();
        StartApp();
    }

    /// <summary>
    /// The checks run one after the other and stop at the first failure: if AppUpdateAsync returns
    /// false, UIUpdateAsync is never called and the result is false.
    /// </summary>
    public async Task<bool> CheckUpdate()
    {
        var appOk = await HelloTUnitySingleton<HelloResource>.Ins.AppUpdateAsync();
        if (!appOk) return false;

        var uiOk = await HelloTUnitySingleton<HelloResource>.Ins.UIUpdateAsync();
        if (!uiOk) return false;

        return true;
    }

    /// <summary>
    /// Returns the view to an empty state: the bars are reset or hidden, the DZ object is hidden,
    /// the camera is reset and the current model is hidden.
    /// </summary>
    public void ResetRes()
    {
        HelloEventSystem.Broadcast(new EventResetMainBar());
        HelloEventSystem.Broadcast(new EventHideKnowledgeBar());
        HelloEventSystem.Broadcast(new EventHideZoneBar());

        HelloTUnitySingleton<HelloResource>.Ins.LoadDZ().gameObject.SetActive(false);

        HelloTUnitySingleton<HelloCamera>.Ins.ResetCamera();
        
        HelloTUnitySingleton<HelloModel>.Ins.HideModel();
    }

    public void PreShowRes()
    {
        ResetRes();
        HelloEventSystem.Broadcast(new EventShowWaiting());
    }

    public void AfterShowRes()
    {
        HelloEventSystem.Broadcast(new EventHideWaiting());
    }

    /// <summary>
    /// With all set to false, no reset and no waiting events happen, so the previous model is not
    /// hidden by this call.
    /// </summary>
    public async void ShowRes(string model, bool all = true)
    {
        if (all) PreShowRes();

        GameObject goPrefab = await HelloTUnitySingleton<HelloResource>.Ins.LoadModelAsync(model);
        // On either failure the waiting indicator is still hidden when all is true, and
        // CurModelKey keeps its previous value.
        if (goPrefab == null) { if (all) AfterShowRes(); return; }

        GameObject goGO = HelloTUnitySingleton<HelloModel>.Ins.ShowModel(goPrefab);
        if (goGO == null) { if (all) AfterShowRes(); return; }
        HelloTUnitySingleton<HelloState>.Ins.CurModelKey = model;

        HelloEventSystem.Broadcast(new EventEnableCommonBtn());
        // The split button is enabled only for models without animation.
        if (!HelloTUnitySingleton<HelloModel>.Ins.HasAnim(goGO)) { HelloEventSystem.Broadcast(new EventEnableSplitBtn()); }
        HelloTUnitySingleton<HelloResource>.Ins.LoadModelNoun(model);
        HelloTUnitySingleton<HelloResource>.Ins.LoadModelExercise(model);
        HelloTUnitySingleton<HelloModel>.Ins.LoadAnim(goGO);
        if (HelloTUnitySingleton<HelloModel>.Ins.HasLook(goGO)) { HelloEventSystem.Broadcast(new EventEnableLookBtn()); }
        
        HelloTUnitySingleton<HelloModel>.Ins.LoadKnowledge(goGO);

        if (all) AfterShowRes();
    }


    public void PreShow3DPPTRes()
    {
        ResetRes();
        HelloEventSystem.Broadcast(new EventShowWaiting());
    }

    public void AfterShow3DPPTRes()
    {
        HelloEventSystem.Broadcast(new EventHideWaiting());
    }

    /// <summary>
    /// This method sends no waiting events itself; LoadModelPage sends them around it. It returns a
    /// Task so each model can be awaited in turn.
    /// </summary>
    public async Task Show3DPPTRes(Model_Level model, int type = 1)
    {
        GameObject goPrefab = await HelloTUnitySingleton<HelloResource>.Ins.LoadModelAsync(model._Modelid);
        if (goPrefab == null) return;

        GameObject goGO = HelloTUnitySingleton<HelloModel>.Ins.ShowModel(goPrefab);
        if (goGO == null) return;
        // Only type 1 (the page's own model) becomes CurModelKey and gets exercises, animation and
        // the look button; other types only get names and their child states.
        if (type == 1) HelloTUnitySingleton<HelloState>.Ins.CurModelKey = model._Modelid;
        
        // The saved state of each child model is applied to the new instance.
        HelloTUnitySingleton<HelloModel>.Ins.InitModel(goGO, model._AllChildmodelState);

        HelloEventSystem.Broadcast(new EventEnableCommonBtn());
        if (!HelloTUnitySingleton<HelloModel>.Ins.HasAnim(goGO)) { HelloEventSystem.Broadcast(new EventEnableSplitBtn()); }
        HelloTUnitySingleton<HelloResource>.Ins.LoadModelNoun(model._Modelid);

        if(type == 1)
        {
            HelloTUnitySingleton<HelloResource>.Ins.LoadModelExercise(model._Modelid);
            HelloTUnitySingleton<HelloModel>.Ins.LoadAnim(goGO);
            if (HelloTUnitySingleton<HelloModel>.Ins.HasLook(goGO)) { HelloEventSystem.Broadcast(new EventEnableLookBtn()); }
        }
    }

    // _IsLogin keeps a second login reply out; ClearModel and ShowModel are ResetRes and ShowRes
    public bool _IsLogin = false;

    public void ClearModel()
    {
        ResetRes();
    }

    public void ShowModel(string res)
    {
        ShowRes(res);
    }

    // (Re)connects the one connection: to the school's own server when the user set one (PageServerConfig), else to the usual one
    public void ConnectServer()
    {
        HelloState state = HelloTUnitySingleton<HelloState>.Ins;
        HelloTUnitySingleton<HelloWebsocket>.Ins.Connect(state.UseSchoolServerConfig ? state.PriIP + ":" + state.PriPort : null);
    }

    // The update check after login: 0 up to date, > 0 updating (the app store opens), < 0 failed
    public Task<int> StartUpdateAsync()
    {
        // Init does not create HelloUpdate, so it is made here on first use; the next line relies
        // on Ins being set once the component is added.
        if (HelloTUnitySingleton<HelloUpdate>.Ins == null)
            new GameObject("HelloUpdate").AddComponent<HelloUpdate>();
        return HelloTUnitySingleton<HelloUpdate>.Ins.CheckAppVersionAsync();
    }

    // A page of a 3D courseware (PagePPT3D): its one model (_BookType 1) or its several, its marks, and the camera it was made with
    public void LoadModelPage_Single(ModelPageInfo page)
    {
        LoadModelPage(page, true);
    }

    public void LoadModelPage_Multiple(ModelPageInfo page)
    {
        LoadModelPage(page, false);
    }

    /// <summary>
    /// IsLoadingModel stays true from here until the last step, while models and marks are being
    /// built.
    /// </summary>
    private async void LoadModelPage(ModelPageInfo page, bool single)
    {
        HelloTUnitySingleton<HelloState>.Ins.IsLoadingModel = true;
        PreShow3DPPTRes();

        // a single model is the page's own (its exercises, animation and look camera); several are parts put together
        foreach (Model_Level level in page._HasChose_LevelList)
        {
            // Models are awaited one after another, so they appear in list order; with an empty
            // list no model is shown, but marks are still created.
            await Show3DPPTRes(level, single ? 1 : 2);
            if (single) break;
        }

        foreach (MarkInfo mark in page._MarkInfolist)
        {
            GameObject go = new GameObject(mark._Name);
            // Passing false keeps local coordinates, so each mark's _PosX, _PosY and _PosZ are
            // relative to ModelRoot.
            go.transform.SetParent(HelloTUnitySingleton<HelloModel>.Ins.ModelRoot, false);
            go.transform.localPosition = new Vector3(mark._PosX, mark._PosY, mark._PosZ);
            go.AddComponent<MarkObj>()._MarkInfo = mark;
        }

        // The camera is reset only after every model has been placed.
        HelloTUnitySingleton<HelloCamera>.Ins.ResetCameraForPPT();
        HelloEventSystem.Broadcast(new EventEnableBtnReset());
        HelloEventSystem.Broadcast(new EventEnableBtnAR());
        HelloEventSystem.Broadcast(new EventEnableBtnRecord());
        HelloEventSystem.Broadcast(new EventEnableBtnCN());
        AfterShow3DPPTRes();
        // The flag is cleared before the refresh event is broadcast, so its listeners see that
        // loading has finished.
        HelloTUnitySingleton<HelloState>.Ins.IsLoadingModel = false;
        HelloEventSystem.Broadcast(new EventRefleshDZAndMark());
    }
}
