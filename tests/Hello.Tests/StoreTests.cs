/*
 * Drives the program as a user would, typing and clicking through Session's text commands and
 * reading the screen dump, to check the tab bar and its gates, help pages, toast timing, the book
 * store and its search, payment callbacks and the bookshelf. Each test builds its own Session, so
 * it gets a fresh copy of the server data and a fresh persistent folder. Server state such as
 * orders is changed directly, under a lock on Server.Store, before the screen asks for it. Checks
 * that touch Unity objects go through s.On or WaitFor so they run on the program's main thread.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tab bar and its gates, help, toasts, the book store, the payment result and the bookshelf.
public class StoreTests
{
    /// <summary>
    /// Path of the store's scrolling list; the tests address its rows by the clone name Book2Clone
    /// under it.
    /// </summary>
    const string Store = "Canvas/ResourcePage/BookList/Viewport/Content";

    // The account owns the book: an order the server made for it, which the server then sees paid.
    static void Bought(Session s, HelloServer.User user, string bookId)
    {
        // The id is built from the user and the book, so user 1 and book 101 give HO-1-101.
        string id = "HO-" + user.Id + "-" + bookId;
        // Added under the same lock on Server.Store that Session.SignIn takes when it adds the
        // account.
        lock (s.Server.Store) s.Server.Store.Orders.Add(new HelloServer.Order { OrderId = id, UserId = user.Id, BookId = bookId, CreateTime = "2024-03-01 10:00:00" });
        // MarkOrderPaid must find the order just added and return true, or the test stops here
        // before any screen step.
        Assert.True(s.Server.MarkOrderPaid(id));
    }

    // The widths of the pictures the Images under path show (0: none); on the main thread.
    static int[] Pictures(string path)
    {
        // Only active Images are counted, because GetComponentsInChildren is called without
        // includeInactive, and they come in hierarchy order; GameObject.Find returns null for a
        // path that is missing or inactive, so call this only once the page shows.
        return GameObject.Find(path).GetComponentsInChildren<Image>().Select(i => i.sprite == null ? 0 : i.sprite.texture.width).ToArray();
    }

    // What the screen shows under path, one " / " between lines, without the indentation.
    static string Lines(Session s, string path) => string.Join(" / ", s.Show(path).Split('\n').Select(l => l.Trim()));

    /// <summary>
    /// The toast is read from the flattened MessagePage dump, so one assert can match its heading
    /// and its text together.
    /// </summary>
    static string Toast(Session s) => Lines(s, "Canvas/MessagePage");


    [Fact]
    public void TheTabBarOpensEachPage()
    {
        using var s = new Session();
        // SignIn gives the default account a non-empty school, so none of the gates below should
        // stop it.
        s.SignIn();
        s.Do("click Canvas/MainPage/BG/ResBtn");
        s.WaitShow("组织学与胚胎学", "Canvas/ResourcePage");
        // After a tab click, its On child follows the button in the flattened main page; this is
        // how the selected tab is checked.
        Assert.Contains("ResBtn [button] / On", Lines(s, "Canvas/MainPage"));
        s.Do("click Canvas/MainPage/BG/HomeBtn");
        // The self page shows the signed-in phone number once it has opened.
        s.WaitShow("13800000001", "Canvas/SelfPage");
        Assert.Contains("ResourcePage (hidden)", s.Show());
        // The class tab has nothing to wait for on screen, so a short wait is typed as input
        // before the checks.
        s.Do("click Canvas/MainPage/BG/ClassBtn", "wait 0.3");
        Assert.Contains("ClassBtn [button] / On", Lines(s, "Canvas/MainPage"));
        Assert.Contains("SelfPage (hidden)", s.Show());
        // An account with a school must not get the gate's message at the class tab.
        Assert.DoesNotContain("离线或已到期", Toast(s));
        s.Do("click Canvas/MainPage/BG/IndexBtn", "wait 0.3");
        Assert.Contains("IndexBtn [button] / On", Lines(s, "Canvas/MainPage"));
        Assert.DoesNotContain("IndexPage (hidden)", s.Show());
    }

    [Fact]
    public void OfflineOrUnverifiedUsersAreStoppedAtTheStoreAndClassTabs()
    {
        using (var s = new Session())
        {
            // Nothing is typed here; the offline button logs in without the server account.
            s.WaitShow("OffLineLogin [button]", "Canvas/LaunchPage");
            s.Do("click Canvas/LaunchPage/Login/OffLineLogin");
            s.WaitShow("IndexBtn", "Canvas/MainPage");
            s.Do("click Canvas/MainPage/BG/ResBtn");
            // Offline, the store tab only raises a toast, and its page stays hidden.
            s.WaitShow("离线状态", "Canvas/MessagePage");
            Assert.Contains("ResourcePage (hidden)", s.Show());
            s.Do("click Canvas/MainPage/BG/ClassBtn");
            s.WaitShow("离线或已到期", "Canvas/MessagePage");
            // The index tab stays selected after both refused clicks.
            Assert.Contains("IndexBtn [button] / On", Lines(s, "Canvas/MainPage"));
        }
        // A second fresh Session: an online account with an empty school is stopped at the class
        // tab but may still open the store.
        using (var s = new Session())
        {
            s.SignIn(school: "");
            s.Do("click Canvas/MainPage/BG/ClassBtn");
            s.WaitShow("离线或已到期", "Canvas/MessagePage");
            s.Do("click Canvas/MainPage/BG/ResBtn");
            s.WaitShow("系统解剖学", "Canvas/ResourcePage");
        }
    }

    [Fact]
    public void EachHelpTopicShowsItsTitleAndPicturesFromTheServer()
    {
        using var s = new Session();
        s.SignIn();
        s.Do("click Canvas/MainPage/BG/HomeBtn", "wait 0.5", "click Canvas/SelfPage/MenuZone/List/Help");
        s.WaitShow("ModTel [button]", "Canvas/HelpPage");
        const string pictures = "Canvas/HelpDetailPage/BookList/Viewport/Content";
        // Each help button is paired with the title its detail page must show.
        var topics = new[] { ("SetUpBtn", "下载安装"), ("RegistLoginBtn", "注册登录"), ("GetStartBtn", "快速上手"), ("BuyBtn", "购买教材"),
            ("AuthorBtn", "学校认证"), ("JoinClassBtn", "加入班级"), ("TaskBtn", "班级任务"), ("ModPwd", "修改密码"), ("ModTel", "修改手机号") };
        foreach (var (button, title) in topics)
        {
            s.Do("click Canvas/HelpPage/ScrollView/Viewport/Content/" + button);
            s.WaitShow("Title \"" + title + "\"", "Canvas/HelpDetailPage");
            // Polls until every Image has a sprite, since the pictures arrive from the server
            // after the title is shown.
            s.WaitFor(() => Pictures(pictures).All(w => w > 0), "the pictures of " + title);
            // SetUpBtn is expected to show two pictures, 8 and 16 wide; every other topic shows
            // one, 8 wide.
            Assert.Equal(button == "SetUpBtn" ? new[] { 8, 16 } : new[] { 8 }, s.On(() => Pictures(pictures)));
            s.Do("click Canvas/HelpDetailPage/Back", "wait 0.4");
        }
        // Downloaded help pictures are kept under the persistent folder's Help directory.
        Assert.True(File.Exists(Path.Combine(s.Persistent, "Help/SetUp1.png")));
    }

    [Fact]
    public void OfflineHelpShowsTheCachedPicturesOnly()
    {
        using var s = new Session();
        // an earlier online visit left the change-password picture in the cache
        Directory.CreateDirectory(Path.Combine(s.Persistent, "Help"));
        File.Copy(Path.Combine(HelloServer.Server.DefaultDataDir, "Help/ModPwd0.png"), Path.Combine(s.Persistent, "Help/ModPwd0.png"));
        s.WaitShow("OffLineLogin [button]", "Canvas/LaunchPage");
        s.Do("click Canvas/LaunchPage/Login/OffLineLogin");
        s.WaitShow("IndexBtn", "Canvas/MainPage");
        s.Do("click Canvas/MainPage/BG/HomeBtn", "wait 0.5", "click Canvas/SelfPage/MenuZone/List/Help");
        s.WaitShow("ModTel [button]", "Canvas/HelpPage");
        s.Do("click Canvas/HelpPage/ScrollView/Viewport/Content/ModPwd");
        s.WaitShow("修改密码", "Canvas/HelpDetailPage");
        s.WaitFor(() => Pictures("Canvas/HelpDetailPage/BookList/Viewport/Content").SequenceEqual(new[] { 8 }), "the cached picture");
        s.Do("click Canvas/HelpDetailPage/Back", "wait 0.5", "click Canvas/HelpPage/ScrollView/Viewport/Content/ModTel");
        s.WaitShow("修改手机号", "Canvas/HelpDetailPage");
        s.Do("wait 0.5");
        // The change-phone topic has no cached file and is opened offline, so its one Image stays
        // without a sprite and counts as 0.
        Assert.Equal(new[] { 0 }, s.On(() => Pictures("Canvas/HelpDetailPage/BookList/Viewport/Content")));
    }

    [Fact]
    public void QuickErrorsStayUpUntilTheLastHasHadItsTwoSeconds()
    {
        using var s = new Session();
        s.WaitShow("OnLineLogin [button]", "Canvas/LaunchPage");
        s.WaitFor(() => XWebsocket.Ins.State, "the connection to the server");
        // This account number is not on the server, so each login click brings an error.
        s.Do("type Canvas/LaunchPage/Login/Account 13800000009", "type Canvas/LaunchPage/Login/Password 000000");
        // The clock starts before the first of the three clicks.
        var clock = Stopwatch.StartNew();
        // Three clicks 0.6 s apart, so the last error comes about 1.2 s after the first.
        s.Do("click Canvas/LaunchPage/Login/OnLineLogin", "wait 0.6", "click Canvas/LaunchPage/Login/OnLineLogin", "wait 0.6", "click Canvas/LaunchPage/Login/OnLineLogin");
        s.WaitShow("该账号不存在，请先注册", "Canvas/MessagePage");
        Assert.Contains("TopError / Info \"错误!\"", Toast(s));
        while (clock.Elapsed.TotalSeconds < 2.4) s.Do("wait 0.1");
        Assert.Contains("该账号不存在，请先注册", Toast(s));
        s.WaitFor(() => !GameObject.Find("Canvas/MessagePage/Message"), "the toast to go");
        // The lower bound of 3.1 s is later than two seconds after the first error, which shows
        // the timer counts from the last error.
        Assert.InRange(clock.Elapsed.TotalSeconds, 3.1, 5);
    }

    [Fact]
    public void TheStoreListsAndSearchesBooksWithTheirPurchaseBadges()
    {
        using var s = new Session();
        // Book 101 is owned before the store opens, so its row shows HasPay and UseBtn.
        Bought(s, s.SignIn(), "101");
        s.Do("click Canvas/MainPage/BG/ResBtn");
        s.WaitShow("组织学与胚胎学", Store);
        // Splitting on the cover marker gives one more piece than there are covers, so a length of
        // 4 means three 8x8 covers have loaded.
        s.WaitFor(() => HelloStart.Show(Store).Split("[image 8x8]").Length == 4, "the covers");
        string list = Lines(s, Store);
        Assert.Contains("BookName \"系统解剖学\" / Version \"第9版\" / Publish \"人民卫生出版社\" / Author \"丁文龙\" / HasPay / UseBtn [button]", list);
        Assert.Contains("Author \"王庭槐\" / NoPay / Book2Clone#3", list);
        s.Do("type Canvas/ResourcePage/Search 生理", "click Canvas/ResourcePage/Search/Btn");
        s.WaitFor(() => !HelloStart.Show(Store).Contains("系统解剖学"), "the search");
        Assert.Contains("生理学", s.Show(Store));
        s.Do("type Canvas/ResourcePage/Search zzzz", "click Canvas/ResourcePage/Search/Btn");
        // A search with no match leaves no row clone in the list.
        s.WaitFor(() => !HelloStart.Show(Store).Contains("Book2Clone"), "an empty list");
        // An empty search term brings back the full list.
        s.Do("type Canvas/ResourcePage/Search ", "click Canvas/ResourcePage/Search/Btn");
        s.WaitShow("Book2Clone#3", Store);
        // Use on an owned book opens its chapters and hides the store.
        s.Do("click " + Store + "/Book2Clone/UseBtn");
        s.WaitShow("BookName \"系统解剖学\"", "Canvas/ChapterPage");
        Assert.Contains("ResourcePage (hidden)", s.Show());
        // closing the chapters brings back the store they were opened from
        s.Do("wait 1", "click Canvas/ChapterPage/Close");
        s.WaitShow("ChapterPage (off screen)");
        s.WaitFor(() => !HelloStart.Show("Canvas").Contains("ResourcePage (hidden)"), "the store");
    }

    [Fact]
    public void APaymentTheSdkReportsShowsTheBookWithUse()
    {
        using var s = new Session();
        Bought(s, s.SignIn(), "101");
        s.Do("click Canvas/MainPage/BG/ResBtn");
        s.WaitShow("UseBtn", Store);
        s.Do("click " + Store + "/Book2Clone/UseBtn");
        s.WaitShow("系统解剖学", "Canvas/ChapterPage");
        // The HelloNative object's PayResult handler is called by hand on the main thread with the
        // code 9000.
        s.On(() => { GameObject.Find("HelloNative").SendMessage("PayResult", "9000"); return 0; });
        string page = s.WaitShow("UseBtn [button]", "Canvas/ResourceDetailPage");
        Assert.Contains("Left \"人民卫生出版社\" / Right \"丁文龙\"", Lines(s, "Canvas/ResourceDetailPage"));
        // The detail page's book name keeps its leading spaces.
        Assert.Contains("BookName \"        系统解剖学\"", page);
        Assert.DoesNotContain("BuyBtn", page);
        Assert.Contains("订单支付成功", Toast(s));
        // the five pictures of the banner and the detail picture, from the server
        s.WaitFor(() => Pictures("Canvas/ResourceDetailPage/Content/Viewport/Content").Count(w => w > 0) == 6, "the pictures");
        // Book pictures are cached under the persistent folder's Book directory.
        Assert.True(File.Exists(Path.Combine(s.Persistent, "Book/anatomy5.jpg")));
        s.Do("click Canvas/ResourceDetailPage/Top/Back");
        s.WaitShow("Book2Clone#3", Store);
        // After Back to the store, the current book id is expected to be empty.
        Assert.Equal("", s.On(() => HelloState.Ins.CurBookID));
    }

    [Fact]
    public void APaymentThatIsPendingOrCancelledOnlyTellsTheUser()
    {
        using var s = new Session();
        s.SignIn();
        s.Do("click Canvas/MainPage/BG/ResBtn");
        s.WaitShow("NoPay", Store);
        // The code 6004 to PayResult and -2 to WXPayResult each only raise a toast; neither
        // changes the list nor the server.
        s.On(() => { GameObject.Find("HelloNative").SendMessage("PayResult", "6004"); return 0; });
        s.WaitShow("订单正在处理中", "Canvas/MessagePage");
        Assert.Contains("TopWarning / Info \"成功!\" / Content \"订单正在处理中\"", Toast(s));
        s.On(() => { GameObject.Find("HelloNative").SendMessage("WXPayResult", "-2"); return 0; });
        s.WaitShow("订单支付失败", "Canvas/MessagePage");
        Assert.Contains("TopError / Info \"失败!\" / Content \"订单支付失败\"", Toast(s));
        Assert.DoesNotContain("UseBtn", s.Show(Store));
        Assert.Contains("NoPay", s.Show(Store));
        // The user's Books on the server stay empty after both results.
        lock (s.Server.Store) Assert.Empty(s.Server.Store.FindUserByName("13800000001").Books);
    }

    [Fact]
    public void TheBookshelfBehindTheChaptersListsTheBoughtBooks()
    {
        using var s = new Session();
        var user = s.SignIn();
        Bought(s, user, "101");
        // Two books are owned, so the shelf lists both and leaves out the one that was never
        // bought.
        Bought(s, user, "102");
        s.Do("click Canvas/MainPage/BG/ResBtn");
        s.WaitShow("UseBtn", Store);
        s.Do("click " + Store + "/Book2Clone/UseBtn");
        s.WaitShow("系统解剖学", "Canvas/ChapterPage");
        // Back from the chapters, unlike Close, opens the shelf on the course page.
        s.Do("wait 1", "click Canvas/ChapterPage/Back");
        s.WaitShow("生理学", "Canvas/CoursePage");
        string shelf = Lines(s, "Canvas/CoursePage");
        Assert.Contains("BookName \"系统解剖学\" / Version \"第9版\" / Publish \"人民卫生出版社\" / Author \"丁文龙\"", shelf);
        Assert.DoesNotContain("组织学与胚胎学", shelf);
        // Clicks wait until the shelf's CanvasGroup is interactable, since clicks made during its
        // transitions may not take.
        s.WaitOpen("CoursePage");
        // entering a book makes it the one in use and opens its chapters
        s.Do("click Canvas/CoursePage/BookList/Viewport/Content/BookClone#2/EnterBtn");
        s.WaitShow("第一章 血液循环", "Canvas/ChapterPage");
        // The row addressed as BookClone#2 enters book 102.
        Assert.Equal("102", s.On(() => HelloState.Ins.CurBookID));
        // the shelf slid away; closing the chapters brings it back, and closing it the store
        s.WaitShow("CoursePage (off screen)");
        s.WaitOpen("ChapterPage");
        // back to the shelf: the list comes again and replaces the old rows
        s.Do("click Canvas/ChapterPage/Back");
        s.WaitOpen("CoursePage");
        s.Do("wait 1");
        // After the list is rebuilt, no BookClone object is left at the scene root.
        Assert.DoesNotContain(s.On(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()), g => g.name == "BookClone");
        s.Do("click Canvas/CoursePage/BookList/Viewport/Content/BookClone#2/EnterBtn");
        s.WaitOpen("ChapterPage");
        s.Do("click Canvas/ChapterPage/Close");
        s.WaitOpen("CoursePage");
        // Close on the shelf slides it away and shows the store again.
        s.Do("click Canvas/CoursePage/Close");
        s.WaitShow("CoursePage (off screen)");
        s.WaitFor(() => !HelloStart.Show("Canvas").Contains("ResourcePage (hidden)"), "the store");
    }
}
