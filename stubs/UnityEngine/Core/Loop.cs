// Stand-in for Unity's player loop: MonoBehaviour (Start, Update, LateUpdate, coroutines, Invoke), Time, the main thread's
// SynchronizationContext and the awaiters for yield instructions.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _Awoken, _Started;
        [NonSerialized] internal readonly List<Coroutine> _Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            _Coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Messages.Find(GetType(), methodName);
            return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.Done = true; _Coroutines.Remove(routine); } }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in _Coroutines.Where(c => c.Root == routine).ToList()) StopCoroutine(c); }
        public void StopAllCoroutines() { foreach (var c in _Coroutines.ToList()) StopCoroutine(c); }

        public void Invoke(string methodName, float time) => Loop.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Loop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Loop.Invokes.RemoveAll(i => i.Target == this);
        public void CancelInvoke(string methodName) => Loop.Invokes.RemoveAll(i => i.Target == this && i.Method == methodName);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public virtual float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        readonly Stack<IEnumerator> _Stack = new Stack<IEnumerator>();
        internal bool Done;
        Func<bool> _Wait;
        internal bool AtEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { Owner = owner; Root = routine; _Stack.Push(routine); }

        // Runs the coroutine until it yields something that waits; called at start and once per frame.
        internal void Step()
        {
            while (!Done)
            {
                if (Owner._Destroyed || !Owner.gameObject.activeInHierarchy) { Finish(); return; }
                if (_Wait != null) { if (!_Wait()) return; _Wait = null; }
                if (_Stack.Count == 0) { Finish(); return; }
                var top = _Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (!more) { _Stack.Pop(); continue; }
                var y = top.Current;
                switch (y)
                {
                    case null: _Wait = Loop.NextFrame(); return;
                    case WaitForSeconds w: { float end = Time.time + w.Seconds; _Wait = () => Time.time >= end; return; }
                    // End-of-frame coroutines resume right after LateUpdate in the same frame, as
                    // this stub renders nothing; in Unity they resume after the cameras and GUI
                    // have rendered.
                    case WaitForEndOfFrame _: AtEndOfFrame = true; _Wait = () => !AtEndOfFrame; return;
                    case AsyncOperation op: _Wait = () => op.isDone; if (op.isDone) continue; return;
                    case Coroutine c: _Wait = () => c.Done; if (c.Done) continue; return;
                    case IEnumerator e: _Stack.Push(e); continue;
                    default: _Wait = Loop.NextFrame(); return;
                }
            }
        }

        void Finish() { Done = true; Owner._Coroutines.Remove(this); }
    }

    public static class Time
    {
        internal static readonly Stopwatch Clock = Stopwatch.StartNew();
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;
    }

    // The engine's frame loop. The start calls RunFrame on the thread that is to be Unity's main thread.
    public static class Loop
    {
        internal class InvokeEntry { public MonoBehaviour Target; public string Method; public float At, Repeat; }

        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        static readonly List<(Func<bool> ready, Action then)> _Waiters = new List<(Func<bool>, Action)>();
        static readonly MainContext _Context = new MainContext();
        static float _LastTime;

        public static Thread MainThread { get; private set; }
        public static bool Quitting { get; internal set; }
        public static float FrameSeconds { get; set; } = 0.01f;

        // Makes the calling thread the main thread: await continues on it, and engine callbacks run on it.
        public static void Attach()
        {
            MainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(_Context);
            Quitting = false;
        }

        // Queues work for the main thread (for the start's input and for other threads).
        public static void Post(Action a) => _Context.Post(_ => a(), null);

        internal static Func<bool> NextFrame() { int f = Time.frameCount; return () => Time.frameCount > f; }
        internal static void Later(float seconds, Action a) { float at = Time.time + seconds; When(() => Time.time >= at, a); }
        internal static void When(Func<bool> ready, Action then) { lock (_Waiters) _Waiters.Add((ready, then)); }

        internal static void AddInvoke(MonoBehaviour t, string m, float time, float repeat) =>
            Invokes.Add(new InvokeEntry { Target = t, Method = m, At = Time.time + time, Repeat = repeat });

        public static void RunFrame()
        {
            if (MainThread != Thread.CurrentThread) Attach();
            float now = Time.realtimeSinceStartup;
            // The frame time is capped at 0.1 seconds and the first frame gets 0, whereas Unity
            // caps deltaTime at Time.maximumDeltaTime, which defaults to a third of a second.
            Time.deltaTime = Time.frameCount == 0 ? 0 : Math.Min(now - _LastTime, 0.1f);
            _LastTime = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            RunStarts();
            foreach (var mb in Behaviours()) Message(mb, "Update");
            RunInvokes();
            StepCoroutines(false);
            RunWaiters();
            _Context.Drain();
            RunStarts();
            foreach (var mb in Behaviours()) Message(mb, "LateUpdate");
            StepCoroutines(true);
            DestroyPending();
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in SceneObjects.AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go._Components)
                        if (c is MonoBehaviour mb && mb._Started && mb.enabled) list.Add(mb);
            return list;
        }

        static void Message(MonoBehaviour mb, string name)
        {
            if (mb._Destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) return;
            var m = Messages.Find(mb.GetType(), name);
            if (m == null) return;
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static void RunStarts()
        {
            while (PendingStart.Count > 0)
            {
                var batch = PendingStart.ToList();
                PendingStart.Clear();
                foreach (var mb in batch)
                {
                    if (mb._Started || mb._Destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                    mb._Started = true;
                    Lifecycle.Call(mb, "Start");
                }
            }
        }

        static void RunInvokes()
        {
            foreach (var i in Invokes.Where(i => i.At <= Time.time).ToList())
            {
                if (!Invokes.Contains(i)) continue;
                if (i.Repeat > 0) i.At += Math.Max(i.Repeat, 0.001f); else Invokes.Remove(i);
                if (i.Target._Destroyed) { Invokes.Remove(i); continue; }
                if (!i.Target.gameObject.activeInHierarchy) continue;
                var m = Messages.Find(i.Target.GetType(), i.Method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.Target.GetType().Name + "." + i.Method + " couldn't be called."); continue; }
                try { m.Invoke(i.Target, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var go in SceneObjects.AllObjects().ToList())
                foreach (var c in go._Components.ToArray())
                    if (c is MonoBehaviour mb)
                        foreach (var co in mb._Coroutines.ToList())
                        {
                            if (endOfFrame) { if (!co.AtEndOfFrame) continue; co.AtEndOfFrame = false; }
                            co.Step();
                        }
        }

        static void RunWaiters()
        {
            List<(Func<bool> ready, Action then)> ready;
            lock (_Waiters)
            {
                ready = _Waiters.Where(w => w.ready()).ToList();
                foreach (var w in ready) _Waiters.Remove(w);
            }
            foreach (var w in ready)
            {
                try { w.then(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void DestroyPending()
        {
            var list = PendingDestroy.ToList();
            PendingDestroy.Clear();
            foreach (var o in list) Object.DestroyImmediate(o);
        }

        // Ends the program's scene and clears the loop, so that a new start begins afresh.
        public static void Shutdown()
        {
            SceneObjects.Unload();
            PendingStart.Clear(); PendingDestroy.Clear(); Invokes.Clear();
            lock (_Waiters) _Waiters.Clear();
            _Context.Clear();
            AssetBundle.UnloadAll();
            Input.touches = new Touch[0];
            Physics.Target = null;
            EventSystems.EventSystem.PointerOverUI = false;
            lock (AndroidJavaObject.Calls) AndroidJavaObject.Calls.Clear();
            Quitting = true;
        }

        sealed class MainContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> _Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => _Queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == MainThread) d(state);
                else { var done = new ManualResetEventSlim(); Post(s => { try { d(s); } finally { done.Set(); } }, state); done.Wait(); }
            }
            public override SynchronizationContext CreateCopy() => this;
            public void Drain()
            {
                int n = _Queue.Count;
                for (int i = 0; i < n && _Queue.TryDequeue(out var w); i++)
                {
                    try { w.Item1(w.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            public void Clear() { while (_Queue.TryDequeue(out _)) { } }
        }
    }

    // await on the engine's yield instructions: continues on the main thread once the instruction is done.
    public static class IEnumeratorAwaitExtensions
    {
        public static YieldAwaiter<object> GetAwaiter(this WaitForSeconds w)
        {
            var a = new YieldAwaiter<object>();
            Loop.Post(() => Loop.Later(w.Seconds, () => a.Complete(null)));
            return a;
        }
        public static YieldAwaiter<AssetBundle> GetAwaiter(this AssetBundleCreateRequest r) => Await(r, () => r.assetBundle);
        public static YieldAwaiter<Object> GetAwaiter(this AssetBundleRequest r) => Await(r, () => r.asset);

        static YieldAwaiter<T> Await<T>(AsyncOperation op, Func<T> result)
        {
            var a = new YieldAwaiter<T>();
            Loop.Post(() => Loop.When(() => op.isDone, () => a.Complete(result())));
            return a;
        }
    }

    public sealed class YieldAwaiter<T> : INotifyCompletion
    {
        Action _Then;
        T _Result;
        public bool IsCompleted { get; private set; }
        public T GetResult() => _Result;
        public void OnCompleted(Action continuation)
        {
            if (IsCompleted) Loop.Post(continuation); else _Then = continuation;
        }
        internal void Complete(T r)
        {
            _Result = r;
            IsCompleted = true;
            _Then?.Invoke();
        }
    }
}
