// Stand-in for UnityEngine.Quaternion (Unity engine): a rotation as a unit quaternion (x, y, z, w).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// A rotation in Unity's left-handed frame. Euler angles are in degrees and applied Z, then X, then Y.
    /// </summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        #region Fields

        private const float k_DegToRad = MathF.PI / 180f;

        /// <summary>X of the vector part.</summary>
        public float x;

        /// <summary>Y of the vector part.</summary>
        public float y;

        /// <summary>Z of the vector part.</summary>
        public float z;

        /// <summary>Scalar part.</summary>
        public float w;

        #endregion

        #region Properties

        /// <summary>No rotation.</summary>
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>The rotation as Euler angles in degrees, each in 0..360 (not serialized).</summary>
        [JsonIgnore]
        public Vector3 eulerAngles
        {
            get
            {
                // Entries of the rotation matrix R = Ry * Rx * Rz, in double for precision near +-90 degrees.
                double qx = x, qy = y, qz = z, qw = w;
                double m00 = 1 - 2 * (qy * qy + qz * qz), m01 = 2 * (qx * qy - qz * qw);
                double m10 = 2 * (qx * qy + qz * qw), m11 = 1 - 2 * (qx * qx + qz * qz);
                double m20 = 2 * (qx * qz - qy * qw), m21 = 2 * (qy * qz + qx * qw);
                double m12 = 2 * (qy * qz - qx * qw);
                double cosX = Math.Sqrt(m10 * m10 + m11 * m11);
                double ex = Math.Atan2(-m12, cosX);
                // At gimbal lock (X = +-90) Y and Z turn about the same axis: Z is then 0 and Y takes it all.
                double ez = cosX > 1e-6 ? Math.Atan2(m10, m11) : 0;
                // Y from R * Rz(-ez) = Ry * Rx, whose first column is (cos y, 0, -sin y).
                double cz = Math.Cos(ez), sz = Math.Sin(ez);
                double ey = Math.Atan2(-(m20 * cz - m21 * sz), m00 * cz - m01 * sz);
                return new Vector3(ToDegrees360(ex), ToDegrees360(ey), ToDegrees360(ez));
            }
        }

        #endregion

        #region Methods

        /// <summary>Creates a quaternion from its components.</summary>
        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>Rotation of z degrees about Z, then x about X, then y about Y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion qx = AxisRotation(new Vector3(1f, 0f, 0f), x);
            Quaternion qy = AxisRotation(new Vector3(0f, 1f, 0f), y);
            Quaternion qz = AxisRotation(new Vector3(0f, 0f, 1f), z);
            return qy * qx * qz;
        }

        /// <summary>Rotation from Euler angles in degrees (see Euler(float, float, float)).</summary>
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        /// <summary>The opposite rotation.</summary>
        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        /// <summary>Combined rotation: rotates by b first, then by a.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        /// <summary>Rotates the vector v by q.</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        /// <summary>Exact component equality.</summary>
        public bool Equals(Quaternion other) =>
            x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Quaternion q && Equals(q);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        private static Quaternion AxisRotation(Vector3 axis, float degrees)
        {
            float half = degrees * k_DegToRad * 0.5f;
            float s = MathF.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
        }

        private static float ToDegrees360(double radians)
        {
            float d = (float)(radians * (180.0 / Math.PI)) % 360f;
            if (d < 0f)
            {
                d += 360f;
            }
            return d >= 360f ? 0f : d;
        }

        #endregion
    }
}
