using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using WorldBuilder.Core;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Asset files are zip archives with the .wbb extension, named after the asset Id.
    /// </summary>
    public static class AssetFileHelper
    {
        public const string FILE_ENDING = "wbb";

        private static List<string> tempFiles = new List<string>();

        public static string GenerateAssetFilePath(IProject project, string folderName, AssetMetaData metaData)
        {
            return Path.Combine(project.AssetPath, folderName, metaData.Id.ToString() + "." + FILE_ENDING);
        }

        public static string GenerateAssetFilePath(string targetFolderPath, System.Guid id)
        {
            return Path.Combine(targetFolderPath, id.ToString() + "." + FILE_ENDING);
        }

        public static string GenerateAssetFolderPath(IProject project, string folderName, System.Guid id)
        {
            return Path.Combine(project.AssetPath, folderName, id.ToString());
        }



        public static string GenerateAssetFilePathFromId(IProject project, string folderName, string id)
        {
            return Path.Combine(project.AssetPath, folderName, id + "." + FILE_ENDING);
        }

        /// <summary>
        /// Creates a zip archive at the specified path and adds the specified file to it
        /// </summary>
        /// <param name="path">The path of the zip archive to create</param>
        /// <param name="filePath">The path of the file to add to the archive</param>
        /// <param name="name">The name of the entry in the archive. If not provided the name of the file gets used</param>
        public static void Create(string path, string filePath, string name = null)
        {
            // Returns silently if the source file is missing or the target lacks the .wbb ending.
            // ZipArchiveMode.Create throws if the archive already exists.
            if (!File.Exists(filePath) || !path.EndsWith(FILE_ENDING)) return;
            if (string.IsNullOrEmpty(name)) name = Path.GetFileName(filePath);

            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(filePath, name);
            }
        }

        /// <summary>
        /// Creates a zip archive at the specified path and adds the specified files to it
        /// </summary>
        /// <param name="path">The path of the zip archive to create</param>
        /// <param name="filePaths">The paths of the files to add to the archive</param>
        public static void Create(string path, string[] filePaths)
        {
            // A missing file or a wrong ending returns before any archive is written.
            if (!path.EndsWith(FILE_ENDING) || !filePaths.All(File.Exists)) return;
            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (string filePath in filePaths)
                {
                    archive.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
                }
            }
        }

        /// <summary>
        /// Creates a zip archive at the specified path with an entry from binary data
        /// </summary>
        /// <param name="path">The path of the zip archive to create</param>
        /// <param name="data">The binary data to write in the entry</param>
        /// <param name="name">The name of the entry in the archive</param>
        public static void CreateWithBinary(string path, byte[] data, string name)
        {
            if (!path.EndsWith(FILE_ENDING)) return;
            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Create the entry for the file
                ZipArchiveEntry entry = archive.CreateEntry(name);

                // Open the entry for writing using a MemoryStream
                using (MemoryStream stream = new MemoryStream(data))
                {
                    using (Stream entryStream = entry.Open())
                    {
                        stream.CopyTo(entryStream);
                    }
                }
            }
        }

        /// <summary>
        /// Gets binary data out of a zip file
        /// </summary>
        /// <param name="path">The path of the zip archive from which to read</param>
        /// <param name="entryName">The name of the entry with the data</param>
        /// <returns>Returns the requested object as byte[]</returns>
        public static byte[] GetDataFromZipFile(string path, string entryName)
        {
            // Returns null, with a warning, when the entry is missing; the whole entry is read
            // into memory.
            using (ZipArchive archive = ZipFile.OpenRead(path))
            {
                ZipArchiveEntry entry = archive.GetEntry(entryName);

                if (entry != null)
                {
                    using (Stream entryStream = entry.Open())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            entryStream.CopyTo(ms);
                            return ms.ToArray();
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Entry '" + entryName + "' not found in the zip archive.");
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets binary data out of a zip file's memory stream
        /// </summary>
        /// <param name="zipStream">The stream of the zip archive from which to read</param>
        /// <param name="entryName">The name of the entry with the data</param>
        /// <returns>Returns the requested object as byte[]</returns>
        public static byte[] GetDataFromZipStream(Stream zipStream, string entryName)
        {
            // Disposing the archive also disposes zipStream.
            using (ZipArchive archive = new ZipArchive(zipStream, ZipArchiveMode.Read))
            {
                ZipArchiveEntry entry = archive.GetEntry(entryName);

                if (entry != null)
                {
                    using (Stream entryStream = entry.Open())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            entryStream.CopyTo(ms);
                            return ms.ToArray();
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Entry '" + entryName + "' not found in the zip archive.");
                    return null;
                }
            }
        }

        /// <summary>
        /// Turns a string into its byte representation
        /// </summary>
        /// <param name="str">The string to encode</param>
        /// <returns>The encoded string</returns>
        public static byte[] EncodeString(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Turns an array of raw bytes into a string
        /// </summary>
        /// <param name="data">The raw bytes to decode</param>
        /// <returns>The decoded string</returns>
        public static string DecodeString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Registers a file that was created somewhere to be deleted later
        /// </summary>
        /// <param name="filePath">The path of the file that should be deleted</param>
        public static void RegisterTempFilePath(string filePath)
        {
            tempFiles.Add(filePath);
        }

        /// <summary>
        /// Files that no longer exist are logged and not deleted; the list is emptied either way.
        /// </summary>
        public static void ClearTempFiles()
        {
            foreach (var tempFile in tempFiles)
            {
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
                else
                    Debug.LogWarning("File with filePath = " + tempFile + " couldn't be deleted, because it didn't exist ");
            }

            tempFiles.Clear();
        }
    }
}
