using System;
using System.IO;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Bundles everything one import needs and refuses to exist in an invalid state: each
    /// constructor throws before assigning any field, so a constructed instance always has a
    /// non-empty folder name, at least one valid meta data entry and at least one existing file.
    /// </summary>
    public class AssetImportData
    {
            /// <summary>
            /// Parent folder name where the meta data and actual asset should be save to. Automatically updated if same asset already exists
            /// </summary>
            private string m_AssetFolderName;

            /// <summary>
            /// Meta data that contains the data of the asset like id and asset type
            /// </summary>
            private AssetMetaData[] m_MetaData;

            /// <summary>
            /// Path of created asset that is used as import file
            /// </summary>
            private string[] m_FilePaths;

            /// <summary>
            /// Event that is triggered when asset is finished loading or when there occured errors
            /// </summary>
            private Action<Guid> m_OnImportFinishedCallback;

            public string AssetFolderName => m_AssetFolderName;

            public AssetMetaData[] MetaData => m_MetaData;

            public string[] FilePaths => m_FilePaths;

            public Action<Guid> OnImportFinishedCallback => m_OnImportFinishedCallback;


            /// <summary>
            /// Creates a container for all relevant information for an asset import process
            /// </summary>
            /// <param name="assetFolderName">Parent folder name where the meta data and actual asset should be save. Automatically updated if same asset already exists</param>
            /// <param name="metaData">Meta data that contains the data of the asset like id and asset type</param>
            /// <param name="filePaths">Path of created asset that is used as import file</param>
            /// <param name="onImportFinishedCallback">Event that is triggered when asset is finished loading or when there occured errors</param>
            public AssetImportData(string assetFolderName, AssetMetaData metaData, string[] filePaths, Action<Guid> onImportFinishedCallback)
            {
            // Checks run in order and stop at the first failure, so a null folder name is reported
            // even if the other arguments are also bad.
            if(string.IsNullOrEmpty(assetFolderName))
                throw new ArgumentNullException(nameof(assetFolderName));
            if(metaData == null)
                throw new ArgumentNullException(nameof(metaData));
            // Validate requires a non-empty id, a non-empty name and a defined asset type; this
            // throws InvalidDataException rather than ArgumentException.
            if(!metaData.Validate())
                throw new InvalidDataException(nameof(metaData) + " is invalid.");
            if(filePaths == null)
                throw new ArgumentNullException(nameof(filePaths));
            // An empty array is rejected separately from null so the caller gets an
            // ArgumentException instead of an ArgumentNullException.
            if(filePaths.Length == 0)
                throw new ArgumentException(nameof(filePaths) + " needs at least one file path entry.");
            for(int i = 0; i < filePaths.Length; i++)
            {
                string filePath = filePaths[i];
                if(string.IsNullOrEmpty(filePath))
                    throw new NullReferenceException("Entry at index " + i + " of " + nameof(filePaths) + " is null or empty.");
                // Existence is only checked at construction time; a file deleted afterwards is not
                // detected here.
                if(!File.Exists(filePath))
                    throw new FileNotFoundException("File at index " + i + " of " + nameof(filePaths) + " could not be found. File path = " + filePath);
            }

                m_AssetFolderName = assetFolderName;
                // The single meta data entry is wrapped so MetaData always exposes an array,
                // whichever constructor was used.
                m_MetaData = new AssetMetaData[] { metaData };
                // The caller's array is stored as is, so later changes to it by the caller show
                // through FilePaths.
                m_FilePaths = filePaths;
                // The callback is not checked and may be null.
                m_OnImportFinishedCallback = onImportFinishedCallback;
            }

            /// <summary>
            /// Creates a container for all relevant information for an asset import process for assets that contains only one file to import like a wbmti, wbmf, wbmtex or wbms file
            /// </summary>
            /// <param name="assetFolderName">Parent folder name where the meta data and actual asset should be save. Automatically updated if same asset already exists</param>
            /// <param name="metaDataArray">Meta data that contains the data of the asset like id and asset type</param>
            /// <param name="filePaths">Path of created asset that is used as import file</param>
            /// <param name="onImportFinishedCallback">Event that is triggered when asset is finished loading or when there occured errors</param>
            public AssetImportData(string assetFolderName, AssetMetaData[] metaDataArray, string[] filePaths, Action<Guid> onImportFinishedCallback)
            {
            if (string.IsNullOrEmpty(assetFolderName))
                throw new ArgumentNullException(nameof(assetFolderName));
            if (metaDataArray == null)
                throw new ArgumentNullException(nameof(metaDataArray));
            if (metaDataArray.Length == 0)
                throw new ArgumentException(nameof(metaDataArray) + " needs at least one entry.");
            for (int i = 0; i < metaDataArray.Length; i++)
            {
                AssetMetaData metaData = metaDataArray[i];
                if (metaData == null)
                    throw new NullReferenceException("Entry at index " + i + " of " + nameof(metaDataArray) + " is null.");
                if (!metaData.Validate())
                    throw new InvalidDataException("Entry at index " + i + " of " + nameof(metaDataArray) + " invalid.");
            }
            if (filePaths == null)
                throw new ArgumentNullException(nameof(filePaths));
            if (filePaths.Length == 0)
                throw new ArgumentException(nameof(filePaths) + " needs at least one file path entry.");
            // Entries are paired by index, so meta data at index i describes the file at index i;
            // lengths must match exactly.
            if (metaDataArray.Length != filePaths.Length)
                throw new ArgumentException(nameof(metaDataArray) + " and " +nameof(filePaths) + " must have the identical length");
            for (int i = 0; i < filePaths.Length; i++)
            {
                string filePath = filePaths[i];
                if (string.IsNullOrEmpty(filePath))
                    throw new NullReferenceException("Entry at index " + i + " of " + nameof(filePaths) + " is null or empty.");
                if (!File.Exists(filePath))
                    throw new FileNotFoundException("File at index " + i + " of " + nameof(filePaths) + " could not be found. File path = " + filePath);
            }

                m_AssetFolderName = assetFolderName;
                // Stored by reference, not copied, so the caller must not change the array
                // afterwards.
                m_MetaData = metaDataArray;
                m_FilePaths = filePaths;
                m_OnImportFinishedCallback = onImportFinishedCallback;
            }
    }
}
