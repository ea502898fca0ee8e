// Stand-in for the engine's player loop: scenes, activation messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy) sent by reflection, coroutines, end-of-frame destruction, and the
// cloning that Instantiate does. The example start drives it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name;
        public int buildIndex;
        public bool running;
        public List<GameObject> roots = new List<GameObject>();
    }

    /// <summary>The host side of the stand-in: what the engine does between the game's scripts.</summary>
    public static partial class Engine
    {
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static SceneData activeScene;
        static SceneData buildingScene;

        /// <summary>Where Debug writes; one line per message.</summary>
        public static TextWriter Output = Console.Out;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>Builders of the scenes in build order, as the project's scene list.</summary>
        public static Action[] SceneBuilders = new Action[0];
        public static string[] SceneNames = new string[0];

        internal static SceneData ActiveSceneForNewObjects() => buildingScene ?? activeScene;

        /// <summary>Builds scene <paramref name="index"/> in place of the current one and sends Awake and OnEnable.</summary>
        public static void LoadScene(int index)
        {
            if (activeScene != null)
            {
                foreach (GameObject root in activeScene.roots.ToArray()) DestroyNow(root);
                activeScene.running = false;
            }
            var scene = new SceneData { name = index < SceneNames.Length ? SceneNames[index] : "Scene" + index, buildIndex = index };
            buildingScene = scene;
            try { SceneBuilders[index](); }
            finally { buildingScene = null; }
            activeScene = scene;
            scene.running = true;
            foreach (GameObject root in scene.roots.ToArray()) Activate(root);
        }

        /// <summary>Makes the objects that <paramref name="build"/> creates prefab assets: outside the running scene.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.MoveToScene(null);
            return go;
        }

        /// <summary>Ends what a run left (scenes, coroutines, time, settings read), for a new run in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject root in (activeScene?.roots ?? new List<GameObject>()).ToList()) DestroyNow(root);
            activeScene = null;
            coroutines.Clear();
            destroyQueue.Clear();
            SceneManagement.SceneManager.Clear();
            Time.Reset();
            QualitySettings.SetQualityLevel(0);
            PlayerPrefs.Reload();
            QuitRequested = false;
        }

        /// <summary>The objects of the running scene, in hierarchy order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject root in activeScene?.roots.ToArray() ?? new GameObject[0])
                foreach (Transform t in root.transform.SelfAndDescendants())
                    if (!t.gameObject.destroyed) yield return t.gameObject;
        }

        /// <summary>Runs one frame of <paramref name="dt"/> seconds.</summary>
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            InputBeginFrame();
            SceneManagement.SceneManager.Tick();
            PhysicsStep();
            List<Component> all = RunningComponents();
            foreach (Component c in all)
                if (!c.started && c.awoken && c.ReceivesUpdates && c.go.Running && !c.destroyed) { c.started = true; Start(c); }
            foreach (Component c in all)
                if (c.started && c.ReceivesUpdates && c.go.Running && !c.destroyed) Send(c, "Update");
            RunCoroutines(false);
            foreach (Component c in RunningComponents()) if (!c.destroyed) Guard(c.EngineFrame);
            foreach (Component c in RunningComponents())
                if (c.started && c.ReceivesUpdates && c.go.Running && !c.destroyed) Send(c, "LateUpdate");
            RunCoroutines(true);
            // Due destructions run last, after LateUpdate and the end-of-frame coroutines. Unity
            // completes Destroy before rendering, so an object destroyed in Update is already gone
            // when WaitForEndOfFrame resumes there, but not here.
            foreach (var entry in destroyQueue.Where(e => e.at <= Time.time).ToList())
            {
                destroyQueue.Remove(entry);
                if (entry.obj) DestroyNow(entry.obj);
            }
        }

        static partial void InputBeginFrame();
        static partial void PhysicsStep();

        static List<Component> RunningComponents()
            => SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).ToList();

        static void Start(Component c)
        {
            MethodInfo m = Find(c.GetType(), "Start");
            if (m == null) return;
            object result = Guard(() => m.Invoke(c, null));
            if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.Running) return;
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
                if (t.gameObject.Running)
                    foreach (Component c in t.gameObject.components.ToArray())
                        if (!c.destroyed && t.gameObject.Running) ActivateComponent(c);
        }

        internal static void ActivateComponent(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.enabledSent && c.go.Running && !c.destroyed)
            {
                c.enabledSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    DisableComponent(c);
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                }
        }

        internal static void DisableComponent(Component c)
        {
            if (!c.enabledSent) return;
            c.enabledSent = false;
            Send(c, "OnDisable");
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                Transform t = go.transform;
                if (t.parentField != null) t.parentField.children.Remove(t);
                else go.sceneData?.roots.Remove(go);
            }
            else if (obj is Component c)
            {
                // In this stub, destroying a Transform is silently ignored, while Unity logs an
                // error that destroying the transform component is not permitted.
                if (c is Transform) return;
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            DisableComponent(c);
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        /// <summary>Sends a message with no argument, as the engine does for Update and the like.</summary>
        internal static void Send(Component c, string name, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            Guard(() => m.Invoke(c, args));
        }

        /// <summary>SendMessage: calls the method with the value (or its default), logging what it throws.</summary>
        internal static bool Invoke(Component c, string name, object value, bool guard)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return false;
            if (guard) Guard(() => Call(c, name, value));
            else Call(c, name, value);
            return true;
        }

        internal static object Call(Component c, string name, object value)
        {
            MethodInfo m = Find(c.GetType(), name);
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null
                : new[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            if (args != null && args[0] != null && !ps[0].ParameterType.IsInstanceOfType(args[0]))
                args[0] = Convert.ChangeType(args[0], ps[0].ParameterType);
            object result = m.Invoke(c, args);
            if (result is IEnumerator e && c is MonoBehaviour mb && mb.go.Running && name != "StartCoroutine") StartCoroutine(mb, e);
            return result;
        }

        /// <summary>Runs engine-called code as the engine does: an exception is logged and the frame goes on.</summary>
        internal static object Guard(Func<object> f)
        {
            try { return f(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        internal static void Guard(Action a) => Guard(() => { a(); return null; });

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner)) c.stopped = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.stopped || co.done || co.atEndOfFrame != endOfFrame) continue;
                if (!co.owner || !co.owner.go.Running) { co.stopped = true; continue; }
                if (co.resumeFrame > Time.frameCount || !Ready(co)) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.stopped || c.done);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case WaitForSeconds _: return Time.time >= co.waitUntil;
                case Coroutine inner: return inner.done || inner.stopped;
                case AsyncOperation op: return op.isDone;
                case IEnumerator custom: return !custom.MoveNext();
                default: return true;
            }
        }

        static void Step(Coroutine co)
        {
            co.waitingOn = null;
            co.atEndOfFrame = false;
            while (true)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.stopped) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitingOn = y;
                co.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) { co.waitUntil = Time.time + w.seconds; co.resumeFrame = 0; }
                else if (y is WaitForEndOfFrame) { co.atEndOfFrame = true; co.resumeFrame = Time.frameCount; }
                else if (y is Coroutine || y is AsyncOperation || y is CustomYieldInstruction) co.resumeFrame = 0;
                return;
            }
        }
    }

    /// <summary>Instantiate's copy: serialized fields are copied, references inside the copy point to the copies.</summary>
    internal static class Cloner
    {
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal static GameObject CloneHierarchy(GameObject source, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CopyObject(source, null, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            return copy;
        }

        static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(true) { name = source.name, layer = source.layer, tag = source.tag, active = source.active };
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (nc is Transform nt) go.SetTransformForClone(nt);
                else { nc.go = go; go.components.Add(nc); }
                map[c] = nc;
                pairs.Add((c, nc));
            }
            if (parent != null)
            {
                go.transform.parentField = parent;
                parent.children.Add(go.transform);
            }
            foreach (Transform child in source.transform.children) CopyObject(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static bool IsEngineType(Type t) => t.Assembly == engineAssembly;

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!IsEngineType(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsEngineType(t) && !Serializable(f.FieldType)) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Element types are checked recursively, so jagged arrays and lists of lists pass and
            // get copied here, though Unity's serializer does not support nested containers and
            // would leave such fields out of an Instantiate copy.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field of a [Serializable] class type stays null in the copy. Unity's
                // serializer has no null for custom classes and gives such a field a new default
                // instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return value;
                case Events.UnityEventBase e: return e.CloneFor(map);
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                    return na;
                case IList list when value.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) nl.Add(Copy(item, map));
                    return nl;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || typeof(Delegate).IsAssignableFrom(type)) return value;
            if (type.IsValueType)
            {
                object boxed = value;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsPrimitive) f.SetValue(boxed, Copy(f.GetValue(boxed), map));
                return boxed;
            }
            if (!IsEngineType(type) && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            if (IsEngineType(type) && type.Namespace != null && type.Namespace.StartsWith("System")) return value;
            object copy = RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, Copy(f.GetValue(value), map));
            return copy;
        }
    }
}
