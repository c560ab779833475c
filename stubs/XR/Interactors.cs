// Stand-in for UnityEngine.XR.Interaction.Toolkit.Interactors (XR Interaction Toolkit package): the interactor
// interfaces and the ray interactor, whose attach point is its own transform.
using UnityEngine.XR.Interaction.Toolkit.Interactables;

namespace UnityEngine.XR.Interaction.Toolkit.Interactors
{
    /// <summary>
    /// Something that interacts with interactables (a hand, a controller, a ray).
    /// </summary>
    public interface IXRInteractor
    {
        /// <summary>
        /// The transform at which the interactor holds or touches an interactable.
        /// </summary>
        Transform GetAttachTransform(IXRInteractable interactable);
    }

    /// <summary>
    /// An interactor that can hover over interactables.
    /// </summary>
    public interface IXRHoverInteractor : IXRInteractor
    {
    }

    /// <summary>
    /// An interactor acting at a distance along a ray.
    /// </summary>
    public class XRRayInteractor : MonoBehaviour, IXRHoverInteractor
    {
        /// <summary>
        /// The ray's attach point: this component's transform.
        /// </summary>
        public Transform GetAttachTransform(IXRInteractable interactable)
        {
            return transform;
        }
    }
}
