/*
 * Checks the builder's start-up through Builder.Provider, plugin loading from folders, and
 * localization lookups. Each test instance gets its own temp folder, made in the constructor and
 * removed with its contents in Dispose, which the loader and localization tests fill with files.
 * The setup-order test compiles a small plugin library with Roslyn and writes it into that folder
 * in the folder/name.dll layout. It then steps the builder until both plugins' setup processes
 * have finished and reads the order in which they ran.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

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
    /// The builder's start, its plugin loading and the localization rules the pages rest on.
    /// </summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        #region Methods
        public StartTests()
        {
            // xUnit builds a new instance for each test, so each test starts with an empty folder
            // of its own.
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            // The delete is recursive, since tests leave subfolders and files behind.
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
            // The runner is found by name in the scene, not through the provider.
            Assert.True(GameObject.Find("LogicRunner").GetComponent<LogicRunner>().IsRunning);
            Assert.All(new object[] { provider.ElementFactory, provider.PopupSystem, provider.BuilderSettings,
                provider.GlobalParameters, provider.SettingsMenu, provider.ImportersMenu, provider.AssetDataProvider,
                provider.CursorController }, Assert.NotNull);

            // The log line "Finished plugin [<Name()>] setup with result: <Status>" reports these two.
            PluginBase demo = Assert.Single(provider.Plugins, p => p.Name() == "WorldBuilderDemoPlugins.MenuEntryDemo");
            // The demo plugin's folder sits under the test's base directory, so the demo library
            // is expected to ship with the test output.
            Assert.Equal(Process.ProcessStatus.Success, demo.SetupProcess.Status);
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "Plugins", "WorldBuilderDemoPlugins"), demo.LibraryFolder);
            // Plugin texts are looked up with the plugin's Name() as the folder key.
            Assert.Equal("Demo Menu Entry", provider.LocalizationSystem.Localize(demo.Name(), "SETTING_MENU_ENTRY_BUTTON_LABEL"));
        }

        [Fact]
        public void LoaderSkipsAMissingFolderAndALibraryThatIsNoAssembly()
        {
            Directory.CreateDirectory(Path.Combine(m_Folder, "Broken"));
            // The text file follows the same folder/name.dll layout as the compiled plugin further
            // down, so it sits where a plugin library would be; loading must give no plugin rather
            // than throw.
            File.WriteAllText(Path.Combine(m_Folder, "Broken", "Broken.dll"), "not an assembly");

            // A folder that does not exist gives an empty list.
            Assert.Empty(PluginLoader.LoadPlugins(Builder.Provider, Path.Combine(m_Folder, "Missing")));
            Assert.Empty(PluginLoader.LoadPlugins(Builder.Provider, m_Folder));
        }

        [Fact]
        public void UnknownKeyComesBackAsTheKey()
        {
            var localization = new LocalizationSystem();
            // The registered folder is empty, so "Demo" has no texts at all.
            localization.RegisterLocalizationFolder("Demo", m_Folder);

            // Without a folder key the builder's own texts answer, and an unknown key comes back
            // unchanged.
            Assert.Equal("Error", localization.Localize("ERROR_POPUP_TITLE"));
            Assert.Equal("NO_SUCH_KEY", localization.Localize("NO_SUCH_KEY"));
            Assert.Equal("NO_SUCH_KEY", localization.Localize("Demo", "NO_SUCH_KEY"));
            // A known builder key asked under "Demo" also comes back as the key, so folder lookups
            // do not fall back to the builder's texts.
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
                // The language is picked when the folder is registered, so German only needs to be
                // current for that call, and the culture is restored at once.
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                localization.RegisterLocalizationFolder("Demo", m_Folder);
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
            var parameters = new Dictionary<string, string> { { "name", "Ada" } };
            var label = new UnityEngine.UIElements.Label("BYE");

            // The label's text is the key BYE, which the German file lacks, so the English file
            // supplies it.
            localization.LocalizeAll(label, "Demo");

            // The {name} placeholder is filled from the dictionary, and folder texts are found
            // even without the folder key.
            Assert.Equal("Hallo Ada", localization.Localize("GREETING", parameters));
            Assert.Equal("Hallo Ada", localization.Localize("Demo", "GREETING", parameters));
            Assert.Equal("Bye", label.text);
        }

        [Fact]
        public void SetupStartsAfterTheSetupOfItsDependenciesHasFinished()
        {
            // Each Step logs its start, yields three frames, then logs its end, so the entries
            // would interleave if Second began before First ended. Second declares First as a
            // setup dependency. Doubled quotes are quote marks inside the verbatim string.
            const string source = @"using System; using System.Collections; using System.Collections.Generic;
namespace Order
{
    public static class Log { public static List<string> Entries = new List<string>(); }
    public class Step : Daltavio.Processes.Process
    {
        public Step(string name) : base(name) { }
        protected override IEnumerator ProcessFunc()
        {
            Log.Entries.Add(Name + "" start"");
            for (int i = 0; i < 3; i++) yield return null;
            Log.Entries.Add(Name + "" end"");
        }
    }
    public class First : WorldBuilder.Plugins.PluginBase
    {
        public override void CreateSetupProcess() { m_SetupProcess = new Step(""First""); }
    }
    public class Second : WorldBuilder.Plugins.PluginBase
    {
        public override Type[] SetupProcessDependencies => new[] { typeof(First) };
        public override void CreateSetupProcess() { m_SetupProcess = new Step(""Second""); }
    }
}";
            // References the runtime's own assemblies plus the ones defining PluginBase and
            // Process. Distinct drops duplicate paths in case those also appear in the runtime
            // list.
            var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator)
                .Append(typeof(PluginBase).Assembly.Location).Append(typeof(Process).Assembly.Location)
                .Distinct().Select(path => MetadataReference.CreateFromFile(path));
            var compilation = CSharpCompilation.Create("Order", new[] { CSharpSyntaxTree.ParseText(source) }, references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            string library = Path.Combine(m_Folder, "Plugins", "Order", "Order.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(library));
            var emitted = compilation.Emit(library);
            // Compiler diagnostics become the failure message.
            Assert.True(emitted.Success, string.Join("\n", emitted.Diagnostics));

            List<PluginBase> plugins = PluginLoader.LoadPlugins(Builder.Provider, Path.Combine(m_Folder, "Plugins"));
            // Steps the engine until both plugins are loaded and have finished setting up.
            Builder.StepUntil(() => plugins.Count == 2 && plugins.TrueForAll(p => p.SetupProcess.IsFinished()));

            // Log exists only in the compiled library, so its field is read by reflection; both
            // plugins come from that one assembly.
            var entries = (List<string>)plugins[0].Assembly.GetType("Order.Log").GetField("Entries").GetValue(null);
            Assert.Equal(new[] { "First start", "First end", "Second start", "Second end" }, entries);
        }
        #endregion

        #region Fields
        /// <summary>
        /// Format "N" gives 32 hex digits without hyphens, which keeps folder names unique across
        /// instances.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "StartTests_" + Guid.NewGuid().ToString("N"));
        #endregion
    }
}
