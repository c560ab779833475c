/*
 * Checks MaterialHelper's surface type switch on a URP Lit material, the shader names of the URP
 * materials it creates, and which texture guids WBMaterial keeps as a string. No test here steps
 * the engine.
 */
using System;

using UnityEngine;
using UnityEngine.Rendering;

using WorldBuilder.AssetManagment;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Material surface types, URP materials and WBMaterial's texture guid.
    /// </summary>
    public class MaterialTests
    {
        #region Methods
        [Theory]
        [InlineData(MaterialHelper.SurfaceType.Opaque, false, RenderQueue.Geometry, 1f, BlendMode.One, BlendMode.Zero)]
        [InlineData(MaterialHelper.SurfaceType.Transparent, true, RenderQueue.Transparent, 0f, BlendMode.SrcAlpha, BlendMode.OneMinusSrcAlpha)]
        public void SurfaceTypeIsSetAsOneSetAndReadBack(MaterialHelper.SurfaceType type, bool keyword, RenderQueue queue,
            float zWrite, BlendMode source, BlendMode destination)
        {
            Material material = MaterialHelper.CreateURPLitMaterial();
            // Setting 1 - type first, which differs from type, means every checked property must
            // come from the second call and not from the material's defaults.
            MaterialHelper.SetSurfaceType(material, 1 - type);

            MaterialHelper.SetSurfaceType(material, type);

            Assert.Equal(type, MaterialHelper.GetSurfaceType(material));
            Assert.Equal(keyword, material.IsKeywordEnabled("_SURFACE_TYPE_TRANSPARENT"));
            Assert.Equal((int)queue, material.renderQueue);
            Assert.Equal(zWrite, material.GetFloat("_ZWrite"));
            // Blend modes are stored as float shader properties, so the enum values are cast to
            // float to compare.
            Assert.Equal(((float)source, (float)destination), (material.GetFloat("_SrcBlend"), material.GetFloat("_DstBlend")));
        }

        [Fact]
        public void UrpMaterialsUseTheirShaders()
        {
            Assert.Equal("Universal Render Pipeline/Lit", MaterialHelper.CreateURPLitMaterial().shader.name);
            Assert.Equal("Universal Render Pipeline/Simple Lit", MaterialHelper.CreateURPSimpleLitMaterial().shader.name);
        }

        [Fact]
        public void WBMaterialKeepsOnlyANonEmptyTextureGuid()
        {
            Material material = MaterialHelper.CreateURPLitMaterial();
            Guid texture = Guid.NewGuid();

            // A real guid is kept as its string; Guid.Empty and the constructor without a texture
            // both give null.
            Assert.Equal(texture.ToString(), new WBMaterial(material, MaterialHelper.SurfaceType.Opaque, texture).TextureAssetGuidAsString);
            Assert.Null(new WBMaterial(material, MaterialHelper.SurfaceType.Opaque, Guid.Empty).TextureAssetGuidAsString);
            Assert.Null(new WBMaterial(material, MaterialHelper.SurfaceType.Transparent).TextureAssetGuidAsString);
        }
        #endregion
    }
}
