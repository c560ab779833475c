// Stand-in for UnityEngine.Rendering.ShadowCastingMode / RenderQueue / BlendMode (Unity engine): the enums with
// Unity's numeric values (they end up as material property values and in saves).
namespace UnityEngine.Rendering
{
    /// <summary>
    /// How a renderer takes part in shadows.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3,
    }

    /// <summary>
    /// Standard render queue numbers.
    /// </summary>
    public enum RenderQueue
    {
        Background = 1000,
        Geometry = 2000,
        AlphaTest = 2450,
        Transparent = 3000,
        Overlay = 4000,
    }

    /// <summary>
    /// Blend factors.
    /// </summary>
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        DstColor = 2,
        SrcColor = 3,
        OneMinusDstColor = 4,
        SrcAlpha = 5,
        OneMinusSrcColor = 6,
        DstAlpha = 7,
        OneMinusDstAlpha = 8,
        SrcAlphaSaturate = 9,
        OneMinusSrcAlpha = 10,
    }
}
