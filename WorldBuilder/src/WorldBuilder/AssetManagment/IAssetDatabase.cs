using System;
using System.Collections.Generic;
using WorldBuilder.Plugins;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Where an asset comes from.
    /// </summary>
    [Serializable]
    public enum AssetSourceTypes
    {
        BuiltIn,
        Local,
        Remote
    }

    /// <summary>
    /// Flags that may be combined; Nothing alone marks an asset that cannot be placed or applied.
    /// </summary>
    [Flags]
    public enum AssetTypeSettings : byte
    {
        /// <summary>
        /// This asset can't be placed or applied elsewhere. (Scripts, Sky Box, Image Sequences, Animations, ...)
        /// </summary>
        Nothing = 0,
        /// <summary>
        /// This asset does not spawn an object - It may instead be applied to other objects (Materials) or be called from other assets (Scripts).
        /// </summary>
        NoSlot = 1 << 0,
        /// <summary>
        /// This asset has a fixed slot where it's placed into and is not directly saved into the location.
        /// </summary>
        FixedSlot = 1 << 1,
        /// <summary>
        /// This asset is instantiated and saved into the location.
        /// </summary>
        DynamicSlot = 1 << 2,
        /// <summary>
        /// This asset can be placed in the world.
        /// </summary>
        Placable = 1 << 3,
        /// <summary>
        /// This asset is can be applied to other objects. (Materials)
        /// </summary>
        Appliable = 1 << 4,
        /// <summary>
        /// This asset is can be applied to other objects using a special specified feature. (Filtered Material)
        /// </summary>
        AppliableViaSpecialFeature = 1 << 5,
        /// <summary>
        /// This asset is not listed for the creator.
        /// </summary>
        Hidden = 1 << 6,
        /// <summary>
        /// This asset is used by the builder itself and is not imported or placed by the creator.
        /// </summary>
        Internal = 1 << 7,
    }
    /// <summary>
    /// Stored as byte values; values are grouped in ranges and skip numbers, so keep existing
    /// numbers stable.
    /// </summary>
    public enum AssetTypes : byte
    {
        Undefined = 0,
        Empty = 1,
        Light = 2,
        TextObject = 3,
        TriggerZone = 4,
        SnapField = 5,
        Button = 6,
        Slider = 7,
        Knob = 8,
        Model3d = 10,

        Avatar = 11,
        Prototype = 12,

        Image = 50,
        Text = 51,
        Audio = 52,
        Video = 53,
        Script = 54,
        ImageSequence = 55,
        Material = 80,
        SkyBox = 120,
        Texture = 121,
        Animation = 122,
        Environment = 123,

        Scene = 200,
        Project = 201,
        Template = 202
    }

    /// <summary>
    /// Central list of assets; the dirty flag marks unsaved changes.
    /// </summary>
    public interface IAssetDatabase
    {
        public enum SearchOptions : byte
        {
            Name,
            OriginCreator
        }

        public void AddAsset(Asset asset);
        public void RemoveAsset(Asset asset);
        public Asset Search(Guid id);
        /// <summary>
        /// A null provider list leaves it to the implementation which providers are searched.
        /// </summary>
        public List<Asset> Search(List<AssetTypes> types, string searchTerm, List<IAssetsProvider> providers = null, SearchOptions options = SearchOptions.Name);
        public bool IsDirty();
        public void SetIsDirty(bool value);
    }
}
