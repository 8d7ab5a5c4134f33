// Stand-in for the Unity engine: the player loop (life cycle, frames, coroutines, copies, destruction) and its host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>What the host program drives: scenes, prefabs and frames.</summary>
    public static class Engine
    {
        /// <summary>Where every log line goes.</summary>
        public static Action<string> Log = Console.WriteLine;
        /// <summary>Builds scene number n again after SceneManager.LoadScene(n).</summary>
        public static Action<int> SceneLoader;

        internal static readonly List<Object> objects = new List<Object>();
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static double now;
        internal static int pendingScene = -1;
        static double accumulator;
        static int frame, nextOrder, sceneStart;
        static bool building;

        /// <summary>The live root objects (not destroyed, not prefabs) in creation order.</summary>
        public static IEnumerable<GameObject> Roots =>
            gameObjects.Where(g => !g.destroyed && !g.isPrefab && g.transform.parentT is null).ToList();

        public static void Seed(int seed) => Random.rng = new System.Random(seed);

        /// <summary>Destroys every object at once and sets time, input, screen and the services back to their start.</summary>
        public static void Reset()
        {
            DestroyAll();
            foreach (var o in objects) o.destroyed = true;
            objects.Clear(); gameObjects.Clear(); components.Clear();
            now = accumulator = 0; frame = 0; pendingScene = -1; building = false;
            Time.dt = Time.udt = 0; Time.timeScale = 1; Time.fixedStep = false;
            Input.Clear();
            Application.openedURLs.Clear();
            Screen.SetResolution(720, 1280, true);
            Social.ResetState();
            Analytics.Analytics.events.Clear();
            GoogleMobileAds.Api.RewardBasedVideoAd.ResetInstance();
            TS_CPSManager.instance = null;
        }

        /// <summary>Objects made until EndScene belong to the scene: they wake up in EndScene, not as they are made.</summary>
        public static void BeginScene() { building = true; sceneStart = nextOrder; }
        /// <summary>OnValidate on everything made since BeginScene, then Awake on what is active and not a prefab.</summary>
        public static void EndScene()
        {
            building = false;
            var made = components.Where(c => c.order >= sceneStart && !c.destroyed).ToList();
            // OnValidate is sent here when a scene is built, while Unity calls it only in the
            // editor and not in a player.
            foreach (var c in made) Send(c, "OnValidate");
            foreach (var c in made) if (!c.destroyed && c.go.live) Wake(c);
        }

        /// <summary>Marks root and everything under it (now or later) as a prefab asset.</summary>
        public static void MakePrefab(GameObject root) => root.prefabRoot = true;

        /// <summary>One frame of 1/60 s: Start, fixed steps with physics, Update, coroutines, then the end of the frame.</summary>
        public static void Frame()
        {
            frame++;
            // Every frame lasts exactly 1/60 s of unscaled time, unlike Unity, where frame time
            // varies with the device.
            Time.udt = 1f / 60f;
            double dt = Time.timeScale / 60.0;
            Time.dt = (float)dt;
            for (int i = 0; i < components.Count; i++) TryStart(components[i]);
            for (accumulator += dt; accumulator >= 0.02 - 1e-9; accumulator -= 0.02)
            {
                Time.fixedStep = true;
                RunAll("FixedUpdate");
                Physics.Step(0.02f);
                Time.fixedStep = false;
            }
            // Only Update follows the fixed steps; Unity would also send LateUpdate after the
            // coroutines below resume.
            RunAll("Update");
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.resumeFrame <= frame && now >= co.resumeTime - 1e-6 && (co.waitFor == null || co.waitFor.done))
                    Step(co);
            double end = now + dt;
            var due = destroys.Where(d => d.due <= end + 1e-6).ToList();
            destroys.RemoveAll(d => d.due <= end + 1e-6);
            foreach (var d in due) DestroyNow(d.obj);
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                DestroyAll();
                SceneLoader?.Invoke(index);
            }
            Input.EndFrame();
            objects.RemoveAll(o => o.destroyed);
            gameObjects.RemoveAll(o => o.destroyed);
            components.RemoveAll(o => o.destroyed);
            coroutines.RemoveAll(c => c.done);
            now = end;
        }

        static void DestroyAll()
        {
            foreach (var g in gameObjects.ToArray()) DestroyNow(g);
            coroutines.Clear(); destroys.Clear(); Physics.contacts.Clear();
        }

        static bool Runnable(Component c) => c is MonoBehaviour m && !m.destroyed && m.awoken && m.enabled && m.go.live;
        static void TryStart(Component c)
        {
            if (!Runnable(c) || c.started) return;
            c.started = true;
            Send(c, "Start");
        }
        static void RunAll(string message)
        {
            foreach (var c in components.ToArray())
            {
                TryStart(c);
                if (Runnable(c)) Send(c, message);
            }
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            if (methods.TryGetValue((t, name, args), out var found)) return found;
            for (var k = t; found == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                found = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[(t, name, args)] = found;
        }
        /// <summary>Calls a script message (private ones too) if the script has it; exceptions are logged.</summary>
        internal static void Send(Component c, string name, object arg = null)
        {
            if (c is not MonoBehaviour) return;
            var m = arg != null ? FindMethod(c.GetType(), name, 1) : null;
            object[] args = m != null ? new[] { arg } : null;
            m ??= FindMethod(c.GetType(), name, 0);
            if (m == null) return;
            try
            {
                if (m.Invoke(c, args) is IEnumerator e) StartCoroutine((MonoBehaviour)c, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
        internal static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- making, waking and activating ----
        internal static Component Attach(GameObject g, Component c, bool wake)
        {
            c.go = g;
            c.order = nextOrder++;
            g.comps.Add(c);
            components.Add(c);
            if (wake && !building && g.live) Wake(c);
            return c;
        }
        static void Wake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Send(c, "Awake");
        }
        static void WakeTree(GameObject g)
        {
            if (building) return;
            foreach (var c in g.comps.ToArray()) if (!c.destroyed && g.live) Wake(c);
            foreach (var t in g.transform.children.ToArray()) if (t.go.live) WakeTree(t.go);
        }
        /// <summary>After SetActive or SetParent: wakes what became active, stops coroutines of what became inactive.</summary>
        internal static void HierarchyChanged(GameObject g, bool wasActive)
        {
            bool active = g.activeInHierarchy;
            // Objects that become active are only woken. No OnEnable is sent on activation and no
            // OnDisable on deactivation, as Unity would send.
            if (!wasActive && active && g.live) WakeTree(g);
            if (wasActive && !active)
                foreach (var co in coroutines) if (!co.owner.go.activeInHierarchy) co.done = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                var copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(src, null, map, pairs);
            foreach (var (a, b) in pairs) CopyFields(a, b, a.GetType(), map, 0);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = position ?? src.transform.position;
            root.transform.localRotation = position.HasValue ? rotation : src.transform.rotation;
            if (root.live) WakeTree(root);
            return map[original];
        }
        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, hideFlags = s.hideFlags };
            g.SetActive(s.activeSelf);
            map[s] = g;
            if (parent is not null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
            foreach (var c in s.comps)
            {
                if (c.destroyed) continue;
                var n = c is Transform ? g.transform : Attach(g, (Component)Activator.CreateInstance(c.GetType(), true), false);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var t in s.transform.children) CloneTree(t.go, g.transform, map, pairs);
            return g;
        }
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;
        static bool Marked(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.FullName.StartsWith("System.");
        /// <summary>Whether Unity's serializer would store a script field of this type.</summary>
        static bool SerType(Type t, bool inner = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !inner && t.GetArrayRank() == 1 && SerType(t.GetElementType(), true);
            if (IsList(t)) return !inner && SerType(t.GetGenericArguments()[0], true);
            if (IsEngine(t)) return t.IsValueType || Marked(t);
            return !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && Marked(t);
        }
        /// <summary>Copies fields as the serializer would: engine types whole, scripts' public and [SerializeField] ones.</summary>
        static void CopyFields(object src, object dst, Type t, Dictionary<Object, Object> map, int depth)
        {
            for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool engine = IsEngine(k);
                    if (!engine && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !SerType(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            if (!Marked(t) || (t.IsValueType && IsEngine(t))) return v;
            object copy = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, t, map, depth + 1);
            return copy;
        }

        // ---- Destroy ----
        internal static void QueueDestroy(Object o, float t)
        {
            if (o is null || o.destroyed) return;
            destroys.Add((o, t <= 0 ? double.MinValue : now + t));
        }
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var t in g.transform.children.ToArray()) DestroyNow(t.go);
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
                foreach (var c in g.comps) c.destroyed = true;
            }
            else if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            else if (o is Component c) c.go.comps.Remove(c);
            // No OnDestroy or OnDisable is sent to the destroyed scripts, unlike Unity.
            o.destroyed = true;
            foreach (var co in coroutines) if (co.owner.destroyed) co.done = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        /// <summary>Runs a coroutine to its next yield and notes what it waits for.</summary>
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Anything yielded other than an enumerator, a WaitForSeconds or a Coroutine
                // resumes on the next frame, while Unity gives its other yield instructions their
                // own points in the loop.
                co.resumeFrame = frame + 1;
                co.resumeTime = y is WaitForSeconds w ? now + w.seconds : double.MinValue;
                co.waitFor = y as Coroutine;
                return;
            }
        }
    }

    public static class Time
    {
        internal static float dt, udt;
        internal static bool fixedStep;
        /// <summary>Scaled seconds of this frame (the fixed step inside FixedUpdate).</summary>
        public static float deltaTime => fixedStep ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        /// <summary>
        /// Fixed at 0.02 s and read-only; Unity lets fixedDeltaTime be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        /// <summary>Scaled seconds since Engine.Reset, up to the start of this frame.</summary>
        public static float time => (float)Engine.now;
        public static float timeScale { get; set; } = 1;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Application
    {
        static string dataPath;
        public static readonly List<string> openedURLs = new List<string>();
        /// <summary>
        /// Always "1.0"; Unity's value comes from the project's player settings.
        /// </summary>
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>$BLADE_BOUNCER_DATA, or LocalApplicationData/BladeBouncer, unless set; made when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = dataPath ?? Environment.GetEnvironmentVariable("BLADE_BOUNCER_DATA");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BladeBouncer");
                Directory.CreateDirectory(p);
                return p;
            }
            // Settable here, though Unity's persistentDataPath is read-only.
            set => dataPath = value;
        }
        /// <summary>
        /// Only logs and records the URL; Unity would open it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); openedURLs.Add(url); }
    }

    public static class Debug
    {
        static string Text(object m) => m == null ? "Null" : Convert.ToString(m, CultureInfo.InvariantCulture);
        public static void Log(object message) => Engine.Log?.Invoke(Text(message));
        public static void LogWarning(object message) => Engine.Log?.Invoke("Warning: " + Text(message));
        public static void LogError(object message) => Engine.Log?.Invoke("Error: " + Text(message));
        /// <summary>Type, message and the stack without the reflection frames.</summary>
        public static void LogException(Exception exception) => Engine.Log?.Invoke(exception.GetType().Name + ": " + exception.Message +
            string.Concat((exception.StackTrace ?? "").Split('\n').Where(l => !l.Contains("System.Reflection") && !l.Contains("InvokeStub_")).Select(l => "\n" + l.TrimEnd())));
        /// <summary>
        /// Draws nothing; Unity shows the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>
    /// Only these four keys exist; Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode { None = 0, A = 97, D = 100, W = 119 }
    /// <summary>
    /// Only the position is kept; Unity's Touch also has a phase, a finger id and more.
    /// </summary>
    public struct Touch { public Vector2 position; }

    /// <summary>Keys and one finger, fed by the host; the finger also drives mouse button 0.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool touching, pressed;
        static Vector2 point;
        public static int touchCount => touching ? 1 : 0;
        public static Touch GetTouch(int index) =>
            touching && index == 0 ? new Touch { position = point } : throw new ArgumentException("Index out of bounds.");
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && touching;
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
        public static Vector3 mousePosition => point;

        /// <summary>Host: holds or releases a key; a press shows in GetKeyDown during the next frame.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (!held) Input.held.Remove(key);
            else if (Input.held.Add(key)) down.Add(key);
        }
        /// <summary>Host: puts the finger down or moves it to a screen position; null lifts it.</summary>
        public static void SetTouch(Vector2? position)
        {
            if (position is Vector2 p) { pressed |= !touching; touching = true; point = p; }
            else touching = false;
        }
        internal static void EndFrame() { down.Clear(); pressed = false; }
        internal static void Clear() { held.Clear(); EndFrame(); touching = false; point = default; }
    }

    public static class Resources
    {
        /// <summary>Every object not destroyed of that type: prefabs and inactive ones too.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.objects.Where(o => !o.destroyed && type.IsInstanceOfType(o)).ToArray();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of this frame everything is destroyed and Engine.SceneLoader builds the scene again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
