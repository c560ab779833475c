// Replacement for UnityEngine.XR.Content.Interaction.XRSlider (XR Interaction Toolkit sample): an interactable whose
// value (0..1) moves its handle along local z between a minimum and a maximum position.
using System;
using UnityEngine.Events;
using UnityEngine.XR.Interaction.Toolkit.Interactables;

namespace UnityEngine.XR.Content.Interaction
{
    /// <summary>
    /// A slider: its value sets the handle's position; a changed value raises onValueChange.
    /// </summary>
    public class XRSlider : XRBaseInteractable
    {
        /// <summary>
        /// An event carrying the new value.
        /// </summary>
        [Serializable]
        public class ValueChangeEvent : UnityEvent<float> { }

        #region Properties
        /// <summary>Raised with the new value when the value changes.</summary>
        public ValueChangeEvent onValueChange => m_OnValueChange;

        /// <summary>
        /// The slider value, clamped to 0..1; setting it moves the handle.
        /// </summary>
        public float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp01(value);
                bool changed = clamped != m_Value;
                m_Value = clamped;
                ApplyPosition();
                if (changed) m_OnValueChange.Invoke(m_Value);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the handle's local z for value 0 and value 1.
        /// </summary>
        public void SetPositionRange(float minPosition, float maxPosition)
        {
            m_MinPosition = minPosition;
            m_MaxPosition = maxPosition;
            ApplyPosition();
        }

        /// <summary>
        /// Sets the transform that is moved.
        /// </summary>
        public void SetHandle(Transform handle)
        {
            m_Handle = handle;
            ApplyPosition();
        }

        /// <summary>
        /// Replaces the colliders that make up the slider.
        /// </summary>
        public void SetColliders(Collider[] newColliders)
        {
            colliders.Clear();
            if (newColliders != null) colliders.AddRange(newColliders);
        }

        /// <summary>
        /// Re-applies the handle position when enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            ApplyPosition();
        }

        /// <summary>
        /// Moves the handle to the position of the current value.
        /// </summary>
        private void ApplyPosition()
        {
            if (m_Handle == null) return;
            Vector3 position = m_Handle.localPosition;
            position.z = m_MinPosition + (m_MaxPosition - m_MinPosition) * m_Value;
            m_Handle.localPosition = position;
        }
        #endregion

        #region Fields
        private readonly ValueChangeEvent m_OnValueChange = new ValueChangeEvent();
        private Transform m_Handle = null;
        private float m_Value = 0f;
        private float m_MinPosition = -0.5f;
        private float m_MaxPosition = 0.5f;
        #endregion
    }
}
