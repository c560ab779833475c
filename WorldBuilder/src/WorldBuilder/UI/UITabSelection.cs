using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using WorldBuilder.Plugins.UI;

namespace WorldBuilder.UI
{
    /// <summary>
    /// A row of tab buttons; the selected one has the class "selected".
    /// </summary>
    public class UITabSelection : IUISelection
    {
        #region Properties
        /// <summary>
        /// The element holding the tab buttons.
        /// </summary>
        public VisualElement Root => m_Root;
        #endregion

        #region Methods
        /// <summary>
        /// Tabs are added under root.
        /// </summary>
        public UITabSelection(VisualElement root)
        {
            m_Root = root;
        }

        /// <summary>
        /// Appends a tab button; clicking it selects it and runs onSelect.
        /// </summary>
        public void Add(string label, Action onSelect)
        {
            int index = m_Tabs.Count;
            Button tab = new Button { text = label };
            tab.AddToClassList("tab");
            tab.clicked += () =>
            {
                SelectNoNotify(index);
                onSelect?.Invoke();
            };
            m_Tabs.Add(tab);
            m_Root.Add(tab);
        }

        /// <summary>
        /// Marks the tab at index selected and the others not.
        /// </summary>
        public void SelectNoNotify(int index)
        {
            for (int i = 0; i < m_Tabs.Count; i++)
            {
                if (i == index) m_Tabs[i].AddToClassList(SELECTED_CLASS);
                else m_Tabs[i].RemoveFromClassList(SELECTED_CLASS);
            }
        }
        #endregion

        #region Fields
        private const string SELECTED_CLASS = "selected";
        private readonly VisualElement m_Root = null;
        private readonly List<Button> m_Tabs = new List<Button>();
        #endregion
    }
}
