using System;
using UnityEngine.UIElements;

namespace WorldBuilder.Plugins.UI
{
    /// <summary>
    /// A table with fixed columns; each Add appends one row, one entry per column.
    /// </summary>
    public interface IUITable
    {
        /// <summary>
        /// Appends a row of text entries.
        /// </summary>
        public void Add(string[] entries);
        /// <summary>
        /// Appends a row of elements; onClick (may be null) runs when the row is clicked, and
        /// stretch widens each element to its column's width.
        /// </summary>
        public void Add(VisualElement[] elements, Action onClick, bool stretch);
    }
}
