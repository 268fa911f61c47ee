// Stand-in for the Unity engine, not the real one: objects, components, the scene's hierarchy
// and the script lifecycle, written from the project's callers and Unity's documented behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's objects, hierarchy and script messages in one static scene that the host
    /// drives through PlayerLoop.Frame; unlike Unity, Destroy acts at once and an exception from a
    /// message reaches the caller.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public class Object
    {
        private static int lastInstanceId;
        private int instanceId = Interlocked.Increment(ref lastInstanceId);
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        /// <summary>
        /// Copy of an object outside the scene, such as a material.
        /// </summary>
        internal virtual Object Copy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = Interlocked.Increment(ref lastInstanceId);
            copy.destroyed = false;
            return copy;
        }

        /// <summary>
        /// A GameObject is cloned with its children; for a component its whole GameObject is
        /// cloned and the matching component returned; any other object is copied.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            GameObject clone = Scene.Clone(source);
            if (original is Component component)
            {
                return (T)(Object)clone.components[source.components.IndexOf(component)];
            }
            return (T)(Object)clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform transform = copy is Component component ? component.transform : ((GameObject)(Object)copy).transform;
            transform.position = position;
            transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Unity delays Destroy until after the current frame's updates; in this stub it tears the
        /// object down at once, exactly like DestroyImmediate.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Scene.Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Scene.Destroy(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            // Unity gives a new GameObject a plain Transform; this stub always attaches a
            // RectTransform.
            Scene.Attach(this, new RectTransform());
            Scene.roots.Add(this);
        }

        /// <summary>
        /// Every object's transform is a RectTransform, so any object can be laid out.
        /// </summary>
        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                Scene.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Scene.Add(this, typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Scene.Walk(this, includeInactive).SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// The first active object of the scene with that name.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Scene.roots.ToArray().SelectMany(root => Scene.Walk(root, false)).FirstOrDefault(go => go.name == name);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.components.OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>
        /// Active objects only, this one first, then its children depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>(false).FirstOrDefault();
        }
    }

    /// <summary>
    /// A component that takes part in the lifecycle: Awake, OnEnable, Start, Update,
    /// LateUpdate, OnDisable and OnDestroy, found by name as Unity finds them.
    /// </summary>
    public class Behaviour : Component
    {
        /// <summary>
        /// Unlike Unity's Behaviour, this stub has no enabled property, so a behaviour is switched
        /// off only by deactivating or destroying its object.
        /// </summary>
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Host member: the engine's frame, run by the program or test that hosts the scripts.
    /// </summary>
    public static class PlayerLoop
    {
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            // Both values get the passed delta, so no time scale applies, whereas Unity scales
            // deltaTime by Time.timeScale.
            Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;

            // Behaviours that a Start makes are started in the same frame.
            Behaviour[] due;
            while ((due = Scene.behaviours.Where(b => b.enableCalled && !b.started).ToArray()).Length > 0)
            {
                foreach (Behaviour behaviour in due)
                {
                    if (behaviour.enableCalled && !behaviour.started)
                    {
                        behaviour.started = true;
                        Scene.Invoke(behaviour, "Start");
                    }
                }
            }

            Behaviour[] behaviours = Scene.behaviours.ToArray();
            foreach (string method in new[] { "Update", "LateUpdate" })
            {
                foreach (Behaviour behaviour in behaviours)
                {
                    if (behaviour.enableCalled && behaviour.started)
                    {
                        Scene.Invoke(behaviour, method);
                    }
                }
            }
        }
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Attach(GameObject go, Component component)
        {
            component.owner = go;
            go.components.Add(component);
            if (component is Behaviour behaviour)
            {
                behaviours.Add(behaviour);
            }
        }

        internal static Component Add(GameObject go, Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!go.components.Any(required.m_Type0.IsInstanceOfType))
                {
                    Add(go, required.m_Type0);
                }
            }

            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(go, component);
            if (component is Behaviour behaviour)
            {
                Refresh(behaviour);
            }
            return component;
        }

        /// <summary>
        /// Brings a behaviour in line with its object's active state: Awake once, then OnEnable,
        /// or OnDisable when its object is no longer active in the hierarchy.
        /// </summary>
        private static void Refresh(Behaviour behaviour)
        {
            if (behaviour.destroyed)
            {
                return;
            }
            if (behaviour.gameObject.activeInHierarchy && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Invoke(behaviour, "Awake");
            }

            bool active = !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
            if (active && !behaviour.enableCalled)
            {
                behaviour.enableCalled = true;
                Invoke(behaviour, "OnEnable");
            }
            else if (!active && behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                Invoke(behaviour, "OnDisable");
            }
        }

        internal static void Refresh(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    Refresh(behaviour);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        /// <summary>
        /// The object and its descendants, depth first; without includeInactive an inactive
        /// object is skipped with its children.
        /// </summary>
        internal static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                yield break;
            }
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject descendant in Walk(child.gameObject, includeInactive))
                {
                    yield return descendant;
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj is GameObject go)
            {
                go.transform.Detach();
                Tear(go);
            }
            else if (obj is Component component)
            {
                // Unity refuses to destroy a GameObject's Transform; here destroying it removes
                // components[0], which the transform getter relies on.
                component.gameObject.components.Remove(component);
                End(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Tear(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                Tear(child.gameObject);
            }
            foreach (Component component in go.components.ToArray())
            {
                End(component);
            }
            go.destroyed = true;
        }

        private static void End(Component component)
        {
            if (component is Behaviour behaviour)
            {
                if (behaviour.enableCalled)
                {
                    behaviour.enableCalled = false;
                    Invoke(behaviour, "OnDisable");
                }
                if (behaviour.awoken)
                {
                    Invoke(behaviour, "OnDestroy");
                }
                behaviours.Remove(behaviour);
            }
            component.destroyed = true;
        }

        /// <summary>
        /// Clones an object with its children as Unity does: each component is made anew, then
        /// its public and [SerializeField] fields are copied, with references into the cloned
        /// hierarchy pointed at the clones. The clone then wakes if it is active.
        /// </summary>
        internal static GameObject Clone(GameObject source)
        {
            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, clones);
            foreach (KeyValuePair<Object, Object> pair in clones)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, clones);
                }
            }
            clone.name = source.name + "(Clone)";
            Refresh(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> clones)
        {
            GameObject go = new GameObject(source.name);
            go.active = source.active;
            clones[source] = go;
            clones[source.transform] = go.transform;
            foreach (Component component in source.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                Attach(go, copy);
                clones[component] = copy;
            }
            if (parent != null)
            {
                go.transform.Attach(parent);
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, go.transform, clones);
            }
            return go;
        }

        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> clones)
        {
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = source.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(fields))
                {
                    if (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }

                    object value = field.GetValue(source);
                    Object reference = value as Object;
                    if (reference != null && clones.ContainsKey(reference))
                    {
                        value = clones[reference];
                    }
                    else if (value is Array array)
                    {
                        // Unity points references inside arrays and lists at the clones and copies
                        // [Serializable] plain classes by value; here an array is copied
                        // shallowly, and other reference fields such as a List<T> keep whatever
                        // the new instance's constructor made.
                        value = array.Clone();
                    }
                    else if (value != null && reference == null && !(value is string) && !field.FieldType.IsValueType)
                    {
                        // Events and other plain objects keep the fresh instance made above.
                        continue;
                    }
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// Calls a message such as "Awake" on the most derived class that declares it, private or
        /// not, as Unity does.
        /// </summary>
        internal static void Invoke(Behaviour behaviour, string message)
        {
            MethodInfo method;
            if (!messages.TryGetValue((behaviour.GetType(), message), out method))
            {
                const BindingFlags methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type type = behaviour.GetType(); method == null && type != typeof(Behaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, methods, null, Type.EmptyTypes, null);
                }
                messages[(behaviour.GetType(), message)] = method;
            }

            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                // Unity catches an exception from a message, logs it and carries on with the other
                // scripts; this stub rethrows it to whoever called Frame, Instantiate,
                // AddComponent, SetActive or Destroy, cutting short the rest of that pass.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
