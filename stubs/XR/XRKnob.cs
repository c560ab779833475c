// Replacement for UnityEngine.XR.Content.Interaction.XRKnob (XR Interaction Toolkit sample): an interactable whose
// value (0..1) turns its handle about local y between a minimum and a maximum angle, optionally in steps.
using System;
using UnityEngine.Events;
using UnityEngine.XR.Interaction.Toolkit.Interactables;

namespace UnityEngine.XR.Content.Interaction
{
    /// <summary>
    /// A knob: its value sets the handle's angle; a changed value raises onValueChange.
    /// </summary>
    public class XRKnob : XRBaseInteractable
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
        /// The knob value, clamped to 0..1; setting it turns the handle.
        /// </summary>
        public float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp01(value);
                bool changed = clamped != m_Value;
                m_Value = clamped;
                ApplyRotation();
                if (changed) m_OnValueChange.Invoke(m_Value);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the angles (degrees) for value 0 and value 1.
        /// </summary>
        public void SetRotationRange(float minAngle, float maxAngle)
        {
            m_MinAngle = minAngle;
            m_MaxAngle = maxAngle;
            ApplyRotation();
        }

        /// <summary>
        /// Sets the angle step (degrees); 0 turns smoothly.
        /// </summary>
        public void SetAngleIncrement(float angleIncrement)
        {
            m_AngleIncrement = angleIncrement;
            ApplyRotation();
        }

        /// <summary>
        /// Sets the transform that is turned.
        /// </summary>
        public void SetHandle(Transform handle)
        {
            m_Handle = handle;
            ApplyRotation();
        }

        /// <summary>
        /// Replaces the colliders that make up the knob.
        /// </summary>
        public void SetColliders(Collider[] newColliders)
        {
            colliders.Clear();
            if (newColliders != null) colliders.AddRange(newColliders);
        }

        /// <summary>
        /// Re-applies the handle angle when enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            ApplyRotation();
        }

        /// <summary>
        /// Turns the handle to the angle of the current value.
        /// </summary>
        private void ApplyRotation()
        {
            if (m_Handle == null) return;
            float angle = m_MinAngle + (m_MaxAngle - m_MinAngle) * m_Value;
            if (m_AngleIncrement > 0f)
            {
                float steps = MathF.Round((angle - m_MinAngle) / m_AngleIncrement);
                angle = m_MinAngle + steps * m_AngleIncrement;
                angle = m_MaxAngle >= m_MinAngle ? Math.Min(angle, m_MaxAngle) : Math.Max(angle, m_MaxAngle);
            }
            m_Handle.localEulerAngles = new Vector3(0f, angle, 0f);
        }
        #endregion

        #region Fields
        private readonly ValueChangeEvent m_OnValueChange = new ValueChangeEvent();
        private Transform m_Handle = null;
        private float m_Value = 0f;
        private float m_MinAngle = -90f;
        private float m_MaxAngle = 90f;
        private float m_AngleIncrement = 0f;
        #endregion
    }
}
