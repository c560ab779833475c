using Newtonsoft.Json;
using System;
using UnityEngine;
using WorldBuilder.AssetManagment;

/// <summary>
/// Custom material holding extra data
/// </summary>
public class WBMaterial
{
    /// <summary>
    /// The Unity engine material
    /// </summary>
    [JsonProperty("Material")]
    private Material m_Material = null;
    /// <summary>
    /// The engine material
    /// </summary>
    [JsonIgnore]
    public Material Material { get => m_Material; }
    /// <summary>
    /// Guid of texture
    /// </summary>
    [JsonProperty("TextureAssetGuid")]
    private string m_TextureAssetGuidAsString;
    /// <summary>
    /// Guid of texture converted to string
    /// </summary>
    [JsonIgnore]
    public string TextureAssetGuidAsString { get => m_TextureAssetGuidAsString; }
    /// <summary>
    /// Surface type that describes the alignment properties of the texture object
    /// </summary>
    [JsonProperty("MaterialSurfaceType")]
    private MaterialHelper.SurfaceType m_SurfaceType;
    /// <summary>
    /// Type of surface we are applying the material to
    /// </summary>
    [JsonIgnore]
    public MaterialHelper.SurfaceType SurfaceType { get => m_SurfaceType; }
    /// <summary>
    /// Texture asset guid
    /// </summary>
    [JsonIgnore]
    private Guid m_TextureAssetGuid = Guid.Empty;

    /// <summary>
    /// A material without a texture 
    /// </summary>
    /// <param name="material">The material</param>
    /// <param name="surfaceType">The surface type of the data that will use this material</param>
    public WBMaterial(Material material, MaterialHelper.SurfaceType surfaceType)
    {
        // No texture: the guid string stays null and the guid stays Guid.Empty.
        m_Material = material;
        m_SurfaceType = surfaceType;
    }

    /// <summary>
    /// Material with texture template
    /// </summary>
    /// <param name="material">The material</param>
    /// <param name="surfaceType">The surface type of the data that will use this material</param>
    /// <param name="textureAssetGuid"></param>
    public WBMaterial(Material material, MaterialHelper.SurfaceType surfaceType, Guid textureAssetGuid)
    {
        m_Material = material;
        m_SurfaceType = surfaceType;
        m_TextureAssetGuid = textureAssetGuid;
        // An empty guid means no texture, so the string stays null rather than all-zero text; only
        // the string and not the Guid is serialized.
        if (m_TextureAssetGuid != Guid.Empty)
            m_TextureAssetGuidAsString = m_TextureAssetGuid.ToString();
    }
}
