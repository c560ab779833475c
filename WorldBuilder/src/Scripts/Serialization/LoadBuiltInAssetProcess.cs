/*
 * Loads an asset bundled in Unity's Resources folder, using the origin's WbbUrl as the resource
 * path and picking the Unity type to request from the asset type. The result goes into
 * m_LoadedObject for the base class.
 */
using System.Collections;
using UnityEngine;
using WorldBuilder.AssetManagment;

namespace Scripts.Serialization
{
    public class LoadBuiltInAssetProcess : LoadAssetProcessBase
    {
        AssetMetaData m_MetaData;

        public LoadBuiltInAssetProcess(AssetMetaData metaData) : base(metaData)
        {
            m_MetaData = metaData;
        }

        protected override IEnumerator ProcessFunc()
        {
            // When the base class already holds an asset, that asset's metadata replaces the one
            // passed to the constructor.
            if (m_Asset != null)
            {
                m_MetaData = m_Asset.MetaData;
            }

            // Asset types not listed here leave m_LoadedObject unchanged.
            switch (m_MetaData.AssetType)
            {
                case AssetTypes.Audio:
                    m_LoadedObject = Resources.Load<AudioClip>(m_MetaData.Origin.WbbUrl);
                    break;
                case AssetTypes.Model3d:
                case AssetTypes.Avatar:
                case AssetTypes.Prototype:
                    m_LoadedObject = Resources.Load<GameObject>(m_MetaData.Origin.WbbUrl);
                    break;
                case AssetTypes.Image:
                case AssetTypes.Texture:
                    m_LoadedObject = Resources.Load<Texture2D>(m_MetaData.Origin.WbbUrl);
                    break;
                case AssetTypes.Material:
                case AssetTypes.SkyBox:
                    m_LoadedObject = Resources.Load<Material>(m_MetaData.Origin.WbbUrl);
                    break;
                case AssetTypes.Script:
                    // Scripts are stored as their text string, not as the TextAsset.
                    m_LoadedObject = Resources.Load<TextAsset>(m_MetaData.Origin.WbbUrl).text;
                    break;
                case AssetTypes.Video:
                    m_LoadedObject = Resources.Load<UnityEngine.Video.VideoClip>(m_MetaData.Origin.WbbUrl);
                    break;
            }

            // Loading is synchronous, so the coroutine ends on its first step.
            yield break;
        }
    }
}
