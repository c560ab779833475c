using UnityEngine.UIElements;
using WorldBuilder.Plugins.UI;

namespace WorldBuilder.UI
{
    /// <summary>
    /// A window made by the element factory.
    /// </summary>
    public class UIWindowElement : IUIWindowElement
    {
        #region Properties
        /// <summary>
        /// The window's root element.
        /// </summary>
        public VisualElement Window => m_Window;
        #endregion

        #region Methods
        /// <summary>
        /// Wraps a window's root element.
        /// </summary>
        public UIWindowElement(VisualElement window)
        {
            m_Window = window;
        }
        #endregion

        #region Fields
        private readonly VisualElement m_Window = null;
        #endregion
    }
}
