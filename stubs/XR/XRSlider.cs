// Replacement for UnityEngine.XR.Content.Interaction.XRSlider (XR Interaction Toolkit sample): an interactable whose
// value (0..1) moves its handle along local z between a minimum and a maximum position.
namespace UnityEngine.XR.Content.Interaction
{
    /// <summary>
    /// A slider: its value sets the handle's position; a changed value raises onValueChange.
    /// </summary>
    public class XRSlider : XRValueInteractable
    {
        #region Methods
        /// <summary>
        /// Sets the handle's local z for value 0 and value 1.
        /// </summary>
        public void SetPositionRange(float minPosition, float maxPosition)
        {
            m_MinPosition = minPosition;
            m_MaxPosition = maxPosition;
            ApplyHandle();
        }

        /// <summary>
        /// Moves the handle to the position of the value.
        /// </summary>
        private protected override void Place(Transform handle, float value)
        {
            Vector3 position = handle.localPosition;
            position.z = m_MinPosition + (m_MaxPosition - m_MinPosition) * value;
            handle.localPosition = position;
        }
        #endregion

        #region Fields
        private float m_MinPosition = -0.5f;
        private float m_MaxPosition = 0.5f;
        #endregion
    }
}
