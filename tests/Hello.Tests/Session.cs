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
    readonly StringBuilder _Output = new StringBuilder();
    readonly TextWriter _Stdout = Console.Out;
    volatile bool _Stop;

    public Session()
    {
        string data = TempDir();
        CopyDir(HelloServer.Server.DefaultDataDir, data);
        Server = HelloServer.Server.StartAsync(0, data).Result;
        Server.Log = _ => { };
        Environment.SetEnvironmentVariable("HELLO_SERVER", "127.0.0.1:" + Server.Port);
        Console.SetOut(TextWriter.Synchronized(new StringWriter(_Output)));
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
        started.Wait();
    }

    // What the program wrote to standard output (its log, and the SMS stand-in's messages).
    public string Output
    {
        get { lock (_Output) return _Output.ToString(); }
    }

    public static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "hello-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    static void CopyDir(string from, string to)
    {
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
            try { result.SetResult(f()); }
            catch (Exception e) { result.SetException(e); }
        });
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
            if (On(condition)) return;
            Thread.Sleep(20);
        }
        throw new TimeoutException("waited for " + what + "; the screen shows:\n" + Show());
    }

    // Waits until the screen under path shows text, and returns what it shows.
    public string WaitShow(string text, string path = "Canvas", double seconds = 15)
    {
        WaitFor(() => HelloStart.Show(path).Contains(text), "\"" + text + "\" under " + path, seconds);
        return Show(path);
    }

    public void Dispose()
    {
        _Stop = true;
        _Loop.Join(TimeSpan.FromSeconds(20));
        Console.SetOut(_Stdout);
        Server.StopAsync().Wait();
    }
}
