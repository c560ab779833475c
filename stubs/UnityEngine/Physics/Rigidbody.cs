// Stand-in for UnityEngine.Rigidbody / RigidbodyInterpolation / CollisionDetectionMode (Unity engine): a rigid
// body's settings and velocities, held as plain values; no physics simulation runs.
namespace UnityEngine
{
    /// <summary>
    /// Smoothing of a body's motion between physics steps.
    /// </summary>
    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
    }

    /// <summary>
    /// How collisions of a moving body are detected.
    /// </summary>
    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2,
        ContinuousSpeculative = 3,
    }

    /// <summary>
    /// A physics body component.
    /// </summary>
    public class Rigidbody : Component
    {
        #region Properties
        /// <summary>
        /// Whether gravity acts on the body (true by default).
        /// </summary>
        public bool useGravity { get; set; } = true;

        /// <summary>
        /// Whether the body is moved only by its transform.
        /// </summary>
        public bool isKinematic { get; set; }

        /// <summary>
        /// Motion smoothing.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }

        /// <summary>
        /// Collision detection mode.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        /// <summary>
        /// Linear velocity in world space.
        /// </summary>
        public Vector3 linearVelocity { get; set; }

        /// <summary>
        /// Angular velocity in radians per second.
        /// </summary>
        public Vector3 angularVelocity { get; set; }
        #endregion
    }
}
