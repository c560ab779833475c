using System;
using System.Collections.Generic;

// Processes
using Daltavio.Processes;

using WorldBuilder.AssetManagment;

namespace WorldBuilder.AssetLibrary
{
    public class AssetLibraryProduct
    {
        #region Properties
        /// <summary>
        /// Only the Wbb path decides this; the Wbm path is not checked.
        /// </summary>
        public bool IsDownloaded => !string.IsNullOrEmpty(WbbFilePath);
        public Guid Id;
        public string Origin;
        public AssetTypes AssetType;
        #endregion
        #region Fields
        public string Name;
        public string Description;
        public List<Thumbnail> Thumbnails;

        /// <summary>
        /// Should start a process which download the assets of this product to the Origin folder.
        /// Should then provide the downloaded files via WbbFilePath and WbmFilePath.
        /// </summary>
        public Func<string, Process> CreateDownloadProductProcess;

		public string WbbFilePath;
		public string WbmFilePath;

        /// <summary>
        /// The folder on the server origin.
        /// </summary>
        public string ProviderFolderName;

        /// <summary>
        /// The time on the server - set when product is created.
        /// </summary>
        public DateTime ServerTime;

		/// <summary>
		/// The size on the server - set when product is created.
		/// </summary>
		public long ServerSize;

        /// <summary>
        /// The time of the downloaded files - set in CreateDownloadProductProcess.
        /// </summary>
        public DateTime FileTime;
        
        /// <summary>
		/// The size of the downloaded files - set in CreateDownloadProductProcess.
		/// </summary>
		public long FileSize;
        #endregion
    }
}
