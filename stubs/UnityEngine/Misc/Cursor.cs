// Stand-in for UnityEngine.Cursor / CursorMode (Unity engine): the mouse cursor's image. There is no screen, so
// setting the cursor records its texture.
namespace UnityEngine
{
    /// <summary>
    /// How the cursor image is drawn: by the platform where it can, or always by the engine.
    /// </summary>
    public enum CursorMode
    {
        Auto,
        ForceSoftware,
    }

    /// <summary>
    /// The mouse cursor.
    /// </summary>
    public static class Cursor
    {
        #region Properties
        /// <summary>
        /// The texture the cursor shows (null for the system's default cursor).
        /// </summary>
        public static Texture2D CurrentTexture { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Makes the cursor show the texture (null: the default cursor), its hotspot at the given pixel.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            CurrentTexture = texture;
        }
        #endregion
    }
}
