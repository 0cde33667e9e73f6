/*
 * Drives the app end to end through a Session, which each test opens in a using block, against a
 * HelloServer whose Store and data directory the tests seed and later inspect. Helpers at the top
 * add a known user, fill the login form, read the SMS code from the session output, place a UI
 * bundle update in the server's data directory and build a PNG for the gallery picker. Tests act
 * through text commands passed to Session.Do and assert on the rendered text tree from Show and
 * WaitShow, on client values read inside s.On, and on server records read under a lock on the
 * Store. Two tests start a second Session seeded with files copied from the first session's
 * persistent directory, so state saved by a login is reused.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Start-up, the app and UI updates, and the account: login, register, password, phone, authentication, profile and avatar.
public class AccountTests
{
    /// <summary>
    /// Path prefix of the login panel on the launch page; helpers and tests append a control name
    /// such as /Account or /OnLineLogin to build Do commands.
    /// </summary>
    const string Launch = "Canvas/LaunchPage/Login";

    /// <summary>
    /// Returns the rendered text of the message page, where toasts such as '已发送验证码！' appear, for
    /// tests to check with Contains.
    /// </summary>
    static string Toast(Session s) => s.Show("Canvas/MessagePage");

    // The code the SMS stand-in sent to tel last.
    static string Sms(Session s, string tel)
    {
        // Waits first so the regex below has at least one match; Last() would throw on an empty
        // sequence if the SMS line were not yet in the output.
        s.WaitFor(() => s.Output.Contains("SMS to " + tel), "the SMS");
        // Takes the last match because a number can be sent several codes in one session and only
        // the newest is wanted; group 1 holds the digits after the fixed message text.
        return Regex.Matches(s.Output, "SMS to " + tel + ": 您的验证码为(\\d+)").Last().Groups[1].Value;
    }

    static HelloServer.User User(Session s, string tel = "13900000002", string pwd = "123456")
    {
        // Id is a fixed value, and every test here calls this at most once per session; the
        // defaults are the account that Login is usually called with.
        var u = new HelloServer.User { Id = "9", Username = tel, Password = pwd, Nickname = "王五", School = "第一医学院", WorkerId = "2024009" };
        // The Store is locked for this add, as for every read and write of Store in this file.
        lock (s.Server.Store) s.Server.Store.Users.Add(u);
        // Returns the added object itself, so tests can later read Password or Username from it to
        // see what the server changed.
        return u;
    }

    static void Login(Session s, string tel, string pwd)
    {
        // Waits for the online login button, then for XWebsocket.Ins.State to be true, so the
        // click is only sent once the client reports a connection.
        s.WaitShow("OnLineLogin [button]", "Canvas/LaunchPage");
        s.WaitFor(() => XWebsocket.Ins.State, "the connection to the server");
        // Types the account and password and clicks online login; tests that expect a failure
        // later retype only Password, since Account stays filled.
        s.Do("type " + Launch + "/Account " + tel, "type " + Launch + "/Password " + pwd, "click " + Launch + "/OnLineLogin");
    }

    /// <summary>
    /// Maps a server path such as a user's HeadImgUrl, which starts with '/', to a file in the data
    /// directory; the slash is trimmed because Path.Combine returns a rooted second argument
    /// unchanged.
    /// </summary>
    static string ServerFile(Session s, string path) => Path.Combine(s.Server.DataDir, path.TrimStart('/'));

    // A bundle of the UI update on the server: the launch page with one more line, listed in UI.Version as name|md5|size.
    static void UIUpdate(Session s, string md5 = null)
    {
        // The bundle goes into the Student 1.0 Android UI folder, matching the
        // /AutoGen/UI/launchpage.ab path the version line lists.
        string dir = ServerFile(s, "Student/1.0/Android/AutoGen/UI");
        // Starts from the shipped launch page bundle in the repository and appends one text line
        // setting the Notice text, so the bytes get a new hash and size and the applied update is
        // visible on screen.
        byte[] bundle = File.ReadAllBytes(Path.Combine(HelloStart.RepoRoot, "Assets/StreamingAssets/AutoGen/UI/launchpage.ab")).Concat(Encoding.UTF8.GetBytes("LaunchPage/Login/Notice Text .Text.text = 新版界面\n")).ToArray();
        File.WriteAllBytes(Path.Combine(dir, "launchpage.ab"), bundle);
        // Writes one line of path, lowercase hex MD5 and byte length; passing md5 replaces only
        // the hash, leaving path and size as computed.
        File.WriteAllText(Path.Combine(dir, "UI.Version"), "/AutoGen/UI/launchpage.ab|" + (md5 ?? Convert.ToHexString(MD5.HashData(bundle)).ToLower()) + "|" + bundle.Length + "\n");
    }

    // A w x h PNG (red), as the phone's gallery holds it.
    static string Png(int w, int h)
    {
        var z = new MemoryStream();
        // leaveOpen true keeps z usable after the using block disposes the compressor and flushes
        // its output. Each row is filter byte 0 then w red RGB triples; a 24x16 image is 16 rows
        // of 1 + 72 bytes, 1168 bytes before compression.
        using (var d = new ZLibStream(z, CompressionLevel.Fastest, true))
            for (int y = 0; y < h; y++) { d.WriteByte(0); for (int x = 0; x < w; x++) d.Write(new byte[] { 255, 0, 0 }); }
        var png = new MemoryStream();
        // The fixed eight-byte signature that every PNG file begins with.
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        // Writes one chunk in PNG layout: 4-byte big-endian length of the data only, the 4-letter
        // type, the data, then a CRC over type and data.
        void Chunk(string type, byte[] data)
        {
            byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            // CRC-32 as PNG uses it: start at all ones, fold in each byte bit by bit with the
            // reflected polynomial 0xEDB88320, and invert at the end.
            uint c = ~0u;
            // -(int)(c & 1) is all ones when the low bit is set and zero otherwise, so the
            // polynomial is XORed in only when that bit is 1, without a branch.
            foreach (byte b in td) { c ^= b; for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & (uint)-(int)(c & 1)); }
            png.Write(BE((uint)data.Length)); png.Write(td); png.Write(BE(~c));
        }
        // Most significant byte first, as PNG requires; for example 24 becomes 0, 0, 0, 24.
        static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        // Width and height, then bit depth 8, colour type 2 (RGB), and zero for compression,
        // filter and interlace, matching the three bytes per pixel written above.
        Chunk("IHDR", BE((uint)w).Concat(BE((uint)h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk("IDAT", z.ToArray());
        // The empty IEND chunk closes the file; its CRC covers only the four type bytes.
        Chunk("IEND", new byte[0]);
        // The returned path is what the pick command receives.
        string file = Path.Combine(Session.TempDir(), "me.png");
        File.WriteAllBytes(file, png.ToArray());
        return file;
    }

    // ---------------------------------------------------------------- one test per feature

    [Fact]
    public void BootPreloadsEveryPageBehindTheLaunchScreen()
    {
        using var s = new Session();
        string[] pages = { "LaunchPage", "RegisterPage", "ForgetPage", "PrivacyAgreementPage", "UserAgreementPage", "IndexPage", "ResourcePage", "ClassPage",
            "SelfPage", "PPT3DPage", "MainPage", "CoursePage", "ChapterPage", "ExercisePage", "LeaveClassPage", "ClassesPage", "JoinClassPage", "MyClassPage",
            "TaskPage", "PPT2DPage", "ImagePage", "PlayerPage", "ModifyPwdPage", "ModifyTelPage", "HelpPage", "HelpDetailPage", "AuthPage", "MessagePage" };
        // Looks each page up by its full Canvas path with GameObject.Find; the array lists 28
        // names, matching the description passed to WaitFor.
        s.WaitFor(() => pages.All(p => GameObject.Find("Canvas/" + p) != null), "the 28 pages");
        string screen = s.Show();
        // Show with no path renders the whole tree; the exact indentation checks that Account is
        // an empty input two levels under LaunchPage.
        Assert.Contains("LaunchPage\n    Login\n      Account [input: ]", screen);
        Assert.Contains("ForgetPage (hidden)", screen);
        Assert.Contains("AuthPage (hidden)", screen);
        // A page that failed to open during boot would print '无法打开该页面' to the output and fail this
        // check.
        Assert.DoesNotContain("无法打开该页面", s.Output);
    }

    [Fact]
    public void ANewerAppOnTheServerOpensTheAppStoreAndQuits()
    {
        using var s = new Session();
        User(s);
        // Writes 1.1 as the app version on the server; the other server paths in this file sit
        // under Student/1.0.
        File.WriteAllText(ServerFile(s, "Student/Android.Version"), "1.1\n");
        Login(s, "13900000002", "123456");
        // SpinUntil returns false after 15 seconds, which Assert.True turns into a failure instead
        // of a hang.
        Assert.True(SpinWait.SpinUntil(() => s.Output.Contains("Application.Quit"), 15000));
        // Only the presence of the OpenURL line is checked, not its order relative to the quit.
        Assert.Contains("OpenURL: tmast://appdetails?pname=com.lanrador.AR", s.Output);
    }

    [Fact]
    public void AChangedUIBundleIsDownloadedCheckedAndAppliedByARestart()
    {
        // Carries the first session's persistent directory into the second session, which copies
        // files from it.
        string earlier;
        using (var s = new Session())
        {
            User(s);
            UIUpdate(s);
            Login(s, "13900000002", "123456");
            // The Notice text comes only from the line UIUpdate appended, so seeing it shows the
            // new bundle is in use after the restart.
            s.WaitShow("Notice \"新版界面\"", "Canvas/LaunchPage");
            Assert.Contains("从新启动", s.Output);
            // The local UI.Version must equal the server's file exactly; the login below then
            // finds nothing to update and does not restart.
            Assert.Equal(File.ReadAllText(ServerFile(s, "Student/1.0/Android/AutoGen/UI/UI.Version")), File.ReadAllText(Path.Combine(s.Persistent, "AutoGen/UI/UI.Version")));
            // the restarted program logs in without updating again
            s.Do("click " + Launch + "/OnLineLogin");
            s.WaitShow("IndexBtn", "Canvas/MainPage");
            // A single match means '从新启动' was printed once in the whole session, by the update,
            // and not again by the second login.
            Assert.Single(Regex.Matches(s.Output, "从新启动"));
            earlier = s.Persistent;
        }
        // the app stopped while copying: it starts again with the lock file, the checked downloads, and neither the bundle nor the version copied
        using (var s = new Session())
        {
            User(s);
            UIUpdate(s);
            // StartsWith on the combined path skips every file under the earlier AutoGen folder
            // and keeps the rest at the same relative paths.
            foreach (string f in Directory.GetFiles(earlier, "*", SearchOption.AllDirectories).Where(f => !f.StartsWith(Path.Combine(earlier, "AutoGen"))))
            {
                string to = Path.Combine(s.Persistent, Path.GetRelativePath(earlier, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to, true);
            }
            // Only the file's existence matters; it is written empty.
            File.WriteAllText(Path.Combine(s.Persistent, "app.lock"), "");
            Login(s, "13900000002", "123456");
            s.WaitShow("Notice \"新版界面\"", "Canvas/LaunchPage");
            Assert.True(File.Exists(Path.Combine(s.Persistent, "AutoGen/UI/launchpage.ab")));
            // After recovery the bundle is in place and the lock file has been removed.
            Assert.False(File.Exists(Path.Combine(s.Persistent, "app.lock")));
        }
    }

    [Fact]
    public void LoginFetchesTheResourceVersions()
    {
        using var s = new Session();
        s.SignIn();
        // Reads every resource version file the client config names from the server, drops blank
        // lines, and keeps the first |-separated field of each line as a key.
        string[] keys = HelloConfig.ResVersions.SelectMany(v => File.ReadAllLines(ServerFile(s, "Student/1.0/Android/AutoGen/Res" + v)))
            .Where(l => l != "").Select(l => l.Split('|')[0]).ToArray();
        Assert.NotEmpty(keys);
        // If one key appeared twice across the files, keys.Length would exceed what a dictionary
        // can hold and this wait would time out.
        s.WaitFor(() => HelloState.Ins.ResVersion.Count == keys.Length, "the resource versions");
        Assert.All(keys, k => Assert.True(s.On(() => HelloState.Ins.ResVersion.ContainsKey(k))));
        // The first listed version file is also saved under Temp/AutoGen in the persistent
        // directory.
        Assert.True(File.Exists(Path.Combine(s.Persistent, "Temp/AutoGen/Res" + HelloConfig.ResVersions[0])));
    }

    [Fact]
    public void TheUserAgreementOpensFromRegisterAndGoesBack()
    {
        using var s = new Session();
        s.WaitShow("Register [button]", "Canvas/LaunchPage");
        s.Do("click " + Launch + "/Register");
        s.WaitOpen("RegisterPage");
        // wait 0.4 gives the page transition time before the next step reads the screen.
        s.Do("click Canvas/RegisterPage/Protocol/UseProtocol", "wait 0.4");
        Assert.Equal("UserAgreementPage\n  Back [button]\n", s.Show("Canvas/UserAgreementPage"));
        // back twice: the second press reaches nothing, the register page stays
        s.Do("click Canvas/UserAgreementPage/Back", "wait 0.4", "click Canvas/UserAgreementPage/Back", "wait 0.4");
        Assert.Equal("UserAgreementPage (hidden)\n", s.Show("Canvas/UserAgreementPage"));
        Assert.Contains("Confirm [button]", s.Show("Canvas/RegisterPage"));
    }

    [Fact]
    public void ThePrivacyPolicyOpensFromRegisterAndSlidesAway()
    {
        using var s = new Session();
        s.WaitShow("Register [button]", "Canvas/LaunchPage");
        s.Do("click " + Launch + "/Register");
        s.WaitOpen("RegisterPage");
        s.Do("click Canvas/RegisterPage/Protocol/PrivacyProtocol", "wait 0.4");
        Assert.Equal("PrivacyAgreementPage\n  Back [button]\n", s.Show("Canvas/PrivacyAgreementPage"));
        s.Do("click Canvas/PrivacyAgreementPage/Back", "wait 0.4");
        // After Back the page is moved to x = -750, and that position is what the test checks.
        Assert.Equal(-750f, s.On(() => ((RectTransform)GameObject.Find("Canvas/PrivacyAgreementPage").transform).anchoredPosition.x));
        Assert.Contains("Confirm [button]", s.Show("Canvas/RegisterPage"));
    }

    [Fact]
    public void OnlineLoginEntersTheMainPageAndKeepsTheAccount()
    {
        using var s = new Session();
        User(s);
        // The first attempt uses a wrong password to get the server's error toast before the right
        // one is typed.
        Login(s, "13900000002", "654321");
        // WaitShow returns the rendered page, so the whole toast layout, TopError with '错误!' and
        // the content line, is checked in one Contains.
        Assert.Contains("TopError\n      Info \"错误!\"\n    Content \"密码错误\"", s.WaitShow("密码错误", "Canvas/MessagePage"));
        s.Do("type " + Launch + "/Password 123456", "click " + Launch + "/OnLineLogin");
        s.WaitShow("IndexBtn", "Canvas/MainPage");
        s.WaitShow("LaunchPage (hidden)");
        // UserState 1 is the online login value; the offline test expects -1.
        Assert.Equal(1, s.On(() => HelloState.Ins.UserState));
        Assert.Equal(s.Server.BaseUrl, s.On(() => HelloState.Ins.UserInfo.ip));
        // The account name and the full user message are stored locally, but no password key may
        // exist in ES3 storage.
        Assert.Equal("13900000002", s.On(() => ES3.Load<string>("account")));
        Assert.Contains("\"workerId\":\"2024009\"", s.On(() => ES3.Load<string>("MsgUserInfo")));
        Assert.False(s.On(() => ES3.KeyExists("password")));
    }

    [Fact]
    public void OfflineLoginUsesWhatTheLastLoginKept()
    {
        string earlier;
        using (var s1 = new Session())
        {
            // SignIn logs in a default account; its persistent files are then copied into a new
            // session so the second client starts with what the first stored.
            s1.SignIn();
            earlier = s1.Persistent;
        }
        using var s = new Session();
        foreach (string f in Directory.GetFiles(earlier, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(s.Persistent, Path.GetRelativePath(earlier, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to, true);
        }
        s.WaitShow("OffLineLogin [button]", "Canvas/LaunchPage");
        s.Do("click " + Launch + "/OffLineLogin");
        s.WaitShow("IndexBtn", "Canvas/MainPage");
        // UserState -1 marks the offline mode.
        Assert.Equal(-1, s.On(() => HelloState.Ins.UserState));
        s.WaitFor(() => HelloState.Ins.ResVersion.Count > 0, "the cached resource versions");
        s.Do("click Canvas/MainPage/BG/HomeBtn");
        // The profile shows the phone of the account signed in during the first session.
        s.WaitShow("Tel \"13800000001\"", "Canvas/SelfPage");
        s.Do("click Canvas/SelfPage/MenuZone/List/ModPwd");
        // Changing the password is refused offline with a toast, and the page stays hidden.
        s.WaitShow("当前离线状态", "Canvas/MessagePage");
        Assert.Contains("ModifyPwdPage (hidden)", s.Show());
    }

    [Fact]
    public async Task TheConnectionBeatsAndLogsInAgainAfterADrop()
    {
        HelloServer.Server again;
        using (var s = new Session())
        {
            var user = s.SignIn();
            // Counts OnMsg20000 lines so far, so the later wait can look for one more after the
            // reconnect.
            int logins = Regex.Matches(s.Output, "OnMsg20000").Count;
            // the server goes away and comes back on its port; the old connection drops when the old server has stopped
            var stopping = s.Server.StopAsync();
            again = await HelloServer.Server.StartAsync(s.Server.Port, s.Server.DataDir);
            // Silences the new server's log.
            again.Log = _ => { };
            // Adds the same user object to the new server so the client's login after reconnecting
            // finds the account.
            lock (again.Store) again.Store.Users.Add(user);
            // Waits up to 90 seconds each for a heartbeat line and then for a login count above
            // the saved one.
            s.WaitFor(() => s.Output.Contains("-----------------Heart"), "the heartbeat", 90);
            s.WaitFor(() => Regex.Matches(s.Output, "OnMsg20000").Count > logins, "the login after the reconnect", 90);
            await stopping;
            s.WaitShow("IndexBtn", "Canvas/MainPage");
            Assert.Equal(1, s.On(() => HelloState.Ins.UserState));
            Assert.DoesNotContain("错误", Toast(s));
        }
        // The second server outlives the session and is stopped after it.
        await again.StopAsync();
    }

    [Fact]
    public void RegisterWithTheCodeFromTheSms()
    {
        using var s = new Session();
        s.WaitShow("Register [button]", "Canvas/LaunchPage");
        s.WaitFor(() => XWebsocket.Ins.State, "the connection to the server");
        s.Do("click " + Launch + "/Register");
        s.WaitOpen("RegisterPage");
        s.Do("type Canvas/RegisterPage/Account 13912345678", "click Canvas/RegisterPage/Code/GetCode", "wait 0.3");
        // Right after the click the button text shows the countdown starting at 59.
        Assert.Contains("GetCode [button]\n    Text \"59\"", s.Show("Canvas/RegisterPage/Code"));
        string code = Sms(s, "13912345678");
        // Fills every field, ticks the agreement box and confirms, with the code parsed from the
        // SMS line.
        s.Do("type Canvas/RegisterPage/Password 654321", "type Canvas/RegisterPage/School 第二医学院", "type Canvas/RegisterPage/No 2024007",
            "type Canvas/RegisterPage/Name 赵六", "type Canvas/RegisterPage/Code " + code, "click Canvas/RegisterPage/Protocol/Check", "click Canvas/RegisterPage/Confirm");
        Assert.Contains("TopInfo\n      Info \"成功!\"", s.WaitShow("新用户注册成功", "Canvas/MessagePage"));
        Assert.Contains("RegisterPage (hidden)", s.Show());
        lock (s.Server.Store)
        {
            var u = s.Server.Store.FindUserByName("13912345678");
            // Tuple equality compares all four stored fields with what was typed in one assertion.
            Assert.Equal(("654321", "第二医学院", "2024007", "赵六"), (u.Password, u.School, u.WorkerId, u.Nickname));
        }
    }

    [Fact]
    public void ResetAForgottenPasswordWithTheCodeFromTheSms()
    {
        using var s = new Session();
        var u = User(s);
        s.WaitShow("Forget [button]", "Canvas/LaunchPage");
        s.WaitFor(() => XWebsocket.Ins.State, "the connection to the server");
        s.Do("click " + Launch + "/Forget");
        s.WaitOpen("ForgetPage");
        s.Do("type Canvas/ForgetPage/Tel 13900000002", "click Canvas/ForgetPage/Code/BtnGetCode", "wait 0.3");
        Assert.Contains("Time \"重新获取(59)\"", s.Show("Canvas/ForgetPage"));
        Assert.Contains("已发送验证码！", Toast(s));
        // The five-character password draws the '密码为6~16位字符！' warning; the retry below reuses the
        // same code and only changes the password.
        s.Do("type Canvas/ForgetPage/Pwd 12345", "type Canvas/ForgetPage/Code " + Sms(s, "13900000002"), "click Canvas/ForgetPage/OK");
        Assert.Contains("TopWarning\n      Info \"错误!\"", s.WaitShow("密码为6~16位字符！", "Canvas/MessagePage"));
        s.Do("type Canvas/ForgetPage/Pwd 777777", "click Canvas/ForgetPage/OK");
        s.WaitShow("修改密码成功！", "Canvas/MessagePage");
        Assert.Contains("ForgetPage (hidden)", s.Show());
        // u is the object added by User, so its Password shows what the server stored.
        lock (s.Server.Store) Assert.Equal("777777", u.Password);
        // The launch fields are filled directly, not through Login, which would wait for the login
        // button and connection again.
        s.Do("type " + Launch + "/Account 13900000002", "type " + Launch + "/Password 777777", "click " + Launch + "/OnLineLogin");
        s.WaitShow("IndexBtn", "Canvas/MainPage");
    }

    [Fact]
    public void ChangeThePasswordFromTheProfile()
    {
        using var s = new Session();
        var u = s.SignIn();
        s.Do("click Canvas/MainPage/BG/HomeBtn", "wait 0.3", "click Canvas/SelfPage/MenuZone/List/ModPwd", "wait 0.4",
            "type Canvas/ModifyPwdPage/OldPwd 123456", "type Canvas/ModifyPwdPage/NewPwd abcdef", "click Canvas/ModifyPwdPage/Submit");
        Assert.Contains("TopInfo\n      Info \"成功!\"", s.WaitShow("修改密码成功", "Canvas/MessagePage"));
        s.WaitFor(() => HelloStart.Show("Canvas").Contains("ModifyPwdPage (hidden)"), "the page to close");
        lock (s.Server.Store) Assert.Equal("abcdef", u.Password);
    }

    [Fact]
    public void ChangeThePhoneWithTheCodeFromTheSms()
    {
        using var s = new Session();
        var u = s.SignIn();
        s.Do("click Canvas/MainPage/BG/HomeBtn", "wait 0.3", "click Canvas/SelfPage/MenuZone/List/ModTel", "wait 0.4",
            "type Canvas/ModifyTelPage/NewTel 13700001111", "click Canvas/ModifyTelPage/GetCodeBtn");
        // Sms waits for the code sent to the new number, so these steps come only after the
        // GetCodeBtn click has produced it.
        s.Do("type Canvas/ModifyTelPage/OldPwd 123456", "type Canvas/ModifyTelPage/Code " + Sms(s, "13700001111"), "click Canvas/ModifyTelPage/Submit");
        s.WaitShow("修改手机成功", "Canvas/MessagePage");
        // The profile's Tel field updates to the new number without another login.
        s.WaitShow("Tel \"13700001111\"", "Canvas/SelfPage");
        s.WaitFor(() => HelloStart.Show("Canvas").Contains("ModifyTelPage (hidden)"), "the page to close");
        // The server keeps the phone as the username, so the username changes with it.
        lock (s.Server.Store) Assert.Equal("13700001111", u.Username);
    }

    [Fact]
    public void TheProfileShowsTheAccount()
    {
        using var s = new Session();
        // Professional is set on the returned user before sign-in so the Major row has a value.
        User(s).Professional = "临床医学";
        s.SignIn("13900000002");
        s.Do("click Canvas/MainPage/BG/HomeBtn", "wait 0.3");
        // Exact match of the whole profile subtree, including the order of rows and the three menu
        // buttons.
        Assert.Equal("SelfPage\n  Info\n    Avatar [button]\n      Header\n    InfoAuth\n      NameAndTel\n        Name \"王五\"\n        Tel \"13900000002\"\n"
            + "      School\n        Text \"第一医学院\"\n      Major\n        Text \"临床医学\"\n      No\n        Text \"2024009\"\n"
            + "  MenuZone\n    List\n      ModPwd [button]\n      ModTel [button]\n      Help [button]\n", s.Show("Canvas/SelfPage"));
        // The home tab button shows its On child while the profile is open.
        Assert.Contains("HomeBtn [button]\n      On", s.Show("Canvas/MainPage"));
    }

    [Fact]
    public void ChangeTheAvatarWithAPictureFromTheGallery()
    {
        using var s = new Session();
        var u = s.SignIn();
        // pick hands the generated 24x16 PNG path to the gallery picker.
        s.Do("click Canvas/MainPage/BG/HomeBtn", "wait 0.3", "click Canvas/SelfPage/Info/Avatar", "pick " + Png(24, 16));
        // The avatar image reports the picture's own size.
        s.WaitShow("Header [image 24x16]", "Canvas/SelfPage");
        string url;
        lock (s.Server.Store) url = u.HeadImgUrl;
        // The stored path is /UserInfo/Avatar/ plus a 36-character name of hex digits and dashes
        // and .png; ServerFile then maps it to the saved file.
        Assert.Matches("^/UserInfo/Avatar/[0-9a-f-]{36}\\.png$", url);
        Assert.True(File.Exists(ServerFile(s, url)));
        // The local MsgUserInfo copy carries the new URL too.
        Assert.Contains(url, s.On(() => ES3.Load<string>("MsgUserInfo")));
    }

    // ---------------------------------------------------------------- the checks and error paths the features rest on

    [Fact]
    public void AnUnreachableVersionFileOrACorruptBundleStopsTheUpdate()
    {
        using (var s = new Session())
        {
            User(s);
            // With the version file gone the update check fails and the toast names the campus
            // network.
            File.Delete(ServerFile(s, "Student/Android.Version"));
            Login(s, "13900000002", "123456");
            Assert.Contains("Info \"更新失败！\"\n    Content \"请检查当前是否连接校园网。\"", s.WaitShow("更新失败！", "Canvas/MessagePage"));
        }
        using (var s = new Session())
        {
            User(s);
            // The version line carries this md5 instead of the bundle's computed hash.
            UIUpdate(s, md5: "00000000000000000000000000000000");
            Login(s, "13900000002", "123456");
            s.WaitShow("更新失败，请重新启动", "Canvas/MessagePage");
            // The check step reports '效验完成', yet the bundle is not kept and no restart is printed.
            Assert.Contains("Desc \"效验完成\"", s.Show("Canvas/LaunchPage"));
            Assert.False(File.Exists(Path.Combine(s.Persistent, "AutoGen/UI/launchpage.ab")));
            Assert.DoesNotContain("从新启动", s.Output);
        }
    }

    [Fact]
    public void RegisterChecksThePhoneTheCodeAndTheAgreement()
    {
        using var s = new Session();
        s.WaitShow("Register [button]", "Canvas/LaunchPage");
        s.Do("click " + Launch + "/Register");
        s.WaitOpen("RegisterPage");
        // A ten-digit number makes GetCode fail with '手机号码错误'.
        s.Do("type Canvas/RegisterPage/Account 1391234567", "click Canvas/RegisterPage/Code/GetCode");
        s.WaitShow("手机号码错误", "Canvas/MessagePage");
        s.Do("type Canvas/RegisterPage/Account 13912345678", "click Canvas/RegisterPage/Code/GetCode");
        string code = Sms(s, "13912345678");
        // A valid code with a different phone number gets '请先获取验证码'.
        s.Do("type Canvas/RegisterPage/Account 13912345679", "type Canvas/RegisterPage/Password 654321", "type Canvas/RegisterPage/Code " + code, "click Canvas/RegisterPage/Confirm");
        s.WaitShow("请先获取验证码", "Canvas/MessagePage");
        // Prefixing 1 gives a code that is not the one sent.
        s.Do("type Canvas/RegisterPage/Account 13912345678", "type Canvas/RegisterPage/Code 1" + code, "click Canvas/RegisterPage/Confirm");
        s.WaitShow("验证码错误", "Canvas/MessagePage");
        s.Do("type Canvas/RegisterPage/Code " + code, "click Canvas/RegisterPage/Confirm");
        // The right code still fails while the agreement box is unticked, since Check is never
        // clicked here.
        s.WaitShow("阅读并同意协议", "Canvas/MessagePage");
        // None of these attempts creates the user.
        lock (s.Server.Store) Assert.Null(s.Server.Store.FindUserByName("13912345678"));
    }

    [Fact]
    public void TheServerRefusesAWrongOldPasswordAndTheSamePhone()
    {
        using var s = new Session();
        var u = s.SignIn();
        s.Do("click Canvas/MainPage/BG/HomeBtn", "wait 0.3", "click Canvas/SelfPage/MenuZone/List/ModPwd", "wait 0.4",
            "type Canvas/ModifyPwdPage/OldPwd 111111", "type Canvas/ModifyPwdPage/NewPwd abcdef", "click Canvas/ModifyPwdPage/Submit");
        s.WaitShow("原密码错误", "Canvas/MessagePage");
        // After the refusal the page stays open with its Submit button.
        Assert.Contains("Submit [button]", s.Show("Canvas/ModifyPwdPage"));
        // Goes back and asks for a code to the account's current phone.
        s.Do("click Canvas/ModifyPwdPage/Back", "wait 0.4", "click Canvas/SelfPage/MenuZone/List/ModTel", "wait 0.4",
            "type Canvas/ModifyTelPage/NewTel 13800000001", "click Canvas/ModifyTelPage/GetCodeBtn");
        s.Do("type Canvas/ModifyTelPage/OldPwd 123456", "type Canvas/ModifyTelPage/Code " + Sms(s, "13800000001"), "click Canvas/ModifyTelPage/Submit");
        s.WaitShow("新手机号不能与旧手机号相同", "Canvas/MessagePage");
        // Both password and phone are unchanged on the server.
        lock (s.Server.Store) Assert.Equal(("123456", "13800000001"), (u.Password, u.Username));
    }
}
