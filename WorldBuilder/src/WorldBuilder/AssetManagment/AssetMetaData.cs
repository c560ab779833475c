using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.Core;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Data for asset saved in meta file.
    /// </summary>
    [Serializable]
    public class AssetMetaData : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Unique id of asset that represents the asset.
        /// </summary>
        [JsonIgnore]
        public Guid Id => m_Id;

        /// <summary>
        /// Type of asset.
        /// </summary>
        [JsonIgnore]
        public AssetTypes AssetType => m_AssetType;

        /// <summary>
        /// Data that describes from which web page the asset is downloaded
        /// <para> Can be null when importing new local asset</para>
        /// </summary>
        [JsonProperty]
        private AssetOrigin m_Origin = new AssetOrigin();
        /// <summary>
        /// Never null after construction, since the field has an initializer, although ChangeValues
        /// does not touch it.
        /// </summary>
        [JsonIgnore]
        public AssetOrigin Origin => m_Origin;

        /// <summary>
        /// Name of asset.
        /// </summary>
        [JsonIgnore]
        public string Name => m_Name;

        /// <summary>
        /// Description of asset
        /// </summary>
        [JsonIgnore]
        public string Description => m_Description;

        /// <summary>
        /// Icon of asset used in page.
        /// </summary>
        [JsonIgnore]
        public Texture2D Icon => m_Icon;

        /// <summary>
        /// Thumbnail of asset used in page. Only viable for 360, conversion and video asset types
        /// </summary>
        [JsonProperty]
        private byte[] m_IconRaw = null;

        /// <summary>
        /// Thumbnail bytes and types are stored as two parallel lists paired by index;
        /// OnBeforeSerialize rebuilds both together to keep them the same length.
        /// </summary>
        [JsonProperty]
        private List<byte[]> m_ThumbnailsSerialized = new List<byte[]>();
        [JsonProperty]
        private List<Thumbnail.ThumbnailType> m_ThumbnailTypesSerialized = new List<Thumbnail.ThumbnailType>();
        /// <summary>
        /// Runtime list only; it is rebuilt from the serialized lists after loading.
        /// </summary>
        private List<Thumbnail> m_Thumbnails = null;
        [JsonIgnore]
        public List<Thumbnail> Thumbnails => m_Thumbnails;

        [JsonProperty]
        private string m_IdString;
        [JsonProperty]
        private AssetTypes m_AssetType;
        [JsonProperty]
        private string m_Name;
        [JsonProperty]
        private string m_Description;

        /// <summary>
        /// Not serialized itself; it travels as m_IdString and is parsed back after
        /// deserialization.
        /// </summary>
        private Guid m_Id;
        private Texture2D m_Icon;


        /// <summary>
        /// Updates all fields with passed in values
        /// </summary>
        /// <param name="id">Unique id of asset that represents the asset</param>
        /// <param name="assetType">Type of asset</param>
        /// <param name="name">Name of asset</param>
        /// <param name="description">Description of asset</param>
        /// <param name="icon">Icon of asset</param>
        /// <param name="thumbnails">Thumbnails of type IModePreview(360 photos, videos and conversions)</param>
        public void ChangeValues(Guid id, AssetTypes assetType, string name, string description, Texture2D icon, List<Thumbnail> thumbnails = null, Texture2D textureThumbnail = null)
        {
            m_Id = id;
            m_AssetType = assetType;
            m_Name = name;
            m_Description = description;
            m_Icon = icon;

            // The passed list is stored by reference and a texture thumbnail is appended to it, so
            // the caller's list is modified.
            m_Thumbnails = thumbnails;
            if (textureThumbnail != null)
            {
                Thumbnail texThumbnail = new Thumbnail(Thumbnail.ThumbnailType.Texture, textureThumbnail);
                if (m_Thumbnails == null)
                    m_Thumbnails = new List<Thumbnail> { texThumbnail };
                else
                    m_Thumbnails.Add(texThumbnail);
            }
        }

        public void SetAssetType(AssetTypes assetType)
        {
            m_AssetType = assetType;
        }

        public void ChangeName(string name)
        {
            m_Name = name;
        }

        public void ChangeDescription(string description)
        {
            m_Description = description;
        }

        public void LoadIconAndThumbnails()
        {
            if (m_IconRaw != null && m_IconRaw.Length > 0)
            {
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                m_Icon = new Texture2D(2, 2);
                m_Icon.LoadImage(m_IconRaw);
            }
            else
            {
                m_Icon = null;
            }

            if (m_Thumbnails != null)
            {
                m_Thumbnails.Clear();
                m_Thumbnails = null;
            }
            
            if (m_ThumbnailTypesSerialized != null && m_ThumbnailTypesSerialized.Count > 0)
            {
                m_Thumbnails = new List<Thumbnail>();
                for (int i = 0; i < m_ThumbnailTypesSerialized.Count; i++)
                {
                    var type = m_ThumbnailTypesSerialized[i];

                    // If there are fewer byte entries than types, loading stops at the first
                    // missing entry and keeps the thumbnails read so far.
                    if (m_ThumbnailsSerialized.Count - 1 < i)
                    {
                        //Invalid file found, just ignore
                        break;
                    }
                    var thumbnail = Thumbnail.ThumbnailDeserialized(type, m_ThumbnailsSerialized[i]);
                    m_Thumbnails.Add(thumbnail);
                }
            }
        }

        public void AddThumbnail(Thumbnail thumbnail)
        {
            if (thumbnail == null)
                return;

            if (m_Thumbnails == null)
                m_Thumbnails = new List<Thumbnail> { thumbnail };
            else
                m_Thumbnails.Add(thumbnail);
        }

        /// <summary>
        /// Checks every vital information if it's available and correct
        /// </summary>
        /// <returns>If the asset meta data has all vital inforamtions</returns>
        public bool Validate()
        {
            if (this.Id == Guid.Empty)
                return false;
            else if (string.IsNullOrEmpty(this.Name))
                return false;
            else if (this.AssetType == AssetTypes.Undefined)
                return false;

            return true;
        }

        /// <summary>
        /// Called both by Unity serialization and, through OnSerializingMethod, by Newtonsoft.Json,
        /// so both paths write the same fields.
        /// </summary>
        public void OnBeforeSerialize()
        {
            m_IdString = m_Id.ToString();
            m_Origin?.OnBeforeSerialize();
            m_IconRaw = m_Icon == null ? null : m_Icon.EncodeToPNG();
            m_ThumbnailsSerialized.Clear();
            m_ThumbnailTypesSerialized.Clear();
            if (m_Thumbnails != null)
            {
                foreach (var thumb in m_Thumbnails)
                {
                    m_ThumbnailsSerialized.Add(thumb.GetThumbnailAsByteArray());
                    m_ThumbnailTypesSerialized.Add(thumb.Type);
                }
            }
        }

        [System.Runtime.Serialization.OnSerializing]
        internal void OnSerializingMethod(System.Runtime.Serialization.StreamingContext context)
        {
            OnBeforeSerialize();
        }

        public void OnAfterDeserialize()
        {
            // Throws if m_IdString is null or badly formed, so a meta file without a valid id
            // fails to load.
            m_Id = new Guid(m_IdString);
            m_Origin?.OnAfterDeserialize();
            LoadIconAndThumbnails();
        }

        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            OnAfterDeserialize();
        }
    }
}
