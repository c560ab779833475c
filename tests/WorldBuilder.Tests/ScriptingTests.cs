/*
 * Tests that script assets written as C# source files are compiled when they load and that their
 * types reach the runtime scripting manager. LoadScript writes the given files into a folder named
 * after the asset's id and loads it through Asset.Load with a LoadLocalAssetProcess, stepping the
 * builder until loading ends. The tests then check that RuntimeScriptingData lists concrete
 * component types and views, adds a component and reports the script asset as a reference. Other
 * tests cover a script that fails to compile and a reload after the source changes. xUnit makes a
 * new instance for each test, so each test gets its own temporary folder, and Dispose deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using UnityEngine;
using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// A Script asset's types become available through the runtime scripting manager; RuntimeScriptingData lists
    /// them and adds one.
    /// </summary>
    [Collection("Engine")]
    public class ScriptingTests : IDisposable
    {
        #region Methods
        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void RuntimeScriptingDataListsTheScriptTypesAndAddsOne()
        {
            // The abstract ShineBase must not be offered, but the concrete ShineData must be. The
            // notes.txt file shows that a file which is not C# in the folder does not stop the
            // load from finishing.
            Asset asset = LoadScript(
                ("ShineData.cs", "public abstract class ShineBase : WorldBuilder.Core.Components.DataComponentBase { }\n" +
                    "public class ShineData : ShineBase\n{\n" + Members + "}\n"),
                ("ShineView.cs", "public class ShineView : WorldBuilder.Core.Components.Inspectors.GenericDataComponentInspectorViewBase<ShineData>\n{\n" +
                    "    public ShineView() : base(null) { }\n" +
                    "    protected override void CreateInspectorEntries(UnityEngine.UIElements.VisualElement window, WorldBuilder.Plugins.IReferenceProvider provider, " +
                    "WorldBuilder.Plugins.UI.IUIElementFactory factory, ShineData instance) { }\n}\n"),
                ("notes.txt", "not code"));
            GameObject go = new GameObject("Scripted");
            RuntimeScriptingData data = go.AddComponent<RuntimeScriptingData>();

            List<KeyValuePair<string, Type>> components = data.GetAvailableCustomDataComponents(Builder.Provider);
            Type shine = Assert.Single(components, c => c.Key == "ShineData").Value;
            Assert.DoesNotContain(components, c => c.Key == "ShineBase");
            Assert.Contains(data.GetAvailableCustomDataComponentViews(Builder.Provider), view => view.Name == "ShineView");
            // Adding the type puts the component on the same GameObject and returns that
            // component.
            object added = data.AddCustomDataComponent(shine, Builder.Provider);

            Assert.Same(go.GetComponent(shine), added);
            // The component reports the script asset's id, as a string, as its only reference.
            Assert.Equal(new[] { asset.MetaData.Id.ToString() }, data.GetAssetReferences());
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void AScriptThatDoesNotCompileFailsItsLoadAndAddsNoTypes()
        {
            string id = Guid.NewGuid().ToString();
            // Unlike the classes built with Members, this class has neither override. Its load is
            // expected to end Failed and to register no type.
            var files = new Dictionary<string, MemoryStream> { ["Broken.cs"] = new MemoryStream(Encoding.UTF8.GetBytes("public class BrokenData : WorldBuilder.Core.Components.DataComponentBase { }")) };
            var process = new LoadAssetFromMemoryStreamProcess(id, files, AssetTypes.Script, Builder.Provider, null);

            // This path compiles from in-memory streams, without a folder or an Asset.
            Builder.Run(process);

            Assert.Equal(Daltavio.Processes.Process.ProcessStatus.Failed, process.Status);
            Assert.DoesNotContain(Builder.Provider.RuntimeScriptingManager.GetAvailableRuntimeTypes(typeof(object)), t => t.Key == "BrokenData");
        }

        [Fact]
        public void ReloadingAScriptReplacesItsTypes()
        {
            Asset asset = LoadScript(("Echo.cs", "public class EchoData : WorldBuilder.Core.Components.DataComponentBase\n{\n" + Members + "}\n"));
            // The new source adds a Volume field, so the reloaded type can be told apart from the
            // first one.
            File.WriteAllText(Path.Combine(asset.LocalAssetPath, "Echo.cs"), "public class EchoData : WorldBuilder.Core.Components.DataComponentBase\n{\n" +
                "    public int Volume;\n" + Members + "}\n");

            // The reload goes through a fresh LoadLocalAssetProcess, which is handed to Unload
            // before Load is called.
            asset.Unload(new LoadLocalAssetProcess(asset.MetaData, Builder.Provider));
            asset.Load();
            Builder.StepUntil(() => asset.IsLoaded);

            var types = Builder.Provider.RuntimeScriptingManager.GetAvailableRuntimeTypes(typeof(DataComponentBase));
            // Exactly one EchoData remains and it has the Volume field, so the new type replaced
            // the old one instead of being added next to it.
            Assert.NotNull(Assert.Single(types, t => t.Key == "EchoData").Value.GetField("Volume"));
        }

        /// <summary>
        /// Writes the files into a script asset folder and loads it through Asset.Load.
        /// </summary>
        private Asset LoadScript(params (string Name, string Text)[] files)
        {
            var metaData = new AssetMetaData();
            metaData.ChangeValues(Guid.NewGuid(), AssetTypes.Script, "Script", "", null);
            string folder = Directory.CreateDirectory(Path.Combine(m_Folder, metaData.Id.ToString())).FullName;
            foreach (var file in files) File.WriteAllText(Path.Combine(folder, file.Name), file.Text);
            var asset = new Asset(null, metaData, folder, loadAssetProcess: new LoadLocalAssetProcess(metaData, Builder.Provider));

            asset.Load();
            Builder.StepUntil(() => asset.IsLoaded);
            return asset;
        }
        #endregion

        #region Fields
        /// <summary>
        /// These are the overrides that each working test component class carries; the class in the
        /// broken-script test has neither.
        /// </summary>
        private const string Members = "    public override System.Collections.Generic.List<string> GetAssetReferences() => null;\n" +
            "    public override void AfterDeserialization() { }\n";
        /// <summary>
        /// A unique temporary subfolder for each test instance holds that test's script folders.
        /// </summary>
        private readonly string m_Folder = Directory.CreateTempSubdirectory("ScriptingTests").FullName;
        #endregion
    }
}
