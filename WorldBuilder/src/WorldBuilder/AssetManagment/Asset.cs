/*
 * Holds one asset's metadata, together with an optional load process, an optional download process
 * and optional delete and edit callbacks. Placement and slot queries defer to AssetTypeUtilities
 * for the metadata's type. The delete and edit queries only check whether a callback was supplied.
 * Load and Download each start their process only while its Status is NotStarted. Only a Success
 * result copies data into the asset, sets the matching flag and raises OnAssetLoaded or
 * OnAssetDownloaded. Unload drops the loaded object and installs a new load process, so a later
 * Load can run again.
 */
using System;
using System.Collections.Generic;
using Daltavio.Processes;
using UnityEngine;
using WorldBuilder.Core;
using WorldBuilder.Plugins;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// An Asset represents basic information of an asset and also defines the behaviour when user interacts with it in different contexts
    /// </summary>
    public class Asset
    {
        /// <summary>
        /// Raised from the load process's finish handler, after a successful load has stored the
        /// object and the dependant asset list.
        /// </summary>
        public event Action<Asset> OnAssetLoaded;
        public event Action<Asset> OnAssetDownloaded;

        IAssetsProvider m_Provider = null;
        AssetMetaData m_MetaData = new AssetMetaData();
        string m_LocalAssetPath = null;
        bool m_IsLoaded = false;
        bool m_IsDownloaded = false;

        public IAssetsProvider Provider => m_Provider;
        public AssetMetaData MetaData => m_MetaData;
        public string LocalAssetPath => m_LocalAssetPath;

        /// <summary>
        /// Set by a successful Load or by SetAssetObject, and cleared by Unload. Typed as object,
        /// so callers must cast it to whatever the load process produced.
        /// </summary>
        object m_Object = null;
        public object GetObject() => m_Object;
        public bool IsLoaded => m_IsLoaded;
        public bool IsDownloaded => m_IsDownloaded;
        public bool CanBeInASlot() => AssetTypeUtilities.CanBeInASlot(m_MetaData.AssetType);

        public bool CanBeInAFixedSlot() => AssetTypeUtilities.CanBeInAFixedSlot(m_MetaData.AssetType);

        public bool CanBeInADynamicSlot() => AssetTypeUtilities.CanBeInADynamicSlot(m_MetaData.AssetType);

        public bool CanBePlaced() => AssetTypeUtilities.CanBePlaced(m_MetaData.AssetType);
        public bool CanBeApplied() => AssetTypeUtilities.CanBeApplied(m_MetaData.AssetType);

        /// <summary>
        /// The delete and edit actions are supplied per asset. A null action makes CanBeDeleted or
        /// CanBeEdited false and turns the matching call into a no-op.
        /// </summary>
        System.Action<Asset> m_DeleteFunction = null;
        public bool CanBeDeleted() => m_DeleteFunction != null;

        System.Action<Asset> m_OpenEditWindowFunction = null;
        public bool CanBeEdited() => m_OpenEditWindowFunction != null;


        DownloadAssetProcessBase m_DownloadProcess = null;

        LoadAssetProcessBase m_LoadProcess = null;

        /// <summary>
        /// Replaced wholesale by the load process's list on success; Unload leaves it as it was.
        /// </summary>
        List<string> m_DependantAssets = new List<string>();
        public List<string> DependantAssets => m_DependantAssets;

        /// <summary>
        /// Only use for otherwise created assets, assets from the current project should use an IAssetsProvider
        /// </summary>
        /// <param name="metaData"></param>
        public Asset(
            AssetMetaData metaData, IAssetsProvider assetsProvider = null, string localAssetPath = null, bool isLoaded = true, bool isDownloaded = true)
        {
             // Both flags default to true, so an asset built this way counts as loaded and
             // downloaded. No load or download process is set, so Load returns until Unload
             // installs a process, and Download always returns.
             m_MetaData = metaData;
             m_Provider = assetsProvider;
             m_LocalAssetPath = localAssetPath;
             m_IsLoaded = isLoaded;
             m_IsDownloaded = isDownloaded;
        }

        public Asset(IAssetsProvider provider, AssetMetaData metaData, string localAssetPath,
            System.Action<Asset> deleteFunction = null, System.Action<Asset> openEditWindowFunction = null,
            DownloadAssetProcessBase downloadProcess = null, LoadAssetProcessBase loadAssetProcess = null)
        {
            m_Provider = provider;
            m_MetaData = metaData;
            m_LocalAssetPath = localAssetPath;
            m_DeleteFunction = deleteFunction;
            m_OpenEditWindowFunction = openEditWindowFunction;
            m_DownloadProcess = downloadProcess;
            // Without an explicit process, a default LoadAssetProcessBase is built from the
            // metadata, so Load has a process to start.
            m_LoadProcess = loadAssetProcess ?? new LoadAssetProcessBase(metaData);
        }

        public void Delete()
        {
            m_DeleteFunction?.Invoke(this);
        }

        public void OpenEditWindow()
        {
            m_OpenEditWindowFunction?.Invoke(this);
        }

        public void Load()
        {
            // Together with the two checks below, this keeps Load from starting a process twice or
            // attaching a second finish handler when it is called repeatedly.
            if (m_IsLoaded) return;
            if (m_LoadProcess == null) return;
            if (m_LoadProcess.Status != Process.ProcessStatus.NotStarted) return;
            m_LoadProcess.SetAsset(this);

            m_LoadProcess.onFinished += (status) =>
            {
                // A failed load leaves m_IsLoaded false and the object untouched, and raises no
                // event.
                if (status == Process.ProcessStatus.Success)
                {
                    m_Object = m_LoadProcess.LoadedObject;
                    m_DependantAssets = m_LoadProcess.DependantAssets;
                    m_IsLoaded = true;
                    OnAssetLoaded?.Invoke(this);
                }
            };

            m_LoadProcess.Start();
        }

        /// <summary>
        /// Clears the loaded state and swaps in the given process; Load runs it only if its Status
        /// is NotStarted. The loaded flag is reset, but the dependant asset list is kept.
        /// </summary>
        public void Unload(LoadLocalAssetProcess loadProcess)
        {
            m_Object = null;
            m_IsLoaded = false;
            m_LoadProcess = loadProcess;
        }

        public void Download()
        {
            // Same guards as Load: no download when already downloaded, when no process exists, or
            // when the process has already been started.
            if (m_IsDownloaded) return;
            if (m_DownloadProcess == null) return;
            if (m_DownloadProcess.Status != Process.ProcessStatus.NotStarted) return;

            // Download is marked done only when the process succeeds.
            m_DownloadProcess.onFinished += (status) =>
            {
                if (status != Process.ProcessStatus.Success) return;
                m_IsDownloaded = true;
                OnAssetDownloaded?.Invoke(this);
            };

            m_DownloadProcess.Start();
        }
        
        /// <summary>
        /// Sets the object without changing m_IsLoaded and without raising OnAssetLoaded.
        /// </summary>
        public void SetAssetObject(object assetObject)
        {
            m_Object = assetObject;
        }
    }
}
