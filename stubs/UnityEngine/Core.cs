// Stand-in for Unity's core engine (not the real engine): objects, hierarchy, lifecycle, coroutines
// and the frame driver, written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed, keep;
        string _name;
        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override string ToString() => name;

        public static void Destroy(Object o)
        {
            if (o) Engine.toDestroy.Add(o);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            ((o as Component)?.gameObject ?? (GameObject)o).keep = true;
        }

        public static Object[] FindObjectsOfType(Type type) => Engine.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed && c.gameObject.activeInHierarchy).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T Instantiate<T>(T original) where T : Object
        {
            var srcGo = (original as Component)?.gameObject ?? (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            var go = CloneTree(srcGo, null, map, pairs);
            go.transform.SetPositionAndRotation(srcGo.transform.position, srcGo.transform.rotation);
            go.name = srcGo.name + "(Clone)";
            foreach (var src in pairs) CopyFields(src, map[src], map);
            // Only Awake reaches the clone here, because of the rule noted on Engine.Awake.
            if (go.activeInHierarchy) Engine.AwakeTree(go);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var go = new GameObject(src.name) { layer = src.layer, active = src.active };
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.comps.Where(c => c is not Transform))
            {
                map[c] = go.AddComponent(c.GetType(), false);
                pairs.Add(c);
            }
            foreach (var child in src.transform.children) CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields of project types are skipped even when marked for
                    // serialization. Unity's Instantiate also copies private fields that carry
                    // SerializeField.
                    if (f.IsNotSerialized || !engine && !f.IsPublic) continue;
                    if (!engine && !Serializable(f.FieldType)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) copy.Add(Remap(e, map));
                return copy;
            }
            // An instance of a serializable class comes back as is, so the clone shares it with
            // the original. Unity's Instantiate gives the clone its own copy.
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (activeInHierarchy) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);

        internal Component AddComponent(Type type, bool awake)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            comps.Add(c);
            Engine.components.Add(c);
            if (awake && c is MonoBehaviour m && activeInHierarchy) Engine.Awake(m);
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(comps.OfType<T>());
            foreach (var child in transform.children) child.gameObject.Collect(list, includeInactive);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so setting it sends neither OnEnable nor OnDisable, as Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine, frame = Time.frameCount };
            if (c.Resume()) Engine.coroutines.Add(c);
            return c;
        }

        public void StopAllCoroutines() => Engine.coroutines.ForEach(c => c.done |= c.owner == this);

        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        internal void Send(string message, object arg = null)
        {
            if (!s_methods.TryGetValue((GetType(), message), out var m))
            {
                for (var t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
                s_methods[(GetType(), message)] = m;
            }
            if (m == null) return;
            try
            {
                // The return value is dropped. An IEnumerator Start therefore builds an iterator
                // that is never stepped, and its body never runs. Unity would run it as a
                // coroutine.
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public class Transform : Component
    {
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) SetPositionAndRotation(pos, rot);
            if (gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 d = Quaternion.Inverse(_localRotation) * ((_parent == null ? point : _parent.InverseTransformPoint(point)) - _localPosition);
            return new Vector3(Div(d.x, _localScale.x), Div(d.y, _localScale.y), Div(d.z, _localScale.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
    }

    public class YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal double until;
        internal bool done;

        internal bool Resume()
        {
            frame = Time.frameCount;
            if (!routine.MoveNext()) return !(done = true);
            until = routine.Current is WaitForSeconds w ? Engine.now + w.seconds - 1e-6 : 0;
            return true;
        }

        /// <summary>
        /// A coroutine resumes only after the frame count has moved on, and Step resumes it after
        /// LateUpdate. So a yield of null and a yield of WaitForEndOfFrame both resume in the next
        /// Step after LateUpdate. Unity resumes null after Update and WaitForEndOfFrame at the end
        /// of the same frame.
        /// </summary>
        internal bool Ready => frame != Time.frameCount && Engine.now >= until && (routine.Current is not Coroutine c || c.done);
    }

    /// Not a Unity API: the host's frame driver.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static double now;

        internal static void Awake(MonoBehaviour m)
        {
            if (m.awoken || m.destroyed) return;
            m.awoken = true;
            // Unity follows Awake with OnEnable for enabled behaviours. This stub sends no
            // OnEnable or OnDisable at any point.
            m.Send("Awake");
        }

        internal static void AwakeTree(GameObject root)
        {
            foreach (var m in root.GetComponentsInChildren<MonoBehaviour>())
                if (m.gameObject.activeInHierarchy) Awake(m);
        }

        static void SendAll(string message, Func<MonoBehaviour, bool> when)
        {
            foreach (var m in components.OfType<MonoBehaviour>().ToArray())
                if (!m.destroyed && m.isActiveAndEnabled && when(m)) m.Send(message);
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            now += Time.deltaTime;
            Time.time = (float)now;
            SendAll("Start", m => m.awoken && !m.started && (m.started = true));
            // FixedUpdate runs exactly once per Step whenever time moves, and fixedDeltaTime is
            // ignored. Unity runs it zero or more times a frame in fixedDeltaTime steps.
            if (Time.deltaTime > 0)
            {
                SendAll("FixedUpdate", m => m.started);
                Physics2D.Step(Time.deltaTime);
            }
            SendAll("Update", m => m.started);
            SendAll("LateUpdate", m => m.started);
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.Ready) c.Resume();
            }
            coroutines.RemoveAll(c => c.done);
            LeanTween.Advance(Time.deltaTime);
            Input.EndFrame();
            SceneManagement.SceneManager.LoadPending();
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var all = go.GetComponentsInChildren<Component>(true);
                // Only OnDestroy is sent here. Unity sends OnDisable to enabled behaviours before
                // OnDestroy.
                foreach (var m in all.OfType<MonoBehaviour>()) if (m.awoken) m.Send("OnDestroy");
                foreach (var c in all) c.gameObject.destroyed = c.destroyed = true;
                components.RemoveAll(c => c.destroyed);
                objects.RemoveAll(g => g.destroyed);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m && m.awoken) m.Send("OnDestroy");
                c.destroyed = true;
                c.gameObject.comps.Remove(c);
                components.Remove(c);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Every Step advances by this fixed amount, not by measured real time as in Unity.
        /// </summary>
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60;
        public static float fixedDeltaTime { get; set; } = 1f / 60;
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();

        /// Not a Unity API: the host presses and releases keys.
        public static void Press(KeyCode key)
        {
            if (s_held.Add(key)) s_down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            s_held.Remove(key);
        }

        internal static void EndFrame()
        {
            s_down.Clear();
        }

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Application
    {
        /// <summary>
        /// These are settable here so the host can choose them. In Unity they are read-only and
        /// reflect the running platform.
        /// </summary>
        public static bool isEditor { get; set; }
        public static bool isMobilePlatform { get; set; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Preferences live in a tab-separated text file in the working directory, not in Unity's
        /// platform storage, and only int and float values are kept.
        /// </summary>
        const string FILE = "PlayerPrefs.txt";
        static Dictionary<string, object> s_prefs;

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_prefs != null) return s_prefs;
                s_prefs = new Dictionary<string, object>();
                if (File.Exists(FILE))
                    foreach (var line in File.ReadAllLines(FILE).Select(l => l.Split('\t')).Where(l => l.Length == 3))
                        s_prefs[line[0]] = line[1] == "i" ? (object)int.Parse(line[2], CultureInfo.InvariantCulture) : float.Parse(line[2], CultureInfo.InvariantCulture);
                return s_prefs;
            }
        }

        static T Get<T>(string key, T defaultValue) => Prefs.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetFloat(string key, float value) => Prefs[key] = value;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void DeleteAll() => Prefs.Clear();

        /// <summary>
        /// Nothing is written to disk unless Save is called. Unity also writes preferences when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllLines(FILE, Prefs.Select(p => string.Join("\t", p.Key, p.Value is int ? "i" : "f", Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        /// <summary>
        /// This draws nothing. Unity draws the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default) { }
    }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char ch in name ?? string.Empty) hash = (hash ^ ch) * 16777619;
            return (int)hash;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> s_builders = new Dictionary<int, Action>();
        /// <summary>
        /// The active index stays -1 until the first LoadPending. So GetActiveScene reports build
        /// index -1 before any load, where Unity reports the index of the scene it started with.
        /// </summary>
        static int s_active = -1, s_pending = -1;

        /// Not a Unity API: the host registers the builder of each scene.
        public static void Register(int buildIndex, Action build) => s_builders[buildIndex] = build;
        public static void LoadScene(int buildIndex) => s_pending = buildIndex;
        public static Scene GetActiveScene() => new Scene { buildIndex = s_active };

        internal static void LoadPending()
        {
            if (s_pending < 0) return;
            s_active = s_pending;
            s_pending = -1;
            foreach (var go in Engine.objects.Where(g => g.transform.parent == null && !g.keep).ToArray()) Engine.DestroyNow(go);
            // An index that was never registered throws KeyNotFoundException here, after the old
            // roots are already destroyed. Unity logs an error and keeps the current scene.
            s_builders[s_active]();
        }
    }
}
