// Stand-in for UnityEngine.Gizmos (Unity engine): editor debug drawing state. Nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// Drawing state for debug shapes.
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
        #endregion

        #region Methods
        /// <summary>
        /// Draws a wire-frame box of the given center and size (nothing is drawn).
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
        #endregion
    }
}
