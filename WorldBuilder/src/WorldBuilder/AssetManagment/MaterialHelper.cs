/*
 * Switches a material between opaque and transparent rendering by setting the surface property,
 * keyword, render queue, depth writing and blend factors together, and reads the mode back from
 * the surface property. It also creates materials from the URP Lit and Simple Lit shaders.
 */
using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    public static class MaterialHelper
    {
        public enum SurfaceType
        {
            Opaque = 0,
            Transparent = 1
        }

        /// <summary>
        /// All five settings change together so that keyword, queue and blending agree. Transparent
        /// mode blends by source alpha: alpha 0.25 gives 0.25 of the new colour plus 0.75 of what
        /// is behind, and depth writing is off so surfaces behind stay visible. Opaque mode uses
        /// One/Zero, which replaces the colour outright.
        /// </summary>
        public static void SetSurfaceType(Material mat, SurfaceType surfaceType)
        {
            if (surfaceType == SurfaceType.Opaque)
            {
                mat.SetFloat("_Surface", (float)SurfaceType.Opaque);
                mat.DisableKeyword("_SURFACE_TYPE_TRANSPARENT");

                mat.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Geometry;
                mat.SetInt("_ZWrite", 1);
                mat.SetFloat("_SrcBlend", (float)UnityEngine.Rendering.BlendMode.One);
                mat.SetFloat("_DstBlend", (float)UnityEngine.Rendering.BlendMode.Zero);
            }
            else if (surfaceType == SurfaceType.Transparent)
            {
                mat.SetFloat("_Surface", (float)SurfaceType.Transparent);
                mat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");

                mat.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                mat.SetInt("_ZWrite", 0);
                mat.SetFloat("_SrcBlend", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
                mat.SetFloat("_DstBlend", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            }
        }

        public static SurfaceType GetSurfaceType(Material mat)
        {
            // Any nonzero _Surface value reads as Transparent.
            return mat.GetFloat("_Surface") == 0 ? SurfaceType.Opaque : SurfaceType.Transparent;
        }

        public static Material CreateURPLitMaterial()
        {
            return new Material(Shader.Find("Universal Render Pipeline/Lit"));
        }


        public static Material CreateURPSimpleLitMaterial()
        {
            return new Material(Shader.Find("Universal Render Pipeline/Simple Lit"));
        }
    }
}
