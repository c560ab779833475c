// Stand-in for UnityEngine.Component, UnityEngine.Behaviour and UnityEngine.MonoBehaviour (Unity engine):
// parts attached to a GameObject, component lookup along the hierarchy, the enabled flag and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>Base class of everything attached to a GameObject.</summary>
    public class Component : Object
    {
        #region Properties
        /// <summary>The GameObject this component is attached to.</summary>
        [JsonIgnore]
        public GameObject gameObject => m_GameObject;

        /// <summary>The Transform of the GameObject.</summary>
        [JsonIgnore]
        public Transform transform => m_GameObject?.transform;

        /// <summary>The name of the GameObject (read and written through).</summary>
        [JsonIgnore]
        public override string name
        {
            get => m_GameObject?.name;
            set => m_GameObject.name = value;
        }
        #endregion

        #region Methods
        /// <summary>The first component of type T (class or interface) on the same GameObject, or null.</summary>
        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        /// <summary>The first component of the given type on the same GameObject, or null.</summary>
        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        /// <summary>Gets the first component of type T on the same GameObject; true if there is one.</summary>
        public bool TryGetComponent<T>(out T component)
        {
            return m_GameObject.TryGetComponent(out component);
        }

        /// <summary>
        /// The first T on this GameObject or its descendants (depth first), only on active GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        /// <summary>
        /// All T on this GameObject and its descendants (depth first); inactive GameObjects only when asked.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            Collect(transform, includeInactive, result);
            return result.ToArray();
        }

        /// <summary>The first T on this GameObject or its ancestors, only on active GameObjects.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t is not null; t = t.m_Parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.TryGetComponent(out T found))
                {
                    return found;
                }
            }
            return default;
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in t.gameObject.m_Components)
            {
                if (c is T match)
                {
                    result.Add(match);
                }
            }
            foreach (Transform child in t.m_Children)
            {
                Collect(child, includeInactive, result);
            }
        }
        #endregion

        #region Fields
        internal GameObject m_GameObject = null;
        internal bool m_Awoken = false;
        #endregion
    }

    /// <summary>A component that can be enabled or disabled.</summary>
    public class Behaviour : Component
    {
        #region Properties
        /// <summary>
        /// Enabled behaviours get Start/Update; changing it on an active object sends OnEnable/OnDisable.
        /// </summary>
        [JsonIgnore]
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Engine.RefreshEnabled(this, false);
            }
        }
        #endregion

        #region Fields
        internal bool m_Live = false;
        internal bool m_Started = false;
        private bool m_Enabled = true;
        #endregion
    }

    /// <summary>Base class of scripts: receives the Unity messages and runs coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        #region Methods
        /// <summary>
        /// Starts a coroutine owned by this behaviour; on an inactive GameObject it logs an error and returns null.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_GameObject is null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartRoutine(routine, this);
        }

        /// <summary>Stops a coroutine; null is ignored.</summary>
        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopRoutine(routine);
        }
        #endregion
    }
}
