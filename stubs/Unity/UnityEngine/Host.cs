// Stand-in for the Unity player loop: the scene and prefab tables that the host fills, one call
// per frame (Step), the lifecycle messages in Unity's order, coroutines, deferred
// destroys, serialized-field placeholders and the screen dump (the renderer's stand-in).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // A component that shows something on the screen dump.
    internal interface IDescribed
    {
        string Describe();
    }

    public static partial class Host
    {
        // Scene name -> builder of the scene's root objects (build order = build index).
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        // Resources path or list-item prefab name -> builder of the prefab's root object.
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        // Resources path -> an asset that is not a prefab (audio clips, sprites).
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        // Errors and exceptions logged while running, for the host and the tests to read.
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested;
        public static event Action FrameUpdate;   // tween engines step here, after Update
        public static event Action Resetting;

        internal static SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad");
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData activeScene;
        internal static bool buildingTemplate;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Action> sceneOps = new List<Action>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferDepth, prefabDepth;
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();

        static Host()
        {
            Reset();
        }


        // Runs an action on the main thread at the start of the next frame.
        public static void Post(Action action) { posted.Enqueue(action); }
        public static int Posted { get { return posted.Count; } }

        // Destroys every object and scene and starts again from an empty scene.
        public static void Reset()
        {
            foreach (SceneData s in loaded.ToArray()) UnloadNow(s);
            UnloadNow(dontDestroyScene);
            loaded.Clear();
            behaviours.Clear();
            coroutines.Clear();
            sceneOps.Clear();
            destroyQueue.Clear();
            pendingAwake.Clear();
            templates.Clear();
            while (posted.TryDequeue(out _)) { }
            Errors.Clear();
            QuitRequested = false;
            deferDepth = 0;
            dontDestroyScene = new SceneData("DontDestroyOnLoad") { isLoaded = true };
            activeScene = new SceneData("Untitled") { isLoaded = true };
            loaded.Add(activeScene);
            Time.Reset();
            Resetting?.Invoke();
        }

        // Steps one frame.
        public static void Step()
        {
            Time.Advance();
            while (posted.TryDequeue(out Action a)) Safe(a);
            Action[] ops = sceneOps.ToArray();
            sceneOps.Clear();
            foreach (Action op in ops) Safe(op);
            // A coroutine waiting on a load or unload resumes as it completes, before the new scene's Start.
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.waiting is AsyncOperation && Ready(co, false)) Advance(co);
            }

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.isActiveAndEnabled && mb.awoken)
                {
                    mb.started = true;
                    object r = CallMethod(mb, "Start", null);
                    if (r is IEnumerator e) StartCoroutine(mb, e);
                }
            }
            // FixedUpdate runs exactly once per frame, just before Update, whereas Unity runs it
            // zero or more times per frame on its fixed timestep.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            RunCoroutines(false);
            Safe(() => FrameUpdate?.Invoke());
            Broadcast("LateUpdate");
            GUI.drawn.Clear();
            // OnGUI is sent once per frame here; Unity sends it once per GUI event, at least for
            // layout and repaint.
            Broadcast("OnGUI");
            RunCoroutines(true);
            ProcessDestroys();
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled) CallMethod(mb, message, null);
            }
        }

        internal static void Safe(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #region scenes

        internal static void QueueSceneOp(Action op) { sceneOps.Add(op); }

        internal static void LoadNow(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loaded.ToArray()) UnloadNow(s);
                loaded.Clear();
            }
            var scene = new SceneData(name) { buildIndex = Scenes.Keys.ToList().IndexOf(name) };
            loaded.Add(scene);
            SceneData before = activeScene;
            activeScene = scene;
            BeginBuild();
            try
            {
                Scenes[name]();
            }
            finally
            {
                if (mode == LoadSceneMode.Additive && before != null && loaded.Contains(before)) activeScene = before;
                scene.isLoaded = true;
                EndBuild();
            }
            if (op != null) op.isDone = true;
            SceneManager.RaiseLoaded(new Scene(scene), mode);
        }

        internal static void UnloadNow(SceneData scene)
        {
            foreach (GameObject root in scene.roots.ToArray()) DestroyNow(root);
            scene.roots.Clear();
            scene.isLoaded = false;
            loaded.Remove(scene);
            if (activeScene == scene) activeScene = loaded.FirstOrDefault();
        }

        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            go.scene.data?.roots.Remove(go);
            go.scene = new Scene(scene);
            if (go.transform._parent == null && scene != null && !scene.roots.Contains(go)) scene.roots.Add(go);
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return loaded.Concat(new[] { dontDestroyScene }).SelectMany(s => s.roots).ToArray();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            var all = new List<GameObject>();
            foreach (GameObject root in Roots()) AddTree(root, all);
            return all;
        }

        static void AddTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform c in go.transform.children) AddTree(c.gameObject, all);
        }

        internal static GameObject FindActive(GameObject go, string name)
        {
            if (!go.activeInHierarchy) return null;
            if (go.name == name) return go;
            foreach (Transform c in go.transform.children.ToArray())
            {
                GameObject found = FindActive(c.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        #endregion

        #region components and lifecycle

        static void BeginBuild() { deferDepth++; }

        static void EndBuild()
        {
            if (--deferDepth > 0) return;
            MonoBehaviour[] pending = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (MonoBehaviour mb in pending) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.awoken || !mb.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            CallMethod(mb, "Awake", null);
            if (mb.isActiveAndEnabled && !mb.destroyed) CallMethod(mb, "OnEnable", null);
        }

        internal static Component AddComponent(GameObject go, Type type, bool fill = true)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0, fill);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go.components.Add(c);
            // Unlike Unity, which leaves an unassigned object reference null, fill gives such
            // fields blank assets, child objects or components; clones pass false because
            // CopyFields sets their fields afterwards.
            if (fill) FillPlaceholders(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (go.template) { }
                else if (deferDepth > 0) pendingAwake.Add(mb);
                else Wake(mb);
            }
            return c;
        }

        // Gives each null serialized reference a blank placeholder, as the scene file would.
        static void FillPlaceholders(Component c)
        {
            if (c is Transform) return;
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsDefined(typeof(SerializeField)) || (f.IsPublic && t.Assembly != typeof(Host).Assembly);
                    if (!serialized || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(c) != null) continue;
                    object value = Placeholder(c, f.FieldType, f.Name);
                    if (value != null) f.SetValue(c, value);
                }
            }
        }

        static object Placeholder(Component owner, Type type, string name)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Material) || type == typeof(AudioClip))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (type == typeof(GameObject)) return Child(owner, name);
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (!typeof(Transform).IsAssignableFrom(type))
            {
                for (Transform t = owner.transform; t != null; t = t.parent)
                {
                    Component found = t.gameObject.GetComponent(type);
                    if (found != null) return found;
                }
            }
            // In a prefab, a reference to one of the game's own components outside it stays empty.
            if ((buildingTemplate || prefabDepth > 0) && typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != typeof(Host).Assembly) return null;
            GameObject child = Child(owner, name);
            return typeof(Transform).IsAssignableFrom(type) ? child.transform : child.GetComponent(type) ?? child.AddComponent(type);
        }

        static GameObject Child(Component owner, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go;
        }

        internal static void SetParent(Transform t, Transform p)
        {
            if ((object)p != null && p.destroyed) throw new InvalidOperationException("The parent Transform has been destroyed but you are still trying to access it.");
            GameObject go = t.gameObject;
            bool was = go.activeInHierarchy;
            if (t._parent != null) t._parent.children.Remove(t);
            else go.scene.data?.roots.Remove(go);
            t._parent = p;
            if (p != null)
            {
                p.children.Add(t);
                go.scene = p.gameObject.scene;
                go.template = p.gameObject.template;
            }
            else if (!go.template) MoveToScene(go, go.scene.data ?? activeScene);
            ActiveChanged(go, was);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was || deferDepth > 0) return;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (now && mb.gameObject.activeInHierarchy)
                {
                    if (!mb.awoken) Wake(mb);
                    else if (mb.enabled) CallMethod(mb, "OnEnable", null);
                }
                else if (!now && mb.awoken && mb.enabled && IsActiveUnder(mb.gameObject, go))
                {
                    CallMethod(mb, "OnDisable", null);
                    StopCoroutines(mb);
                }
            }
        }

        // Whether an object under root was active before root itself went inactive.
        static bool IsActiveUnder(GameObject go, GameObject root)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (!t.gameObject.active && t.gameObject != root) return false;
                if (t.gameObject == root) return true;
            }
            return true;
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || deferDepth > 0) return;
            if (!was && mb.isActiveAndEnabled) CallMethod(mb, "OnEnable", null);
            else if (was && !mb.isActiveAndEnabled) CallMethod(mb, "OnDisable", null);
        }

        // Calls a method by name, as Unity's messages do, on the most derived type that has it.
        internal static object CallMethod(Component target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name, arg != null);
            if (m == null && arg != null) m = FindMethod(target.GetType(), name, false);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name, bool oneArg)
        {
            var key = (type, name + (oneArg ? "/1" : "/0"));
            if (methods.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (oneArg ? 1 : 0));
            }
            methods[key] = found;
            return found;
        }

        #endregion

        #region destroy and instantiate

        internal static void Destroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue) DestroyNow(o);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (mb.awoken && mb.isActiveAndEnabled) CallMethod(mb, "OnDisable", null);
                }
                foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (mb.awoken) CallMethod(mb, "OnDestroy", null);
                }
                if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
                go.scene.data?.roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.isActiveAndEnabled) CallMethod(mb, "OnDisable", null);
                    CallMethod(mb, "OnDestroy", null);
                }
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else
            {
                // A Transform also lands here and is only marked destroyed while staying on its
                // GameObject, whereas Unity refuses to destroy a Transform and logs an error.
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) Forget(c);
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopCoroutines(mb);
            }
        }

        internal static GameObject Template(string path)
        {
            if (templates.TryGetValue(path, out GameObject t) && !t.destroyed) return t;
            if (!Prefabs.TryGetValue(path, out Func<GameObject> builder)) return null;
            buildingTemplate = true;
            try
            {
                t = builder();
            }
            finally
            {
                buildingTemplate = false;
            }
            t.builder = builder;
            templates[path] = t;
            return t;
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is Component oc)
            {
                var copy = (GameObject)Instantiate(oc.gameObject, parent);
                return copy.components[oc.gameObject.components.IndexOf(oc)];
            }
            if (!(original is GameObject g)) return original;
            GameObject result;
            BeginBuild();
            try
            {
                // A prefab is rebuilt by running its builder again instead of copying the
                // template, so edits made to the template object after it was built do not reach
                // the copy, unlike Unity, which copies the asset as it stands.
                if (g.builder != null)
                {
                    prefabDepth++;
                    try
                    {
                        result = g.builder();
                    }
                    finally
                    {
                        prefabDepth--;
                    }
                }
                else
                {
                    var map = new Dictionary<Object, Object>();
                    result = Clone(g, map);
                    foreach (var pair in map) CopyFields(pair.Key, pair.Value, map);
                }
                result.name = g.name + "(Clone)";
                if (parent != null) result.transform.SetParent(parent, false);
            }
            finally
            {
                EndBuild();
            }
            return result;
        }

        static GameObject Clone(GameObject g, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g.name) { active = g.active, tag = g.tag };
            map[g] = copy;
            map[g.transform] = copy.transform;
            foreach (Component c in g.components.Skip(1)) map[c] = AddComponent(copy, c.GetType(), false);
            foreach (Transform child in g.transform.children) Clone(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is GameObject) return;
            // The walk stops before Behaviour, so its enabled flag is not copied and a clone of a
            // disabled component starts enabled, whereas Unity keeps that state.
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "children" || f.Name == "_parent" || f.IsInitOnly) continue;
                    object v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    else if (v is IList list && !(v is Array && ((Array)v).Length == 0))
                    {
                        IList copy = v is Array a ? (IList)Array.CreateInstance(a.GetType().GetElementType(), a.Length) : (IList)Activator.CreateInstance(v.GetType());
                        for (int i = 0; i < list.Count; i++)
                        {
                            object item = list[i] is Object io && map.TryGetValue(io, out Object m) ? m : list[i];
                            if (copy is Array) copy[i] = item; else copy.Add(item);
                        }
                        v = copy;
                    }
                    else if (v is Events.UnityEventBase e) v = e.Copy();
                    f.SetValue(to, v);
                }
            }
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner)
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co, endOfFrame)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.frame == Time.frameCount) return false;
            switch (w)
            {
                case WaitForSeconds s: return Time.time >= co.since + s.seconds;
                case AsyncOperation a: return a.isDone;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.stack.Clear();
                    break;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waiting = top.Current;
                co.frame = Time.frameCount;
                co.since = Time.time;
                return;
            }
            co.done = true;
        }

        #endregion

        #region screen

        // The screen: the active objects of the loaded scenes as an indented tree.
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (SceneData s in loaded.Concat(new[] { dontDestroyScene }))
            {
                if (s.roots.Count == 0) continue;
                sb.Append("== ").Append(s.name).Append(" ==\n");
                foreach (GameObject root in s.roots) Describe(root, 0, sb);
            }
            return sb.ToString();
        }

        static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.components)
            {
                if (c is IDescribed d && (!(c is Behaviour b) || b.enabled)) sb.Append(' ').Append(d.Describe());
            }
            sb.Append('\n');
            foreach (Transform child in go.transform.children) Describe(child.gameObject, depth + 1, sb);
        }

        #endregion
    }

    // The stand-in's record of one loaded scene.
    internal class SceneData
    {
        public readonly string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public int buildIndex = -1;
        public bool isLoaded;

        public SceneData(string name) { this.name = name; }
    }
}
