// Stand-in for the engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform): a plain scene graph whose life cycle is run by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Object
    {
        internal bool m_destroyed;
        string m_name;
        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed, bNull = ReferenceEquals(b, null) || b.m_destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Only a GameObject can be cloned here, and passing a component throws
        /// InvalidCastException; Unity's Instantiate also copies a component with its whole object
        /// and returns the copied component.
        /// </summary>
        public static Object Instantiate(Object original) { return Engine.Clone((GameObject)original); }
        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static Object FindObjectOfType(Type type) { return Engine.AllComponents().FirstOrDefault(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled { get { return m_enabled; } set { m_enabled = value; Engine.Refresh(this); } }
    }

    public class Coroutine { internal IEnumerator m_routine; internal MonoBehaviour m_owner; }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_live;
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        // Calls the named message method (any access level) if the script has it; an exception is
        // logged and the caller goes on.
        internal void Send(string method, params object[] args)
        {
            MethodInfo m;
            string key = GetType().FullName + "." + method;
            if (!s_methods.TryGetValue(key, out m))
            {
                for (Type t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                s_methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogError(GetType().Name + "." + method + ": " + e.InnerException); }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            m_components.Add(transform);
            Engine.AddRoot(this);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            m_components.Add(c);
            if (c is Behaviour) Engine.Refresh((Behaviour)c);
            return c;
        }

        public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return m_components.OfType<T>().ToArray(); }
        public Component GetComponent(Type type) { return m_components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.m_children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    // A child's world position is its parent's world position plus its local position.
    public class Transform : Component
    {
        internal List<Transform> m_children = new List<Transform>();
        Transform m_parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return m_parent; } set { SetParent(value); } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        public int GetSiblingIndex() { return m_parent == null ? Engine.s_roots.IndexOf(gameObject) : m_parent.m_children.IndexOf(this); }
        public Transform FindChild(string childName) { return m_children.FirstOrDefault(c => c.name == childName); }

        public void SetAsFirstSibling()
        {
            // A root object keeps its place in this stub; Unity also moves a root object to the
            // top of the scene's list.
            if (m_parent == null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(0, this);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this); else Engine.s_roots.Remove(gameObject);
            m_parent = newParent;
            if (m_parent != null) m_parent.m_children.Add(this); else Engine.s_roots.Add(gameObject);
            // Only world position is kept here; Unity's SetParent with worldPositionStays also
            // keeps world rotation and scale.
            if (worldPositionStays) position = world;
            if (wasActive != gameObject.activeInHierarchy) Engine.RefreshTree(gameObject);
        }

        public Vector3 position
        {
            // Unity also applies the parent's rotation and scale to localPosition; this stub
            // ignores both.
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { Quaternion p = m_parent == null ? Quaternion.identity : m_parent.rotation; localRotation = new Quaternion(-p.x, -p.y, -p.z, p.w) * value; }
        }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
    }

    // Anchors sit at the parent's centre, so the anchored position is the local position.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
    }
}
