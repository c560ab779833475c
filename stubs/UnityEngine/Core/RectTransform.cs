// Stand-in for UnityEngine.RectTransform (Unity engine): a Transform with a rectangle size; anchors are taken
// as one point at the parent's origin, so the size is sizeDelta and the anchored position is the local x/y.
namespace UnityEngine
{
    /// <summary>Transform of a rectangle (UI and text objects).</summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>The rectangle axes.</summary>
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        #region Properties
        /// <summary>Size of the rectangle relative to its anchors (with coinciding anchors: the size itself).</summary>
        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        /// <summary>Position of the pivot relative to the anchor point (the local x and y).</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        #endregion

        #region Methods
        /// <summary>Sets the width or height of the rectangle.</summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            m_SizeDelta = axis == Axis.Horizontal
                ? new Vector2(size, m_SizeDelta.y)
                : new Vector2(m_SizeDelta.x, size);
        }
        #endregion

        #region Fields
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        #endregion
    }
}
