using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Daltavio.Processes;
using UnityEngine;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core;
using WorldBuilder.Core.Commands;
using WorldBuilder.Core.Components;
using WorldBuilder.Core.Localization;
using WorldBuilder.Nodes;
using WorldBuilder.Plugins;
using WorldBuilder.Signals;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// B1: the builder's start, its plugin loading and the localization rules the pages rest on.
    /// </summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        #region Methods
        public StartTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void StartCreatesSingletonsAndSystemsAndSetsUpTheDemoPlugin()
        {
            ReferenceProvider provider = Builder.Provider;

            Assert.NotNull(provider.GetComponent<SignalsManager>());
            Assert.NotNull(provider.GetComponent<ObjectManager>());
            Assert.NotNull(provider.GetComponent<AudioManager>());
            Assert.Same(provider.GetComponent<AssetDatabase>(), provider.AssetDatabase);
            Assert.Same(provider.GetComponent<CommandSystem>(), CommandSystemBase.Instance);
            Assert.True(GameObject.Find("LogicRunner").GetComponent<LogicRunner>().IsRunning);
            Assert.All(new object[] { provider.ElementFactory, provider.PopupSystem, provider.BuilderSettings,
                provider.GlobalParameters, provider.SettingsMenu, provider.ImportersMenu, provider.AssetDataProvider,
                provider.CursorController }, Assert.NotNull);

            // The log line "Finished plugin [<Name()>] setup with result: <Status>" reports these two.
            PluginBase demo = Assert.Single(provider.Plugins, p => p.Name() == "WorldBuilderDemoPlugins.MenuEntryDemo");
            Assert.Equal(Process.ProcessStatus.Success, demo.SetupProcess.Status);
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "Plugins", "WorldBuilderDemoPlugins"), demo.LibraryFolder);
            Assert.Equal("Demo Menu Entry", provider.LocalizationSystem.Localize(demo.Name(), "SETTING_MENU_ENTRY_BUTTON_LABEL"));
        }

        [Fact]
        public void LoaderSkipsAMissingFolderAndALibraryThatIsNoAssembly()
        {
            Directory.CreateDirectory(Path.Combine(m_Folder, "Broken"));
            File.WriteAllText(Path.Combine(m_Folder, "Broken", "Broken.dll"), "not an assembly");

            Assert.Empty(PluginLoader.LoadPlugins(Builder.Provider, Path.Combine(m_Folder, "Missing")));
            Assert.Empty(PluginLoader.LoadPlugins(Builder.Provider, m_Folder));
        }

        [Fact]
        public void UnknownKeyComesBackAsTheKey()
        {
            var localization = new LocalizationSystem();
            localization.RegisterLocalizationFolder("Demo", m_Folder);

            Assert.Equal("Error", localization.Localize("ERROR_POPUP_TITLE"));
            Assert.Equal("NO_SUCH_KEY", localization.Localize("NO_SUCH_KEY"));
            Assert.Equal("NO_SUCH_KEY", localization.Localize("Demo", "NO_SUCH_KEY"));
            Assert.Equal("ERROR_POPUP_TITLE", localization.Localize("Demo", "ERROR_POPUP_TITLE"));
        }

        [Fact]
        public void FolderTextsUseTheSystemLanguageWithEnglishFallbackAndFillParameters()
        {
            File.WriteAllText(Path.Combine(m_Folder, "English.json"), "{\"GREETING\": \"Hello {name}\", \"BYE\": \"Bye\"}");
            File.WriteAllText(Path.Combine(m_Folder, "German.json"), "{\"GREETING\": \"Hallo {name}\"}");
            CultureInfo culture = CultureInfo.CurrentUICulture;
            var localization = new LocalizationSystem();
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                localization.RegisterLocalizationFolder("Demo", m_Folder);
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
            var parameters = new Dictionary<string, string> { { "name", "Ada" } };
            var label = new UnityEngine.UIElements.Label("BYE");

            localization.LocalizeAll(label, "Demo");

            Assert.Equal("Hallo Ada", localization.Localize("GREETING", parameters));
            Assert.Equal("Hallo Ada", localization.Localize("Demo", "GREETING", parameters));
            Assert.Equal("Bye", label.text);
        }
        #endregion

        #region Fields
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "StartTests_" + Guid.NewGuid().ToString("N"));
        #endregion
    }
}
