// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): only the members that the game's scripts, the example host and the
// tests call. It is not Unity; the frame loop that drives these objects is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = a is null || a.Destroyed;
            bool bIsNull = b is null || b.Destroyed;
            return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        internal virtual bool Destroyed => false;

        public static GameObject Instantiate(GameObject original) => Clone(original, null);

        /// <summary>
        /// The copy keeps the original's local position and rotation under the new parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent) => Clone(original, parent);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Clone(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(GameObject target) => target._kept = true;

        /// <summary>
        /// Components of active objects only.
        /// </summary>
        public static T[] FindObjectsOfType<T>() => Engine.ActiveComponents().OfType<T>().ToArray();

        /// <summary>
        /// Copies the object with its children and components. Inspector fields (public and
        /// [SerializeField]) are copied; a reference to something inside the original points to its
        /// copy.
        /// </summary>
        private static GameObject Clone(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = CloneTree(original, parent, copies);
            copy.name = original.name + "(Clone)";
            foreach (var pair in copies)
            {
                if (pair.Key is Component component && component is not Transform)
                {
                    CopyFields(component, (Component)pair.Value, copies);
                }
            }
            Engine.Wake(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy._activeSelf = original._activeSelf;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform._localRotation = original.transform._localRotation;
            copy.transform.localScale = original.transform.localScale;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var component in original._components.Skip(1))
            {
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (Transform child in original.transform)
            {
                CloneTree(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> copies)
        {
            for (var type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    {
                        var value = field.GetValue(source);
                        if (value is Object inner && copies.TryGetValue(inner, out var innerCopy))
                        {
                            value = innerCopy;
                        }
                        else if (value is Array array)
                        {
                            value = array.Clone();
                        }
                        field.SetValue(target, value);
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public int layer;

        internal bool _activeSelf = true;
        internal bool _kept;
        internal bool _destroyed;
        internal readonly List<Component> _components = new List<Component>();

        /// <summary>
        /// A new object stands at the root of the scene being played or built.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.Roots.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal override bool Destroyed => _destroyed;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (value)
            {
                Engine.Wake(this);
            }
            else if (wasActive)
            {
                Engine.Sleep(this);
            }
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
            Engine.Wake(this);
            return component;
        }

        internal Component Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;
        internal bool _enabledCalled;
        internal bool _started;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public string tag => _gameObject.tag;

        internal override bool Destroyed => _gameObject._destroyed;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Calls the method of that name on this script after the given seconds of game time.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public enum Space { World }

    /// <summary>
    /// Position and rotation are kept local to the parent, so children follow it.
    /// </summary>
    public sealed class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        internal Quaternion _localRotation = Quaternion.identity;
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value, Vector3.up);
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        /// <summary>
        /// Setting it keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                SetParent(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>
        /// Only world space is called.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += translation;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        /// <summary>
        /// Moves the object between parents, or to and from the scene's roots, keeping local values.
        /// </summary>
        internal void SetParent(Transform value)
        {
            if (_parent is null)
            {
                Engine.Roots.Remove(gameObject);
            }
            else
            {
                _parent._children.Remove(this);
            }
            _parent = value;
            if (value is null)
            {
                Engine.Roots.Add(gameObject);
            }
            else
            {
                value._children.Add(this);
            }
        }
    }
}
