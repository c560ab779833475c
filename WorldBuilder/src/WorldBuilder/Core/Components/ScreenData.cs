/*
 * Builds and maintains a flat rectangular screen: a quad mesh, a matching thin box collider and a
 * material whose texture tiling follows a width, height and sizing mode. Awake and
 * AfterDeserialization both attach a mesh filter and renderer, give the renderer a new lit
 * material with `_Cull` set to 0, and then rebuild the mesh and collider from the stored size.
 * Size changes go through ChangeWidth and ChangeHeight. These either derive the other side from
 * the 16:9 content ratio or recenter the texture, and then rebuild the mesh and collider.
 * Fly-back, gravity and data-type setters only store values; physics setup reads them later.
 */
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;

using WorldBuilder.AssetManagment;
using WorldBuilder.Signals;
using System.Runtime.Serialization;

namespace WorldBuilder.Core.Components
{
  /// <summary>
  /// Fields marked JsonProperty are saved and restored under the given keys; JsonIgnore fields are
  /// runtime state rebuilt in Awake or AfterDeserialization.
  /// </summary>
  public class ScreenData : DataComponentBase
  {
    // Variables
    [JsonIgnore] protected MeshFilter m_MeshFilter = null;
    [JsonIgnore] protected MeshRenderer m_MeshRenderer = null;

    /// <summary>
    /// FixedWidth makes width drive height, FixedHeight makes height drive width, and
    /// FixedWidthAndFixedHeight leaves both free and fits the texture inside by tiling and offset.
    /// </summary>
    [System.Serializable]
    public enum ScreenTypes : byte
    {
      FixedWidth,
      FixedHeight,
      FixedWidthAndFixedHeight
    }

    // Universal Getters
    // Getters
    [JsonIgnore] public float Height { get { return m_Height; } }
    [JsonIgnore] public float Width { get { return m_Width; } }
    [JsonIgnore] public bool IsDoubleSided { get { return m_IsDoubleSided; } }
    [JsonIgnore] public ScreenTypes ScreenType { get { return m_ScreenType; } }
    [JsonIgnore] public ScreenDataTypes ScreenDataType { get { return m_ScreenDataType; } }
    [JsonIgnore] public bool HasShadow { get { return m_HasShadow; } }
    [JsonIgnore] public bool FlyBack { get { return m_FlyBack; } }
    [JsonIgnore] public float FlyBackDelay { get { return m_FlyBackDelay; } }
    [JsonIgnore] public float FlyBackTime { get { return m_FlyBackTime; } }
    [JsonIgnore] public bool HasGravity { get { return m_HasGravity; } }
    [JsonIgnore] public SignalConnector OnGrabSignalConnector {  get { return m_OnGrabSignalConnector; } }

    /// <summary>
    /// 1.6 / 0.9 ≈ 1.778, the same ratio as m_ContentRatio, so the default size needs no texture
    /// adjustment.
    /// </summary>
    public const float STANDARD_HEIGHT = .9f;
    public const float STANDARD_WIDTH = 1.6f;

    [JsonProperty("Height")] protected float m_Height = STANDARD_HEIGHT;
    [JsonProperty("Width")] protected float m_Width = STANDARD_WIDTH;
    [JsonProperty("IsDoubleSided")] protected bool m_IsDoubleSided = false;
    [JsonProperty("ScreenType")] protected ScreenTypes m_ScreenType = ScreenTypes.FixedWidth;
    [JsonProperty("ScreenDataType")] protected ScreenDataTypes m_ScreenDataType = ScreenDataTypes.Solid;
    [JsonProperty("HasShadow")] protected bool m_HasShadow = true;
    [JsonProperty("FlyBack")] protected bool m_FlyBack = false;
    [JsonProperty("FlyBackDelay")] protected float m_FlyBackDelay = 1f;
    /// <summary>
    /// The JSON key differs from the field name; saved data must use "TimeToFlyBack" for this value
    /// to load.
    /// </summary>
    [JsonProperty("TimeToFlyBack")] protected float m_FlyBackTime = 1f;

    [JsonProperty("HasGravity")] protected bool m_HasGravity = true;

    [JsonProperty("OnGrabSignalConnector")] protected SignalConnector m_OnGrabSignalConnector = new(SignalTypes.Unknown, SignalTypes.Object);

    /// <summary>
    /// Not saved; every derived side and the texture centering in this class use this ratio, 16 / 9
    /// ≈ 1.778.
    /// </summary>
    [JsonIgnore] protected float m_ContentRatio = 16f / 9f;
    [JsonIgnore] protected Rigidbody m_Rigidbody = null;

    [JsonIgnore] private Coroutine m_FlyBackCoroutine = null;
    [JsonIgnore] private Vector3 m_OriginalPosition = Vector3.zero;
    [JsonIgnore] private Vector3 m_OriginalRotation = Vector3.zero;
    [JsonIgnore] private Vector3 m_OriginalScale = Vector3.zero;

    /// <summary>
    /// Uses whatever field values exist at Awake, so a rigidbody is added here only if the data
    /// type is already Grabbable.
    /// </summary>
    protected virtual void Awake()
    {
      m_MeshFilter = this.AddOrGetComponent<MeshFilter>();
      m_MeshRenderer = this.AddOrGetComponent<MeshRenderer>();

      int cullPropertyId = Shader.PropertyToID("_Cull");

      m_MeshRenderer.material = MaterialHelper.CreateURPSimpleLitMaterial();
      // 0 equals Unity's CullMode.Off, so both faces of the single-sided quad are drawn.
      m_MeshRenderer.material.SetFloat(cullPropertyId, 0);

      if (m_ScreenDataType == ScreenDataTypes.Grabbable)
      {
        m_Rigidbody = this.AddOrGetComponent<Rigidbody>();
        m_Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
      }

      GenerateMesh(m_Width, m_Height, m_IsDoubleSided, m_ScreenType);
      ScaleCollider(m_Width, m_Height);
    }

    [OnSerializing]
    internal void OnSerializingMethod(StreamingContext context)
    {

    }

    /// <summary>
    /// Non-positive widths are ignored. In FixedHeight mode width can only be set with
    /// ignoreScreenType. Example in FixedWidth: width 3.2 gives height 3.2 / 1.778 = 1.8.
    /// </summary>
    public virtual void ChangeWidth(float width, bool ignoreScreenType = false)
    {
      if (width <= 0) return;
      if (m_ScreenType == ScreenTypes.FixedHeight && !ignoreScreenType) return;

      m_Width = width;

      // AdjustSize passes true so the new width is stored as is, with no derivation and no call
      // back into AdjustSize.
      if (!ignoreScreenType)
      {
        if (m_ScreenType == ScreenTypes.FixedWidth)
        {
          m_Height = m_Width / m_ContentRatio;
        }
        else if (m_ScreenType == ScreenTypes.FixedWidthAndFixedHeight)
        {
          CenterContentInMesh();
        }
      }

      GenerateMesh(m_Width, m_Height, m_IsDoubleSided, m_ScreenType);
      ScaleCollider(m_Width, m_Height);
    }

    /// <summary>
    /// Only stores the values, with no validation and no mesh, collider or renderer update; a later
    /// rebuild such as AfterDeserialization applies them.
    /// </summary>
    public void SetData(float height, float width, bool isDoubleSided, ScreenTypes screenTypes, bool hasShadows)
    {
      m_Height = height;
      m_Width = width;
      m_IsDoubleSided = isDoubleSided;
      m_ScreenType = screenTypes;
      m_HasShadow = hasShadows;
    }

    /// <summary>
    /// Mirror of ChangeWidth. Example in FixedHeight: height 0.9 gives width 0.9 × 1.778 = 1.6.
    /// </summary>
    public virtual void ChangeHeight(float height, bool ignoreScreenType = false)
    {
      if (height <= 0) return;
      if (m_ScreenType == ScreenTypes.FixedWidth && !ignoreScreenType) return;

      m_Height = height;

      if (!ignoreScreenType)
      {
        if (m_ScreenType == ScreenTypes.FixedHeight)
        {
          m_Width = m_Height * m_ContentRatio;
        }
        else if (m_ScreenType == ScreenTypes.FixedWidthAndFixedHeight)
        {
          CenterContentInMesh();
        }
      }

      GenerateMesh(m_Width, m_Height, m_IsDoubleSided, m_ScreenType);
      ScaleCollider(m_Width, m_Height);
    }

    public void ChangeIsDoubleSided(bool isDoubleSided)
    {
      m_IsDoubleSided = isDoubleSided;
      GenerateMesh(m_Width, m_Height, m_IsDoubleSided, m_ScreenType);
    }

    /// <summary>
    /// Without a renderer and material the whole call is ignored and the type is not stored. Tiling
    /// is reset to identity first, so leaving the fixed-both mode drops the old centering before
    /// AdjustSize resizes.
    /// </summary>
    public void ChangeScreenType(ScreenTypes screenType)
    {
      if (m_MeshRenderer == null || m_MeshRenderer.material == null) return;

      m_ScreenType = screenType;

      m_MeshRenderer.material.mainTextureOffset = new Vector2(0f, 0f);
      m_MeshRenderer.material.mainTextureScale = new Vector2(1f, 1f);

      AdjustSize();
      GenerateMesh(m_Width, m_Height, m_IsDoubleSided, m_ScreenType);
    }

    /// <summary>
    /// Only changes the renderer; m_HasShadow is not updated here.
    /// </summary>
    public virtual void ChangeHasShadow(bool value)
    {
      if(m_MeshRenderer == null)
        return;

      m_MeshRenderer.shadowCastingMode = value ? 
      UnityEngine.Rendering.ShadowCastingMode.On : 
      UnityEngine.Rendering.ShadowCastingMode.Off;
    }

    /// <summary>
    /// Only stores the type; rigidbody setup happens in Awake or HandleHopperAssets.
    /// </summary>
    public void ChangeScreenDataType(ScreenDataTypes screenDataType)
    {
      m_ScreenDataType = screenDataType;
    }

    public void SetGravity(bool value) 
    {
      m_HasGravity = value;
    }

    public override List<string> GetAssetReferences()
    {
      return null;
    }

    /// <summary>
    /// Components must be attached before ChangeHasShadow and GenerateMesh, because both return
    /// early without a renderer or mesh filter.
    /// </summary>
    public override void AfterDeserialization()
    {
      m_MeshFilter = this.AddOrGetComponent<MeshFilter>();
      m_MeshRenderer = this.AddOrGetComponent<MeshRenderer>();

      int cullPropertyId = Shader.PropertyToID("_Cull");

      m_MeshRenderer.material = MaterialHelper.CreateURPSimpleLitMaterial();
      m_MeshRenderer.material.SetFloat(cullPropertyId, 0);
      ChangeHasShadow(m_HasShadow);
      ChangeScreenDataType(m_ScreenDataType);

      GenerateMesh(m_Width, m_Height, m_IsDoubleSided, m_ScreenType);
      ScaleCollider(m_Width, m_Height);

      if (LoadShallowAssets)
      {
        HandleHopperAssets();
      }

      m_OnGrabSignalConnector.Setup();
    }

    public void ToggleFlyBack(bool toggle)
    {
      m_FlyBack = toggle;
    }

    public void SetFlyBack(bool flyback)
    {
      m_FlyBack = flyback;
    }

    public void ChangeFlyBackTime(float time)
    {
      m_FlyBackTime = time;
    }

    public void ChangeFlyBackDelay(float delay)
    {
      m_FlyBackDelay = delay;
    }

    /// <summary>
    /// For Grabbable screens, isKinematic is the inverse of m_HasGravity, so disabling gravity
    /// makes the body kinematic. Unity requires convex mesh colliders on non-kinematic rigidbodies,
    /// so child mesh colliders that have a mesh are switched to convex.
    /// </summary>
    protected void HandleHopperAssets()
    {
      if(m_ScreenDataType == ScreenDataTypes.Grabbable)
      {
        m_Rigidbody = this.AddOrGetComponent<Rigidbody>();
        m_Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        m_Rigidbody.isKinematic = !m_HasGravity;
        MeshCollider[] meshColliders = gameObject.GetComponentsInChildren<MeshCollider>();

        foreach (MeshCollider meshCollider in meshColliders)
        {
          if (meshCollider.sharedMesh != null)
          {
            meshCollider.convex = true;
          }
        }
      }
      else if(m_ScreenDataType == ScreenDataTypes.SolidAndTeleport)
      {

      }
    }

    /// <summary>
    /// Builds a new quad with its origin at the bottom-left corner. With 1.6 × 0.9 the corners are
    /// (0,0), (1.6,0), (0,0.9) and (1.6,0.9). A passed meshFilter receives the mesh instead of
    /// m_MeshFilter.
    /// </summary>
    protected void GenerateMesh(float width, float height, bool isDoubleSided, ScreenTypes screenType, MeshFilter meshFilter = null)
    {
      if (meshFilter == null && m_MeshFilter == null)
        return;

      Mesh mesh = new Mesh();

      Vector3[] vertices = new Vector3[4]
      {
        new (0, 0, 0),
        new (width, 0, 0),
        new (0, height, 0),
        new (width, height, 0)
      };
      mesh.vertices = vertices;

      // Both triangles wind clockwise seen from -z, Unity's front face, which agrees with the
      // -forward normals.
      int[] tris = new int[6]
      {
        // lower left triangle
        0, 2, 1,
        // upper right triangle
        2, 3, 1
      };
      mesh.triangles = tris;

      Vector3[] normals = new Vector3[4]
      {
        -Vector3.forward,
        -Vector3.forward,
        -Vector3.forward,
        -Vector3.forward
      };
      mesh.normals = normals;

      // The UVs always cover the whole texture once; fitting content to the size is done through
      // material tiling and offset.
      Vector2[] uv = new Vector2[4]
      {
        new (0, 0),
        new (1, 0),
        new (0, 1),
        new (1, 1)
      };
      mesh.uv = uv;

      if(meshFilter == null)
      {
        m_MeshFilter.mesh = mesh;
      }
      else
      {
        meshFilter.mesh = mesh;
      }
    }

    /// <summary>
    /// The box is 0.01 deep and centered at half the size to match the corner-origin mesh. For 1.6
    /// × 0.9 the center is (0.8, 0.45). The existing z center is kept.
    /// </summary>
    protected virtual void ScaleCollider(float width, float height)
    {
      BoxCollider boxCollider = this.AddOrGetComponent<BoxCollider>();
      boxCollider.size = new Vector3(width, height, 0.01f);
      boxCollider.center = new Vector3(width / 2, height / 2, boxCollider.center.z);
    }

    /// <summary>
    /// Keeps the image at 16:9 and centered. Narrow case, width 1 and height 0.9: height × ratio =
    /// 1.6, scale y = 1.6, offset y = -(1.6 − 1) / 1 / 2 = -0.3.
    /// </summary>
    protected void CenterContentInMesh()
    {
      if (m_MeshRenderer == null || m_MeshRenderer.material == null) return;

      if(m_Width <= m_Height * m_ContentRatio)
      {
        m_MeshRenderer.material.mainTextureScale = new Vector2(1, (m_Height * m_ContentRatio / m_Width));
        m_MeshRenderer.material.mainTextureOffset = new Vector2(0f, -(m_Height * m_ContentRatio - m_Width) / m_Width / 2);
      }
      else
      {
        // Wide case, width 3.2 and height 0.9: scale x = 3.2 / 0.9 / 1.778 = 2, offset x = -(3.2 −
        // 1.6) / 1.6 / 2 = -0.5.
        m_MeshRenderer.material.mainTextureScale = new Vector2(m_Width / m_Height / m_ContentRatio, 1);
        m_MeshRenderer.material.mainTextureOffset = new Vector2(-(m_Width - (m_Height * m_ContentRatio)) / (m_Height * m_ContentRatio) / 2, 0);
      }
    }

    /// <summary>
    /// Passes true so the setters skip their mode guard; otherwise FixedWidth would reject the
    /// derived height.
    /// </summary>
    protected void AdjustSize()
    {
      if (m_ScreenType == ScreenTypes.FixedWidth)
      {
        var height = m_Width / m_ContentRatio;
        ChangeHeight(height, true);
      }
      else if (m_ScreenType == ScreenTypes.FixedHeight)
      {
        var width = m_Height * m_ContentRatio;
        ChangeWidth(width, true);
      }
      else if (m_ScreenType == ScreenTypes.FixedWidthAndFixedHeight)
      {
        CenterContentInMesh();
      }
    }
  }
}
