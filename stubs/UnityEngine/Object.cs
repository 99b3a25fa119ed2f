// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour and
// MonoBehaviour. Objects live in the stand-in's scene (see Engine.cs), which sends them Unity's
// messages; prefab assets loaded from a bundle stay outside the scene until instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] string m_Name = string.Empty;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// The type is given without its namespace here, unlike Unity, which prints the full name,
        /// such as UnityEngine.GameObject.
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override int GetHashCode() => GetInstanceID();

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) && IsNull(b) || ReferenceEquals(a, b) && !IsNull(a);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform src = SourceTransform(original);
            T clone = Engine.Clone(original, null);
            if (src != null)
            {
                var tr = SourceTransform(clone);
                tr.position = src.position;
                tr.rotation = src.rotation;
            }
            return Engine.Activate(clone);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            Transform src = SourceTransform(original);
            T clone = Engine.Clone(original, parent);
            if (instantiateInWorldSpace && src != null)
            {
                var tr = SourceTransform(clone);
                tr.position = src.position;
                tr.rotation = src.rotation;
            }
            return Engine.Activate(clone);
        }

        static Transform SourceTransform(Object o) => o is GameObject g ? g.transform : (o as Component)?.transform;
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] string m_Tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            Attach(new Transform());
            if (!asset)
            {
                Engine.Register(this);
            }
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public string tag
        {
            get { return m_Tag; }
            set { ProjectSettings.CheckTag(value); m_Tag = value; }
        }

        public bool CompareTag(string t) => m_Tag == t;

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf)
            {
                return;
            }
            Engine.ChangeActive(this, () => m_ActiveSelf = value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform) && transform is RectTransform)
            {
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is RectTransform rt)
            {
                rt.TakeOver(transform);
                c.m_GameObject = this;
                m_Components[0] = rt;
            }
            else
            {
                Attach(c);
            }
            if (!m_IsAsset && activeInHierarchy)
            {
                Engine.Awake(c);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t)
            {
                Collect(child, includeInactive, list);
            }
        }

        /// <summary>
        /// This stub walks up through parents whether they are active or not, unlike Unity, which
        /// by default finds only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            ProjectSettings.CheckTag(tag);
            return Engine.SceneObjects.Where(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken, m_Started, m_EnabledSent;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        /// <summary>
        /// Only the getter is overridden, so setting name on a component writes a field that this
        /// getter ignores, unlike Unity, where it renames the GameObject.
        /// </summary>
        public override string name => m_GameObject.name;
        public bool CompareTag(string t) => m_GameObject.CompareTag(t);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Engine.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMessage(GetType(), methodName, 0);
            Coroutine c = StartCoroutine((IEnumerator)m.Invoke(this, null));
            c.m_Method = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine);
        /// <summary>Stops every coroutine of this behaviour started by this method name.</summary>
        public void StopCoroutine(string methodName) => Engine.StopCoroutine(this, methodName);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }
}
