/*
 * Builds and drives a screen object that shows text on a coloured background with an optional
 * border frame. Its settings live in JSON-serialized fields. Awake creates a Border child, with a
 * generated mesh and texture, and a TextMeshPro child, then calls Initialize to push every stored
 * setting through the Change methods so the components match the data. Each Change method updates
 * a field and its component together, so a later save reflects what is shown. Text can come from
 * the field, from a text asset looked up by GUID and key, or from strings arriving on a signal
 * connector.
 */
using Newtonsoft.Json;
using TMPro;
using System;
using System.Linq;
using UnityEngine;
using WorldBuilder.AssetManagment;
using WorldBuilder.Signals;

namespace WorldBuilder.Core.Components
{
    public class TextObjectData : ScreenData
    {
        /// <summary>
        /// GUID string of the text asset. Initialize passes it to Guid.Parse whenever
        /// Use_Text_Asset is true, so it must then hold a valid GUID.
        /// </summary>
        [JsonProperty("Text_Asset_Guid")]
        private string m_TextAssetGuid = "";

        /// <summary>
        /// Key into the asset's text library. SetAssetText stores it even when no lookup happens.
        /// </summary>
        [JsonProperty("Text_Asset_Key")]
        private string m_TextKey = "";

        [JsonProperty("Use_Text_Asset")]
        private bool m_UseTextAsset = false;

        /// <summary>
        /// Colour arrays hold RGBA values in 0..1. The getters and Initialize index all four
        /// entries, so a serialized array shorter than four throws. The default here is 42/255 ≈
        /// 0.165 grey, fully opaque.
        /// </summary>
        [JsonProperty("Background_Color")]
        private float[] m_BackgroundColor = { 42.0f / 255f, 42.0f / 255f, 42.0f / 255f, 1 };

        [JsonProperty("Background_Enable")]
        private bool m_BackgroundEnable = true;

        [JsonProperty("Text")]
        private string m_Text = "Sample Text";

        [JsonProperty("Bold")]
        private bool m_Bold = false;

        [JsonProperty("Italic")]
        private bool m_Italic = false;

        [JsonProperty("Underline")]
        private bool m_Underline = false;

        [JsonProperty("Strikethrough")]
        private bool m_Strikethrough = false;

        [JsonProperty("Font_Size")]
        private float m_FontSize = 1f;

        [JsonProperty("Text_Color")]
        private float[] m_TextColor = { 181.0f / 255f, 181.0f / 255f, 181.0f / 255f, 1f };

        [JsonProperty("Horizontal_Alignment")]
        private HorizontalAlignmentOptions m_HorizontalAlignment = HorizontalAlignmentOptions.Left;

        [JsonProperty("Vertical_Alignment")]
        private VerticalAlignmentOptions m_VerticalAlignment = VerticalAlignmentOptions.Middle;

        [JsonProperty("Margin")]
        private float[] m_Margin = { 0.05f, 0.05f, 0.05f, 0.05f };

        [JsonProperty("Border_Enable")]
        private bool m_BorderEnable = false;

        [JsonProperty("Border_Color")]
        private float[] m_BorderColor = { 1f, 1f, 1f, 1f };

        /// <summary>
        /// Border thickness in hundredths of a unit. GenerateBorderMesh divides it by 100, so the
        /// default 1 gives a 0.01-unit frame.
        /// </summary>
        [JsonProperty("Border_Width")]
        private float m_BorderWidth = 1f;

        /// <summary>
        /// Receives strings from a signal. Initialize wires it to ChangeTextFromSignal.
        /// </summary>
        [JsonProperty("SetTextSignalConnector")]
        private SignalConnector m_SetTextSignalConnector = new SignalConnector(SignalTypes.String, SignalTypes.Unknown);

        /// <summary>
        /// Runtime component references are not serialized. They are set in Awake or recovered from
        /// the children in AfterDeserialization.
        /// </summary>
        [JsonIgnore]
        private TextMeshPro m_TextMeshPro = null;

        /// <summary>
        /// Parsed text asset built by SetAsset. It is null when no asset is set or when the asset
        /// lookup returned nothing.
        /// </summary>
        [JsonIgnore]
        private TextData m_TextData = null;

        [JsonIgnore]
        private MeshRenderer m_BorderMeshRenderer = null;

        [JsonIgnore]
        private MeshFilter m_BorderMeshFilter = null;


        [JsonIgnore]
        public TextData TextData
        {
            get => m_TextData;
        }

        [JsonIgnore]
        public string TextAssetGuid
        {
            get => m_TextAssetGuid;
        }

        [JsonIgnore]
        public bool BackgroundEnable
        {
            get => m_BackgroundEnable;
        }

        [JsonIgnore]
        public string Text
        {
            get => m_Text;
        }

        [JsonIgnore]
        public Color BackgroundColor
        {
            // Each call builds a new Color from the stored array, so changing the result doesn't
            // change the object.
            get => new Color(m_BackgroundColor[0], m_BackgroundColor[1], m_BackgroundColor[2], m_BackgroundColor[3]);
        }

        [JsonIgnore]
        public bool Bold
        {
            get => m_Bold;
        }

        [JsonIgnore]
        public bool Italic
        {
            get => m_Italic;
        }

        [JsonIgnore]
        public bool Underline
        {
            get => m_Underline;
        }

        [JsonIgnore]
        public bool Strikethrough
        {
            get => m_Strikethrough;
        }

        [JsonIgnore]
        public float FontSize
        {
            get => m_FontSize;
        }

        [JsonIgnore]
        public Color TextColor
        {
            get => new Color(m_TextColor[0], m_TextColor[1], m_TextColor[2], m_TextColor[3]);
        }

        [JsonIgnore]
        public HorizontalAlignmentOptions HorizontalAlignment
        {
            get => m_HorizontalAlignment;
        }

        [JsonIgnore]
        public VerticalAlignmentOptions VerticalAlignment
        {
            get => m_VerticalAlignment;
        }

        [JsonIgnore]
        public Vector4 Margin
        {
            get => new Vector4(m_Margin[0], m_Margin[1], m_Margin[2], m_Margin[3]);
        }

        [JsonIgnore]
        public string TextKey
        {
            get => m_TextKey;
        }

        [JsonIgnore]
        public bool UseTextAsset
        {
            get => m_UseTextAsset;
        }

        [JsonIgnore]
        public bool BorderEnable
        {
            get => m_BorderEnable;
        }

        [JsonIgnore]
        public Color BorderColor
        {
            get => new Color(m_BorderColor[0], m_BorderColor[1], m_BorderColor[2], m_BorderColor[3]);
        }

        [JsonIgnore]
        public float BorderWidth
        {
            get => m_BorderWidth;
        }

        [JsonIgnore]
        public SignalConnector SetTextSignalConnector
        {
            get => m_SetTextSignalConnector;
        }

        /// <summary>
        /// Both children are created before Initialize because its Change calls dereference the
        /// border filter, the border renderer and the TextMeshPro.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            GameObject borderObject = new GameObject("Border");
            borderObject.transform.parent = transform;
            // A small -z offset keeps the border just off the plane at local z 0. The text sits
            // further along -z, at -0.01 (see ChangeWidth).
            borderObject.transform.localPosition = new Vector3(0, 0, -0.0001f);
            borderObject.transform.localRotation = Quaternion.identity;
            m_BorderMeshRenderer = borderObject.AddComponent<MeshRenderer>();
            m_BorderMeshFilter = borderObject.AddComponent<MeshFilter>();

            // Texture2D.SetPixels fills rows from bottom to top, so this 4×4 grid is a white
            // one-pixel frame around a transparent 2×2 centre.
            Color[] borderColors =
            {
                Color.white, Color.white, Color.white, Color.white, Color.white, new Color(1f,1f,1f,0f), new Color(1f,1f,1f,0f),
                Color.white, Color.white, new Color(1f,1f,1f,0f), new Color(1f,1f,1f,0f), Color.white,
                Color.white, Color.white, Color.white, Color.white
            };

            Texture2D borderTexture = new Texture2D(4, 4);
            // Point filtering keeps the edge between white and clear hard instead of blending the
            // two across the quarter lines.
            borderTexture.filterMode = FilterMode.Point;
            borderTexture.SetPixels(borderColors);
            borderTexture.Apply();

            Material borderMaterial = MaterialHelper.CreateURPSimpleLitMaterial();
            borderMaterial.SetTexture("_BaseMap", borderTexture);
            // The transparent surface type lets the clear centre pixels show through the border
            // quad.
            MaterialHelper.SetSurfaceType(borderMaterial, MaterialHelper.SurfaceType.Transparent);
            m_BorderMeshRenderer.sharedMaterial = borderMaterial;

            GameObject textMeshProObject = new GameObject("TextMeshPro");
            textMeshProObject.transform.parent = transform;
            textMeshProObject.transform.localPosition = Vector3.zero;
            textMeshProObject.transform.localRotation = Quaternion.identity;
            m_TextMeshPro = textMeshProObject.AddComponent<TextMeshPro>();

            Initialize();
        }


        public override void AfterDeserialization()
        {
            // JSON-ignored references may be null after loading, so they are looked up among the
            // children.
            base.AfterDeserialization();

            if(m_TextMeshPro == null)
            {
                m_TextMeshPro = GetComponentInChildren<TextMeshPro>();
            }
            if(m_BorderMeshFilter == null)
            {
                // GetComponentsInChildren includes this object's own components, which are
                // skipped, and the first other match is taken. This relies on the Border child
                // coming before any other child that carries one, and Awake creates it first.
                MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
                foreach(MeshFilter filter in meshFilters)
                {
                    if (filter.gameObject != gameObject)
                    {
                        m_BorderMeshFilter = filter;
                        break;
                    }
                }
            }
            if(m_BorderMeshRenderer == null)
            {
                MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer renderer in meshRenderers)
                {
                    if (renderer.gameObject != gameObject)
                    {
                        m_BorderMeshRenderer = renderer;
                        break;
                    }
                }
            }

            // Initialize is skipped on inactive objects. Awake also calls it, so an object that
            // has not yet woken gets it on first activation.
            if(gameObject.activeInHierarchy)
                 Initialize();
        }

        /// <summary>
        /// The border is rebuilt from the stored m_Width and m_Height after the base call. The text
        /// rect spans the full width and is centred at width/2: width 4 gives x 2 and size 4.
        /// </summary>
        public override void ChangeWidth(float width, bool ignoreScreenType = false)
        {
            base.ChangeWidth(width, ignoreScreenType);
            GenerateBorderMesh(m_Width, m_Height, m_BorderWidth);
            m_TextMeshPro.rectTransform.localPosition = new Vector3(width / 2.0f, m_TextMeshPro.rectTransform.localPosition.y, -0.01f);
            m_TextMeshPro.rectTransform.sizeDelta = new Vector2(width, m_TextMeshPro.rectTransform.sizeDelta.y);
        }

        /// <summary>
        /// Same as ChangeWidth on the vertical axis: the text is centred at height/2 and takes the
        /// full height.
        /// </summary>
        public override void ChangeHeight(float height, bool ignoreScreenType = false)
        {
            base.ChangeHeight(height, ignoreScreenType);
            GenerateBorderMesh(m_Width, m_Height, m_BorderWidth);
            m_TextMeshPro.rectTransform.localPosition = new Vector3(m_TextMeshPro.rectTransform.localPosition.x, height / 2.0f, -0.01f);
            m_TextMeshPro.rectTransform.sizeDelta = new Vector2(m_TextMeshPro.rectTransform.sizeDelta.x, height);
        }

        public void ChangeBorderVisibility(bool state)
        {
            m_BorderEnable = state;
            m_BorderMeshRenderer.enabled = state;
        }

        /// <summary>
        /// Accessing renderer.material gives this border its own material instance, so the tint
        /// multiplies only this border's white frame texture.
        /// </summary>
        public void ChangeBorderColor(Color color)
        {
            m_BorderColor = new float[] { color.r, color.g, color.b, color.a };
            m_BorderMeshRenderer.material.SetColor("_BaseColor", color);
        }

        /// <summary>
        /// Only the mesh is rebuilt. The width is given in hundredths of a unit.
        /// </summary>
        public void ChangeBorderWidth(float width)
        {
            m_BorderWidth = width;
            GenerateBorderMesh(m_Width, m_Height, m_BorderWidth);
        }

        public void SetText(string text)
        {
            ChangeText(text);
        }

        /// <summary>
        /// The key is stored first, so Initialize keeps it even if no asset is loaded yet. With an
        /// empty key or no TextData, nothing else changes.
        /// </summary>
        public void SetAssetText(string key)
        {
            m_TextKey = key;

            if (string.IsNullOrEmpty(m_TextKey) || TextData == null)
                return;

            ChangeText(TextData.GetText(key));
        }

        /// <summary>
        /// Requires TextData to be set and its library to be non-empty, because First() throws on
        /// an empty sequence. It takes the library's first entry, switches the object to asset mode
        /// and shows that text.
        /// </summary>
        public void SetDefaultAssetText()
        {
            var key = TextData.TextLibrary.First().Key;
            m_TextKey = key;
            m_UseTextAsset = true;
            ChangeText(TextData.GetText(key));
        }

        /// <summary>
        /// The GUID is recorded before the lookup, so a failed lookup still leaves it stored while
        /// TextData is cleared.
        /// </summary>
        public void SetAsset(Guid id)
        {
            m_TextAssetGuid = id.ToString();
            string textAssetData = GetObjectFromAssetGuid<string>(m_TextAssetGuid);
            if (string.IsNullOrEmpty(textAssetData))
            {
                m_TextData = null;
                return;
            }
            m_TextData = new TextData();
            m_TextData.AssignValue(textAssetData);
        }

        /// <summary>
        /// Only sets the flag. The asset text is applied the next time Initialize runs.
        /// </summary>
        public void SetUseAsset(bool useAsset)
        {
            m_UseTextAsset = useAsset;
        }

        public void ChangeBackgroundVisibility(bool state)
        {
            m_BackgroundEnable = state;
            m_MeshRenderer.enabled = state;
        }

        public void ChangeBackgroundColor(Color color)
        {
            m_BackgroundColor = new float[] { color.r, color.g, color.b, color.a };
            m_MeshRenderer.material.SetColor("_BaseColor", color);
        }

        public void ChangeBackgroundTexture(Texture2D texture)
        {
        }

        /// <summary>
        /// Also overwrites m_Text, so text from an asset or a signal becomes the saved text.
        /// </summary>
        public void ChangeText(string text)
        {
            m_Text = text;
            m_TextMeshPro.text = text;
        }

        public void ChangeTextFontStyleBold(bool state)
        {
            m_Bold = state;
            ApplyFontStyle();
        }

        public void ChangeTextFontStyleItalic(bool state)
        {
            m_Italic = state;
            ApplyFontStyle();
        }

        public void ChangeTextFontStyleUnderline(bool state)
        {
            m_Underline = state;
            ApplyFontStyle();
        }

        public void ChangeTextFontStyleStrikethrough(bool state)
        {
            m_Strikethrough = state;
            ApplyFontStyle();
        }

        public void ChangeFontSize(float size)
        {
            m_FontSize = size;
            m_TextMeshPro.fontSize = size;
        }

        public void ChangeTextColor(Color color)
        {
            m_TextColor = new float[] { color.r, color.g, color.b, color.a };
            m_TextMeshPro.color = color;
        }

        public void ChangeAligmentHorizontal(HorizontalAlignmentOptions horizontalAlignment)
        {
            m_HorizontalAlignment = horizontalAlignment;
            m_TextMeshPro.horizontalAlignment = horizontalAlignment;
        }

        public void ChangeAligmentVertical(VerticalAlignmentOptions verticalAlignment)
        {
            m_VerticalAlignment = verticalAlignment;
            m_TextMeshPro.verticalAlignment = verticalAlignment;
        }

        public void ChangeTextMargin(Vector4 margin)
        {
            m_Margin = new float[] { margin.x, margin.y, margin.z, margin.w };
            m_TextMeshPro.margin = margin;
        }

        /// <summary>
        /// Replays every stored setting through the Change methods. Width and height come first so
        /// the text rect and the border mesh get their size before anything else.
        /// </summary>
        private void Initialize()
        {
            ChangeWidth(m_Width);
            ChangeHeight(m_Height);
            ChangeBackgroundVisibility(m_BackgroundEnable);
            ChangeBackgroundColor(new Color(m_BackgroundColor[0], m_BackgroundColor[1], m_BackgroundColor[2], m_BackgroundColor[3]));
            ChangeBackgroundTexture(null);
            ChangeBorderVisibility(m_BorderEnable);
            ChangeBorderColor(new Color(m_BorderColor[0], m_BorderColor[1], m_BorderColor[2], m_BorderColor[3]));
            ChangeText(m_Text);
            ChangeTextColor(new Color(m_TextColor[0], m_TextColor[1], m_TextColor[2], m_TextColor[3]));
            ChangeFontSize(m_FontSize);
            ChangeAligmentHorizontal(m_HorizontalAlignment);
            ChangeAligmentVertical(m_VerticalAlignment);
            ChangeTextMargin(new Vector4(m_Margin[0], m_Margin[1], m_Margin[2], m_Margin[3]));
            ApplyFontStyle();

            // This runs after ChangeText(m_Text), so in asset mode the asset's text replaces the
            // stored text.
            if (UseTextAsset)
            {
                SetAsset(Guid.Parse(m_TextAssetGuid));
                SetAssetText(m_TextKey);
            }

            // Removing the handler before adding it keeps a single subscription, even though
            // Initialize runs from both Awake and AfterDeserialization.
            m_SetTextSignalConnector.IncomingStringActions -= ChangeTextFromSignal;
            m_SetTextSignalConnector.IncomingStringActions += ChangeTextFromSignal;
            m_SetTextSignalConnector.Setup();
        }

        /// <summary>
        /// The previous value is ignored, and only the new string is shown.
        /// </summary>
        private void ChangeTextFromSignal(string oldValue, string newValue)
        {
            ChangeText(newValue);
        }

        /// <summary>
        /// Starts from Normal and ORs in one flag for each enabled style; bold plus underline gives
        /// Bold | Underline.
        /// </summary>
        private void ApplyFontStyle()
        {
            FontStyles fontStyle = FontStyles.Normal;
            if (m_Bold) fontStyle |= FontStyles.Bold;
            if (m_Italic) fontStyle |= FontStyles.Italic;
            if (m_Strikethrough) fontStyle |= FontStyles.Strikethrough;
            if (m_Underline) fontStyle |= FontStyles.Underline;
            m_TextMeshPro.fontStyle = fontStyle;
        }

        /// <summary>
        /// Builds a flat frame: outer corners 0-3 cover the full size and inner corners 4-7 are
        /// inset by borderWidth/100. With width 2, height 1 and borderWidth 5, the inset is 0.05
        /// and the inner rectangle runs from (0.05, 0.05) to (1.95, 0.95).
        /// </summary>
        private void GenerateBorderMesh(float width, float height, float borderWidth)
        {
            var borderInset = borderWidth / 100f;

            var mesh = new Mesh();
            var vertices = new Vector3[]
            {
                new Vector3(0, 0, 0),                                   // 0
                new Vector3(width, 0, 0),                               // 1
                new Vector3(width, height, 0),                          // 2
                new Vector3(0, height, 0),                              // 3

                new Vector3(borderInset, borderInset, 0),                          // 4
                new Vector3(width - borderInset, borderInset, 0),                  // 5
                new Vector3(width - borderInset, height - borderInset, 0),         // 6
                new Vector3(borderInset, height - borderInset, 0),                 // 7
            };

            mesh.vertices = vertices;

            // Four strips (bottom, right, top, left) join the outer corners to the inner ones. The
            // last two triangles fill the inner rectangle.
            var triangles = new int[]
            {
                0, 5, 1, 5, 0, 4,
                1, 5, 2, 5, 6, 2,
                7, 2, 6, 2, 7, 3,
                7, 0, 3, 0, 7, 4,
                4, 6, 5, 6, 4, 7,
            };

            mesh.triangles = triangles;
            // All normals point along -z, the side the border is offset toward.
            var normals = new Vector3[]
            {
                -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward,
                -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward
            };

            mesh.normals = normals;
            // Outer corners take the whole texture and inner corners the 0.25-0.75 square. The
            // strips therefore sample the white frame pixels and the centre samples the clear
            // ones.
            var uv = new Vector2[]
            {
                new Vector2(0,0), new Vector2(1,0), new Vector2(1,1), new Vector2(0,1),
                new Vector2(0.25f,0.25f), new Vector2(0.75f,0.25f), new Vector2(0.75f,0.75f), new Vector2(0.25f,0.75f)
            };

            mesh.uv = uv;

            // A new mesh is created and assigned on every width, height or border-width change.
            m_BorderMeshFilter.sharedMesh = mesh;
        }
    }
}
