/*
 * A data component for a placed visual object. JSON stores its asset and material ids, its object
 * type as a string, fly-back and gravity settings, and signal connectors, while the Unity
 * components it drives live in ignored fields. The type enum is written to the string just before
 * serialization and parsed back in AfterDeserialization. That method then re-adds mesh, collider
 * and rigidbody components for the type, reapplies a stored material, and adjusts physics and
 * interaction components depending on LoadShallowAssets. Most setters only store values;
 * ChangeMaterial, SetExposedChildrenIndexPaths and the gravity signal also reach other components.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using WorldBuilder.Misc;
using System.Runtime.Serialization;
using WorldBuilder.Signals;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine;

namespace WorldBuilder.Core.Components
{
    public class VisualObjectData : DataComponentBase
    {
        [JsonIgnore]
        public SignalConnector OnGrabSignalConnector { get => m_OnGrabSignalConnector; }
        [JsonIgnore]
        public SignalConnector HasGravitySignalConnector { get => m_HasGravitySignalConnector; }
        [JsonIgnore]
        public string AssetGuid { get => m_AssetGuid; }
        [JsonProperty("AssetGuid")]
        string m_AssetGuid = "";

        [JsonProperty("MaterialGuid")]
        string m_MaterialGuid = "";

        /// <summary>
        /// The serialized form of m_ObjectType. It is synced from the enum only in
        /// OnSerializingMethod, so it can differ from the enum between saves.
        /// </summary>
        [JsonProperty("VisualObjectType")]
        string m_VisualObjectType = "";
        [JsonIgnore]
        public VisualObjectTypes ObjectType { get => m_ObjectType; }

        [JsonProperty("FlyBack")]
        bool m_FlyBack = false;

        [JsonProperty("HasGravity")]
        bool m_HasGravity = true;

        [JsonProperty("OnGrabSignalConnector")]
        SignalConnector m_OnGrabSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Object);

        /// <summary>
        /// Its incoming bool signals go to SetGravityFromSignal once AfterDeserialization has
        /// subscribed the handler.
        /// </summary>
        [JsonProperty("HasGravitySignalConnector")]
        SignalConnector m_HasGravitySignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);

        /// <summary>
        /// Null until set or deserialized. Each int[] is passed as one path to
        /// ObjectIdentifierData.AddExposedChildPath.
        /// </summary>
        [JsonProperty("ExposedChildrenIndexPaths")]
        List<int[]> m_ExposedChildrenIndexPaths;

        [JsonProperty("FlyBackDelay")]
        float m_FlyBackDelay;

        /// <summary>
        /// The JSON name differs from the field: the value is stored as "TimeToFlyBack" and read
        /// through FlyBackTime.
        /// </summary>
        [JsonProperty("TimeToFlyBack")]
        float m_FlyBackTime;

        /// <summary>
        /// The runtime enum. It starts as Solid and is restored from m_VisualObjectType only in
        /// AfterDeserialization.
        /// </summary>
        [JsonIgnore]
        VisualObjectTypes m_ObjectType = VisualObjectTypes.Solid;
        [JsonIgnore]
        MeshFilter m_Filter = null;
        [JsonIgnore]
        MeshRenderer m_Renderer;
        [JsonIgnore]
        Collider m_Collider = null;
        [JsonIgnore]
        Rigidbody m_Rigidbody = null;
        /// <summary>
        /// The fly-back target captured by SetFlyBackTransform: world position, Euler rotation and
        /// local scale.
        /// </summary>
        [JsonIgnore]
        Vector3 m_OriginalPosition = Vector3.zero;
        [JsonIgnore]
        Vector3 m_OriginalRotation = Vector3.zero;
        [JsonIgnore]
        Vector3 m_OriginalScale = Vector3.zero;
        [JsonIgnore]
        Coroutine m_FlyBackCoroutine = null;
        [JsonIgnore]
        bool m_TransformSaved = false;

        [JsonIgnore]
        public MeshRenderer Renderer => m_Renderer;
        [JsonIgnore]
        public List<int[]> ExposedChildrenIndexPaths => m_ExposedChildrenIndexPaths;
        [JsonIgnore]
        public bool FlyBack => m_FlyBack;
        [JsonIgnore]
        public float FlyBackDelay => m_FlyBackDelay;
        [JsonIgnore]
        public float FlyBackTime => m_FlyBackTime;
        [JsonIgnore]
        public bool HasGravity => m_HasGravity;
        [JsonIgnore]
        public string MaterialAssetGuid => m_MaterialGuid;
        private void Awake()
        {
            // Uses whatever m_ObjectType holds at this moment; AfterDeserialization repeats this
            // setup once the stored type has been parsed.
            m_Filter = AddOrGetComponent<MeshFilter>();
            m_Renderer = AddOrGetComponent<MeshRenderer>();

            if (m_ObjectType != VisualObjectTypes.Ghost)
                m_Collider = AddOrGetComponent<MeshCollider>();

            if (m_ObjectType == VisualObjectTypes.Grabbable)
                m_Rigidbody = AddOrGetComponent<Rigidbody>();
        }

        //setting the "base" values before they get serialized.
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            // Copies the enum name into the serialized string so Enum.Parse can restore it later;
            // for example, Grabbable is stored as "Grabbable".
            m_VisualObjectType = m_ObjectType.ToString();
        }

        public override List<string> GetAssetReferences()
        {
            List<string> result = new List<string>();
            // The model's guid is always listed, even while it is empty; the material is listed
            // only when one is set.
            result.Add(m_AssetGuid);

            if (!string.IsNullOrEmpty(m_MaterialGuid))
            {
                result.Add(m_MaterialGuid);
            }

            return result;
        }

        public override void AfterDeserialization()
        {
            m_Filter = AddOrGetComponent<MeshFilter>();
            m_Renderer = AddOrGetComponent<MeshRenderer>();
            // Must run before the component checks below, which depend on the parsed type.
            // Enum.Parse throws if the stored string names no VisualObjectTypes member.
            m_ObjectType = System.Enum.Parse<VisualObjectTypes>(m_VisualObjectType);

            if (m_ObjectType != VisualObjectTypes.Ghost)
                m_Collider = AddOrGetComponent<MeshCollider>();

            if (m_ObjectType == VisualObjectTypes.Grabbable)
                m_Rigidbody = AddOrGetComponent<Rigidbody>();

            // Reapplies the saved material once the mesh components exist.
            if (!string.IsNullOrEmpty(m_MaterialGuid))
                ChangeMaterial(System.Guid.Parse(m_MaterialGuid));

            // LoadShallowAssets comes from the base class. When true, physics is configured per
            // type; when false, the rigidbody, teleportation area and grab interactable are
            // stripped.
            if (LoadShallowAssets)
            {
                HandleHopperAssets();
            }
            else
            {
                HandleWorldBuilderAssets();
            }

            // Both connectors are set up before the gravity handler is attached.
            m_OnGrabSignalConnector.Setup();

            m_HasGravitySignalConnector.Setup();
            m_HasGravitySignalConnector.IncomingBoolActions -= SetGravityFromSignal; //hack to prevent double registration
            m_HasGravitySignalConnector.IncomingBoolActions += SetGravityFromSignal; 
        }

        public void SetGuid(System.Guid guid)
        {
            m_AssetGuid = guid.ToString();
        }

        public void SetFlyBackTransform(Transform flyBackTransform)
        {
            m_OriginalPosition = flyBackTransform.position;
            m_OriginalRotation = flyBackTransform.eulerAngles;
            m_OriginalScale = flyBackTransform.localScale;
        }


        public void SetExposedChildrenIndexPaths(List<int[]> indexPaths)
        {
            m_ExposedChildrenIndexPaths = indexPaths;
            // Requires an ObjectIdentifierData on the same object. Each path is converted to a
            // List<int> and added, so repeated calls keep appending to the identifier while this
            // field is replaced.
            var identifier = GetComponent<ObjectIdentifierData>();

            foreach(int[] indexPath in indexPaths)
            {
                identifier.AddExposedChildPath(indexPath.ToList());
            }
        }

        /// <summary>
        /// Has the same effect as ToggleFlyBack.
        /// </summary>
        public void SetFlyBack(bool flyback)
        {
            m_FlyBack = flyback;
        }

        public void SetGravity(bool value)
        {
            m_HasGravity = value;
        }

        public void StopFlyBackCoroutine()
        {
            // Does nothing when no fly-back coroutine is stored. Clearing the field marks that
            // none is running.
            if (m_FlyBackCoroutine != null)
            {
                StopCoroutine(m_FlyBackCoroutine);
                m_FlyBackCoroutine = null;
            }
        }

        /// <summary>
        /// Only stores the type; components already added for the old type are left as they are.
        /// </summary>
        public void ChangeObjectType(VisualObjectTypes objectType)
        {
            m_ObjectType = objectType;
        }

        public void ToggleFlyBack(bool toggle)
        {
            m_FlyBack = toggle;
        }

        public void ChangeFlyBackDelay(float delay)
        {
            m_FlyBackDelay = delay;
        }

        public void ChangeFlyBackTime(float time)
        {
            m_FlyBackTime = time;
        }

        /// <summary>
        /// Returns true only for Guid.Empty, which clears the stored id but leaves renderers with
        /// their current materials. Any other id is stored, resolved to a Material through
        /// GetObjectFromAssetGuid and applied from this object downward, and the method returns
        /// false.
        /// </summary>
        public bool ChangeMaterial(System.Guid materialGuid)
        {
            bool revert = false;

            if(materialGuid == System.Guid.Empty)
            {
                m_MaterialGuid = "";

                revert = true;

                return revert;
            }
            else
            {
                m_MaterialGuid = materialGuid.ToString();
                var material = GetObjectFromAssetGuid<Material>(m_MaterialGuid);
                ApplyMaterialRecursively(material, gameObject);
            }
            

            return revert;
        }
        private void SetGravityFromSignal(bool oldValue, bool newValue)
        {
            SetGravity(newValue);
            // m_Rigidbody is only assigned for Grabbable objects, and editing removes it.
            if (m_Rigidbody != null)
                m_Rigidbody.useGravity = newValue;
        }

        private void HandleWorldBuilderAssets()
        {
            // Removes these components from this object only, not its children, leaving it without
            // physics or XR interaction.
            if (TryGetComponent<Rigidbody>(out var rigidbody)) Destroy(rigidbody);

            if (TryGetComponent<TeleportationArea>(out var teleportationArea)) Destroy(teleportationArea);

            if (TryGetComponent<XRGrabInteractable>(out var grabInteractable)) Destroy(grabInteractable);
        }

        private void HandleHopperAssets()
        {
            // Only Ghost and Grabbable are changed here. A Ghost loses its rigidbody and the
            // colliders found by GetComponentsInChildren, which without includeInactive skips
            // inactive children.
            if(m_ObjectType == VisualObjectTypes.Ghost)
            {
                if (TryGetComponent<Rigidbody>(out var rigidbody)) Destroy(rigidbody);

                //remove all colliders of this gameobject and its children
                var colliders = GetComponentsInChildren<Collider>();
                foreach (var collider in colliders)
                    Destroy(collider);

            }
            else if(m_ObjectType == VisualObjectTypes.Grabbable)
            {
                // A Grabbable gets a rigidbody with interpolation and continuous collision
                // detection, taking gravity from the saved flag.
                m_Rigidbody = AddOrGetComponent<Rigidbody>();
                m_Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
                m_Rigidbody.useGravity = m_HasGravity;

                var colliders = GetComponentsInChildren<MeshCollider>();
                foreach (var collider in colliders)
                {
                    // MeshColliders without a mesh are left alone; those with a mesh become
                    // convex, which Unity requires for mesh colliders on a non-kinematic
                    // rigidbody.
                    if (collider.sharedMesh != null)
                    {
                        collider.convex = true;
                    }
                }
            }
            else if(m_ObjectType == VisualObjectTypes.SolidAndTeleport)
            {
            }
        }
        /// <summary>
        /// Should only be used for unpacking individual objects, not WorldBuilder object hierarchies (like a chair)
        /// </summary>
        private void ApplyMaterialRecursively(Material material, GameObject go, bool isRoot = true)
        {
            // The root is always processed; inactive children are skipped along with their
            // subtrees.
            if (!isRoot && !go.activeInHierarchy)
                return;

            // A TriggerZoneData stops the recursion, even on the root.
            var triggerZone = go.GetComponent<TriggerZoneData>();
            if (triggerZone != null)
                return;

            if (!isRoot)
            {
                // A child with its own ObjectIdentifierData is a separate identified object, so it
                // and its subtree keep their materials.
                var objData = go.GetComponent<ObjectIdentifierData>();
                if (objData != null)
                    return;
            }
            

            var renderer = go.GetComponent<Renderer>();

            if (renderer != null)
            {
                // materials returns an array copy, so its slots are replaced and the array is
                // assigned back. For example, a renderer with three slots ends with all three
                // using the given material.
                Material[] materials = renderer.materials;
                for(int i = 0; i < renderer.materials.Length; i++)
                {
                    materials[i] = material;
                }

                renderer.materials = materials;
            }

            foreach (Transform t in go.transform)
                ApplyMaterialRecursively(material, t.gameObject, false);
        }

        /// <summary>
        /// Sets the layer on the root and every descendant, active or not, depth first.
        /// </summary>
        private void SetLayerWithChildren(Transform root, int layer)
        {
            root.gameObject.layer = layer;

            foreach (Transform child in root)
            {
                SetLayerWithChildren(child, layer);
            }
        }

    }
}
