// Stand-in for UnityEngine.Matrix4x4 (Unity engine): a 4x4 transform matrix (row r, column c in mRC).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 4x4 matrix; mRC is row R, column C. Points are column vectors (translation in m03, m13, m23).
    /// </summary>
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        #region Fields

        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        #endregion

        #region Methods

        /// <summary>Matrix that scales, then rotates, then translates.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            // Columns are the rotated unit axes, each multiplied by its scale.
            Vector3 cx = q * new Vector3(s.x, 0f, 0f);
            Vector3 cy = q * new Vector3(0f, s.y, 0f);
            Vector3 cz = q * new Vector3(0f, 0f, s.z);
            return new Matrix4x4
            {
                m00 = cx.x, m01 = cy.x, m02 = cz.x, m03 = pos.x,
                m10 = cx.y, m11 = cy.y, m12 = cz.y, m13 = pos.y,
                m20 = cx.z, m21 = cy.z, m22 = cz.z, m23 = pos.z,
                m33 = 1f,
            };
        }

        /// <summary>Exact element equality.</summary>
        public bool Equals(Matrix4x4 o) =>
            m00.Equals(o.m00) && m01.Equals(o.m01) && m02.Equals(o.m02) && m03.Equals(o.m03) &&
            m10.Equals(o.m10) && m11.Equals(o.m11) && m12.Equals(o.m12) && m13.Equals(o.m13) &&
            m20.Equals(o.m20) && m21.Equals(o.m21) && m22.Equals(o.m22) && m23.Equals(o.m23) &&
            m30.Equals(o.m30) && m31.Equals(o.m31) && m32.Equals(o.m32) && m33.Equals(o.m33);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Matrix4x4 m && Equals(m);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(
            HashCode.Combine(m00, m01, m02, m03), HashCode.Combine(m10, m11, m12, m13),
            HashCode.Combine(m20, m21, m22, m23), HashCode.Combine(m30, m31, m32, m33));

        #endregion
    }
}
