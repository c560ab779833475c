// Stand-in for TMPro.TextMeshPro and its option enums (TextMesh Pro package): a 3D text component holding its text
// and layout settings; adding it gives its GameObject a RectTransform and a MeshRenderer, as in Unity.
using System;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Horizontal text alignment.
    /// </summary>
    public enum HorizontalAlignmentOptions
    {
        Left = 1,
        Center = 2,
        Right = 4,
        Justified = 8,
        Flush = 16,
        Geometry = 32
    }

    /// <summary>
    /// Vertical text alignment.
    /// </summary>
    public enum VerticalAlignmentOptions
    {
        Top = 256,
        Middle = 512,
        Bottom = 1024,
        Baseline = 2048,
        Geometry = 4096,
        Capline = 8192
    }

    /// <summary>
    /// Font style flags.
    /// </summary>
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        LowerCase = 8,
        UpperCase = 16,
        SmallCaps = 32,
        Strikethrough = 64,
        Superscript = 128,
        Subscript = 256,
        Highlight = 512
    }

    /// <summary>
    /// A text shown in the 3D scene.
    /// </summary>
    public class TextMeshPro : MonoBehaviour
    {
        #region Properties
        /// <summary>The text shown.</summary>
        public string text { get; set; } = string.Empty;
        /// <summary>The text colour.</summary>
        public Color color { get; set; } = Color.white;
        /// <summary>The font size.</summary>
        public float fontSize { get; set; } = 36f;
        /// <summary>The smallest size auto sizing may use.</summary>
        public float fontSizeMin { get; set; } = 18f;
        /// <summary>Whether the size is fitted to the rectangle.</summary>
        public bool enableAutoSizing { get; set; }
        /// <summary>The font style flags.</summary>
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
        /// <summary>The horizontal alignment.</summary>
        public HorizontalAlignmentOptions horizontalAlignment { get; set; } = HorizontalAlignmentOptions.Left;
        /// <summary>The vertical alignment.</summary>
        public VerticalAlignmentOptions verticalAlignment { get; set; } = VerticalAlignmentOptions.Top;
        /// <summary>Margins (left, top, right, bottom).</summary>
        public Vector4 margin { get; set; }
        /// <summary>The sorting layer id of the text's renderer.</summary>
        public int sortingLayerID { get; set; }
        /// <summary>The sorting order of the text's renderer.</summary>
        public int sortingOrder { get; set; }

        /// <summary>
        /// The RectTransform of the text's GameObject.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                EnsureComponents();
                return m_RectTransform;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds the RectTransform and MeshRenderer the text needs.
        /// </summary>
        private void Awake()
        {
            EnsureComponents();
        }

        /// <summary>
        /// Makes sure the GameObject has a RectTransform and a MeshRenderer.
        /// </summary>
        private void EnsureComponents()
        {
            if (m_RectTransform == null)
            {
                m_RectTransform = gameObject.GetComponent<RectTransform>();
                if (m_RectTransform == null) m_RectTransform = gameObject.AddComponent<RectTransform>();
            }
            if (gameObject.GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
        }
        #endregion

        #region Fields
        private RectTransform m_RectTransform = null;
        #endregion
    }
}
