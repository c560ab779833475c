// Stand-in for UnityEngine.Renderer / MeshRenderer / SpriteRenderer / Sprite / SortingLayer (Unity engine):
// renderers hold material slots and draw settings and report their world bounds; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Base of the renderer components: material slots, draw settings and world-space bounds.
    /// </summary>
    public class Renderer : Component
    {
        #region Properties
        /// <summary>
        /// Whether the renderer draws.
        /// </summary>
        public bool enabled { get; set; } = true;

        /// <summary>
        /// The first material slot as assigned (possibly shared with other renderers).
        /// </summary>
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        /// <summary>
        /// A copy of the material slots as assigned.
        /// </summary>
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        /// <summary>
        /// This renderer's own first material: the first read copies the assigned material (or creates a new
        /// one when there is none) into the slot; later reads return that copy.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                return Instance(0);
            }
            set => sharedMaterial = value;
        }

        /// <summary>
        /// A copy of the slots, each made this renderer's own material first (as for material); assign an array
        /// to replace all slots.
        /// </summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                    Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }

        /// <summary>
        /// World-space bounds: the local bounds transformed by this object's transform.
        /// </summary>
        public Bounds bounds => WorldBounds.FromLocal(transform, LocalBounds());

        /// <summary>
        /// Whether the renderer casts shadows (On by default).
        /// </summary>
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        /// <summary>
        /// Name of the sorting layer ("Default" by default).
        /// </summary>
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>
        /// Order within the sorting layer.
        /// </summary>
        public int sortingOrder { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The local bounds: those of the mesh in the MeshFilter on the same object (zero size without one).
        /// </summary>
        internal virtual Bounds LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter == null ? null : filter.sharedMesh;
            return mesh == null ? new Bounds(Vector3.zero, Vector3.zero) : mesh.bounds;
        }

        private Material Instance(int slot)
        {
            Material current = m_Materials[slot];
            if (current == null || !m_Instances.Contains(current))
            {
                Material copy = current == null ? new Material((Shader)null) : (Material)current.CloneObject();
                if (current != null)
                    copy.name = current.name + " (Instance)";
                m_Instances.Add(copy);
                m_Materials[slot] = copy;
            }
            return m_Materials[slot];
        }

        /// <summary>
        /// The clone gets its own slot array and shares the materials; it has made no instances yet.
        /// </summary>
        internal override Object CloneObject()
        {
            Renderer clone = (Renderer)base.CloneObject();
            clone.m_Materials = (Material[])m_Materials.Clone();
            clone.m_Instances = new HashSet<Material>(ReferenceEqualityComparer.Instance);
            return clone;
        }
        #endregion

        #region Fields
        private Material[] m_Materials = new Material[0];
        private HashSet<Material> m_Instances = new HashSet<Material>(ReferenceEqualityComparer.Instance);
        #endregion
    }

    /// <summary>
    /// Renders the mesh of the MeshFilter on the same object; added by script it has one empty material slot.
    /// </summary>
    public class MeshRenderer : Renderer
    {
        private MeshRenderer()
        {
            sharedMaterials = new Material[1];
        }
    }

    /// <summary>
    /// Renders a sprite, tinted by color.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        #region Properties
        /// <summary>
        /// The sprite drawn (null for none).
        /// </summary>
        public Sprite sprite { get; set; }

        /// <summary>
        /// Tint color (white by default).
        /// </summary>
        public Color color { get; set; } = Color.white;
        #endregion

        #region Methods
        /// <summary>
        /// The sprite's rectangle in units (pixels / pixelsPerUnit) around its pivot, in the XY plane.
        /// </summary>
        internal override Bounds LocalBounds()
        {
            if (sprite == null)
                return new Bounds(Vector3.zero, Vector3.zero);
            float w = sprite.rect.width / sprite.pixelsPerUnit;
            float h = sprite.rect.height / sprite.pixelsPerUnit;
            Vector3 center = new Vector3(w * 0.5f - sprite.pivot.x / sprite.pixelsPerUnit,
                                         h * 0.5f - sprite.pivot.y / sprite.pixelsPerUnit, 0f);
            return new Bounds(center, new Vector3(w, h, 0f));
        }
        #endregion
    }

    /// <summary>
    /// A rectangle of a texture drawn by a SpriteRenderer.
    /// </summary>
    public sealed class Sprite : Object
    {
        #region Properties
        /// <summary>
        /// The source texture.
        /// </summary>
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The area of the texture used, in pixels.
        /// </summary>
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot in pixels from the rectangle's bottom-left corner (as Unity reports it).
        /// </summary>
        public Vector2 pivot { get; private set; }

        /// <summary>
        /// Texture pixels per world unit.
        /// </summary>
        public float pixelsPerUnit { get; private set; }
        #endregion

        #region Methods
        private Sprite()
        {
        }

        /// <summary>
        /// Creates a sprite from a texture area, a pivot given in 0..1 of the area, and pixels per unit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
        #endregion
    }

    /// <summary>
    /// Sorting layers, identified by a stable id per name ("Default" is 0).
    /// </summary>
    public static class SortingLayer
    {
        #region Methods
        /// <summary>
        /// The id of the named layer; a name not seen before gets the next free id.
        /// </summary>
        public static int NameToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Ids.Count;
                s_Ids.Add(name, id);
            }
            return id;
        }
        #endregion

        #region Fields
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int> { { "Default", 0 } };
        #endregion
    }
}
