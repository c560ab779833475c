/*
 * Base for loading processes. The asset is set through SetAsset, and subclasses fill
 * m_LoadedObject and m_DependantAssets, which callers read through the read-only properties.
 */
using System.Collections.Generic;
using Daltavio.Processes;
using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    public class LoadAssetProcessBase : Process
    {
        protected Asset m_Asset = null;
        protected object m_LoadedObject = null;
        protected List<string> m_DependantAssets = null;
        public object LoadedObject => m_LoadedObject;
        public List<string> DependantAssets => m_DependantAssets;
        public LoadAssetProcessBase(AssetMetaData metaData) : base($"Load asset: {metaData?.Name}", null) { }
        public void SetAsset(Asset asset) => m_Asset = asset;
    }
}
