using System;
using System.IO;
using System.Collections;
using WorldBuilder.AssetLibrary;
using Daltavio.Processes;
using System.IO.Compression;
using WorldBuilder.Plugins;
using System.Linq;
using System.Collections.Generic;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Loads an asset stored on local disk: script assets come from a folder, every other type from
    /// a zip archive, and both are handed on as in-memory files.
    /// </summary>
    public class LoadLocalAssetProcess : LoadAssetProcessBase
    {
        readonly IReferenceProvider m_ReferenceProvider;

        public LoadLocalAssetProcess(AssetMetaData metaData, IReferenceProvider referenceProvider) : base(metaData)
        {
            m_ReferenceProvider = referenceProvider;
        }

        /// <summary>
        /// Returns one stream per file at the top level only, keyed by file name; subfolders are
        /// not read. Throws if the folder is missing. Streams start at position 0 because they wrap
        /// the read bytes.
        /// </summary>
        public static Dictionary<string, MemoryStream> GetFilesAsMemoryStreams(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                throw new DirectoryNotFoundException($"The folder path '{folderPath}' does not exist.");
            }

            Dictionary<string, MemoryStream> fileMemoryStreams = new Dictionary<string, MemoryStream>();

            string[] filePaths = Directory.GetFiles(folderPath);

            foreach (string filePath in filePaths)
            {
                // Read the file into a byte array
                byte[] fileBytes = File.ReadAllBytes(filePath);

                // Create a MemoryStream from the byte array
                MemoryStream memoryStream = new MemoryStream(fileBytes);

                // Extract file name from the path
                string fileName = Path.GetFileName(filePath);

                // Add the MemoryStream and file name to the dictionary
                fileMemoryStreams[fileName] = memoryStream;
            }

            return fileMemoryStreams;
        }
        /// <summary>
        /// Both branches finish by copying LoadedObject and DependantAssets from the inner process
        /// only after it reports finished.
        /// </summary>
        protected override IEnumerator ProcessFunc()
        {
            if (m_Asset.MetaData.AssetType == AssetTypes.Script)
            {
                // For scripts, LocalAssetPath is treated as a folder, not an archive.
                var fileMemoryStreams = GetFilesAsMemoryStreams(m_Asset.LocalAssetPath);
                var loadAssetFromMemoryStreamProcess = new LoadAssetFromMemoryStreamProcess(m_Asset.MetaData.Id.ToString(), fileMemoryStreams, m_Asset.MetaData.AssetType, m_ReferenceProvider, m_Asset.LocalAssetPath);
                loadAssetFromMemoryStreamProcess.Start();
                yield return new UnityEngine.WaitUntil(() => loadAssetFromMemoryStreamProcess.IsFinished());

                m_LoadedObject = loadAssetFromMemoryStreamProcess.LoadedObject;
                m_DependantAssets = loadAssetFromMemoryStreamProcess.DependantAssets;
            }
            else
            {
                // The archive stays open until the inner load has finished, since the yield sits
                // inside this using block.
                using (var archive = System.IO.Compression.ZipFile.OpenRead(m_Asset.LocalAssetPath))
                {
                    var fileMemoryStreams = new Dictionary<string, MemoryStream>();

                    // Iterate through each entry in the zip archive
                    foreach (var entry in archive.Entries)
                    {
                        // Folder entries have an empty name and hold no data.
                        if (string.IsNullOrEmpty(entry.Name)) continue;
                        // Open the current entry
                        using (var entryStream = entry.Open())
                        {
                            // Create a MemoryStream and copy the contents of the entry stream to it
                            var memoryStream = new System.IO.MemoryStream();
                            // Each entry is copied out because entry streams cannot be used once
                            // the archive is disposed.
                            entryStream.CopyTo(memoryStream);
                            // Rewind so readers start at the first byte rather than the end of the
                            // copy.
                            memoryStream.Position = 0; // Reset position to beginning

                            // Add the memory stream to the list
                            fileMemoryStreams.Add(entry.FullName, memoryStream);
                        }
                    }
                    // Entries are keyed by their full name, so same-named files in different
                    // folders are both kept.
                    var loadAssetFromMemoryStreamProcess = new LoadAssetFromMemoryStreamProcess(m_Asset.MetaData.Id.ToString(), fileMemoryStreams, m_Asset.MetaData.AssetType, m_ReferenceProvider, m_Asset.LocalAssetPath);
                    loadAssetFromMemoryStreamProcess.Start();
                    yield return new UnityEngine.WaitUntil(() => loadAssetFromMemoryStreamProcess.IsFinished());

                    m_LoadedObject = loadAssetFromMemoryStreamProcess.LoadedObject;
                    m_DependantAssets = loadAssetFromMemoryStreamProcess.DependantAssets;
                }
            }
        }
    }
}
