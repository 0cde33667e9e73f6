// Stand-in for Unity's platform services: Application, PlayerPrefs, Debug, Screen, Input, Physics, cameras and renderers
// (plain objects that keep their values), SceneManager, and the Android bridge (calls do nothing: the phone can't be had here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11, IPhonePlayer = 8 }
    public enum UserAuthorization { WebCam = 1 }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static bool isEditor => false;
        public static string dataPath { get; set; } = Path.GetFullPath("Assets");
        public static string streamingAssetsPath { get; set; } = Path.GetFullPath("Assets/StreamingAssets");
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "hello-data");
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>
        /// Unity closes the player here; this stub only logs the call and sets a flag, so code
        /// after Quit keeps running.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Loop.Quitting = true; }
        /// <summary>
        /// The URL is only recorded and printed, unlike Unity, which hands it to the system browser
        /// or app.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Console.WriteLine("OpenURL: " + url); }
        static readonly HashSet<UserAuthorization> _Granted = new HashSet<UserAuthorization>();
        /// <summary>
        /// Any authorization is granted at once with an already finished operation, unlike Unity,
        /// which asks the user.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { _Granted.Add(mode); return new AsyncOperation { isDone = true, progress = 1 }; }
        public static bool HasUserAuthorization(UserAuthorization mode) => _Granted.Contains(mode);
    }

    // Kept in one JSON file under persistentDataPath.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _Data;
        static string _From;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Data
        {
            get
            {
                if (_Data == null || _From != File)
                {
                    _From = File;
                    _Data = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
                }
                return _Data;
            }
        }
        /// <summary>
        /// Every set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or quit.
        /// </summary>
        static void Write(string k, string v)
        {
            Data[k] = v;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Data));
        }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        /// <summary>
        /// Values are kept as text, so an int key set with SetString still parses here, where Unity
        /// gives the default for a key of another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Write(key, value);
    }

    public static class Debug
    {
        static readonly object _Lock = new object();
        static void Out(string level, object m) { lock (_Lock) Console.WriteLine(level + (m is null ? "Null" : m.ToString())); }
        public static void Log(object message) => Out("", message);
        public static void LogWarning(object message) => Out("Warning: ", message);
        public static void LogError(object message) => Out("Error: ", message);
        public static void LogException(Exception e) => Out("Exception: ", e);
    }

    public static class Screen
    {
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope { get; set; }
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    // The start feeds the user's touches here, a frame at a time.
    public static class Input
    {
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 mousePosition => touches.Length > 0 ? (Vector3)touches[0].position : Vector3.zero;
        public static bool GetMouseButton(int button) => button == 0 && touches.Length > 0 && touches[0].phase != TouchPhase.Ended;
        public static bool GetMouseButtonDown(int button) => button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Began;
        public static bool GetMouseButtonUp(int button) => button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Ended;
    }

    // Not rebuilt: a ray hits the object that the start's tap names.
    public static class Physics
    {
        public static Transform Target { get; set; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            if (Target == null || !Target.gameObject.activeInHierarchy) return false;
            hitInfo = new RaycastHit { transform = Target, point = Target.position };
            return true;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        /// <summary>
        /// The first Camera found is returned, unlike Unity, which takes an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        float Focal => Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float z = Math.Abs(l.z) < 1e-5f ? 1e-5f : l.z;
            return new Vector3(Screen.width / 2f + l.x / z * Focal, Screen.height / 2f + l.y / z * Focal, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var l = new Vector3((s.x - Screen.width / 2f) / Focal * s.z, (s.y - Screen.height / 2f) / Focal * s.z, s.z);
            return transform.position + transform.rotation * l;
        }
        public Ray ScreenPointToRay(Vector3 s) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1)) - transform.position);
        public void RenderDontRestore() { }
    }

    public sealed class Light : Behaviour { }

    public class Renderer : Component
    {
        Material[] _Materials = new Material[0];
        public Material[] materials { get => _Materials; set => _Materials = value ?? new Material[0]; }
    }
    public class MeshRenderer : Renderer { }
    /// <summary>
    /// BakeMesh leaves the mesh untouched, unlike Unity, which fills it with the current skinned
    /// pose.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer { public void BakeMesh(Mesh mesh) { } }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } }

    public sealed class AnimationState
    {
        public string name { get; set; }
        public float time { get; set; }
    }

    // Not rebuilt: plays clips by name (the names come from the view), with no pose.
    public sealed class Animation : Behaviour, IEnumerable
    {
        public string Clips = "";
        readonly Dictionary<string, AnimationState> _States = new Dictionary<string, AnimationState>();
        string _Playing;
        IEnumerable<AnimationState> States => Clips.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => this[n.Trim()]);
        public AnimationState this[string name] => _States.TryGetValue(name, out var s) ? s : _States[name] = new AnimationState { name = name };
        public bool isPlaying => _Playing != null;
        public bool IsPlaying(string name) => _Playing == name;
        /// <summary>
        /// Clip time never advances here, so a played clip stays playing until Stop, unlike Unity,
        /// where a clip that does not loop ends by itself.
        /// </summary>
        public bool Play() { _Playing = States.FirstOrDefault()?.name; return _Playing != null; }
        public void Stop() { _Playing = null; foreach (var s in _States.Values) s.time = 0; }
        public IEnumerator GetEnumerator() => States.ToList().GetEnumerator();
    }

    public sealed class WebCamTexture : Texture
    {
        // There is no camera here: it sees nothing and hands out no pixels.
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public Color32[] GetPixels32() => new Color32[0];
    }

    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<string> Calls = new List<string>();
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { lock (Calls) Calls.Add(methodName); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { Call(methodName); return Default<ReturnType>(); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { Call(methodName); return Default<ReturnType>(); }
        public FieldType GetStatic<FieldType>(string fieldName) => Default<FieldType>();
        /// <summary>
        /// Chained bridge calls get a fresh empty object instead of null; other return types get
        /// their default, such as null, 0 or false.
        /// </summary>
        static T Default<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
    public class AndroidJavaProxy { public AndroidJavaProxy(string javaInterface) { } }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        /// <summary>
        /// Nothing is asked and nothing is granted, unlike Unity, which shows the Android
        /// permission dialog.
        /// </summary>
        public static void RequestUserPermission(string permission) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects() => SceneObjects.Roots.ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();

        // One scene here: loading a scene ends at once.
        public static AsyncOperation LoadSceneAsync(string sceneName) => new AsyncOperation { isDone = true, progress = 1 };
    }
}
