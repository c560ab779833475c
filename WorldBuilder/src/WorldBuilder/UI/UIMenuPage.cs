using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using WorldBuilder.Core.Localization;

namespace WorldBuilder.UI
{
    /// <summary>
    /// A built menu: a list of entry buttons and the root where the chosen entry builds its page.
    /// </summary>
    public class UIMenuPage : IUIMenuPage
    {
        #region Properties
        /// <summary>
        /// The menu's element, holding the entries and the page root.
        /// </summary>
        public VisualElement Root => m_Root;
        #endregion

        #region Methods
        /// <summary>
        /// An empty page named after its menu.
        /// </summary>
        public UIMenuPage(string name, ILocalizationSystem localizationSystem)
        {
            m_LocalizationSystem = localizationSystem;
            m_Root = new VisualElement { name = name };
            m_Root.AddToClassList("menu");
            m_Entries.AddToClassList("menu-entries");
            m_PageRoot.AddToClassList("menu-page");
            m_Root.Add(m_Entries);
            m_Root.Add(m_PageRoot);
        }

        /// <summary>
        /// Adds an entry button; clicking it selects the entry.
        /// </summary>
        public void RegisterMenuItem(string id, string label, string tooltip, Action<bool, VisualElement> onPage)
        {
            Button entry = new Button(() => Select(id)) { text = label, tooltip = tooltip };
            entry.AddToClassList("menu-entry");
            m_Items.Add(id, onPage);
            m_Entries.Add(entry);
        }

        /// <summary>
        /// Adds an entry with the localized label and tooltip (a null tooltip key gives none).
        /// </summary>
        public void RegisterMenuItemLocalized(string id, string labelKey, string tooltipKey, Action<bool, VisualElement> onPage)
        {
            string tooltip = tooltipKey == null ? null : m_LocalizationSystem.Localize(tooltipKey);
            RegisterMenuItem(id, m_LocalizationSystem.Localize(labelKey), tooltip, onPage);
        }

        /// <summary>
        /// Chooses an entry: the previous one's callback gets false, then this one's true, with the page root.
        /// </summary>
        public void Select(string id)
        {
            Action<bool, VisualElement> onPage = m_Items[id];
            Deselect();
            m_Selected = id;
            onPage?.Invoke(true, m_PageRoot);
        }

        /// <summary>
        /// Calls the chosen entry's callback with false and leaves no entry chosen.
        /// </summary>
        internal void Deselect()
        {
            if (m_Selected == null) return;
            Action<bool, VisualElement> onPage = m_Items[m_Selected];
            m_Selected = null;
            onPage?.Invoke(false, m_PageRoot);
        }
        #endregion

        #region Fields
        private readonly ILocalizationSystem m_LocalizationSystem = null;
        private readonly VisualElement m_Root = null;
        private readonly VisualElement m_Entries = new VisualElement();
        private readonly VisualElement m_PageRoot = new VisualElement();
        private readonly Dictionary<string, Action<bool, VisualElement>> m_Items = new Dictionary<string, Action<bool, VisualElement>>();
        private string m_Selected = null;
        #endregion
    }
}
