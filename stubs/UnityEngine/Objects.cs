// Part of the Unity engine stand-in (stubs/UnityEngine): written from how the scripts use Unity's
// documented API, not from Unity's code. Objects, components, the hierarchy and scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// This is plain reference equality, so a destroyed object does not Equals null here.
        /// Unity's Equals treats a destroyed object as null, the same way its == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = Clone(original, parent);
            clone.name = original.name + "(Clone)";
            if (original.activeSelf) clone.SetActive(true);
            return clone;
        }

        // Builds the copy switched off, so nothing in it wakes before the whole tree is there.
        private static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            copy.SetActive(false);
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component c = (Component)Activator.CreateInstance(component.GetType());
                // Only public instance fields are copied, by plain assignment, so a field pointing
                // at another object in the source tree still points at the original. Unity's
                // Instantiate also copies serialized private fields and remaps such references to
                // the copies.
                foreach (var field in component.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                    field.SetValue(c, field.GetValue(component));
                copy.Attach(c);
            }
            foreach (Transform child in source.transform.children.ToList())
            {
                GameObject childCopy = Clone(child.gameObject, copy.transform);
                if (child.gameObject.activeSelf) childCopy.SetActive(true);
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.pendingDestroy.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T found) return found;
            return null;
        }

        /// <summary>
        /// The body is empty here, while Unity moves the target out of its scene so that loading
        /// another scene leaves it alive.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActivationChanged(this, was);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            if (component is MonoBehaviour script && activeInHierarchy) Engine.Awake(script);
            return component;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // Like Unity's default, objects that are not active in the hierarchy are left out.
        public T[] GetComponentsInChildren<T>() =>
            Engine.Subtree(this).Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();

        public bool CompareTag(string value) => tag == value;

        /// <summary>
        /// This compares the whole name, so a slash-separated path is not walked down the
        /// hierarchy, as Unity's GameObject.Find does.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(go => go.activeInHierarchy && go.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so setting it calls no OnEnable or OnDisable by itself, unlike
        /// Unity's enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.stopped = true;
        }
    }

    public enum Space { World, Self }

    /// <summary>
    /// This Transform keeps no scale, so world position and rotation come from parent rotations and
    /// offsets alone. Unity's Transform also applies localScale.
    /// </summary>
    public sealed class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => parentTransform;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        // Keeps the world position and rotation, as Unity's SetParent(parent) does.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
            Engine.ActivationChanged(gameObject, was);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.Self ? rotation * translation : translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped;
        internal int startFrame;
        internal double resumeAt;
        internal AsyncOperation waitingOn;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task task;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    /// <summary>
    /// The stub drops min and max, which Unity's RangeAttribute keeps as public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenuAttribute : Attribute
    {
        public readonly string menuItem;
        public ContextMenuAttribute(string itemName) { menuItem = itemName; }
    }

    /// <summary>
    /// The type is dropped, so AddComponent here adds no required component. Unity adds it along
    /// with the script.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponentAttribute : Attribute { public RequireComponentAttribute(Type requiredComponent) { } }
}
