using UnityEngine.UIElements;
using WorldBuilder.Core.Localization;

namespace WorldBuilder.UI
{
    /// <summary>
    /// Shows one popup at a time in the UI root: a title, a text and a row of buttons.
    /// </summary>
    public class PopupSystem : IPopupSystem
    {
        #region Methods
        /// <summary>
        /// Popups are shown in uiRoot.
        /// </summary>
        public PopupSystem(VisualElement uiRoot, ILocalizationSystem localizationSystem)
        {
            m_UIRoot = uiRoot;
            m_LocalizationSystem = localizationSystem;
        }

        /// <summary>
        /// An error popup with the message and an OK button.
        /// </summary>
        public void ShowErrorPopup(string message)
        {
            ShowPopup(m_LocalizationSystem.Localize(ERROR_TITLE_KEY), message, OkButton());
        }

        /// <summary>
        /// A popup with the localized title and text and an OK button.
        /// </summary>
        public void ShowOkPopupLocalized(string titleKey, string textKey)
        {
            ShowPopup(m_LocalizationSystem.Localize(titleKey), m_LocalizationSystem.Localize(textKey), OkButton());
        }

        /// <summary>
        /// Replaces the shown popup with a new one.
        /// </summary>
        private void ShowPopup(string title, string text, params PopupButton[] buttons)
        {
            ClosePopup(m_CurrentPopup);
            VisualElement popup = new VisualElement();
            popup.AddToClassList("popup");
            popup.Add(new Label(title) { name = "title" });
            popup.Add(new Label(text) { name = "text" });
            VisualElement buttonRow = new VisualElement { name = "buttons" };
            foreach (PopupButton popupButton in buttons)
            {
                Button button = new Button { text = popupButton.label };
                button.AddToClassList("popup-button-" + popupButton.type.ToString().ToLowerInvariant());
                button.clicked += () =>
                {
                    popupButton.onClick?.Invoke();
                    if (popupButton.onClickClosePopup) ClosePopup(popup);
                };
                buttonRow.Add(button);
            }
            popup.Add(buttonRow);
            m_UIRoot.Add(popup);
            m_CurrentPopup = popup;
        }

        /// <summary>
        /// Removes a popup from the UI root (none when null).
        /// </summary>
        private void ClosePopup(VisualElement popup)
        {
            if (popup == null) return;
            m_UIRoot.Remove(popup);
            if (m_CurrentPopup == popup) m_CurrentPopup = null;
        }

        /// <summary>
        /// A primary button labelled OK that closes the popup.
        /// </summary>
        private PopupButton OkButton()
        {
            return new PopupButton { type = PopupButtonType.Primary, label = m_LocalizationSystem.Localize(OK_LABEL_KEY) };
        }
        #endregion

        #region Fields
        private const string ERROR_TITLE_KEY = "ERROR_POPUP_TITLE";
        private const string OK_LABEL_KEY = "OK_LABEL";
        private readonly VisualElement m_UIRoot = null;
        private readonly ILocalizationSystem m_LocalizationSystem = null;
        private VisualElement m_CurrentPopup = null;
        #endregion
    }
}
