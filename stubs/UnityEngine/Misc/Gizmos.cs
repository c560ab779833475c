// Stand-in for UnityEngine.Gizmos (Unity engine): editor debug drawing state. Nothing is drawn; the last wire
// cube drawn is recorded.
namespace UnityEngine
{
    /// <summary>
    /// Drawing state for debug shapes and the last wire cube drawn.
    /// </summary>
    public static class Gizmos
    {
        #region Properties
        /// <summary>
        /// Color of shapes drawn next (white by default).
        /// </summary>
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Transform applied to shapes drawn next (identity by default).
        /// </summary>
        public static Matrix4x4 matrix { get; set; } = new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

        /// <summary>
        /// The last wire cube drawn (center and size in the space of matrix).
        /// </summary>
        public static Bounds LastWireCube { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Draws (records) a wire-frame box of the given center and size.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            LastWireCube = new Bounds(center, size);
        }
        #endregion
    }
}
