// Stand-in for UnityEngine.XR.Interaction.Toolkit core types (XR Interaction Toolkit package): the update phases,
// the hover event arguments and the interaction layer mask.
using UnityEngine.XR.Interaction.Toolkit.Interactors;

namespace UnityEngine.XR.Interaction.Toolkit
{
    /// <summary>
    /// Update order of interaction processing.
    /// </summary>
    public static class XRInteractionUpdateOrder
    {
        /// <summary>
        /// The phases in which interactables are processed.
        /// </summary>
        public enum UpdatePhase
        {
            Fixed,
            Dynamic,
            Late,
            OnBeforeRender
        }
    }

    /// <summary>
    /// Arguments of a hover start.
    /// </summary>
    public class HoverEnterEventArgs
    {
        /// <summary>The interactor that started hovering.</summary>
        public IXRHoverInteractor interactorObject { get; set; }
    }

    /// <summary>
    /// Arguments of a hover end.
    /// </summary>
    public class HoverExitEventArgs
    {
        /// <summary>The interactor that stopped hovering.</summary>
        public IXRHoverInteractor interactorObject { get; set; }
    }

    /// <summary>
    /// A bit mask of interaction layers.
    /// </summary>
    public struct InteractionLayerMask
    {
        /// <summary>
        /// The mask bits.
        /// </summary>
        public int value { get; set; }

        /// <summary>
        /// Converts bits to a mask.
        /// </summary>
        public static implicit operator InteractionLayerMask(int bits) => new InteractionLayerMask { value = bits };
    }
}
