using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.AssetManagment;
using WorldBuilder.Signals;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// This class serves as a base class for interactable pieces of data.
    /// </summary>
    public abstract class ValueInteractableData : DataComponentBase
    {
        [Serializable]
        public enum ModelSources { Asset, Object }

        #region Fields

        ///
        /// Serialized
        ///

        /// <summary>
        /// Is the model are an asset or a world object?
        /// </summary>
        [JsonProperty("ModelSource")]
        protected ModelSources m_ModelSource = ModelSources.Asset;

        /// <summary>
        /// The current value [0.0 - 1.0] of the component.
        /// </summary>
        [JsonProperty("Value")]
        protected float m_Value = 0.5f;

        /// <summary>
        /// The signal connector for the value. Uses float signals
        /// </summary>
        [JsonProperty("ValueSignalConnector")]
        protected SignalConnector m_ValueSignalConnector = new SignalConnector(SignalTypes.Float, SignalTypes.Float);

        /// <summary>
        /// The GUID for the model asset used for the lever. Should be stored as a string since Guids are not serializeable.
        /// </summary>
        [JsonProperty("ModelAssetGuid")]
        protected string m_ModelAssetGuid = null;

        /// <summary>
        /// The model position of the lever.
        /// </summary>
        [JsonProperty("ModelPosition")]
        protected Vector3 m_ModelPosition = Vector3.zero;

        /// <summary>
        /// The model rotation of the lever.
        /// </summary>
        [JsonProperty("ModelRotation")]
        protected Vector3 m_ModelRotation = Vector3.zero;

        /// <summary>
        /// The model scale of the lever.
        /// </summary>
        [JsonProperty("ModelScale")]
        protected Vector3 m_ModelScale = Vector3.one;

        /// <summary>
        /// GUID for the world object this interactable is referring to
        /// </summary>
        [JsonProperty("ObjectGuid")]
        protected string m_ObjectGuid = "";

        ///
        /// Other
        ///

        /// <summary>
        /// Mesh filter used if there's no model for this lever.
        /// </summary>
        [JsonIgnore]
        protected MeshFilter m_MeshFilter = null;

        /// <summary>
        /// Mesh renderer used if there's no model for this lever.
        /// </summary>
        [JsonIgnore]
        protected MeshRenderer m_MeshRenderer = null;

        /// <summary>
        /// The moveable visual part of the lever.
        /// </summary>
        [JsonIgnore]
        protected Transform m_Handle = null;

        /// <summary>
        /// Parent of the moveable visual part of the value interactable.
        /// </summary>
        [JsonIgnore]
        protected Transform m_Visuals = null;

        /// <summary>
        /// The world object set as a handle for this value interactable.
        /// </summary>
        [JsonIgnore]
        protected Transform m_ObjectTransform = null;

        /// <summary>
        /// Coroutine used for awaiting further intialization of the value interactable.
        /// </summary>
        [JsonIgnore]
        protected Coroutine m_SetObjectCoroutine = null;

        /// <summary>
        /// Default model color of the lever if it has no model.
        /// </summary>
        [JsonIgnore]
        protected Color m_DefaultModelColor = Color.gray;

        /// <summary>
        /// Name of the game object used as the parent to the moveable visual part of the lever.
        /// </summary>
        [JsonIgnore]
        protected const string VISUALS_GAME_OBJECT_NAME = "Visuals";

        /// <summary>
        /// Name of the game object used as the handle visual part of the lever.
        /// </summary>
        [JsonIgnore]
        protected const string HANDLE_GAME_OBJECT_NAME = "Handle";
        #endregion

        #region Properties
        /// <summary>
        /// The current value [0.0 - 1.0] of the component.
        /// </summary>
        [JsonIgnore]
        public float Value => m_Value;

        /// <summary>
        /// The signal connector for the value. Uses float signals
        /// </summary>
        [JsonIgnore]
        public SignalConnector ValueSignalConnector => m_ValueSignalConnector;

        /// <summary>
        /// GUID for the model asset used for the lever. Should be stored as a string since Guids are not serializeable.
        /// </summary>
        [JsonIgnore]
        public string ModelAssetGuid => m_ModelAssetGuid;

        /// <summary>
        /// The model position of the lever.
        /// </summary>
        [JsonIgnore]
        public Vector3 ModelPosition => m_ModelPosition;

        /// <summary>
        /// The model rotation of the lever.
        /// </summary>
        [JsonIgnore]
        public Vector3 ModelRotation => m_ModelRotation;

        /// <summary>
        /// The model scale of the lever.
        /// </summary>
        [JsonIgnore]
        public Vector3 ModelScale => m_ModelScale;

        /// <summary>
        /// GUID for the world object this interactable is referring to.
        /// </summary>
        [JsonIgnore]
        public string ObjectGuid => m_ObjectGuid;

        /// <summary>
        /// Model source of the value interactable.
        /// </summary>
        [JsonIgnore]
        public ModelSources ModelSource => m_ModelSource;
        #endregion

        #region Unity API
        private void Awake()
        {
            Init();
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Initializes the possible game objects for a value interactable.
        /// </summary>
        protected virtual void Init()
        {
            // Destroy is deferred to the end of the frame, so the old children are still present
            // and still counted under transform for the rest of this frame.
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            gameObject.layer = INTERACTABLE_LAYER;

            GameObject visualsGo = new GameObject();
            visualsGo.name = VISUALS_GAME_OBJECT_NAME;
            m_Visuals = visualsGo.transform;
            m_Visuals.parent = transform;
            m_Visuals.localRotation = Quaternion.identity;

            // Position goes on m_Visuals, not on the handle. That is why it can be applied here
            // before any handle exists, while rotation and scale wait for one.
            ApplyModelPosition(m_ModelPosition);
        }

        /// <summary>
        /// Init runs again here, so the Visuals object built in Awake is destroyed and rebuilt, and
        /// m_ModelPosition as read from the saved data is applied to the new one.
        /// </summary>
        public override void AfterDeserialization()
        {
            Init();
            // Removing the handler before adding it keeps exactly one subscription when
            // AfterDeserialization runs more than once on the same instance. Without it, each
            // incoming float would call ChangeValue several times.
            m_ValueSignalConnector.IncomingFloatActions -= ChangeValueFromSignal;
            m_ValueSignalConnector.IncomingFloatActions += ChangeValueFromSignal;

            m_ValueSignalConnector.Setup();
        }

        public override List<string> GetAssetReferences()
        {
            List<string> assets = new List<string>();

            // Only a GUID that parses and is not Guid.Empty counts as a reference. SetModelAsset
            // stores Guid.Empty's text when it falls back to the cube, and that text is filtered
            // out here.
            if (!string.IsNullOrEmpty(m_ModelAssetGuid)
                && Guid.TryParse(m_ModelAssetGuid, out Guid guid)
                && guid != Guid.Empty)
            {
                assets.Add(m_ModelAssetGuid);
            }

            // Returns null, not an empty list, when there is no usable model asset. Callers must
            // handle null.
            return assets.Count > 0 ? assets : null;
        }

        /// <summary>
        /// Changes the value of the value interactable and signals if the component has a signal connector that can signal floats.
        /// </summary>
        /// <param name="value">Value to change to.</param>
        public virtual void ChangeValue(float value)
        {
            m_Value = value;

            m_ValueSignalConnector?.SetFloat(m_Value, true);
        }

        /// <summary>
        /// Changes the model position of the value interactable and reset the value.
        /// </summary>
        /// <param name="newPosition">New position of the visual part of the value interactable.</param>
        public void ChangeModelPosition(Vector3 newPosition)
        {
            m_ModelPosition = newPosition;
            ApplyModelPosition(m_ModelPosition);
            // Calls ChangeValue with the unchanged value so its effects run again after the
            // transform change: the signal is resent, and any override of ChangeValue reapplies
            // the value to the moved handle.
            ChangeValue(m_Value);
        }

        /// <summary>
        /// Changes the model rotation of the value interactable and reset the value.
        /// </summary>
        /// <param name="newRotation">New rotation of the visual part of the value interactable.</param>
        public void ChangeModelRotation(Vector3 newRotation)
        {
            // Each Euler component must lie in [-180, 180], bounds included. Out-of-range input is
            // dropped silently and nothing changes. For example, (0, 190, 0) is ignored, while (0,
            // 180, 0) is accepted.
            if (newRotation.x < -180 || newRotation.x > 180 || newRotation.y < -180 || newRotation.y > 180 ||
                newRotation.z < -180 || newRotation.z > 180)
            {
                return;
            }

            m_ModelRotation = newRotation;
            // ApplyModelRotation and ApplyModelScale write to m_Handle, so a handle must already
            // exist when these are called.
            ApplyModelRotation(m_ModelRotation);
            ChangeValue(m_Value);
        }

        /// <summary>
        /// Changes the model scale of the value interactable and reset the value.
        /// </summary>
        /// <param name="newScale">New scale of the visual part of the value interactable.</param>
        public void ChangeModelScale(Vector3 newScale)
        {
            m_ModelScale = newScale;
            ApplyModelScale(m_ModelScale);
            ChangeValue(m_Value);
        }

        /// <summary>
        /// Changes the value interactable's handle to the world object with the provided GUID.
        /// </summary>
        /// <param name="id">GUID of the world object to set as the new handle.</param>
        /// <param name="errorMessage">Error message if the new object GUID is invalid.</param>
        public virtual void ChangeObjectGuid(Guid id, out string errorMessage)
        {
            // An empty id means "no object handle". The previously linked world object, if it can
            // still be found, is released back to the scene before the references are cleared.
            if (id == Guid.Empty)
            {
                if (Guid.TryParse(m_ObjectGuid, out Guid oldId))
                {
                    ObjectIdentifierData objectData = ObjectManager.Instance.GetObjectIdentifierData(oldId);
                    if (objectData != null)
                    {
                        DisconnectLocationObjectHandle(objectData);
                    }
                }

                m_Handle = null;
                m_ObjectGuid = null;

                errorMessage = null;
            }
            else
            {
                // Failures are reported through errorMessage, and m_ObjectGuid is left as it was.
                // A null message also comes back when the model source is not Object or the object
                // is not found.
                errorMessage = TrySetLocationObjectAsHandle(id.ToString(), true);
            }
        }

        /// <summary>
        /// Changes the value interactable's model to the asset with the provided GUID.
        /// </summary>
        /// <param name="modelAssetGuid">GUID of the asset to set as the handle's new model.</param>
        public virtual void SetModelAsset(Guid modelAssetGuid)
        {
            // The old handle is destroyed first in every branch, so only one Handle child exists
            // under m_Visuals afterwards.
            if (m_Handle != null)
            {
                Destroy(m_Handle.gameObject);
            }

            if (modelAssetGuid == Guid.Empty)
            {
                // Guid.Empty is stored as text rather than null, and the default cube is used
                // instead of an asset.
                m_ModelAssetGuid = modelAssetGuid.ToString();
                SetDefaultModel();
            }
            else
            {
                GameObject refPrefab = this.GetObjectFromAssetGuid<GameObject>(modelAssetGuid);
                // If the asset cannot be resolved, the stored GUID is reset to empty so later
                // loads do not keep asking for the missing asset.
                if (refPrefab == null)
                {
                    m_ModelAssetGuid = Guid.Empty.ToString();
                    SetDefaultModel();
                }
                else
                {
                    GameObject model = Instantiate(refPrefab, m_Visuals);
                    model.name = HANDLE_GAME_OBJECT_NAME;
                    m_Handle = model.transform;

                    // Scale and rotation are applied only after m_Handle points at the new
                    // instance, because both setters write to m_Handle.
                    ApplyModelScale(m_ModelScale);
                    ApplyModelRotation(m_ModelRotation);

                    m_ModelAssetGuid = modelAssetGuid.ToString();

                    SetHandleRigidbodyProperties();

                    // The layer is set on the whole hierarchy from this object down, which
                    // includes the newly created handle under Visuals.
                    SetLayer(gameObject, INTERACTABLE_LAYER);
                }
            }
        }

        /// <summary>
        /// Sets a cube mesh as the value interactable's model.
        /// </summary>
        public virtual void SetDefaultModel()
        {
            // A new material is created on every call and assigned as sharedMaterial, so each
            // default cube has its own material instance.
            Material modelMat = MaterialHelper.CreateURPLitMaterial();
            modelMat.name = "ZoneMaterial";
            MaterialHelper.SetSurfaceType(modelMat, MaterialHelper.SurfaceType.Opaque);
            modelMat.SetColor("_BaseColor", m_DefaultModelColor);

            GameObject handle = new GameObject(HANDLE_GAME_OBJECT_NAME);
            handle.transform.parent = m_Visuals;
            m_Handle = handle.transform;
            m_MeshFilter = handle.AddComponent<MeshFilter>();
            m_MeshRenderer = handle.AddComponent<MeshRenderer>();
            m_MeshRenderer.sharedMaterial = modelMat;

            // The cube sits at the origin of Visuals. Its placement comes from
            // m_Visuals.localPosition, not from the handle.
            m_Handle.transform.localPosition = Vector3.zero;

            ApplyModelScale(m_ModelScale);
            ApplyModelRotation(m_ModelRotation);

            SetHandleRigidbodyProperties();

            SetLayer(gameObject, INTERACTABLE_LAYER);
        }

        /// <summary>
        /// Set the model of the handle with the asset with the provided GUID string. Is mapped to
        /// <see cref="SetModelAsset(Guid)"/>.
        /// </summary>
        /// <param name="guidString">GUID string of the asset.</param>
        public void SetModelAsset(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                SetModelAsset(Guid.Empty);
            }
            else SetModelAsset(Guid.Parse(guidString));
        }

        /// <summary>
        /// Changes the display method of the visual part of the value interactable.
        /// </summary>
        /// <param name="modelSource">The source of the model.</param>
        public void ChangeModelSource(ModelSources modelSource)
        {
            // The source is stored before the handle is built, because
            // TrySetLocationObjectAsHandle does nothing unless the source is already Object.
            m_ModelSource = modelSource;
            if (modelSource == ModelSources.Object)
            {
                // A world object already attached is given back to the scene, not destroyed.
                ReleaseHandle();

                TrySetLocationObjectAsHandle(m_ObjectGuid, true);
            }
            else if (modelSource == ModelSources.Asset)
            {
                {
                    // The world object is released back to the scene before the asset model
                    // replaces it.
                    ObjectIdentifierData objectData = ObjectManager.Instance.GetObjectIdentifierData(m_ObjectGuid);
                    DisconnectLocationObjectHandle(objectData);
                }

                SetModelAsset(m_ModelAssetGuid);
            }
        }
        #endregion

        #region Protected Functions
        /// <summary>
        /// Delegate function to change the value from a float signal connector.
        /// </summary>
        /// <param name="oldValue">Signal connector's old value.</param>
        /// <param name="newValue">Signal connector's new value.</param>
        protected void ChangeValueFromSignal(float oldValue, float newValue)
        {
            ChangeValue(newValue);
        }

        /// <summary>
        /// Sets the model as either the asset or the object depending on the model source.
        /// </summary>
        protected void SetModel()
        {
            if (m_ModelSource == ModelSources.Asset)
                SetModelAsset(m_ModelAssetGuid);
            else if (m_ModelSource == ModelSources.Object)
            {
                // The guard stops a second retry coroutine from starting while one is already
                // waiting for the object.
                if (m_SetObjectCoroutine == null)
                    m_SetObjectCoroutine = StartCoroutine(SetObjectCoroutine());
            }
        }

        protected abstract void SetPositionToObjectPosition(ObjectIdentifierData objectInLocation);

        /// <summary>
        /// Try to get the world object with the provided GUID and set it as the handle visual part of the value interactable.
        /// </summary>
        /// <param name="objectGuid">GUID of the world object to set as the handle.</param>
        /// <returns>An error string if the GUID is invalid</returns>
        protected virtual string TrySetLocationObjectAsHandle(string objectGuid, bool setPosToObjectPos = false)
        {
            // This returns null, meaning no error, both on success and when nothing can be done:
            // the source is not Object or the object is not found.
            if (m_ModelSource != ModelSources.Object)
            {
                return null;
            }

            ObjectIdentifierData objectInLocation = ObjectManager.Instance.GetObjectIdentifierData(objectGuid);

            if (objectInLocation == null)
            {
                return null;
            }

            // The object and its direct children must all be on the default layer. Grandchildren
            // are not checked.
            if (!AreAllChildrenOnLayer(objectInLocation.gameObject, DEFAULT_LAYER))
            {
                return @"Tried to set non-default-layer object as a handle for a value interactable. This is not allowed.";
            }

            // An object whose parent GUID parses to a non-empty value is a child of another object
            // and is refused.
            if (Guid.TryParse(objectInLocation.ParentGuidAsString, out Guid parentId)
                && parentId != Guid.Empty)
            {
                return @"Tried to set a child object as a handle for a value interactable. This is not allowed.";
            }

            // The GUID is recorded only after every check has passed.
            m_ObjectGuid = objectGuid;

            ReleaseHandle();

            // Positioning happens before reparenting, so the derived class sees the object where
            // it stood in the world.
            if (setPosToObjectPos)
            {
                SetPositionToObjectPosition(objectInLocation);
            }

            objectInLocation.transform.SetParent(m_Visuals);
            m_Handle = objectInLocation.transform;
            m_ObjectTransform = objectInLocation.transform;
            // Turns off parent reconstruction while the object belongs to this interactable.
            // DisconnectLocationObjectHandle turns it back on.
            objectInLocation.SetReconstructParent(false);

            SetHandleRigidbodyProperties();

            // This moves the handle onto the interactable layer. It is moved back to the default
            // layer on disconnect, so it can pass the layer check again next time.
            SetLayer(gameObject, INTERACTABLE_LAYER);

            return null;
        }

        /// <summary>
        /// Delegate function that handles when the value of the value interactable has changed.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        protected void OnValueChanged(float newValue)
        {
            m_Value = newValue;

            m_ValueSignalConnector?.SetFloat(m_Value, true);
        }

        /// <summary>
        /// Generates a cube mesh with the provided dimenstions.
        /// </summary>
        /// <param name="width">The side's x sultion.</param>
        /// <param name="height">The side's y solution.</param>
        /// <param name="depth">The side's z solution.</param>
        /// <returns>A cube mesh as a Unity Mesh.</returns>
        protected Mesh GenerateCubeMesh(float width, float height, float depth)
        {
            // A negative size is turned into a positive half-extent, so the cube is never
            // inside-out. For example, width -2 gives widthHalf 1, the same as width 2.
            float widthHalf = width / 2;
            float heightHalf = height / 2;
            float depthHalf = depth / 2;

            if (width < 0) widthHalf *= -1;
            if (height < 0) heightHalf *= -1;
            if (depth < 0) depthHalf *= -1;

            Vector3 p0 = new Vector3(-widthHalf, heightHalf, -depthHalf);
            Vector3 p1 = new Vector3(widthHalf, heightHalf, -depthHalf);
            Vector3 p2 = new Vector3(widthHalf, -heightHalf, -depthHalf);
            Vector3 p3 = new Vector3(-widthHalf, -heightHalf, -depthHalf);

            Vector3 p4 = new Vector3(-widthHalf, heightHalf, depthHalf);
            Vector3 p5 = new Vector3(-widthHalf, -heightHalf, depthHalf);
            Vector3 p6 = new Vector3(widthHalf, -heightHalf, depthHalf);
            Vector3 p7 = new Vector3(widthHalf, heightHalf, depthHalf);

            Vector3 p8 = new Vector3(widthHalf, heightHalf, -depthHalf);
            Vector3 p9 = new Vector3(widthHalf, heightHalf, depthHalf);
            Vector3 p10 = new Vector3(widthHalf, -heightHalf, depthHalf);
            Vector3 p11 = new Vector3(widthHalf, -heightHalf, -depthHalf);

            Vector3 p12 = new Vector3(-widthHalf, heightHalf, depthHalf);
            Vector3 p13 = new Vector3(-widthHalf, heightHalf, -depthHalf);
            Vector3 p14 = new Vector3(-widthHalf, -heightHalf, -depthHalf);
            Vector3 p15 = new Vector3(-widthHalf, -heightHalf, depthHalf);

            Vector3 p16 = new Vector3(-widthHalf, heightHalf, depthHalf);
            Vector3 p17 = new Vector3(widthHalf, heightHalf, depthHalf);
            Vector3 p18 = new Vector3(widthHalf, heightHalf, -depthHalf);
            Vector3 p19 = new Vector3(-widthHalf, heightHalf, -depthHalf);

            Vector3 p20 = new Vector3(-widthHalf, -heightHalf, depthHalf);
            Vector3 p21 = new Vector3(-widthHalf, -heightHalf, -depthHalf);
            Vector3 p22 = new Vector3(widthHalf, -heightHalf, -depthHalf);
            Vector3 p23 = new Vector3(widthHalf, -heightHalf, depthHalf);

            // There are 24 vertices, four per face and none shared, so each face gets its own flat
            // normal and sharp edges.
            Vector3[] Vertices =
            {
                p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18, p19, p20, p21, p22, p23
            };

            // There are two triangles per face, each using that face's four consecutive vertices,
            // in face order -z, +z, +x, -x, +y, -y.
            int[] Triangles =
            {
                0, 1, 2,    2, 3, 0,
                4, 5, 6,    6, 7, 4,
                8, 9, 10,   10, 11, 8,
                12, 13, 14, 14, 15, 12,
                16, 17, 18, 18, 19, 16,
                20, 21, 22, 22, 23, 20
            };

            // Normals are listed in the same face order as the vertices, four entries per face.
            Vector3[] Normals =
            {
                new Vector3(0, 0, -1),
                new Vector3(0, 0, -1),
                new Vector3(0, 0, -1),
                new Vector3(0, 0, -1),

                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),

                new Vector3(1, 0, 0),
                new Vector3(1, 0, 0),
                new Vector3(1, 0, 0),
                new Vector3(1, 0, 0),

                new Vector3(-1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(-1, 0, 0),

                new Vector3(0, 1, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, 1, 0),

                new Vector3(0, -1, 0),
                new Vector3(0, -1, 0),
                new Vector3(0, -1, 0),
                new Vector3(0, -1, 0),
            };

            Mesh mesh = new Mesh();
            mesh.vertices = Vertices;
            mesh.triangles = Triangles;
            mesh.normals = Normals;

            return mesh;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Sets the rigidbody property on the handle for trigger detection with the socket.
        /// </summary>
        private void SetHandleRigidbodyProperties()
        {
            // An existing Rigidbody is reused rather than duplicated.
            Rigidbody rigidbody = m_Handle.gameObject.GetComponent<Rigidbody>();
            if (rigidbody == null)
                rigidbody = m_Handle.gameObject.AddComponent<Rigidbody>();

            rigidbody.useGravity = false;
            rigidbody.interpolation = RigidbodyInterpolation.None;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            // The body is kinematic and ignores gravity, so physics never moves the handle. It
            // still takes part in trigger detection, and scripts move it directly.
            rigidbody.isKinematic = true;
        }

        /// <summary>
        /// Recursive function to set the layer of the input game object's children.
        /// </summary>
        /// <param name="go">Game object whose children's layers will reset.</param>
        /// <param name="layer">New layer for the children.</param>
        private void SetLayer(GameObject go, int layer)
        {
            // Sets the layer on the whole subtree, not only on direct children.
            go.layer = layer;
            int childCount = go.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                SetLayer(child, layer);
            }
        }

        /// <summary>
        /// Apply the input model position to the visual part of the value interactable.
        /// </summary>
        /// <param name="modelPosition">The input position.</param>
        private void ApplyModelPosition(Vector3 modelPosition)
        {
            m_Visuals.localPosition = modelPosition;
        }

        /// <summary>
        /// Apply the input model rotation to the visual part of the value interactable.
        /// </summary>
        /// <param name="modelRotation">The input rotation.</param>
        private void ApplyModelRotation(Vector3 modelRotation)
        {
            m_Handle.localRotation = Quaternion.Euler(modelRotation);
        }

        /// <summary>
        /// Apply the input model scale to the visual part of the value interactable.
        /// </summary>
        /// <param name="modelScale">The input scale.</param>
        private void ApplyModelScale(Vector3 modelScale)
        {
            m_Handle.localScale = modelScale;
        }

        /// <summary>
        /// Returns if the top-level game object and all it's children are on the given layer.
        /// </summary>
        /// <param name="go">The top-level game object to check.</param>
        /// <param name="layer">The given layer.</param>
        /// <returns> If the top-level game object and all it's children are on the given layer.</returns>
        private bool AreAllChildrenOnLayer(GameObject go, int layer)
        {
            if (go.layer != layer)
                return false;

            int childCount = go.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                if (child.layer != layer)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns if the game object or its children has and ObjectIdentifierData component on it.
        /// </summary>
        /// <param name="go">Game object to check. Checks itself if 'checkGameObjectItself' is true.</param>
        /// <param name="checkGameObjectItself">If the parent game object itself should also be checked.</param>
        /// <returns>If an ObjectIdentifierData component was found.</returns>
        private bool CheckForObjectIdentifierInChildren(GameObject go, bool checkGameObjectItself = false)
        {
            // Only direct children are checked, and the object itself only when
            // checkGameObjectItself is true.
            if (checkGameObjectItself)
            {
                ObjectIdentifierData objIdComp = go.GetComponent<ObjectIdentifierData>();
                if (objIdComp != null)
                    return true;
            }

            int childCount = go.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                ObjectIdentifierData objIdComp = child.GetComponent<ObjectIdentifierData>();
                if (objIdComp != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// An existing handle that is a world object is given back to the scene. Any other
        /// handle, such as an asset instance or the cube, is destroyed.
        /// </summary>
        private void ReleaseHandle()
        {
            if (m_Handle != null)
            {
                ObjectIdentifierData objIdComp = m_Handle.gameObject.GetComponent<ObjectIdentifierData>();
                if (objIdComp != null)
                {
                    DisconnectLocationObjectHandle(objIdComp);
                }
                else
                    Destroy(m_Handle.gameObject);
            }
        }

        private void DisconnectLocationObjectHandle(ObjectIdentifierData handleObject)
        {
            // A null object is ignored, so callers may pass a failed lookup straight in.
            if (handleObject == null)
            {
                return;
            }

            handleObject.SetParent(null);
            handleObject.SetReconstructParent(true);

            // The layer is reset on the whole subtree, so the object can pass the layer check if
            // it is chosen as a handle again.
            SetLayer(handleObject.gameObject, DEFAULT_LAYER);

            m_Handle = null;
        }

        /// <summary>
        /// If the location object is being loading to the handle just after this object
        /// is deserialized, the coroutine will make sure the location object is loaded
        /// before initializing.
        /// </summary>
        /// <returns>Coroutine iterator.</returns>
        protected IEnumerator SetObjectCoroutine()
        {
            // There is nothing to wait for when the stored GUID is missing, malformed or empty.
            if (!Guid.TryParse(m_ObjectGuid, out Guid objectGuid)
                || objectGuid == Guid.Empty)
            {
                yield break;
            }

            // Retries once per frame, because the world object may load after this component is
            // deserialized. A successful attach, a refused object or a switch away from the Object
            // source ends the loop.
            while (m_ObjectTransform == null && m_ModelSource == ModelSources.Object)
            {
                if (TrySetLocationObjectAsHandle(m_ObjectGuid) != null)
                    break;
                yield return null;
            }

            // Clearing the field lets SetModel start a new wait later.
            m_SetObjectCoroutine = null;
        }
        #endregion
    }
}
