// Replacement for UnityEngine.XR.Content.Interaction.XRKnob (XR Interaction Toolkit sample): an interactable whose
// value (0..1) turns its handle about local y between a minimum and a maximum angle, optionally in steps.
using System;

namespace UnityEngine.XR.Content.Interaction
{
    /// <summary>
    /// A knob: its value sets the handle's angle; a changed value raises onValueChange.
    /// </summary>
    public class XRKnob : XRValueInteractable
    {
        #region Methods
        /// <summary>
        /// Sets the angles (degrees) for value 0 and value 1.
        /// </summary>
        public void SetRotationRange(float minAngle, float maxAngle)
        {
            m_MinAngle = minAngle;
            m_MaxAngle = maxAngle;
            ApplyHandle();
        }

        /// <summary>
        /// Sets the angle step (degrees); 0 turns smoothly.
        /// </summary>
        public void SetAngleIncrement(float angleIncrement)
        {
            m_AngleIncrement = angleIncrement;
            ApplyHandle();
        }

        /// <summary>
        /// Turns the handle to the angle of the value.
        /// </summary>
        private protected override void Place(Transform handle, float value)
        {
            float angle = m_MinAngle + (m_MaxAngle - m_MinAngle) * value;
            if (m_AngleIncrement > 0f)
            {
                float steps = MathF.Round((angle - m_MinAngle) / m_AngleIncrement);
                angle = m_MinAngle + steps * m_AngleIncrement;
                angle = m_MaxAngle >= m_MinAngle ? Math.Min(angle, m_MaxAngle) : Math.Max(angle, m_MaxAngle);
            }
            handle.localEulerAngles = new Vector3(0f, angle, 0f);
        }
        #endregion

        #region Fields
        private float m_MinAngle = -90f;
        private float m_MaxAngle = 90f;
        private float m_AngleIncrement = 0f;
        #endregion
    }
}
