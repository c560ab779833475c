/*
 * Drives a pressable XR button: hover events add and remove interactors in a dictionary, and each
 * dynamic interaction update takes the deepest qualifying attach point among them as the button's
 * depth. That depth is clamped, turned into a 0 to 1 value and tested against the press distance
 * to decide a latched press, whose start and end fire the press and release events. In toggle mode
 * only a full push flips the toggled state, which holds the button down until the next full push.
 * When the last interactor leaves, the button returns to rest or to its toggled depth.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Interactors;

namespace UnityEngine.XR.Content.Interaction
{
    /// <summary>
    /// A push button that moves and plays sounds when pressed
    /// </summary>
    public class XRPushButton : XRBaseInteractable
    {
        [SerializeField, Tooltip("The object that is visually pressed down")]
        private Transform m_Button = null;
        /// <summary>
        /// The object that is visually pressed down
        /// </summary>
        public Transform button { get => m_Button; set => m_Button = value; }

        [SerializeField, Tooltip("The distance the button can be pressed")]
        private float m_PressDistance = 0.1f;
        /// <summary>
        /// The distance the button can be pressed
        /// </summary>
        public float pressDistance { get => m_PressDistance; set => m_PressDistance = value; }

        /// <summary>
        /// Added to the press distance as the deepest allowed travel; the first stretch of travel
        /// of this length is not counted in the value.
        /// </summary>
        [SerializeField, Tooltip("Extra distance for clicking the button down")]
        private float m_PressBuffer = 0.01f;
        /// <summary>
        /// Local height of the pressing surface; depth is measured from it, and attach points
        /// entering below it are on the wrong side.
        /// </summary>
        [SerializeField, Tooltip("Offset from the button base to start testing for push")]
        private float m_ButtonOffset = 0f;
        /// <summary>
        /// Compared with the absolute local x and z of an attach point, so an interactor counts
        /// only while within this distance of the base on both axes.
        /// </summary>
        [SerializeField, Tooltip("How big of a surface area is available for pressing the button")]
        private float m_ButtonSize = 0.1f;

        /// <summary>
        /// Events to trigger when the button is pressed
        /// </summary>
        [SerializeField, Tooltip("Events to trigger when the button is pressed")]
        private UnityEvent m_OnPress;
        /// <summary>
        /// Events to trigger when the button is released
        /// </summary>
        [SerializeField, Tooltip("Events to trigger when the button is released")]
        private UnityEvent m_OnRelease;

        /// <summary>
        /// Events to trigger when the button pressed value is updated. Only called when the button is pressed
        /// </summary>
        [SerializeField, Tooltip("Events to trigger when the button pressed value is updated. Only called when the button is pressed")]
        private ValueChangeEvent m_OnValueChange;

        [SerializeField, Tooltip("Treat this button like an on/off toggle")]
        private bool m_ToggleButton = false;

        /// <summary>
        /// Whether the latch condition held on the previous update, so events fire only when it
        /// changes.
        /// </summary>
        private bool m_Pressed = false;
        private bool m_Toggled = false;

        /// <summary>
        /// Press depth beyond the buffer divided by the press distance; 1 means fully pressed.
        /// </summary>
        private float m_Value = 0f;
        public float value { get => m_Value; }

        /// <summary>
        /// Events to trigger when the button is pressed
        /// </summary>
        public UnityEvent onPress { get => m_OnPress; }
        /// <summary>
        /// Events to trigger when the button is released
        /// </summary>
        public UnityEvent onRelease { get => m_OnRelease; }

        /// <summary>
        /// Events to trigger when the button pressed value is updated. Only called when the button is pressed
        /// </summary>
        public ValueChangeEvent onValueChange { get => m_OnValueChange; }

        /// <summary>
        /// Gets or sets the toggle value. Toggling the value will trigger the onPress and onRelease events
        /// </summary>
        public bool toggleValue
        {
            get => m_ToggleButton && m_Toggled;
            set
            {
                // Ignored unless toggle mode is on; otherwise it sets the state and the matching
                // button depth.
                if (!m_ToggleButton) return;
                m_Toggled = value;
                if (m_Toggled)
                    SetButtonHeight(-m_PressDistance);
                else
                    SetButtonHeight(0f);
            }
        }

        /// <summary>
        /// World position of the button captured in Start; attach points are measured relative to
        /// it.
        /// </summary>
        private Vector3 m_BaseButtonPosition = Vector3.zero;

        /// <summary>
        /// Per-interactor state that persists across updates while that interactor hovers.
        /// </summary>
        private class PressInfo
        {
            internal IXRHoverInteractor m_Interactor;
            internal bool m_InPressRegion = false;
            /// <summary>
            /// Set on entering the press region when the attach point is below the offset; such an
            /// interactor cannot push until it leaves the region and re-enters from above.
            /// </summary>
            internal bool m_WrongSide = false;
        }
        private Dictionary<IXRHoverInteractor, PressInfo> m_HoveringInteractors = new Dictionary<IXRHoverInteractor, PressInfo>();

        public override bool IsHoverableBy(IXRHoverInteractor interactor)
        {
            // Ray interactors can never hover, so they never reach m_HoveringInteractors or push
            // the button.
            if (interactor is XRRayInteractor) return false;
            return base.IsHoverableBy(interactor);
        }

        private void Start()
        {
            if (m_Button != null)
                m_BaseButtonPosition = m_Button.position;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Toggled)
                SetButtonHeight(-m_PressDistance);
            else
                SetButtonHeight(0f);
            hoverEntered.AddListener(StartHover);
            hoverExited.AddListener(EndHover);
        }

        protected override void OnDisable()
        {
            hoverEntered.RemoveListener(StartHover);
            hoverExited.RemoveListener(EndHover);
            base.OnDisable();
        }

        void StartHover(HoverEnterEventArgs args)
        {
            // Dictionary.Add throws if the interactor is already present, so each hover enter must
            // be matched by an exit.
            m_HoveringInteractors.Add(args.interactorObject, new PressInfo { m_Interactor = args.interactorObject });
        }

        void EndHover(HoverExitEventArgs args)
        {
            m_HoveringInteractors.Remove(args.interactorObject);
            // The button is reset only once nothing hovers; until then UpdatePress keeps setting
            // its depth.
            if (m_HoveringInteractors.Count == 0)
            {
                if (m_ToggleButton && m_Toggled)
                    SetButtonHeight(-m_PressDistance);
                else
                    SetButtonHeight(0f);
            }
        }

        public override void ProcessInteractable(XRInteractionUpdateOrder.UpdatePhase updatePhase)
        {
            base.ProcessInteractable(updatePhase);
            // Pressing is evaluated in the dynamic phase, and only while something hovers.
            if (updatePhase == XRInteractionUpdateOrder.UpdatePhase.Dynamic)
            {
                if (m_HoveringInteractors.Count > 0)
                {
                    UpdatePress();
                }
            }
        }

        private void UpdatePress()
        {
            // Starts at rest or, when toggled, fully down; interactors can only push lower, since
            // Min keeps the deepest height.
            float minHeight = 0f;
            // when using toggle behaviour, always be in pressed down state if button is toggled
            if (m_ToggleButton && m_Toggled)
                minHeight = -m_PressDistance;

            foreach (var pressInfo in m_HoveringInteractors.Values)
            {
                var attachTransform = pressInfo.m_Interactor.GetAttachTransform(this);

                // InverseTransformVector applies this object's rotation and scale but not its
                // position, giving the offset along local axes.
                Vector3 localPos = transform.InverseTransformVector(attachTransform.position - m_BaseButtonPosition);

                var inPressRegion = Mathf.Abs(localPos.x) < m_ButtonSize && Mathf.Abs(localPos.z) < m_ButtonSize;
                if (inPressRegion)
                {
                    if (!pressInfo.m_InPressRegion)
                    {
                        pressInfo.m_WrongSide = localPos.y < m_ButtonOffset;
                    }

                    if (!pressInfo.m_WrongSide)
                        minHeight = Mathf.Min(minHeight, localPos.y - m_ButtonOffset);
                }
                pressInfo.m_InPressRegion = inPressRegion;
            }

            // Don't go further than the button is able to go
            minHeight = Mathf.Max(minHeight, -(m_PressDistance + m_PressBuffer));

            // prevent button click if using toggle behaviour and not fully pushed in
            var latch = m_ToggleButton ? minHeight <= -(m_PressDistance + m_PressBuffer) : minHeight < -m_PressDistance;

            // With defaults, minHeight -0.06 gives 0.05 and a value of 0.5; -0.11 gives 0.1 and a
            // value of 1.
            var value = Mathf.Max(0, -minHeight - m_PressBuffer);
            m_Value = value / m_PressDistance;

            if (m_ToggleButton)
            {
                if (latch)
                {
                    // Flips only on the update where the latch begins, so holding the button down
                    // toggles once.
                    if (!m_Pressed)
                    {
                        m_Toggled = !m_Toggled;
                        if (m_Toggled)
                            m_OnPress.Invoke();
                        else
                            m_OnRelease.Invoke();
                    }
                }
            }
            else
            {
                if (latch)
                {
                    if (!m_Pressed)
                        m_OnPress.Invoke();
                }
                else
                {
                    if (m_Pressed)
                        m_OnRelease.Invoke();
                }
            }

            // Stored after the checks above so they compare against the previous update.
            m_Pressed = latch;

            if (m_Pressed)
                m_OnValueChange.Invoke(m_Value);

            SetButtonHeight(minHeight);
        }

        private void SetButtonHeight(float height)
        {
            if (m_Button == null) return;
            var pos = m_Button.localPosition;
            pos.y = height;
            m_Button.localPosition = pos;
        }

        void OnDrawGizmosSelected()
        {
            Vector3 center = Vector3.zero;
            if (m_Button != null)
            {
                center = m_Button.localPosition;
            }
            // The drawn box spans the press travel below the offset, centred half the press
            // distance down from the button's current height.
            center.y += m_ButtonOffset - m_PressDistance * 0.5f;
            Gizmos.color = Color.green;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(center, new Vector3(m_ButtonSize, m_PressDistance, m_ButtonSize));
        }

        private void OnValidate()
        {
            // Puts the button back at rest whenever inspector values change.
            SetButtonHeight(0f);
        }

        [System.Serializable]
        public class ValueChangeEvent : UnityEvent<float> { }
    }
}
