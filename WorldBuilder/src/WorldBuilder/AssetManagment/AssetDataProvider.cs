using System.Collections.Generic;
using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Icons and name keys of the asset types; the name texts ship in the builder's localization.
    /// </summary>
    public class AssetDataProvider : IAssetDataProvider
    {
        #region Methods
        /// <summary>
        /// The icon of the asset type, made on its first request.
        /// </summary>
        public Texture2D GetIconByAssetType(AssetTypes assetType)
        {
            if (!m_Icons.TryGetValue(assetType, out Texture2D icon))
            {
                // Blank placeholder for the icon art of this asset type.
                icon = m_Icons[assetType] = new Texture2D(ICON_SIZE, ICON_SIZE) { name = assetType + "Icon" };
            }
            return icon;
        }

        /// <summary>
        /// "ASSET_TYPE_" + the type's name in upper case + "_NAME", e.g. ASSET_TYPE_MODEL3D_NAME.
        /// </summary>
        public string GetNameLocalizationKeyForAssetType(AssetTypes assetType)
        {
            return "ASSET_TYPE_" + assetType.ToString().ToUpperInvariant() + "_NAME";
        }
        #endregion

        #region Fields
        private const int ICON_SIZE = 64;
        private readonly Dictionary<AssetTypes, Texture2D> m_Icons = new Dictionary<AssetTypes, Texture2D>();
        #endregion
    }
}
