// Stand-in for UnityEngine.Bounds (Unity engine): an axis-aligned box given by centre and size.
using System;

namespace UnityEngine
{
    /// <summary>
    /// An axis-aligned bounding box (as returned by Renderer.bounds and Collider.bounds).
    /// </summary>
    public struct Bounds : IEquatable<Bounds>
    {
        #region Fields

        /// <summary>Centre of the box.</summary>
        public Vector3 center;

        /// <summary>Full size of the box along each axis.</summary>
        public Vector3 size;

        #endregion

        #region Methods

        /// <summary>Creates a box from its centre and full size.</summary>
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        /// <summary>Exact value equality.</summary>
        public bool Equals(Bounds other) => center.Equals(other.center) && size.Equals(other.size);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Bounds b && Equals(b);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(center, size);

        #endregion
    }
}
