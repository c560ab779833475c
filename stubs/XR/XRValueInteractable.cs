// Stand-in for the part XRKnob and XRSlider (XR Interaction Toolkit sample) share: an interactable whose value
// (0..1) places a handle transform, raising onValueChange when the value changes.
using System;
using UnityEngine.Events;
using UnityEngine.XR.Interaction.Toolkit.Interactables;

namespace UnityEngine.XR.Content.Interaction
{
    /// <summary>
    /// An interactable whose value places its handle; a changed value raises onValueChange.
    /// </summary>
    public abstract class XRValueInteractable : XRBaseInteractable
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
        /// The value, clamped to 0..1; setting it places the handle.
        /// </summary>
        public float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp01(value);
                bool changed = clamped != m_Value;
                m_Value = clamped;
                ApplyHandle();
                if (changed) m_OnValueChange.Invoke(m_Value);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the transform that is placed.
        /// </summary>
        public void SetHandle(Transform handle)
        {
            m_Handle = handle;
            ApplyHandle();
        }

        /// <summary>
        /// Replaces the colliders that make up the interactable.
        /// </summary>
        public void SetColliders(Collider[] newColliders)
        {
            colliders.Clear();
            if (newColliders != null) colliders.AddRange(newColliders);
        }

        /// <summary>
        /// Re-applies the handle placement when enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            ApplyHandle();
        }

        /// <summary>
        /// Places the handle for the current value, when there is one.
        /// </summary>
        private protected void ApplyHandle()
        {
            if (m_Handle != null) Place(m_Handle, m_Value);
        }

        /// <summary>
        /// Places the handle for the value.
        /// </summary>
        private protected abstract void Place(Transform handle, float value);
        #endregion

        #region Fields
        private readonly ValueChangeEvent m_OnValueChange = new ValueChangeEvent();
        private Transform m_Handle = null;
        private float m_Value = 0f;
        #endregion
    }
}
