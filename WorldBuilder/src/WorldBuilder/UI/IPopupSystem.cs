namespace WorldBuilder.UI
{
    /// <summary>
    /// Shows modal popups.
    /// </summary>
    public interface IPopupSystem
    {
        public void ShowErrorPopup(string message);
        /// <summary>
        /// A popup with a title, a text and one OK button, both given as localization keys.
        /// </summary>
        public void ShowOkPopupLocalized(string titleKey, string textKey);
    }
}
