// Stand-in for UnityEngine.Object, GameObject and Component: Unity's null rules, the scene's objects, AddComponent/GetComponent, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool _Destroyed;
        [NonSerialized] string _Name = "";
        static int _NextId;
        [NonSerialized] readonly int _Id = System.Threading.Interlocked.Increment(ref _NextId);

        public virtual string name { get => _Name; set => _Name = value ?? ""; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._Destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && IsNull(this);
        public override int GetHashCode() => _Id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>
        /// A null original fails inside Cloner.Clone with a NullReferenceException. Unity's
        /// Instantiate throws an ArgumentException saying the object to instantiate is null.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays);

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0) Loop.Later(t, () => Destroy(obj));
            else Loop.PendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow();
            else obj._Destroyed = true;
        }
        /// <summary>
        /// This stub does nothing, so SceneObjects.Unload still destroys the object with every
        /// other root. Unity moves it to a separate scene that survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in SceneObjects.AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go._Components)
                        if (type.IsInstanceOfType(c) && !c._Destroyed) return c;
            return null;
        }
    }

    // The scene's root objects.
    internal static class SceneObjects
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (var r in Roots.ToArray())
                foreach (var g in r.SelfAndDescendants()) yield return g;
        }

        // Unloads the scene: every object is destroyed, as when Unity leaves a scene.
        internal static void Unload()
        {
            foreach (var r in Roots.ToArray()) r.DestroyNow();
            Roots.Clear();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _Components = new List<Component>();
        [NonSerialized] internal Transform _Transform;
        [NonSerialized] internal bool _ActiveSelf = true;
        [NonSerialized] internal bool _IsAsset;
        /// <summary>
        /// Any string is accepted. Unity throws when the tag is not defined in the project's tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored. Unity only accepts layers from 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset, bool rect = false)
        {
            this.name = name;
            _IsAsset = asset;
            _Transform = rect ? new RectTransform() : new Transform();
            _Transform._GameObject = this;
            _Components.Add(_Transform);
            if (!asset) SceneObjects.Roots.Add(this);
        }

        public Transform transform => _Transform;
        public GameObject gameObject => this;
        public bool activeSelf => _ActiveSelf;
        public bool activeInHierarchy => !_Destroyed && !_IsAsset && _ActiveSelf && (_Transform._Parent == null || _Transform._Parent.gameObject.activeInHierarchy);

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in _Transform._Children.ToArray())
                foreach (var g in c.gameObject.SelfAndDescendants()) yield return g;
        }

        public void SetActive(bool value)
        {
            if (_ActiveSelf == value || _Destroyed) return;
            bool was = activeInHierarchy;
            _ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Lifecycle.ActiveChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_Transform is RectTransform)) ReplaceTransform(new RectTransform());
                return _Transform;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._GameObject = this;
            _Components.Add(c);
            Lifecycle.Added(c);
            return c;
        }

        void ReplaceTransform(Transform t)
        {
            var old = _Transform;
            t._GameObject = this;
            t._Parent = old._Parent;
            t._Children.AddRange(old._Children);
            foreach (var ch in t._Children) ch._Parent = t;
            t._LocalPosition = old._LocalPosition; t._LocalRotation = old._LocalRotation; t._LocalScale = old._LocalScale;
            if (old._Parent != null) old._Parent._Children[old._Parent._Children.IndexOf(old)] = t;
            _Components[_Components.IndexOf(old)] = t;
            _Transform = t;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in _Components) if (type.IsInstanceOfType(c) && !c._Destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() => _Components.Where(c => c is T && !c._Destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var g in SelfAndDescendants())
                if (includeInactive || g.activeInHierarchy || _IsAsset)
                {
                    var c = g.GetComponent(type);
                    if (c != null) return c;
                }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy || _IsAsset).SelectMany(g => g.GetComponents<T>()).ToArray();
        /// <summary>
        /// Every object up the parent chain is searched, active or not. Unity's overload without
        /// includeInactive only returns components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = _Transform; t != null; t = t._Parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (var c in _Components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                // A null value only matches zero-parameter methods, and a non-null value only
                // matches one-parameter methods. No error is logged when nothing receives the
                // message. Unity also calls zero-parameter receivers when a value is passed, and
                // by default logs an error when no receiver exists.
                var m = Messages.Find(c.GetType(), methodName, value == null ? 0 : 1);
                if (m != null) m.Invoke(c, value == null ? null : new[] { value });
            }
        }

        public static GameObject Find(string name)
        {
            foreach (var r in SceneObjects.Roots.ToArray())
            {
                if (!r.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                    if (r.name != parts[0]) continue;
                    var t = r.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    continue;
                }
                foreach (var g in r.SelfAndDescendants())
                    if (g.activeInHierarchy && g.name == name) return g;
            }
            return null;
        }

        internal void DestroyNow()
        {
            if (_Destroyed) return;
            if (activeInHierarchy) Lifecycle.ActiveChanged(this, false);
            foreach (var g in SelfAndDescendants().Reverse().ToList())
            {
                foreach (var c in g._Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._Awoken) Lifecycle.Call(mb, "OnDestroy");
                    c._Destroyed = true;
                }
                g._Destroyed = true;
            }
            if (_Transform._Parent != null) _Transform._Parent._Children.Remove(_Transform);
            SceneObjects.Roots.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _GameObject;
        public GameObject gameObject => _GameObject;
        public Transform transform => _GameObject?._Transform;
        public override string name { get => _GameObject != null ? _GameObject.name : base.name; set { if (_GameObject != null) _GameObject.name = value; else base.name = value; } }
        public T GetComponent<T>() => _GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _GameObject.GetComponentInParent<T>();

        internal void DestroyNow()
        {
            if (_Destroyed) return;
            // Destroying a Transform here destroys its whole GameObject. Unity refuses to destroy
            // a Transform component and logs an error telling you to destroy the GameObject
            // instead.
            if (this is Transform) { _GameObject.DestroyNow(); return; }
            if (this is MonoBehaviour mb && mb._Awoken)
            {
                if (mb.enabled && _GameObject.activeInHierarchy) Lifecycle.Call(mb, "OnDisable");
                Lifecycle.Call(mb, "OnDestroy");
            }
            _Destroyed = true;
            _GameObject._Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool _Enabled = true;
        public bool enabled
        {
            get => _Enabled;
            set
            {
                if (_Enabled == value) return;
                _Enabled = value;
                if (this is MonoBehaviour mb && mb._Awoken && _GameObject.activeInHierarchy)
                {
                    if (value) { Lifecycle.Call(mb, "OnEnable"); Lifecycle.Schedule(mb); }
                    else Lifecycle.Call(mb, "OnDisable");
                }
            }
        }
        public bool isActiveAndEnabled => _Enabled && _GameObject != null && _GameObject.activeInHierarchy;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Only one required type is held per attribute. Unity's RequireComponent also has
        /// constructors taking two or three types.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }

    // Finds Unity messages by name, like the engine: any access level, declared on the class or a base class.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _Cache = new Dictionary<(Type, string, int), MethodInfo>();
        public static MethodInfo Find(Type t, string name, int args = 0)
        {
            var key = (t, name, args);
            lock (_Cache)
            {
                if (_Cache.TryGetValue(key, out var m)) return m;
                for (var c = t; c != null && c != typeof(MonoBehaviour) && m == null; c = c.BaseType)
                    m = c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
                _Cache[key] = m;
                return m;
            }
        }
    }

    // Awake, OnEnable, Start, OnDisable as Unity calls them.
    internal static class Lifecycle
    {
        public static void Call(MonoBehaviour mb, string msg)
        {
            var m = Messages.Find(mb.GetType(), msg);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, null);
                if (r is IEnumerator e && msg == "Start") mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        public static void Added(Component c)
        {
            if (c is MonoBehaviour mb && c._GameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb._Awoken)
            {
                mb._Awoken = true;
                Call(mb, "Awake");
            }
            if (mb._Destroyed || !mb.enabled || !mb._GameObject.activeInHierarchy) return;
            Call(mb, "OnEnable");
            Schedule(mb);
        }

        public static void Schedule(MonoBehaviour mb)
        {
            if (!mb._Started && !Loop.PendingStart.Contains(mb)) Loop.PendingStart.Add(mb);
        }

        // g's activeInHierarchy has just become `active`: its components and its active children follow.
        public static void ActiveChanged(GameObject g, bool active)
        {
            foreach (var c in g._Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._Destroyed || g.activeInHierarchy != active) continue;
                if (active) Wake(mb);
                else
                {
                    mb.StopAllCoroutines();
                    if (mb._Awoken && mb.enabled) Call(mb, "OnDisable");
                }
            }
            foreach (var ch in g._Transform._Children.ToArray())
                if (ch.gameObject._ActiveSelf && !ch._Destroyed) ActiveChanged(ch.gameObject, active);
        }
    }

    // Deep copy of a hierarchy with its components and their serialized fields; references inside the copy point to the copy.
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (original is GameObject go) return CloneTree(go, parent, worldStays);
            if (original is Component c)
            {
                var copy = CloneTree(c.gameObject, parent, worldStays);
                return copy._Components[c.gameObject._Components.IndexOf(c)];
            }
            if (original is ICloneableAsset ca) return ca.CloneAsset();
            var o = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, o, new Dictionary<Object, Object>());
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldStays)
        {
            var map = new Dictionary<Object, Object>();
            var root = Shell(src, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc) CopyFields(sc, pair.Value, map);
            if (parent != null) root._Transform.SetParent(parent, worldStays);
            else
            {
                MarkScene(root);
                SceneObjects.Roots.Add(root);
                if (root.activeInHierarchy) Lifecycle.ActiveChanged(root, true);
            }
            return root;
        }

        internal static void MarkScene(GameObject g) { foreach (var x in g.SelfAndDescendants()) x._IsAsset = false; }

        static GameObject Shell(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, true, src._Transform is RectTransform) { tag = src.tag, layer = src.layer };
            g._ActiveSelf = src._ActiveSelf;
            map[src] = g;
            map[src._Transform] = g._Transform;
            var t = g._Transform;
            t._LocalPosition = src._Transform._LocalPosition; t._LocalRotation = src._Transform._LocalRotation; t._LocalScale = src._Transform._LocalScale;
            foreach (var c in src._Components)
            {
                if (c is Transform || c._Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._GameObject = g;
                g._Components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src._Transform._Children)
            {
                var cg = Shell(ch.gameObject, map);
                cg._Transform._Parent = t;
                t._Children.Add(cg._Transform);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> _Fields = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] SerializedFields(Type t)
        {
            lock (_Fields)
            {
                if (_Fields.TryGetValue(t, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (var c = t; c != null && c != typeof(Object); c = c.BaseType)
                    foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.Attributes.HasFlag(FieldAttributes.NotSerialized) || f.IsInitOnly) continue;
                        bool engine = c.Assembly == typeof(Object).Assembly;
                        if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (!engine && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) continue;
                        list.Add(f);
                    }
                return _Fields[t] = list.ToArray();
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase ev: return ev.CopyPersistent(x => (Object)CopyValue(x, map));
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map));
                    return nl;
                // Arrays and lists of non-Object elements, and instances of plain classes, are
                // returned as the same reference, so the clone shares them with the original.
                // Unity's Instantiate gives the clone its own copies of such serialized data.
                default: return v;
            }
        }
    }

    internal interface ICloneableAsset { Object CloneAsset(); }
}
