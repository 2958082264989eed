// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, Transform). Not Unity: written from what the game's scripts call, no renderer or physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal string objectName = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.objectName : objectName; }
            set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
        }

        public static void Destroy(Object obj)
        {
            Engine.MarkForDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // The root of the given object is marked, so a child brings its whole hierarchy along,
            // whereas Unity accepts only root objects here and warns for a child.
            if (!ReferenceEquals(go, null)) go.transform.root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            IEnumerable<GameObject> active = Engine.objects.Where(o => o.activeInHierarchy);
            if (typeof(T) == typeof(GameObject)) return active.Cast<T>().ToArray();
            return active.SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Plain reference equality, so a destroyed object is not Equals(null) here even though
            // == treats it as null; Unity's Equals also counts a destroyed object as null.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Only the name, where Unity's ToString adds the type in brackets after it.
            return name;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        internal Scene ownerScene;
        bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (ReferenceEquals(transform.parent, null) || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => transform.root.gameObject.kept ? new Scene("DontDestroyOnLoad", -1) : ownerScene;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            ownerScene = SceneManager.GetActiveScene();
            Engine.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            // Only the flag and the coroutines change here: no OnEnable, OnDisable or delayed
            // Awake is sent, as Unity would send them.
            active = value;
            if (!value) Engine.StopCoroutinesUnder(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            Engine.Added(component);
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        // Active objects only, this one first, then its children depth first.
        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy) return new T[0];
            return GetComponents<T>().Concat(transform.Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null) continue;
                ParameterInfo[] parameters = method.GetParameters();
                received = true;
                try
                {
                    object[] args = parameters.Length == 0 ? null : new[] { value is IConvertible && !parameters[0].ParameterType.IsInstanceOfType(value) ? Convert.ChangeType(value, parameters[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) : value };
                    Engine.Invoke(behaviour, method, args);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Failed to call function {methodName} of class {behaviour.GetType().Name}: {e.Message}");
                }
            }
            if (!received) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // A plain name match over all objects, so a path with '/' is not resolved as Unity's
            // GameObject.Find does.
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.coroutines.Remove(routine);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // The new instance is named after its type, where Unity leaves the name of a created
            // instance empty.
            return new T { name = typeof(T).Name };
        }
    }

    // World position and rotation; a child keeps its local offset, so it moves with its parent. No scale.
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        Vector3 localPosition;
        Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(parentTransform, null) ? localPosition : parentTransform.rotation * localPosition + parentTransform.position; }
            set { localPosition = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(parentTransform, null) ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Transform root => ReferenceEquals(parentTransform, null) ? this : parentTransform.root;
        public int childCount => Children.Count;

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.Children.Remove(this);
            parentTransform = newParent;
            parentTransform?.Children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public Transform Find(string name)
        {
            // Direct children only, matched by name; Unity's Transform.Find also follows paths
            // such as "a/b".
            return Children.FirstOrDefault(c => c.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToList().GetEnumerator();
        }
    }
}
