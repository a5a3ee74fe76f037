// Stand-in for the Unity runtime: the frame loop, lifecycle calls, coroutines, Invoke, Destroy,
// Instantiate and scene loading. Not Unity: frames are a fixed 1/30 s and run only when the start
// (example/) or a test calls Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at; }
        class Delayed { public Object target; public float at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Delayed> delayed = new List<Delayed>();
        static readonly List<Action> answers = new List<Action>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static List<Component> pending;
        internal static int? sceneToLoad;
        internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        /// <summary>Every live GameObject, in creation order.</summary>
        public static List<GameObject> Objects { get { return objects.ToList(); } }
        /// <summary>Errors the scripts threw; Unity logs them and goes on, and so does this.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Runs once a frame after Update and the coroutines (LeanTween advances here).</summary>
        public static event Action LateFrame;
        public static int frameCount { get; private set; }
        public static bool quitRequested { get; internal set; }

        /// <summary>Destroys every object and clears the runtime, as a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); delayed.Clear(); destroyQueue.Clear(); loading.Clear(); answers.Clear();
            Exceptions.Clear();
            sceneToLoad = null; frameCount = 0; quitRequested = false; Time.time = 0;
            Input.Clear();
            AudioSource.oneShots.Clear();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.axes.Clear();
        }

        public static void Frame()
        {
            frameCount++;
            Time.time = frameCount * Time.deltaTime;
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.isActiveAndEnabled && b.awoken && !b.started) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.isActiveAndEnabled && b.started) Call(b, "Update");
            foreach (Invocation i in invokes.Where(i => i.at <= Time.time + 1e-4f).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) Call(i.owner, i.method);
            }
            foreach (Coroutine c in coroutines.ToArray()) if (coroutines.Contains(c) && c.Ready()) Step(c);
            foreach (AsyncOperation op in loading.ToArray()) op.Advance();
            foreach (Action a in answers.ToArray()) { answers.Remove(a); Protect(a); }
            Protect(() => LateFrame?.Invoke());
            foreach (Delayed d in delayed.Where(d => d.at <= Time.time + 1e-4f).ToList()) { delayed.Remove(d); destroyQueue.Add(d.target); }
            EndOfFrame();
            Input.Clear();
        }

        static void EndOfFrame()
        {
            FlushDestroyed();
            if (sceneToLoad != null)
            {
                int index = sceneToLoad.Value;
                sceneToLoad = null;
                LoadNow(index);
                FlushDestroyed();
            }
        }

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        /// <summary>Unloads all but the DontDestroyOnLoad objects and builds the scene; Awake and OnEnable
        /// run once the whole scene exists.</summary>
        public static void LoadNow(int index)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            SceneManager.active = SceneManager.scenes[index];
            pending = new List<Component>();
            try { Protect(SceneManager.active.build); }
            finally
            {
                List<Component> added = pending;
                pending = null;
                foreach (Component c in added) Added(c);
            }
        }

        internal static Component Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            return c;
        }

        internal static void Added(Component c)
        {
            if (pending != null) { pending.Add(c); return; }
            if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.isActiveAndEnabled) Call(mb, "OnEnable");
        }

        internal static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) yield return mb;
            foreach (Transform t in go.transform.children.ToArray())
                foreach (MonoBehaviour mb in Behaviours(t.gameObject)) yield return mb;
        }

        /// <summary>Calls Awake, OnEnable or OnDisable after a behaviour's active-and-enabled state changed.</summary>
        internal static void Changed(MonoBehaviour b, bool was)
        {
            if (pending != null) return;
            bool now = b.isActiveAndEnabled;
            if (!b.awoken) { if (b.gameObject.activeInHierarchy) Wake(b); return; }
            if (now && !was) Call(b, "OnEnable");
            if (!now && was) Call(b, "OnDisable");
        }

        /// <summary>A service's answer, delivered after this frame's Start and Update calls.</summary>
        internal static void Answer(Action a) { answers.Add(a); }

        internal static void Destroy(Object obj, float t)
        {
            if (t > 0) delayed.Add(new Delayed { target = obj, at = Time.time + t });
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // A Transform is treated as its GameObject and destroys the whole object, whereas
            // Unity refuses to destroy a Transform component and logs an error.
            if (obj is Transform tr) obj = tr.gameObject;
            if (obj is GameObject go)
            {
                // Only OnDisable is sent; OnDestroy is never called in this stub, whereas Unity
                // calls it on each destroyed behaviour whose object had been active.
                foreach (MonoBehaviour b in Behaviours(go).ToList())
                    if (b.awoken && b.isActiveAndEnabled) Call(b, "OnDisable");
                MarkDestroyed(go);
                go.transform.SetParent(null);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b && b.awoken && b.isActiveAndEnabled) Call(b, "OnDisable");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
            }
            foreach (Transform t in go.transform.children.ToArray()) MarkDestroyed(t.gameObject);
        }

        // ---- Instantiate: copies the hierarchy, its components' serialized fields, and points references
        // into the copied hierarchy at the copies.
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            List<Component> saved = pending;
            pending = new List<Component>();
            GameObject copy = CloneObject(source, parent, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (position != null) copy.transform.position = position.Value;
            if (rotation != null) copy.transform.rotation = rotation.Value;
            List<Component> added = pending;
            pending = saved;
            foreach (Component c in added) Added(c);
            return (T)map[original];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType());
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            if (!source.activeSelf) copy.SetActive(false);
            copy.transform.SetParent(parent);
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component cc = Attach(copy, c.GetType());
                pending.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children) CloneObject(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    object v = f.GetValue(from);
                    // Values are copied by reference, so a List, an array of non-Object elements
                    // or any other non-Object field stays shared between the original and the
                    // copy. Unity's Instantiate gives the copy its own serialized data, and fields
                    // of types Unity cannot serialize, such as Dictionary, keep their initial
                    // value there instead of being shared.
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                    {
                        Array na = (Array)a.Clone();
                        for (int i = 0; i < na.Length; i++)
                            if (na.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) na.SetValue(m, i);
                        v = na;
                    }
                    f.SetValue(to, v);
                }
        }

        // ---- Calls by name (lifecycle messages and Invoke), private ones in base classes too.
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static void Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            // Only parameterless methods are found and their return value is dropped. A Start
            // declared as IEnumerator therefore only creates its iterator and none of its body
            // runs, whereas Unity runs such a Start as a coroutine.
            if (m != null) Protect(() => m.Invoke(b, null));
        }

        internal static void Protect(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Exceptions.Add(e);
                Debug.LogError(e.ToString());
            }
        }

        // ---- Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); return; }
                IEnumerator top = c.stack.Peek();
                bool more = false;
                Protect(() => more = top.MoveNext());
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.Wait(y);
                return;
            }
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingFor;
        float resumeAt;
        int resumeFrame;

        internal void Wait(object y)
        {
            waitingFor = y;
            resumeFrame = Engine.frameCount + 1;
            if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
        }

        internal bool Ready()
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) return true;
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time + 1e-4f >= resumeAt;
                case AsyncOperation op: return op.isDone;
                // task.Wait blocks the whole frame loop until the request finishes or fails, up to
                // the client's ten-second timeout, whereas in Unity frames go on while a WWW
                // downloads.
                case WWW www: www.WaitDone(); return true;
                case Coroutine other: return other.done;
                default: return Engine.frameCount >= resumeFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A scene load in progress: progress climbs to 0.9 over a few frames, then the scene loads.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int scene;
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; }

        internal void Advance()
        {
            if (progress < 0.9f) { progress = Math.Min(0.9f, progress + 0.1f); return; }
            if (!allowSceneActivation) return;
            Engine.loading.Remove(this);
            Engine.sceneToLoad = scene;
            progress = 1f;
            isDone = true;
        }
    }

    /// <summary>A real HTTP GET; a coroutine that yields it waits until the answer is in.</summary>
    public class WWW : IDisposable
    {
        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> task;
        public string url { get; private set; }
        public WWW(string url) { this.url = url; task = client.GetStringAsync(url); }
        public bool isDone { get { return task.IsCompleted; } }
        public void Dispose() { if (task.IsCompleted) task.Dispose(); }
        internal void WaitDone() { try { task.Wait(); } catch (Exception) { } }
        public string text { get { return task.IsCompletedSuccessfully ? task.Result : ""; } }
        public string error
        {
            get
            {
                if (!task.IsCompleted || task.IsCompletedSuccessfully) return null;
                Exception e = task.Exception?.GetBaseException();
                return e == null ? "Request cancelled" : e.Message;
            }
        }
    }
}
