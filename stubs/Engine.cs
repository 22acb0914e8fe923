// Plain stand-in for the Unity engine's player loop: lifecycle messages, frames, coroutines, scenes,
// prefabs and Instantiate, with the host side that a program or test drives. Written for this
// project's scripts from their calls; it is not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> buildList = new Dictionary<string, Action>();
        internal static string pendingLoad;
        internal static int deferring, nextId, nextScene = 1, activeScene;
        internal static string activeSceneName = "";
        private static List<Component> ordered;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal const int DontDestroyScene = -1, PrefabScene = 0;

        internal static void Created(GameObject go)
        {
            go.sceneHandle = activeScene;
            objects.Add(go);
        }

        internal static void Register(Component c)
        {
            c.id = nextId++;
            components.Add(c);
            ordered = null;
        }

        private static bool Live(Component c) => !c.destroyed && c.gameObject.transform.root.gameObject.sceneHandle != PrefabScene;

        internal static SceneManagement.Scene SceneOf(GameObject go)
        {
            int handle = go.transform.root.gameObject.sceneHandle;
            return new SceneManagement.Scene(handle, handle == activeScene ? activeSceneName : handle == DontDestroyScene ? "DontDestroyOnLoad" : "");
        }

        internal static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }

        internal static void Send(Component c, string name)
        {
            MethodInfo m = Message(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e)
        {
            string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim() ?? "";
            EngineHost.Record("exception", e.GetType().Name + ": " + e.Message + " " + where);
        }

        private static int Order(Component c) => c.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;

        internal static List<Component> Ordered()
        {
            if (ordered == null)
                ordered = components.Where(c => !c.destroyed).OrderBy(Order).ThenBy(c => c.id).ToList();
            return ordered;
        }

        // Awake for components on active objects, OnEnable for enabled ones, OnDisable for those that
        // stopped being active and enabled.
        internal static void Refresh(IEnumerable<Component> list)
        {
            List<Component> snapshot = list.ToList();
            foreach (Component c in snapshot)
                if (!c.destroyed && !c.awoken && deferring == 0 && Live(c) && c.gameObject.activeInHierarchy)
                {
                    c.awoken = true;
                    Send(c, "Awake");
                }
            foreach (Component c in snapshot)
            {
                if (c.destroyed || !c.awoken) continue;
                bool on = c is Behaviour b ? b.enabled && c.gameObject.activeInHierarchy : c.gameObject.activeInHierarchy;
                if (on && !c.enabledCalled && Live(c)) { c.enabledCalled = true; Send(c, "OnEnable"); }
                else if (!on && c.enabledCalled) { c.enabledCalled = false; Send(c, "OnDisable"); }
            }
        }
        internal static void Refresh(Component c) => Refresh(new[] { c });

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value) return;
            go.active = value;
            Refresh(go.GetComponentsInChildren<Component>(true));
        }

        internal static Component AddComponent(GameObject go, Type type, bool refresh)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
                if (go.GetComponent(r.type) == null) AddComponent(go, r.type, refresh);
            var c = (Component)Activator.CreateInstance(type);
            go.Attach(c);
            if (refresh) Refresh(c);
            return c;
        }

        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            if (typeof(GameObject).IsAssignableFrom(typeof(T)))
                return objects.Where(g => !g.destroyed && g.transform.root.gameObject.sceneHandle != PrefabScene
                    && (includeInactive || g.activeInHierarchy)).Cast<T>();
            return components.Where(c => Live(c) && (includeInactive || c.gameObject.activeInHierarchy)).OfType<T>();
        }

        internal static void Destroy(Object target)
        {
            if (target is null || target.destroyed) return;
            if (target is GameObject || target is Component) toDestroy.Add(target);
            else target.destroyed = true;
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                List<Component> list = go.components.ToList();
                foreach (Component c in list)
                    if (c.enabledCalled) { c.enabledCalled = false; Send(c, "OnDisable"); }
                foreach (Component c in list)
                    if (c.awoken) Send(c, "OnDestroy");
                foreach (Component c in list) c.destroyed = true;
                go.transform.SetParent(null, false);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (target is Component c && !(c is Transform))
            {
                if (c.enabledCalled) { c.enabledCalled = false; Send(c, "OnDisable"); }
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else target.destroyed = true;
            if (target is Component || target is GameObject)
            {
                components.RemoveAll(x => x.destroyed);
                ordered = null;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity only warns and leaves the object in its scene when it is not a root, but this
            // stub moves the whole root hierarchy out of scene unloading.
            if (go != null) go.transform.root.gameObject.sceneHandle = DontDestroyScene;
        }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            deferring++;
            GameObject clone;
            try
            {
                clone = Clone(source, null, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally { deferring--; }
            clone.name = source.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            Refresh(clone.GetComponentsInChildren<Component>(true));
            return map[original];
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.CopyPose(source.transform);
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = AddComponent(go, c.GetType(), false);
            foreach (Transform child in source.transform.children) Clone(child.gameObject, go.transform, map);
            return go;
        }

        // Serialized fields of game scripts, and every field of engine components, are copied;
        // references into the cloned hierarchy point at the clones.
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Readonly public fields are copied too, though Unity does not serialize them,
                    // and a field of any type is taken, not only types Unity can serialize.
                    bool serialized = engineType || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(System.NonSerializedAttribute)));
                    if (!serialized) continue;
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Array array && !engineType)
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        value = copy;
                    }
                    // Only object references and arrays are remapped or copied; lists and other
                    // class values are assigned by reference, so a clone shares them with its
                    // original, whereas Unity's Instantiate gives the clone its own serialized
                    // copy.
                    f.SetValue(to, value);
                }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Report(e); co.done = true; return; }
            if (!more) { co.done = true; return; }
            // Only these two waits delay a coroutine here. Yield null or any other value,
            // including WaitForEndOfFrame, a nested IEnumerator or another Coroutine, resumes on
            // the next frame, while Unity waits for the frame end or for the nested routine to
            // finish.
            if (co.routine.Current is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
            else if (co.routine.Current is WaitForSecondsRealtime r) co.resumeRealtime = Time.unscaledTime + r.seconds;
        }

        private static void TickCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.steppedFrame == Time.frameCount || Time.time < co.resumeTime || Time.unscaledTime < co.resumeRealtime) continue;
                co.resumeTime = co.resumeRealtime = -1f;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void Each(string message, Func<Behaviour, bool> when = null)
        {
            foreach (Component c in Ordered())
                if (c is Behaviour b && Live(c) && b.isActiveAndEnabled && (when == null || when(b)))
                    Send(c, message);
        }

        internal static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Time.deltaTime;
            InputSystem.Keyboard.current.NextFrame(EngineHost.Held);
            InputSystem.Mouse.current.NextFrame(EngineHost.MouseDelta, EngineHost.MouseClick || EngineHost.Click.HasValue);
            EngineHost.MouseDelta = Vector2.zero;
            EngineHost.MouseClick = false;
            Each("Start", b => { if (b.started) return false; b.started = true; return true; });
            Each("Update", b => b.started);
            TickCoroutines();
            Each("LateUpdate", b => b.started);
            // Only MouseDown, ScrollWheel and Repaint passes are sent, with no Layout pass before
            // each and no MouseUp or keyboard events as in Unity, so OnGUI code that waits for
            // those events never sees them.
            if (EngineHost.Click.HasValue) GuiPass(EventType.MouseDown, EngineHost.Click.Value);
            if (EngineHost.Wheel.HasValue) GuiPass(EventType.ScrollWheel, EngineHost.Wheel.Value.point, new Vector2(0f, EngineHost.Wheel.Value.lines));
            GuiPass(EventType.Repaint, EngineHost.Click ?? Vector2.zero);
            EngineHost.Click = null;
            EngineHost.Wheel = null;
            while (toDestroy.Count > 0)
            {
                Object target = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(target);
            }
            if (pendingLoad != null) LoadNow();
        }

        private static void GuiPass(EventType type, Vector2 point, Vector2 delta = default(Vector2))
        {
            GUIHost.BeginPass(type, point, delta);
            Each("OnGUI", b =>
            {
                GUIHost.BeforeOnGUI();
                return true;
            });
        }

        internal static void LoadNow()
        {
            string name = pendingLoad;
            pendingLoad = null;
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && g.sceneHandle != DontDestroyScene && g.sceneHandle != PrefabScene).ToList())
                DestroyNow(go);
            toDestroy.Clear();
            activeScene = nextScene++;
            activeSceneName = name;
            EngineHost.Record("scene", name);
            deferring++;
            try { buildList[name](); }
            finally { deferring--; }
            Refresh(Ordered().Where(c => c.gameObject.transform.root.gameObject.sceneHandle == activeScene));
        }
    }

    public static class EngineHost
    {
        // What happened, in order, as "kind: text" lines: log, warning, error, exception, sound,
        // link, scene, quit.
        public static readonly List<string> Events = new List<string>();
        public static readonly HashSet<string> Held = new HashSet<string>();
        public static Vector2 MouseDelta;
        public static bool MouseClick;
        public static Vector2? Click;
        internal static (Vector2 point, float lines)? Wheel;
        // The file PlayerPrefs are saved to and loaded from; with none, they stay in memory.
        public static string PrefsFile;
        public static bool QuitRequested;

        public static void Record(string kind, string text) => Events.Add(kind + ": " + text);
        public static void Register(string sceneName, Action build) => Engine.buildList[sceneName] = build;

        // Ends every object and clears the time, input, records and saved settings.
        public static void Reset()
        {
            foreach (GameObject go in Engine.objects.Where(g => g.transform.parent == null).ToList()) Engine.DestroyNow(go);
            Engine.objects.Clear();
            Engine.components.Clear();
            Engine.coroutines.Clear();
            Engine.toDestroy.Clear();
            Engine.pendingLoad = null;
            Engine.activeScene = 0;
            Engine.activeSceneName = "";
            GUIHost.BeginPass(EventType.Repaint, Vector2.zero);
            Time.time = Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Held.Clear();
            MouseDelta = Vector2.zero;
            MouseClick = false;
            Click = null;
            Wheel = null;
            QuitRequested = false;
            Events.Clear();
            PlayerPrefs.DeleteAll();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            AudioListener.volume = 1f;
            RenderSettings.skybox = null;
        }

        public static void LoadScene(string sceneName)
        {
            Engine.pendingLoad = sceneName;
            Engine.LoadNow();
        }

        public static string ActiveScene => Engine.activeSceneName;
        public static void Frame() => Engine.Frame();
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Time.deltaTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Engine.Frame();
        }

        public static void Press(string key)
        {
            bool wasHeld = Held.Contains(key);
            Held.Add(key);
            Engine.Frame();
            if (wasHeld) return;
            // A release frame, so that pressing the key again is a new press.
            Held.Remove(key);
            Engine.Frame();
        }

        public static IReadOnlyList<ScreenItem> Screen => GUIHost.Items;

        // Clicks the n-th (from 1) GUI button on screen whose caption holds the text; false when
        // there is none.
        public static bool ClickText(string text, int n = 1)
        {
            ScreenItem item = Screen.Where(i => i.Kind == "button" && i.Text.Contains(text)).Skip(n - 1).FirstOrDefault();
            if (item == null) return false;
            Click = item.Rect.center;
            Engine.Frame();
            return true;
        }

        public static void ClickAt(float x, float y)
        {
            Click = new Vector2(x, y);
            Engine.Frame();
        }

        // Turns the mouse wheel by that many lines (positive scrolls down) at a screen point.
        public static void Scroll(float x, float y, float lines)
        {
            Wheel = (new Vector2(x, y), lines);
            Engine.Frame();
        }

        // Every object of the loaded scenes with that name, inactive ones too.
        public static GameObject Find(string objectName)
            => Engine.objects.FirstOrDefault(g => !g.destroyed && g.name == objectName && g.transform.root.gameObject.sceneHandle != Engine.PrefabScene);

        // Keeps the object out of every scene, as a prefab asset.
        public static T Prefab<T>(T root) where T : Object
        {
            GameObject go = root as GameObject ?? (root as Component).gameObject;
            go.sceneHandle = Engine.PrefabScene;
            return root;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 1/60 s step replaces Unity's measured frame time, and with no time scale the
        /// unscaled clock always equals the scaled one.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float unscaledDeltaTime => deltaTime;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null) => EngineHost.Record("log", message?.ToString());
        public static void LogWarning(object message, Object context = null) => EngineHost.Record("warning", message?.ToString());
        public static void LogError(object message, Object context = null) => EngineHost.Record("error", message?.ToString());
    }

    public static class Application
    {
        public static bool CanStreamedLevelBeLoaded(string sceneName) => sceneName != null && Engine.buildList.ContainsKey(sceneName);
        /// <summary>
        /// The link is only recorded; Unity would open it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.Record("link", url);
        public static void Quit()
        {
            // Quitting here does not save PlayerPrefs, unlike Unity, which writes them to disk on
            // quit.
            EngineHost.QuitRequested = true;
            EngineHost.Record("quit", "Application.Quit");
        }
    }

    // Kept as "key<tab>value" lines in the host's PrefsFile; the first use after the start loads it.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, float> values = new Dictionary<string, float>();
        private static bool loaded;

        private static Dictionary<string, float> Values
        {
            get
            {
                if (loaded) return values;
                loaded = true;
                if (EngineHost.PrefsFile == null || !File.Exists(EngineHost.PrefsFile)) return values;
                foreach (string line in File.ReadAllLines(EngineHost.PrefsFile))
                {
                    int tab = line.LastIndexOf('\t');
                    if (tab > 0 && float.TryParse(line.Substring(tab + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                        values[line.Substring(0, tab)] = v;
                }
                return values;
            }
        }

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out float v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void Save()
        {
            if (EngineHost.PrefsFile == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(EngineHost.PrefsFile)));
            File.WriteAllLines(EngineHost.PrefsFile, Values.Select(kv => kv.Key + "\t" + kv.Value.ToString("R", CultureInfo.InvariantCulture)));
        }
        public static void DeleteAll()
        {
            values.Clear();
            loaded = true;
        }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1920x1080 here, whatever the window; Unity reports the actual size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        private readonly int handle;
        public string name { get; }
        internal Scene(int handle, string name) { this.handle = handle; this.name = name; }
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Engine.activeScene, Engine.activeSceneName);
        public static void LoadScene(string sceneName)
        {
            if (!Engine.buildList.ContainsKey(sceneName)) Debug.LogError("Scene '" + sceneName + "' is not in the build list.");
            else Engine.pendingLoad = sceneName;
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        private bool now, before;
        public bool isPressed => now;
        public bool wasPressedThisFrame => now && !before;
        internal void Set(bool pressed) { before = now; now = pressed; }
    }
    public class KeyControl : ButtonControl { }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        private readonly Dictionary<string, KeyControl> keys = new Dictionary<string, KeyControl>();
        private KeyControl Key(string name) => keys.TryGetValue(name, out KeyControl k) ? k : keys[name] = new KeyControl();
        internal void NextFrame(ICollection<string> held)
        {
            foreach (string name in held) Key(name);
            foreach (KeyValuePair<string, KeyControl> k in keys) k.Value.Set(held.Contains(k.Key));
        }
        public KeyControl eKey => Key("e");
        public KeyControl qKey => Key("q");
        public KeyControl wKey => Key("w");
        public KeyControl aKey => Key("a");
        public KeyControl sKey => Key("s");
        public KeyControl dKey => Key("d");
        public KeyControl digit1Key => Key("1");
        public KeyControl digit2Key => Key("2");
        public KeyControl spaceKey => Key("space");
        public KeyControl escapeKey => Key("escape");
    }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control delta { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
        internal void NextFrame(Vector2 move, bool click)
        {
            delta.value = move;
            leftButton.Set(click);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        /// <summary>
        /// Nothing in this stub invokes onClick; in Unity a click on the button calls its
        /// listeners.
        /// </summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
