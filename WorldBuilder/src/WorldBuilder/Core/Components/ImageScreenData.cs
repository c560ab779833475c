/*
 * Shows a single image asset on a screen mesh. Awake and AfterDeserialization both give the
 * renderer a new transparent URP material, build the mesh and scale the collider from the screen's
 * width and height. Deserialization also turns off culling, applies the shadow setting and reloads
 * the stored image guid. SetImage resolves the guid through the asset database and uses either a
 * Texture2D or a TextureFrame's texture. A coroutine waits until the texture has a size, then fits
 * the screen to its aspect ratio.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.AssetManagment;

namespace WorldBuilder.Core.Components
{
    public class ImageScreenData : ScreenData
    {
        /// <summary>
        /// Empty means no image. SetImage writes this only after the asset resolves to a texture.
        /// </summary>
        [JsonProperty("ImageAssetGuid")] private string m_ImageAssetGuid = "";
        [JsonIgnore] private Texture2D m_Image = null;

        [JsonIgnore] private Coroutine m_InitialAdjustScreenCoroutine = null;
        
        protected override void Awake()
        {
            m_MeshFilter = AddOrGetComponent<MeshFilter>();
            m_MeshRenderer = AddOrGetComponent<MeshRenderer>();

            var material = MaterialHelper.CreateURPSimpleLitMaterial();
            MaterialHelper.SetSurfaceType(material, MaterialHelper.SurfaceType.Transparent);

            m_MeshRenderer.material = material;

            GenerateMesh(m_Width, m_Height, m_IsDoubleSided, m_ScreenType, null);
            ScaleCollider(m_Width, m_Height);
        }

        /// <summary>
        /// Set the iamge mesh's texture based on the asset guid associated with it.
        /// </summary>
        public void SetImage(Guid id)
        {
            if (id == Guid.Empty)
                return;

            var asset = AssetDatabase.Instance.Search(id);
            if (asset == null)
                return;

            // If the asset is not loaded yet, the image is applied later through OnAssetLoaded.
            if (!asset.IsLoaded)
            {
                // OnAssetLoaded unsubscribes itself and calls SetImage again, which then takes the
                // loaded branch.
                asset.OnAssetLoaded += OnAssetLoaded;
                asset?.Load();
            }
            else
            {
                var texture = GetObjectFromAssetGuid<Texture2D>(id);
                if (texture == null)
                {
                    // When the asset object is not a Texture2D, the cast yields null and a
                    // TextureFrame's texture is tried instead.
                    var textureFrame = GetObjectFromAssetGuid<TextureFrame>(id);

                    if (textureFrame == null)
                        return;

                    texture = textureFrame.Texture;
                }

                m_Image = texture;
                m_ImageAssetGuid = id.ToString();

                m_MeshRenderer.material.mainTexture = texture;
                m_MeshRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

                if (m_InitialAdjustScreenCoroutine == null)
                    m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
                else
                {
                    // Stopping the pending wait before starting a new one keeps a single coroutine
                    // running, and it reads the current m_Image.
                    StopCoroutine(m_InitialAdjustScreenCoroutine);

                    m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
                }
            }
        }

        public override void AfterDeserialization()
        {
            base.AfterDeserialization();

            m_MeshFilter = AddOrGetComponent<MeshFilter>();
            m_MeshRenderer = AddOrGetComponent<MeshRenderer>();

            var material = MaterialHelper.CreateURPSimpleLitMaterial();
            MaterialHelper.SetSurfaceType(material, MaterialHelper.SurfaceType.Transparent);

            m_MeshRenderer.material = material;
            int cullingProperty = Shader.PropertyToID("_Cull");
            // A _Cull value of 0 means culling is off in URP shaders, so both faces of the mesh
            // render.
            m_MeshRenderer.material.SetFloat(cullingProperty, 0);

            ChangeHasShadow(m_HasShadow);

            GenerateMesh(m_Width, m_Height, m_IsDoubleSided, m_ScreenType, null);
            ScaleCollider(m_Width, m_Height);

            if (!string.IsNullOrEmpty(m_ImageAssetGuid))
                SetImage(Guid.Parse(m_ImageAssetGuid));
        }

        /// <summary>
        /// Return the guids of your assets that area referenced by this component.
        /// Otherwise, those assets can not be loaded automatically.
        /// Unfortunately, this cannot be done programmatically, since we cannot make safe assumptions on reflection with such custom
        /// blueprint components.
        /// </summary>
        /// <returns></returns>
        public override List<string> GetAssetReferences()
        {
            List<string> assetReferences = new List<string>();

            if (!string.IsNullOrEmpty(m_ImageAssetGuid))
                assetReferences.Add(m_ImageAssetGuid);

            return assetReferences;
        }

        private void UpdateContentRatio()
        {
            // No image or a zero-sized image keeps the previous ratio.
            if (m_Image == null || m_Image.width == 0 || m_Image.height == 0) return;

            m_ContentRatio = (float)m_Image.width / (float)m_Image.height;
        }

        #region Private functions
        private IEnumerator InitialAdjustScreenCoroutine() 
        {
            // Checked once per frame until the texture reports a nonzero width and height.
            yield return new WaitUntil(() => m_Image.width != 0 && m_Image.height != 0);
            UpdateContentRatio();
            AdjustSize();

            m_InitialAdjustScreenCoroutine = null;
        }

        private void OnAssetLoaded(Asset asset)
        {
            asset.OnAssetLoaded -= OnAssetLoaded;

            SetImage(asset.MetaData.Id);
        }
        #endregion Private functions
    }
}
