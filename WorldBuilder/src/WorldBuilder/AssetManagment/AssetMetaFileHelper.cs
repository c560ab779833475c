/*
 * Builds meta file paths named after an asset id with the "wbm" ending, and reads and writes
 * AssetMetaData as JSON text. Failures are logged and yield null or no write.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using UnityEngine;
using WorldBuilder.Core;

namespace WorldBuilder.AssetManagment
{
    public static class AssetMetaFileHelper
    {
        public const string META_FILE_ENDING = "wbm";

        public static string GenerateAssetMetaFilePath(IProject project, string folder, AssetMetaData metaData)
        {
            // The result has the form AssetPath/folder/<guid>.wbm, using Guid's default hyphenated
            // text.
            return Path.Combine(project.AssetPath, folder, metaData.Id.ToString() + "." + META_FILE_ENDING);
        }

        public static string GenerateAssetMetaFilePath(string targetFolderPath, Guid id)
        {
            return Path.Combine(targetFolderPath, id.ToString() + "." + META_FILE_ENDING);
        }

        public static string GenerateAssetMetaFilePathFromId(IProject project, string folder, string id)
        {
            // The id string is used verbatim, so it must match Guid.ToString() output to address
            // the same file as the other overloads.
            return Path.Combine(project.AssetPath, folder, id + "." + META_FILE_ENDING);
        }

        public static AssetMetaData Load(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Failed to load meta file path is not valid!");
                return null;
            }

            //Switching to try catch, because the File.Exists sometimes returns true although the file is unavailable
            try
            {
                var raw = File.ReadAllText(path);
                // Deserializing runs AssetMetaData's OnDeserialized hook, which rebuilds Id from
                // its string and decodes the icon and thumbnails.
                return JsonConvert.DeserializeObject<AssetMetaData>(raw);
            }
            catch
            {
                Debug.LogError("Failed to load meta file from path: " + path);
                // A read or parse failure also returns null, so callers must null-check every
                // result.
                return null;
            }
        }

        public static void Save(string path, AssetMetaData metaData)
        {
            if (string.IsNullOrEmpty(path) || metaData == null)
            {
                Debug.LogError("Failed to save meta file data is not valid!");
                return;
            }

            try
            {
                // Serializing runs the OnSerializing hook, which encodes the icon and thumbnails
                // to PNG bytes. Any existing file at the path is overwritten.
                var text = JsonConvert.SerializeObject(metaData);
                File.WriteAllText(path, text);
            }
            catch
            {
                Debug.LogError("Failed to load meta file from path: " + path);
            }
        }
    }
}
