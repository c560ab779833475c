using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Core.Localization;
using WorldBuilder.Plugins.UI;

namespace WorldBuilder.UI
{
    /// <summary>
    /// Creates the builder's UI elements, each with a style class named after its style (e.g. "label-default").
    /// </summary>
    public class ElementFactory : IUIElementFactory
    {
        #region Methods
        /// <summary>
        /// The localization system gives the *Localized elements their text.
        /// </summary>
        public ElementFactory(ILocalizationSystem localizationSystem)
        {
            m_LocalizationSystem = localizationSystem;
        }

        /// <summary>
        /// A window with "header", "content" and "footer" children.
        /// </summary>
        public IUIWindowElement CreateWindow(VisualElement parent, WindowStyles styles, string name)
        {
            VisualElement window = Attach(parent, new VisualElement { name = name }, "window-" + Lower(styles));
            foreach (string part in new[] { "header", "content", "footer" })
            {
                window.Add(new VisualElement { name = part });
            }
            return new UIWindowElement(window);
        }

        /// <summary>
        /// A label with text.
        /// </summary>
        public Label CreateLabel(VisualElement parent, string text, LabelStyles style)
        {
            return Attach(parent, new Label(text), "label-" + Lower(style));
        }

        /// <summary>
        /// A label with the key's localized text.
        /// </summary>
        public Label CreateLabelLocalized(VisualElement parent, string key, LabelStyles style = LabelStyles.Default)
        {
            return CreateLabel(parent, m_LocalizationSystem.Localize(key), style);
        }

        /// <summary>
        /// A container with one class per set flag (e.g. "container-row").
        /// </summary>
        public VisualElement CreateContainer(VisualElement parent, ContainerStyles styles = ContainerStyles.None)
        {
            VisualElement container = Attach(parent, new VisualElement(), "container");
            foreach (ContainerStyles flag in Enum.GetValues(typeof(ContainerStyles)))
            {
                if (flag != ContainerStyles.None && styles.HasFlag(flag)) container.AddToClassList("container-" + Lower(flag));
            }
            return container;
        }

        /// <summary>
        /// An image of the texture at the given size.
        /// </summary>
        public VisualElement CreateIcon(VisualElement parent, Texture2D icon, float width, float height)
        {
            Image image = Attach(parent, new Image { image = icon }, "icon");
            image.style.width = width;
            image.style.height = height;
            return image;
        }

        /// <summary>
        /// An empty element of the given width.
        /// </summary>
        public VisualElement CreateSpaceHorizontal(VisualElement parent, float width)
        {
            VisualElement space = Attach(parent, new VisualElement(), "space-horizontal");
            space.style.width = width;
            return space;
        }

        /// <summary>
        /// An empty element of the given height.
        /// </summary>
        public VisualElement CreateSpaceVertical(VisualElement parent, float height)
        {
            VisualElement space = Attach(parent, new VisualElement(), "space-vertical");
            space.style.height = height;
            return space;
        }

        /// <summary>
        /// An empty row of tabs.
        /// </summary>
        public IUISelection CreateTabSelection(VisualElement parent)
        {
            return new UITabSelection(Attach(parent, new VisualElement(), "tab-selection"));
        }

        /// <summary>
        /// A box holding a label with the key's localized text.
        /// </summary>
        public VisualElement CreateInfoBoxLocalized(VisualElement parent, string key, InfoBoxStyles style)
        {
            VisualElement box = Attach(parent, new VisualElement(), "info-box-" + Lower(style));
            CreateLabelLocalized(box, key);
            return box;
        }

        /// <summary>
        /// A button that opens HELP_URL.
        /// </summary>
        public Button CreateHelpButton(VisualElement parent)
        {
            Button button = Attach(parent, new Button(() => Application.OpenURL(HELP_URL)), "help-button");
            button.text = m_LocalizationSystem.Localize(HELP_BUTTON_LABEL_KEY);
            return button;
        }

        /// <summary>
        /// A dropdown with the localized label, the choices and the choice at index selected (no change event).
        /// </summary>
        public DropdownField CreateDropdownFieldLocalized(VisualElement parent, string labelKey, List<string> choices, int index, DropdownStyles style, LabelStyles labelStyle)
        {
            DropdownField dropdown = Attach(parent, new DropdownField(m_LocalizationSystem.Localize(labelKey), choices, index), "dropdown-" + Lower(style));
            dropdown.AddToClassList("label-" + Lower(labelStyle));
            return dropdown;
        }

        /// <summary>
        /// A button with the key's localized text.
        /// </summary>
        public Button CreateButtonLocalized(VisualElement parent, string titleText, ButtonStyles style)
        {
            return CreateButton(parent, m_LocalizationSystem.Localize(titleText), style);
        }

        /// <summary>
        /// A button with text.
        /// </summary>
        public Button CreateButton(VisualElement parent, string text, ButtonStyles style)
        {
            return Attach(parent, new Button { text = text }, "button-" + Lower(style));
        }

        /// <summary>
        /// A table whose first row holds the column names.
        /// </summary>
        public IUITable CreateTable(VisualElement parent, string[] columnNames, int[] columnWidths, TableStyles style, TableLabelStyles labelStyle, TableEntryStyles entryStyle)
        {
            VisualElement root = Attach(parent, new VisualElement(), "table-" + Lower(style));
            return new UITable(root, columnNames, columnWidths, "table-label-" + Lower(labelStyle), "table-entry-" + Lower(entryStyle));
        }

        /// <summary>
        /// Adds the element under parent (when given) with a style class.
        /// </summary>
        private static T Attach<T>(VisualElement parent, T element, string className) where T : VisualElement
        {
            element.AddToClassList(className);
            parent?.Add(element);
            return element;
        }

        /// <summary>
        /// A style's name in lower case.
        /// </summary>
        private static string Lower(Enum style)
        {
            return style.ToString().ToLowerInvariant();
        }
        #endregion

        #region Fields
        /// <summary>
        /// The builder's help address, opened by the help button.
        /// </summary>
        private const string HELP_URL = "https://worldbuilder.example/help";
        private const string HELP_BUTTON_LABEL_KEY = "HELP_BUTTON_LABEL";
        private readonly ILocalizationSystem m_LocalizationSystem = null;
        #endregion
    }
}
