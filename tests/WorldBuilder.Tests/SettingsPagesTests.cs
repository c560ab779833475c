/*
 * Tests of settings pages opened through UI menus: the demo plugin's page under the settings menu,
 * an importer plugin's page under the importers menu, and the switching between entries in a bare
 * UIMenu. The pages are driven by clicking buttons that ButtonOf finds by their text, walking the
 * visual tree through All. The importer tests first run the importer's setup process, as a plugin
 * loader would. One of them points the shared SettingsSystem at a temporary file and afterwards
 * points it back at the persistent settings file. The constructor creates the temporary folder,
 * and Dispose closes both shared menus and deletes the folder, so the next test starts with the
 * menus closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.UIElements;

using WorldBuilder.AssetManagment;
using WorldBuilder.AssetManagment.Processes;
using WorldBuilder.Core.Localization;
using WorldBuilder.Settings;
using WorldBuilder.UI;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The demo plugin's settings page and an importer plugin's page, opened through their menus.
    /// </summary>
    [Collection("Engine")]
    public class SettingsPagesTests : IDisposable
    {
        #region Methods
        public SettingsPagesTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            ((UIMenu)Builder.Provider.SettingsMenu).Close();
            ((UIMenu)Builder.Provider.ImportersMenu).Close();
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void DemoPageIsBuiltFromTheSettingsMenuAndEachControlWorks()
        {
            VisualElement ui = Builder.Provider.GetComponent<UIDocument>().rootVisualElement;
            ((UIMenu)Builder.Provider.SettingsMenu).Open();
            Button entry = ButtonOf(ui, "Demo Menu Entry");
            Assert.Equal("Demo Menu Entry", entry.text);
            Assert.Equal("A demo of the settings page controls", entry.tooltip);

            // Clicking the entry builds its page into the UI, where it is found by the menu-page
            // class.
            entry.Click();

            VisualElement page = ui.Q<VisualElement>(className: "menu-page");
            Assert.Equal("Demo Settings Page", page.Q<Label>().text);
            Assert.Contains(All<Label>(page.Q<VisualElement>(className: "table-default")), l => l.text == "Localized Column Name");
            DropdownField dropdown = page.Q<DropdownField>();
            Assert.Equal("Cursor", dropdown.label);
            // Setting the dropdown index applies a cursor at once, and indices 1 and 0 switch
            // between two different cursor textures.
            dropdown.index = 1;
            Assert.Equal("ApplyCursor", UnityEngine.Cursor.CurrentTexture.name);
            dropdown.index = 0;
            Assert.Equal("DefaultCursor", UnityEngine.Cursor.CurrentTexture.name);

            // All three buttons open the same demo popup. OK must remove each popup before the
            // next button is clicked, otherwise the next query could find the old popup.
            foreach (string button in new[] { "Open Popup", "Secondary Button Style", "Warning Button Style" })
            {
                ButtonOf(page, button).Click();
                VisualElement popup = ui.Q<VisualElement>(className: "popup");
                Assert.Equal("Demo Popup", popup.Q<Label>("title").text);
                Assert.Equal("This is a demo popup.", popup.Q<Label>("text").text);
                ButtonOf(popup, "OK").Click();
                Assert.Null(ui.Q<VisualElement>(className: "popup"));
            }
            // The error-styled button opens a popup titled Error instead, which is closed the same
            // way.
            ButtonOf(page, "Error Button Style").Click();
            Assert.Equal("Error", ui.Q<VisualElement>(className: "popup").Q<Label>("title").text);
            ButtonOf(ui.Q<VisualElement>(className: "popup"), "OK").Click();

            // The Help button passes a link to the application to open, and the test reads it back
            // through LastOpenedURL.
            ButtonOf(page, "Help").Click();
            Assert.Equal("https://worldbuilder.example/help", Application.LastOpenedURL);

            // Clicking the entry again, and later reopening the menu and choosing the entry, each
            // leave a single page title in the whole UI, so the page is replaced rather than
            // stacked.
            entry.Click();
            Assert.Single(All<Label>(page), l => l.text == "Demo Settings Page");
            ((UIMenu)Builder.Provider.SettingsMenu).Open();
            ButtonOf(ui, "Demo Menu Entry").Click();
            Assert.Single(All<Label>(ui), l => l.text == "Demo Settings Page");
        }

        [Fact]
        public void ImporterPageWithoutExperimentalEndingsShowsTypeAndNone()
        {
            // The empty endings and the null experimental endings each show as None. With no
            // experimental endings, no On/Off tab selection is built.
            VisualElement page = OpenImporterPage(new TestImporter("TextTestImporter", AssetTypes.Text, new string[0], null));

            // The page's icon is the very image the provider returns for the asset type.
            Assert.Same(Builder.Provider.AssetDataProvider.GetIconByAssetType(AssetTypes.Text), page.Q<Image>().image);
            List<string> texts = All<Label>(page).Select(l => l.text).ToList();
            Assert.Contains("TextTestImporter", texts);
            Assert.Contains("Text", texts);
            Assert.Equal(2, texts.Count(t => t == "None"));
            Assert.Null(page.Q<VisualElement>(className: "tab-selection"));
        }

        [Fact]
        public void ImporterPageTabsWriteTheExperimentalSettingAndOpeningWritesNothing()
        {
            // The shared settings are pointed at a file in the test folder that does not exist
            // yet, so the test can see whether anything writes it.
            var settings = (SettingsSystem)Builder.Provider.BuilderSettings;
            string settingsFile = Path.Combine(m_Folder, "BuilderSettings.json");
            settings.Load(settingsFile);
            try
            {
                var importer = new TestImporter("ImageTestImporter", AssetTypes.Image, new[] { "png", "jpg" }, new[] { "exr" });
                VisualElement page = OpenImporterPage(importer);
                List<string> texts = All<Label>(page).Select(l => l.text).ToList();
                // The built-in image file types are listed joined by a comma and a space, next to
                // the importer's own endings and its experimental endings.
                Assert.Contains(string.Join(", ", AssetTypeUtilities.GetInternalFileTypesByAssetType(AssetTypes.Image)), texts);
                Assert.Contains("png, jpg", texts);
                Assert.Contains("exr", texts);
                // Opening the page writes nothing: the file is still absent and Off starts
                // selected.
                Assert.False(File.Exists(settingsFile));
                Assert.True(ButtonOf(page, "Off").ClassListContains("selected"));

                // Choosing On sets the importer's flag and saves at once under the importer's name
                // plus _USE_EXPERIMENTAL. A separate SettingsSystem reads the value back from the
                // file.
                ButtonOf(page, "On").Click();
                Assert.True(importer.UseExperimental);
                var saved = new SettingsSystem();
                saved.Load(settingsFile);
                Assert.True(saved.ReadBool("ImageTestImporter_USE_EXPERIMENTAL"));

                ButtonOf(page, "Off").Click();
                saved.Load(settingsFile);
                Assert.False(saved.ReadBool("ImageTestImporter_USE_EXPERIMENTAL"));
                Assert.False(importer.UseExperimental);
            }
            finally
            {
                // The shared settings are pointed back at the persistent file so later tests use
                // the usual settings.
                settings.Load(Path.Combine(Application.persistentDataPath, "BuilderSettings.json"));
            }
        }

        [Fact]
        public void ChoosingAnotherEntryClosesThePreviousPageWithFalse()
        {
            var calls = new List<string>();
            // The menu stands alone on a detached VisualElement, so the provider's UI is not
            // touched.
            var menu = new UIMenu("TestMenu", new VisualElement(), new LocalizationSystem());
            // OnMenuBuild fills the page. Each callback records its entry name and whether the
            // entry is being opened or closed.
            menu.OnMenuBuild += page =>
            {
                page.RegisterMenuItem("A", "A", null, (open, root) => calls.Add("A " + open));
                page.RegisterMenuItem("B", "B", null, (open, root) => calls.Add("B " + open));
            };
            UIMenuPage opened = menu.Open();

            ButtonOf(opened.Root, "A").Click();
            // Selecting B closes A with false before opening B with true, and closing the menu
            // then closes B.
            opened.Select("B");
            menu.Close();

            Assert.Equal(new[] { "A True", "A False", "B True", "B False" }, calls);
        }

        /// <summary>
        /// Sets the importer up as the plugin loader would and opens its page in the importers menu.
        /// </summary>
        private static VisualElement OpenImporterPage(TestImporter importer)
        {
            // The importer gets the provider and runs its setup process before its page is opened,
            // as it would when loaded as a plugin.
            importer.SetReferenceProvider(Builder.Provider);
            importer.CreateSetupProcess();
            Builder.Run(importer.SetupProcess);
            VisualElement ui = Builder.Provider.GetComponent<UIDocument>().rootVisualElement;
            ((UIMenu)Builder.Provider.ImportersMenu).Open();
            // The importer's menu button carries its name, which the test reads through Entry.
            ButtonOf(ui, importer.Entry).Click();
            return ui.Q<VisualElement>(className: "menu-page");
        }

        private static Button ButtonOf(VisualElement root, string text)
        {
            // First throws if no button has the text, so a missing button fails the test at the
            // lookup.
            return All<Button>(root).First(b => b.text == text);
        }

        private static IEnumerable<T> All<T>(VisualElement root) where T : VisualElement
        {
            // The walk is depth-first with each element before its children, so matches come in
            // tree order, and the root itself counts when it is a T.
            if (root is T match) yield return match;
            foreach (VisualElement child in root.Children())
            {
                foreach (T found in All<T>(child)) yield return found;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Each test instance gets a uniquely named folder under the system temp path.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "SettingsPagesTests_" + Guid.NewGuid().ToString("N"));
        #endregion

        /// <summary>
        /// A short importer plugin, as importer authors hand them in.
        /// </summary>
        private sealed class TestImporter : AssetImporterPluginBase
        {
            public TestImporter(string name, AssetTypes type, string[] endings, string[] experimental)
            {
                m_Name = name;
                m_Type = type;
                m_Endings = endings;
                m_Experimental = experimental;
            }

            /// <summary>
            /// Entry exposes the protected ImporterName so the test can find the importer's menu
            /// button.
            /// </summary>
            public string Entry => ImporterName;
            public override AssetTypes SupportedAssetType => m_Type;
            public override string[] SupportedFileEndings => m_Endings;
            public override string[] ExperimentalFileEndings => m_Experimental;
            protected override string ImporterName => m_Name;

            public override AssetImportProcess CreateImportProcess(string filePath, string outputPath) => null;

            /// <summary>
            /// This override adds nothing to the page, so the icon, labels and tabs that the tests
            /// check are not built here.
            /// </summary>
            protected override void BuildSettingsPage(VisualElement root)
            {
            }

            private readonly string m_Name;
            private readonly AssetTypes m_Type;
            private readonly string[] m_Endings;
            private readonly string[] m_Experimental;
        }
    }
}
