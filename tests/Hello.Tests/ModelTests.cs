/*
 * Drives the app through Session commands to check the home page's tool bar, a book's chapter
 * list, and the 3D models that its topics download and show. Each test signs in with the seed
 * books, then opens a book from the resource page and a topic from the chapter page. It then taps,
 * drags and clicks by scene path and reads the screen text or Unity transforms. Some tests rewrite
 * package files in the server's data folder or the phone's persistent folder, and record the
 * server's request log, to check when a package is fetched, reused or fails. Timed waits keep
 * single taps apart, because a second tap within half a second counts as a double tap.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The home page (PageMain in the IndexPage place), a book's chapters (ChapterPage) and the 3D models their topics open.
public class ModelTests
{
    /// <summary>
    /// The tool buttons of the home page's main bar; each one has a state child, which Tool reads.
    /// </summary>
    const string Bar = "Canvas/IndexPage/MainBar/Zone/";
    const string Chapters = "Canvas/ChapterPage/ChapterList/Viewport/Content/";
    /// <summary>
    /// Once the heart model is shown, its parts sit under this node.
    /// </summary>
    const string Heart = "ModelRoot/heart/";

    // An account that owns the seed's books, signed in.
    static void SignIn(Session s)
    {
        var user = s.SignIn();
        // Books are added in the store after sign-in and before the resource page opens, so the
        // page lists them as in use.
        lock (s.Server.Store) user.Books.UnionWith(new[] { "101", "102", "103" });
    }

    // The store's row of a book in use, and its Use button: the book's chapters.
    static void UseBook(Session s, int row)
    {
        s.Do("click Canvas/MainPage/BG/IndexBtn", "click Canvas/MainPage/BG/ResBtn");
        s.WaitShow("UseBtn", "Canvas/ResourcePage");
        // Rows are addressed with a #n suffix; #1 reaches the first row, which the screen text
        // shows without a suffix.
        s.Do("click Canvas/ResourcePage/BookList/Viewport/Content/Book2Clone#" + row + "/UseBtn");
    }

    // ... and a topic of one of its chapters.
    static void OpenTopic(Session s, int book, int chapter, int topic = 1)
    {
        UseBook(s, book);
        // The screen text names the first row ChapterClone, without #1, so the wait text drops the
        // suffix for chapter 1, while the click paths below accept #1.
        s.WaitShow(chapter > 1 ? "ChapterClone#" + chapter : "ChapterClone", Chapters);
        // the page takes input once it has slid in; a new row listens to its button from its first frame on
        s.Do("wait 0.7", "click " + Chapters + "ChapterClone#" + chapter + "/EnterBtn", "wait 0.1");
        // topic defaults to 1, the chapter's first topic.
        s.Do("click " + Chapters + "ChapterClone#" + chapter + "/TopicsList/Viewport/Content/TopicClone#" + topic);
    }

    // The heart (book 101, chapter 2), shown once the camera has settled.
    static void OpenHeart(Session s)
    {
        SignIn(s);
        OpenTopic(s, 1, 2);
        // Waiting for the pin part 主动脉_DZ means the heart has loaded; the wait that follows lets
        // the camera settle.
        s.WaitShow("主动脉_DZ", "ModelRoot");
        s.Do("wait 1.2");
    }

    /// <summary>
    /// Show prints a node, then its children indented below it; the second line, trimmed, is the
    /// button's first child, which names its state (On, Off or Dis). For example, "BtnSplit
    /// [button]\n  Off" gives Off.
    /// </summary>
    static string Tool(Session s, string button) => s.Show(Bar + button).Split('\n')[1].Trim();

    /// <summary>
    /// Reads a world position through s.On.
    /// </summary>
    static Vector3 Position(Session s, string path) => s.On(() => GameObject.Find(path).transform.position);

    [Fact]
    public void TheHomePageHoldsTheToolBarWithEveryToolOff()
    {
        using var s = new Session();
        SignIn(s);
        string home = s.WaitShow("MainBar", "Canvas/IndexPage");
        // With no model shown, Reset and Test are off and the five model tools are disabled.
        Assert.Contains("BtnReset [button, off]", home);
        Assert.Contains("BtnTest [button, off]", home);
        Assert.All(new[] { "BtnAR", "BtnRecord", "BtnSplit", "BtnAnim", "BtnCN" }, b => Assert.Equal("Dis", Tool(s, b)));
        Assert.DoesNotContain("ObjBar", home);
        Assert.DoesNotContain("TestBar", home);
        Assert.Contains("RecordBar (hidden)", home);
        // with no book in use, the book button opens the bookshelf, which closes back to the home page
        s.Do("click Canvas/IndexPage/MainBar/BtnRes");
        s.WaitShow("生理学", "Canvas/CoursePage");
        // WaitOpen waits until the page has finished opening; Close then slides it off screen, but
        // it stays in the scene.
        s.WaitOpen("CoursePage");
        s.Do("click Canvas/CoursePage/Close");
        s.WaitShow("CoursePage (off screen)");
        Assert.Contains("MainBar", s.Show("Canvas/IndexPage"));
    }

    [Fact]
    public void ABookInUseListsItsChaptersFromTheServerAndTheirTopics()
    {
        using var s = new Session();
        SignIn(s);
        UseBook(s, 1);
        s.WaitShow("第二章 脉管系统", "Canvas/ChapterPage");
        // The 0.7 s wait lets the chapter page finish sliding in before it takes the click.
        s.Do("wait 0.7", "click " + Chapters + "ChapterClone/EnterBtn");
        string page = s.Show("Canvas/ChapterPage");
        var book = s.Server.Store.FindBook("101");
        Assert.Contains("BookName \"" + book.Name + "\"", page);
        // Every chapter of the store's book is listed.
        Assert.All(book.Chapters, c => Assert.Contains("ChapterName \"" + c.Name + "\"", page));
        Assert.All(book.Chapters[0].Topics, t => Assert.Contains("TopicName \"" + t.Name + "\"", page));
        // Only the entered first chapter lists topics, so chapter 2's heart topic is absent.
        Assert.DoesNotContain("TopicName \"心\"", page);
    }

    [Fact]
    public void ATopicFetchesItsModelPackageAndShowsItOnTheHomePage()
    {
        using var s = new Session();
        // The server writes each request line to this queue, so the test can count fetches.
        var served = new ConcurrentQueue<string>();
        s.Server.Log = served.Enqueue;
        SignIn(s);
        OpenTopic(s, 1, 2);
        string model = s.WaitShow("heart", "ModelRoot");
        Assert.Contains("F_心脏", model);
        Assert.DoesNotContain("主动脉_TP", model);
        // The request path mirrors the local AutoGen path under the served Student/1.0/Android
        // folder, and the request succeeded.
        Assert.Contains("GET /Student/1.0/Android/AutoGen/Res/systemanatomy/heart.ab 200", served);
        string file = Path.Combine(s.Persistent, "AutoGen/Res/systemanatomy/heart.ab");
        // The saved file matches the served one byte for byte.
        Assert.Equal(File.ReadAllBytes(Path.Combine(s.Server.DataDir, "Student/1.0/Android/AutoGen/Res/systemanatomy/heart.ab")), File.ReadAllBytes(file));
        Assert.Contains("MainBar", s.Show("Canvas/IndexPage"));
        // The heart allows splitting, so Split is enabled but off.
        Assert.Equal("Off", Tool(s, "BtnSplit"));
        // the book button opens the chapters of the book in use
        s.Do("click Canvas/IndexPage/MainBar/BtnRes");
        s.WaitOpen("ChapterPage");
        Assert.Contains("BookName \"系统解剖学\"", s.Show("Canvas/ChapterPage"));
        // a package that holds no model leaves no waiting overlay behind
        File.WriteAllText(Path.Combine(s.Server.DataDir, "Student/1.0/Android/AutoGen/Res/systemanatomy_ani/heartbeat.ab"), "a broken package");
        s.Do("click Canvas/ChapterPage/Close", "wait 1");
        OpenTopic(s, 2, 1);
        // The failure appears as this line in the app's output; waiting for it marks the point
        // where the load gave up.
        s.WaitFor(() => s.Output.Contains("LoadAssetAsync<UnityEngine.Object>(name) ~~"), "the model to fail");
        // A short wait gives any overlay time to close before the check.
        s.Do("wait 0.1");
        Assert.DoesNotContain("Loading", s.Show("Canvas/MessagePage"));
    }

    [Fact]
    public void PackagesAreFetchedOnlyWhenMissingOrNotTheListedOne()
    {
        using var s = new Session();
        var served = new ConcurrentQueue<string>();
        s.Server.Log = served.Enqueue;
        // A local heart.ab that differs from the served one is planted before sign-in, so the
        // listed package has to be fetched.
        Directory.CreateDirectory(Path.Combine(s.Persistent, "AutoGen/Res/systemanatomy"));
        File.WriteAllText(Path.Combine(s.Persistent, "AutoGen/Res/systemanatomy/heart.ab"), "an older package");
        SignIn(s);
        OpenTopic(s, 1, 1);
        // Chapter 1's first topic has no resource config: a message shows, and no bone.ab is
        // requested.
        s.WaitShow("没有该资源配置文件", "Canvas/MessagePage");
        Assert.DoesNotContain(served, l => l.Contains("bone.ab"));
        // The chapter page is already in from the first topic, so chapter 2 is entered without the
        // slide-in wait.
        s.Do("click " + Chapters + "ChapterClone#2/EnterBtn", "wait 0.1", "click " + Chapters + "ChapterClone#2/TopicsList/Viewport/Content/TopicClone");
        s.WaitShow("heart", "ModelRoot");
        // The local file did not match, so heart.ab was fetched once.
        Assert.Single(served, l => l.Contains("heart.ab 200"));
        // The shown part is kept so the old model can be told apart from the one shown when the
        // topic opens again.
        var shown = s.On(() => GameObject.Find(Heart + "F_心脏"));
        OpenTopic(s, 1, 2);
        // Unity's == treats a destroyed object as null, so this waits until the old heart is gone
        // and a new one is found.
        s.WaitFor(() => shown == null && GameObject.Find(Heart + "F_心脏") != null, "the heart shown again");
        // Still one fetch: the saved package now matches, so it is reused.
        Assert.Single(served, l => l.Contains("heart.ab 200"));
    }

    [Fact]
    public void DraggingOnTheModelTurnsTheCamera()
    {
        using var s = new Session();
        OpenHeart(s);
        var before = Position(s, "CameraRoot/3DCamera");
        s.Do("drag " + Heart + "F_心脏 150 0");
        // The drag moves the camera by more than half a unit; a drag is not a tap, so nothing gets
        // selected.
        Assert.True(Vector3.Distance(before, Position(s, "CameraRoot/3DCamera")) > 0.5f);
        Assert.DoesNotContain("ObjBar", s.Show("Canvas/IndexPage"));
    }

    [Fact]
    public void TappingAPartShowsItsNameAndDescriptionAndTappingItAgainClosesThem()
    {
        using var s = new Session();
        OpenHeart(s);
        s.Do("tap " + Heart + "Z_左心室");
        string page = s.Show("Canvas/IndexPage");
        Assert.Contains("Name \"左心室\"", page);
        Assert.Contains("Desc \"左心室构成心尖，是体循环的起点。\"", page);
        // The object bar takes the main bar's place, so the Zone is gone.
        Assert.DoesNotContain("Zone", page);
        // The 0.6 s wait stops the second tap from counting as a double tap; this second single
        // tap closes the bar and brings the tools back.
        s.Do("wait 0.6", "tap " + Heart + "Z_左心室");
        Assert.DoesNotContain("ObjBar", s.Show("Canvas/IndexPage"));
        Assert.Contains("BtnReset", s.Show("Canvas/IndexPage"));
    }

    [Fact]
    public void ASecondTapWithinHalfASecondFocusesInsteadOfSelecting()
    {
        using var s = new Session();
        OpenHeart(s);
        // Two taps with no wait between them: the second, on another part, focuses instead, so the
        // bar still names the first part.
        s.Do("tap " + Heart + "F_心脏", "tap " + Heart + "F_右心房");
        Assert.Contains("Name \"心脏\"", s.Show("Canvas/IndexPage/ObjBar"));
    }

    [Fact]
    public void SplitDragsAPartAwayAndResetPutsItBack()
    {
        using var s = new Session();
        OpenHeart(s);
        // With Split on, a drag moves a part instead of turning the camera.
        s.Do("click " + Bar + "BtnSplit");
        Assert.Equal("On", Tool(s, "BtnSplit"));
        var camera = Position(s, "CameraRoot/3DCamera");
        s.Do("drag " + Heart + "F_右心房 300 100");
        // Parts rest at the origin (after Reset this one is within 0.001 of it), so a distance
        // above 0.1 means the part moved.
        Assert.True(Position(s, Heart + "F_右心房").magnitude > 0.1f);
        Assert.Equal(camera, Position(s, "CameraRoot/3DCamera"));
        // a tap on the part and then a swipe on the list leave the camera as it was
        var turn = s.On(() => GameObject.Find("CameraRoot/3DCamera").transform.rotation);
        // The wait separates this tap from the drag's end; the wait after the swipe on the
        // knowledge list lets any camera move finish.
        s.Do("wait 0.6", "tap " + Heart + "F_右心房", "drag Canvas/IndexPage/KnowledgeBar 0 100", "wait 0.7");
        Assert.Equal(turn, s.On(() => GameObject.Find("CameraRoot/3DCamera").transform.rotation));
        // a double tap turns the camera to the part; after a reset a drag turns it around the model again
        s.Do("tap " + Heart + "F_右心房", "click " + Bar + "BtnSplit", "wait 0.6", "tap " + Heart + "F_右心房", "tap " + Heart + "F_右心房", "wait 0.7", "tap " + Heart + "F_右心房");
        s.Do("click " + Bar + "BtnReset", "wait 1.2");
        // Reset and its 1.2 s bring the part back to the origin.
        Assert.True(Position(s, Heart + "F_右心房").magnitude < 0.001f);
        s.Do("drag " + Heart + "F_心脏 150 0");
        // After Reset, a drag orbits the camera around the model at distance 2, checked to three
        // decimal places.
        Assert.Equal(2f, Position(s, "CameraRoot/3DCamera").magnitude, 3);
    }

    [Fact]
    public void TheAnimatedModelPlaysAndStopsAndResetLeavesItPlaying()
    {
        using var s = new Session();
        SignIn(s);
        OpenTopic(s, 2, 1);
        // Book 2's first topic is the animated heartbeat model.
        s.WaitShow("heartbeat", "ModelRoot");
        s.Do("wait 1.2", "click " + Bar + "BtnAnim");
        Assert.Equal("On", Tool(s, "BtnAnim"));
        // BtnAnim plays the clip named 心动周期 on the model's Animation.
        Assert.True(s.On(() => GameObject.Find("ModelRoot/heartbeat").GetComponent<Animation>().IsPlaying("心动周期")));
        s.Do("drag ModelRoot/heartbeat/Mod_Grp/F_心室 150 0", "click " + Bar + "BtnReset", "wait 1.2");
        // Reset returns the camera to (0, 0, 2) but leaves the animation running.
        Assert.True(Vector3.Distance(new Vector3(0, 0, 2), Position(s, "CameraRoot/3DCamera")) < 0.001f);
        Assert.True(s.On(() => GameObject.Find("ModelRoot/heartbeat").GetComponent<Animation>().isPlaying));
        s.Do("click " + Bar + "BtnAnim");
        Assert.Equal("Off", Tool(s, "BtnAnim"));
        // A second click on BtnAnim stops the animation.
        Assert.False(s.On(() => GameObject.Find("ModelRoot/heartbeat").GetComponent<Animation>().isPlaying));
    }

    [Fact]
    public void TheKnowledgeListHoldsTheShownModelsPartsAndSelectsThem()
    {
        using var s = new Session();
        string package = Path.Combine(s.Server.DataDir, "Student/1.0/Android/AutoGen/Res/systemanatomy/heart.ab");
        // The served package is plain text that lists object paths with their components; two
        // parts with _L and _R suffixes are inserted before the pin line, so the heart carries
        // both.
        File.WriteAllText(package, File.ReadAllText(package).Replace("heart/主动脉_DZ", "heart/Z_冠状动脉_L MeshRenderer MeshCollider\nheart/Z_冠状动脉_R MeshRenderer MeshCollider\nheart/主动脉_DZ"));
        OpenHeart(s);
        const string List = "Canvas/IndexPage/KnowledgeBar";
        Assert.Contains("KnowledgeClone [button]\n      Knowledge \"左心室\"", s.Show(List));
        // the left and right parts of the same name are one row
        Assert.Single(Regex.Matches(s.Show(List), "Knowledge \"冠状动脉\""));
        // BtnCN switches the list to English names.
        s.Do("click " + Bar + "BtnCN");
        Assert.Contains("Knowledge \"Left ventricle\"", s.Show(List));
        // Clicking a row selects its part the way a tap would, showing the object bar.
        s.Do("click " + List + "/Content/KnowledgeClone");
        Assert.Contains("Name \"Left ventricle\"", s.Show("Canvas/IndexPage/ObjBar"));
        // The selected row's text turns this colour, (96, 212, 202) out of 255.
        Assert.Equal(new Color(96f / 255f, 212f / 255f, 202f / 255f), s.On(() => GameObject.Find(List + "/Content/KnowledgeClone/Knowledge").GetComponent<UnityEngine.UI.Text>().color));
        // Opening another model replaces the list with that model's parts.
        OpenTopic(s, 2, 1);
        s.WaitShow("Knowledge \"Sinoatrial node\"", List);
        Assert.DoesNotContain("Left ventricle", s.Show(List));
    }

    [Fact]
    public void TheLanguageButtonShowsThePartsInEnglish()
    {
        using var s = new Session();
        OpenHeart(s);
        // English is switched on before the tap, so the bar shows the English name.
        s.Do("click " + Bar + "BtnCN", "tap " + Heart + "F_心脏");
        Assert.Contains("Name \"Heart\"", s.Show("Canvas/IndexPage/ObjBar"));
        // CnOrEn is true while English is shown.
        Assert.True(s.On(() => HelloState.Ins.CnOrEn));
        // A tap closes the bar, the language switches back, and a new tap shows the Chinese
        // description; each wait keeps the taps apart.
        s.Do("wait 0.6", "tap " + Heart + "F_心脏", "click " + Bar + "BtnCN", "wait 0.6", "tap " + Heart + "F_心脏");
        Assert.Contains("Desc \"心脏是中空的肌性器官，位于中纵隔内。\"", s.Show("Canvas/IndexPage/ObjBar"));
    }

    [Fact]
    public void ARModeSwitchesToTheARCamera()
    {
        using var s = new Session();
        OpenHeart(s);
        s.Do("click " + Bar + "BtnAR");
        // Record is enabled only in AR: it is Off here and disabled again after AR is left.
        Assert.Equal("On", Tool(s, "BtnAR"));
        Assert.Equal("Off", Tool(s, "BtnRecord"));
        // The camera root's first child switches between ARCamera and 3DCamera.
        Assert.Contains("ARCamera\n    Directional Light", s.Show("CameraRoot"));
        s.Do("click " + Bar + "BtnAR");
        Assert.Contains("3DCamera\n    Directional Light", s.Show("CameraRoot"));
        Assert.Equal("Dis", Tool(s, "BtnRecord"));
    }

    [Fact]
    public void RecordingInARCountsTheTimeAndStopsWhenLeavingAR()
    {
        using var s = new Session();
        OpenHeart(s);
        s.Do("click " + Bar + "BtnAR", "click " + Bar + "BtnRecord", "wait 1.1");
        // The record bar's timer counts up as mm:ss; waiting for 00:02 checks that it advances.
        string bar = s.WaitShow("\"00:02\"", "Canvas/IndexPage/RecordBar");
        Assert.Contains("BtnToggle [button]", bar);
        // The recorder is the VideoRecordBehaviour on the AR camera.
        var recorder = s.On(() => GameObject.Find("CameraRoot/ARCamera").GetComponent<VideoRecordBehaviour>());
        Assert.True(recorder.isRecording);
        // the bar's own close turns the Record button off, so that one press records again
        s.Do("click Canvas/IndexPage/RecordBar/BtnToggle", "wait 0.7", "click Canvas/IndexPage/RecordBar/Off/BtnClose");
        Assert.Equal("Off", Tool(s, "BtnRecord"));
        s.Do("click " + Bar + "BtnRecord");
        // With Record back off, a single press starts recording again.
        Assert.True(recorder.isRecording);
        // Leaving AR stops the recording, hides the bar and disables Record, and the screenshot
        // image is left enabled.
        s.Do("click " + Bar + "BtnAR", "wait 1");
        Assert.False(recorder.isRecording);
        Assert.Contains("RecordBar (hidden)", s.Show("Canvas/IndexPage"));
        Assert.Equal("Dis", Tool(s, "BtnRecord"));
        Assert.True(s.On(() => GameObject.Find("Canvas/IndexPage/ScreenShot").GetComponent<UnityEngine.UI.Image>().enabled));
    }

    [Fact]
    public void TheToolsFollowWhatTheShownModelHas()
    {
        using var s = new Session();
        OpenHeart(s);
        Assert.Contains("BtnReset [button]", s.Show(Bar + "BtnReset"));
        Assert.Contains("BtnTest [button]", s.Show(Bar + "BtnTest"));
        // For the heart, AR, Split and the language button are enabled but off, while Record and
        // Anim are disabled.
        Assert.Equal(new[] { "Off", "Dis", "Off", "Dis", "Off" }, new[] { "BtnAR", "BtnRecord", "BtnSplit", "BtnAnim", "BtnCN" }.Select(b => Tool(s, b)));
        // Clicks on disabled tools change nothing.
        s.Do("click " + Bar + "BtnAnim", "click " + Bar + "BtnRecord");
        Assert.Equal("Dis", Tool(s, "BtnAnim"));
        Assert.Equal("Dis", Tool(s, "BtnRecord"));
        OpenTopic(s, 2, 1);
        s.WaitShow("heartbeat", "ModelRoot");
        // The heart is replaced, not kept beside the new model.
        Assert.DoesNotContain("heart\n", s.Show("ModelRoot"));
        // The heartbeat model swaps which tools are enabled: Split is disabled and Anim enabled,
        // and Test goes off.
        Assert.Equal(new[] { "Off", "Dis", "Dis", "Off", "Off" }, new[] { "BtnAR", "BtnRecord", "BtnSplit", "BtnAnim", "BtnCN" }.Select(b => Tool(s, b)));
        Assert.Contains("BtnTest [button, off]", s.Show(Bar + "BtnTest"));
    }

    [Fact]
    public void TheQuizAsksTheModelsExercisesAndTellsEachChoice()
    {
        using var s = new Session();
        OpenHeart(s);
        s.Do("click " + Bar + "BtnTest");
        string bar = s.Show("Canvas/IndexPage/TestBar");
        // The quiz starts at the first of the model's two exercises.
        Assert.Contains("No \"1/2\"", bar);
        Assert.Contains("Title \"心尖由哪个心腔构成？\"", bar);
        // The first question has no Last button and no fifth option E.
        Assert.DoesNotContain("BtnLast", bar);
        Assert.DoesNotContain("\n  E", bar);
        s.Do("click Canvas/IndexPage/TestBar/B");
        // A wrong choice shows the answer; choosing again is allowed, and the right choice is
        // confirmed.
        Assert.Contains("回答错误！答案：A", s.Show("Canvas/IndexPage/TestBar/Result"));
        s.Do("click Canvas/IndexPage/TestBar/A");
        Assert.Contains("回答正确！答案：A", s.Show("Canvas/IndexPage/TestBar/Result"));
        s.Do("click Canvas/IndexPage/TestBar/BtnNext");
        bar = s.Show("Canvas/IndexPage/TestBar");
        Assert.Contains("Title \"主动脉起于？\"", bar);
        // The last question has no Next button.
        Assert.DoesNotContain("BtnNext", bar);
        s.Do("click Canvas/IndexPage/TestBar/BtnClose");
        // Close removes the bar from the page.
        Assert.DoesNotContain("TestBar", s.Show("Canvas/IndexPage"));
    }
}
