/*
 * Abstract base that keeps the asset metadata for download subclasses and names the process after
 * the asset.
 */
using Daltavio.Processes;

namespace WorldBuilder.AssetManagment
{
    public abstract class DownloadAssetProcessBase : Process
    {
        protected AssetMetaData m_MetaData = null;

        public DownloadAssetProcessBase(AssetMetaData metaData) : base($"Download asset: {metaData?.Name}", null)
        {
            m_MetaData = metaData;
        }
    }
}
