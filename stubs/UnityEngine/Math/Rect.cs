// Stand-in for UnityEngine.Rect (Unity engine): a 2D rectangle given by position and size.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D rectangle: x, y is the minimum corner, width and height its size.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        #region Fields

        /// <summary>X of the minimum corner.</summary>
        public float x;

        /// <summary>Y of the minimum corner.</summary>
        public float y;

        /// <summary>Width.</summary>
        public float width;

        /// <summary>Height.</summary>
        public float height;

        #endregion

        #region Methods

        /// <summary>Creates a rectangle from position and size.</summary>
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>Exact value equality.</summary>
        public bool Equals(Rect other) =>
            x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Rect r && Equals(r);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);

        #endregion
    }
}
