// Stand-in for UnityEngine.XR.Interaction.Toolkit.Interactables (XR Interaction Toolkit package): the interactable
// base component (hover events, per-frame processing of enabled interactables) and the grab interactable.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.XR.Interaction.Toolkit.Interactors;

namespace UnityEngine.XR.Interaction.Toolkit.Interactables
{
    /// <summary>
    /// An object interactors can interact with.
    /// </summary>
    public interface IXRInteractable
    {
    }

    /// <summary>
    /// Base of interactable components: hover events from interactors and processing each frame while enabled.
    /// </summary>
    public class XRBaseInteractable : MonoBehaviour, IXRInteractable
    {
        #region Properties
        /// <summary>The interaction layers this interactable is on.</summary>
        public InteractionLayerMask interactionLayers { get; set; } = 1;

        /// <summary>The colliders that make up this interactable.</summary>
        public List<Collider> colliders => m_Colliders;

        /// <summary>Raised when an interactor starts hovering.</summary>
        public UnityEvent<HoverEnterEventArgs> hoverEntered => m_HoverEntered;

        /// <summary>Raised when an interactor stops hovering.</summary>
        public UnityEvent<HoverExitEventArgs> hoverExited => m_HoverExited;
        #endregion

        #region Methods
        /// <summary>
        /// Whether the interactor may hover: true while this component is enabled and active.
        /// </summary>
        public virtual bool IsHoverableBy(IXRHoverInteractor interactor)
        {
            return enabled && gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Per-phase processing; called with Dynamic once a frame while enabled and active.
        /// </summary>
        public virtual void ProcessInteractable(XRInteractionUpdateOrder.UpdatePhase updatePhase)
        {
        }

        /// <summary>
        /// An interactor starts hovering: raises hoverEntered when hoverable and not already hovering.
        /// </summary>
        public void HoverEnter(IXRHoverInteractor interactor)
        {
            if (m_Hovering.Contains(interactor) || !IsHoverableBy(interactor)) return;
            m_Hovering.Add(interactor);
            m_HoverEntered.Invoke(new HoverEnterEventArgs { interactorObject = interactor });
        }

        /// <summary>
        /// An interactor stops hovering: raises hoverExited when it was hovering.
        /// </summary>
        public void HoverExit(IXRHoverInteractor interactor)
        {
            if (!m_Hovering.Remove(interactor)) return;
            m_HoverExited.Invoke(new HoverExitEventArgs { interactorObject = interactor });
        }

        /// <summary>
        /// Registers for per-frame processing.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (s_Registered.Count == 0) Engine.OnFrame += ProcessAll;
            if (!s_Registered.Contains(this)) s_Registered.Add(this);
        }

        /// <summary>
        /// Ends all hovers and unregisters from per-frame processing.
        /// </summary>
        protected virtual void OnDisable()
        {
            foreach (var interactor in m_Hovering.ToArray()) HoverExit(interactor);
            s_Registered.Remove(this);
            if (s_Registered.Count == 0) Engine.OnFrame -= ProcessAll;
        }

        /// <summary>
        /// Processes every registered, enabled and active interactable in the Dynamic phase.
        /// </summary>
        private static void ProcessAll()
        {
            foreach (var interactable in s_Registered.ToArray())
            {
                if (interactable == null) continue;
                if (interactable.enabled && interactable.gameObject.activeInHierarchy)
                    interactable.ProcessInteractable(XRInteractionUpdateOrder.UpdatePhase.Dynamic);
            }
        }
        #endregion

        #region Fields
        private static readonly List<XRBaseInteractable> s_Registered = new List<XRBaseInteractable>();
        private readonly List<IXRHoverInteractor> m_Hovering = new List<IXRHoverInteractor>();
        private readonly List<Collider> m_Colliders = new List<Collider>();
        private readonly UnityEvent<HoverEnterEventArgs> m_HoverEntered = new UnityEvent<HoverEnterEventArgs>();
        private readonly UnityEvent<HoverExitEventArgs> m_HoverExited = new UnityEvent<HoverExitEventArgs>();
        #endregion
    }

    /// <summary>
    /// An interactable that can be picked up.
    /// </summary>
    public class XRGrabInteractable : XRBaseInteractable
    {
    }
}
