using System;
using UnityEngine.UIElements;

namespace WorldBuilder.UI
{
    /// <summary>
    /// A menu being built; each item gets a page that its callback fills. The callback receives
    /// true when the page opens and false when it closes, together with the page's root element.
    /// </summary>
    public interface IUIMenuPage
    {
        /// <summary>
        /// The tooltip may be null for none.
        /// </summary>
        public void RegisterMenuItem(string id, string label, string tooltip, Action<bool, VisualElement> onPage);
        public void RegisterMenuItemLocalized(string id, string labelKey, string tooltipKey, Action<bool, VisualElement> onPage);
    }
}
