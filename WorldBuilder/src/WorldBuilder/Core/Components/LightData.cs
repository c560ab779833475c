/*
 * Keeps the serialized settings of a light and mirrors each change onto a Unity Light, which it
 * finds on this object or its children or creates as a child. Awake and AfterDeserialization both
 * bind that Light and push the stored values into it. Only AfterDeserialization also applies the
 * type and spot angles and wires the two signal connectors. From then on, incoming range and
 * intensity signals reach the same public Change methods the editor calls, so the stored state and
 * the live Light stay in step. Every Change method writes to m_Light, so Awake or
 * AfterDeserialization must have run first.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using WorldBuilder.Core.Gizmos;
using WorldBuilder.Signals;
using WorldBuilder.Plugins;
using UnityEngine;

namespace WorldBuilder.Core.Components
{
    public class LightData : DataComponentBase
    {
        [JsonProperty("Color")]
        private Color m_Color = Color.white;
        [JsonProperty("Range")]
        private float m_Range = 10f;
        [JsonProperty("Type")]
        private LightType m_Type = LightType.Point;
        [JsonProperty("InnerSpotAngle")]
        private float m_InnerSpotAngle = 21.80208f;
        [JsonProperty("OuterSpotAngle")]
        private float m_OuterSpotAngle = 30f;
        [JsonProperty("RangeSignalConnector")]
        private SignalConnector m_RangeSignalConnector = new(SignalTypes.Int | SignalTypes.Float, SignalTypes.Unknown);
        [JsonProperty("Intensity")]
        private float m_Intensity = 1f;
        [JsonProperty("IntensitySignalConnector")]
        private SignalConnector m_IntensitySignalConnector = new(SignalTypes.Boolean | SignalTypes.Int | SignalTypes.Float, SignalTypes.Unknown);
        [JsonProperty("IsShadowEnabled")]
        private bool m_IsShadowEnabled = true;
        [JsonIgnore]
        public Color Color => m_Color;
        [JsonIgnore]
        public float Range => m_Range;
        [JsonIgnore]
        public LightType Type => m_Type;
        [JsonIgnore]
        public float InnerSpotAngle => m_InnerSpotAngle;
        [JsonIgnore]
        public float OuterSpotAngle => m_OuterSpotAngle;
        [JsonIgnore]
        public SignalConnector RangeSignalConnector => m_RangeSignalConnector;
        [JsonIgnore]
        public float Intensity => m_Intensity;
        [JsonIgnore]
        public SignalConnector IntensitySignalConnector => m_IntensitySignalConnector;
        [JsonIgnore]
        public bool IsShadowEnabled => m_IsShadowEnabled;

        /// <summary>
        /// The live Light that every Change method writes to; it is null until Awake or
        /// AfterDeserialization binds it.
        /// </summary>
        [JsonIgnore]
        private Light m_Light = null;


        // Unity Methods
        private void Awake()
        {
            m_Light = AddOrGetLightObject();
            m_Light.color = m_Color;
            m_Light.range = m_Range;
            m_Light.intensity = m_Intensity;
            // Shadows are only on or off: true maps to soft shadows and false to none.
            m_Light.shadows = m_IsShadowEnabled ? LightShadows.Soft : LightShadows.None;
            GizmoSpawner.Instance?.SpawnGizmo(this);
        }

        // Public Methods
        public void ChangeColor(Color color)
        {
            m_Color = color;
            m_Light.color = color;
        }

        public void ChangeRange(float range)
        {
            m_Range = range;
            m_Light.range = range;
        }

        public void ChangeIntensity(float intensity)
        {
            m_Intensity = intensity;
            m_Light.intensity = intensity;
        }

        public void ChangeIsShadowEnabled(bool isShadowEnabled)
        {
            m_IsShadowEnabled = isShadowEnabled;
            m_Light.shadows = isShadowEnabled ? LightShadows.Soft : LightShadows.None;
        }

        public void ChangeLightType(LightType type)
        {
            m_Type = type;
            m_Light.type = type;
        }

        public void ChangeInnerSpotAngle(float value)
        {
            m_InnerSpotAngle = value;
            m_Light.innerSpotAngle = value;
        }

        /// <summary>
        /// Unity's spotAngle is the outer cone angle, so the outer value is written there.
        /// </summary>
        public void ChangeOuterSpotAngle(float value)
        {
            m_OuterSpotAngle = value;
            m_Light.spotAngle = value;
        }

        public override List<string> GetAssetReferences()
        {
            return null;
        }

        public override void AfterDeserialization()
        {
            // Rebinding and pushing every stored value here makes the deserialized fields,
            // including type and spot angles, take effect on the Light.
            m_Light = AddOrGetLightObject();
            m_Light.color = m_Color;
            m_Light.range = m_Range;
            m_Light.intensity = m_Intensity;
            m_Light.shadows = m_IsShadowEnabled ? LightShadows.Soft : LightShadows.None;
            m_Light.type = m_Type;
            m_Light.spotAngle = m_OuterSpotAngle;
            m_Light.innerSpotAngle = m_InnerSpotAngle;

            m_RangeSignalConnector.Setup();
            // Removing before adding keeps exactly one subscription per handler, so running this
            // method again does not make each signal call the handler twice.
            m_RangeSignalConnector.IncomingFloatActions -= ChangeRange;
            m_RangeSignalConnector.IncomingFloatActions += ChangeRange;
            m_RangeSignalConnector.IncomingIntActions -= ChangeRange;
            m_RangeSignalConnector.IncomingIntActions += ChangeRange;

            m_IntensitySignalConnector.Setup();
            m_IntensitySignalConnector.IncomingFloatActions -= ChangeIntensity;
            m_IntensitySignalConnector.IncomingFloatActions += ChangeIntensity;
            m_IntensitySignalConnector.IncomingIntActions -= ChangeIntensity;
            m_IntensitySignalConnector.IncomingIntActions += ChangeIntensity;
            m_IntensitySignalConnector.IncomingBoolActions -= ChangeIntensity;
            m_IntensitySignalConnector.IncomingBoolActions += ChangeIntensity;
        }

        // SignalAction methods
        private void ChangeRange(float oldValue, float newValue) => ChangeRange(newValue);
        /// <summary>
        /// The signal handlers drop the old value and forward only the new one; for example, an int
        /// signal of 5 sets the range to 5f.
        /// </summary>
        private void ChangeRange(int oldValue, int newValue) => ChangeRange((float)newValue);

        private void ChangeIntensity(float oldValue, float newValue) => ChangeIntensity(newValue);
        private void ChangeIntensity(int oldValue, int newValue) => ChangeIntensity((float)newValue);
        /// <summary>
        /// A boolean signal acts as an on/off switch: true gives intensity 1 and false gives 0,
        /// whatever the previous level was.
        /// </summary>
        private void ChangeIntensity(bool oldValue, bool newValue)
        {
            if(newValue)
            {
                ChangeIntensity(1f);
            }
            else
            {
                ChangeIntensity(0f);
            }
        }

        // Private Methods
        private Light AddOrGetLightObject()
        {
            // GetComponentInChildren also checks this GameObject itself, so an existing Light here
            // or below is reused instead of a second one being added.
            Light light = GetComponentInChildren<Light>();
            if(light == null)
            {
                var lightObject = new GameObject();
                lightObject.name = "LightObject";
                lightObject.transform.parent = transform;
                lightObject.transform.localPosition = Vector3.zero;
                // A 90° turn about X points the child's forward axis along the parent's downward
                // axis, the direction a spot light shines.
                lightObject.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
                light = lightObject.AddComponent<Light>();
            }
            return light;
        }
    }
}
