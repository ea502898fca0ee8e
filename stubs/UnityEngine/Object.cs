// Stand-in for the engine's object model: Object (fake null, Destroy, Instantiate, Find), GameObject,
// Component, Behaviour, MonoBehaviour and the serialization attributes the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Models engine objects whose destroyed flag makes == and the bool conversion treat them as
    /// null. Game objects own a component list, and the component and behaviour classes forward
    /// their lookups to their GameObject. Destroy only queues the object with a due time on Engine.
    /// Instantiate clones the hierarchy through Cloner, applies parent and pose, moves the copy
    /// into a scene and activates it. The Find methods walk Engine's scene objects.
    /// </summary>
    public enum FindObjectsInactive { Include }
    public enum FindObjectsSortMode { None }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => id;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj) || obj.destroyQueued) return;
            obj.destroyQueued = true;
            Engine.destroyQueue.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            // allowDestroyingAssets is ignored here, whereas Unity refuses to destroy an asset
            // unless it is true.
            if (!IsNull(obj)) Engine.DestroyNow(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, (position, rotation));

        static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return Cloner.CloneAsset(original);
            GameObject copy = Cloner.CloneHierarchy(source, out Dictionary<Object, Object> map);
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform;
            if (pose.HasValue)
            {
                t.SetParent(parent, false);
                t.position = pose.Value.Item1;
                t.rotation = pose.Value.Item2;
            }
            else if (parent != null)
            {
                if (worldPositionStays)
                {
                    t.SetParent(null, false);
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                    t.SetParent(parent, true);
                }
                else t.SetParent(parent, false);
            }
            copy.MoveToScene(parent != null ? parent.gameObject.sceneData : Engine.ActiveSceneForNewObjects());
            Engine.Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        public static T FindAnyObjectByType<T>() where T : Object => FindAll<T>(false).FirstOrDefault();
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindAll<T>(false).ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object
            => FindAll<T>(inactive == FindObjectsInactive.Include).ToArray();

        static IEnumerable<T> FindAll<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) yield return g;
                foreach (Component c in go.components.ToArray())
                    if (c is T tc && !c.destroyed) yield return tc;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// Header, Tooltip and Range keep none of their constructor arguments here, while Unity's
    /// versions store them in readable fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    /// <summary>
    /// The type passed is not kept, and AddComponent never reads this attribute, so no required
    /// component is added here. Unity adds missing required components along with the one asked
    /// for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;
        [NonSerialized] internal SceneData sceneData;
        [NonSerialized] Transform transformField;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            Attach((Transform)Activator.CreateInstance(transformType, true));
            sceneData = Engine.ActiveSceneForNewObjects();
            sceneData?.roots.Add(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(bool bare) { }

        public Transform transform => transformField;
        public Scene scene => new Scene(sceneData);
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transformField.parent == null || transformField.parent.gameObject.activeInHierarchy);
        internal bool Running => sceneData != null && sceneData.running && activeInHierarchy;

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                if (transformField != null)
                {
                    t.CopyFrom(transformField);
                    components[components.IndexOf(transformField)] = t;
                    transformField.destroyed = true;
                }
                else components.Insert(0, t);
                transformField = t;
            }
            else components.Add(c);
        }

        internal void SetTransformForClone(Transform t) { transformField = t; t.go = this; components.Add(t); }

        internal void MoveToScene(SceneData target)
        {
            if (transformField.parent == null) sceneData?.roots.Remove(this);
            foreach (Transform t in transformField.SelfAndDescendants()) t.gameObject.sceneData = target;
            if (transformField.parent == null && target != null && !target.roots.Contains(this)) target.roots.Add(this);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasRunning = Running;
            active = value;
            if (!wasRunning && Running) Engine.Activate(this);
            else if (wasRunning && !Running) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (transformField != null && transformField.GetType() == type) return null;
                var nt = (Transform)Activator.CreateInstance(type, true);
                Attach(nt);
                return nt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAdded();
            if (Running) Engine.ActivateComponent(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && !o); }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(transformField, includeInactive, result, true);
            return result.ToArray();
        }

        /// <summary>The object called on is always searched; its children only when active or asked for.</summary>
        static void Collect<T>(Transform t, bool includeInactive, List<T> result, bool self)
        {
            GameObject go = t.gameObject;
            if (!self && !includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, result, false);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transformField; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// This is only a string comparison: a tag that is not defined simply gives false here,
        /// whereas Unity reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed)
                    received |= Engine.Invoke(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public partial class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, started, enabledSent;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }

        /// <summary>Whether the component takes part in Update and the other per-frame messages.</summary>
        internal virtual bool ReceivesUpdates => true;
        /// <summary>Called once when AddComponent puts it on an object (before Awake).</summary>
        internal virtual void OnAdded() { }
        /// <summary>Called every frame, after Update and the coroutines, for components of running objects.</summary>
        internal virtual void EngineFrame() { }

        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public bool CompareTag(string value) => go.CompareTag(value);
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (go != null && go.Running)
                {
                    if (value) Engine.ActivateComponent(this);
                    else Engine.DisableComponent(this);
                }
            }
        }
        public bool isActiveAndEnabled => enabledField && go != null && go.activeInHierarchy;
        internal override bool ReceivesUpdates => enabledField;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.Running)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float waitUntil;
        internal int resumeFrame;
        internal bool stopped, done, atEndOfFrame;
    }
}
