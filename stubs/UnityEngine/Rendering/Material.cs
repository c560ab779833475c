// Stand-in for UnityEngine.Shader / Material (Unity engine): a shader is a named object; a material stores its
// shader properties (floats, colors, textures) and keywords as plain values. There is no shader source here, so
// a material "has" exactly the properties that were set on it.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// A named shader; also hands out stable ids for property names.
    /// </summary>
    public sealed class Shader : Object
    {
        #region Methods
        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The shader with that name (the same object for the same name); null for a null or empty name.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (!s_Shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader(name);
                s_Shaders.Add(name, shader);
            }
            return shader;
        }

        /// <summary>
        /// A stable id for a property name (the same id for the same name during the run).
        /// </summary>
        public static int PropertyToID(string name)
        {
            if (!s_PropertyIds.TryGetValue(name, out int id))
            {
                id = s_PropertyNames.Count;
                s_PropertyNames.Add(name);
                s_PropertyIds.Add(name, id);
            }
            return id;
        }

        /// <summary>
        /// The property name behind an id from PropertyToID.
        /// </summary>
        internal static string PropertyName(int id)
        {
            return id >= 0 && id < s_PropertyNames.Count ? s_PropertyNames[id] : id.ToString();
        }
        #endregion

        #region Fields
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        private static readonly List<string> s_PropertyNames = new List<string>();
        #endregion
    }

    /// <summary>
    /// A shader plus property values and enabled keywords. Serializes (Newtonsoft) as its name, shader name,
    /// render queue, texture offset/scale, float and color properties and keywords; textures are not serialized.
    /// </summary>
    public class Material : Object
    {
        #region Properties
        /// <summary>
        /// The shader the material uses.
        /// </summary>
        [JsonIgnore]
        public Shader shader { get => m_Shader; set => m_Shader = value; }

        /// <summary>
        /// The "_Color" property.
        /// </summary>
        [JsonIgnore]
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        /// <summary>
        /// The "_MainTex" property.
        /// </summary>
        [JsonIgnore]
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        /// <summary>
        /// Offset of the main texture's coordinates.
        /// </summary>
        public Vector2 mainTextureOffset { get; set; }

        /// <summary>
        /// Scale of the main texture's coordinates ((1, 1) by default).
        /// </summary>
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        /// <summary>
        /// Render queue the material draws in (Geometry by default).
        /// </summary>
        public int renderQueue { get; set; } = (int)Rendering.RenderQueue.Geometry;

        [JsonProperty("shader")]
        private string ShaderName { get => m_Shader?.name; set => m_Shader = Shader.Find(value); }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a material with no properties set.
        /// </summary>
        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        [JsonConstructor]
        private Material()
        {
        }

        /// <summary>
        /// True when a float, color or texture property of that name has been set (there is no shader source).
        /// </summary>
        public bool HasProperty(string name)
        {
            return m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name);
        }

        /// <summary>
        /// A color property; default (0, 0, 0, 0) when not set.
        /// </summary>
        public Color GetColor(string name)
        {
            return m_Colors.TryGetValue(name, out Color c) ? c : default;
        }

        /// <summary>
        /// Sets a color property.
        /// </summary>
        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        /// <summary>
        /// A float property; 0 when not set.
        /// </summary>
        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(name, out float f) ? f : 0f;
        }

        /// <summary>
        /// Sets a float property.
        /// </summary>
        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        /// <summary>
        /// Sets a float property by property id.
        /// </summary>
        public void SetFloat(int nameID, float value)
        {
            SetFloat(Shader.PropertyName(nameID), value);
        }

        /// <summary>
        /// Sets an integer property (stored as a float, as Unity does).
        /// </summary>
        public void SetInt(string name, int value)
        {
            SetFloat(name, value);
        }

        /// <summary>
        /// A texture property; null when not set.
        /// </summary>
        public Texture GetTexture(string name)
        {
            return m_Textures.TryGetValue(name, out Texture t) ? t : null;
        }

        /// <summary>
        /// Sets a texture property.
        /// </summary>
        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        /// <summary>
        /// Turns a shader keyword on.
        /// </summary>
        public void EnableKeyword(string keyword)
        {
            m_Keywords.Add(keyword);
        }

        /// <summary>
        /// Turns a shader keyword off.
        /// </summary>
        public void DisableKeyword(string keyword)
        {
            m_Keywords.Remove(keyword);
        }

        /// <summary>
        /// True when the keyword is on.
        /// </summary>
        public bool IsKeywordEnabled(string keyword)
        {
            return m_Keywords.Contains(keyword);
        }

        /// <summary>
        /// Copies the property dictionaries and keyword set so the clone is independent.
        /// </summary>
        internal override Object CloneObject()
        {
            Material clone = (Material)base.CloneObject();
            clone.m_Floats = new Dictionary<string, float>(m_Floats);
            clone.m_Colors = new Dictionary<string, Color>(m_Colors);
            clone.m_Textures = new Dictionary<string, Texture>(m_Textures);
            clone.m_Keywords = new HashSet<string>(m_Keywords);
            return clone;
        }
        #endregion

        #region Fields
        private Shader m_Shader;
        [JsonProperty("floats")]
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [JsonProperty("colors")]
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        [JsonProperty("keywords")]
        private HashSet<string> m_Keywords = new HashSet<string>();
        #endregion
    }
}
