/*
 * Plugin importer for one asset type: it lists supported and experimental file endings and creates
 * an AssetImportProcess from a source path and an output folder.
 */
using WorldBuilder.AssetManagment;
using WorldBuilder.AssetManagment.Processes;

namespace WorldBuilder.Plugins
{
    public interface IAssetImporter
    {
        public AssetTypes SupportedAssetType { get; }
        public string[] SupportedFileEndings { get; }
        public bool UseExperimental { get; }
        public string[] ExperimentalFileEndings { get; }
        public AssetImportProcess CreateImportProcess(string filePath, string outputPath);
    }
}
