using System;
using UnityEngine.UIElements;
using WorldBuilder.Plugins.UI;

namespace WorldBuilder.UI
{
    /// <summary>
    /// A table made by the element factory: one row element per Add, one column width per entry.
    /// </summary>
    public class UITable : IUITable
    {
        #region Methods
        /// <summary>
        /// Rows are added under root; text entries get entryClass.
        /// </summary>
        public UITable(VisualElement root, int[] columnWidths, string entryClass)
        {
            m_Root = root;
            m_ColumnWidths = columnWidths;
            m_EntryClass = entryClass;
        }

        /// <summary>
        /// Appends a row of labels, each as wide as its column.
        /// </summary>
        public void Add(string[] entries)
        {
            Label[] labels = Array.ConvertAll(entries, e => new Label(e));
            Array.ForEach(labels, l => l.AddToClassList(m_EntryClass));
            Add(labels, null, true);
        }

        /// <summary>
        /// Appends a row of elements; a row with onClick is a button running it.
        /// </summary>
        public void Add(VisualElement[] elements, Action onClick, bool stretch)
        {
            VisualElement row = onClick != null ? new Button(onClick) : new VisualElement();
            row.AddToClassList("table-row");
            for (int i = 0; i < elements.Length; i++)
            {
                if (stretch) elements[i].style.width = m_ColumnWidths[i];
                row.Add(elements[i]);
            }
            m_Root.Add(row);
        }
        #endregion

        #region Fields
        private readonly VisualElement m_Root = null;
        private readonly int[] m_ColumnWidths = null;
        private readonly string m_EntryClass = null;
        #endregion
    }
}
