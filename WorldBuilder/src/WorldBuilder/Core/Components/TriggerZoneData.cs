/*
 * Builds a box-shaped trigger volume whose width, height and depth are serialized, and shows it as
 * a child object that holds a generated cube mesh, a trigger BoxCollider and, unless a subclass
 * turns it off, a translucent renderer. Placing the zone or deserializing it starts the Initialize
 * coroutine. That coroutine makes the Rigidbody kinematic, destroys any existing first child, sets
 * up the signal connector, waits for the new visual and then applies the stored size to the mesh
 * and the collider. When another collider enters, the zone raises a short-lived triggered flag,
 * runs an optional callback and can pass the entering object's identifier to the signal connector.
 * Materials are cached in a static dictionary keyed by color, so zones with the same color share
 * one material.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using WorldBuilder.AssetManagment;
using WorldBuilder.Signals;


namespace WorldBuilder.Core.Components
{
    public class TriggerZoneData : DataComponentBase
    {
        [JsonProperty("Width")] private float m_Width = 1.0f;
        [JsonProperty("Height")] private float m_Height = 1.0f;
        [JsonProperty("Depth")] private float m_Depth = 1.0f;
        /// <summary>
        /// Default zone color: red at 0.35 alpha. The Color property returns it unless a subclass
        /// overrides that property.
        /// </summary>
        [JsonIgnore] protected readonly static Color m_MeshColor = new Color(1, 0, 0, 0.35f);

        /// <summary>
        /// Static, so the cache is shared by every instance and subclass. Entries are added but
        /// never removed.
        /// </summary>
        [JsonIgnore] private static Dictionary<Color, Material> m_MaterialDictionary = new Dictionary<Color, Material>();

        /// <summary>
        /// Receives the entering object's identifier in OnTriggerEnter.
        /// </summary>
        [JsonProperty("ObjectSignalConnector")] protected SignalConnector m_ObjectSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Object);
        /// <summary>
        /// The child created by CreateVisual. Initialize waits until it is non-null, and the resize
        /// helpers do nothing while it is null.
        /// </summary>
        [JsonIgnore] protected GameObject m_Visual = null;
        [JsonIgnore] protected Coroutine m_InitializeCoroutine = null;
        [JsonIgnore] protected bool m_IsTriggered = false;


        [JsonIgnore] public float Width => m_Width;
        [JsonIgnore] public float Height => m_Height;
        [JsonIgnore] public float Depth => m_Depth;

        [JsonIgnore] private Rigidbody m_Rigidbody;
        [JsonIgnore] public SignalConnector ObjectSignalConnector => m_ObjectSignalConnector;

        [JsonIgnore] public virtual Color Color => m_MeshColor;
        /// <summary>
        /// Subclasses can return false to build the collider and mesh without a MeshRenderer.
        /// </summary>
        [JsonIgnore] protected virtual bool HasRenderer => true;

        [JsonIgnore] protected System.Action m_OnTriggerEnterAction;

        //=====================================================

        public void OnPlace()
        {
            // OnPlace and AfterDeserialization start the same Initialize coroutine.
            StartCoroutine(Initialize());
        }


        protected virtual void Update()
        {
            // OnTriggerEnter sets the flag and the next Update of this component clears it, so
            // IsTriggered reports an entry only briefly.
            if (m_IsTriggered)
                m_IsTriggered = false;
        }

        public override void AfterDeserialization()
        {
            StartCoroutine(Initialize());
        }

        //========================================================

        public override List<string> GetAssetReferences()
        {
            // Returns null, not an empty list.
            return null;
        }

        /// <summary>
        /// Stores the full extents and rebuilds both the mesh and the collider from them. For
        /// example, size (2,1,4) gives mesh corners at ±1, ±0.5, ±2 and a collider size of (2,1,4).
        /// </summary>
        public void ChangeSize(Vector3 size)
        {
            m_Width = size.x;
            m_Height = size.y;
            m_Depth = size.z;
            RegenerateCubeMesh();
            ResizeCollider();
        }

        /// <summary>
        /// Replaces any earlier callback; only one is held at a time.
        /// </summary>
        public void SetOnTriggerEnterFunction( System.Action action)
        {
            m_OnTriggerEnterAction = action;
        }

        public bool IsTriggered()
        {
            return m_IsTriggered;
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            // Unity still sends trigger messages to disabled components, so this check is needed
            // for disabling to silence the zone.
            if (!this.enabled)
                return;
            m_IsTriggered = true;
            m_OnTriggerEnterAction?.Invoke();
            // Searches the entering collider's object and its ancestors.
            var objectIdentifier = other.GetComponentInParent<ObjectIdentifierData>();
            const int k_NetworkObjectLayer = 26;
            const int k_XRHandLayer = 30;
            // The connector is also called for colliders on either listed layer even when no
            // identifier was found, in which case it receives null.
            if(objectIdentifier != null || other.gameObject.layer == k_NetworkObjectLayer || other.gameObject.layer == k_XRHandLayer)
                m_ObjectSignalConnector.SetObject(objectIdentifier);
        }

        protected IEnumerator Initialize()
        {
            m_Rigidbody = this.AddOrGetComponent<Rigidbody>();
            // A kinematic body lets the zone receive trigger events without physics moving it.
            m_Rigidbody.isKinematic = true;

            // An existing first child is taken as an earlier visual and destroyed, so only the
            // freshly built one remains.
            if (transform.childCount > 0)
                m_Visual = transform.GetChild(0).gameObject;

            if (m_Visual != null)
            {
                // Destroy takes effect at the end of the frame, so the old child may briefly
                // coexist with the new one.
                GameObject.Destroy(m_Visual);
                m_Visual = null;
            }
            m_ObjectSignalConnector.Setup();
            // CreateVisual is virtual and reports its result through the callback. The wait also
            // covers overrides that finish only after several frames.
            StartCoroutine(CreateVisual(visual => m_Visual = visual));
            yield return new WaitUntil(() => m_Visual != null);
            // SnapFieldData instances stop here, so ChangeSize is not applied to their visual.
            if(this is SnapFieldData)
                yield break;
            // Sizes the collider to the stored dimensions, because CreateCube adds the collider
            // before any mesh exists.
            ChangeSize(new Vector3(m_Width, m_Height, m_Depth));
        }

        protected void SetColor(GameObject go)
        {
            if (go == null) return;
            Material material = null;
            // The cache key is the current Color property, so subclasses with another color get
            // their own material.
            if (!m_MaterialDictionary.TryGetValue(Color, out material))
            {
                material = MaterialHelper.CreateURPLitMaterial();
                material.name = "ZoneMaterial";
                MaterialHelper.SetSurfaceType(material, MaterialHelper.SurfaceType.Transparent);
                material.SetColor("_BaseColor", Color);
                m_MaterialDictionary.Add(Color, material);
            }
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                // The materials array is copied, edited and assigned back, which puts the shared
                // zone material into every slot of every child renderer.
                var mats = renderer.materials;
                for (int i = 0; i < renderer.materials.Length; i++)
                    mats[i] = material;
                renderer.materials = mats;
            }
        }

        protected virtual IEnumerator CreateVisual(System.Action<GameObject> setVisual)
        {
            // The default visual is built at once and reported before the coroutine yields once.
            GameObject visual = CreateCube();
            setVisual?.Invoke(visual);
            yield return null;
        }


        #region Mesh

        protected GameObject CreateCube()
        {
            GameObject visual = new GameObject("TriggerZoneVisual");
            // Identity local transform keeps the mesh centered on the zone's origin.
            visual.transform.SetParent(transform);
            visual.transform.localPosition = Vector3.zero;
            visual.transform.localRotation = Quaternion.identity;
            visual.transform.localScale = Vector3.one;

            BoxCollider collider = visual.AddComponent<BoxCollider>();
            MeshFilter meshFilter = visual.AddComponent<MeshFilter>();
            if (HasRenderer)
            {
                MeshRenderer meshRenderer = visual.AddComponent<MeshRenderer>();
                meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            }
            // Marked as a trigger so that overlaps raise OnTriggerEnter rather than physical
            // collisions.
            collider.isTrigger = true;

            meshFilter.mesh = GenerateCubeMesh();
            SetColor(visual);

            return visual;
        }

        private void RegenerateCubeMesh()
        {
            if (m_Visual == null) return;
            MeshFilter meshFilter = m_Visual.GetComponent<MeshFilter>();
            if (meshFilter == null) return;
            meshFilter.mesh = GenerateCubeMesh();
        }

        /// <summary>
        /// Builds a box centered at the origin from 24 vertices, four per face, so each face
        /// carries its own flat normal.
        /// </summary>
        private Mesh GenerateCubeMesh()
        {

            float halfWidth = m_Width / 2.0f;
            float halfHeight = m_Height / 2.0f;
            float halfDepth = m_Depth / 2.0f;
            // Negative dimensions are flipped so the half extents are positive. Width -3 gives
            // halfWidth -1.5, which becomes 1.5, so the mesh spans -1.5 to 1.5.
            if (m_Width < 0.0f) halfWidth *= -1.0f;
            if (m_Height < 0.0f) halfHeight *= -1.0f;
            if (m_Depth < 0.0f) halfDepth *= -1.0f;
            Vector3 p0 = new Vector3(-halfWidth, halfHeight, -halfDepth);
            Vector3 p1 = new Vector3(halfWidth, halfHeight, -halfDepth);
            Vector3 p2 = new Vector3(halfWidth, -halfHeight, -halfDepth);
            Vector3 p3 = new Vector3(-halfWidth, -halfHeight, -halfDepth);

            Vector3 p4 = new Vector3(-halfWidth, halfHeight, halfDepth);
            Vector3 p5 = new Vector3(-halfWidth, -halfHeight, halfDepth);
            Vector3 p6 = new Vector3(halfWidth, -halfHeight, halfDepth);
            Vector3 p7 = new Vector3(halfWidth, halfHeight, halfDepth);

            Vector3 p8 = new Vector3(halfWidth, halfHeight, -halfDepth);
            Vector3 p9 = new Vector3(halfWidth, halfHeight, halfDepth);
            Vector3 p10 = new Vector3(halfWidth, -halfHeight, halfDepth);
            Vector3 p11 = new Vector3(halfWidth, -halfHeight, -halfDepth);

            Vector3 p12 = new Vector3(-halfWidth, halfHeight, halfDepth);
            Vector3 p13 = new Vector3(-halfWidth, halfHeight, -halfDepth);
            Vector3 p14 = new Vector3(-halfWidth, -halfHeight, -halfDepth);
            Vector3 p15 = new Vector3(-halfWidth, -halfHeight, halfDepth);

            Vector3 p16 = new Vector3(-halfWidth, halfHeight, halfDepth);
            Vector3 p17 = new Vector3(halfWidth, halfHeight, halfDepth);
            Vector3 p18 = new Vector3(halfWidth, halfHeight, -halfDepth);
            Vector3 p19 = new Vector3(-halfWidth, halfHeight, -halfDepth);


            Vector3 p20 = new Vector3(-halfWidth, -halfHeight, halfDepth);
            Vector3 p21 = new Vector3(-halfWidth, -halfHeight, -halfDepth);
            Vector3 p22 = new Vector3(halfWidth, -halfHeight, -halfDepth);
            Vector3 p23 = new Vector3(halfWidth, -halfHeight, halfDepth);

            Vector3[] vertices = new Vector3[]
            {
                p0,p1,p2,p3,
                p4,p5,p6,p7,
                p8,p9,p10,p11,
                p12,p13,p14,p15,
                p16,p17,p18,p19,
                p20,p21,p22,p23
            };

            // Two triangles per face, using vertex indices 4k to 4k+3 for face k in the order of
            // the vertex array.
            int[] triangles = new int[]
            {
                0, 1, 2, 2, 3, 0,
                4, 5, 6, 6, 7, 4,
                8, 9, 10, 10, 11, 8,
                12, 13, 14, 14, 15, 12,
                16, 17, 18, 18, 19, 16,
                20, 21, 22, 22, 23, 20
            };

            // One normal per vertex, in face order: -Z, +Z, +X, -X, +Y, -Y, matching the vertex
            // groups above.
            Vector3[] normals = new Vector3[]
            {
            new Vector3 (0,0,-1), new Vector3 (0,0,-1), new Vector3 (0,0,-1), new Vector3 (0,0,-1),
            new Vector3 (0,0,1), new Vector3 (0,0,1), new Vector3 (0,0,1), new Vector3 (0,0,1),
            new Vector3 (1,0,0), new Vector3 (1,0,0), new Vector3 (1,0,0), new Vector3 (1,0,0),
            new Vector3 (-1,0,0), new Vector3 (-1,0,0), new Vector3 (-1,0,0), new Vector3 (-1,0,0),
            new Vector3 (0,1,0), new Vector3 (0,1,0), new Vector3 (0,1,0), new Vector3 (0,1,0),
            new Vector3 (0,-1,0), new Vector3 (0,-1,0), new Vector3 (0,-1,0), new Vector3 (0,-1,0)
            };

            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.normals = normals;
            return mesh;
        }

        void ResizeCollider()
        {
            if (m_Visual == null) return;
            BoxCollider collider = m_Visual.GetComponent<BoxCollider>();
            if (collider == null) return;
            // BoxCollider size is the full extent, so the raw dimensions are used rather than the
            // half values from the mesh.
            Vector3 size = new Vector3
            {
                x = m_Width,
                y = m_Height,
                z = m_Depth
            };
            collider.size = size;
        }
        #endregion


    }

}
