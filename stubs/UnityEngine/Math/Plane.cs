// Stand-in for UnityEngine.Plane (Unity engine): an infinite plane given by a unit normal and a distance.
using System;

namespace UnityEngine
{
    /// <summary>
    /// An infinite plane: points p with Dot(normal, p) + distance == 0.
    /// </summary>
    public struct Plane : IEquatable<Plane>
    {
        #region Fields

        private Vector3 m_Normal;
        private float m_Distance;

        #endregion

        #region Methods

        /// <summary>Creates the plane through inPoint facing inNormal (the normal is normalized).</summary>
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            float length = inNormal.magnitude;
            m_Normal = length > 1e-5f ? inNormal / length : Vector3.zero;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        /// <summary>Signed distance from the plane to point; positive on the side the normal faces.</summary>
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;

        /// <summary>Exact value equality.</summary>
        public bool Equals(Plane other) => m_Normal.Equals(other.m_Normal) && m_Distance.Equals(other.m_Distance);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Plane p && Equals(p);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(m_Normal, m_Distance);

        #endregion
    }
}
