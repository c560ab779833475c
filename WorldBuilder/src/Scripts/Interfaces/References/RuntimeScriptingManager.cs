using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.Core.Components;

namespace Scripts.Interfaces.References
{
    /// <summary>
    /// Compiles script assets (their .cs files) into assemblies at run time and keeps the types with their asset
    /// id. Runtime objects are plain .NET objects, so no proxies exist: an instance is itself.
    /// </summary>
    public class RuntimeScriptingManager : IRuntimeScriptingManager
    {
        #region Properties
        private static List<MetadataReference> References => s_References ??= CreateReferences();
        #endregion

        #region Methods
        /// <summary>
        /// Compiles the asset's .cs files against the builder, the engine, Newtonsoft.Json and the framework,
        /// loads the assembly and keeps its types (replacing those of an earlier load of the same asset).
        /// Throws when the code does not compile.
        /// </summary>
        public void AddScriptAsset(string assetId, Dictionary<string, MemoryStream> fileMemoryStreams)
        {
            List<SyntaxTree> trees = new List<SyntaxTree>();
            foreach (KeyValuePair<string, MemoryStream> file in fileMemoryStreams)
            {
                if (!file.Key.EndsWith(".cs", StringComparison.OrdinalIgnoreCase)) continue;
                byte[] bytes = file.Value.ToArray();
                trees.Add(CSharpSyntaxTree.ParseText(SourceText.From(bytes, bytes.Length, Encoding.UTF8), path: file.Key));
            }
            if (trees.Count == 0) return;

            CSharpCompilation compilation = CSharpCompilation.Create("RuntimeScripts_" + assetId, trees, References,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using MemoryStream image = new MemoryStream();
            var result = compilation.Emit(image);
            if (!result.Success)
            {
                IEnumerable<Diagnostic> errors = result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error);
                throw new InvalidOperationException($"Script asset {assetId} does not compile:\n" + string.Join("\n", errors));
            }

            // Assembly.Load(byte[]) gives each load its own context, so a reloaded asset's assembly can sit beside
            // the old one; the old types are dropped from the lists.
            Assembly assembly = Assembly.Load(image.ToArray());
            m_Types.RemoveAll(entry => entry.AssetId == assetId);
            foreach (Type type in assembly.GetTypes())
            {
                m_Types.Add((type, assetId));
            }
        }

        /// <summary>
        /// The loaded non-abstract types deriving from baseType, as (full name, type) in load order.
        /// </summary>
        public List<KeyValuePair<string, Type>> GetAvailableRuntimeTypes(Type baseType)
        {
            return m_Types.Where(entry => baseType.IsAssignableFrom(entry.Type) && entry.Type != baseType && !entry.Type.IsAbstract)
                .Select(entry => new KeyValuePair<string, Type>(entry.Type.FullName, entry.Type)).ToList();
        }

        /// <summary>
        /// The available types by name (the first of equal names wins).
        /// </summary>
        public Dictionary<string, Type> GetAvailableRuntimeTypesDictionary(Type baseType)
        {
            return GetAvailableRuntimeTypes(baseType).DistinctBy(p => p.Key).ToDictionary(p => p.Key, p => p.Value);
        }

        /// <summary>
        /// The id of the script asset a loaded type comes from, or null for any other type.
        /// </summary>
        public string GetAssetIdFromType(Type type)
        {
            return m_Types.FirstOrDefault(entry => entry.Type == type).AssetId;
        }

        /// <summary>
        /// Always false: runtime instances are not wrapped.
        /// </summary>
        public bool IsRuntimeProxyInstance(object instance) => false;

        /// <summary>
        /// The instance's own type.
        /// </summary>
        public Type GetRuntimeProxyInstanceType(object instance) => instance?.GetType();

        /// <summary>
        /// The instance itself.
        /// </summary>
        public object GetRuntimeProxyInstance(object instance) => instance;

        /// <summary>
        /// Adds a component of the type to the GameObject and returns it.
        /// </summary>
        public object AddRuntimeComponent(object targetObject, Type type) => ((GameObject)targetObject).AddComponent(type);

        /// <summary>
        /// The GameObject's first component of the type, or null.
        /// </summary>
        public object GetRuntimeComponent(object targetObject, Type type) => ((GameObject)targetObject).GetComponent(type);

        /// <summary>
        /// Forgets every loaded script type.
        /// </summary>
        public void ResetRuntimeScripting() => m_Types.Clear();

        /// <summary>
        /// A new instance of the type made with the constructor matching args.
        /// </summary>
        public object CreateRuntimeInstance(Type type, object[] args) => Activator.CreateInstance(type, args);

        /// <summary>
        /// The instance itself.
        /// </summary>
        public object UnwrapRuntimeInstance(object runtimeInstance, Type type) => runtimeInstance;

        private static List<MetadataReference> CreateReferences()
        {
            // The framework and the program's own assemblies, plus the three the scripts build on by name.
            IEnumerable<string> paths = ((AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") as string) ?? string.Empty)
                .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
                .Concat(new[] { typeof(DataComponentBase).Assembly.Location, typeof(GameObject).Assembly.Location, typeof(JsonConvert).Assembly.Location });
            return paths.DistinctBy(path => Path.GetFileName(path), StringComparer.OrdinalIgnoreCase)
                .Select(path => (MetadataReference)MetadataReference.CreateFromFile(path)).ToList();
        }
        #endregion

        #region Fields
        private static List<MetadataReference> s_References;
        private readonly List<(Type Type, string AssetId)> m_Types = new List<(Type, string)>();
        #endregion
    }
}
