/*
 * Keeps an in-memory list of known assets. Nulls are rejected, and so are duplicates, whether the
 * same instance or a different instance with the same metadata Id. A dirty flag is set on changes;
 * callers read it with IsDirty and reset it with SetIsDirty. Lookups scan the list linearly,
 * either for an Id or with type, provider and case-insensitive text filters. The first instance to
 * wake becomes the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WorldBuilder.Plugins;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Container for all known assets. Use preferably the interface to avoid any unaligned updates
    /// </summary>
    public class AssetDatabase : MonoBehaviour, IAssetDatabase
    {
        /// <summary>
        /// Kept in insertion order, so each Id lookup returns the earliest match.
        /// </summary>
        List<Asset> m_Assets = new List<Asset>();

        bool m_IsDirty = false;
        public void AddAsset(Asset asset)
        {
            if (asset == null) return;
            // An instance already in the list is logged and skipped. A different instance whose
            // metadata Id is already present is skipped silently and leaves the dirty flag
            // unchanged.
            if (!m_Assets.Contains(asset))
            {
                if (!m_Assets.Any(entry => entry.MetaData.Id == asset.MetaData.Id))
                {
                    m_Assets.Add(asset);
                    m_IsDirty = true;
                }
            }
            else
                Debug.Log("Skipped adding");
        }

        public void RemoveAsset(Asset asset)
        {
            if (asset == null) return;
            m_Assets.Remove(asset);
            // Set even when the asset was not in the list.
            m_IsDirty = true;
        }


        public Asset Search(Guid id)
        {
            foreach (var asset in m_Assets)
            {
                if (asset.MetaData.Id == id) return asset;
            }

            return null;
        }

        public Asset Search(string guidString)
        {
            // An unparsable string returns null, the same result as an unknown Id.
            if (Guid.TryParse(guidString, out var result)){
                return Search(result);
            }

            return null;
        }

        /// <summary>
        /// types must be non-null, and an asset matches only if its type is in it. A null providers
        /// list accepts any provider. A null searchTerm applies only the type and provider filters.
        /// </summary>
        public List<Asset> Search(List<AssetTypes> types, string searchTerm = null,
            List<IAssetsProvider> providers = null, IAssetDatabase.SearchOptions options = IAssetDatabase.SearchOptions.Name)
        {
            List<Asset> matchedAssets = new List<Asset>();
            // Lowered once here and compared against lowered fields, so matching ignores case:
            // "Chair" finds "Office chair".
            if (searchTerm != null)
                searchTerm = searchTerm.ToLower();

            foreach (var asset in m_Assets)
            {
                if (providers != null)
                {
                    if (!providers.Contains(asset.Provider))
                        continue;
                }

                if (!(types.Contains(asset.MetaData.AssetType)))
                    continue;

                // Any options value other than these two applies no text filter.
                switch (options)
                {
                    case IAssetDatabase.SearchOptions.Name:
                        if (searchTerm != null)
                            if (!(asset.MetaData.Name.ToLower().Contains(searchTerm)))
                                continue;
                        break;
                    case IAssetDatabase.SearchOptions.OriginCreator:
                        if (searchTerm != null)
                            if (!(asset.MetaData.Origin.Creator.ToLower().Contains(searchTerm)))
                                continue;
                        break;
                }

                matchedAssets.Add(asset);
            }

            return matchedAssets;
        }

        public bool IsDirty()
        {
            return m_IsDirty;
        }

        public void SetIsDirty(bool value)
        {
            m_IsDirty = value;
        }

        public static AssetDatabase Instance { get; private set; }

        private void Awake()
        {
            // The first instance to wake wins; later instances do not replace it.
            if (Instance == null) Instance = this;
        }

        private void OnDestroy()
        {
            // Only the registered instance clears Instance, so destroying a second copy leaves the
            // first one registered.
            if (Instance == this) Instance = null;
        }

    }
}
