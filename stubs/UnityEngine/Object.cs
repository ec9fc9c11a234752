// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        public int GetInstanceID() { return RuntimeHelpers.GetHashCode(this); }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o && this == o; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public static GameObject Instantiate(GameObject original) { return EngineHost.Clone(original, original.transform.position, original.transform.rotation); }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, position, rotation); }
        public static void Destroy(Object obj) { EngineHost.Destroy(obj as GameObject); }
        public static void DestroyImmediate(Object obj) { EngineHost.Destroy(obj as GameObject); }
        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = target is GameObject go ? go.transform : ((Component)target).transform;
            while (t.parent is not null) t = t.parent;
            t.gameObject.persistent = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool live = true, persistent, active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineHost.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) EngineHost.Activate(this, !was);
        }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (live && activeInHierarchy) EngineHost.Awake(component);
            return component;
        }
        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T t) return t;
            return null;
        }
        public T[] GetComponents<T>() where T : class
        {
            List<T> found = new List<T>();
            foreach (Component c in components) if (c is T t) found.Add(t);
            return found.ToArray();
        }
        public T GetComponentInChildren<T>() where T : class
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found) where T : class
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        // Only active objects of the loaded scenes are found, as in Unity.
        public static GameObject FindWithTag(string tag) { return EngineHost.objects.Find(go => go.activeInHierarchy && go.tag == tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject Find(string name) { return EngineHost.objects.Find(go => go.activeInHierarchy && go.name == name); }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        internal Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) { EngineHost.StartCoroutine(this, routine); }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get { return parentTransform is null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform is null ? value : value - parentTransform.position; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        // Setting the parent keeps the world position; a child of a prefab asset becomes part of it.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
                if (value is not null && !value.gameObject.live) EngineHost.MakePrefab(gameObject);
            }
        }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
    }
}
