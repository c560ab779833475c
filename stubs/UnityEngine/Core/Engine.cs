// Stand-in for the Unity player loop (Unity engine), with UnityEngine.Time, UnityEngine.Coroutine,
// UnityEngine.WaitUntil and UnityEngine.WaitForSeconds: Engine.Step runs one frame (Start, Update, OnFrame,
// coroutines, deferred destroys) and Unity messages are sent by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Frame time.</summary>
    public static class Time
    {
        /// <summary>Seconds since the first frame (sum of the frame steps).</summary>
        public static float time { get; internal set; }

        /// <summary>Seconds the last frame advanced.</summary>
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Handle of a running coroutine.</summary>
    public sealed class Coroutine
    {
        #region Methods
        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            m_Stack.Push(routine);
            m_Owner = owner;
        }
        #endregion

        #region Fields
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour m_Owner;
        internal object m_Wait = null;
        internal int m_Frame = 0;
        internal bool m_Done = false;
        #endregion
    }

    /// <summary>Coroutine yield: resumes in the first frame in which the predicate is true.</summary>
    public sealed class WaitUntil
    {
        /// <summary>Waits until <paramref name="predicate"/> returns true (checked once per frame).</summary>
        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        #region Fields
        internal readonly Func<bool> m_Predicate;
        #endregion
    }

    /// <summary>Coroutine yield: resumes once Time.time has advanced by the given seconds.</summary>
    public sealed class WaitForSeconds
    {
        /// <summary>Waits the given number of seconds of frame time.</summary>
        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }

        #region Fields
        internal readonly float m_Seconds;
        #endregion
    }

    /// <summary>The frame loop that drives behaviours, coroutines and deferred destroys.</summary>
    public static class Engine
    {
        #region Events
        /// <summary>Raised every frame after Update (per-frame work of other engine parts).</summary>
        public static event Action OnFrame;
        #endregion

        #region Methods
        /// <summary>Runs one frame: time, Start, Update, OnFrame, coroutines, then deferred destroys.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            s_Frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            List<Behaviour> behaviours = new List<Behaviour>();
            foreach (GameObject go in GameObject.s_Live.ToArray())
            {
                foreach (Component c in go.m_Components)
                {
                    if (c is Behaviour b && b.m_Live)
                    {
                        behaviours.Add(b);
                    }
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.m_Live && !b.m_Started && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    SendMessageTo(b, "Start");
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.m_Live && b.m_Started && !b.m_Destroyed)
                {
                    SendMessageTo(b, "Update");
                }
            }

            OnFrame?.Invoke();

            foreach (Coroutine c in s_Routines.ToArray())
            {
                if (!c.m_Done && c.m_Frame != s_Frame)
                {
                    Advance(c);
                }
            }
            s_Routines.RemoveAll(c => c.m_Done);

            while (s_PendingDestroy.Count > 0)
            {
                Object o = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        /// <summary>Steps frames until <paramref name="stop"/> returns true.</summary>
        public static void Run(Func<bool> stop)
        {
            while (!stop())
            {
                Step();
            }
        }

        /// <summary>
        /// Starts a coroutine: runs it to its first yield now, then one step per frame. An owner's coroutines
        /// end when the owner is destroyed or its GameObject becomes inactive.
        /// </summary>
        public static Coroutine StartRoutine(IEnumerator routine, MonoBehaviour owner = null)
        {
            Coroutine c = new Coroutine(routine, owner) { m_Frame = s_Frame };
            s_Routines.Add(c);
            Resume(c);
            return c;
        }

        /// <summary>Stops a coroutine; null is ignored.</summary>
        public static void StopRoutine(Coroutine c)
        {
            if (c is not null)
            {
                c.m_Done = true;
            }
        }

        /// <summary>
        /// Invokes the named Unity message on the component's most-derived declaration (any visibility), passing
        /// <paramref name="arg"/> when the method takes one parameter; exceptions are logged.
        /// </summary>
        internal static void SendMessageTo(Component c, string method, object arg = null)
        {
            (Type, string, bool) key = (c.GetType(), method, arg is not null);
            if (!s_Methods.TryGetValue(key, out MethodInfo info))
            {
                info = FindMessage(key.Item1, method, key.Item3);
                s_Methods[key] = info;
            }
            if (info is null)
            {
                return;
            }
            try
            {
                info.Invoke(c, info.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void QueueDestroy(Object o)
        {
            if (o is not null && !o.m_Destroyed)
            {
                s_PendingDestroy.Add(o);
            }
        }

        internal static void Awake(Component c)
        {
            c.m_Awoken = true;
            SendMessageTo(c, "Awake");
        }

        /// <summary>
        /// Sends OnEnable/OnDisable when the behaviour's live state (awake, enabled, active) changes.
        /// </summary>
        internal static void RefreshEnabled(Behaviour b, bool dying)
        {
            bool live = !dying && b.m_Awoken && b.enabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy;
            if (live == b.m_Live)
            {
                return;
            }
            b.m_Live = live;
            SendMessageTo(b, live ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// After activeInHierarchy may have changed below <paramref name="go"/>: Awake on first activation,
        /// OnEnable/OnDisable, and coroutines of deactivated behaviours stopped.
        /// </summary>
        internal static void RefreshHierarchy(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed)
                {
                    continue;
                }
                if (active && !c.m_Awoken)
                {
                    Awake(c);
                }
                if (c is Behaviour b)
                {
                    RefreshEnabled(b, false);
                }
                if (!active && c is MonoBehaviour mb)
                {
                    StopRoutinesOf(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        private static MethodInfo FindMessage(Type type, string method, bool withArg)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly;
            for (Type t = type; t is not null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == method && (count == 0 || (withArg && count == 1)))
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        private static void Advance(Coroutine c)
        {
            MonoBehaviour owner = c.m_Owner;
            if (owner is not null && (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy))
            {
                c.m_Done = true;
                return;
            }
            bool ready;
            try
            {
                ready = c.m_Wait switch
                {
                    WaitUntil u => u.m_Predicate(),
                    float until => Time.time >= until,
                    _ => true
                };
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.m_Done = true;
                return;
            }
            if (ready)
            {
                Resume(c);
            }
        }

        /// <summary>
        /// Runs the coroutine to its next wait; a yielded IEnumerator is pushed and run to its end first.
        /// </summary>
        private static void Resume(Coroutine c)
        {
            while (!c.m_Done && c.m_Stack.Count > 0)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    return;
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                }
                else if (top.Current is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                }
                else
                {
                    c.m_Wait = top.Current is WaitForSeconds w ? Time.time + w.m_Seconds : top.Current;
                    return;
                }
            }
            c.m_Done = true;
        }

        private static void StopRoutinesOf(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Routines)
            {
                if (ReferenceEquals(c.m_Owner, owner))
                {
                    c.m_Done = true;
                }
            }
        }

        private static void DestroyNow(Object o)
        {
            if (o.m_Destroyed)
            {
                return;
            }
            if (o is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            }
            else if (o is GameObject go)
            {
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject?.m_Components.Remove(c);
            }
            else
            {
                o.m_Destroyed = true;
                o.OnDestroyed();
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            GameObject.s_Live.Remove(go);
            go.m_Destroyed = true;
            go.OnDestroyed();
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (c is Behaviour b)
            {
                RefreshEnabled(b, true);
            }
            if (c is MonoBehaviour mb)
            {
                StopRoutinesOf(mb);
            }
            if (c.m_Awoken)
            {
                SendMessageTo(c, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.OnDestroyed();
        }
        #endregion

        #region Fields
        private static readonly List<Coroutine> s_Routines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods =
            new Dictionary<(Type, string, bool), MethodInfo>();
        private static int s_Frame = 0;
        #endregion
    }
}
