// Stand-in for UnityEngine.Vector4 (Unity engine): a 4D vector with public fields x, y, z, w.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 4D vector (for example text margins: left, top, right, bottom).
    /// </summary>
    public struct Vector4 : IEquatable<Vector4>
    {
        #region Fields

        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Z component.</summary>
        public float z;

        /// <summary>W component.</summary>
        public float w;

        #endregion

        #region Methods

        /// <summary>Creates a vector from its components.</summary>
        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>Exact component equality.</summary>
        public bool Equals(Vector4 other) =>
            x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Vector4 v && Equals(v);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        #endregion
    }
}
