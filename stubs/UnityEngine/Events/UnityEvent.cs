// Stand-in for UnityEngine.Events.UnityAction / UnityEvent (Unity engine): callback delegates and events holding a
// list of listeners that Invoke calls in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// A parameterless callback.
    /// </summary>
    public delegate void UnityAction();

    /// <summary>
    /// A callback with one argument.
    /// </summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// An event with no arguments.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        #region Methods
        /// <summary>
        /// Adds a listener.
        /// </summary>
        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        /// <summary>
        /// Calls every listener.
        /// </summary>
        public void Invoke()
        {
            foreach (var listener in m_Listeners.ToArray()) listener();
        }
        #endregion

        #region Fields
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        #endregion
    }

    /// <summary>
    /// An event with one argument; subclassed for serializable concrete event types.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        #region Methods
        /// <summary>
        /// Adds a listener.
        /// </summary>
        public void AddListener(UnityAction<T0> call)
        {
            m_Listeners.Add(call);
        }

        /// <summary>
        /// Removes the first occurrence of a listener.
        /// </summary>
        public void RemoveListener(UnityAction<T0> call)
        {
            m_Listeners.Remove(call);
        }

        /// <summary>
        /// Calls every listener with the argument.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            foreach (var listener in m_Listeners.ToArray()) listener(arg0);
        }
        #endregion

        #region Fields
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
        #endregion
    }
}
