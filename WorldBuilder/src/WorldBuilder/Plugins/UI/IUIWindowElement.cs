using UnityEngine.UIElements;

namespace WorldBuilder.Plugins.UI
{
    /// <summary>
    /// A window made by the element factory.
    /// </summary>
    public interface IUIWindowElement
    {
        /// <summary>
        /// The window's root element.
        /// </summary>
        public VisualElement Window { get; }
    }
}
