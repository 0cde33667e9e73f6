// The start: does the engine's part of loading Hello's scene (paths, the scene's root objects, App) and runs the frame loop,
// with the user's mouse and keyboard as lines on standard input (README, "Commands").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shared by all the static members below: the queue of input lines and the one command coroutine
/// being played out over frames. Begin resets both, so it must run before RunLoop or Send.
/// </summary>
public static class HelloStart
{
    /// <summary>
    /// Written by the standard-input reader thread and by Send, but read only by Step on the
    /// frame-loop thread, so it must be a concurrent queue.
    /// </summary>
    static readonly ConcurrentQueue<string> _Lines = new ConcurrentQueue<string>();
    /// <summary>
    /// Null when no command is running; each MoveNext advances the running command by one frame.
    /// </summary>
    static IEnumerator<bool> _Current;

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        // The word "draw" anywhere among the arguments makes Begin build the drawing controls
        // instead of App, so it must be set before Begin runs.
        Draw = args.Contains("draw");
        // An unset HELLO_DATA variable gives null, and Begin then uses a fresh temporary folder.
        Begin(Environment.GetEnvironmentVariable("HELLO_DATA"));
        // The thread is a background thread, so it does not keep the process alive. When standard
        // input ends, ReadLine returns null and the thread queues "quit", which runs like a typed
        // quit command.
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) _Lines.Enqueue(l); _Lines.Enqueue("quit"); }) { IsBackground = true }.Start();
        // This condition never stops the loop, so only Loop.Quitting ends it.
        RunLoop(() => false);
        Loop.Shutdown();
        return 0;
    }

    // The repository the start was built from (its Assets folder holds the views and data).
    public static string RepoRoot => typeof(HelloStart).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value;

    // What loading the scene does in Unity: the application's paths, the scene's root objects, and App.
    public static void Begin(string persistentDataPath)
    {
        // The queue and the current command are cleared so that a second Begin does not replay
        // lines or resume a command from an earlier run.
        Loop.Attach();
        _Lines.Clear();
        _Current = null;
        Application.dataPath = Path.Combine(RepoRoot, "Assets");
        Application.streamingAssetsPath = Path.Combine(Application.dataPath, "StreamingAssets");
        // A null or empty argument gives a new folder on each call, named "hello-" plus the GUID's
        // 32 hex digits without hyphens (the "N" format).
        Application.persistentDataPath = string.IsNullOrEmpty(persistentDataPath) ? Path.Combine(Path.GetTempPath(), "hello-" + Guid.NewGuid().ToString("N")) : persistentDataPath;
        Directory.CreateDirectory(Application.persistentDataPath);

        // Find resolves paths from these root names, so input such as "Canvas/..." depends on the
        // exact names given here.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.AddComponent<Canvas>();
        new GameObject("ModelRoot");
        var cameraRoot = new GameObject("CameraRoot");
        // Child parents each camera without keeping world position, so all three sit at
        // CameraRoot's origin.
        Child(cameraRoot, "3DCamera").AddComponent<Camera>();
        var ar = Child(cameraRoot, "ARCamera");
        ar.AddComponent<Camera>();
        ar.AddComponent<VoidARBehaviour>();
        ar.AddComponent<VideoRecordBehaviour>();
        Child(cameraRoot, "AnimCamera").AddComponent<Camera>();
        new GameObject("Directional Light").AddComponent<Light>();
        new GameObject("Directional Light Second").AddComponent<Light>();
        // Exactly one of the two is built: the drawing example or App.
        if (Draw) DrawExample(canvas.transform);
        else new GameObject("App").AddComponent<App>();
    }

    // `draw`: instead of the program, the drawing controls (which have no place in it) on the Canvas: a drawing area (DrawManager)
    // with its shapes' prefabs, and a window of its buttons that its top bar moves (GraphMoveHandler).
    public static bool Draw;
    static void DrawExample(Transform canvas)
    {
        // The instance is renamed because Instantiate adds "(Clone)" to the name, which would
        // break "Canvas/DrawKit" paths.
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("DrawKit/DrawKit"), canvas).name = "DrawKit";
        var draw = canvas.GetComponentInChildren<DrawManager>();
        // GetFields() without flags returns only public fields. Each field whose name starts with
        // "_Prefab" gets the resource named after it without the leading underscore, so a field
        // "_PrefabX" loads "DrawKit/PrefabX".
        foreach (var f in typeof(DrawManager).GetFields().Where(f => f.Name.StartsWith("_Prefab")))
            f.SetValue(draw, Resources.Load<GameObject>("DrawKit/" + f.Name.Substring(1)));
    }

    static GameObject Child(GameObject parent, string name)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        return g;
    }

    /// <summary>
    /// Queues a line exactly as if it had been typed; this is safe to call from any thread because
    /// the queue is concurrent.
    /// </summary>
    public static void Send(string line) => _Lines.Enqueue(line);

    // No input waits and none is running.
    public static bool Idle => _Current == null && _Lines.IsEmpty;

    // Runs frames; between frames the next input line is taken once the one before has ended.
    public static void RunLoop(Func<bool> until)
    {
        // The until condition is checked before each frame, so a caller can run frames until some
        // state appears.
        while (!Loop.Quitting && !until())
        {
            var start = Time.realtimeSinceStartup;
            Loop.RunFrame();
            Step();
            // Frame pacing works like this: with FrameSeconds at 0.033 and a frame that took
            // 0.010, the loop sleeps 0.023. A frame that ran over gets no sleep and no catch-up.
            var left = Loop.FrameSeconds - (Time.realtimeSinceStartup - start);
            if (left > 0) Thread.Sleep(TimeSpan.FromSeconds(left));
        }
    }

    /// <summary>
    /// When the running command ends or throws, Step takes the next line in the same call. A
    /// command that never yields (click, type, show) therefore finishes within the frame and lets
    /// the next one start. A yield stops Step until the next frame. An exception is printed with
    /// the prefix "input: " and the command is dropped.
    /// </summary>
    static void Step()
    {
        while (true)
        {
            if (_Current != null)
            {
                bool more;
                try { more = _Current.MoveNext(); }
                catch (Exception e) { Console.WriteLine("input: " + e.Message); more = false; }
                if (more) return;
                _Current = null;
            }
            if (!_Lines.TryDequeue(out var line)) return;
            // Command only builds the enumerator; its first step runs when the loop comes back
            // round to MoveNext.
            _Current = Command(line.Trim());
        }
    }

    static IEnumerator<bool> Command(string line)
    {
        // The split count of 2 keeps the rest whole, so "type A/B hello world" gives "type" and
        // "A/B hello world". A blank line gives no words and ends at once.
        var words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) yield break;
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                {
                    var go = Find(rest);
                    // Find has already printed its own message when the path is missing. Execute
                    // reports false when no click handler exists on that object itself.
                    if (go != null && !ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler))
                        Console.WriteLine("nothing to click at " + rest);
                    break;
                }
            case "type":
                {
                    // The field's path is the first word and the text is everything after it,
                    // spaces included. With no text, the field is emptied.
                    var parts = rest.Split(new[] { ' ' }, 2);
                    var go = Find(parts[0]);
                    if (go == null) break;
                    string text = parts.Length > 1 ? parts[1] : "";
                    var input = go.GetComponent<InputField>();
                    var tmp = go.GetComponent<TMP_InputField>();
                    // The Unity InputField is tried before the TMP one, and a non-interactable
                    // field counts as no field.
                    if (input != null && input.interactable) input.text = text;
                    else if (tmp != null && tmp.interactable) tmp.text = text;
                    else { Console.WriteLine("no input field at " + parts[0]); break; }
                    // The deselect event is sent after the text is set, as when focus leaves the
                    // field.
                    ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.deselectHandler);
                    break;
                }
            case "tap":
                {
                    var go = Find(rest);
                    if (go == null) break;
                    var p = ScreenPoint(go);
                    Physics.Target = go.transform;
                    // The touch is Began for one frame and Ended for the next, then cleared after
                    // a third step. Physics.Target is set only while the tap lasts.
                    Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = p } };
                    yield return true;
                    Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = p } };
                    yield return true;
                    Input.touches = new Touch[0];
                    Physics.Target = null;
                    break;
                }
            case "drag":
                {
                    // The input has the form "drag path dx dy" in pixels. A missing or non-numeric
                    // dx or dy throws, and Step reports it.
                    var parts = rest.Split(' ');
                    var go = Find(parts[0]);
                    if (go == null) break;
                    // For d = (100, 0), each of the 10 moves is 10 pixels.
                    var d = new Vector2(float.Parse(parts[1]), float.Parse(parts[2]));
                    const int steps = 10;
                    var p = ScreenPoint(go);
                    // as in Unity: the pointer presses (Input) over the object and its parents, and once it has moved, the nearest of them
                    // with a drag handler gets the drag; a UI object keeps the press from the scene's camera
                    var handler = go.transform;
                    // This walks up from the object to the nearest transform with any begin, drag
                    // or end handler. If there is none, handler is null and only touches are sent.
                    while (handler != null && handler.GetComponents<IBeginDragHandler>().Length + handler.GetComponents<IDragHandler>().Length + handler.GetComponents<IEndDragHandler>().Length == 0)
                        handler = handler.parent;
                    bool ui = go.GetComponentInParent<Canvas>() != null;
                    EventSystem.PointerOverUI = ui;
                    if (!ui) Physics.Target = go.transform;
                    var e = new PointerEventData(EventSystem.current) { position = p, delta = d / steps };
                    // Pointer-enter goes to the object and to every ancestor, but only for UI
                    // objects.
                    for (var t = go.transform; ui && t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerEnterHandler);
                    Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = p } };
                    // The frames run as follows: Began for one frame, then ten Moved frames, then
                    // Ended for one frame. The first move sends beginDrag and the later moves send
                    // drag.
                    for (int i = 0; i < steps; i++)
                    {
                        yield return true;
                        // p advances along with e.position, so the Ended touch lands at the drag's
                        // end point.
                        e.position = p += d / steps;
                        Input.touches = new[] { new Touch { phase = TouchPhase.Moved, position = p, deltaPosition = d / steps } };
                        if (handler == null) continue;
                        if (i == 0) ExecuteEvents.Execute(handler.gameObject, e, ExecuteEvents.beginDragHandler);
                        else ExecuteEvents.Execute(handler.gameObject, e, ExecuteEvents.dragHandler);
                    }
                    yield return true;
                    Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = p } };
                    if (handler != null) ExecuteEvents.Execute(handler.gameObject, e, ExecuteEvents.endDragHandler);
                    yield return true;
                    Input.touches = new Touch[0];
                    // Pointer-exit, the target and the over-UI flag are all undone so later
                    // commands start clean.
                    for (var t = go.transform; ui && t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerExitHandler);
                    Physics.Target = null;
                    EventSystem.PointerOverUI = false;
                    break;
                }
            case "pick":
                {
                    var file = Path.GetFullPath(rest);
                    bool opened;
                    // The removal consumes one recorded OpenGallery call under the lock that
                    // guards Calls. The path reaches HelloNative only if such a call was recorded
                    // and that object exists; otherwise the line does nothing.
                    lock (AndroidJavaObject.Calls) opened = AndroidJavaObject.Calls.Remove("OpenGallery");
                    var native = GameObject.Find("HelloNative");
                    if (opened && native != null) native.SendMessage("GetImagePath", file);
                    break;
                }
            case "wait":
                {
                    // The wait is in real seconds and yields every frame. Because Step dequeues
                    // only after a command ends, "wait 0.5" holds back all later lines for about
                    // half a second.
                    float end = Time.realtimeSinceStartup + float.Parse(rest);
                    while (Time.realtimeSinceStartup < end) yield return true;
                    break;
                }
            case "show":
                // An empty path prints the Canvas.
                Console.Write(Show(rest.Length == 0 ? "Canvas" : rest));
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("unknown input: " + line);
                break;
        }
    }

    // A path runs from a scene root; "Name#2" is the second active child of that name (as `show` prints it).
    static GameObject Find(string path)
    {
        // For "Canvas/List/Item#2", this finds the active root "Canvas", then its first active
        // child "List", then that child's second active child named "Item". Inactive objects are
        // neither matched nor counted. Lookup stops at the first miss.
        GameObject go = null;
        foreach (var part in path.Split('/'))
        {
            var name = part.Split('#')[0];
            // A part without "#" means the first match, and a non-number after "#" throws.
            int nth = part.Contains('#') ? int.Parse(part.Split('#')[1]) : 1;
            var candidates = go == null
                ? UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().Select(g => g.transform)
                : go.transform.Cast<Transform>();
            go = candidates.Where(t => t.gameObject.activeInHierarchy && t.name == name).Skip(nth - 1).FirstOrDefault()?.gameObject;
            if (go == null) break;
        }
        if (go == null) Console.WriteLine("no active object at " + path);
        return go;
    }

    static Vector2 ScreenPoint(GameObject go)
    {
        // A UI position is shifted by half the screen; on an 800x600 screen, position (0,0)
        // becomes (400,300). Other objects use whichever Camera FindObjectOfType returns, or the
        // screen centre if there is none.
        if (go.transform is RectTransform) return (Vector2)go.transform.position + new Vector2(Screen.width / 2f, Screen.height / 2f);
        var cam = UnityEngine.Object.FindObjectOfType<Camera>();
        return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : new Vector2(Screen.width / 2f, Screen.height / 2f);
    }

    // The active objects under path, with what they show; a subtree faded out by its CanvasGroup is one line.
    public static string Show(string path)
    {
        var sb = new StringBuilder();
        // Paths without "#" go through GameObject.Find, which matches only active objects.
        var go = path.Contains('#') ? Find(path) : GameObject.Find(path);
        if (go == null) return "no active object at " + path + "\n";
        Print(go.transform, 0, sb);
        return sb.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder sb)
    {
        // An inactive object is skipped together with its whole subtree. Each depth level indents
        // by two spaces.
        if (!t.gameObject.activeSelf) return;
        sb.Append(new string(' ', depth * 2)).Append(t.name);
        // The index counts active siblings with the same name. "#n" is written only when n > 1,
        // which matches Find's default of 1.
        int nth = t.parent == null ? 1 : t.parent.Cast<Transform>().Where(c => c.gameObject.activeSelf && c.name == t.name).ToList().IndexOf(t) + 1;
        if (nth > 1) sb.Append('#').Append(nth);
        var group = t.GetComponent<CanvasGroup>();
        // A fully faded group prints one "(hidden)" line and none of its children.
        if (group != null && group.alpha <= 0) { sb.AppendLine(" (hidden)"); return; }
        // This covers a direct child of a Canvas moved at least a full parent width or height
        // away. For example, x = -800 under an 800-wide parent prints "(off screen)".
        if (t is RectTransform self && t.parent is RectTransform p && t.parent.GetComponent<Canvas>() != null
            && (Mathf.Abs(self.anchoredPosition.x) >= p.rect.width || Mathf.Abs(self.anchoredPosition.y) >= p.rect.height))
        { sb.AppendLine(" (off screen)"); return; }
        // The tags follow component order, and one object can show several.
        foreach (var c in t.GetComponents<Component>())
            switch (c)
            {
                case InputField f: sb.Append(" [input: ").Append(f.text).Append(f.interactable ? "]" : ", off]"); break;
                case TMP_InputField f: sb.Append(" [input: ").Append(f.text).Append(f.interactable ? "]" : ", off]"); break;
                case Text x when x.enabled: sb.Append(" \"").Append(x.text).Append('"'); break;
                case TMP_Text x when x.enabled: sb.Append(" \"").Append(x.text).Append('"'); break;
                case Button b: sb.Append(b.interactable ? " [button]" : " [button, off]"); break;
                case RawImage r when r.texture != null: sb.Append(" [image ").Append(r.texture.width).Append('x').Append(r.texture.height).Append(']'); break;
                case Graphic g when g.GetType().Assembly == typeof(DrawManager).Assembly && g.Vertices.Count > 0: // a drawn shape: its mesh's extent
                    // This prints the vertex count and the extent, such as x from -10 to 40.5
                    // giving "50.5". The "0.#" format keeps one decimal, and Invariant makes the
                    // decimal point a dot.
                    sb.Append(FormattableString.Invariant($" [mesh {g.Vertices.Count} vertices, {g.Vertices.Max(v => v.position.x) - g.Vertices.Min(v => v.position.x):0.#} x {g.Vertices.Max(v => v.position.y) - g.Vertices.Min(v => v.position.y):0.#}]"));
                    break;
            }
        sb.AppendLine();
        // Children are printed after the object's own line is finished, one level deeper.
        foreach (Transform c in t) Print(c, depth + 1, sb);
    }
}
