/*
 * Implements a snap field: a trigger zone that captures one qualifying object at a time, pins it
 * to the field's center and freezes its physics until that same object leaves. OnTriggerEnter
 * accepts an object only while the LogicRunner reports it is running. IsSnappingValid then checks
 * the object against the field type: Zone checks tags only, Asset checks the asset guid and then
 * tags, and Object checks the object guid only. The occupant and its earlier kinematic flag live
 * in m_OccupyingObject, and OnTriggerExit restores that state from there. The visual is a hologram
 * rebuilt by RecreateVisual whenever the type or a guid changes: a cube, a spawned asset or a
 * mesh-only clone of an object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using WorldBuilder.Misc;
using WorldBuilder.Nodes;

namespace WorldBuilder.Core.Components
{
    public class SnapFieldData : TriggerZoneData
    {
        /// <summary>
        /// Chooses what the field accepts and which hologram it shows, as dispatched by
        /// IsSnappingValid and GenerateHologram.
        /// </summary>
        [Serializable]
        public enum SnapFieldTypes
        {
            Zone,
            Asset,
            Object
        }

        /// <summary>
        /// Applied by HandleBehavior for Zone and Asset fields only; Object fields ignore tags.
        /// </summary>
        [Serializable]
        public enum SnapBehaviors
        {
            All,
            TagsEqual,
            TagsAny,
            TagsContainedIn
        }

        /// <summary>
        /// The serialized settings are kept under these JSON names, while the read-only properties
        /// below are JSON-ignored so that each value is written only once.
        /// </summary>
        [JsonProperty("SnapFieldType")]
        private SnapFieldTypes m_SnapFieldType = SnapFieldTypes.Zone;
        [JsonProperty("SnapBehavior")]
        private SnapBehaviors m_SnapBehavior = SnapBehaviors.All;
        [JsonProperty("Tags")]
        private HashSet<string> m_Tags = new HashSet<string>();
        /// <summary>
        /// Also served through the Color override; the default is a translucent orange.
        /// </summary>
        [JsonProperty("ZoneColor")]
        private Color m_ZoneColor = new Color(1f, .5f, 0f, .35f);

        [JsonProperty("AssetGuid")]
        private string m_AssetGuid = "";
        [JsonProperty("ObjectGuid")]
        private string m_ObjectGuid = "";

        [JsonProperty("ShowHologram")]
        private bool m_ShowHologram = true;

        /// <summary>
        /// Null while the field is free; it acts as the single-occupant lock checked on enter and
        /// exit.
        /// </summary>
        [JsonIgnore] private OccupyingObject m_OccupyingObject;
        /// <summary>
        /// True for the few frames after a snap, during which OnTriggerExit ignores all exits.
        /// </summary>
        [JsonIgnore] private bool m_AvoidExit = false;
        [JsonIgnore]
        public SnapFieldTypes SnapFieldType
        {
            get { return m_SnapFieldType; }
        }

        [JsonIgnore]
        public SnapBehaviors SnapBehavior
        {
            get { return m_SnapBehavior; }
        }

        [JsonIgnore]
        public HashSet<string> Tags
        {
            get { return m_Tags; }
        }

        [JsonIgnore]
        public override Color Color
        {
            get { return m_ZoneColor; }
        }

        [JsonIgnore]
        public string AssetGuid
        {
            get { return m_AssetGuid; }
        }

        [JsonIgnore]
        public string ObjectGuid
        {
            get { return m_ObjectGuid; }
        }

        [JsonIgnore]
        public bool ShowHologram
        {
            get { return m_ShowHologram; }
        }

        /// <summary>
        /// Reads the same flag as ShowHologram, so ChangeShowHologram takes effect the next time a
        /// visual is built, when AddMeshToClonedObject checks whether to add a renderer.
        /// </summary>
        [JsonIgnore]
        protected override bool HasRenderer
        {
            get { return m_ShowHologram; }
        }

        /// <summary>
        /// The snapped object and its kinematic state before the snap, which is put back when it
        /// leaves the zone.
        /// </summary>
        class OccupyingObject
        {
            /// <summary>
            /// Compared by reference in OnTriggerExit to decide whether the leaving collider
            /// belongs to the occupant.
            /// </summary>
            public ObjectIdentifierData ObjectData = null;
            /// <summary>
            /// Null until the snap records it; if it is still null on restore, the body is made
            /// non-kinematic.
            /// </summary>
            public bool? RigidbodyKinematicStateBeforeSnap = null;
        }

        /// <summary>
        /// Kept so that a new snap can stop a still-running exit guard before it starts a fresh
        /// one.
        /// </summary>
        [JsonIgnore] private Coroutine m_AvoidExitDirectlyAfterSnapCoroutine = null;

        /// <summary>
        /// Changing the type or a guid destroys the current hologram and starts an asynchronous
        /// rebuild; the behavior and the hologram flag only store the value.
        /// </summary>
        public void ChangeSnapFieldType(SnapFieldTypes type)
        {
            m_SnapFieldType = type;
            RecreateVisual();
        }

        public void ChangeSnapBehavior(SnapBehaviors behavior)
        {
            m_SnapBehavior = behavior;
        }

        /// <summary>
        /// Recolors the existing visual at once instead of rebuilding it.
        /// </summary>
        public void ChangeZoneColor(Color color)
        {
            m_ZoneColor = color;
            SetColor(m_Visual);
        }

        public void ChangeAssetGuid(Guid guid)
        {
            m_AssetGuid = guid.ToString();
            RecreateVisual();
        }

        public void ChangeObjectGuid(Guid guid)
        {
            m_ObjectGuid = guid.ToString();
            RecreateVisual();
        }

        public void ChangeShowHologram(bool show)
        {
            m_ShowHologram = show;
        }

        /// <summary>
        /// Snap sequence: validate, record the occupant, release any mouse grab, move it onto the
        /// field, freeze its rigidbody, notify listeners, hide the hologram and guard against exits
        /// for three frames.
        /// </summary>
        protected override void OnTriggerEnter(Collider other)
        {
            if (!enabled)
            {
                return;
            }

            // Requires a scene object named LogicRunner that carries an ILogicRunner; snapping
            // happens only while logic is running.
            GameObject logicRunner = GameObject.Find("LogicRunner");
            ILogicRunner logicRunnerComponent = logicRunner.GetComponent<ILogicRunner>();

            if (!logicRunnerComponent.IsRunning)
            {
                return;
            }

            // Searches upward, so a collider on any child resolves to the owning identified
            // object.
            ObjectIdentifierData otherObject = other.GetComponentInParent<ObjectIdentifierData>();

            if (otherObject == null ||
                otherObject.IsExposedChild ||
                m_OccupyingObject != null ||
                !IsSnappingValid(otherObject))
            {
                return;
            }

            m_OccupyingObject = new OccupyingObject();
            m_OccupyingObject.ObjectData = otherObject;

            // Releases any mouse grab first so that the grab does not keep moving the object after
            // it is placed.
            ReleaseGrabbableOnSnap(other);

            TransformData snapFieldTransformData = gameObject.GetComponent<TransformData>();
            Vector3 position = snapFieldTransformData.Center;

            // Aligns the object's pivot with the field's transform, then moves the object's center
            // onto the field's center.
            TransformData objectTransformData = otherObject.gameObject.GetComponent<TransformData>();
            objectTransformData.transform.position = transform.position;
            objectTransformData.transform.rotation = transform.rotation;
            objectTransformData.ChangeCenterPosition(position);

            // Gravity and velocities are cleared and the original kinematic flag is saved before
            // the body is made kinematic, so exit can restore it.
            Rigidbody rigidbody = other.GetComponentInParent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.linearVelocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            m_OccupyingObject.RigidbodyKinematicStateBeforeSnap = rigidbody.isKinematic;
            rigidbody.isKinematic = true;

            m_OnTriggerEnterAction?.Invoke();

            m_ObjectSignalConnector.SetObject(otherObject);

            VisualObjectData visualObjectData = other.GetComponentInParent<VisualObjectData>();

            // Points the object's fly-back target at this field and stops any fly-back already
            // running, so the object stays where it snapped.
            visualObjectData?.SetFlyBackTransform(transform);
            visualObjectData?.StopFlyBackCoroutine();

            // Hides the hologram while an object occupies the field; exit shows it again.
            ShowVisualRenderers(false);

            if (m_AvoidExitDirectlyAfterSnapCoroutine != null)
            {
                StopCoroutine(m_AvoidExitDirectlyAfterSnapCoroutine);
            }

            // Unity cannot start a coroutine on an inactive GameObject, so the exit guard is
            // started only when the field is active in the hierarchy.
            if (gameObject.activeInHierarchy)
            {
                m_AvoidExitDirectlyAfterSnapCoroutine = StartCoroutine(AvoidExitDirectlyAfterSnap());
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!enabled)
            {
                return;
            }

            // Exits reported in the frames right after a snap move are ignored, so the teleport
            // does not immediately release the object.
            if (m_AvoidExit)
            {
                return;
            }

            GameObject logicRunner = GameObject.Find("LogicRunner");
            ILogicRunner logicRunnerComponent = logicRunner.GetComponent<ILogicRunner>();

            if (!logicRunnerComponent.IsRunning)
            {
                return;
            }

            ObjectIdentifierData otherObject = other.GetComponentInParent<ObjectIdentifierData>();

            if (otherObject == null ||
                otherObject.IsExposedChild ||
                m_OccupyingObject == null ||
                m_OccupyingObject.ObjectData == null)
            {
                return;
            }

            // Only the occupant leaving frees the field; other objects passing through have no
            // effect.
            if (otherObject == m_OccupyingObject.ObjectData)
            {
                RestoreStateFromBeforeSnap(other);
                m_OccupyingObject = null;

                ShowVisualRenderers(true);
            }
        }

        /// <summary>
        /// Polls the async hologram task once per frame, because a coroutine cannot await a Task.
        /// The result may be null when generation fails, and the caller receives whatever it gets.
        /// </summary>
        protected override System.Collections.IEnumerator CreateVisual(Action<GameObject> setVisual)
        {
            var generateHologramTask = GenerateHologram();
            yield return new WaitUntil(() => generateHologramTask.IsCompleted);

            var visual = generateHologramTask.Result;

            SetColor(visual);

            setVisual?.Invoke(visual);
        }

        /// <summary>
        /// Type dispatch: Zone checks tags only, Asset checks guid then tags, Object checks guid
        /// only.
        /// </summary>
        private bool IsSnappingValid(ObjectIdentifierData otherObject)
        {
            bool snappingValid;

            if (m_SnapFieldType == SnapFieldTypes.Zone)
                snappingValid = HandleZone(otherObject);
            else if (m_SnapFieldType == SnapFieldTypes.Asset)
                snappingValid = HandleAsset(otherObject);
            else
                snappingValid = HandleObject(otherObject);

            return snappingValid;
        }

        private bool HandleZone(ObjectIdentifierData otherData)
        {
            return HandleBehavior(otherData);
        }

        /// <summary>
        /// An Asset field accepts only objects whose VisualObjectData carries the same asset guid
        /// string; after that the tag behavior decides.
        /// </summary>
        private bool HandleAsset(ObjectIdentifierData otherData)
        {
            VisualObjectData otherVisualData = otherData.GetComponent<VisualObjectData>();

            if (otherVisualData == null)
                return false;
            else if (otherVisualData.AssetGuid != m_AssetGuid)
                return false;
            else
                return HandleBehavior(otherData);
        }

        private bool HandleObject(ObjectIdentifierData otherData)
        {
            return otherData.GuidString == m_ObjectGuid;
        }

        /// <summary>
        /// Compares the field's tag set with the object's tags using the TagsUtility check named by
        /// the behavior; All skips the tag comparison.
        /// </summary>
        private bool HandleBehavior(ObjectIdentifierData otherData)
        {
            if (m_SnapBehavior == SnapBehaviors.All)
                return true;
            else if (m_SnapBehavior == SnapBehaviors.TagsEqual)
                return TagsUtility.IsEqual(m_Tags, otherData.Tags);
            else if (m_SnapBehavior == SnapBehaviors.TagsAny)
                return TagsUtility.HasOverlap(m_Tags, otherData.Tags);
            else
                return TagsUtility.IsContainedIn(m_Tags, otherData.Tags);
        }

        private void ReleaseGrabbableOnSnap(Collider other)
        {
            IMouseGrabbable grabbable = other.GetComponentInParent<IMouseGrabbable>();
            if (grabbable != null)
                grabbable.Release();
        }

        /// <summary>
        /// Restores physics only when the object has VisualObjectData. Gravity comes from its
        /// HasGravity setting, not from the state before the snap.
        /// </summary>
        private void RestoreStateFromBeforeSnap(Collider other)
        {
            VisualObjectData visualData = other.GetComponentInParent<VisualObjectData>();
            Rigidbody rigidbody = other.GetComponentInParent<Rigidbody>();

            if (visualData != null)
            {
                if (m_OccupyingObject.RigidbodyKinematicStateBeforeSnap.HasValue)
                    rigidbody.isKinematic = m_OccupyingObject.RigidbodyKinematicStateBeforeSnap.Value;
                else
                    rigidbody.isKinematic = false;

                rigidbody.useGravity = visualData.HasGravity;
            }
        }

        /// <summary>
        /// Object holograms are built synchronously; Asset holograms may await glTF scene
        /// instantiation.
        /// </summary>
        async Task<GameObject> GenerateHologram()
        {
            if (m_SnapFieldType == SnapFieldTypes.Object)
                return CloneObject();
            else if (m_SnapFieldType == SnapFieldTypes.Asset)
            {
                return await SpawnAsset();
            }
            else
                return CreateCube();
        }

        /// <summary>
        /// Returns null when the guid cannot be parsed, the field has no TransformData, or neither
        /// a GameObject nor a glTF import exists for the asset.
        /// </summary>
        async Task<GameObject> SpawnAsset()
        {
            if (!Guid.TryParse(m_AssetGuid, out Guid assetGuid))
                return null;

            TransformData snapFieldTransformData = gameObject.GetComponent<TransformData>();
            if (snapFieldTransformData == null)
                return null;

            Vector3 position = snapFieldTransformData.Center;

            // Prefers a ready GameObject asset, which is instantiated at the field center and
            // parented to the field.
            GameObject go = GetObjectFromAssetGuid<GameObject>(assetGuid);
            GameObject spawnedAsset;

            if (go != null)
            {
                spawnedAsset = Instantiate(go, position, Quaternion.identity);
                spawnedAsset.transform.SetParent(transform);
            }
            else
            {
                // Otherwise an empty holder at the field's local origin receives every scene of
                // the glTF import.
                go = new GameObject("SnapFieldAssetVisual");
                go.transform.SetParent(transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;

                GLTFast.GltfImport gltfImport = GetObjectFromAssetGuid<GLTFast.GltfImport>(assetGuid);

                if (gltfImport != null)
                {
                    for (int sceneIndex = 0; sceneIndex < gltfImport.SceneCount; sceneIndex++)
                    {
                        await gltfImport.InstantiateSceneAsync(go.transform, sceneIndex);
                    }

                    Model3DHelper.AdjustInstantiatedGltfImport(go);

                    // The holder was appended to this field's children, so the hologram is taken
                    // as the field's last child.
                    spawnedAsset = transform.GetChild(transform.childCount - 1).gameObject;
                }
                else
                {
                    Debug.LogError("Couldn't instantiate Asset as Snap Field");
                    Destroy(go);
                    return null;
                }
            }

            // Places the hologram at the field center with the field's rotation, then shifts it by
            // the field's center offset in its own local space.
            spawnedAsset.transform.position = position;
            spawnedAsset.transform.rotation = transform.rotation;
            spawnedAsset.transform.Translate(snapFieldTransformData.CenterOffset, Space.Self);

            // Every collider becomes a trigger so the hologram never blocks objects entering the
            // field; mesh colliders are made convex first because Unity supports trigger mesh
            // colliders only when they are convex.
            Collider[] colliders = spawnedAsset.GetComponentsInChildren<Collider>();
            foreach (Collider coll in colliders) 
            {
                if (coll is MeshCollider meshCollider) 
                {
                    meshCollider.convex = true;
                }

                coll.isTrigger = true;
            }

            return spawnedAsset;
        }

        /// <summary>
        /// Builds a mesh-only copy of the object with this field's guid. It returns null when no
        /// such object exists or it has no VisualObjectData, and none of the object's behaviour
        /// components are copied.
        /// </summary>
        GameObject CloneObject()
        {
            ObjectIdentifierData objectIdentifierData = ObjectManager.Instance.GetObjectIdentifierData(m_ObjectGuid);

            if (objectIdentifierData == null)
                return null;

            VisualObjectData visualData = objectIdentifierData.gameObject.GetComponent<VisualObjectData>();

            if (visualData == null)
                return null;

            GameObject clone = new GameObject("SnapFieldVisual_" + objectIdentifierData.gameObject.name);
            MeshFilter meshFilter = objectIdentifierData.gameObject.GetComponent<MeshFilter>();

            // The root mesh is copied only when the source itself is not a trigger zone.
            if (meshFilter != null && meshFilter.sharedMesh != null && objectIdentifierData.gameObject.GetComponent<TriggerZoneData>() == null)
                AddMeshToClonedObject(clone, meshFilter);

            CloneChildrenRecursively(objectIdentifierData.transform, clone.transform);

            TransformData snapFieldTransformData = gameObject.GetComponent<TransformData>();
            Vector3 position = snapFieldTransformData.Center;

            // The clone takes the source's local scale and is shifted by the source's own center
            // offset, so its geometry lines up with where a snapped object would sit.
            TransformData objectTransformData = objectIdentifierData.GetComponent<TransformData>();

            clone.transform.SetParent(transform);
            clone.transform.position = position;
            clone.transform.rotation = transform.rotation;
            clone.transform.localScale = objectIdentifierData.transform.localScale;
            clone.transform.Translate(objectTransformData.CenterOffset, Space.Self);

            return clone;
        }

        /// <summary>
        /// Walks the source hierarchy depth-first and mirrors each active child's local position,
        /// rotation and scale under the matching clone node.
        /// </summary>
        void CloneChildrenRecursively(Transform original, Transform clone)
        {
            foreach (Transform child in original)
            {
                // Inactive children are skipped along with their whole subtree.
                if (child.gameObject.activeInHierarchy == false)
                    continue;

                ObjectIdentifierData objectIdentifierData = child.GetComponent<ObjectIdentifierData>();

                // A nested identified object is skipped; later siblings are still copied.
                if (objectIdentifierData != null)
                    continue;

                MeshFilter meshFilter = child.GetComponent<MeshFilter>();
                GameObject childClone = new GameObject("SnapFieldVisual_" + child.name);

                childClone.transform.SetParent(clone.transform);
                childClone.transform.localPosition = child.localPosition;
                childClone.transform.localRotation = child.localRotation;
                childClone.transform.localScale = child.localScale;

                // The check for a trigger zone is made on the parent being walked, not on the
                // child.
                if (meshFilter != null && meshFilter.sharedMesh != null && original.gameObject.GetComponent<TriggerZoneData>() == null)
                {
                    AddMeshToClonedObject(childClone, meshFilter);
                }

                CloneChildrenRecursively(child, childClone.transform);
            }
        }

        /// <summary>
        /// Instantiating the shared mesh gives the hologram its own mesh asset instead of
        /// referencing the source's.
        /// </summary>
        void AddMeshToClonedObject(GameObject clone, MeshFilter originalMeshFilter)
        {
            MeshFilter meshFilter = clone.AddComponent<MeshFilter>();
            Mesh originalMesh = originalMeshFilter.sharedMesh;
            Mesh copiedMesh = Instantiate(originalMesh);
            meshFilter.sharedMesh = copiedMesh;

            // The convex trigger collider is added even when no renderer is added, so the hologram
            // shape still exists without being drawn.
            MeshCollider meshCollider = clone.AddComponent<MeshCollider>();
            meshCollider.convex = true;
            meshCollider.isTrigger = true;

            if (HasRenderer == false)
                return;

            MeshRenderer renderer = clone.AddComponent<MeshRenderer>();
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            Renderer originalRenderer = originalMeshFilter.GetComponent<Renderer>();
            // The material array is only sized to match the source's material count; its entries
            // are not filled in here.
            renderer.materials = new Material[originalRenderer.materials.Length];
        }

        /// <summary>
        /// Destroys the old hologram at once, while the new one is assigned to m_Visual only when
        /// the coroutine finishes, so m_Visual is null in between.
        /// </summary>
        private void RecreateVisual()
        {
            if (m_Visual != null)
            {
                Destroy(m_Visual);
                m_Visual = null;
            }

            StartCoroutine(CreateVisual((GameObject visual) => m_Visual = visual));
        }

        void ShowVisualRenderers(bool show)
        {
            // A visual that is not created yet or could not be built has nothing to show or hide.
            if (m_Visual == null)
                return;

            // Toggles every renderer in the hologram, including those of nested glTF scenes.
            Renderer[] renderers = m_Visual.GetComponentsInChildren<Renderer>();

            if (renderers != null && renderers.Length > 0)
            {
                foreach (Renderer renderer in renderers)
                    renderer.enabled = show;
            }
        }

        /// <summary>
        /// Holds m_AvoidExit for three rendered frames, then clears it. If the coroutine is stopped
        /// by a new snap, the new run sets the flag again.
        /// </summary>
        private System.Collections.IEnumerator AvoidExitDirectlyAfterSnap()
        {
            m_AvoidExit = true;
            yield return null;
            yield return null;
            yield return null;
            m_AvoidExit = false;
        }
    }
}
