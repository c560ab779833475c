/*
 * Keeps a serializable copy of an object's position, rotation and scale, and restores it after
 * loading. Values are captured in Start and refreshed in world space from the live transform just
 * before serialization. AfterDeserialization writes them back, dividing out the parent's world
 * scale to get a local scale. The Change methods set the transform and the stored copy together,
 * and a separate center offset marks a pivot in the object's local space.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Unity.Mathematics;
using UnityEngine;
using WorldBuilder.AssetManagment;

namespace WorldBuilder.Core.Components
{
    public class TransformData : DataComponentBase
    {
        [JsonProperty("Position")]
        private float3 m_Position = float3.zero;

        [JsonProperty("Rotation")]
        private float3 m_Rotation = float3.zero;

        [JsonProperty("Scale")]
        private float3 m_Scale = float3.zero;

        [JsonProperty("CenterOffset")]
        private float3 m_CenterOffset = float3.zero;

        [JsonIgnore]
        public Vector3 WorldPosition
        {
            get => transform.position;
        }

        [JsonIgnore]
        public Vector3 Rotation
        {
            get => transform.rotation.eulerAngles;
        }

        [JsonIgnore]
        public Vector3 Scale
        {
            get => transform.localScale;
        }

        /// <summary>
        /// Local-space offset. Center maps it to world space through the object's full transform.
        /// </summary>
        [JsonIgnore]
        public Vector3 CenterOffset
        {
            get => m_CenterOffset;
        }

        [JsonIgnore]
        public Vector3 Center
        {
            get => transform.TransformPoint(CenterOffset);
        }

        /// <summary>
        /// Holds the last stored or captured value. It doesn't follow moves made through
        /// ChangeCenterPosition or directly on the transform until the next serialization.
        /// </summary>
        [JsonIgnore]
        public Vector3 SerializedPosition
        {
            get => m_Position;
        }

        void Start()
        {
            m_Position = transform.position;
            m_Rotation = transform.rotation.eulerAngles;
            m_Scale = transform.localScale;
        }

        /// <summary>
        /// Runs just before Json.NET writes the object, so the saved values reflect the transform
        /// at that moment.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            m_Position = new float3(transform.position.x,
                transform.position.y,
                transform.position.z);

            m_Rotation = new float3(transform.rotation.eulerAngles.x,
                transform.rotation.eulerAngles.y,
                transform.rotation.eulerAngles.z);

            // lossyScale is world scale; loading divides the parent's scale out again.
            m_Scale = new float3(transform.lossyScale.x,
                transform.lossyScale.y,
                transform.lossyScale.z);
        }

        public void ChangePosition(Vector3 position)
        {
            m_Position = new float3(position.x, position.y, position.z);
            transform.position = position;
        }

        /// <summary>
        /// Only stores the offset. The transform doesn't move, so Center shifts instead.
        /// </summary>
        public void ChangeCenterOffset(Vector3 offset)
        {
            m_CenterOffset = new float3(offset.x, offset.y, offset.z);
        }

        /// <summary>
        /// Converts the world target into parent space, or uses it as is when there is no parent.
        /// It then subtracts the offset there as a parent-space vector to get the local position.
        /// </summary>
        public void ChangeCenterPosition(Vector3 position)
        {
            Vector3 localPosition;
            if (transform.parent != null)
                localPosition = transform.parent.InverseTransformPoint(position);
            else
                localPosition = position;

            localPosition -= CenterOffset;
            transform.localPosition = localPosition;
        }

        public void ChangeRotation(Vector3 rotation)
        {
            m_Rotation = new float3(rotation.x, rotation.y, rotation.z);
            transform.rotation = Quaternion.Euler(rotation);
        }

        public void ChangeScale(Vector3 scale)
        {
            m_Scale = new float3(scale.x, scale.y, scale.z);
            transform.localScale = scale;
        }

        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public override List<String> GetAssetReferences()
        {
            return null;
        }

        /// <summary>
        /// Position, rotation and scale are restored in world space, matching how they are saved.
        /// </summary>
        public override void AfterDeserialization()
        {
            transform.position = new Vector3(m_Position.x, m_Position.y, m_Position.z);
            transform.rotation = Quaternion.Euler(m_Rotation.x, m_Rotation.y, m_Rotation.z);

            // Divides per axis: a saved scale of (2,2,2) under a parent with world scale (4,1,1)
            // gives a local scale of (0.5,2,2). A zero parent axis yields infinity or NaN.
            Vector3 parentScale = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
            transform.localScale = new Vector3(m_Scale.x / parentScale.x, m_Scale.y / parentScale.y, m_Scale.z / parentScale.z);
        }
    }
}
