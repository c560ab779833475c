// Stand-in for UnityEngine.GameObject and UnityEngine.PrimitiveType (Unity engine): a named, layered,
// activatable node of the scene that owns a Transform and a list of components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The kinds of built-in primitive objects.</summary>
    public enum PrimitiveType
    {
        Sphere = 0,
        Cube = 3
    }

    /// <summary>An object in the scene: a Transform plus components, active or inactive.</summary>
    public sealed class GameObject : Object
    {
        #region Properties
        /// <summary>The Transform (always present).</summary>
        public Transform transform => m_Transform;

        /// <summary>The layer index (0–31).</summary>
        public int layer
        {
            get => m_Layer;
            set => m_Layer = value;
        }

        /// <summary>The object's own active flag.</summary>
        public bool activeSelf => m_ActiveSelf;

        /// <summary>True if the object and all its ancestors are active.</summary>
        public bool activeInHierarchy =>
            m_ActiveSelf && (m_Transform.m_Parent is null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);
        #endregion

        #region Methods
        /// <summary>Creates an active GameObject named "New Game Object" with a Transform.</summary>
        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>Creates an active GameObject with the given name and a Transform.</summary>
        public GameObject(string name)
        {
            this.name = name;
            s_Live.Add(this);
            AddComponent(typeof(Transform));
        }

        /// <summary>Finds an active GameObject by name, or null.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in s_Live)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>Creates a cube or sphere with a MeshFilter, a MeshRenderer holding the default material and a collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = Primitives.Create(type);
            go.AddComponent<MeshRenderer>().sharedMaterial = s_DefaultMaterial ??= new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = "Default-Material" };
            go.AddComponent<BoxCollider>().size = Vector3.one;
            return go;
        }

        /// <summary>Adds a new component of type T; Awake (and OnEnable) run at once if the object is active.</summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>The first component of type T (class or interface), or null.</summary>
        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T match)
                {
                    return match;
                }
            }
            return default;
        }

        /// <summary>The first component of the given type (class or interface), or null.</summary>
        public Component GetComponent(Type type)
        {
            return m_Components.Find(type.IsInstanceOfType);
        }

        /// <summary>Gets the first component of type T; true if there is one.</summary>
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component is not null;
        }

        /// <summary>All T on this object and its descendants (depth first); inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_Transform.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>
        /// Activates or deactivates the object; OnEnable/OnDisable follow the change of activeInHierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Engine.RefreshHierarchy(this);
            }
        }

        /// <summary>
        /// Deep copy of the tree: every GameObject and component, with references inside the tree remapped.
        /// </summary>
        internal override Object CloneObject()
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(map);
            foreach (Object clone in map.Values)
            {
                if (clone is Component c && clone is not Transform)
                {
                    Remap(c, map);
                }
            }
            return copy;
        }

        /// <summary>Adds a new component of the given type; as <see cref="AddComponent{T}"/>.</summary>
        public Component AddComponent(Type type)
        {
            if (m_Transform is not null && type.IsInstanceOfType(m_Transform))
            {
                return m_Transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            CreateSerializedFields(c);
            if (c is Transform t)
            {
                // A RectTransform replaces the plain Transform, keeping pose and hierarchy.
                if (m_Transform is null)
                {
                    m_Components.Insert(0, t);
                }
                else
                {
                    m_Transform.MoveTo(t);
                    m_Components[m_Components.IndexOf(m_Transform)] = t;
                    m_Transform.m_Destroyed = true;
                }
                m_Transform = t;
                return t;
            }
            m_Components.Add(c);
            if (activeInHierarchy)
            {
                Engine.Awake(c);
                if (c is Behaviour b)
                {
                    Engine.RefreshEnabled(b, false);
                }
            }
            return c;
        }

        private GameObject(GameObject source)
        {
            name = source.name;
            m_Layer = source.m_Layer;
            m_ActiveSelf = source.m_ActiveSelf;
            s_Live.Add(this);
        }

        private GameObject CloneTree(Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(this);
            map[this] = copy;
            foreach (Component c in m_Components)
            {
                Component clone = (Component)c.CloneObject();
                clone.m_GameObject = copy;
                clone.m_Awoken = false;
                if (clone is Behaviour b)
                {
                    b.m_Live = false;
                    b.m_Started = false;
                }
                if (clone is Transform t)
                {
                    t.m_Parent = null;
                    t.m_Children = new List<Transform>();
                    copy.m_Transform = t;
                }
                copy.m_Components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                Transform childCopy = child.m_GameObject.CloneTree(map).m_Transform;
                childCopy.m_Parent = copy.m_Transform;
                copy.m_Transform.m_Children.Add(childCopy);
            }
            return copy;
        }

        /// <summary>
        /// As Unity's serializer does for a new component: a serialized field (public or [SerializeField]) of a
        /// [Serializable] class type with a parameterless constructor (e.g. a UnityEvent) that is null gets an instance.
        /// </summary>
        private static void CreateSerializedFields(Component c)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly;
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    Type type = f.FieldType;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && type.IsClass &&
                        !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) &&
                        !typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null &&
                        f.GetValue(c) == null)
                    {
                        f.SetValue(c, Activator.CreateInstance(type));
                    }
                }
            }
        }

        private static void Remap(Component clone, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly;
            for (Type t = clone.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (!f.FieldType.IsValueType && f.GetValue(clone) is Object o &&
                        map.TryGetValue(o, out Object counterpart))
                    {
                        f.SetValue(clone, counterpart);
                    }
                }
            }
        }
        #endregion

        #region Fields
        internal static readonly List<GameObject> s_Live = new List<GameObject>();
        private static Material s_DefaultMaterial = null;
        internal readonly List<Component> m_Components = new List<Component>();
        private Transform m_Transform = null;
        private int m_Layer = 0;
        private bool m_ActiveSelf = true;
        #endregion
    }
}
