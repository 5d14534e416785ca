// Stand-in for the Unity engine's player loop: the scene registry, script messages and the frame loop
// (UnityEngine.StandIn.Player is the stand-in-only API that drives it from outside).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// <summary>Drives the stand-in engine from outside: paths, the frame loop and resets.</summary>
    public static class Player
    {
        private static string s_DataPath = Path.Combine(AppContext.BaseDirectory, "PlayerData");
        private static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        private static readonly List<Action<float>> s_Tickers = new List<Action<float>>();

        /// <summary>Folder that Resources.Load reads (default: Resources beside the running assembly).</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Application.persistentDataPath; PlayerPrefs.json lives there. Setting it reloads PlayerPrefs.</summary>
        public static string DataPath
        {
            get { return s_DataPath; }
            set { s_DataPath = value; PlayerPrefs.Reload(); }
        }

        /// <summary>Raised by Reset (DOTween kills its tweens there).</summary>
        public static event Action ResetHandlers;

        /// <summary>Thread-safe: runs the action on the loop in the next frame, after its pending Starts.</summary>
        public static void Post(Action action) { s_Posted.Enqueue(action); }

        /// <summary>Called every frame with the frame's dt, after coroutines and before LateUpdate.</summary>
        public static void AddTicker(Action<float> tick) { s_Tickers.Add(tick); }

        /// <summary>One frame: pending Starts, posted actions, Update, coroutines, tickers, LateUpdate,
        /// end-of-frame coroutines, destroys.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.s_FrameCount++;
            Time.s_DeltaTime = dt * Time.timeScale;
            Time.s_UnscaledDeltaTime = dt;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_UnscaledTime += dt;

            Scene.RunStarts();
            for (int n = s_Posted.Count; n > 0; n--)
            {
                Action a;
                if (!s_Posted.TryDequeue(out a)) break;
                Scene.Guard(a);
            }
            Scene.RunMessage(false);
            Coroutines.Run(false);
            foreach (Action<float> tick in s_Tickers.ToArray()) Scene.Guard(() => tick(dt));
            Scene.RunMessage(true);
            Coroutines.Run(true);
            Scene.RunDestroys();
        }

        public static void Frames(int n, float dt = 1f / 60f)
        {
            for (int i = 0; i < n; i++) Frame(dt);
        }

        /// <summary>Runs frames until cond is true (checked before the first frame and after each); false if it never was.</summary>
        public static bool RunUntil(Func<bool> cond, int maxFrames = 6000, float dt = 1f / 60f)
        {
            if (cond()) return true;
            for (int i = 0; i < maxFrames; i++)
            {
                Frame(dt);
                if (cond()) return true;
            }
            return false;
        }

        /// <summary>Destroys every scene object at once (no messages), stops coroutines, drops posted actions,
        /// raises ResetHandlers, zeroes the clock, forgets loaded resources and reloads PlayerPrefs.</summary>
        public static void Reset()
        {
            Scene.Clear();
            Coroutines.Clear();
            Action ignored;
            while (s_Posted.TryDequeue(out ignored)) { }
            if (ResetHandlers != null) ResetHandlers();
            Time.s_Time = Time.s_UnscaledTime = 0;
            Time.s_DeltaTime = Time.s_UnscaledDeltaTime = 0;
            Time.s_FrameCount = 0;
            Time.timeScale = 1f;
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        /// <summary>Names of the active root objects of the scene.</summary>
        public static List<string> OpenObjectNames()
        {
            List<string> names = new List<string>();
            foreach (GameObject go in Scene.Objects())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_ActiveSelf) names.Add(go.name);
            return names;
        }
    }

    /// <summary>The scene: live objects and behaviours, and the script messages sent to them.</summary>
    internal static class Scene
    {
        private sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
        }

        private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();

        internal static List<GameObject> Objects() { return s_Objects; }

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

        private static Messages For(Type type)
        {
            Messages m;
            if (s_Messages.TryGetValue(type, out m)) return m;
            m = new Messages();
            foreach (FieldInfo f in typeof(Messages).GetFields())
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo mi = t.GetMethod(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (mi != null) { f.SetValue(m, mi); break; }
                }
            }
            s_Messages[type] = m;
            return m;
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        private static object Send(MonoBehaviour mb, MethodInfo mi)
        {
            if (mi == null) return null;
            try { return mi.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, For(mb.GetType()).Awake);
            }
            if (mb.enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) SendEnable(mb);
            if (!mb.m_StartQueued)
            {
                mb.m_StartQueued = true;
                s_PendingStart.Add(mb);
            }
        }

        internal static void SendEnable(MonoBehaviour mb)
        {
            if (mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = true;
            Send(mb, For(mb.GetType()).OnEnable);
        }

        internal static void SendDisable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Send(mb, For(mb.GetType()).OnDisable);
        }

        /// <summary>The object became active in the hierarchy: Awake/OnEnable down its active subtree.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed || !go.activeInHierarchy) continue;
                AwakeAndEnable(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy) Activate(child.m_GameObject);
        }

        /// <summary>The object became inactive in the hierarchy: OnDisable and coroutines stopped down its subtree.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                SendDisable(mb);
                mb.StopAllCoroutines();
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                Deactivate(child.m_GameObject);
        }

        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_PendingStart.ToArray())
            {
                if (mb.m_Destroyed) { s_PendingStart.Remove(mb); continue; }
                if (!mb.isActiveAndEnabled) continue;
                s_PendingStart.Remove(mb);
                mb.m_Started = true;
                IEnumerator routine = Send(mb, For(mb.GetType()).Start) as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
        }

        internal static void RunMessage(bool late)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.isActiveAndEnabled) continue;
                Messages m = For(mb.GetType());
                Send(mb, late ? m.LateUpdate : m.Update);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void RunDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            GameObject owner = go ?? (obj is Component ? ((Component)obj).m_GameObject : null);
            if (owner != null && !owner.m_IsScene)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (go != null)
            {
                if (go.m_IsScene) SendDestroy(go);
                Transform parent = go.m_Transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                MarkDestroyed(go);
                return;
            }
            Component c = obj as Component;
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                return;
            }
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && c.m_GameObject.m_IsScene) SendDestroy(mb);
                c.m_GameObject.m_Components.Remove(c);
                if (mb != null) s_Behaviours.Remove(mb);
            }
            obj.m_Destroyed = true;
        }

        private static void SendDestroy(MonoBehaviour mb)
        {
            SendDisable(mb);
            mb.StopAllCoroutines();
            if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, For(mb.GetType()).OnDestroy);
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed) SendDestroy((MonoBehaviour)c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (!child.m_Destroyed) SendDestroy(child.m_GameObject);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour) s_Behaviours.Remove((MonoBehaviour)c);
            }
            if (go.m_IsScene) s_Objects.Remove(go);
            foreach (Transform child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
        }

        internal static void Clear()
        {
            foreach (GameObject go in s_Objects) go.m_Destroyed = true;
            foreach (MonoBehaviour mb in s_Behaviours)
            {
                mb.m_Destroyed = true;
                mb.m_Coroutines.Clear();
            }
            foreach (GameObject go in s_Objects)
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
        }
    }
}
