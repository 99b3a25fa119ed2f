// The engine stand-in's scene and frame loop (UnityEngine). Unity itself is a host program and is
// not rebuilt: this keeps the objects of the one scene and sends them Unity's messages (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy,
// OnApplicationQuit), found by name on the most derived type, public or not. It runs coroutines
// and InvokeRepeating. The start program and the tests drive it with Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Fixed steps run in the while loop below with no cap on how many one frame may take, so
    /// Step(1) runs 50 of them, unlike Unity, which limits this with Time.maximumDeltaTime; during
    /// them Time.time and Time.deltaTime still hold the frame's values, whereas Unity returns
    /// fixedTime and fixedDeltaTime inside FixedUpdate.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Routine> s_Routines = new List<Routine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<string, MethodInfo> s_Messages = new Dictionary<string, MethodInfo>();

        /// <summary>Fired once a frame after Update and the coroutines; the stand-ins of plug-ins run on it.</summary>
        public static event Action FrameUpdate;
        /// <summary>Fired on each fixed step after FixedUpdate; the physics runs on it.</summary>
        internal static event Action<float> FixedStep;

        public static IEnumerable<GameObject> SceneObjects => s_Objects.Where(g => !g.m_Destroyed);

        internal static void Register(GameObject g) => s_Objects.Add(g);

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime = 0.02f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += deltaTime;
            foreach (var c in Live())
            {
                if (!c.m_Started && Runs(c))
                {
                    c.m_Started = true;
                    Send(c, "Start");
                }
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                FixedStep?.Invoke(Time.fixedDeltaTime);
                Resume(r => r.Wait is WaitForFixedUpdate);
            }
            Broadcast("Update");
            RunInvokes();
            Resume(r => r.Wait == null || r.Wait is WaitForSeconds w && Time.time >= w.m_Until - 1e-5f
                || r.Wait is Coroutine co && co.m_Done || r.Wait is AsyncOperation op && op.isDone);
            FrameUpdate?.Invoke();
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            Resume(r => r.Wait is WaitForEndOfFrame);
            Input.EndFrame();
            for (int i = s_DestroyQueue.Count - 1; i >= 0; i--)
            {
                var o = s_DestroyQueue[i];
                s_DestroyQueue.RemoveAt(i);
                DestroyNow(o);
            }
        }

        /// <summary>Runs frames of deltaTime until seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += deltaTime)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Sends OnApplicationQuit to every object, as Unity does when play ends.</summary>
        public static void Quit() => Broadcast("OnApplicationQuit", false);

        /// <summary>Destroys every object and restores the clock, the input and the plug-ins' state: a new scene.</summary>
        public static void Reset()
        {
            foreach (var g in s_Objects.Where(o => o.transform.parent == null).ToArray())
            {
                DestroyNow(g);
            }
            s_Objects.Clear();
            s_Routines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            Time.Reset();
            Input.Reset();
            Cleared?.Invoke();
        }

        /// <summary>Fired by Reset so the stand-ins with state of their own can clear it.</summary>
        public static event Action Cleared;

        static IEnumerable<Component> Live() =>
            s_Objects.ToArray().Where(g => !g.m_Destroyed && g.activeInHierarchy).SelectMany(g => g.m_Components.ToArray()).Where(c => !c.m_Destroyed);

        static bool Runs(Component c) => !c.m_Destroyed && c.m_GameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        static void Broadcast(string message, bool enabledOnly = true)
        {
            foreach (var c in Live())
            {
                if (!enabledOnly || Runs(c) && c.m_Started)
                {
                    Send(c, message);
                }
            }
        }

        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            if (!s_Messages.TryGetValue(key, out var m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
                }
                s_Messages[key] = m;
            }
            return m;
        }

        /// <summary>Calls the message on the component if its type has it; an exception is logged, as Unity does.</summary>
        public static object Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMessage(c.GetType(), message, args.Length);
            if (m == null)
            {
                return null;
            }
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator e && c is MonoBehaviour mb)
                {
                    StartCoroutine(mb, e);
                }
                return result;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
                return null;
            }
        }

        // ---- lifecycle ----

        internal static void Awake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            if (!c.m_Destroyed && (!(c is Behaviour b) || b.enabled) && !c.m_EnabledSent && c.m_GameObject.activeInHierarchy)
            {
                c.m_EnabledSent = true;
                Send(c, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            if (c.m_EnabledSent)
            {
                c.m_EnabledSent = false;
                Send(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || b.m_GameObject.m_IsAsset || !b.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled) Awake(b); else Disable(b);
        }

        static List<GameObject> Tree(GameObject g)
        {
            var list = new List<GameObject> { g };
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Transform child in list[i].transform)
                {
                    list.Add(child.gameObject);
                }
            }
            return list;
        }

        /// <summary>Applies a change that may switch objects on or off and sends the messages that follow.</summary>
        internal static void ChangeActive(GameObject g, Action change)
        {
            var tree = Tree(g);
            var before = tree.Select(o => o.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                var o = tree[i];
                if (o.m_IsAsset || before[i] == o.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in o.m_Components.ToArray())
                {
                    if (o.activeInHierarchy) Awake(c); else Disable(c);
                }
                if (!o.activeInHierarchy)
                {
                    s_Routines.RemoveAll(r => r.Owner.m_GameObject == o);
                }
            }
        }

        internal static T Activate<T>(T clone) where T : Object
        {
            GameObject root = clone as GameObject ?? (clone as Component).m_GameObject;
            foreach (var o in Tree(root).Where(o => o.activeInHierarchy))
            {
                foreach (var c in o.m_Components.ToArray())
                {
                    Awake(c);
                }
            }
            return clone;
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null)
            {
                s_DestroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject g)
            {
                var tree = Tree(g);
                foreach (var o in tree)
                {
                    foreach (var c in o.m_Components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                }
                g.transform.m_Parent?.m_Children.Remove(g.transform);
                foreach (var o in tree)
                {
                    o.m_Destroyed = true;
                }
            }
            else if (obj is Transform tr)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses to destroy a Transform and logs an error.
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            Disable(c);
            if (c.m_Awoken)
            {
                Send(c, "OnDestroy");
            }
            c.m_Destroyed = true;
            s_Routines.RemoveAll(r => r.Owner == c);
            s_Invokes.RemoveAll(r => r.Owner == c);
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).m_GameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneTree(source, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (var p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
            }
            if (parent != null)
            {
                copy.transform.m_Parent = parent;
                parent.m_Children.Add(copy.transform);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, false) { layer = source.layer, m_ActiveSelf = source.m_ActiveSelf };
            copy.tag = source.tag;
            map[source] = copy;
            foreach (var c in source.m_Components)
            {
                Component n;
                if (c is Transform && c.GetType() == copy.transform.GetType())
                {
                    n = copy.transform;
                }
                else
                {
                    n = (Component)Activator.CreateInstance(c.GetType(), true);
                    if (n is Transform t)
                    {
                        t.TakeOver(copy.transform);
                        copy.m_Components[0] = n;
                    }
                    else
                    {
                        copy.m_Components.Add(n);
                    }
                    n.m_GameObject = copy;
                }
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            var tr = copy.transform;
            tr.localPosition = source.transform.localPosition;
            tr.localRotation = source.transform.localRotation;
            tr.localScale = source.transform.localScale;
            foreach (Transform child in source.transform)
            {
                var cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.m_Parent = tr;
                tr.m_Children.Add(cc.transform);
            }
            return copy;
        }

        // Copies what Unity serializes: public and [SerializeField] fields of the project's scripts,
        // and every field the stand-in's own components keep. References into the copied tree are
        // pointed at the copies.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || !standIn && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null
                        || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o)
            {
                return map.TryGetValue(o, out var n) ? n : o;
            }
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return v;
        }

        // ---- coroutines ----

        class Routine
        {
            public MonoBehaviour Owner;
            public Coroutine Handle;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public object Wait;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                // This stub throws when the owner is inactive, unlike Unity, which logs an error
                // and returns null so the caller carries on.
                throw new UnityException($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
            }
            var r = new Routine { Owner = owner, Handle = new Coroutine() };
            r.Stack.Push(e);
            s_Routines.Add(r);
            Advance(r);
            return r.Handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine which) => Stop(owner, r => r.Handle == which);

        internal static void StopCoroutine(MonoBehaviour owner, string method) => Stop(owner, r => r.Handle.m_Method == method);

        static void Stop(MonoBehaviour owner, Func<Routine, bool> which)
        {
            foreach (var r in s_Routines.Where(r => r.Owner == owner && which(r)).ToArray())
            {
                s_Routines.Remove(r);
                r.Handle.m_Done = true;
            }
        }

        static void Resume(Func<Routine, bool> ready)
        {
            foreach (var r in s_Routines.ToArray())
            {
                if (s_Routines.Contains(r) && !(r.Wait is CustomYieldInstruction) && ready(r)
                    || r.Wait is CustomYieldInstruction y && !y.keepWaiting)
                {
                    Advance(r);
                }
            }
        }

        static void Advance(Routine r)
        {
            while (r.Stack.Count > 0)
            {
                bool more;
                try
                {
                    more = r.Stack.Peek().MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    more = false;
                    r.Stack.Clear();
                    break;
                }
                if (!s_Routines.Contains(r))
                {
                    return;
                }
                if (!more)
                {
                    r.Stack.Pop();
                    continue;
                }
                object y = r.Stack.Peek().Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    r.Stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w)
                {
                    w.m_Until = Time.time + w.m_Seconds;
                }
                // Anything else, such as `yield return 0`, waits one frame as null does.
                r.Wait = y is YieldInstruction || y is CustomYieldInstruction ? y : null;
                return;
            }
            r.Handle.m_Done = true;
            s_Routines.Remove(r);
        }

        // ---- Invoke ----

        class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due, Rate;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) =>
            s_Invokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + time, Rate = rate });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            s_Invokes.RemoveAll(i => i.Owner == owner && i.Method == method);

        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (Time.time < i.Due - 1e-5f || !s_Invokes.Contains(i) || !i.Owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (i.Rate > 0) i.Due += i.Rate; else s_Invokes.Remove(i);
                Send(i.Owner, i.Method);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool m_Done;
        internal string m_Method;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        internal float m_Until;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        /// <summary>
        /// Here fixedDeltaTime is fixed at 0.02 and has no setter, unlike Unity, where scripts may
        /// set it.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }
}
