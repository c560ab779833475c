// Project
using WorldBuilder.Core.Localization;
using WorldBuilder.Parameter;
using WorldBuilder.Plugins;
using WorldBuilder.Plugins.UI;

// Unity
using UnityEngine.UIElements;

// System

namespace WorldBuilder.UI
{
    /// <summary>
    /// Base for windows built by the element factory. The constructor creates the window element,
    /// can start it in a transition class, and finds its content, header and footer children by
    /// name. Close adds a transition class and remembers it, so the next Open can remove it.
    /// </summary>
    public abstract class UIWindow
    {
        #region Properties
		public VisualElement Window => m_Window;
        public VisualElement Content => m_Content;
        public VisualElement Header => m_Header;
        public VisualElement Footer => m_Footer;
        public bool IsOpen => m_IsOpen;
        protected IReferenceProvider ReferenceProvider => m_ReferenceProvider;
        /// <summary>
        /// These properties read through m_ReferenceProvider, so a null provider fails on first
        /// use, including the CreateWindow call in the constructor.
        /// </summary>
        protected IUIElementFactory ElementFactory => m_ReferenceProvider.ElementFactory;
        protected ILocalizationSystem LocalizationSystem => m_ReferenceProvider.LocalizationSystem;
        protected IPopupSystem PopupSystem => m_ReferenceProvider.PopupSystem;
        protected Settings.ISettingsSystem BuilderSettings => m_ReferenceProvider.BuilderSettings;
        protected IParameterSystem GlobalParameters => m_ReferenceProvider.GlobalParameters;
        #endregion
        #region Methods
        public UIWindow(IReferenceProvider referenceProvider, VisualElement parent, string transition, WindowStyles styles, string name = "")
        {
            m_ReferenceProvider = referenceProvider;
            m_Window = ElementFactory.CreateWindow(parent, styles, name).Window;
            if (!string.IsNullOrEmpty(transition))
            {
                m_Window.AddToClassList(transition);
                // Starting with a transition class puts the window in its hidden state; IsOpen
                // stays false until Open.
                m_LastTransition = transition;
            }

            m_Content = m_Window.Q<VisualElement>("content");
            // A window without a child named content uses itself as content. Header and Footer
            // stay null if those children are absent.
            if (m_Content == null) m_Content = m_Window;
            m_Header = m_Window.Q<VisualElement>("header");
            m_Footer = m_Window.Q<VisualElement>("footer");
        }

        public virtual void Open()
        {
            // Reset to default state -> not hidden.
            m_Window.RemoveFromClassList(m_LastTransition);
            // Cleared so that the next Open removes only a class added after this point.
            m_LastTransition = null;
            m_IsOpen = true;
        }

		public virtual void Close(string transition = "bottom-side-transition")
		{
            // Slide down and hide.
            m_Window.AddToClassList(transition);
            // Only the latest class is remembered: after two Close calls with different
            // transitions, Open leaves the first class on the element.
            m_LastTransition = transition;
            m_IsOpen = false;
        }
        #endregion
		#region Fields
		private VisualElement m_Window = null;
	    private VisualElement m_Content = null;
        private VisualElement m_Header = null;
        private VisualElement m_Footer = null;
		private string m_LastTransition = null;
        private IReferenceProvider m_ReferenceProvider = null;
		private bool m_IsOpen = false;
		#endregion
	}
}
