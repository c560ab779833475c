using System;
using UnityEngine.UIElements;

namespace WorldBuilder.Plugins.UI
{
    /// <summary>
    /// A row of tabs of which one is selected at a time.
    /// </summary>
    public interface IUISelection
    {
        /// <summary>
        /// The element holding one child per tab, in the order they were added.
        /// </summary>
        public VisualElement Root { get; }
        /// <summary>
        /// Appends a tab; onSelect runs when the user selects it.
        /// </summary>
        public void Add(string label, Action onSelect);
        /// <summary>
        /// Selects the tab at index without running its onSelect.
        /// </summary>
        public void SelectNoNotify(int index);
    }
}
