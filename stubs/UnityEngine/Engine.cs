// Stand-in for Unity's player loop: the loaded scene, Awake/Start/Update, coroutines, Invoke,
// Instantiate, Destroy and scene loading. The host drives it with Step (one frame) or Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps one scene as a list of GameObjects: LoadNow runs a scene's build function while Added
    /// queues new components, then wakes that queue in execution order. Each Step starts, updates,
    /// resumes coroutines, fires invokes and destroys queued objects, in that order. Only Awake,
    /// Start, Update and OnApplicationPause are ever sent, so scripts get no OnEnable, OnDisable,
    /// OnDestroy, LateUpdate or FixedUpdate, unlike in Unity.
    /// </summary>
    public static class Engine
    {
        enum Phase { None, Building, Awaking }

        internal class InvokeEntry { public MonoBehaviour owner; public string method; public double time; public float rate; }

        /// <summary>Where the stand-ins print what a player would see or what the game logs.</summary>
        public static TextWriter Out = Console.Out;
        /// <summary>Exceptions thrown by scripts; Unity logs them and goes on, and so does this loop.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        internal static List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<Object, double>> destroyLater = new List<KeyValuePair<Object, double>>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static double now;
        internal static float delta;
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        public static int frameCount { get; private set; }
        public static bool quitRequested { get; set; }

        static Phase phase = Phase.None;
        static List<Component> awakeQueue = new List<Component>();
        static readonly Dictionary<Type, int> order = new Dictionary<Type, int>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static int pendingScene = -1;
        static bool inFrame;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Called after every frame; the host prints what changed on screen.</summary>
        public static Action afterFrame;
        /// <summary>The objects of the loaded scene, in the order they were made.</summary>
        public static IEnumerable<GameObject> SceneObjects { get { return objects.ToList(); } }

        public static void Print(string line) { Out.WriteLine(line); Out.Flush(); }

        /// <summary>Script execution order, as set in Unity's project settings: lower wakes first.</summary>
        public static void SetExecutionOrder(Type type, int value) { order[type] = value; }

        /// <summary>Adds a scene to the build list; its index is the order of adding.</summary>
        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
        internal static string SceneName(int index) { return scenes[index].Key; }

        /// <summary>Takes a built object out of the scene: it becomes an asset that only Instantiate copies.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
            {
                g.isAsset = true;
                objects.Remove(g);
                foreach (Component c in g.components) awakeQueue.Remove(c);
            }
            return go;
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject g in Subtree(child.gameObject)) yield return g;
        }

        internal static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? "/" + go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (phase == Phase.Building) awakeQueue.Add(c);
            else if (c.gameObject.activeInHierarchy) Awake(c);
        }

        internal static void Activated(GameObject go)
        {
            if (phase == Phase.Building || go.isAsset) return;
            foreach (GameObject g in Subtree(go))
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToList()) Awake(c);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>())
                    foreach (Coroutine c in mb.coroutines.ToList()) Stop(c);
        }

        static void Awake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Call(mb, "Awake");
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            methods[key] = found;
            return found;
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Calls a message method (Awake, Start, Update, OnApplicationPause) if the script has one.</summary>
        static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Print("[exception] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---------------------------------------------------------------- coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Print("[error] Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            running.Add(c);
            Resume(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines.Remove(c);
            running.Remove(c);
        }

        static void Resume(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Report(ex); Stop(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitingOn = y;
                c.resumeFrame = frameCount + 1;
                c.resumeTime = y is WaitForSeconds w ? (float)(now + w.seconds) : 0f;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.done || frameCount < c.resumeFrame || now < c.resumeTime) return false;
            if (c.waitingOn is AsyncOperation op) return op.isDone;
            if (c.waitingOn is Coroutine other) return other.done;
            return true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = now + time, rate = rate });
        }

        // ---------------------------------------------------------------- the frame

        /// <summary>Runs one frame that lasts deltaTime seconds of game time.</summary>
        public static void Step(float deltaTime)
        {
            inFrame = true;
            frameCount++;
            delta = deltaTime;
            now += deltaTime;

            foreach (MonoBehaviour mb in Behaviours())
                if (mb.awoken && !mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
                }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update");

            foreach (Coroutine c in running.ToList())
                if (Ready(c)) Resume(c);

            foreach (InvokeEntry i in invokes.ToList())
            {
                if (i.time > now || !invokes.Contains(i)) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.rate > 0) i.time += i.rate; else invokes.Remove(i);
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
                try { m.Invoke(i.owner, null); }
                catch (TargetInvocationException e) { Report(e.InnerException); }
            }

            EndOfFrame();
            inFrame = false;
            if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadNow(s); }
            if (afterFrame != null) afterFrame();
        }

        /// <summary>Runs frames for the given seconds of real time at the target frame rate.</summary>
        public static void Run(double seconds)
        {
            double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Stopwatch sw = Stopwatch.StartNew();
            double last = 0;
            while (!quitRequested && sw.Elapsed.TotalSeconds < seconds)
            {
                double t = sw.Elapsed.TotalSeconds;
                Step((float)Math.Max(t - last, frame));
                last = t;
                double rest = frame - (sw.Elapsed.TotalSeconds - t);
                if (rest > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }

        /// <summary>The scene's scripts in execution order, then in the order they were made.</summary>
        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToList())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            return list.OrderBy(Order).ToList();
        }

        static int Order(Component c) { return order.TryGetValue(c.GetType(), out int o) ? o : 0; }

        static void EndOfFrame()
        {
            destroyQueue.AddRange(destroyLater.Where(d => d.Value <= now).Select(d => d.Key));
            destroyLater.RemoveAll(d => d.Value <= now);
            foreach (Object o in destroyQueue.ToList())
            {
                if (o is GameObject go)
                {
                    if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                    foreach (GameObject g in Subtree(go)) Kill(g);
                }
                else if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                    KillComponent(c);
                }
            }
            destroyQueue.Clear();
            Input.EndFrame();
            PlayerPrefs.Flush();
        }

        static void Kill(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (Component c in g.components) KillComponent(c);
        }

        static void KillComponent(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                foreach (Coroutine co in mb.coroutines.ToList()) Stop(co);
                invokes.RemoveAll(i => i.owner == mb);
            }
        }

        /// <summary>Sends OnApplicationPause to every active script, as a device pause or resume does.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.isActiveAndEnabled) Call(mb, "OnApplicationPause", paused);
        }

        // ---------------------------------------------------------------- scenes

        internal static void RequestScene(int index)
        {
            // Outside a frame the new scene is built before this returns, whereas Unity's
            // LoadScene always finishes in a later frame.
            if (inFrame) pendingScene = index; else LoadNow(index);
        }

        static void LoadNow(int index)
        {
            foreach (GameObject go in objects.ToList())
                if (!go.transform.root.gameObject.keepOnLoad) Kill(go);
            invokes.RemoveAll(i => i.owner.destroyed);
            phase = Phase.Building;
            awakeQueue = new List<Component>();
            try { scenes[index].Value(); }
            finally
            {
                phase = Phase.Awaking;
                List<Component> queue = awakeQueue.OrderBy(Order).ToList();
                foreach (Component c in queue)
                    if (!c.destroyed && c.gameObject.activeInHierarchy) Awake(c);
                phase = Phase.None;
            }
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            if (parent != null) root.transform.SetParentRaw(parent);
            List<GameObject> made = Subtree(root).ToList();
            objects.AddRange(made);
            if (phase == Phase.Building) { foreach (GameObject g in made) awakeQueue.AddRange(g.components); }
            else if (root.activeInHierarchy) Activated(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject go, Dictionary<Object, Object> map)
        {
            Transform t = (Transform)Activator.CreateInstance(go.transform.GetType(), true);
            GameObject clone = new GameObject(go.name, t) { tag = go.tag };
            clone.SetActiveRaw(go.activeSelf);
            clone.Attach(t);
            map[go] = clone;
            map[go.transform] = t;
            foreach (Component c in go.components)
            {
                if (c == go.transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in go.transform.children)
                CloneTree(child.gameObject, map).transform.SetParentRaw(t);
            return clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Assembly engine = typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool serialized = t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (!serialized) continue;
                    // Only Object references and arrays of Objects are remapped onto the copy; any
                    // other reference value, such as a List or a serializable class, ends up
                    // shared between original and clone, whereas Unity's Instantiate gives the
                    // clone its own copy.
                    object v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                    {
                        Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++)
                        {
                            object e = a.GetValue(i);
                            copy.SetValue(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e, i);
                        }
                        v = copy;
                    }
                    f.SetValue(to, v);
                }
        }
    }
}
