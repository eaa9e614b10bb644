// Stand-in for the Unity engine's player loop (UnityEngine): Host runs one frame of messages as
// Unity would (Start, Update, coroutines, LateUpdate, camera messages, OnGUI, OnDrawGizmos, then
// the frame's destroys and a pending level load), and Application, Resources, Time, Screen and
// Debug give the scripts what the host knows. Levels and resources are registered by the start
// (example/), since the scene files Unity would load are not rebuilt.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// The same two blank textures go to every OnRenderImage. Unity passes the image the camera
        /// has just rendered and shows what the script writes to the destination.
        /// </summary>
        static readonly RenderTexture source = new RenderTexture(Screen.width, Screen.height, 24);
        static readonly RenderTexture destination = new RenderTexture(Screen.width, Screen.height, 24);
        static double lastFrame = -1;

        internal static List<GameObject> Alive() { return objects.Where(g => !g.destroyed).ToList(); }

        static MethodInfo Message(Type type, string name, int arguments)
        {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (!messages.TryGetValue(key, out found))
            {
                for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments);
                }
                messages[key] = found;
            }
            return found;
        }

        /// <summary>Calls the message if the script has it; an exception is logged and the frame goes on.</summary>
        static void Send(MonoBehaviour target, string message, params object[] arguments)
        {
            MethodInfo method = Message(target.GetType(), message, arguments.Length);
            if (method == null) return;
            try
            {
                method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Awake(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || b.awoken) return;
            b.awoken = true;
            // No OnEnable follows Awake in this stub, whereas Unity calls OnEnable right after
            // Awake on an enabled script.
            Send(b, "Awake");
        }

        /// <summary>Wakes every component of an object that has become active, and of its active children.</summary>
        internal static void Awaken(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (go.activeInHierarchy) Awake(c);
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                if (child.activeInHierarchy) Awaken(child);
            }
        }

        internal static bool Step(Coroutine co)
        {
            try
            {
                return co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        static bool Runs(MonoBehaviour b) { return b.enabled && !b.destroyed && b.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Live()
        {
            return Alive().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Live())
            {
                if (Runs(b) && b.started) Send(b, message);
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = lastFrame < 0 ? 1f / 60f : (float)Math.Min(now - lastFrame, 1.0 / 3.0);
            lastFrame = now;
            Input.BeginFrame();
            GUI.BeginFrame();
            foreach (MonoBehaviour b in Live())
            {
                if (Runs(b) && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Broadcast("Update");
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy || !Step(co)) coroutines.Remove(co);
            }
            Broadcast("LateUpdate");
            foreach (Camera cam in Alive().Where(g => g.activeInHierarchy).Select(g => g.camera).Where(c => c != null && c.enabled))
            {
                foreach (MonoBehaviour b in cam.gameObject.components.OfType<MonoBehaviour>().Where(b => Runs(b) && b.started).ToList())
                {
                    Send(b, "OnPreRender");
                    Send(b, "OnRenderImage", source, destination);
                }
            }
            Broadcast("OnGUI");
            GUI.EndFrame();
            // This is sent every frame here, whereas Unity sends OnDrawGizmos only in the editor,
            // when gizmos are shown.
            Broadcast("OnDrawGizmos");
            Input.EndFrame();
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            string level = Application.pendingLevel;
            if (level != null)
            {
                Application.pendingLevel = null;
                foreach (GameObject g in Alive().Where(g => g.transform.parent == null && !g.keepOnLoad)) DestroyNow(g);
                Application.Build(level);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            var component = obj as Component;
            if (go != null)
            {
                while (go.transform.childCount > 0) DestroyNow(go.transform.GetChild(0).gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                go.transform.Attach(null);
                go.transform.destroyed = true;
                objects.Remove(go);
            }
            else if (component != null && !(component is Transform))
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null && b.awoken) Send(b, "OnDestroy");
            c.destroyed = true;
        }

        /// <summary>Destroys every object and forgets the levels, resources, input and clicks: a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Alive().Where(g => g.transform.parent == null)) DestroyNow(g);
            destroyQueue.Clear();
            coroutines.Clear();
            Application.Clear();
            Resources.registry.Clear();
            Input.Clear();
            GUI.Clear();
            lastFrame = -1;
        }

        /// <summary>Each object: path, active, position and components with a short state; alike leaves are counted.</summary>
        public static string Tree()
        {
            var text = new StringBuilder();
            foreach (GameObject g in Alive().Where(g => g.transform.parent == null)) Describe(g, "", 1, text);
            return text.ToString();
        }

        static void Describe(GameObject go, string path, int count, StringBuilder text)
        {
            path += go.name;
            text.AppendFormat("{0}{1} [{2}] {3} {4}\n", path, count > 1 ? " x" + count : "", go.activeSelf ? "active" : "inactive",
                go.transform.position, string.Join(", ", go.components.Select(State)));
            for (int i = 0; i < go.transform.childCount; )
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                int same = 1;
                while (child.transform.childCount == 0 && i + same < go.transform.childCount
                    && go.transform.GetChild(i + same).name == child.name && go.transform.GetChild(i + same).childCount == 0) same++;
                Describe(child, path + "/", same, text);
                i += same;
            }
        }

        static string State(Component c)
        {
            string name = c.GetType().Name;
            var renderer = c as Renderer;
            if (renderer != null) return name + (renderer.enabled ? "(on)" : "(off)");
            var filter = c as MeshFilter;
            if (filter != null) return name + (filter.mesh == null ? "(no mesh)" : "(" + filter.mesh.vertexCount + " verts)");
            var behaviour = c as Behaviour;
            return behaviour != null && !behaviour.enabled ? name + "(off)" : name;
        }
    }

    public static class Application
    {
        static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        internal static string pendingLevel;

        public static string loadedLevelName { get; private set; }

        /// <summary>Registers what builds a level: the host's part, in place of a scene file.</summary>
        public static void RegisterLevel(string name, Action build) { levels[name] = build; }

        /// <summary>The level is loaded at the end of the frame.</summary>
        public static void LoadLevel(string name) { pendingLevel = name; }

        internal static void Build(string name)
        {
            Action build;
            if (!levels.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered");
                return;
            }
            loadedLevelName = name;
            build();
        }

        internal static void Clear()
        {
            levels.Clear();
            pendingLevel = null;
            loadedLevelName = null;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) { registry[path] = asset; }

        public static Object Load(string path)
        {
            Object asset;
            return registry.TryGetValue(path, out asset) ? asset : null;
        }
    }

    public static class Time
    {
        /// <summary>Real seconds since the last frame, at most a third of a second.</summary>
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1280×720 here, whereas Unity gives the real window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    /// <summary>The engine's log, on standard error: each distinct message once, as the console's Collapse shows it.</summary>
    public static class Debug
    {
        static readonly HashSet<string> printed = new HashSet<string>();

        static void Write(string kind, object message)
        {
            string line = kind + ": " + message;
            lock (printed)
            {
                if (printed.Add(line)) Console.Error.WriteLine(line);
            }
        }

        public static void Log(object message) { Write("Log", message); }
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
    }
}
