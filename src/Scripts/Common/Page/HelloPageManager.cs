/*
 * Keeps one instance of each UI page under the scene's Canvas and opens and closes them through
 * two stacks. Init finds the Canvas and must run before any load. PreLoad sets the draw order and
 * starts the loads, while Show, ShowMain and ShowAlways load a page on demand through
 * LoadPageAsync before running its open hook. Pages from Show go on the secondary stack and pages
 * from ShowMain on the main stack, and ShowAlways pages on neither, so no close method reaches
 * them. The stash methods move a whole stack into a backup stack and later restore it in its
 * former order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class HelloPage : HelloTUnitySingleton<HelloPage>
{
    /// <summary>
    /// Names with a load in flight; only the presence of a key is read, never the bool.
    /// </summary>
    private Dictionary<string, bool> _LoadingPages = new Dictionary<string, bool>();
    /// <summary>
    /// Page name to controller; a controller can sit under more than one name when it also
    /// registers itself through Load.
    /// </summary>
    private Dictionary<string, HelloPageCtrl> _AllPages = new Dictionary<string, HelloPageCtrl>();

    /// <summary>
    /// Pages opened by ShowMain; the Bak stacks below hold pages parked by HideMainAll and
    /// StashPush until ShowMainAll and StashPop bring them back.
    /// </summary>
    private Stack<HelloPageCtrl> _MainPageStack = new Stack<HelloPageCtrl>();
    private Stack<HelloPageCtrl> _MainPageBakStack = new Stack<HelloPageCtrl>();
    private Stack<HelloPageCtrl> _SecondaryPageStack = new Stack<HelloPageCtrl>();
    private Stack<HelloPageCtrl> _SecondaryPageBakStack = new Stack<HelloPageCtrl>();

    private Transform _Canvas;
    /// <summary>
    /// SortPage moves pages to the end in this order, so a later name draws above an earlier one.
    /// </summary>
    private List<string> _CurPageOrder = new List<string>();
    public void Init()
    {
        // Needs an active object named exactly "Canvas"; if Find returns null, reading transform
        // throws.
        _Canvas = GameObject.Find("Canvas").transform;
    }

    public async Task PreLoad()
    {
        HelloDebugger.Log("--------- ----- --------- ----- Begin PreLoad on : " + Time.realtimeSinceStartup);

        // Clearing first keeps a repeated PreLoad from listing each name twice.
        _CurPageOrder.Clear();

        _CurPageOrder.Add("LaunchPage");
        _CurPageOrder.Add("RegisterPage");
        _CurPageOrder.Add("ForgetPage");
        _CurPageOrder.Add("PrivacyAgreementPage");
        _CurPageOrder.Add("UserAgreementPage");
        _CurPageOrder.Add("IndexPage");
        _CurPageOrder.Add("ResourcePage");
        _CurPageOrder.Add("ClassPage");
        _CurPageOrder.Add("SelfPage");
        _CurPageOrder.Add("PPT3DPage");
        _CurPageOrder.Add("MainPage");
        _CurPageOrder.Add("CoursePage");
        _CurPageOrder.Add("ChapterPage");
        _CurPageOrder.Add("ExercisePage");
        _CurPageOrder.Add("LeaveClassPage");
        _CurPageOrder.Add("ClassesPage");
        _CurPageOrder.Add("JoinClassPage");
        _CurPageOrder.Add("MyClassPage");
        _CurPageOrder.Add("TaskPage");
        _CurPageOrder.Add("PPT2DPage");
        _CurPageOrder.Add("ImagePage");
        _CurPageOrder.Add("PlayerPage");
        _CurPageOrder.Add("ModifyPwdPage");
        _CurPageOrder.Add("ModifyTelPage");
        _CurPageOrder.Add("HelpPage");
        _CurPageOrder.Add("HelpDetailPage");
        _CurPageOrder.Add("AuthPage");

        // Added last, so SortPage puts MessagePage above every other page.
        _CurPageOrder.Add("MessagePage");

        // Only MessagePage and LaunchPage are awaited; the other loads run in the background after
        // PreLoad returns, and a Show of one of them waits on its in-flight load inside
        // LoadPageAsync.
        await LoadPageAsync("MessagePage");
        await LoadPageAsync("LaunchPage");
        _ = LoadPageAsync("RegisterPage");
        _ = LoadPageAsync("ForgetPage");
        _ = LoadPageAsync("PrivacyAgreementPage");
        _ = LoadPageAsync("UserAgreementPage");
        _ = LoadPageAsync("IndexPage");
        _ = LoadPageAsync("ResourcePage");
        _ = LoadPageAsync("SelfPage");
        _ = LoadPageAsync("ClassPage");
        _ = LoadPageAsync("PPT3DPage");
        _ = LoadPageAsync("MainPage");
        _ = LoadPageAsync("CoursePage");
        _ = LoadPageAsync("ChapterPage");
        _ = LoadPageAsync("ExercisePage");
        _ = LoadPageAsync("LeaveClassPage");
        _ = LoadPageAsync("ClassesPage");
        _ = LoadPageAsync("JoinClassPage");
        _ = LoadPageAsync("MyClassPage");
        _ = LoadPageAsync("TaskPage");
        _ = LoadPageAsync("PPT2DPage");
        _ = LoadPageAsync("ImagePage");
        _ = LoadPageAsync("PlayerPage");
        _ = LoadPageAsync("ModifyPwdPage");
        _ = LoadPageAsync("ModifyTelPage");
        _ = LoadPageAsync("HelpPage");
        _ = LoadPageAsync("HelpDetailPage");
        _ = LoadPageAsync("AuthPage");

        HelloDebugger.Log("--------- ----- --------- ----- End PreLoad");
    }

    /// <summary>
    /// Being async void, it cannot be awaited by callers. MessagePage opens through ShowAlways and
    /// stays off both stacks; LaunchPage goes on the secondary stack.
    /// </summary>
    public async void Launch()
    {
        HelloDebugger.Log("--------- ----- --------- ----- Begin Launch on : " + Time.realtimeSinceStartup);

        await ShowAlways("MessagePage");
        await Show("LaunchPage");

        HelloDebugger.Log("--------- ----- --------- ----- End Launch");
    }

    #region 加载
    /// <summary>
    /// Ensures the named page exists in _AllPages, creating it at most once per name even when
    /// several callers ask at the same time.
    /// </summary>
    private async Task LoadPageAsync(string name)
    {
        System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
        watch.Start();

        // A second caller for the same name waits one update at a time until the first removes its
        // mark, then finds the page in _AllPages and skips creation.
        while (IsLoadingPage(name))
            await new HelloExtension.HelloWaitForUpdate();

        _LoadingPages.Add(name, true);

        // Measures only the time spent waiting for another load, not the load itself.
        watch.Stop();
        HelloDebugger.Log("--------- ----- --------- ----- --------- ----- --------- ----- --------- -----");
        HelloDebugger.Log("总共等待了 ：" + name + " : " + watch.ElapsedMilliseconds + "毫秒");

        if (!_AllPages.ContainsKey(name))
        {
            GameObject prefab = await HelloTUnitySingleton<HelloResource>.Ins.LoadUIAsync(name);
            // The mark is removed so a later call can retry; callers still go on to their show
            // step, which finds no entry and returns.
            if (prefab == null)
            {
                HelloDebugger.LogError("无法打开该页面 ~~");
                _LoadingPages.Remove(name);
                return;
            }
            GameObject pageObject = GameObject.Instantiate(prefab);
            pageObject.name = name;
            // With worldPositionStays false the prefab keeps its local layout. SetParent makes it
            // the last child, and SortPage then moves every listed page after it, so a name
            // missing from _CurPageOrder ends below all listed pages.
            pageObject.transform.SetParent(_Canvas, false);
            // For "IndexPage" this looks up the type "IndexPage_UICtrl"; a name without an
            // assembly is searched for only in the calling assembly and the core library.
            System.Type ctrlType = System.Type.GetType(name + "_UICtrl");
            // a page without a <name>_UICtrl class has its controller in its view
            HelloPageCtrl pageCtrl = ctrlType != null ? pageObject.AddComponent(ctrlType) as HelloPageCtrl : pageObject.GetComponent<HelloPageCtrl>();
            // Init runs once, right after creation, before the page is registered or shown.
            pageCtrl.Init();

            _AllPages.Add(name, pageCtrl);

            SortPage();
        }

        _LoadingPages.Remove(name);

        HelloDebugger.Log("加载完成 ：" + name);
    }

    // A page whose view carries its controller registers itself from its Awake, so that its own name (e.g. "PageLoading") opens it too.
    public static void Load(string name, HelloPageCtrl page)
    {
        // The indexer overwrites any earlier entry under that name, and SortPage is not called.
        Ins._AllPages[name] = page;
    }

    private bool IsLoadingPage(string name)
    {
        if (_LoadingPages.ContainsKey(name))
            return true;

        return false;
    }
    #endregion

    /// <summary>
    /// Each call reapplies the whole order. With only LaunchPage and IndexPage loaded, LaunchPage
    /// is moved last, then IndexPage, so IndexPage draws over LaunchPage.
    /// </summary>
    private void SortPage()
    {
        foreach (string v in _CurPageOrder)
        {
            if (_AllPages.ContainsKey(v))
            {
                HelloPageCtrl pageCtrl = _AllPages[v];

                // A destroyed controller converts to false in Unity and is skipped.
                if (pageCtrl)
                    pageCtrl.transform.SetAsLastSibling();
            }
        }
    }

    #region 显示/打开
    /// <summary>
    /// An unknown name returns silently. A type with no case, such as None, is stored in _Type but
    /// runs no open hook.
    /// </summary>
    private void ShowAlwaysPage(string name, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        if (!_AllPages.ContainsKey(name))
            return;

        HelloPageCtrl page = _AllPages[name];
        page._Type = type;

        switch (page._Type)
        {
            case PageOpenAndCloseType.Normal: page.OnOpen(); break;
            case PageOpenAndCloseType.Left: page.OnLeftShiftIn(); break;
            case PageOpenAndCloseType.Right: page.OnRightShiftIn(); break;
            case PageOpenAndCloseType.Bottom: page.OnBottomShiftIn(); break;
            case PageOpenAndCloseType.Stash: page.OnStashIn(); break;
            case PageOpenAndCloseType.Hide: page.OnShow(); break;
        }
    }

    /// <summary>
    /// Same dispatch as ShowAlwaysPage, plus a push so the close methods can later pop the page.
    /// </summary>
    private void ShowMainPage(string name, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        if (!_AllPages.ContainsKey(name))
            return;

        HelloPageCtrl page = _AllPages[name];
        page._Type = type;

        switch (page._Type)
        {
            case PageOpenAndCloseType.Normal: page.OnOpen(); break;
            case PageOpenAndCloseType.Left: page.OnLeftShiftIn(); break;
            case PageOpenAndCloseType.Right: page.OnRightShiftIn(); break;
            case PageOpenAndCloseType.Bottom: page.OnBottomShiftIn(); break;
            case PageOpenAndCloseType.Stash: page.OnStashIn(); break;
            case PageOpenAndCloseType.Hide: page.OnShow(); break;
        }

        _MainPageStack.Push(page);
    }

    /// <summary>
    /// Used when restoring from a backup stack, where the controller is already at hand.
    /// </summary>
    private void ShowMainPage(HelloPageCtrl page, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        page._Type = type;

        switch (page._Type)
        {
            case PageOpenAndCloseType.Normal: page.OnOpen(); break;
            case PageOpenAndCloseType.Left: page.OnLeftShiftIn(); break;
            case PageOpenAndCloseType.Right: page.OnRightShiftIn(); break;
            case PageOpenAndCloseType.Bottom: page.OnBottomShiftIn(); break;
            case PageOpenAndCloseType.Stash: page.OnStashIn(); break;
            case PageOpenAndCloseType.Hide: page.OnShow(); break;
        }

        _MainPageStack.Push(page);
    }

    public void ShowSecondaryPage(string name, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        if (!_AllPages.ContainsKey(name))
            return;

        HelloPageCtrl page = _AllPages[name];
        page._Type = type;
        // A fresh open forgets the page it came from; CloseAndShow sets _From after this call. The
        // controller overloads leave _From unchanged, so restored pages keep theirs.
        page._From = null;

        switch (page._Type)
        {
            case PageOpenAndCloseType.Normal: page.OnOpen(); break;
            case PageOpenAndCloseType.Left: page.OnLeftShiftIn(); break;
            case PageOpenAndCloseType.Right: page.OnRightShiftIn(); break;
            case PageOpenAndCloseType.Bottom: page.OnBottomShiftIn(); break;
            case PageOpenAndCloseType.Stash: page.OnStashIn(); break;
            case PageOpenAndCloseType.Hide: page.OnShow(); break;
        }

        _SecondaryPageStack.Push(page);
    }

    private void ShowSecondaryPage(HelloPageCtrl page, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        page._Type = type;

        switch (page._Type)
        {
            case PageOpenAndCloseType.Normal: page.OnOpen(); break;
            case PageOpenAndCloseType.Left: page.OnLeftShiftIn(); break;
            case PageOpenAndCloseType.Right: page.OnRightShiftIn(); break;
            case PageOpenAndCloseType.Bottom: page.OnBottomShiftIn(); break;
            case PageOpenAndCloseType.Stash: page.OnStashIn(); break;
            case PageOpenAndCloseType.Hide: page.OnShow(); break;
        }

        _SecondaryPageStack.Push(page);
    }
    #endregion

    #region 关闭
    /// <summary>
    /// With None the recorded open type is reversed, so a page opened with Left gets
    /// OnLeftShiftOut; any other type overrides it. The page is popped even when no case matches,
    /// and null is returned on an empty stack.
    /// </summary>
    public HelloPageCtrl CloseMain(PageOpenAndCloseType type = PageOpenAndCloseType.None)
    {
        if (_MainPageStack.Count <= 0)
            return null;

        HelloPageCtrl page = _MainPageStack.Pop();

        if (type == PageOpenAndCloseType.None)
            switch (page._Type)
            {
                case PageOpenAndCloseType.Normal: page.OnClose(); break;
                case PageOpenAndCloseType.Left: page.OnLeftShiftOut(); break;
                case PageOpenAndCloseType.Right: page.OnRightShiftOut(); break;
                case PageOpenAndCloseType.Bottom: page.OnBottomShiftOut(); break;
                case PageOpenAndCloseType.Stash: page.OnStashOut(); break;
                case PageOpenAndCloseType.Hide: page.OnHide(); break;
            }
        else
            switch (type)
            {
                case PageOpenAndCloseType.Normal: page.OnClose(); break;
                case PageOpenAndCloseType.Left: page.OnLeftShiftOut(); break;
                case PageOpenAndCloseType.Right: page.OnRightShiftOut(); break;
                case PageOpenAndCloseType.Bottom: page.OnBottomShiftOut(); break;
                case PageOpenAndCloseType.Stash: page.OnStashOut(); break;
                case PageOpenAndCloseType.Hide: page.OnHide(); break;
            }

        return page;
    }

    /// <summary>
    /// Ends because each CloseMain pops exactly one page.
    /// </summary>
    public void CloseMainAll(PageOpenAndCloseType type = PageOpenAndCloseType.None)
    {
        while (_MainPageStack.Count > 0)
            CloseMain(type);
    }

    public HelloPageCtrl CloseSecondary(PageOpenAndCloseType type = PageOpenAndCloseType.None)
    {
        if (_SecondaryPageStack.Count <= 0)
            return null;

        HelloPageCtrl page = _SecondaryPageStack.Pop();

        if (type == PageOpenAndCloseType.None)
            switch (page._Type)
            {
                case PageOpenAndCloseType.Normal: page.OnClose(); break;
                case PageOpenAndCloseType.Left: page.OnLeftShiftOut(); break;
                case PageOpenAndCloseType.Right: page.OnRightShiftOut(); break;
                case PageOpenAndCloseType.Bottom: page.OnBottomShiftOut(); break;
                case PageOpenAndCloseType.Stash: page.OnStashOut(); break;
                case PageOpenAndCloseType.Hide: page.OnHide(); break;
            }
        else
            switch (type)
            {
                case PageOpenAndCloseType.Normal: page.OnClose(); break;
                case PageOpenAndCloseType.Left: page.OnLeftShiftOut(); break;
                case PageOpenAndCloseType.Right: page.OnRightShiftOut(); break;
                case PageOpenAndCloseType.Bottom: page.OnBottomShiftOut(); break;
                case PageOpenAndCloseType.Stash: page.OnStashOut(); break;
                case PageOpenAndCloseType.Hide: page.OnHide(); break;
            }

        return page;
    }

    /// <summary>
    /// Same as CloseSecondary under another name.
    /// </summary>
    public HelloPageCtrl CloseSecondaryPage(PageOpenAndCloseType type = PageOpenAndCloseType.None)
    {
        return CloseSecondary(type);
    }

    public void CloseSecondaryAll(PageOpenAndCloseType type = PageOpenAndCloseType.None)
    {
        while (_SecondaryPageStack.Count > 0)
            CloseSecondary(type);
    }
    #endregion

    /// <summary>
    /// The page is not pushed, so it stays open through every close method and Clear is the only
    /// way to remove it.
    /// </summary>
    public async Task ShowAlways(string name, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        await LoadPageAsync(name);
        ShowAlwaysPage(name, type);
    }

    public async Task ShowMain(string name, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        await LoadPageAsync(name);
        ShowMainPage(name, type);
    }

    /// <summary>
    /// The new page goes on top of the secondary stack; earlier pages stay beneath it without any
    /// close hook running.
    /// </summary>
    public async Task Show(string name, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        await LoadPageAsync(name);
        ShowSecondaryPage(name, type);
    }

    /// <summary>
    /// None makes the top page close with the reverse of how it was opened.
    /// </summary>
    public void Close()
    {
        CloseSecondary(PageOpenAndCloseType.None);
    }

    /// <summary>
    /// Loading comes first, so the current page stays up while the new one loads. The default
    /// close_type is Normal, so OnClose runs however the top page was opened. If the load fails,
    /// the top page still closes and nothing opens. _From gets the popped page, or null when the
    /// stack was empty.
    /// </summary>
    public async Task CloseAndShow(string name, PageOpenAndCloseType close_type = PageOpenAndCloseType.Normal, PageOpenAndCloseType show_type = PageOpenAndCloseType.Normal)
    {
        await LoadPageAsync(name);
        HelloPageCtrl from = CloseSecondary(close_type);
        ShowSecondaryPage(name, show_type);
        if (_AllPages.ContainsKey(name))
            _AllPages[name]._From = from;
    }

    /// <summary>
    /// Empties the secondary stack and pushes the page onto the main stack; pages already on the
    /// main stack stay open.
    /// </summary>
    public async Task CloseAllAndShowMain(string name, PageOpenAndCloseType close_type = PageOpenAndCloseType.Normal, PageOpenAndCloseType show_type = PageOpenAndCloseType.Normal)
    {
        await LoadPageAsync(name);
        CloseSecondaryAll(close_type);
        ShowMainPage(name, show_type);
    }

    public async Task CloseAllAndShow(string name, PageOpenAndCloseType close_type = PageOpenAndCloseType.Normal, PageOpenAndCloseType show_type = PageOpenAndCloseType.Normal)
    {
        await LoadPageAsync(name);
        CloseSecondaryAll(close_type);
        ShowSecondaryPage(name, show_type);
    }

    /// <summary>
    /// The stacks are emptied without running any close hook; _LoadingPages and _CurPageOrder are
    /// kept.
    /// </summary>
    public void Clear()
    {
        _MainPageStack.Clear();
        _MainPageBakStack.Clear();
        _SecondaryPageStack.Clear();
        _SecondaryPageBakStack.Clear();

        foreach (string k in _AllPages.Keys)
        {
            var v = _AllPages[k];
            if (v) // a page registered under two names is destroyed once
                GameObject.DestroyImmediate(v.gameObject);
        }
        _AllPages.Clear();
    }

    #region 暂存页面
    /// <summary>
    /// With A below B on the stack, B is popped first, so the backup ends with B below A; each page
    /// gets OnStashOut by default.
    /// </summary>
    public void StashPush(PageOpenAndCloseType close_type = PageOpenAndCloseType.Stash)
    {
        while (_SecondaryPageStack.Count > 0)
        {
            var v = CloseSecondary(close_type);
            _SecondaryPageBakStack.Push(v);
        }
    }

    /// <summary>
    /// Popping the backup shows A and then B, so the secondary stack again has A below B; pages
    /// opened since the stash are closed first.
    /// </summary>
    public void StashPop(PageOpenAndCloseType close_type = PageOpenAndCloseType.Stash, PageOpenAndCloseType show_type = PageOpenAndCloseType.Stash)
    {
        CloseSecondaryAll(close_type);
        while (_SecondaryPageBakStack.Count > 0)
        {
            HelloPageCtrl page = _SecondaryPageBakStack.Pop();
            ShowSecondaryPage(page, show_type);
        }
    }

    /// <summary>
    /// Same as StashPush for the main stack, using OnHide by default.
    /// </summary>
    public void HideMainAll(PageOpenAndCloseType close_type = PageOpenAndCloseType.Hide)
    {
        while (_MainPageStack.Count > 0)
        {
            var v = CloseMain(close_type);
            _MainPageBakStack.Push(v);
        }
    }

    /// <summary>
    /// Closes any main pages opened since HideMainAll, then reopens the hidden ones with OnShow in
    /// their former stack order.
    /// </summary>
    public void ShowMainAll(PageOpenAndCloseType close_type = PageOpenAndCloseType.Hide, PageOpenAndCloseType show_type = PageOpenAndCloseType.Hide)
    {
        CloseMainAll(close_type);
        while (_MainPageBakStack.Count > 0)
        {
            HelloPageCtrl page = _MainPageBakStack.Pop();
            ShowMainPage(page, show_type);
        }
    }
    #endregion
}
