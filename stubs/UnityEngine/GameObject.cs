// Stand-in for the Unity engine (it can't be had here): GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new(); // [0] is the transform
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            components ??= Type.EmptyTypes;
            m_Transform = components.Any(t => typeof(RectTransform).IsAssignableFrom(t)) ? new RectTransform() : new Transform();
            Attach(m_Transform);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public int layer { get; set; }
        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t is not null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        /// <summary>
        /// Only Awake is sent, and only when activating; Unity also sends OnEnable on activation,
        /// OnDisable on deactivation and Start before the first Update, none of which this stub
        /// sends.
        /// </summary>
        public void SetActive(bool value)
        {
            m_ActiveSelf = value;
            if (value) Awaken(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.m_Components.OfType<T>());
            foreach (var child in go.m_Transform.m_Children) Collect(child.m_GameObject, includeInactive, list);
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type is null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException($"AddComponent: {type} is not a concrete Component type");
            if (typeof(Transform).IsAssignableFrom(type))
                return type.IsInstanceOfType(m_Transform) ? m_Transform : ReplaceTransform(type);
            // [RequireComponent] is ignored here, while Unity first adds the component types it
            // names.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy && !m_Destroyed) Messages.Wake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        // AddComponent<RectTransform>() on a plain object swaps its transform, as in Unity.
        Transform ReplaceTransform(Type type)
        {
            Transform old = m_Transform, t = (Transform)Activator.CreateInstance(type, true);
            t.m_LocalPosition = old.m_LocalPosition; t.m_LocalRotation = old.m_LocalRotation; t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (t.m_Parent is not null) t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
            t.m_Children.AddRange(old.m_Children);
            foreach (var ch in t.m_Children) ch.m_Parent = t;
            t.m_GameObject = this;
            m_Components[0] = m_Transform = t;
            old.m_Destroyed = true;
            return t;
        }

        // Awake, once, for every component of go and its children that is now active in hierarchy.
        internal static void Awaken(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (!c.m_Awoken && !c.m_Destroyed && go.activeInHierarchy) Messages.Wake(c);
            foreach (var child in go.m_Transform.m_Children.ToArray()) Awaken(child.m_GameObject);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name
        {
            get => m_GameObject is null ? base.name : m_GameObject.name;
            set { if (m_GameObject is null) base.name = value; else m_GameObject.name = value; }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        /// <summary>
        /// Changing enabled here sends no message, while Unity sends OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// The instance is only constructed; Unity's ScriptableObject.CreateInstance also sends
        /// Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }
}
