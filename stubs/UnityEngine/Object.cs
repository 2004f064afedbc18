// Stands in for the engine's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        public virtual string name { get => _name; set => _name = value; }

        internal virtual bool IsDestroyed => false;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsDestroyed;

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Instantiate(original, position, rotation);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object o)
        {
            // Destroying a component here schedules its whole GameObject, whereas the engine
            // removes only that component and leaves the object alive.
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null) EngineHost.ScheduleDestroy(go);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            // Any object here marks its root as kept, while the engine only honours
            // DontDestroyOnLoad on root objects and warns otherwise.
            if (go != null) go.transform.root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>Active scene objects only; prefabs and inactive objects are never found.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineHost.LiveObjects().SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, destroyed, prefab, building, kept, doomed;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineHost.objects.Add(this);
        }

        internal override bool IsDestroyed => destroyed;

        /// <summary>In the scene: not destroyed, not a prefab asset, not a clone still being built.</summary>
        internal bool InScene { get { var root = transform.root.gameObject; return !destroyed && !root.prefab && !root.building; } }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null ? InScene : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool parentLive = transform.parent == null ? InScene : transform.parent.gameObject.activeInHierarchy;
            active = value;
            if (parentLive) Propagate(value);
        }

        /// <summary>Runs the lifecycle of this object and its active children when their activeInHierarchy flips.</summary>
        internal void Propagate(bool live)
        {
            foreach (var c in components.ToArray())
            {
                if (c is Behaviour b)
                {
                    if (live) b.Activate(); else b.Deactivate();
                }
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.active) child.gameObject.Propagate(live);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && c is Behaviour b) b.Activate();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>This object first, then its active children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                if (!child.gameObject.activeSelf) continue;
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Only an exact name match is tried here; the engine also treats a name containing '/' as
        /// a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => EngineHost.LiveObjects().FirstOrDefault(go => go.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool IsDestroyed => gameObject.destroyed;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    /// <summary>Position and scale go down the hierarchy; rotation is kept as Euler angles and moves no child.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get => _parent;
            set
            {
                bool wasLive = gameObject.activeInHierarchy;
                var world = position;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = world;
                if (wasLive != gameObject.activeInHierarchy) gameObject.Propagate(!wasLive);
            }
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent == null) { localPosition = value; return; }
                var s = _parent.lossyScale;
                var d = value - _parent.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : Quaternion.Euler(_parent.rotation.eulerAngles + localRotation.eulerAngles);
            set => localRotation = _parent == null ? value : Quaternion.Euler(value.eulerAngles - _parent.rotation.eulerAngles);
        }

        public void Rotate(Vector3 eulers) { localRotation = Quaternion.Euler(localRotation.eulerAngles + eulers); }
    }

    /// <summary>Carries the lifecycle: Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, found by reflection.</summary>
    public class Behaviour : Component
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private bool _enabled = true;
        internal bool awoken, started, enableCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) Activate(); else Deactivate();
            }
        }

        internal void Activate()
        {
            if (!awoken) { awoken = true; Send("Awake"); }
            if (_enabled && !enableCalled && !IsDestroyed) { enableCalled = true; Send("OnEnable"); }
        }

        internal void Deactivate()
        {
            if (!enableCalled) return;
            enableCalled = false;
            Send("OnDisable");
        }

        /// <summary>Calls a parameterless method of that name, private ones included; an exception is logged.</summary>
        internal bool Send(string message)
        {
            var method = Lookup(GetType(), message);
            if (method == null) return false;
            try { method.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        private static MethodInfo Lookup(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            }
            return messages[(type, message)] = found;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs at once up to the first yield; the rest runs on the frame loop while this object lives.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // No check is made for an inactive object: the engine refuses to start a coroutine on
            // an inactive GameObject, but here the routine runs up to its first yield anyway.
            var c = new Coroutine(this, routine);
            EngineHost.coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal bool done, atEndOfFrame;
        private int yieldedFrame;
        private float wakeTime;
        private bool realtime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool OwnerAlive => owner != null && owner.gameObject.activeInHierarchy;

        /// <summary>Due once a frame has passed and its wait is over; WaitForEndOfFrame ones run at the end of the frame.</summary>
        internal bool Due => !atEndOfFrame && Time.frameCount > yieldedFrame &&
                             (realtime ? Time.realtimeSinceStartup : Time.time) >= wakeTime;

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
                return;
            }
            yieldedFrame = Time.frameCount;
            atEndOfFrame = routine.Current is WaitForEndOfFrame;
            // Any other yielded value, including a Coroutine or a nested IEnumerator, only waits
            // one frame here, whereas the engine waits until that coroutine finishes.
            realtime = routine.Current is WaitForSecondsRealtime;
            // The wake-up time is taken now, so one WaitForSeconds can be yielded again and again.
            wakeTime = routine.Current switch
            {
                WaitForSeconds w => Time.time + w.seconds,
                WaitForSecondsRealtime w => Time.realtimeSinceStartup + w.seconds,
                _ => 0f,
            };
        }
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    /// <summary>Instantiate: clones a whole tree, remapping references inside it and copying lists and arrays.</summary>
    internal static class Cloner
    {
        private static readonly HashSet<Type> engineBases = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion rotation) where T : Object
        {
            var sourceRoot = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(sourceRoot, null, map);
            foreach (var pair in map) CopyFields(pair.Key, pair.Value, map);
            root.name = sourceRoot.name + "(Clone)";
            if (position.HasValue)
            {
                root.transform.localPosition = position.Value;
                root.transform.localRotation = rotation;
            }
            foreach (var go in map.Values.OfType<GameObject>()) go.building = false;
            if (root.activeInHierarchy) root.Propagate(true);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { active = source.active, building = true };
            if (parent != null) clone.transform.parent = parent;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, clone.transform, map);
            return clone;
        }

        /// <summary>Engine components copy all their state; game scripts copy their public fields, as serialization does.</summary>
        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            if (source is GameObject) return;
            if (source is Behaviour b) ((Behaviour)target).enabled = b.enabled;
            bool engineType = source.GetType().Assembly == typeof(Object).Assembly;
            for (var t = source.GetType(); !engineBases.Contains(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For game scripts a private field is never copied here, even one the engine
                    // would serialize, so the clone keeps that field's initializer value.
                    if (f.IsInitOnly || f.IsNotSerialized || (!engineType && !f.IsPublic)) continue;
                    if (f.DeclaringType == typeof(Transform) && f.Name != nameof(Transform.localPosition) &&
                        f.Name != nameof(Transform.localScale) && f.Name != nameof(Transform.localRotation)) continue;
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
                default:
                    // Objects of plain serializable classes are returned as they are, so the
                    // original and the clone share one instance, while the engine's serialization
                    // gives the clone its own copy; lists are new, but their items other than
                    // engine objects are shared too.
                    return value;
            }
        }
    }
}
