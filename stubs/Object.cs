// Stand-in for the Unity engine: objects, game objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string objectName;
        [NonSerialized] internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        static bool Gone(Object o) => o is null || o.destroyed;

        // A destroyed object compares equal to null, as scripts expect after a Destroy.
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = Host.Clone(source, position, rotation);
            return (T)copies[original];
        }

        public static void Destroy(Object obj, float t = 0) => Host.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).dontDestroy = true;

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.activeInHierarchy && go.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool asset;
        [NonSerialized] internal bool dontDestroy;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = Array.Find(components, typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
            transform = (Transform)Attach(transformType);
            Host.Register(this);
            foreach (Type type in components)
            {
                if (type != transformType)
                {
                    AddComponent(type);
                }
            }
        }

        public GameObject() : this("New Game Object")
        {
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            if (value)
            {
                Host.Awaken(this);
            }
            else
            {
                Host.StopInactiveCoroutines();
            }
        }

        /// <summary>
        /// Only compares strings, so a tag that is not defined simply gives false, here and in
        /// Component.CompareTag. Unity reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Exists(require.type.IsInstanceOfType))
                {
                    AddComponent(require.type);
                }
            }
            Component component = Attach(type);
            component.OnAdded();
            if (component is MonoBehaviour behaviour)
            {
                Host.Awaken(behaviour);
            }
            return component;
        }

        // Adds a component with no messages: the caller sends them once its fields are set.
        internal Component Attach(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal virtual void OnAdded()
        {
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            // Turning a behaviour on can send OnEnable, but turning it off sends nothing here.
            // Unity calls OnDisable when an enabled behaviour on an active object is turned off.
            set
            {
                bool wasEnabled = isEnabled;
                isEnabled = value;
                if (value && !wasEnabled && this is MonoBehaviour behaviour && behaviour.awoken && gameObject.activeInHierarchy)
                {
                    Host.Send(behaviour, "OnEnable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Host.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Host.Invoke(this, methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.Invoke(this, methodName, time, repeatRate);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal double resumeTime;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;
        [NonSerialized] Transform parentValue;
        [NonSerialized] readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value;
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 lossyScale => parentValue is null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue);

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // Setting the parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get => parentValue;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                parentValue?.children.Remove(this);
                parentValue = value;
                value?.children.Add(this);
                if (value?.gameObject.asset == true)
                {
                    Host.Prefab(gameObject);
                }
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = value is null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
        }

        public Vector3 position
        {
            get => parentValue is null ? localPositionValue : parentValue.TransformPoint(localPositionValue);
            set => localPositionValue = parentValue is null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue is null ? localRotationValue : parentValue.rotation * localRotationValue;
            set => localRotationValue = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
            return parentValue is null ? inParent : parentValue.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentValue is null ? point : parentValue.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return new Vector3(p.x / localScaleValue.x, p.y / localScaleValue.y, p.z / localScaleValue.z);
        }

        // Moves along the object's own axes.
        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Rotate(Vector3 eulers) => localRotationValue = localRotationValue * Quaternion.Euler(eulers);

        public void Rotate(Vector3 axis, float angle) => localRotationValue = localRotationValue * Quaternion.AngleAxis(angle, axis);

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object and sends no messages. Unity's CreateInstance also calls
        /// Awake and OnEnable on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is dropped here, as the range bounds and tooltip text below are. Unity
        /// keeps each of them in a public field for the Inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
