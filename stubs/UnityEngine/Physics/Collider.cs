// Stand-in for UnityEngine.Collider / BoxCollider / MeshCollider (Unity engine): collider shapes with their
// world-space bounds; no forces are simulated (trigger messages: TriggerMessages.cs).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base of the collider components.
    /// </summary>
    public abstract class Collider : Component
    {
        #region Properties
        /// <summary>
        /// Whether the collider only reports overlaps instead of colliding.
        /// </summary>
        public bool isTrigger { get; set; }

        /// <summary>
        /// World-space bounds: the shape's local box transformed by this object's transform.
        /// </summary>
        public Bounds bounds => WorldBounds.FromLocal(transform, LocalBounds());
        #endregion

        #region Methods
        static Collider()
        {
            Engine.OnFrame += TriggerMessages.Step;
        }

        /// <summary>
        /// The point of the bounds nearest to the given world position (the position itself when inside).
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position)
        {
            Bounds b = bounds;
            Vector3 e = b.size * 0.5f;
            return new Vector3(Math.Clamp(position.x, b.center.x - e.x, b.center.x + e.x),
                               Math.Clamp(position.y, b.center.y - e.y, b.center.y + e.y),
                               Math.Clamp(position.z, b.center.z - e.z, b.center.z + e.z));
        }

        /// <summary>
        /// The shape's box in the object's local space.
        /// </summary>
        internal abstract Bounds LocalBounds();
        #endregion
    }

    /// <summary>
    /// A box-shaped collider.
    /// </summary>
    public class BoxCollider : Collider
    {
        #region Properties
        /// <summary>
        /// Box size in local space ((1, 1, 1) by default).
        /// </summary>
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Box center in local space.
        /// </summary>
        public Vector3 center { get; set; }
        #endregion

        #region Methods
        internal override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }
        #endregion
    }

    /// <summary>
    /// A collider shaped by a mesh.
    /// </summary>
    public class MeshCollider : Collider
    {
        #region Properties
        /// <summary>
        /// The collision mesh.
        /// </summary>
        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// Whether the mesh is treated as its convex hull.
        /// </summary>
        public bool convex { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// As in Unity, a mesh collider added to an object with a MeshFilter takes the filter's mesh.
        /// </summary>
        private void Awake()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (sharedMesh == null && filter != null)
            {
                sharedMesh = filter.sharedMesh;
            }
        }

        internal override Bounds LocalBounds()
        {
            return sharedMesh == null ? new Bounds(Vector3.zero, Vector3.zero) : sharedMesh.bounds;
        }
        #endregion
    }
}
