// Stand-in for UnityEngine.Light / LightShadows / LightType (Unity engine): a light component holding its
// settings; nothing is lit.
namespace UnityEngine
{
    /// <summary>
    /// Shadow kind a light casts.
    /// </summary>
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2,
    }

    /// <summary>
    /// Kind of light, with Unity's numbers (stored in saves).
    /// </summary>
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Rectangle = 3,
        Area = Rectangle,
        Disc = 4,
    }

    /// <summary>
    /// A light source component.
    /// </summary>
    public class Light : Behaviour
    {
        #region Properties
        /// <summary>
        /// Light color (white by default).
        /// </summary>
        public Color color { get; set; } = Color.white;

        /// <summary>
        /// Reach of point and spot lights (10 by default).
        /// </summary>
        public float range { get; set; } = 10f;

        /// <summary>
        /// Brightness (1 by default).
        /// </summary>
        public float intensity { get; set; } = 1f;

        /// <summary>
        /// Shadows cast (None by default).
        /// </summary>
        public LightShadows shadows { get; set; } = LightShadows.None;

        /// <summary>
        /// Kind of light (Point by default).
        /// </summary>
        public LightType type { get; set; } = LightType.Point;

        /// <summary>
        /// Inner cone angle of a spot light, in degrees.
        /// </summary>
        public float innerSpotAngle { get; set; }

        /// <summary>
        /// Outer cone angle of a spot light, in degrees (30 by default).
        /// </summary>
        public float spotAngle { get; set; } = 30f;
        #endregion
    }
}
