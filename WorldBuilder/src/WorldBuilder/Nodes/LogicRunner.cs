using UnityEngine;

namespace WorldBuilder.Nodes
{
    /// <summary>
    /// The scene's logic runner (on the object "LogicRunner"): node logic runs while it is active and enabled.
    /// </summary>
    public class LogicRunner : MonoBehaviour, ILogicRunner
    {
        #region Properties
        /// <summary>
        /// True while the component is enabled and its GameObject is active in the hierarchy.
        /// </summary>
        public bool IsRunning => enabled && gameObject.activeInHierarchy;
        #endregion
    }
}
