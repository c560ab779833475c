/*
 * Imports assets described by AssetImportData into a project or a given folder, and lists file
 * endings for asset types.
 */
using WorldBuilder.Core;

namespace WorldBuilder.AssetManagment
{
    public interface IAssetImportManager
    {
        public void ImportAssets(AssetImportData importData, IProject project = null);
        public void ImportAssets(AssetImportData importData, string targetFolder);
        public string[] GetAllFileEndingsForAssetTypes(AssetTypes[] assetTypes);
    }
}
