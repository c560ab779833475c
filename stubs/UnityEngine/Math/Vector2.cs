// Stand-in for UnityEngine.Vector2 (Unity engine): a 2D vector with public fields x, y.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D vector (texture coordinates, pivots, sizes).
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        #region Fields

        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        #endregion

        #region Methods

        /// <summary>Creates a vector from its components.</summary>
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>Exact component equality.</summary>
        public bool Equals(Vector2 other) => x.Equals(other.x) && y.Equals(other.y);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Vector2 v && Equals(v);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(x, y);

        #endregion
    }
}
