// Stand-in for Unity.Mathematics.float3 (Unity.Mathematics package): a 3-component float vector.
using System;

namespace Unity.Mathematics
{
    /// <summary>
    /// Three floats x, y, z; converts implicitly to and from UnityEngine.Vector3.
    /// </summary>
    public struct float3 : IEquatable<float3>
    {
        #region Fields

        /// <summary>(0, 0, 0).</summary>
        public static readonly float3 zero = new float3(0f, 0f, 0f);

        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Z component.</summary>
        public float z;

        #endregion

        #region Methods

        /// <summary>Creates a vector from its components.</summary>
        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3(float3 v) => new UnityEngine.Vector3(v.x, v.y, v.z);

        /// <summary>Exact component equality.</summary>
        public bool Equals(float3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is float3 v && Equals(v);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        #endregion
    }
}
