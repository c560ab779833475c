// Stand-in for UnityEngine.Vector3 (Unity engine): a 3D vector with public fields x, y, z.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// A 3D vector or point; Unity uses a left-handed frame (x right, y up, z forward).
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        #region Fields

        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Z component.</summary>
        public float z;

        #endregion

        #region Properties

        /// <summary>(0, 0, 0).</summary>
        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        /// <summary>(1, 1, 1).</summary>
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        /// <summary>(0, 0, 1).</summary>
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        /// <summary>(0, 0, -1).</summary>
        public static Vector3 back => new Vector3(0f, 0f, -1f);

        /// <summary>(0, -1, 0).</summary>
        public static Vector3 down => new Vector3(0f, -1f, 0f);

        /// <summary>(1, 0, 0).</summary>
        public static Vector3 right => new Vector3(1f, 0f, 0f);

        /// <summary>Length of the vector (not serialized).</summary>
        [JsonIgnore]
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        #endregion

        #region Methods

        /// <summary>Creates a vector from its components.</summary>
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>Component-wise product of two vectors.</summary>
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        /// <summary>Component-wise quotient a / b (used by Transform to undo a scale).</summary>
        internal static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);

        /// <summary>Dot product (used by Plane).</summary>
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        /// <summary>Cross product (used by Quaternion).</summary>
        internal static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        /// <summary>Exact component equality.</summary>
        public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Vector3 v && Equals(v);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        #endregion
    }
}
