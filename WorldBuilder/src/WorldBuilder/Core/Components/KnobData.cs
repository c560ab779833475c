using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.Content.Interaction;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Rotatable knob
    /// </summary>
    public class KnobData : ValueInteractableData
    { 
        /// <summary>
        /// Default game object name
        /// </summary>
        [JsonIgnore]
        private const string KNOB_GAME_OBJECT_NAME = "Knob";

        /// <summary>
        /// Minimum angle
        /// </summary>
        [JsonProperty("MinAngle")]
        private float m_MinAngle = -90;
        /// <summary>
        /// Minimum angle
        /// </summary>
        [JsonIgnore]
        public float MinAngle { get => m_MinAngle; }

        /// <summary>
        /// Maximum angle
        /// </summary>
        [JsonProperty("MaxAngle")]
        private float m_MaxAngle = 90;
        /// <summary>
        /// Maximum angle
        /// </summary>
        [JsonIgnore]
        public float MaxAngle { get => m_MaxAngle; }

        /// <summary>
        /// Angle increment
        /// </summary>
        [JsonProperty("AngleIncrement")]
        private float m_AngleIncrement;
        /// <summary>
        /// Angle increment
        /// </summary>
        [JsonIgnore]
        public float AngleIncrement { get => m_AngleIncrement; }
        /// <summary>
        /// XR knob component
        /// </summary>
        [JsonIgnore]
        private XRKnob m_XRKnob;

        /// <summary>
        /// m_XRKnob is only set in Init, so before it the listener is not attached here.
        /// </summary>
        private void OnEnable()
        {
            if (m_XRKnob != null)
                m_XRKnob.onValueChange.AddListener(OnValueChanged);
        }

        private void OnDisable()
        {
            if (m_XRKnob != null)
                m_XRKnob.onValueChange.RemoveListener(OnValueChanged);
        }

        /// <summary>
        /// Initialize the knob with default values
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // Change the name
            gameObject.name = KNOB_GAME_OBJECT_NAME;

            m_XRKnob = this.AddOrGetComponent<XRKnob>();
            // Registered directly because OnEnable may have run before the knob existed.
            m_XRKnob.onValueChange.AddListener(OnValueChanged);

            // Range is applied before the value so the value is interpreted within the new limits.
            m_XRKnob.SetRotationRange(m_MinAngle, m_MaxAngle);
            m_XRKnob.SetAngleIncrement(m_AngleIncrement);
            m_XRKnob.value = m_Value;

            // Exclude the "3DObjectPlacementLayers" interaction layer
            m_XRKnob.interactionLayers = 1 << 28;

            base.m_DefaultModelColor = Color.red;

            SetModel();
        }

        public override void AfterDeserialization()
        {
            base.AfterDeserialization();

            // Start a coroutine to restart the knob component
            if (gameObject.activeSelf)
                StartCoroutine(RestartKnobCoroutine());
        }

        /// <summary>
        /// Change the current knob value
        /// </summary>
        /// <param name="value"></param>
        public override void ChangeValue(float value)
        {
            base.ChangeValue(value);

            // Assumes Init has run; m_XRKnob is null otherwise.
            m_XRKnob.value = value;
        }

        /// <summary>
        /// Change the current mininal angle value
        /// </summary>
        /// <param name="angle"></param>
        public void ChangeMinAngle(float angle)
        {
            m_MinAngle = angle;
            m_XRKnob.SetRotationRange(m_MinAngle, m_MaxAngle);
            // Value is reapplied after every range change so the handle rotation matches the new
            // limits.
            m_XRKnob.value = m_Value;
        }

        /// <summary>
        /// Change the current maximal angle value
        /// </summary>
        /// <param name="angle"></param>
        public void ChangeMaxAngle(float angle)
        {
            m_MaxAngle = angle;
            m_XRKnob.SetRotationRange(m_MinAngle, m_MaxAngle);
            m_XRKnob.value = m_Value;
        }

        /// <summary>
        /// Change the angle increment value
        /// </summary>
        /// <param name="angle"></param>
        public void ChangeAngleIncrement(float angle)
        {
            m_AngleIncrement = angle;
            m_XRKnob.SetAngleIncrement(m_AngleIncrement);
            m_XRKnob.value = m_Value;
        }

        /// <summary>
        /// Change the object reference 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="errorMessage"></param>
        public override void ChangeObjectGuid(Guid id, out string errorMessage)
        {
            base.ChangeObjectGuid(id, out errorMessage);
            // The base call may replace m_Handle, so the knob is repointed to it.
            m_XRKnob.SetHandle(m_Handle);
        }

        /// <summary>
        /// Set model asset
        /// </summary>
        /// <param name="modelAssetGuid"></param>
        public override void SetModelAsset(Guid modelAssetGuid)
        {
            base.SetModelAsset(modelAssetGuid);
            m_XRKnob.SetHandle(m_Handle);
            m_XRKnob.value = m_Value;

            // Colliders are collected from the whole visual hierarchy, including ones added on
            // import.
            var colliders = m_Visuals.GetComponentsInChildren<Collider>();
            m_XRKnob.SetColliders(colliders);
        }

        /// <summary>
        /// Set default model
        /// </summary>
        public override void SetDefaultModel()
        {
            base.SetDefaultModel();

            // A generated two-box handle replaces the default mesh.
            m_MeshFilter.sharedMesh = GenerateHandle();

            var collider = m_Handle.gameObject.AddComponent<BoxCollider>();

            var colliders = new Collider[] { collider };
            m_XRKnob.SetColliders(colliders);

            // In the default model the handle is the visuals root, not m_Handle.
            m_XRKnob.SetHandle(m_Visuals);
            m_XRKnob.value = m_Value;
        }


        protected override string TrySetLocationObjectAsHandle(string objectGuid, bool setPosToObjectPos = false)
        {
            var returnErrorValue = base.TrySetLocationObjectAsHandle(objectGuid, setPosToObjectPos);

            m_XRKnob.SetHandle(m_Handle);
            m_XRKnob.value = m_Value;

            return returnErrorValue;
        }

        protected override void SetPositionToObjectPosition(ObjectIdentifierData objectInLocation)
        {
            // Copies only position; rotation and scale of the located object are not taken over.
            transform.position = objectInLocation.transform.position;
        }

        /// <summary>
        /// Generate the knob handle
        /// </summary>
        /// <returns></returns>
        private Mesh GenerateHandle()
        {
            var combineMesh = new Mesh();

            // A flat top block plus a small front block pushed 0.15 along z to show the pointer
            // direction.
            var topMesh = GenerateCubeMesh(0.25f, 0.1f, 0.25f);
            var frontMesh = GenerateCubeMesh(0.1f, 0.1f, 0.1f);

            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var triangles = new List<int>();

            var topIndices = topMesh.GetIndices(0);

            vertices.AddRange(topMesh.vertices);
            normals.AddRange(topMesh.normals);
            triangles.AddRange(topIndices);

            // apply an offset to the frontMesh
            for (var i = 0; i < frontMesh.vertices.Length; i++)
            {
                var vertex = frontMesh.vertices[i];
                vertex.z += 0.15f;
                vertices.Add(vertex);
            }

            normals.AddRange(frontMesh.normals);

            var frontIndices = frontMesh.GetIndices(0);
            for (var i = 0; i < frontIndices.Length; i++)
            {
                var index = frontIndices[i];
                // Offsets front indices past the top mesh's vertices; 24 assumes a cube mesh with
                // 4 vertices per face times 6 faces.
                index += 24;
                triangles.Add(index);
            }

            combineMesh.vertices = vertices.ToArray();
            combineMesh.normals = normals.ToArray();
            combineMesh.triangles = triangles.ToArray();

            return combineMesh;
        }

        /// <summary>
        /// Restart knob coroutine
        /// </summary>
        /// <returns></returns>
        private IEnumerator RestartKnobCoroutine()
        {
            // Disabling for one frame and re-enabling lets the knob reinitialise with the
            // deserialized values.
            m_XRKnob.enabled = false;

            yield return null;

            m_XRKnob.enabled = true;
        }
    }
}
