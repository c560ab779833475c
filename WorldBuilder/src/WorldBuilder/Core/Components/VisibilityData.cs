/*
 * Keeps a saved visible flag in step with whether the game object is active, and restores it after
 * loading. A Boolean signal connector can switch visibility; its handler is removed before being
 * added, so it is subscribed once.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using WorldBuilder.Signals;

namespace WorldBuilder.Core.Components
{
    public class VisibilityData : DataComponentBase
    {
        [JsonProperty("IsVisible")]
        private bool m_IsVisible = true;

        [JsonIgnore]
        public bool IsVisible => m_IsVisible;

        [JsonProperty("IsVisibleSignalConnector")]
        private SignalConnector m_IsVisibleSignalConnector = new SignalConnector(
            SignalTypes.Boolean, SignalTypes.Unknown);

        [JsonIgnore]
        public SignalConnector IsVisibleSignalConnector => m_IsVisibleSignalConnector;

        /// <summary>
        /// Called during serializing.
        /// Unused.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
        }

        /// <summary>
        /// Updates both the saved flag and the object's active state, so they cannot drift apart.
        /// </summary>
        public void ChangeVisibility(bool isVisible)
        {
            m_IsVisible = isVisible;
            gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// This component refers to no assets.
        /// </summary>
        public override List<string> GetAssetReferences()
        {
            return null;
        }

        public override void AfterDeserialization()
        {
            // Visibility.
            gameObject.SetActive(m_IsVisible);

            // Signal Connectors.
            m_IsVisibleSignalConnector.Setup();
            m_IsVisibleSignalConnector.IncomingBoolActions -= ChangeVisibility;
            m_IsVisibleSignalConnector.IncomingBoolActions += ChangeVisibility;
        }

        /// <summary>
        /// Uses only the new signal value; the old value is ignored.
        /// </summary>
        private void ChangeVisibility(bool oldValue, bool newValue)
        {
            ChangeVisibility(newValue);
        }
    }
}
