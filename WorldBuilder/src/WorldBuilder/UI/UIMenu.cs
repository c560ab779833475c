using System;
using UnityEngine.UIElements;
using WorldBuilder.Core.Localization;

namespace WorldBuilder.UI
{
    /// <summary>
    /// A menu shown in the UI root; each Open builds a fresh page whose entries the OnMenuBuild listeners register.
    /// </summary>
    public class UIMenu : IUIMenu
    {
        #region Events
        /// <summary>
        /// Raised with each freshly built page.
        /// </summary>
        public event Action<IUIMenuPage> OnMenuBuild;
        #endregion

        #region Methods
        /// <summary>
        /// The menu's pages are shown in uiRoot under the menu's name.
        /// </summary>
        public UIMenu(string name, VisualElement uiRoot, ILocalizationSystem localizationSystem)
        {
            m_Name = name;
            m_UIRoot = uiRoot;
            m_LocalizationSystem = localizationSystem;
        }

        /// <summary>
        /// Closes the open page, builds a new one in the UI root and raises OnMenuBuild with it.
        /// </summary>
        public UIMenuPage Open()
        {
            Close();
            m_Page = new UIMenuPage(m_Name, m_LocalizationSystem);
            m_UIRoot.Add(m_Page.Root);
            OnMenuBuild?.Invoke(m_Page);
            return m_Page;
        }

        /// <summary>
        /// Closes the chosen entry's page (its callback gets false) and removes the page from the UI root.
        /// </summary>
        public void Close()
        {
            if (m_Page == null) return;
            m_Page.Deselect();
            m_UIRoot.Remove(m_Page.Root);
            m_Page = null;
        }
        #endregion

        #region Fields
        private readonly string m_Name = null;
        private readonly VisualElement m_UIRoot = null;
        private readonly ILocalizationSystem m_LocalizationSystem = null;
        private UIMenuPage m_Page = null;
        #endregion
    }
}
