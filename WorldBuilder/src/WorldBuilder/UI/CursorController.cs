using System.Collections.Generic;
using UnityEngine;

namespace WorldBuilder.UI
{
    /// <summary>
    /// Sets the engine cursor to the texture of each cursor mode.
    /// </summary>
    public class CursorController : ICursorController
    {
        #region Methods
        /// <summary>
        /// Shows the mode's cursor (its texture made on first use), its hotspot at the texture's top left pixel.
        /// </summary>
        public void SetCursor(ICursorController.Modes mode)
        {
            if (!m_Textures.TryGetValue(mode, out Texture2D texture))
            {
                // Blank placeholder for the cursor art of this mode.
                texture = m_Textures[mode] = new Texture2D(CURSOR_SIZE, CURSOR_SIZE) { name = mode + "Cursor" };
            }
            UnityEngine.Cursor.SetCursor(texture, new Vector2(0f, 0f), CursorMode.Auto);
        }
        #endregion

        #region Fields
        private const int CURSOR_SIZE = 32;
        private readonly Dictionary<ICursorController.Modes, Texture2D> m_Textures = new Dictionary<ICursorController.Modes, Texture2D>();
        #endregion
    }
}
