/*
 * JSON-serializable list of exported assets. Each asset is recorded by a GUID string, a file name
 * and an asset type for Newtonsoft.Json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using WorldBuilder.AssetManagment;

namespace WorldBuilder.Plugins.Serialization
{
    [System.Serializable]
    public class AssetExport
    {
        [JsonProperty]
        public string Guid;
        [JsonProperty]
        public string AssetFilename;
        [JsonProperty]
        public AssetTypes AssetType;
    }

    [System.Serializable]
    public class AssetExportList
    {
        /// <summary>
        /// Starts empty so that a new list serializes as an empty array, not null.
        /// </summary>
        [JsonProperty]
        public List<AssetExport> Assets = new List<AssetExport>();
    }
}
