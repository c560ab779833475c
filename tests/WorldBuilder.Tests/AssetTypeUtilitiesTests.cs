/*
 * Table-driven checks of AssetTypeUtilities: which asset types can be placed, applied or put into
 * fixed or dynamic slots, which file endings map to which type, which file types a type holds
 * internally, and which component a type is applied through. Only the last test needs the engine,
 * for a GameObject carrying a TriggerZoneData.
 */
using System;

using UnityEngine;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The rules per asset type.
    /// </summary>
    [Collection("Engine")]
    public class AssetTypeUtilitiesTests
    {
        #region Methods
        [Theory]
        [InlineData(AssetTypes.Model3d, true, false, true, false)]
        [InlineData(AssetTypes.Script, false, false, true, true)]
        [InlineData(AssetTypes.Button, false, true, true, true)]
        [InlineData(AssetTypes.Environment, false, true, false, true)]
        [InlineData(AssetTypes.Scene, false, false, false, false)]
        public void PlacingApplyingAndSlotRulesPerType(AssetTypes type, bool placed, bool applied, bool fixedSlot, bool dynamicSlot)
        {
            Assert.Equal(placed, AssetTypeUtilities.CanBePlaced(type));
            Assert.Equal(applied, AssetTypeUtilities.CanBeApplied(type));
            // CanBeInASlot must be true exactly when either slot kind allows the type.
            Assert.Equal(fixedSlot || dynamicSlot, AssetTypeUtilities.CanBeInASlot(type));
            Assert.Equal(fixedSlot, AssetTypeUtilities.CanBeInAFixedSlot(type));
            Assert.Equal(dynamicSlot, AssetTypeUtilities.CanBeInADynamicSlot(type));
        }

        [Theory]
        [InlineData(".PNG", AssetTypes.Image)]
        [InlineData("Mp4", AssetTypes.Video)]
        [InlineData("ogg", AssetTypes.Audio)]
        [InlineData(".ifc", AssetTypes.Model3d)]
        [InlineData("pptx", AssetTypes.ImageSequence)]
        [InlineData("CSV", AssetTypes.Text)]
        [InlineData("glb", AssetTypes.Undefined)]
        [InlineData(null, AssetTypes.Undefined)]
        public void FileEndingGivesTheAssetType(string ending, AssetTypes expected)
        {
            // Endings match regardless of case and with or without a leading dot; null gives
            // Undefined, and so does "glb", though Model3d accepts glb internally.
            Assert.Equal(expected, AssetTypeUtilities.GetAssetTypeByFileEnding(ending));
        }

        [Fact]
        public void EndingsPerTypeAndInternalTypes()
        {
            // Assert.Equal on arrays also fixes the order of the Image endings; Text has no ending
            // list and returns null.
            Assert.Equal(new[] { "jpg", "jpeg", "png", "webp" }, AssetTypeUtilities.GetFileEndingsByAssetType(AssetTypes.Image));
            Assert.Contains("hdr", AssetTypeUtilities.GetFileEndingsByAssetType(AssetTypes.SkyBox));
            Assert.Null(AssetTypeUtilities.GetFileEndingsByAssetType(AssetTypes.Text));

            // Internal file types differ from import endings: Image has webp as an ending but not
            // as an internal type, while ImageSequence accepts ".JPG" regardless of case and dot.
            Assert.True(AssetTypeUtilities.IsInternalFileType(AssetTypes.ImageSequence, ".JPG"));
            Assert.False(AssetTypeUtilities.IsInternalFileType(AssetTypes.Image, "webp"));
            Assert.True(AssetTypeUtilities.IsInternalFileType(AssetTypes.Model3d, "glb"));
            Assert.False(AssetTypeUtilities.IsInternalFileType(AssetTypes.Text, "txt"));
            Assert.Equal(AssetTypeUtilities.GetInternalFileTypesByAssetType(AssetTypes.Image),
                AssetTypeUtilities.GetInternalFileTypesByAssetType(AssetTypes.ImageSequence));
            Assert.Null(AssetTypeUtilities.GetInternalFileTypesByAssetType(AssetTypes.Script));
        }

        [Theory]
        [InlineData(AssetTypes.Material, typeof(VisualObjectData))]
        [InlineData(AssetTypes.Text, typeof(TextObjectData))]
        [InlineData(AssetTypes.ImageSequence, typeof(ImageCollectionScreenData))]
        [InlineData(AssetTypes.Script, null)]
        [InlineData(AssetTypes.SkyBox, null)]
        public void ApplyComponentTypePerAssetType(AssetTypes type, Type expected)
        {
            Assert.Equal(expected, AssetTypeUtilities.GetApplyComponentType(type));
        }

        [Theory]
        [InlineData(AssetTypes.TriggerZone, true)]
        [InlineData(AssetTypes.SnapField, false)]
        [InlineData(AssetTypes.Script, true)]
        public void HasRequiredComponentLooksForTheApplyComponent(AssetTypes type, bool expected)
        {
            var gameObject = new GameObject("Zone");
            gameObject.AddComponent<TriggerZoneData>();

            // The object carries only TriggerZoneData, so TriggerZone passes and SnapField fails;
            // Script has no apply component and passes without one.
            Assert.Equal(expected, AssetTypeUtilities.HasRequiredComponent(gameObject, type));
        }
        #endregion
    }
}
