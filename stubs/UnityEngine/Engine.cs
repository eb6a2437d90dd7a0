// Stands in for Unity's player loop; this class is not Unity API: the host and the tests drive
// levels, frames and the back key through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static int hold;

        static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        static readonly List<string> levelOrder = new List<string>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly FrameContext context = new FrameContext();
        static readonly List<GameObject> prefabs = new List<GameObject>();
        static string pendingLevel;
        static bool backPressed;
        static int frameCount;

        public static void RegisterLevel(string name, Action build)
        {
            if (!levels.ContainsKey(name))
                levelOrder.Add(name);
            levels[name] = build;
        }

        public static void LoadLevel(string name)
        {
            pendingLevel = name;
        }

        public static void Frame()
        {
            if (SynchronizationContext.Current != context)
                SynchronizationContext.SetSynchronizationContext(context);
            frameCount++;
            float now = (float)clock.Elapsed.TotalSeconds;
            Time.deltaTime = now - Time.time;
            Time.time = now;
            Input.backDown = backPressed;
            backPressed = false;

            context.RunPosted();
            // The loop calls only Start and Update each frame, plus Awake, OnDestroy,
            // OnLevelWasLoaded and OnApplicationQuit at their events. Unity's loop also calls
            // OnEnable, OnDisable, FixedUpdate and LateUpdate, which this loop does not call.
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Live(b) && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Live(b) && b.started)
                    Call(b, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.Done && Ready(c))
                    Step(c);
            }
            foreach (Object o in toDestroy.ToArray())
                DestroyNow(o);
            toDestroy.Clear();
            Input.backDown = false;
            if (pendingLevel != null)
                Load();
        }

        public static void RunFor(double seconds)
        {
            RunUntil(() => false, seconds);
        }

        public static bool RunUntil(Func<bool> condition, double timeoutSeconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds >= timeoutSeconds)
                    return false;
                Frame();
                Thread.Sleep(10);
            }
            return true;
        }

        public static void PressBack()
        {
            backPressed = true;
        }

        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            roots.Remove(go);
            go.prefab = true;
            prefabs.Add(go);
            return go;
        }

        // As if the game quit and started again.
        public static void Reset()
        {
            // What runs here posts to the engine's context (then cleared), not to the caller's.
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Live(b))
                    Call(b, "OnApplicationQuit");
            }
            foreach (GameObject go in roots.ToArray())
                DestroyNow(go);
            foreach (GameObject go in prefabs)
                DestroyNow(go);
            prefabs.Clear();
            context.RunPosted(); // disconnects made in OnDestroy reach the server
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            PlayerPrefs.values.Clear();
            pendingLevel = null;
            backPressed = false;
            Application.loadedLevelName = string.Empty;
            context.Clear();
        }

        public static IEnumerable<GameObject> Roots
        {
            get { return roots.FindAll(go => !go.persistent); }
        }

        static void Load()
        {
            string name = pendingLevel;
            pendingLevel = null;
            Action build;
            if (!levels.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in roots.ToArray())
            {
                if (!go.persistent)
                    DestroyNow(go);
            }
            Application.loadedLevelName = name;
            hold++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            hold--;
            foreach (GameObject go in roots.ToArray())
                Awaken(go);
            // OnLevelWasLoaded gets the name's position in the order levels were first registered,
            // so the third registered level passes 2. Unity passes the level's index in the build
            // settings instead.
            object[] index = { levelOrder.IndexOf(name) };
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                MethodInfo m = FindMethod(b.GetType(), "OnLevelWasLoaded", 1);
                if (m != null && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                    Call(b, m, index);
            }
        }

        // Awake, once, for the scripts of an active scene object and its active children; held
        // back while a level is built or an object is copied.
        internal static void Awaken(GameObject go)
        {
            if (hold > 0 || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (!(b is null) && !b.awoken && !b.destroyed)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                Awaken(child.gameObject);
        }

        internal static GameObject RootOf(GameObject go)
        {
            while (!(go.transform.parent is null))
                go = go.transform.parent.gameObject;
            return go;
        }

        // Active scene objects, parents before children, persistent ones included.
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            Stack<GameObject> stack = new Stack<GameObject>();
            for (int i = roots.Count - 1; i >= 0; i--)
                stack.Push(roots[i]);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (!go.active || go.destroyed)
                    continue;
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--)
                    stack.Push(go.transform.children[i].gameObject);
            }
        }

        static bool Live(MonoBehaviour b)
        {
            return b.awoken && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go is null)
            {
                // A Transform passed here is removed like any other component. Unity refuses to
                // destroy a Transform and logs an error instead.
                Component c = (Component)obj;
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
                return;
            }
            if (go.transform.parent is null)
                roots.Remove(go);
            else
                go.transform.parent.children.Remove(go.transform);
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (!(b is null))
            {
                coroutines.RemoveAll(r => ReferenceEquals(r.owner, b));
                behaviours.Remove(b);
                // Only OnDestroy is called here. Unity first calls OnDisable on a script that is
                // enabled on an active object.
                if (b.awoken)
                    Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the routine to its next yield and notes what it waits for: a frame (null or
        // anything else), seconds, another coroutine or a download.
        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    coroutines.Remove(c);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                coroutines.Remove(c);
                return;
            }
            object wait = c.routine.Current;
            c.frame = frameCount;
            if (wait is WaitForSeconds)
                c.until = Time.time + ((WaitForSeconds)wait).seconds;
            else if (wait is IEnumerator)
                wait = StartCoroutine(c.owner, (IEnumerator)wait);
            c.wait = wait;
        }

        static bool Ready(Coroutine c)
        {
            if (frameCount <= c.frame)
                return false;
            if (c.wait is WaitForSeconds)
                return Time.time >= c.until;
            if (c.wait is Coroutine)
                return ((Coroutine)c.wait).Done;
            if (c.wait is WWW)
                return ((WWW)c.wait).isDone;
            return true;
        }

        static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m != null)
                Call(b, m, null);
        }

        // Script errors are logged and the frame goes on, as in Unity.
        internal static void Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(b, args);
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
            }
        }

        // A method of that name, public or private, declared on the script or a base script;
        // one with the given number of parameters first, else one with none or one.
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + "." + name + "/" + parameters;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && n <= 1 && (found == null || n == parameters))
                        found = m;
                }
            }
            methods[key] = found;
            return found;
        }

        // Work posted from any thread runs on the next frame, on the thread that runs frames.
        sealed class FrameContext : SynchronizationContext
        {
            List<KeyValuePair<SendOrPostCallback, object>> posted = new List<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (this)
                    posted.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            internal void RunPosted()
            {
                List<KeyValuePair<SendOrPostCallback, object>> work;
                lock (this)
                {
                    work = posted;
                    posted = new List<KeyValuePair<SendOrPostCallback, object>>();
                }
                foreach (KeyValuePair<SendOrPostCallback, object> item in work)
                {
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }

            internal void Clear()
            {
                lock (this)
                    posted.Clear();
            }
        }
    }
}
