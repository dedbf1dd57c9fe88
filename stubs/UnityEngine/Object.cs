// Stand-in for the Unity engine (written here, not Unity's code): objects, game objects,
// components, transforms and the inspector attributes, with only the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed, bNull = b is null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// A destroyed object's Equals(null) is false here, though == null is true for it. Unity's
        /// Equals gives true in that case.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target)._kept = true;

        /// <summary>
        /// Only a GameObject can be cloned here: a component passed as the original fails the cast
        /// and throws. Unity clones the component's GameObject and returns the copy's component.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
            => (T)(Object)Engine.Instantiate((GameObject)(Object)original, position, rotation, parent);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in Engine.components)
                if (c is T found && c.gameObject.activeInHierarchy) return found;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _kept;

        public string tag = "Untagged";

        public Transform transform { get; }

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Engine.objects.Add(this);
            Attach(transform);
            foreach (Type type in components)
                if (type != typeof(RectTransform)) AddComponent(type);
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            if (value && activeInHierarchy) Engine.AwakePending();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            if (activeInHierarchy) Engine.AwakePending();
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
            Engine.components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
                if (c is T found) return found;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform._children)
            {
                if (!child.gameObject._activeSelf) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public bool CompareTag(string value) => tag == value;

        /// <summary>
        /// An undefined tag gives null here, and an empty array from FindGameObjectsWithTag, unlike
        /// Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string value)
        {
            GameObject[] found = FindGameObjectsWithTag(value);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string value)
            => Engine.objects.FindAll(o => o.tag == value && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal bool _awoken, _started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public bool CompareTag(string value) => gameObject.CompareTag(value);

        internal Component Copy()
        {
            var copy = (Component)MemberwiseClone();
            copy._awoken = copy._started = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it calls no OnEnable or OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Calls the (private) method of this name after the delay, as the engine does.</summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        /// <summary>Runs the routine up to its first yield now, then one step a frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Engine.coroutines.Add((this, routine));
            return new Coroutine();
        }
    }

    public sealed class Coroutine
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public Vector3 position
        {
            // Parent scale is ignored in both directions here, while Unity multiplies a child's
            // local offset by its parents' scale.
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void Translate(Vector3 translation) => position += rotation * translation;

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public void SetAsFirstSibling()
        {
            // On a root transform _parent is null and this throws, while Unity moves a root object
            // to the front of the scene.
            _parent._children.Remove(this);
            _parent._children.Insert(0, this);
        }

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

    /// <summary>
    /// AddComponent never reads this attribute, so the required component is not added, unlike in
    /// Unity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
