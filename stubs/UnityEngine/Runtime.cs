// Stand-in for the Unity engine (UnityEngine): the frame loop (EngineRuntime), scenes, coroutines, Time, wiring of null fields, messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's main loop for hosts and tests: scene table, frames, objects and the log.
    /// </summary>
    public static class EngineRuntime
    {
        /// <summary>Length of one frame in seconds; Time.deltaTime is FrameTime * Time.timeScale.</summary>
        public const float FrameTime = 1f / 30f;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static string pendingLoad;
        static List<GameObject> building;
        static List<Component> deferredAwake;

        /// <summary>Above zero while a prefab asset is being built: new objects are assets.</summary>
        internal static int assetDepth;
        internal static int frame;
        internal static double gameTime;

        /// <summary>Every Debug.Log line (LogError lines start with "Error: ").</summary>
        public static List<string> Log { get; } = new List<string>();

        /// <summary>The name of the scene loaded last.</summary>
        public static string CurrentScene { get; private set; }

        /// <summary>Raised after each scene is built, wired and awoken.</summary>
        public static event Action<string> SceneLoaded;

        /// <summary>Every live scene object, active or not.</summary>
        public static IEnumerable<GameObject> AllObjects => SceneObjects();

        /// <summary>Adds or replaces a scene in the table; build creates its objects.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>
        /// Ends the current scene (every object not kept by DontDestroyOnLoad is destroyed) and builds the named one:
        /// builder, wiring, Awake, then SceneLoaded. An unknown name logs an error and changes nothing.
        /// </summary>
        public static void LoadSceneNow(string name)
        {
            if (name == null || !scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the scene table.");
                return;
            }
            pendingLoad = null;
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform.parent == null && !go.dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            CurrentScene = name;
            List<Component> toAwake;
            building = new List<GameObject>();
            deferredAwake = new List<Component>();
            try
            {
                build();
                Wire(building.SelectMany(g => g.components).ToList(), SceneObjects().ToList(), null);
            }
            finally
            {
                toAwake = deferredAwake;
                building = null;
                deferredAwake = null;
            }
            foreach (Component c in toAwake)
            {
                if (!c.destroyed && c.owner.activeInHierarchy)
                {
                    Awake(c);
                }
            }
            SceneLoaded?.Invoke(name);
        }

        internal static void QueueLoad(string name)
        {
            if (name == null || !scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the scene table.");
                return;
            }
            pendingLoad = name;
        }

        /// <summary>
        /// One frame: Start for new behaviours, Update, coroutines, LateUpdate, trigger enter/exit, end-of-frame
        /// destroys, then a pending Application.LoadLevel.
        /// </summary>
        public static void Step()
        {
            frame++;
            gameTime += Time.deltaTime;

            for (int pass = 0; pass < 10; pass++)
            {
                MonoBehaviour[] pending = Behaviours().Where(b => !b.started && Runs(b)).ToArray();
                if (pending.Length == 0)
                {
                    break;
                }
                foreach (MonoBehaviour b in pending)
                {
                    if (b.started || !Runs(b))
                    {
                        continue;
                    }
                    Awake(b);
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine)
                    {
                        StartCoroutine(b, routine);
                    }
                }
            }

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Runs(b))
                {
                    Call(b, "Update");
                }
            }

            StepCoroutines();

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Runs(b))
                {
                    Call(b, "LateUpdate");
                }
            }

            // Trigger enter and exit messages come after LateUpdate here. In Unity they are sent
            // during the physics step, which runs before Update in the same frame.
            Physics.StepTriggers();
            FlushDestroys();

            if (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                LoadSceneNow(name);
            }
        }

        /// <summary>Runs as many frames as fit in the given seconds (FrameTime each, whatever the time scale).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Destroys every object (kept ones too), clears the runtime's state and the log, sets time 0 and time scale 1,
        /// seeds Random and reloads PlayerPrefs. The scene table is kept.
        /// </summary>
        public static void Reset(int seed = 0)
        {
            foreach (GameObject go in objects)
            {
                MarkDestroyed(go);
            }
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            Resources.Clear();
            Physics.Clear();
            Input.Clear();
            pendingLoad = null;
            building = null;
            deferredAwake = null;
            assetDepth = 0;
            frame = 0;
            gameTime = 0;
            Time.timeScale = 1f;
            Random.Generator = new System.Random(seed);
            PlayerPrefs.Reload();
            CurrentScene = null;
            Log.Clear();
        }

        internal static GameObject[] SceneObjects() => objects.Where(o => !o.destroyed).ToArray();

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.owner.activeInHierarchy;

        // ---- objects ----

        internal static void RegisterObject(GameObject go)
        {
            if (assetDepth > 0)
            {
                go.isAsset = true;
                return;
            }
            objects.Add(go);
            building?.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.owner.isAsset)
            {
                return;
            }
            if (deferredAwake != null)
            {
                deferredAwake.Add(c);
            }
            else if (c.owner.activeInHierarchy)
            {
                Awake(c);
            }
        }

        /// <summary>Awake for every not yet awoken component in the active part of the subtree.</summary>
        internal static void AwakeTree(GameObject root)
        {
            if (root.isAsset)
            {
                return;
            }
            if (deferredAwake != null)
            {
                deferredAwake.AddRange(root.GetComponentsInChildren<Component>().Where(c => !c.awoken && !deferredAwake.Contains(c)));
                return;
            }
            foreach (Component c in root.GetComponentsInChildren<Component>())
            {
                if (!c.destroyed && !c.awoken && c.owner.activeInHierarchy)
                {
                    Awake(c);
                }
            }
        }

        static void Awake(Component c)
        {
            if (c.awoken)
            {
                return;
            }
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                Call(mb, "Awake");
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject g && g.isAsset || obj is Component c && c.owner.isAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                return;
            }
            if (!pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        static void FlushDestroys()
        {
            Object[] batch = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object obj in batch)
            {
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.SetParentRaw(null);
                MarkDestroyed(go);
                objects.RemoveAll(o => o.destroyed);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    DestroyNow(c.owner);
                    return;
                }
                c.owner.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        // ---- messages ----

        static MethodInfo[] Methods(Type type, string name)
        {
            if (!methodCache.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
                }
                found = list.ToArray();
                methodCache[(type, name)] = found;
            }
            return found;
        }

        /// <summary>Calls a parameterless method by name, if there is one; returns its result.</summary>
        static object Call(MonoBehaviour b, string name)
        {
            foreach (MethodInfo m in Methods(b.GetType(), name))
            {
                if (m.GetParameters().Length == 0)
                {
                    return Invoke(b, m, null);
                }
            }
            return null;
        }

        /// <summary>Calls the named method with the value (or without it, if the method takes none). True if found.</summary>
        internal static bool InvokeMessage(MonoBehaviour b, string name, object value)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in Methods(b.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    none ??= m;
                }
                else if (value != null && TryCoerce(value, ps[0].ParameterType, out object arg))
                {
                    Invoke(b, m, new[] { arg });
                    return true;
                }
            }
            if (none != null)
            {
                Invoke(b, none, null);
                return true;
            }
            if (value == null)
            {
                foreach (MethodInfo m in Methods(b.GetType(), name))
                {
                    Type p = m.GetParameters()[0].ParameterType;
                    Invoke(b, m, new[] { p.IsValueType ? Activator.CreateInstance(p) : null });
                    return true;
                }
            }
            return false;
        }

        static bool TryCoerce(object value, Type type, out object result)
        {
            result = value;
            if (type.IsInstanceOfType(value))
            {
                return true;
            }
            if (value is IConvertible && (type.IsPrimitive || type.IsEnum))
            {
                try
                {
                    result = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e, b.GetType().Name + "." + m.Name);
                return null;
            }
        }

        static void LogException(Exception e, string where)
        {
            string frameLine = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + " (in " + where + (frameLine != null ? "; " + frameLine : "") + ")");
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            var c = new Coroutine { owner = owner, lastFrame = frame };
            if (!owner.owner.activeInHierarchy || owner.owner.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == owner)
                {
                    c.done = true;
                }
            }
        }

        static void StepCoroutines()
        {
            bool progressed = true;
            for (int pass = 0; progressed && pass < 5; pass++)
            {
                progressed = false;
                for (int i = 0; i < coroutines.Count; i++)
                {
                    Coroutine c = coroutines[i];
                    if (c.done || c.lastFrame == frame)
                    {
                        continue;
                    }
                    if (c.owner == null || !c.owner.owner.activeInHierarchy)
                    {
                        c.done = true;
                        continue;
                    }
                    if (c.waitingFor != null && !c.waitingFor.done || c.resumeAt > gameTime + 1e-6)
                    {
                        continue;
                    }
                    c.lastFrame = frame;
                    Advance(c);
                    progressed = true;
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs the coroutine to its next yield: null or any plain value waits a frame.</summary>
        static void Advance(Coroutine c)
        {
            c.resumeAt = -1;
            c.waitingFor = null;
            while (c.stack.Count > 0 && !c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e, c.owner.GetType().Name + " coroutine");
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        c.resumeAt = gameTime + w.seconds;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.done)
                        {
                            continue;
                        }
                        c.waitingFor = other;
                        return;
                    default:
                        return;
                }
            }
            c.done = true;
        }

        // ---- wiring ----

        /// <summary>
        /// Fills each still-null public field of a GameObject/Component type (or null elements of arrays of them;
        /// element i looks for "field" + i) with the object of that name carrying the type, found first below the
        /// component's object and then in scope; failing that, when the type is GameObject, a UnityEngine type or a
        /// [Placeholder] type, with a new blank child named like the field. Null public arrays and lists become empty.
        /// Fields with [HideInInspector] or [NonSerialized] and the entries of skip are left alone.
        /// </summary>
        /// <summary>Wires a component made after its scene was built (a host's pressed button) against the whole scene.</summary>
        public static void Wire(Component component)
        {
            Wire(new List<Component> { component }, AllObjects.ToList(), null);
        }

        /// <summary>
        /// Unity does not fill null reference fields by name at runtime, and it does not create
        /// child objects for them either. Such fields stay as the serialized data left them, so
        /// this wiring, with its placeholder children, has no counterpart there.
        /// </summary>
        internal static void Wire(List<Component> targets, List<GameObject> scope, HashSet<(Component, string)> skip)
        {
            var queue = new Queue<(Component, int)>(targets.Select(c => (c, 0)));
            while (queue.Count > 0)
            {
                (Component c, int depth) = queue.Dequeue();
                if (c.destroyed || c is Transform)
                {
                    continue;
                }
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), true)
                        || skip != null && skip.Contains((c, f.Name)))
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    if (ft.IsArray && ft.GetArrayRank() == 1)
                    {
                        var arr = (Array)f.GetValue(c);
                        if (arr == null)
                        {
                            f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        }
                        else if (IsWirable(ft.GetElementType()))
                        {
                            for (int i = 0; i < arr.Length; i++)
                            {
                                if (arr.GetValue(i) as Object == null)
                                {
                                    arr.SetValue(Resolve(c, f.Name + i, ft.GetElementType(), scope, depth, queue), i);
                                }
                            }
                        }
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        if (f.GetValue(c) == null)
                        {
                            f.SetValue(c, Activator.CreateInstance(ft));
                        }
                    }
                    else if (IsWirable(ft) && f.GetValue(c) as Object == null)
                    {
                        object v = Resolve(c, f.Name, ft, scope, depth, queue);
                        if (v != null)
                        {
                            f.SetValue(c, v);
                        }
                    }
                }
            }
        }

        static bool IsWirable(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        static object Resolve(Component c, string name, Type type, List<GameObject> scope, int depth, Queue<(Component, int)> queue)
        {
            object found = FindNamed(c.owner, name, type, scope);
            if (found != null || depth >= 3 || !CanPlaceholder(type))
            {
                return found;
            }
            var child = new GameObject(name) { wiringCreated = true, layer = c.owner.layer };
            child.transform.SetParentRaw(c.transform);
            if (type == typeof(GameObject))
            {
                return child;
            }
            if (type == typeof(Transform))
            {
                return child.transform;
            }
            Component added = child.AddComponent(type);
            foreach (Component extra in child.components)
            {
                queue.Enqueue((extra, depth + 1));
            }
            return added;
        }

        static bool CanPlaceholder(Type t)
        {
            if (t == typeof(GameObject) || t == typeof(Transform))
            {
                return true;
            }
            if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
            {
                return false;
            }
            return t.Namespace == "UnityEngine" || t.IsDefined(typeof(PlaceholderAttribute), true);
        }

        static object FindNamed(GameObject owner, string name, Type type, List<GameObject> scope)
        {
            var below = new Queue<Transform>(owner.transform.children);
            while (below.Count > 0)
            {
                Transform t = below.Dequeue();
                object match = Match(t.gameObject, name, type);
                if (match != null)
                {
                    return match;
                }
                foreach (Transform child in t.children)
                {
                    below.Enqueue(child);
                }
            }
            foreach (GameObject go in scope)
            {
                object match = Match(go, name, type);
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }

        static object Match(GameObject go, string name, Type type)
        {
            if (go.destroyed || go.wiringCreated || go.name != name)
            {
                return null;
            }
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }
    }

    /// <summary>A running coroutine; yield it to wait until it finishes.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal double resumeAt = -1;
        internal Coroutine waitingFor;
        internal int lastFrame;

        internal Coroutine()
        {
        }
    }

    /// <summary>Yield it in a coroutine to wait that many seconds of scaled game time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Game time: a fixed step per frame, scaled by timeScale.</summary>
    public static class Time
    {
        /// <summary>
        /// In Unity deltaTime is the measured length of the last frame times timeScale, so it
        /// varies from frame to frame. Here every frame counts as exactly FrameTime.
        /// </summary>
        public static float deltaTime => EngineRuntime.FrameTime * timeScale;

        public static float time => (float)EngineRuntime.gameTime;

        public static float timeScale { get; set; } = 1f;
    }
}
