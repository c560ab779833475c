/*
 * Adds a demo page to the settings menu and fills it with sample UI whenever the page opens.
 * CreateSetupProcess subscribes RegisterMenuEntry to the settings menu's build event, and
 * RegisterMenuEntry registers a localized menu item whose page callback is BuildPage. BuildPage
 * clears the page root and rebuilds a heading, a row with a cursor dropdown and a popup button, a
 * table of text rows with one row of styled buttons, and a help button. Dropdown changes switch
 * the cursor mode, and the buttons open OK or error popups through the shared ReferenceProvider
 * services.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Plugins;
using WorldBuilder.Plugins.UI;
using static ICursorController;

namespace WorldBuilderDemoPlugins
{
    public class MenuEntryDemo : PluginBase, ILocalization
    {
        public override PluginFeatureFlags Features => PluginFeatureFlags.None;
        private const string SETTINGS_MENU_ENTRY_BUTTON_LABEL_KEY = "SETTING_MENU_ENTRY_BUTTON_LABEL";
        private const string SETTINGS_MENU_PAGE_LABEL_KEY = "SETTINGS_MENU_PAGE_LABEL";
        private const string OPEN_POPUP_BUTTON_LABEL_KEY = "SETTINGS_MENU_PAGE_OPEN_POPUP_BUTTON_LABEL";
        private const string POPUP_TITLE_KEY = "POPUP_TITLE";
        private const string POPUP_TEXT_KEY = "POPUP_TEXT";
        private const string DROPDOWN_LABEL_KEY = "DROPDOWN_LABEL";
        private const string DROPDOWN_ENTRY_SET_DEFAULT_CURSOR_KEY = "DROPDOWN_ENTRY_SET_DEFAULT_CURSOR";        
        private const string DROPDOWN_ENTRY_SET_APPLY_CURSOR_KEY = "DROPDOWN_ENTRY_SET_APPLY_CURSOR";
        private const string COLUMN_NAME_KEY = "TABLE_COLUMN_NAME";      
        private const string ENTRY_KEY = "TABLE_ENTRY";
        private const string SETTINGS_MENU_ENTRY_TOOLTIP = "#SETTINGS_MENU_ENTRY";

        public string LocalizationFolderName => "Localization Demo Menu Entry";

        public override void CreateSetupProcess()
        {
            base.CreateSetupProcess();
            // The menu item is registered only when the settings menu raises OnMenuBuild, so this
            // subscription has to be in place before that build runs.
            ReferenceProvider.SettingsMenu.OnMenuBuild += RegisterMenuEntry;
        }

        private void RegisterMenuEntry(WorldBuilder.UI.IUIMenuPage menuPage)
        {
            menuPage.RegisterMenuItemLocalized("Demo Menu Entry", SETTINGS_MENU_ENTRY_BUTTON_LABEL_KEY, SETTINGS_MENU_ENTRY_TOOLTIP, BuildPage);
        }

        private void BuildPage(bool open, VisualElement pageRoot)
        {
            // A closing call does nothing. On opening, Clear discards the previous build, so each
            // opening recreates every element and handler from scratch rather than stacking
            // duplicates.
            if (!open) return;
            pageRoot.Clear();
            
            IUIElementFactory elementFactory = ReferenceProvider.ElementFactory;
            elementFactory.CreateLabelLocalized(pageRoot, SETTINGS_MENU_PAGE_LABEL_KEY, WorldBuilder.UI.LabelStyles.H1LabelIcon);

            // The dropdown, an 80-unit spacer and the popup button are added in that order, so
            // they sit left to right in this row.
            var buttonAndDropdownContainer = elementFactory.CreateContainer(pageRoot, WorldBuilder.UI.ContainerStyles.Row);
            CreateDropdown(elementFactory, buttonAndDropdownContainer);
            elementFactory.CreateSpaceHorizontal(buttonAndDropdownContainer, 80.0f);
            CreateButton(elementFactory, buttonAndDropdownContainer);

            elementFactory.CreateSpaceVertical(pageRoot, 20.0f);
            CreateTable(elementFactory, pageRoot);
            
            elementFactory.CreateHelpButton(pageRoot);
        }

        private void CreateDropdown(IUIElementFactory elementFactory, VisualElement parent)
        {
            // The choices hold localized display strings rather than keys, so
            // DropdownChangeEventCallback has to compare against the same localized strings. Index
            // 0 makes the default-cursor entry the initial selection.
            List<string> dropdownChoices = new List<string> { ReferenceProvider.LocalizationSystem.Localize(DROPDOWN_ENTRY_SET_DEFAULT_CURSOR_KEY), ReferenceProvider.LocalizationSystem.Localize(DROPDOWN_ENTRY_SET_APPLY_CURSOR_KEY) };
            DropdownField dropdown = elementFactory.CreateDropdownFieldLocalized(parent, DROPDOWN_LABEL_KEY, dropdownChoices, 0, WorldBuilder.UI.DropdownStyles.Default, WorldBuilder.UI.LabelStyles.Monospace);
            dropdown.RegisterValueChangedCallback(DropdownChangeEventCallback);
        }

        private void DropdownChangeEventCallback(ChangeEvent<string> changeEvent)
        {
            // Each branch localizes its key again and compares the result with the new value. A
            // value that matches neither string leaves the cursor unchanged. If both keys
            // localized to the same text, the first branch would always be taken.
            if (changeEvent.newValue == ReferenceProvider.LocalizationSystem.Localize(DROPDOWN_ENTRY_SET_DEFAULT_CURSOR_KEY))
            {
                ReferenceProvider.CursorController.SetCursor(Modes.Default);
            }
            else if (changeEvent.newValue == ReferenceProvider.LocalizationSystem.Localize(DROPDOWN_ENTRY_SET_APPLY_CURSOR_KEY))
            {
                ReferenceProvider.CursorController.SetCursor(Modes.Apply);
            }
        }

        private void CreateButton(IUIElementFactory elementFactory, VisualElement parent)
        {
            Button button = elementFactory.CreateButtonLocalized(parent: parent, titleText: OPEN_POPUP_BUTTON_LABEL_KEY, WorldBuilder.UI.ButtonStyles.Primary);
            button.clicked += OpenPopup;
        }

        private void OpenPopup()
        {
            ReferenceProvider.PopupSystem.ShowOkPopupLocalized(POPUP_TITLE_KEY, POPUP_TEXT_KEY);
        }

        private void OpenErrorPopup()
        {
            ReferenceProvider.PopupSystem.ShowErrorPopup("Something could have gone wrong here. But as it is just a demo, everything is fine!");
        }
        
        private void CreateTable(IUIElementFactory elementFactory, VisualElement parent)
        {
            // The first two column headers are literal text and the third is localized. There are
            // three widths of 400 each, one for each header.
            string[] columnNames = { "Column Name", "Column Name", ReferenceProvider.LocalizationSystem.Localize(COLUMN_NAME_KEY) };
            int[] columnWidths = { 400, 400, 400 };
            IUITable table = elementFactory.CreateTable(parent, columnNames, columnWidths, WorldBuilder.UI.TableStyles.Default, WorldBuilder.UI.TableLabelStyles.Monospace, WorldBuilder.UI.TableEntryStyles.Monospace);

            // The same array is passed for every text row, so all four text rows read Entry,
            // Entry, then the localized entry.
            string[] entries = { "Entry", "Entry", ReferenceProvider.LocalizationSystem.Localize(ENTRY_KEY) };
            // These buttons get a null parent, so they stay detached until the table adds them as
            // cells of a row.
            Button secondaryButton = elementFactory.CreateButton(null, "Secondary Button Style", WorldBuilder.UI.ButtonStyles.Secondary);
            Button warningButton = elementFactory.CreateButton(null, "Warning Button Style", WorldBuilder.UI.ButtonStyles.Warning);
            Button errorButton = elementFactory.CreateButton(null, "Error Button Style", WorldBuilder.UI.ButtonStyles.Error);
            VisualElement[] buttonElements = { secondaryButton, warningButton, errorButton };

            secondaryButton.clicked += OpenPopup;
            warningButton.clicked += OpenPopup;
            // The secondary and warning buttons open the OK popup, and only the error button opens
            // the error popup.
            errorButton.clicked += OpenErrorPopup;

            table.Add(entries);
            table.Add(entries);
            table.Add(entries);
            // The button row goes between text rows. The table therefore shows three text rows,
            // then the buttons, then a final text row.
            table.Add(buttonElements, null, true);
            table.Add(entries);
        }

    }
}
