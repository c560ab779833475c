// Stand-in for UnityEngine.Transform and UnityEngine.Space (Unity engine): position, rotation and scale of a
// GameObject relative to its parent, the parent/child hierarchy and conversions between local and world space.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The coordinate space a translation is given in.</summary>
    public enum Space
    {
        World = 0,
        Self = 1
    }

    /// <summary>Pose of a GameObject and its place in the hierarchy; enumerates its children.</summary>
    public class Transform : Component, IEnumerable
    {
        #region Properties
        /// <summary>Position relative to the parent.</summary>
        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        /// <summary>Rotation relative to the parent.</summary>
        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        /// <summary>Scale relative to the parent.</summary>
        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        /// <summary>Position in world space.</summary>
        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        /// <summary>Rotation in world space.</summary>
        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        /// <summary>World rotation as Euler angles in degrees.</summary>
        public Vector3 eulerAngles => rotation.eulerAngles;

        /// <summary>Local rotation as Euler angles in degrees.</summary>
        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        /// <summary>World scale (product of the local scales up the hierarchy).</summary>
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        /// <summary>The blue axis (local +z) in world space.</summary>
        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>The parent Transform or null; setting it re-parents keeping the world pose.</summary>
        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        /// <summary>Number of direct children.</summary>
        public int childCount => m_Children.Count;

        /// <summary>Matrix from local space to world space.</summary>
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        #endregion

        #region Methods
        /// <summary>Re-parents keeping the world pose.</summary>
        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Re-parents; true keeps the world pose, false keeps the local values.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            for (Transform t = parent; t is not null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError($"Cannot make '{name}' a child of its own descendant '{parent.name}'.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;

            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                m_LocalScale = parent is null ? worldScale : Vector3.Divide(worldScale, parent.lossyScale);
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                Engine.RefreshHierarchy(gameObject);
            }
        }

        /// <summary>The child at an index.</summary>
        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        /// <summary>Enumerates the direct children by index (the list may change while enumerating).</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }

        /// <summary>Local point to world space (scale, rotation, position, up the hierarchy).</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalRotation * Vector3.Scale(m_LocalScale, point) + m_LocalPosition;
            return m_Parent is null ? p : m_Parent.TransformPoint(p);
        }

        /// <summary>Local vector to world space (scale and rotation, no position).</summary>
        public Vector3 TransformVector(Vector3 vector)
        {
            Vector3 v = m_LocalRotation * Vector3.Scale(m_LocalScale, vector);
            return m_Parent is null ? v : m_Parent.TransformVector(v);
        }

        /// <summary>World point to local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_Parent is null ? point : m_Parent.InverseTransformPoint(point);
            return Vector3.Divide(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
        }

        /// <summary>World vector to local space.</summary>
        public Vector3 InverseTransformVector(Vector3 vector)
        {
            Vector3 v = m_Parent is null ? vector : m_Parent.InverseTransformVector(vector);
            return Vector3.Divide(Quaternion.Inverse(m_LocalRotation) * v, m_LocalScale);
        }

        /// <summary>Moves by a translation given in local axes (Self, unscaled) or world axes (World).</summary>
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        /// <summary>Hands pose and hierarchy over to a replacing Transform (a RectTransform added later).</summary>
        internal void MoveTo(Transform other)
        {
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
            other.m_Parent = m_Parent;
            other.m_Children = m_Children;
            if (m_Parent is not null)
            {
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = other;
            }
            foreach (Transform child in m_Children)
            {
                child.m_Parent = other;
            }
        }
        #endregion

        #region Fields
        internal Transform m_Parent = null;
        internal List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;
        #endregion
    }
}
