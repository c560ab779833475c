using UnityEngine;
using System;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Represents the button functionality.
    /// </summary>
    public class ButtonPhysics : MonoBehaviour
    {
        public enum PushMode
        {
            Click,
            Toggle,
            Hold
        }

        private const float INDEX_FINGER_TRIGGER_RADIUS = 0.005f; //In meters

        private const float CLICKED_COLOR_TIME = 0.5f;

        float m_InteractionZone = 1f;

        float m_DeadZone = .1f;

        bool m_ValidEntering = true;

        Vector3 m_EnterPoint = Vector3.zero;

        float m_EnterTime = 0f;

        float m_HighlightWaitTime = 0f;

        Transform m_TouchBaseTransform = null;

        float m_TouchBaseDefault = 0f;

        Transform m_BottomTransform = null;

        float m_DistanceBottomToTouchBaseDefault;

        bool m_IsClicked = false;

        Action m_Clicked = null;

        bool m_IsHoverHighlightActive = false;

        bool m_IsToggled = false;

        Action<bool> m_Toggled = null;

        bool m_IsHeld = false;

        Action<bool> m_Held = null;

        Action<ButtonData.IndicatingColor> m_ChangeIndicatingColor = null;

        Coroutine m_SetColorCoroutine = null;

        Coroutine m_SetTouchBasePositionCoroutine = null;

        bool m_IsActive = true;

        private PushMode m_PushMode = PushMode.Click;

        bool m_SimulateHolding = false;

        // Update is called once per frame
        void Update()
        {
            // While a simulated hold is active, the held callback and the toggled colour are
            // re-sent every frame, not just once on press.
            if (m_SimulateHolding && m_IsHeld)
            {

                InvokeHeld();
            }
        }

        /// <summary>
        /// A fingertip enters the trigger: the push counts only if the button is active at that moment.
        /// </summary>
        /// <param name="other"></param>
        private void OnTriggerEnter(Collider other)
        {
            m_ValidEntering = CheckIfInteractionIsValid(other);
            m_EnterTime = Time.time;
        }

        /// <summary>
        /// While the fingertip stays in the interaction zone the touch base follows it; reaching the dead zone
        /// above the bottom pushes the button once.
        /// </summary>
        /// <param name="other"></param>
        private void OnTriggerStay(Collider other)
        {
            float distance = CalculateDistance(other.transform);
            if (!m_ValidEntering || distance > m_InteractionZone * m_DistanceBottomToTouchBaseDefault)
                return;

            ChangeTouchBasePosition(distance);
            if (Time.time - m_EnterTime >= m_HighlightWaitTime)
                ActivateHoverHighlighting();

            if (distance <= m_DeadZone * m_DistanceBottomToTouchBaseDefault && !m_IsClicked && !m_IsHeld)
            {
                HandleClickMechanism();
                if (m_PushMode == PushMode.Click)
                    InvokeClick();
                else if (m_PushMode == PushMode.Toggle)
                    InvokeToggle();
                else
                    InvokeHeld();
            }
        }

        /// <summary>
        /// The fingertip leaves: a held button is released, the touch base and the highlight return.
        /// </summary>
        /// <param name="other"></param>
        private void OnTriggerExit(Collider other)
        {
            if (!m_ValidEntering)
                return;

            m_IsClicked = false;
            if (m_IsHeld)
            {
                m_IsHeld = false;
                InvokeHeld();
            }
            SetTouchBasePositionToDefault();
            ActivateNormalHighlighting();
        }

        /// <summary>
        /// Registers a click callback.
        /// </summary>
        /// <param name="callback"></param>
        internal void RegisterClickedCallback(Action callback)
        {
            m_Clicked += callback;
        }

        /// <summary>
        /// Deregisters a click callback.
        /// </summary>
        /// <param name="callback"></param>
        internal void DeregisterClickedCallback(Action callback)
        {
            m_Clicked -= callback;
        }

        /// <summary>
        /// Registers a toggle callback.
        /// </summary>
        /// <param name="callback"></param>
        internal void RegisterToggledCallback(Action<bool> callback)
        {
            m_Toggled += callback;
        }

        /// <summary>
        /// Deregisters a toggle callback.
        /// </summary>
        /// <param name="callback"></param>
        internal void DeregisterToggledCallback(Action<bool> callback)
        {
            m_Toggled -= callback;
        }

        internal void RegisterHeldCallback(Action<bool> callback)
        {
            m_Held += callback;
        }

        internal void DeregisterHeldCallback(Action<bool> callback)
        {
            m_Held -= callback;
        }

        internal void SetTouchBaseTransform(Transform touchBase)
        {
            m_TouchBaseTransform = touchBase;

            SetTouchBasePositionToDefault();
        }

        internal void SetBottomTransform(Transform bottom)
        {
            m_BottomTransform = bottom;

        }

        /// <summary>
        /// Used to trigger the distance calculation.
        /// </summary>
        internal void Setup()
        {
            // Both transforms must be set before this is called, otherwise this throws. The
            // distance is taken in world space, so it must be recomputed if the button is rescaled
            // or moved.
            m_DistanceBottomToTouchBaseDefault = (m_BottomTransform.position - m_TouchBaseTransform.position).magnitude;
        }

        /// <summary>
        /// Sets the Callback function to change indicating color.
        /// </summary>
        /// <param name="changeIndicatingColor"></param>
        internal void SetChangeIndicatingColor(Action<ButtonData.IndicatingColor> changeIndicatingColor)
        {
            m_ChangeIndicatingColor = changeIndicatingColor;
        }

        /// <summary>
        /// Sets the Button Indicator active.
        /// </summary>
        /// <param name="isActive"></param>
        internal void SetIsActive(bool isActive)
        {
            m_IsActive = isActive;
        }

        /// <summary>
        /// Changes the push mode of the button.
        /// </summary>
        /// <param name="pushMode"></param>
        internal void ChangePushMode(PushMode pushMode)
        {
            m_PushMode = pushMode;
        }

        /// <summary>
        /// Used for the test push in the inspector.
        /// </summary>
        /// <param name="mouseDown"></param>
        internal void InvokeTestPush(bool mouseDown)
        {
            switch (m_PushMode)
            {
                case PushMode.Click:
                    if (mouseDown)
                    {
                        InvokeClick();

                        // In test pushes, a pressed button is shown by setting local z to 1,
                        // regardless of the computed press depth.
                        m_TouchBaseTransform.localPosition = new Vector3(m_TouchBaseTransform.localPosition.x, m_TouchBaseTransform.localPosition.y,
                            1f);

                        // Any pending reset is stopped first, so rapid test clicks restart the
                        // delay instead of snapping back early.
                        if (m_SetTouchBasePositionCoroutine != null)
                        {
                            StopCoroutine(m_SetTouchBasePositionCoroutine);
                        }

                        // Waits a bit before resetting the Touchbase to its default position
                        m_SetTouchBasePositionCoroutine = StartCoroutine(SetTouchBaseToDefaultAfterSeconds(CLICKED_COLOR_TIME));
                    }
                    break;
                case PushMode.Toggle:
                    if (mouseDown)
                    {
                        m_IsToggled = !m_IsToggled;
                        // The state is flipped before the callback runs, so listeners receive the
                        // new toggle value.
                        InvokeToggle();

                        if (m_IsToggled)
                        {
                            m_TouchBaseTransform.localPosition = new Vector3(m_TouchBaseTransform.localPosition.x, m_TouchBaseTransform.localPosition.y,
                            1f);
                        } else
                        SetTouchBasePositionToDefault();
                    }
                    
                    break;
                case PushMode.Hold:
                    // m_IsHeld must be set before SimulateHolding, because the release path
                    // invokes the held callback with this value (false).
                    m_IsHeld = mouseDown;
                    SimulateHolding(mouseDown);
                    if (mouseDown)
                    {
                        m_TouchBaseTransform.localPosition = new Vector3(m_TouchBaseTransform.localPosition.x, m_TouchBaseTransform.localPosition.y,
                            1f);
                    } else {
                        SetTouchBasePositionToDefault();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Used to Simulate holding while triggering a button.
        /// </summary>
        /// <param name="value"></param>
        internal void SimulateHolding(bool value)
        {
            m_SimulateHolding = value;

            if (!value)
            {
                // On release, the callback is sent once with the current held state, and the
                // colour returns to normal unless the clicked-colour delay is still running.
                InvokeHeld();
                ActivateNormalHighlighting();
            }
        }

        /// <summary>
        /// Checks if the interaction with the button is valid.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private bool CheckIfInteractionIsValid(Collider other)
        {
            // Only the active flag decides this; the collider is not inspected.
            return m_IsActive;
        }

        /// <summary>
        /// Changes the distance from the top to the bottom of the button.
        /// </summary>
        /// <param name="distance"></param>
        private void ChangeTouchBasePosition(float distance)
        {
            if (m_TouchBaseTransform != null)
            {
                var newPosition = m_TouchBaseTransform.localPosition;
                // A zero world z-scale is swapped for a tiny value so the division below cannot
                // produce infinity or NaN.
                float zScale = m_TouchBaseTransform.lossyScale.z == 0 ? 0.00000001f : m_TouchBaseTransform.lossyScale.z;

                // A finger at the default distance gives 0; each world unit closer pushes the
                // touch base further along local +z. For example, with a default distance of 0.05,
                // a distance of 0.02 and a z-scale of 0.5, the result is -(0.02-0.05)/0.5 = 0.06.
                float newZPosition = -(distance - m_DistanceBottomToTouchBaseDefault) / zScale;

                // The touch base is never placed behind its default z, so pulling the finger back
                // beyond the rest point leaves it resting there.
                if (newZPosition < m_TouchBaseDefault)
                    newPosition.z = m_TouchBaseDefault;
                else
                    newPosition.z = newZPosition;

                m_TouchBaseTransform.localPosition = newPosition;
            }
        }

        /// <summary>
        /// Returns the distance from the bottom transform to the hand index finger.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private float CalculateDistance(Transform other)
        {
            Plane bottomPlane = new Plane(-m_BottomTransform.forward, m_BottomTransform.position);
            // The fingertip radius is subtracted so that contact counts from the finger surface
            // rather than its centre. The result is clamped at 0 when the finger is past the
            // bottom plane.
            float distance = bottomPlane.GetDistanceToPoint(other.position) - INDEX_FINGER_TRIGGER_RADIUS;

            if (distance < 0)
                distance = 0;

            return distance;
        }

        /// <summary>
        /// Handle the click of the button, depending if toggled or not.
        /// </summary>
        private void HandleClickMechanism()
        {
            if (m_PushMode == PushMode.Click)
            {
                m_IsClicked = true;
                // Distance 0 drives the touch base to its fully pressed depth.
                ChangeTouchBasePosition(0);
            }
            else if (m_PushMode == PushMode.Toggle)
            {
                m_IsClicked = true;
                m_IsToggled = !m_IsToggled;
                ChangeTouchBasePosition(0);
            }
            else if (m_PushMode == PushMode.Hold)
            {
                // Hold mode only records the state here; the callbacks come from InvokeHeld.
                m_IsHeld = true;
            }
        }

        /// <summary>
        /// Invokes the click callback and updates the indicating color to the clicked one.
        /// </summary>
        private void InvokeClick()
        {
            m_Clicked?.Invoke();
            m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Clicked);

            // A running colour reset is restarted, so repeated clicks keep the clicked colour for
            // the full delay after the last click.
            if (m_SetColorCoroutine != null)
                StopCoroutine(m_SetColorCoroutine);

            // Waits a bit before observing if the button has been changed to the
            // normal color. Otherwise the hover color would be overwritten directly.
            //since the clicked color disappears after a bit, but the hovering doesnt.
            m_SetColorCoroutine = StartCoroutine(SetNormalHighlightingAfterSeconds(CLICKED_COLOR_TIME));
        }

        /// <summary>
        /// Invokes the toggle callback and updates the indicating color depending if toggled or not.
        /// </summary>
        private void InvokeToggle()
        {
            m_Toggled?.Invoke(m_IsToggled);

            if (m_IsToggled)
                m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Toggled);
            else
                m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Normal);
        }

        /// <summary>
        /// Invokes the hold callback and updates the indicating color depending if held or not.
        /// </summary>
        private void InvokeHeld()
        {
            m_Held?.Invoke(m_IsHeld);

            if (m_IsHeld)
                m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Toggled);
            else
                m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Normal);
        }

        /// <summary>
        /// Updates the indicating color to the hover color.
        /// </summary>
        private void ActivateHoverHighlighting()
        {
            // Guards against re-sending the hover colour every frame while the finger hovers.
            if (m_IsHoverHighlightActive)
                return;

            m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Pushed);

            m_IsHoverHighlightActive = true;
        }

        /// <summary>
        /// Updates the indicating color back to the normal color.
        /// </summary>
        private void ActivateNormalHighlighting()
        {
            // While the clicked-colour delay runs, reverting is suppressed; the coroutine calls
            // back here once it clears the handle.
            if (m_SetColorCoroutine != null)
                return;

            if (m_PushMode == PushMode.Toggle)
            {
                // A toggled-on button keeps its toggled colour instead of reverting to normal.
                if (!m_IsToggled)
                    m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Normal);

            }
            else
                m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Normal);

            m_IsHoverHighlightActive = false;
        }

        /// <summary>
        /// Resets the touchbase back to the default position, which is the start face of the collider.
        /// </summary>
        private void SetTouchBasePositionToDefault()
        {
            if(m_TouchBaseTransform != null)
            {
                var newPosition = m_TouchBaseTransform.localPosition;
                newPosition.z = m_TouchBaseDefault;
                m_TouchBaseTransform.localPosition = newPosition;
            }
        }

        /// <summary>
        /// Used to Invoke the highlightingFunctions with a small delay so that the normal highlight is not overwritten.
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private System.Collections.IEnumerator SetNormalHighlightingAfterSeconds(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            // The handle is cleared before the call, otherwise ActivateNormalHighlighting would
            // see it and return early.
            m_SetColorCoroutine = null;
            
            ActivateNormalHighlighting();
        }

        /// <summary>
        /// Resets the touchbase to its default position after a small delay.
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private System.Collections.IEnumerator SetTouchBaseToDefaultAfterSeconds(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            SetTouchBasePositionToDefault();
        }
    }
}
