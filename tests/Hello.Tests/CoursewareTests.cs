using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The class courseware (PPT2DPage and its slides, the 3D pages PagePPT3D fills PPT3DPage with, their marks), the image gallery,
// the video player, and the drawing controls of the start's `draw` example.
public class CoursewareTests
{
    /// <summary>
    /// Paths end in '/' so a child's name can be appended to them directly.
    /// </summary>
    const string Slides = "Canvas/PPT2DPage/PPTS/Viewport/Content/";
    const string Chapters = "Canvas/ChapterPage/ChapterList/Viewport/Content/";
    const string Page3D = "Canvas/PPT3DPage/";

    // Signs in with an account the server has in class 201 and owning book 101 (whose chapter 2 holds the heart model).
    static void SignIn(Session s)
    {
        var user = s.SignIn();
        // The sets are changed under the store's lock so the running server never reads them
        // half-updated.
        lock (s.Server.Store) { user.Classes.Add("201"); user.Books.Add("101"); }
    }

    // Opens the class's courseware 401 (心脏的解剖) from its 3D tab.
    static void OpenCourseware(Session s)
    {
        s.Do("click Canvas/MainPage/BG/ClassBtn");
        s.WaitShow("临床医学一班", "Canvas/ClassPage");
        s.Do("click Canvas/ClassPage/List/Viewport/Content/ClassClone/ViewBtn");
        s.WaitShow("3DBtn", "Canvas/MyClassPage");
        s.Do("click Canvas/MyClassPage/Tabs/BG/3DBtn");
        s.WaitShow("心脏的解剖", "Canvas/MyClassPage/3DList");
        s.Do("click Canvas/MyClassPage/3DList/Viewport/Content/3DClone/BG");
        s.WaitShow("心脏的位置与外形", "Canvas/PPT2DPage");
    }

    // Fetches the heart model as its topic row does (it then shows on the home page).
    static void DownloadHeart(Session s)
    {
        s.Do("click Canvas/MainPage/BG/ResBtn");
        s.WaitShow("UseBtn", "Canvas/ResourcePage");
        s.Do("click Canvas/ResourcePage/BookList/Viewport/Content/Book2Clone/UseBtn");
        s.WaitShow("ChapterClone#2", Chapters);
        s.Do("wait 0.7", "click " + Chapters + "ChapterClone#2/EnterBtn"); // once the page has slid in
        s.WaitShow("TopicName \"心\"", Chapters);
        s.Do("click " + Chapters + "ChapterClone#2/TopicsList/Viewport/Content/TopicClone");
        s.WaitShow("主动脉_DZ", "ModelRoot");
    }

    // Swipes the slide with the model (slide 3) to the left: its 3D pages open on the first.
    static string Open3D(Session s)
    {
        // A 250-unit swipe to the left on slide 3, the slide that carries the Flag mark.
        s.Do("drag " + Slides + "PageClone#3 -250 0");
        return s.WaitShow("PageNoItem#3", Page3D);
    }

    /// <summary>
    /// Counts only lines holding nothing but a slide's name, e.g. "PageClone\n" or "PageClone#7\n";
    /// a slide listed with annotations after its name is not counted.
    /// </summary>
    static int SlideCount(string screen) => Regex.Matches(screen, @"PageClone(#\d+)?\n").Count;

    /// <summary>
    /// The page-number button whose next line is "Selected". The first page's button has no "#1",
    /// and there is no match (an empty string) when none is selected.
    /// </summary>
    static string SelectedPageNo(string screen) => Regex.Match(screen, @"(PageNoItem\S*) \[button\]\n\s*Selected").Groups[1].Value;

    // The gallery shows the image its content is moved to (750 wide each).
    static Func<bool> BannerAt(int image) => () => GameObject.Find("Canvas/ImagePage/ImageBanner/Viewport/Content").transform.localPosition.x == -750 * image;

    [Fact]
    public void TheClassCoursewareShowsItsSlidesFiveAtATime()
    {
        using var s = new Session();
        SignIn(s);
        OpenCourseware(s);
        string page = s.Show("Canvas/PPT2DPage");
        Assert.Contains("Title \"心脏的解剖\"", page);
        // Only the first five slides are listed until the list is dragged on at its bottom.
        Assert.Equal(5, SlideCount(page));
        Assert.Contains("Image2DClone [image 8x8] [button]", page);
        Assert.Contains("Image2DClone#2 [image 6x4] [button]", page);
        Assert.Contains("Video2DClone [button]", page);
        Assert.Matches(@"PageClone#3\n\s*Flag\n", page); // the slide with a model
        Assert.DoesNotContain("小结", page);

        s.Do("drag Canvas/PPT2DPage/PPTS 0 300"); // on at the bottom: the rest
        // The two remaining slides are added, 5 + 2 = 7, and the last of them holds 小结.
        Assert.Equal(7, SlideCount(s.WaitShow("Text2DClone \"小结\"", "Canvas/PPT2DPage")));
        s.Do("drag Canvas/PPT2DPage/PPTS 0 300"); // past the last slide
        Assert.Equal(7, SlideCount(s.Show("Canvas/PPT2DPage")));
    }

    [Fact]
    public void SwipingTheSlideWithAModelOpensItsThreeDPages()
    {
        using var s = new Session();
        SignIn(s);
        DownloadHeart(s);
        OpenCourseware(s);
        string page = Open3D(s);
        // The 3D pages open on the first page, whose button is named without a number.
        Assert.Equal("PageNoItem", SelectedPageNo(page));
        Assert.Contains("Right [button]", page);
        Assert.DoesNotContain("Left", page);
        string model = s.Show("ModelRoot");
        Assert.All(new[] { "F_心脏", "Z_左心室", "F_右心房", "主动脉_DZ", "左心室", "主动脉" }, part => Assert.Contains(part, model));
        // The 2D slides and the main page stay loaded but hidden under the 3D pages.
        Assert.Contains("PPT2DPage (hidden)", s.Show());
        Assert.Contains("MainPage (hidden)", s.Show());

        s.Do("click " + Page3D + "Right");
        page = s.Show(Page3D);
        Assert.Equal("PageNoItem#2", SelectedPageNo(page));
        Assert.Contains("Left [button]", page);
        model = s.Show("ModelRoot");
        Assert.Contains("Z_左心室", model);
        Assert.Contains("主动脉瓣", model);
        Assert.DoesNotContain("F_心脏", model);

        s.Do("click " + Page3D + "PageNo/PageNoItem#3");
        page = s.Show(Page3D);
        Assert.Equal("PageNoItem#3", SelectedPageNo(page));
        Assert.DoesNotContain("Right", page);
        // The whole tree is compared, so the last page's model holds this one part and nothing
        // else.
        Assert.Equal("ModelRoot\n  heart\n    F_右心房\n", s.Show("ModelRoot"));

        s.Do("click " + Page3D + "MainBar/Back");
        Assert.Contains("PPT3DPage (hidden)", s.Show());
        Assert.Contains("Title \"心脏的解剖\"", s.Show("Canvas/PPT2DPage"));
        Assert.Contains("ClassBtn [button]", s.Show("Canvas/MainPage"));
        // Going back empties ModelRoot, and the home page's knowledge list is not left behind.
        Assert.Equal("ModelRoot\n", s.Show("ModelRoot"));
        Assert.Null(s.On(() => GameObject.Find("Canvas/IndexPage/KnowledgeBar")));
    }

    [Fact]
    public void NextIsIgnoredWhileThePagesModelLoads()
    {
        string phone;
        using (var first = new Session())
        {
            SignIn(first);
            DownloadHeart(first);
            // The first session has to be disposed before its files are copied, so this path is
            // kept past its using block.
            phone = first.Persistent;
        }
        using var s = new Session();
        // the phone keeps the model it fetched: a new run loads it from there, once
        foreach (string file in Directory.GetFiles(Path.Combine(phone, "AutoGen"), "*", SearchOption.AllDirectories))
        {
            // The AutoGen layout under the old persistent folder is rebuilt under the new
            // session's folder.
            string target = Path.Combine(s.Persistent, Path.GetRelativePath(phone, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // This overload does not overwrite, so the new session's folder must not already hold
            // these files.
            File.Copy(file, target);
        }
        SignIn(s);
        OpenCourseware(s);
        // All four steps are sent together, so the clicks land while the first page's model is
        // still loading, and the page number returns to the first page.
        s.Do("drag " + Slides + "PageClone#3 -250 0", "click " + Page3D + "Right", "click " + Page3D + "Right", "click " + Page3D + "PageNo/PageNoItem");
        Assert.Equal("PageNoItem", SelectedPageNo(s.Show(Page3D)));
        s.WaitShow("F_心脏", "ModelRoot");
        // Gives a second load of the model time to appear before the tree is checked.
        s.Do("wait 0.5");
        Assert.DoesNotContain("heart#2", s.Show("ModelRoot")); // the page's model once: its number, clicked meanwhile, did not load it again
        s.Do("click " + Page3D + "Right");
        Assert.Equal("PageNoItem#2", SelectedPageNo(s.Show(Page3D)));
    }

    [Fact]
    public void TheTeachersMarksAndTheModelsPinsAreNumberedOnTheThreeDPage()
    {
        using var s = new Session();
        SignIn(s);
        DownloadHeart(s);
        OpenCourseware(s);
        string page = Open3D(s);
        // The model's own pins are numbered first, then the teacher's marks: DZ_X is 1 and the two
        // MARK_X are 2 and 3.
        Assert.Contains("DZ_X [button]\n      Ring\n      No \"1\"", page);
        Assert.Contains("MARK_X [button]\n      Ring\n      No \"2\"", page);
        Assert.Contains("MARK_X#2 [button]\n      Ring\n      No \"3\"", page);

        s.Do("click " + Page3D + "Marks/MARK_X#2");
        page = s.Show(Page3D);
        Assert.Contains("MarkBar\n    Name \"主动脉\"\n    Content \"人体最粗大的动脉\"", page);
        Assert.DoesNotContain("Zone", page); // the main bar makes way

        s.Do("click " + Page3D + "Marks/DZ_X");
        page = s.Show(Page3D);
        Assert.Contains("ObjBar\n    Name \"主动脉\"\n    Desc \"主动脉是体循环的动脉主干。\"", page);
        Assert.DoesNotContain("MarkBar", page);

        // the pin's label is lit while a ray to it reaches the pin; once the heart is in front, it fades and takes no clicks
        s.Do("tap ModelRoot/heart/主动脉_DZ", "wait 0.6", "tap ModelRoot/heart/F_心脏", "click " + Page3D + "Marks/DZ_X");
        // The bar still shows the heart from the last tap, so the click on the faded label had no
        // effect.
        Assert.Contains("ObjBar\n    Name \"心脏\"", s.Show(Page3D));
        Assert.Contains("nothing to click at " + Page3D + "Marks/DZ_X", s.Output);
    }

    [Fact]
    public void ASlideImageOpensTheGalleryAtIt()
    {
        using var s = new Session();
        SignIn(s);
        OpenCourseware(s);
        // The second image of slide 2 was clicked, so the gallery has to open at index 1.
        s.Do("click " + Slides + "PageClone#2/Viewport/Content/BG/Image2DClone#2");
        s.WaitShow("ImageClone\n          RawImage [image 8x8]", "Canvas/ImagePage"); // each image as it is downloaded
        s.WaitShow("ImageClone#2\n          RawImage [image 6x4]", "Canvas/ImagePage");
        // Index 1 puts the content at x = -750 * 1 = -750.
        s.WaitFor(BannerAt(1), "the second image");

        s.Do("drag Canvas/ImagePage/ImageBanner -300 0", "wait 1"); // past the last image
        Assert.True(s.On(BannerAt(1)));
        s.Do("drag Canvas/ImagePage/ImageBanner 300 0");
        s.WaitFor(BannerAt(0), "the first image");

        s.Do("click Canvas/ImagePage/Close");
        Assert.Contains("ImagePage (hidden)", s.Show());
        Assert.Contains("Title \"心脏的解剖\"", s.Show("Canvas/PPT2DPage"));
    }

    [Fact]
    public void ASlideVideoPlaysInThePlayerToItsEnd()
    {
        using var s = new Session();
        SignIn(s);
        OpenCourseware(s);
        s.Do("click " + Slides + "PageClone#4/Viewport/Content/BG/Video2DClone");
        // One second into the three-second video, with the player running.
        string player = s.WaitShow("Time \"00:00:01 / 00:00:03\"", "Canvas/PlayerPage");
        Assert.Contains("Stop [button]", player);
        Assert.DoesNotContain("Start", player);
        // The player is given the course's video file.
        Assert.EndsWith("/Course/heartbeat.mp4", s.On(() => GameObject.Find("Canvas/PlayerPage/Player").GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>().m_VideoPath));

        player = s.WaitShow("Start [button]", "Canvas/PlayerPage"); // at its end it stops and rewinds
        Assert.Contains("Time \"00:00:00 / 00:00:03\"", player);
        s.Do("click Canvas/PlayerPage/MainBar1/FullScreen");
        Assert.Contains("MainBar2", s.Show("Canvas/PlayerPage"));
        s.Do("click Canvas/PlayerPage/Close2");
        Assert.Contains("PlayerPage (hidden)", s.Show());
    }

    // The start's `draw` example instead of the program.
    static Session Draw()
    {
        HelloStart.Draw = true;
        // The flag is only read while the session is built. Resetting it in finally also covers a
        // constructor that throws, so other tests still get the program.
        try { return new Session(); }
        finally { HelloStart.Draw = false; }
    }

    [Fact]
    public void TheDrawingButtonsDrawTheirShapesFromADragInTheArea()
    {
        using var s = Draw();
        s.Do("click Canvas/DrawKit/Tools/Line", "drag Canvas/DrawKit/Area 200 100",
            "click Canvas/DrawKit/Tools/Rect", "drag Canvas/DrawKit/Area -200 -100",
            "click Canvas/DrawKit/Tools/DotBezierArrow", "drag Canvas/DrawKit/Area 0 -300");
        string screen = s.Show();
        // √(200² + 100²) = 223.6 long and 4 wide.
        Assert.Contains("GraphLine(Clone) [mesh 4 vertices, 223.6 x 4]", screen); // as long as the drag
        // The 200 x 100 drag grown by the 4-unit line width; 4 sides of 4 vertices each give 16.
        Assert.Contains("GraphRect(Clone) [mesh 16 vertices, 204 x 104]", screen); // its four sides
        Assert.Matches(@"GraphDotBezierArrow\(Clone\) \[mesh \d+ vertices", screen);
        Assert.Equal(0, s.On(() => GameObject.Find("Canvas/DrawKit/Area").GetComponent<DrawManager>().Vertices.Count)); // no preview left

        s.Do("click Canvas/DrawKit/Tools/Clear", "drag Canvas/DrawKit/Area 100 0"); // drawing ended
        // Still only the three shapes, because the drag after Clear drew nothing.
        Assert.Equal(3, Regex.Matches(s.Show(), @"\(Clone\) \[mesh").Count);
    }

    [Fact]
    public void ReleasingOutsideTheAreaLeavesOnlyAGreyPreview()
    {
        using var s = Draw();
        var area = s.On(() => GameObject.Find("Canvas/DrawKit/Area").GetComponent<DrawManager>());
        Color32 grey = area._DisableColor;
        s.Do("click Canvas/DrawKit/Tools/Line");
        Loop.FrameSeconds = 0.05f; // a slow drag, to watch it
        try
        {
            // Send starts the drag without waiting for it to end, so the preview can be watched
            // while it runs. The 900-unit drag ends outside the area.
            HelloStart.Send("drag Canvas/DrawKit/Area 0 900");
            s.WaitFor(() => area.Vertices.Count > 0 && area.Vertices.All(v => v.color.r == grey.r && v.color.g == grey.g), "the grey preview");
            s.Do();
        }
        finally { Loop.FrameSeconds = 0.01f; }
        Assert.DoesNotContain("GraphLine", s.Show());
        Assert.Equal(0, s.On(() => area.Vertices.Count));
    }

    [Fact]
    public void TheHandlesOfADrawnShapeReshapeItAndTheTopBarMovesTheButtons()
    {
        using var s = Draw();
        s.Do("click Canvas/DrawKit/Tools/Line", "drag Canvas/DrawKit/Area 200 100",
            "click Canvas/DrawKit/Tools/BezierArrow", "drag Canvas/DrawKit/Area -300 0", "click Canvas/DrawKit/Tools/Clear");
        // Moves the line's end from (200, 100) to (300, 0), so the line becomes 300 long and
        // level.
        s.Do("drag Canvas/GraphLine(Clone)/End 100 -100");
        Assert.Contains("GraphLine(Clone) [mesh 4 vertices, 300 x 4]", s.Show());
        var ends = s.On(() => GameObject.Find("Canvas/GraphLine(Clone)/End").transform.position - GameObject.Find("Canvas/GraphLine(Clone)/Start").transform.position);
        Assert.Equal(300, ends.x, 1); // the end handle stays at the new end
        Assert.Equal(0, ends.y, 1);

        string before = s.Show("Canvas/GraphBezierArrow(Clone)");
        s.Do("drag Canvas/GraphBezierArrow(Clone)/C1 0 100");
        Assert.NotEqual(before, s.Show("Canvas/GraphBezierArrow(Clone)"));

        s.Do("drag Canvas/DrawKit/Tools/Top 0 -100");
        Assert.Equal(400, s.On(() => GameObject.Find("Canvas/DrawKit/Tools").transform.localPosition.y), 1);

        // a dotted line's end dragged onto its start, and a dotted arrow's to its head's length: nothing is left to dot
        s.Do("click Canvas/DrawKit/Tools/DotLine", "drag Canvas/DrawKit/Area 200 0", "click Canvas/DrawKit/Tools/Clear", "drag Canvas/GraphDotLine(Clone)/End -200 0",
            "click Canvas/DrawKit/Tools/DotLineArrow", "drag Canvas/DrawKit/Area 200 0", "click Canvas/DrawKit/Tools/Clear", "drag Canvas/GraphDotLineArrow(Clone)/End -190 0");
        string screen = s.Show();
        Assert.Contains("GraphDotLine(Clone)\n", screen);
        // 200 out and 190 back leaves 10, which is just the arrow's head.
        Assert.Contains("GraphDotLineArrow(Clone) [mesh 4 vertices, 10 x 0]", screen); // its head
    }
}
