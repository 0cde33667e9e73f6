using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the program as a user runs it: the server replacement on a free port with a fresh copy of its data,
// the start on its own main thread with a fresh persistent folder, input as the start takes it, and what the screen shows.
public sealed class Session : IDisposable
{
    public readonly HelloServer.Server Server;
    public readonly string Persistent;
    readonly Thread _Loop;
    readonly StringWriter _Output = new StringWriter();
    readonly TextWriter _Log;
    /// <summary>
    /// Captured before the SetOut below, so Dispose can put back the console that was there before
    /// the session.
    /// </summary>
    readonly TextWriter _Stdout = Console.Out;
    /// <summary>
    /// Written by Dispose on the test's thread and read by the loop's thread at each check.
    /// </summary>
    volatile bool _Stop;

    public Session()
    {
        string data = TempDir();
        // The server gets its own copy of the data, so what one test adds or changes never reaches
        // the next session.
        CopyDir(HelloServer.Server.DefaultDataDir, data);
        // Port 0 asks for a free port; Server.Port gives the one taken.
        Server = HelloServer.Server.StartAsync(0, data).Result;
        Server.Log = _ => { };
        // Set for the whole process, like Console.Out below, and before the main thread starts;
        // two sessions at once would overwrite each other, so tests run one at a time.
        Environment.SetEnvironmentVariable("HELLO_SERVER", "127.0.0.1:" + Server.Port);
        // Synchronized locks the wrapper itself, so Output's lock on _Log keeps the program's
        // writes out while it reads.
        _Log = TextWriter.Synchronized(_Output);
        Console.SetOut(_Log);
        Persistent = TempDir();
        var started = new ManualResetEventSlim();
        _Loop = new Thread(() =>
        {
            HelloStart.Begin(Persistent);
            started.Set();
            HelloStart.RunLoop(() => _Stop);
            Loop.Shutdown();
        });
        _Loop.Start();
        // The constructor returns only once Begin has run on the main thread.
        started.Wait();
    }

    // What the program wrote to standard output (its log, and the SMS stand-in's messages).
    public string Output
    {
        get { lock (_Log) return _Output.ToString(); }
    }

    public static string TempDir()
    {
        // "N" gives 32 hex digits without dashes, so each call makes a new directory.
        string dir = Path.Combine(Path.GetTempPath(), "hello-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    static void CopyDir(string from, string to)
    {
        // Only files are copied, so a directory with no files in it is not made in the copy.
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    // Runs f on the program's main thread between frames.
    public T On<T>(Func<T> f)
    {
        var result = new TaskCompletionSource<T>();
        Loop.Post(() =>
        {
            // An exception from f goes back to the caller, and Result rethrows it inside an
            // AggregateException.
            try { result.SetResult(f()); }
            catch (Exception e) { result.SetException(e); }
        });
        // After the timeout, f may still run later on the main thread.
        if (!result.Task.Wait(TimeSpan.FromSeconds(20))) throw new TimeoutException("the main thread did not answer");
        return result.Task.Result;
    }

    // Types the lines as the start's input and waits until they have run.
    public void Do(params string[] lines)
    {
        foreach (string line in lines) HelloStart.Send(line);
        WaitFor(() => HelloStart.Idle, "input to run");
    }

    public string Show(string path = "Canvas")
    {
        return On(() => HelloStart.Show(path));
    }

    public void WaitFor(Func<bool> condition, string what, double seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end)
        {
            // Each check runs on the main thread, about 20 ms apart.
            if (On(condition)) return;
            Thread.Sleep(20);
        }
        string[] log = Output.Split('\n');
        // Only the last 40 log lines are kept. With 100 lines the join starts at 60 and takes 40;
        // with 10 lines it takes all of them from 0.
        throw new TimeoutException("waited for " + what + "; the screen shows:\n" + Show() + "\nthe log ends:\n" + string.Join("\n", log, Math.Max(0, log.Length - 40), Math.Min(40, log.Length)));
    }

    // Waits until the screen under path shows text, and returns what it shows.
    public string WaitShow(string text, string path = "Canvas", double seconds = 15)
    {
        // The condition already runs on the main thread, so it calls HelloStart.Show directly
        // instead of Show.
        WaitFor(() => HelloStart.Show(path).Contains(text), "\"" + text + "\" under " + path, seconds);
        return Show(path);
    }

    // Waits until the page under Canvas takes input (its transitions have opened it).
    public void WaitOpen(string page)
    {
        // A page not found yet gives null, which is not true, so the wait goes on.
        WaitFor(() => GameObject.Find("Canvas/" + page)?.GetComponent<CanvasGroup>().interactable == true, page + " to open");
    }

    // An account that the server already has (made as 20004 makes it), logged in through the launch screen up to the main page.
    public HelloServer.User SignIn(string tel = "13800000001", string pwd = "123456", string school = "第一医学院")
    {
        HelloServer.User user;
        // The lock keeps the lookup and the add together, so Id stays Count + 1: with 3 users the
        // new one is "4".
        lock (Server.Store)
        {
            user = Server.Store.FindUserByName(tel);
            if (user == null)
            {
                // tel needs at least 7 characters. For 13800000001 the nickname is 学生0001 and the
                // WorkerId is 20240001.
                user = new HelloServer.User { Id = (Server.Store.Users.Count + 1).ToString(), Username = tel, Password = pwd, School = school, Nickname = "学生" + tel.Substring(7), WorkerId = "2024" + tel.Substring(7) };
                Server.Store.Users.Add(user);
            }
        }
        WaitShow("OnLineLogin [button]", "Canvas/LaunchPage");
        // The login is only typed once the connection is up.
        WaitFor(() => XWebsocket.Ins.State, "the connection to the server");
        Do("type Canvas/LaunchPage/Login/Account " + tel, "type Canvas/LaunchPage/Login/Password " + pwd, "click Canvas/LaunchPage/Login/OnLineLogin");
        WaitFor(() => HelloStart.Show("Canvas/MainPage").Contains("IndexBtn"), "the main page");
        return user;
    }

    public void Dispose()
    {
        // The loop is stopped and joined before the console is put back and the server is stopped.
        _Stop = true;
        _Loop.Join(TimeSpan.FromSeconds(20));
        Console.SetOut(_Stdout);
        Server.StopAsync().Wait();
    }
}
