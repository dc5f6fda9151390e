// Stands in for the Unity engine's objects, components and transforms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class Header : Attribute {
        public Header(string header) {
        }
    }

    public class Object {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        /// <summary>Destroys the object once t seconds of game time have passed, at a frame's end.</summary>
        public static void Destroy(Object obj, float t = 0) {
            if (obj != null) Engine.destroys.Add((obj, Engine.time + t));
        }

        /// <summary>Copies the object and its children; public and serialized fields are copied.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) {
            var copy = Copy(original, parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // The copy is made active whatever the original's state, whereas Unity's Instantiate
            // gives the clone the original's active state.
            copy.SetActive(true);
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent) {
            var copy = new GameObject(original.name) {tag = original.tag, activeSelf = false};
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (var component in original.components) {
                var clone = (Component) Activator.CreateInstance(component.GetType(), true);
                for (var type = component.GetType(); type != null; type = type.BaseType) {
                    var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                BindingFlags.DeclaredOnly);
                    foreach (var field in fields.Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)))) {
                        // Field values are copied as they are, so a field pointing to an object
                        // inside the copied hierarchy still points to the original; Unity remaps
                        // such references to the clone's own objects.
                        field.SetValue(clone, field.GetValue(component));
                    }
                }

                copy.Add(clone);
            }

            foreach (var child in original.Children()) {
                Copy(child, copy.transform).activeSelf = child.activeSelf;
            }

            return copy;
        }

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object") {
            this.name = name;
            transform = new Transform {gameObject = this};
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal IEnumerable<GameObject> Children() => Engine.objects.Where(g => g.transform.parent == transform).ToList();

        public void SetActive(bool value) {
            activeSelf = value;
            Engine.Awaken();
        }

        public T AddComponent<T>() where T : Component, new() {
            return (T) Add(new T());
        }

        internal Component Add(Component component) {
            component.gameObject = this;
            components.Add(component);
            Engine.Awaken();
            return component;
        }

        /// <summary>
        /// The transform is never put in components, so GetComponent&lt;Transform&gt;() returns
        /// null here, while Unity returns the transform.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string t) => tag == t;

        public static GameObject Find(string name) {
            // Only whole names match; unlike Unity, a path with slashes is not followed through
            // the hierarchy.
            return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() {
            var found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.GetComponentInParent<T>();
        }

        public bool CompareTag(string t) => gameObject.CompareTag(t);
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public static void print(object message) {
            Debug.Log(message);
        }
    }

    /// <summary>A child keeps its place relative to its parent; there is no scale.</summary>
    public class Transform : Component {
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        private Transform parentTransform;

        public Transform parent {
            get => parentTransform;
            set {
                var (p, r) = (position, rotation);
                parentTransform = value;
                (position, rotation) = (p, r);
            }
        }

        public Vector3 position {
            get => parent == null ? localPosition : parent.rotation * localPosition + parent.position;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public void Rotate(Vector3 eulers) {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
    }
}
