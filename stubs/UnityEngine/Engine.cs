// Stand-in for the Unity engine: the host part. It keeps the scene's objects, runs the frame loop
// (lifecycle messages, coroutines, destroys, level loads), registers scene builders and resources,
// and injects input (taps on objects, keys) as a player would give it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DefaultDelta = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<string> SceneNames = new List<string>();
        private static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly List<Action> pendingInput = new List<Action>();
        private static string pendingLevel;
        private static bool inFrame;

        /// <summary>Every line the game logged (Debug.Log, LogWarning, LogError), in order.</summary>
        public static readonly List<string> Logs = new List<string>();

        /// <summary>Exceptions thrown by game code inside the frame loop (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Every scene name asked for through Application.LoadLevel, loaded or not.</summary>
        public static readonly List<string> LevelRequests = new List<string>();

        /// <summary>Whether log lines are also written to the console.</summary>
        public static bool EchoLog = true;

        public static int FrameCount { get; private set; }

        /// <summary>Set by the NGUI stand-in: whether a tapped object is an NGUI widget.</summary>
        public static Func<GameObject, bool> IsUIObject = go => false;

        /// <summary>Set by the NGUI stand-in: the widget under the finger (null for none).</summary>
        public static Action<GameObject> UIHover = go => { };

        // ---------------------------------------------------------------- host API

        /// <summary>Forgets every object, scene, resource, pref and log: a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                MarkDestroyed(go);
            objects.Clear();
            routines.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            SceneNames.Clear();
            resources.Clear();
            pendingInput.Clear();
            Logs.Clear();
            Exceptions.Clear();
            LevelRequests.Clear();
            pendingLevel = null;
            inFrame = false;
            FrameCount = 0;
            Time.Reset();
            Input.Reset();
            // Screen size is fixed at 1024 by 768 on each Reset, where Unity reports the size of
            // the real window or display.
            Screen.width = 1024;
            Screen.height = 768;
            PlayerPrefs.Open(null);
            // Random is seeded with 0 on every Reset, so runs repeat the same numbers; Unity seeds
            // it differently at each start of the player.
            Random.InitState(0);
            Application.loadedLevelName = "";
            UIHover(null);
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name))
                SceneNames.Add(name);
            scenes[name] = build;
        }

        public static void RegisterResource(string path, Object obj)
        {
            resources[path] = obj;
        }

        internal static Object LoadResource(string path)
        {
            Object o;
            return resources.TryGetValue(path, out o) ? o : null;
        }

        /// <summary>A prefab: an object kept out of the scene (never woken, never found) to be instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt = DefaultDelta)
        {
            inFrame = true;
            FrameCount++;
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (Action a in pendingInput.ToArray())
                a();
            pendingInput.Clear();

            List<Behaviour> live = LiveBehaviours();
            foreach (Behaviour b in live)
                if (!b.started && Running(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            // FixedUpdate runs exactly once per Step, just before Update, whatever dt is; Unity
            // runs it on a fixed timestep instead, so a frame there can have no FixedUpdate call
            // or several.
            foreach (string msg in new[] { "FixedUpdate", "Update" })
                foreach (Behaviour b in live)
                    if (b.started && Running(b))
                        Call(b, msg);
            RunCoroutines(false);
            foreach (Behaviour b in LiveBehaviours())
                if (Running(b))
                    Guard(() => b.Tick(dt));
            foreach (Behaviour b in live)
                if (b.started && Running(b))
                    Call(b, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= Time.time)
                {
                    destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }
            inFrame = false;
            if (pendingLevel != null)
                LoadPendingLevel();
            Input.EndFrame();
            if (routines.Any(c => !c.done && c.waitFor is WWW))
                System.Threading.Thread.Sleep(2);
        }

        public static void Run(float seconds, float dt = DefaultDelta)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-4));
            for (int i = 0; i < frames; i++)
                Step(dt);
        }

        /// <summary>Steps frames until the condition holds; false if it still doesn't after maxSeconds of game time.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f, float dt = DefaultDelta)
        {
            float end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end)
                    return false;
                Step(dt);
            }
            return true;
        }

        /// <summary>A finger taps the object: pressed for one frame, released the next.</summary>
        public static void Tap(GameObject go)
        {
            Press(go, ScreenPointOf(go));
            Step();
            Release(go);
            Step();
        }

        /// <summary>A tap on a screen point where no object is hit.</summary>
        public static void TapAt(Vector2 screenPoint)
        {
            Press(null, screenPoint);
            Step();
            Release(null);
            Step();
        }

        /// <summary>The mouse button goes down over the object (null: over nothing) in the next frame.</summary>
        public static void Press(GameObject go, Vector3 screenPoint)
        {
            pendingInput.Add(() =>
            {
                Input.SetMouse(screenPoint, true);
                UIHover(go != null && IsUIObject(go) ? go : null);
                if (go != null)
                {
                    SendMessage(go, "OnPress", true, SendMessageOptions.DontRequireReceiver);
                    SendMessage(go, "OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
                }
            });
        }

        /// <summary>The mouse button comes up over the object in the next frame.</summary>
        public static void Release(GameObject go)
        {
            pendingInput.Add(() =>
            {
                Input.SetMouse(Input.mousePosition, false);
                if (go != null && go)
                {
                    SendMessage(go, "OnPress", false, SendMessageOptions.DontRequireReceiver);
                    SendMessage(go, "OnClick", null, SendMessageOptions.DontRequireReceiver);
                    SendMessage(go, "OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
                }
            });
        }

        /// <summary>A key is pressed for one frame and released the next.</summary>
        public static void PressKey(KeyCode key)
        {
            pendingInput.Add(() => Input.SetKey(key, true));
            Step();
            pendingInput.Add(() => Input.SetKey(key, false));
            Step();
        }

        /// <summary>Where a tap on the object lands on the screen: through the camera whose ray reaches its collider first.</summary>
        public static Vector3 ScreenPointOf(GameObject go)
        {
            Collider col = go.GetComponent<Collider>();
            Vector3 world = col != null ? col.bounds.center : go.transform.position;
            Vector3? seen = null;
            foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
            {
                Vector3 v = cam.WorldToViewportPoint(world);
                if (v.z <= 0 || v.x < 0 || v.x > 1 || v.y < 0 || v.y > 1)
                    continue;
                Vector3 screen = cam.ViewportToScreenPoint(v);
                RaycastHit hit;
                if (col == null || (Physics.Raycast(cam.ScreenPointToRay(screen), out hit, float.PositiveInfinity) && hit.collider == col))
                    return screen;
                if (seen == null)
                    seen = screen;
            }
            return seen ?? new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }

        /// <summary>The program ends: OnApplicationQuit is sent and the prefs are saved.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in LiveBehaviours())
                Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---------------------------------------------------------------- scene and lookup

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && g.InScene).ToArray();
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c))
                        yield return c;
            }
        }

        internal static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
            {
                string[] parts = name.Substring(1).Split(new[] { '/' }, 2);
                foreach (GameObject root in SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0]))
                {
                    Transform t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            if (name.Contains("/"))
            {
                string[] parts = name.Split(new[] { '/' }, 2);
                foreach (GameObject g in SceneObjects().Where(g => g.name == parts[0]))
                {
                    Transform t = g.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            return SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        // ---------------------------------------------------------------- lifecycle

        private static bool Running(Behaviour b)
        {
            return !b.destroyed && b.enabledState && b.gameObject.activeInHierarchy;
        }

        private static List<Behaviour> LiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    list.AddRange(go.components.OfType<Behaviour>());
            return list;
        }

        internal static void Awaken(Component c)
        {
            var b = c as Behaviour;
            if (b == null || b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enabledState && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledState = true;
                Call(b, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
                Activate(go);
            else if (wasActive && !now)
                Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                Awaken(c);
            foreach (Transform child in go.transform.children.ToArray())
                Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                var b = c as Behaviour;
                if (b != null && b.enabledState)
                {
                    b.enabledState = false;
                    Call(b, "OnDisable");
                }
                if (c is MonoBehaviour)
                    StopCoroutines((MonoBehaviour)c, r => true);
            }
            foreach (Transform child in go.transform.children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (b.enabled && !b.enabledState)
            {
                b.enabledState = true;
                Call(b, "OnEnable");
            }
            else if (!b.enabled && b.enabledState)
            {
                b.enabledState = false;
                Call(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!obj)
                return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                DestroyTree(go);
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            var c = obj as Component;
            if (c != null)
            {
                var b = c as Behaviour;
                if (b != null && b.enabledState)
                {
                    b.enabledState = false;
                    Call(b, "OnDisable");
                }
                if (b != null && b.awoken)
                    Call(b, "OnDestroy");
                if (c is MonoBehaviour)
                    StopCoroutines((MonoBehaviour)c, r => true);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                var b = c as Behaviour;
                if (b != null && b.awoken)
                    Call(b, "OnDestroy");
                if (c is MonoBehaviour)
                    StopCoroutines((MonoBehaviour)c, r => true);
            }
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go.components)
                c.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---------------------------------------------------------------- levels

        internal static void LoadLevel(string name)
        {
            LevelRequests.Add(name);
            if (name == null || !scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLevel = name;
            if (!inFrame)
                LoadPendingLevel();
        }

        private static void LoadPendingLevel()
        {
            string name = pendingLevel;
            pendingLevel = null;
            foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null).ToArray())
                DestroyNow(go);
            destroyQueue.Clear();
            Application.loadedLevelName = name;
            Time.LevelLoaded();
            scenes[name]();
        }

        // ---------------------------------------------------------------- messages

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                found = ms.FirstOrDefault(m => m.GetParameters().Length == args) ?? ms.FirstOrDefault();
            }
            methods[key] = found;
            return found;
        }

        // A lifecycle message: only a method without parameters answers it; an IEnumerator one runs as a coroutine.
        private static void Call(Behaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m == null || m.GetParameters().Length != 0)
                return;
            Guard(() =>
            {
                var routine = m.Invoke(b, null) as IEnumerator;
                if (routine != null && b is MonoBehaviour && b.gameObject.activeInHierarchy)
                    StartCoroutine((MonoBehaviour)b, routine, null);
            });
        }

        private static bool Invoke(MonoBehaviour b, string name, object value, bool withValue)
        {
            MethodInfo m = FindMethod(b.GetType(), name, withValue ? 1 : 0);
            if (m == null)
                return false;
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
                args = new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            Guard(() =>
            {
                object result = m.Invoke(b, args);
                var routine = result as IEnumerator;
                if (routine != null && b.gameObject.activeInHierarchy)
                    StartCoroutine(b, routine, null);
            });
            return true;
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                if (!b.destroyed)
                    received |= Invoke(b, name, value, value != null);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        private static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine);
            co.methodName = methodName;
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in routines.Where(c => c.owner == (object)owner && which(c)).ToArray())
                c.done = true;
        }

        private static void Advance(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool more = false;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    co.stack.Push((IEnumerator)y);
                    continue;
                }
                co.waitFor = y;
                co.yieldFrame = FrameCount;
                co.yieldedAtEnd = inFrame && endOfFramePhase;
                var wait = y as WaitForSeconds;
                co.waitUntil = Time.time + (wait != null ? wait.seconds : 0f);
                return;
            }
        }

        private static bool endOfFramePhase;

        private static void RunCoroutines(bool endOfFrame)
        {
            endOfFramePhase = endOfFrame;
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done)
                    continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, endOfFrame))
                    Advance(co);
            }
            routines.RemoveAll(c => c.done);
            endOfFramePhase = false;
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.waitFor is WaitForEndOfFrame)
                return endOfFrame && (FrameCount > co.yieldFrame || !co.yieldedAtEnd);
            if (endOfFrame)
                return false;
            if (co.waitFor is WaitForSeconds)
                return FrameCount > co.yieldFrame && Time.time >= co.waitUntil - 1e-5f;
            var other = co.waitFor as Coroutine;
            if (other != null)
                return other.done;
            var www = co.waitFor as WWW;
            if (www != null)
                return www.isDone;
            return FrameCount > co.yieldFrame;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntil;
        internal int yieldFrame;
        internal bool yieldedAtEnd;
        internal bool done;
        internal string methodName;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
