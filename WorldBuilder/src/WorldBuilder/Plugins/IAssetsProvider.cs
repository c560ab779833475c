/*
 * An asset source with a folder name, which can be refreshed.
 */
namespace WorldBuilder.Plugins
{
    public interface IAssetsProvider
    {
        public void Refresh();
        public string AssetsFolderName { get; }
    }
}
