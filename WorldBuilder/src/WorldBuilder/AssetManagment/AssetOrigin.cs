using Newtonsoft.Json;
using System;
using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Holds data of the web page where the asset is downloaded and the creator
    /// </summary>
    [Serializable]
    public class AssetOrigin : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Represents the web page the asset is downloaded
        /// </summary>
        [JsonIgnore]
        public AssetSourceTypes SourceType => m_SourceType;

        /// <summary>
        /// Represents the creator of the asset that is downloaded
        /// </summary>
        [JsonIgnore]
        public string Creator => m_Creator;

        /// <summary>
        /// Represents the creator icon of the asset
        /// </summary>
        [JsonIgnore]
        public Texture2D CreatorIcon => m_CreatorIcon;

        /// <summary>
        /// The URL of the creator on the source of the asset
        /// </summary>
        [JsonIgnore]
        public string CreatorUrl => m_CreatorUrl;

        /// <summary>
        /// The URL of the wbm-file of the asset on the source
        /// </summary>
        [JsonIgnore]
        public string WbmUrl => m_WbmUrl;

        /// <summary>
        /// The URL of the wbb-file of the asset on the source
        /// </summary>
        [JsonIgnore]
        public string WbbUrl => m_WbbUrl;

        /// <summary>
        /// The license code possibly applied to the asset
        /// </summary>
        [JsonIgnore]
        public string License => m_License;

        [JsonProperty]
        private AssetSourceTypes m_SourceType;
        [JsonProperty]
        private string m_Creator;
        [JsonProperty]
        private string m_CreatorUrl;
        [JsonProperty]
        private string m_WbmUrl;
        [JsonProperty]
        private string m_WbbUrl;
        [JsonProperty]
        private string m_License;

        /// <summary>
        /// The creator icon is saved as PNG bytes because Texture2D cannot be stored directly in
        /// JSON.
        /// </summary>
        [JsonProperty]
        private byte[] m_CreatorIconRaw;

        private Texture2D m_CreatorIcon;

        /// <summary>
        /// Unity calls this directly; when saving with Newtonsoft.Json the owning AssetMetaData
        /// calls it, since this class has no OnSerializing hook.
        /// </summary>
        public void OnBeforeSerialize()
        {
            m_CreatorIconRaw = m_CreatorIcon == null ? null : m_CreatorIcon.EncodeToPNG();
        }

        public void OnAfterDeserialize()
        {
            // A missing or empty byte array gives a null icon instead of an empty texture.
            if (m_CreatorIconRaw != null && m_CreatorIconRaw.Length > 0)
            {
                // The 2x2 size is a placeholder that LoadImage replaces with the real image size.
                m_CreatorIcon = new Texture2D(2, 2);
                m_CreatorIcon.LoadImage(m_CreatorIconRaw);
            }
            else
            {
                m_CreatorIcon = null;
            }
        }

        /// <summary>
        /// Updates all fields with passed in values
        /// </summary>
        /// <param name="sourceType">Represents the web page the asset is downloaded</param>
        /// <param name="creator">Represents the creator of the asset that is downloaded</param>
        /// <param name="creatorIcon">Represents the creator icon of the asset</param>
        /// <param name="wbmUrl">The URL of the wbm-file of the asset on the source</param>
        /// <param name="wbbUrl">The URL of the wbb-file of the asset on the source</param>
        /// <param name="license">The license code possibly applied to the asset</param>
        public void ChangeValues(AssetSourceTypes sourceType, string creator, Texture2D creatorIcon, string creatorUrl, string wbmUrl, string wbbUrl, string license)
        {
            // Every field is overwritten, so passing null clears the previous value.
            m_SourceType = sourceType;
            m_Creator = creator;
            m_CreatorIcon = creatorIcon;
            m_CreatorUrl = creatorUrl;
            m_WbmUrl = wbmUrl;
            m_WbbUrl = wbbUrl;
            m_License = license;
        }
    }
}
