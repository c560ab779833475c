using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Icons and display names of the asset types.
    /// </summary>
    public interface IAssetDataProvider
    {
        public Texture2D GetIconByAssetType(AssetTypes assetType);
        /// <summary>
        /// The localization key of the asset type's display name.
        /// </summary>
        public string GetNameLocalizationKeyForAssetType(AssetTypes assetType);
    }
}
