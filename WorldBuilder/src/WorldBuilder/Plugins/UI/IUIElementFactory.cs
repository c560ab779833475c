using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.UI;

namespace WorldBuilder.Plugins.UI
{
    /// <summary>
    /// Creates styled UI elements and adds each to its parent; a null parent leaves the element
    /// unattached. The *Localized methods take localization keys instead of text.
    /// </summary>
    public interface IUIElementFactory
    {
        public IUIWindowElement CreateWindow(VisualElement parent, WindowStyles styles, string name);
        public Label CreateLabel(VisualElement parent, string text, LabelStyles style);
        public Label CreateLabelLocalized(VisualElement parent, string key, LabelStyles style = LabelStyles.Default);
        public VisualElement CreateContainer(VisualElement parent, ContainerStyles styles = ContainerStyles.None);
        public VisualElement CreateIcon(VisualElement parent, Texture2D icon, float width, float height);
        public VisualElement CreateSpaceHorizontal(VisualElement parent, float width);
        public VisualElement CreateSpaceVertical(VisualElement parent, float height);
        public IUISelection CreateTabSelection(VisualElement parent);
        public VisualElement CreateInfoBoxLocalized(VisualElement parent, string key, InfoBoxStyles style);
        public Button CreateHelpButton(VisualElement parent);
        /// <summary>
        /// The choices are shown as given; index selects the initial choice.
        /// </summary>
        public DropdownField CreateDropdownFieldLocalized(VisualElement parent, string labelKey, List<string> choices, int index, DropdownStyles style, LabelStyles labelStyle);
        public Button CreateButtonLocalized(VisualElement parent, string titleText, ButtonStyles style);
        public Button CreateButton(VisualElement parent, string text, ButtonStyles style);
        /// <summary>
        /// columnNames and columnWidths pair up by index.
        /// </summary>
        public IUITable CreateTable(VisualElement parent, string[] columnNames, int[] columnWidths, TableStyles style, TableLabelStyles labelStyle, TableEntryStyles entryStyle);
    }
}
