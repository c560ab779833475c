using System;
using UnityEngine.UIElements;
using WorldBuilder.Plugins.UI;

namespace WorldBuilder.UI
{
    /// <summary>
    /// A table made by the element factory: a header row of column names, then one row element per Add.
    /// </summary>
    public class UITable : IUITable
    {
        #region Methods
        /// <summary>
        /// Rows are added under root, starting with the header row (class "table-header", its labels labelClass);
        /// text entries get entryClass.
        /// </summary>
        public UITable(VisualElement root, string[] columnNames, int[] columnWidths, string labelClass, string entryClass)
        {
            m_Root = root;
            m_ColumnWidths = columnWidths;
            m_EntryClass = entryClass;
            AddLabelRow(columnNames, labelClass).AddToClassList("table-header");
        }

        /// <summary>
        /// Appends a row of labels, each as wide as its column.
        /// </summary>
        public void Add(string[] entries)
        {
            AddLabelRow(entries, m_EntryClass);
        }

        /// <summary>
        /// Appends a row of elements; a row with onClick is a button running it.
        /// </summary>
        public void Add(VisualElement[] elements, Action onClick, bool stretch)
        {
            AddRow(elements, onClick, stretch);
        }

        private VisualElement AddLabelRow(string[] texts, string className)
        {
            Label[] labels = Array.ConvertAll(texts, text => new Label(text));
            Array.ForEach(labels, label => label.AddToClassList(className));
            return AddRow(labels, null, true);
        }

        private VisualElement AddRow(VisualElement[] elements, Action onClick, bool stretch)
        {
            VisualElement row = onClick != null ? new Button(onClick) : new VisualElement();
            row.AddToClassList("table-row");
            for (int i = 0; i < elements.Length; i++)
            {
                if (stretch) elements[i].style.width = m_ColumnWidths[i];
                row.Add(elements[i]);
            }
            m_Root.Add(row);
            return row;
        }
        #endregion

        #region Fields
        private readonly VisualElement m_Root = null;
        private readonly int[] m_ColumnWidths = null;
        private readonly string m_EntryClass = null;
        #endregion
    }
}
