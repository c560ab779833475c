using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using WorldBuilder.AssetManagment;
using WorldBuilder.Signals;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Component containing the info needed to allow the creator to build a button in their world
    /// </summary>
    public class ButtonData : DataComponentBase
    {
        // Member variables and properties ------------------------------------------------------
        public const float STANDARD_WIDTH = 1f;
        public const float STANDARD_HEIGHT = 1f;

        public enum ButtonMode
        {
            UIMode,
            MeshMode
        }

        public enum IconPlacement
        {
            Center,
            Left,
            Right,
            Top,
            Bottom
        }

        public enum IndicatingColor
        {
            Normal,
            Pushed,
            Clicked,
            Deactivated,
            Toggled
        }

        // Constant variables

        // For setting the sorting layer, the names first have to be defined in "Edit->Project Settings->Tags and Layers".
        // See https://answers.unity.com/questions/1135699/unity-552-sortinglayer-not-working.html for more information.
        private const string FOREGROUND_SORTING_LAYER_NAME = "Foreground";
        private const string BACKGROUND_SORTING_LAYER_NAME = "Background";

        private const string BUTTON_GAME_OBJECT_NAME = "Button";
        private const string PARENT_GAME_OBJECT_NAME = "ButtonParent";
        private const string BUTTON_BASE_GAME_OBJECT_NAME = "ButtonBase";
        private const string BUTTON_FOREGROUND_GAME_OBJECT_NAME = "BaseForeground";
        private const string BUTTON_ICON_GAME_OBJECT_NAME = "Icon";
        private const string BACKGROUND_GAME_OBJECT_NAME = "BaseBackground";
        private const string TEXT_GAME_OBJECT_NAME = "Text";
        private const string BOTTOM_GAME_OBJECT_NAME = "ButtonBottom";
        private const string BOTTOM_RENDERER_GAME_OBJECT_NAME = "BottomRenderer";
        private const string MODEL_TOP_GAME_OBJECT_NAME = "ModelTop";
        private const string MODEL_BOTTOM_GAME_OBJECT_NAME = "ModelBottom";
        private const string DIMENSIONS_GIZMO_GAME_OBJECT_NAME = "DimensionsGizmo";

        // Config variables

        [JsonProperty("ButtonMode")]
        private ButtonMode m_ButtonMode = ButtonMode.UIMode;

        [JsonIgnore]
        public ButtonMode CurrentButtonMode
        {
            get => m_ButtonMode;
        }

        [JsonProperty("PushMode")]
        private ButtonPhysics.PushMode m_PushMode = ButtonPhysics.PushMode.Click;

        [JsonIgnore]
        public ButtonPhysics.PushMode CurrentPushMode
        {
            get => m_PushMode;
        }

        [JsonProperty("IsActive")]
        private bool m_IsActive = true;

        [JsonProperty("ButtonDimensions")]
        private Vector3 m_ButtonDimensions = new Vector3(STANDARD_WIDTH, STANDARD_HEIGHT, 0.05f);

        [JsonIgnore]
        public Vector3 ButtonDimensions
        {
            get => m_ButtonDimensions;
        }

        [JsonProperty("AudioAssetGuid")]
        private string m_AudioAssetGuid;

        [JsonProperty("ClickedSoundVolume")]
        private float m_ClickedSoundVolume = 1f;

        /// <summary>
        /// Getter for the AssetMetaData guid attached
        /// </summary>
        [JsonIgnore]
        public string AudioAssetGuid
        {
            get => m_AudioAssetGuid;
        }

        [JsonIgnore]
        private ButtonPhysics m_ButtonPhysics = null;

        [JsonProperty("ClickedSignalConnector")]
        private SignalConnector m_ClickedSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Boolean);

        /// <summary>
        /// Getter for the SignalConnector
        /// </summary>
        [JsonIgnore]
        public SignalConnector ClickedSignalConnector
        {
            get => m_ClickedSignalConnector;
        }

        /// <summary>
        /// Getter for whether the button is currently active
        /// </summary>
        [JsonIgnore]
        public bool IsActive
        {
            get => m_IsActive;
        }

        /// <summary>
        /// Volume of the clicked sound
        /// </summary>
        [JsonIgnore]
        public float ClickedSoundVolume
        {
            get => m_ClickedSoundVolume;
        }

        // Container variables
        [JsonIgnore]
        private Transform m_Button = null;

        [JsonIgnore]
        private Transform m_Base = null;

        [JsonIgnore]
        private Transform m_Bottom = null;

        [JsonIgnore]
        private Collider m_Collider = null;

        [JsonIgnore]
        private bool m_IsInspectorOpen = false;

        // Configuration variables
        [JsonProperty("IconPlacement")]
        private IconPlacement m_IconPlacement;

        /// <summary>
        /// Getter for the currently set icon placement
        /// </summary>
        [JsonIgnore]
        public IconPlacement CurrentIconPlacement
        {
            get => m_IconPlacement;
        }

        [JsonProperty("IconSize")]
        private float m_IconSize = 0.9f;

        /// <summary>
        /// Getter for the size of the icon
        /// </summary>
        [JsonIgnore]
        public float IconSize
        {
            get => m_IconSize;
        }

        [JsonProperty("IconColor")]
        private Color m_IconColor = Color.white;

        /// <summary>
        /// Getter for the icon color
        /// </summary>
        [JsonIgnore]
        public Color IconColor
        {
            get => m_IconColor;
        }

        [JsonProperty("Text")]
        private string m_Text;

        /// <summary>
        /// Getter for the text displayed on the button
        /// </summary>
        [JsonIgnore]
        public string Text
        {
            get => m_Text;
        }

        [JsonProperty("TextSize")]
        private float m_TextSize = 0.9f;

        /// <summary>
        /// Getter for the size of the text
        /// </summary>
        [JsonIgnore]
        public float TextSize
        {
            get => m_TextSize;
        }


        [JsonProperty("HorizontalTextAlignment")]
        private HorizontalAlignmentOptions m_HorizontalTextAlignment = HorizontalAlignmentOptions.Center;

        /// <summary>
        /// Getter for the horizontal text alignment
        /// </summary>
        [JsonIgnore]
        public HorizontalAlignmentOptions HorizontalTextAlignment
        {
            get => m_HorizontalTextAlignment;
        }


        [JsonProperty("VerticalTextAlignment")]
        private VerticalAlignmentOptions m_VerticalTextAlignment = VerticalAlignmentOptions.Middle;

        /// <summary>
        /// Getter for the vertical text alignment
        /// </summary>
        [JsonIgnore]
        public VerticalAlignmentOptions VerticalTextAlignment
        {
            get => m_VerticalTextAlignment;
        }

        [JsonProperty("TextColor")]
        private Color m_TextColor = Color.white;

        /// <summary>
        /// Getter for the text color
        /// </summary>
        [JsonIgnore]
        public Color TextColor
        {
            get => m_TextColor;
        }

        [JsonProperty("ImageAssetGuid")]
        private string m_ImageAssetGuid;

        /// <summary>
        /// Getter for the asset guid of the icon image
        /// </summary>
        [JsonIgnore]
        public string ImageAssetGuid
        {
            get => m_ImageAssetGuid;
        }

        [JsonProperty("TextAssetGuid")]
        private string m_TextAssetGuid;

        [JsonProperty("ButtonBackgroundColor")]
        private Color m_ButtonBackgroundColor = Color.gray;

        /// <summary>
        /// Getter for the background color of the button
        /// </summary>
        [JsonIgnore]
        public Color ButtonBackgroundColor
        {
            get => m_ButtonBackgroundColor;
        }

        [JsonProperty("NormalColor")]
        private Color m_NormalColor = Color.white;

        /// <summary>
        /// Getter for the default color of the button
        /// </summary>
        [JsonIgnore]
        public Color NormalColor
        {
            get => m_NormalColor;
        }

        [JsonProperty("HighlightColor")]
        private Color m_PushedColor = Color.yellow;

        /// <summary>
        /// Getter for the color of the button when it is being pushed
        /// </summary>
        [JsonIgnore]
        public Color PushedColor
        {
            get => m_PushedColor;
        }
        [JsonProperty("ClickedColor")]
        private Color m_ClickedColor = Color.green;

        /// <summary>
        /// Getter for the color of the button just after it has been clicked
        /// </summary>
        [JsonIgnore]
        public Color ClickedColor
        {
            get => m_ClickedColor;
        }
        [JsonProperty("DeactivatedColor")]
        private Color m_DeactivatedColor = Color.red;

        /// <summary>
        /// Getter for the color of the button when it is deactivated
        /// </summary>
        [JsonIgnore]
        public Color DeactivatedColor
        {
            get => m_DeactivatedColor;
        }

        [JsonProperty("Padding")]
        private float m_Padding = 0.1f;

        /// <summary>
        /// Getter of the padding value
        /// </summary>
        [JsonIgnore]
        public float Padding
        {
            get => m_Padding;
        }

        [JsonProperty("BorderWidth")]
        private float m_BorderWidth = 0.05f;

        /// <summary>
        /// Getter for the border width value
        /// </summary>
        [JsonIgnore]
        public float BorderWidth
        {
            get => m_BorderWidth;
        }

        // Data variables
        [JsonIgnore]
        private Transform m_Foreground = null;

        [JsonIgnore]
        private Transform m_Background = null;

        [JsonIgnore]
        private Transform m_BottomRenderer = null;

        [JsonIgnore]
        private SpriteRenderer m_IconSpriteRenderer = null;

        [JsonIgnore]
        private SpriteRenderer m_BackgroundSpriteRenderer = null;

        [JsonIgnore]
        private SpriteRenderer m_BottomSpriteRenderer = null;

        [JsonIgnore]
        private TextMeshPro m_TextMeshPro = null;

        [JsonProperty("ModelTopAssetGuid")]
        private string m_ModelTopAssetGuid;

        /// <summary>
        /// Getter for the asset guid of the top button model
        /// </summary>
        [JsonIgnore]
        public string ModelTopAssetGuid
        {
            get => m_ModelTopAssetGuid;
        }

        [JsonProperty("ModelBottomAssetGuid")]
        private string m_ModelBottomAssetGuid;

        /// <summary>
        /// Getter for the asset guid of the bottom button model
        /// </summary>
        [JsonIgnore]
        public string ModelBottomAssetGuid
        {
            get => m_ModelBottomAssetGuid;
        }

        [JsonProperty("UserScaleFactorModelBottom")]
        private float m_UserScaleFactorModelBottom = 1f;

        /// <summary>
        /// Getter for the local scale multiplier of the bottom button model
        /// </summary>
        [JsonIgnore]
        public float UserScaleFactorModelBottom
        {
            get => m_UserScaleFactorModelBottom;
        }

        [JsonProperty("UserPositionOffsetModelBottom")]
        private Vector3 m_UserPositionOffsetModelBottom = Vector3.zero;

        /// <summary>
        /// Getter for the local position of the bottom button model
        /// </summary>
        [JsonIgnore]
        public Vector3 UserPositionOffsetModelBottom
        {
            get => m_UserPositionOffsetModelBottom;
        }

        [JsonProperty("AlignedPositionModelTop")]
        private Vector3 m_AlignedPositionModelTop = Vector3.zero;

        [JsonProperty("UserRotationModelTop")]
        private Vector3 m_UserRotationModelTop = Vector3.zero;

        /// <summary>
        /// Getter for the user rotation of the top button model
        /// </summary>
        [JsonIgnore]
        public Vector3 UserRotationModelTop
        {
            get => m_UserRotationModelTop;
        }

        [JsonProperty("UserRotationModelBottom")]
        private Vector3 m_UserRotationModelBottom = Vector3.zero;

        /// <summary>
        /// Getter for the user rotation of the bottom button model
        /// </summary>
        [JsonIgnore]
        public Vector3 UserRotationModelBottom
        {
            get => m_UserRotationModelBottom;
        }

        [JsonIgnore]
        private Transform m_ModelTop = null;

        [JsonIgnore]
        private Transform m_ModelBottom = null;

        [JsonIgnore]
        private Transform m_DimensionsGizmo = null;

        [JsonIgnore]
        private AudioSource m_AudioSource = null;

        [JsonIgnore]
        private Vector3 m_ModelBottomLocalScale = Vector3.one;

        [JsonIgnore]
        private Vector3 m_ModelBottomLocalPosition = Vector3.zero;

        // Monobehaviour fuctions -------------------------------------------------------

        private void Awake()
        {
            // Must be in awake, otherwise not called in editor in debug mode
            InitButton();
        }


        // Base Class Functions -------------------------------------------------------
        /// <summary>
        /// Overrides the deserialize callback
        /// </summary>
        public override void AfterDeserialization()
        {
            // The button is rebuilt after the saved values are loaded, so the new children use the
            // restored settings.
            if (m_ButtonMode == ButtonMode.UIMode)
            {
                InitButton();
                ChangeButtonMode(ButtonMode.UIMode);
            }
            else if (m_ButtonMode == ButtonMode.MeshMode)
            {
                InitButton();
                ChangeButtonMode(ButtonMode.MeshMode);
            }

            // ChangePushMode needs m_ButtonPhysics, which exists only after InitButton has run.
            ChangePushMode(m_PushMode);

            // Setup the signal connector
            m_ClickedSignalConnector.Setup();

            // The sound is resolved from the saved guid. If the asset is missing, the guid is
            // cleared.
            SetClickedSound(m_AudioAssetGuid);
        }

        /// <summary>
        /// Returns all asset guids referenced by this component
        /// </summary>
        /// <returns> A list of all asset guids or null </returns>
        public override List<string> GetAssetReferences()
        {
            List<string> references = new List<string>();
            if (!string.IsNullOrEmpty(m_ImageAssetGuid))
                references.Add(m_ImageAssetGuid);
            if (!string.IsNullOrEmpty(m_TextAssetGuid))
                references.Add(m_TextAssetGuid);
            if (!string.IsNullOrEmpty(m_AudioAssetGuid))
                references.Add(m_AudioAssetGuid);
            if (!string.IsNullOrEmpty(m_ModelTopAssetGuid))
                references.Add(m_ModelTopAssetGuid);
            if (!string.IsNullOrEmpty(m_ModelBottomAssetGuid))
                references.Add(m_ModelBottomAssetGuid);

            // Returns null rather than an empty list when no asset is referenced.
            if (references.Count > 0)
                return references;
            else
                return null;
        }


        // Member functions --------------------------------------------------------

        /// <summary>
        /// Changes the button between UI mode and Mesh mode
        /// </summary>
        /// <param name="buttonMode"></param>
        public void ChangeButtonMode(ButtonMode buttonMode)
        {
            m_ButtonMode = buttonMode;
            if (m_ButtonMode == ButtonMode.UIMode)
            {
                m_Foreground?.gameObject.SetActive(true);
                m_Background?.gameObject.SetActive(true);
                // Unlike the other calls, this line has no null check, so it requires InitButton
                // to have run.
                m_BottomRenderer.gameObject.SetActive(true);

                m_ModelTop?.gameObject.SetActive(false);
                m_ModelBottom?.gameObject.SetActive(false);

                SetImage(m_ImageAssetGuid);
                SetText(m_Text);

                ShowDimensionsGizmo(false);
            }
            else if (m_ButtonMode == ButtonMode.MeshMode)
            {
                m_Foreground?.gameObject.SetActive(false);
                m_Background?.gameObject.SetActive(false);
                m_BottomRenderer?.gameObject.SetActive(false);

                m_ModelTop?.gameObject.SetActive(true);
                m_ModelBottom?.gameObject.SetActive(true);

                // The bottom model gets the user scale and offset once it is in place.
                SetModelTop(m_ModelTopAssetGuid);
                SetModelBottom(m_ModelBottomAssetGuid);

                ShowDimensionsGizmo(true);
            }
        }

        /// <summary>
        /// Changes the push mode of the button
        /// </summary>
        /// <param name="pushMode"></param>
        public void ChangePushMode(ButtonPhysics.PushMode pushMode)
        {
            // The physics is updated first, so m_ButtonPhysics must exist. The mode is stored only
            // if that call returns.
            m_ButtonPhysics.ChangePushMode(pushMode);
            m_PushMode = pushMode;
        }

        /// <summary>
        /// Shows or hides the dimensions gizmo
        /// </summary>
        /// <param name="value"></param>
        public void ShowDimensionsGizmo(bool value)
        {
            // The gizmo is only ever shown in mesh mode while the inspector is open. Otherwise it
            // is always hidden, whatever the value.
            if (m_ButtonMode == ButtonMode.UIMode || !m_IsInspectorOpen)
            {
                m_DimensionsGizmo?.gameObject.SetActive(false);
                return;
            }

            if (value)
                m_DimensionsGizmo?.gameObject.SetActive(true);
            else
                m_DimensionsGizmo?.gameObject.SetActive(false);
        }

        /// <summary>
        /// Gets called when the inspector closes
        /// </summary>
        public override void OnInspectorClosed()
        {
            m_IsInspectorOpen = false;
            ShowDimensionsGizmo(false);
        }

        /// <summary>
        /// Gets called when the inspector opens
        /// </summary>
        public override void OnInspectorOpened()
        {
            m_IsInspectorOpen = true;
            ShowDimensionsGizmo(true);
        }

        /// <summary>
        /// Tests the push response of the button
        /// </summary>
        /// <param name="mouseDown"> True if the mouse button is pressed </param>
        public void InvokeTestPush(bool mouseDown)
        {
            m_ButtonPhysics.InvokeTestPush(mouseDown);
        }


        /// <summary>
        /// Changes the image of the icon displayed on the button
        /// </summary>
        /// <param name="imageAssetId"></param>
        public void SetImage(Guid imageAssetId)
        {
            if (m_ButtonMode != ButtonMode.UIMode)
                return;

            if (m_IconSpriteRenderer == null)
                return;

            m_IconSpriteRenderer.enabled = true;

            // Default reset for local scale
            m_IconSpriteRenderer.gameObject.transform.localScale =
                            new Vector3(1.0f / m_ButtonDimensions.x, 1.0f / m_ButtonDimensions.y, 1.0f);

            if (imageAssetId == Guid.Empty)
            {
                SetNoIcon();
                return;
            }


            // Get the Texture2D from the asset           
            Texture2D texture = this.GetObjectFromAssetGuid<Texture2D>(imageAssetId);
            if (texture == null)
            {
                // The guid can also refer to a TextureFrame, whose texture is used instead.
                TextureFrame textureFrame = this.GetObjectFromAssetGuid<TextureFrame>(imageAssetId);
                if (textureFrame == null)
                {
                    SetNoIcon();
                    return;
                }

                texture = textureFrame.Texture;
                if (texture == null)
                {
                    SetNoIcon();
                    return;
                }
            }

            // The guid is stored only once the texture has been found. Failures go through
            // SetNoIcon, which clears it.
            m_ImageAssetGuid = imageAssetId.ToString();

            SetTextPlacement(m_IconPlacement);
            // A centred icon covers the text, so the text is hidden.
            if (m_IconPlacement == IconPlacement.Center)
                SetTextVisibility(false);

            // Calculate the pixels per unit to have the sprite not bigger than the button
            float pixelsPerUnit = GetSpritePixelsPerUnitForIconPlacement(m_IconPlacement, texture.width, texture.height);

            // Set the adapted pixels per unit in case an icon size is set
            pixelsPerUnit /= m_IconSize;

            m_IconSpriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                GetSpritePivotForIconPlacement(m_IconPlacement), pixelsPerUnit);
        }

        /// <summary>
        /// Changes the image of the icon displayed on the button by a given string guid
        /// </summary>
        /// <param name="guidString"></param>
        public void SetImage(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                SetImage(Guid.Empty);
                return;
            }

            // Guid.Parse throws on a string that is not a guid.
            SetImage(Guid.Parse(guidString));
        }

        /// <summary>
        /// Changes the icon placement
        /// </summary>
        /// <param name="iconPlacement"></param>
        public void ChangeIconPlacement(IconPlacement iconPlacement)
        {
            m_IconPlacement = iconPlacement;

            if (m_IconSpriteRenderer == null)
                return;

            // Only set a new sprite if there actually is already an image asset set
            if (string.IsNullOrEmpty(m_ImageAssetGuid))
                return;

            SetImage(Guid.Parse(m_ImageAssetGuid));
            SetTextPlacement(m_IconPlacement);

            if (iconPlacement == IconPlacement.Center)
            {
                SetTextVisibility(false);
                return;
            }

            SetTextVisibility(true);
        }

        /// <summary>
        /// Changes the icon size
        /// </summary>
        /// <param name="iconSize"></param>
        public void ChangeIconSize(float iconSize)
        {
            // The size must lie in (0, 1]. Zero is rejected because the pixels per unit are
            // divided by it.
            if (iconSize <= 0.0f || iconSize > 1.0f)
                return;

            m_IconSize = iconSize;
            SetImage(m_ImageAssetGuid);
        }

        /// <summary>
        /// Changes the color of the icon displayed on the button
        /// </summary>
        /// <param name="color"></param>
        public void ChangeIconColor(Color color)
        {
            m_IconColor = color;

            if (m_IconSpriteRenderer == null)
                return;

            m_IconSpriteRenderer.color = m_IconColor;
        }

        /// <summary>
        /// Sets the color of the button background
        /// </summary>
        /// <param name="color"></param>
        public void SetButtonBackgroundColor(Color color)
        {
            if (m_BackgroundSpriteRenderer == null)
                return;

            // A new texture is made on every call. Indicating colour changes go through the bottom
            // version of this on each press state.
            Texture2D texture = CreateTexture(color, 2, 2);
            // Sprite needs to be created as square to get larger texture not distorted when scaling larger the button
            // Therefore a potentially non-square texture is made square my using larger dimension.
            // This may lead to black areas around the texture if scaled larger
            float pixelWidth = texture.width;
            float pixelHeight = texture.height;
            // Using the larger side as pixels per unit makes the sprite one unit on that side. The
            // 2x2 texture gives exactly 1x1.
            float pixelMax = Mathf.Max(pixelWidth, pixelHeight);

            m_BackgroundSpriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                new Vector2(0.5f, 0.5f), pixelMax);
            m_ButtonBackgroundColor = color;
        }

        /// <summary>
        /// Sets the color of the button bottom
        /// </summary>
        /// <param name="color"></param>
        public void SetButtonBottomColor(Color color)
        {
            if (m_BottomSpriteRenderer == null)
                return;

            Texture2D texture = CreateTexture(color, 2, 2);
            // Sprite needs to be created as square to get larger texture not distorted when scaling larger the button
            // Therefore a potentially non-square texture is made square my using larger dimension.
            // This may lead to black areas around the texture if scaled larger
            float pixelWidth = texture.width;
            float pixelHeight = texture.height;
            float pixelMax = Mathf.Max(pixelWidth, pixelHeight);

            // The previous colour's sprite and texture are released, since every change makes new ones.
            if (m_BottomSpriteRenderer.sprite != null)
            {
                Destroy(m_BottomSpriteRenderer.sprite.texture);
                Destroy(m_BottomSpriteRenderer.sprite);
            }
            m_BottomSpriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                new Vector2(0.5f, 0.5f), pixelMax);
        }

        public void ChangeIndicatingColor(IndicatingColor indicatingColor)
        {
            // Only the bottom border shows the state colour. The face keeps the background colour.
            switch (indicatingColor)
            {
                case IndicatingColor.Normal:
                    SetButtonBottomColor(m_NormalColor);
                    break;
                case IndicatingColor.Pushed:
                    SetButtonBottomColor(m_PushedColor);
                    break;
                case IndicatingColor.Clicked:
                    SetButtonBottomColor(m_ClickedColor);
                    break;
                case IndicatingColor.Deactivated:
                    SetButtonBottomColor(m_DeactivatedColor);
                    break;
            }
        }

        /// <summary>
        /// Changes the normal color of the button
        /// </summary>
        /// <param name="color"></param>
        public void ChangeNormalColor(Color color)
        {
            m_NormalColor = color;
            // The new normal colour is shown at once, even when the button is deactivated.
            SetButtonBottomColor(color);
        }

        /// <summary>
        /// Changes the deactivated color of the button
        /// </summary>
        /// <param name="color"></param>
        public void ChangeDeactivatedColor(Color color)
        {
            m_DeactivatedColor = color;
        }

        /// <summary>
        /// Changes the pushed color of the button
        /// </summary>
        /// <param name="color"></param>
        public void ChangePushedColor(Color color)
        {
            m_PushedColor = color;
        }

        /// <summary>
        /// Changes the clicked color of the button
        /// </summary>
        /// <param name="color"></param>
        public void ChangeClickedColor(Color color)
        {
            m_ClickedColor = color;
        }


        /// <summary>
        /// Sets the text asset of the button
        /// </summary>
        /// <param name="textAsset"> The text asset </param>
        public void SetTextAsset(Asset textAsset)
        {
            if (textAsset == null)
                return;

            // Only Text and TextObject assets are accepted. Other types leave the stored guid
            // unchanged.
            if (textAsset.MetaData.AssetType != AssetTypes.Text && textAsset.MetaData.AssetType != AssetTypes.TextObject)
                return;

            m_TextAssetGuid = textAsset.MetaData.Id.ToString();
        }

        /// <summary>
        /// Sets the text displayed on the button
        /// </summary>
        /// <param name="text"> The text </param>
        public void SetText(string text)
        {
            // Set the text in general
            m_Text = text;
            if (m_TextMeshPro == null)
                return;

            // The text is assigned before the empty check, so an empty value still clears what is
            // shown.
            m_TextMeshPro.text = text;

            if (string.IsNullOrEmpty(m_Text))
                return;

            SetTextPlacement(m_IconPlacement);
            // Do not show text if an icon is set with Center placement
            if (m_IconPlacement == IconPlacement.Center &&
                !(string.IsNullOrEmpty(m_ImageAssetGuid) || Guid.Parse(m_ImageAssetGuid) == Guid.Empty))
            {
                SetTextVisibility(false);
                return;
            }

            SetTextVisibility(true);
        }

        /// <summary>
        /// Changes the text size
        /// </summary>
        /// <param name="textSize"></param>
        public void ChangeTextSize(float textSize)
        {
            // The size must lie in (0, 1]. Out-of-range values are ignored.
            if (textSize <= 0.0f || textSize > 1.0f)
                return;

            m_TextSize = textSize;
            SetText(m_Text);
        }

        /// <summary>
        /// Changes the horizontal text alignment
        /// </summary>
        /// <param name="horizontalAlignment"></param>
        public void ChangeTextAligmentHorizontal(HorizontalAlignmentOptions horizontalAlignment)
        {
            m_HorizontalTextAlignment = horizontalAlignment;
            if (m_TextMeshPro == null)
                return;

            m_TextMeshPro.horizontalAlignment = horizontalAlignment;
        }

        /// <summary>
        /// Changes the vertical text alignment
        /// </summary>
        /// <param name="verticalAlignment"></param>
        public void ChangeTextAligmentVertical(VerticalAlignmentOptions verticalAlignment)
        {
            m_VerticalTextAlignment = verticalAlignment;
            if (m_TextMeshPro == null)
                return;

            m_TextMeshPro.verticalAlignment = verticalAlignment;
        }

        /// <summary>
        /// Changes the text color
        /// </summary>
        /// <param name="color"></param>
        public void ChangeTextColor(Color color)
        {
            m_TextColor = color;
            if (m_TextMeshPro == null)
                return;

            m_TextMeshPro.color = m_TextColor;
        }

        /// <summary>
        /// Changes the padding value
        /// </summary>
        /// <param name="value"></param>
        public void ChangePadding(float value)
        {
            // Padding is limited to 0 to 0.5, so the foreground keeps at least half its size.
            // Example: a padding of 0.1 gives a scale of 0.9.
            if (value < 0 || value > 0.5)
                return;

            m_Padding = value;
            // Only x and y shrink. z keeps its current value.
            m_Foreground.localScale = new Vector3(1.0f - m_Padding, 1.0f - m_Padding, m_Foreground.localScale.z);
        }

        /// <summary>
        /// Changes the border width value
        /// </summary>
        /// <param name="value"></param>
        public void ChangeBorderWidth(float value)
        {
            if (value < 0 || value > 0.5f)
                return;

            m_BorderWidth = value;
            // The border renderer is scaled past the face by the border width. Example: 0.05 gives
            // 1.05.
            m_BottomRenderer.localScale = new Vector3(1.0f + m_BorderWidth, 1.0f + m_BorderWidth, m_BottomRenderer.localScale.z);
        }


        /// <summary>
        /// Changes the dimensions of the button
        /// </summary>
        /// <param name="oldSize"></param>
        /// <param name="newSize"></param>
        public void ChangeButtonDimensions(Vector3 oldSize, Vector3 newSize)
        {
            // A zero axis is rejected because the code divides by each dimension in many places.
            // Negative values are still accepted.
            if (newSize.x == 0.0f || newSize.y == 0.0f || newSize.z == 0.0f)
                return;

            m_ButtonDimensions = newSize;
            // The button root is scaled by the dimensions. Children counter-scale by their
            // inverse, so they must all be refreshed after this change.
            m_Button.localScale = m_ButtonDimensions;
            // The physics is set up again so it uses the new size.
            m_ButtonPhysics.Setup();
            SetText(m_Text);
            SetImage(m_ImageAssetGuid);
            SetModelTop(m_ModelTopAssetGuid);
            SetModelBottom(m_ModelBottomAssetGuid);
            // Outside mesh mode the models are not reloaded, so a kept bottom model takes its offset
            // for the new dimensions here.
            ChangeUserScaleFactorModelBottom(m_UserScaleFactorModelBottom);
            ChangeUserPositionOffsetModelBottom(m_UserPositionOffsetModelBottom);
        }

        /// <summary>
        /// Sets the audio clip asset
        /// </summary>
        /// <param name="audioAssetId"> The Guid of the asset </param>
        public void SetClickedSound(Guid audioAssetId)
        {
            if (audioAssetId == Guid.Empty)
            {
                SetNoClickedSound();
                return;
            }

            // Get the audio clip from the asset
            AudioClip audioClip = this.GetObjectFromAssetGuid<AudioClip>(audioAssetId);
            if (audioClip == null)
            {
                SetNoClickedSound();
                return;
            }

            m_AudioAssetGuid = audioAssetId.ToString();

            // The AudioSource is only added once a valid clip is found.
            if (m_AudioSource == null)
                m_AudioSource = this.AddOrGetComponent<AudioSource>();

            m_AudioSource.clip = audioClip;
            m_AudioSource.volume = m_ClickedSoundVolume;
        }

        /// <summary>
        /// Sets the clicked sound by a given string guid
        /// </summary>
        /// <param name="guidString"></param>
        public void SetClickedSound(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                SetClickedSound(Guid.Empty);
                return;
            }

            SetClickedSound(Guid.Parse(guidString));
        }

        /// <summary>
        /// Changes the value of the IsActive state - The active state of the button which affects its indicating color.
        /// If inactive, then the button cannot be pushed.
        /// </summary>
        /// <param name="isActive"></param>
        public void ChangeIsActive(bool isActive)
        {
            m_IsActive = isActive;
            // The colour is set even when the physics does not exist yet.
            m_ButtonPhysics?.SetIsActive(m_IsActive);
            ChangeIndicatingColor(m_IsActive ? IndicatingColor.Normal : IndicatingColor.Deactivated);
        }


        /// <summary>
        /// Changes the volume of the clicked sound
        /// </summary>
        /// <param name="volume"></param>
        public void ChangeClickedSoundVolume(float volume)
        {
            // Volume is limited to 0 to 1. Other values are ignored.
            if (volume < 0.0f || volume > 1.0f)
                return;

            m_ClickedSoundVolume = volume;

            if (m_AudioSource == null)
                return;

            m_AudioSource.volume = m_ClickedSoundVolume;
        }


        // Mesh fucntions------------------------------------------------------------------------------------

        /// <summary>
        /// Sets the top model for the live button
        /// </summary>
        /// <param name="modelTopAssetGuid"> The Guid of the asset </param>
        public async Task SetModelTop(Guid modelTopAssetGuid)
        {
            if (m_ButtonMode != ButtonMode.MeshMode)
                return;

            if (modelTopAssetGuid == Guid.Empty)
            {
                SetNoModelTop();
                return;
            }

            // Get the model from the asset
            GameObject go = this.GetObjectFromAssetGuid<GameObject>(modelTopAssetGuid);
            // Set only when an empty holder was created for a glTF import, so the temporary
            // template is destroyed after it has been cloned.
            bool destroyFlag = false;
            if (go == null)
            {
                // Try generating the model from a GltfImport
                go = new GameObject(MODEL_TOP_GAME_OBJECT_NAME);
                var gltfImport = this.GetObjectFromAssetGuid<GLTFast.GltfImport>(modelTopAssetGuid);
                if (gltfImport is not null)
                {
                    // Every scene of the import is instantiated under the holder. Each await lets
                    // other code run before the model is placed.
                    for (int sceneIndex = 0; sceneIndex < gltfImport.SceneCount; sceneIndex++)
                    {
                        await gltfImport.InstantiateSceneAsync(go.transform, sceneIndex);
                    }
                    Model3DHelper.AdjustInstantiatedGltfImport(go);
                }

                destroyFlag = true;
            }

            // The guid is stored before the renderer check, but SetNoModelTop clears it again if
            // the model is rejected.
            m_ModelTopAssetGuid = modelTopAssetGuid.ToString();

            // Destroy the current model
            Destroy(m_ModelTop?.gameObject);
            m_ModelTop = null;

            // Create a new model first child under the "_Button/_Base"
            Transform modelTop = InstantiateModel(go, m_Base, MODEL_TOP_GAME_OBJECT_NAME);

            if (destroyFlag)
                Destroy(go);


            // Get the renderer of the model
            string message = "";
            Renderer rend = GetRenderer(modelTop, ref message);
            if (rend == null)
            {
                Destroy(modelTop.gameObject);
                SetNoModelTop();
                return;
            }

            // Adjust local rotation of the 3D model
            rend.gameObject.transform.localRotation = Quaternion.Euler(m_UserRotationModelTop);

            // Remove redundant collider from model if present
            Collider redundantCollider = rend.gameObject.GetComponent<Collider>();
            if (redundantCollider != null)
                Destroy(redundantCollider);

            // Scale the model
            ScaleFitModelXY(modelTop, rend);

            // Create a collider for the button
            SetCollider(rend);

            m_ModelTop = modelTop;

            // Align the model in writing depth with its collider
            AlignModelWithColliderToReference((MeshCollider)m_Collider, m_ModelTop, m_Base);

            // If the bottom model already exists, then place it next, with the offset that waited
            // for both models
            if (m_ModelBottom != null)
            {
                m_ModelBottom.gameObject.SetActive(true);
                ChangeUserPositionOffsetModelBottom(m_UserPositionOffsetModelBottom);
            }
        }

        /// <summary>
        /// Sets the top model displayed on the button by a given string guid
        /// </summary>
        /// <param name="guidString"></param>
        public void SetModelTop(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                // The Task is not awaited, so callers carry on before the model is placed.
                // Guid.Parse throws on a malformed stored string.
                SetModelTop(Guid.Empty);
                return;
            }

            SetModelTop(Guid.Parse(guidString));
        }

        /// <summary>
        /// Sets the bottom model for the live button
        /// </summary>
        /// <param name="modelBottomAssetGuid"> The Guid of the asset </param>
        public async Task SetModelBottom(Guid modelBottomAssetGuid)
        {
            if (m_ButtonMode != ButtonMode.MeshMode)
                return;

            if (modelBottomAssetGuid == Guid.Empty)
            {
                SetNoModelBottom();
                return;
            }

            // Get the model from the asset
            GameObject go = this.GetObjectFromAssetGuid<GameObject>(modelBottomAssetGuid);
            bool destroyFlag = false;
            if (go == null)
            {
                // Try generating the model from a GltfImport
                go = new GameObject(MODEL_BOTTOM_GAME_OBJECT_NAME);
                var gltfImport = this.GetObjectFromAssetGuid<GLTFast.GltfImport>(modelBottomAssetGuid);
                if (gltfImport is not null)
                {
                    for (int sceneIndex = 0; sceneIndex < gltfImport.SceneCount; sceneIndex++)
                    {
                        await gltfImport.InstantiateSceneAsync(go.transform, sceneIndex);
                    }
                    Model3DHelper.AdjustInstantiatedGltfImport(go);
                }

                destroyFlag = true;
            }

            m_ModelBottomAssetGuid = modelBottomAssetGuid.ToString();

            // Destroy the current model
            Destroy(m_ModelBottom?.gameObject);
            m_ModelBottom = null;

            // Create a new model first child under the "_Button/"
            Transform modelBottom = InstantiateModel(go, m_Bottom, MODEL_BOTTOM_GAME_OBJECT_NAME);

            if (destroyFlag)
                Destroy(go);


            // Get the renderer of the model
            string message = "";
            Renderer rend = GetRenderer(modelBottom, ref message);
            if (rend == null)
            {
                Destroy(modelBottom.gameObject);
                SetNoModelBottom();
                return;
            }

            // Remove redundant collider from model if present
            Collider redundantCollider = rend.gameObject.GetComponent<Collider>();
            if (redundantCollider != null)
                Destroy(redundantCollider);

            // Adjust local rotation of the 3D moddel
            rend.gameObject.transform.localRotation = Quaternion.Euler(m_UserRotationModelBottom);
            // Scale the model
            ScaleFitModelXY(modelBottom, rend);

            m_ModelBottom = modelBottom;

            // Align the model in writing depth with the reference
            AlignModelToReference(m_ModelBottom, m_Bottom, rend);


            // If the top model does not exist yet, then it will be set once the top model arrives late.
            if (m_ModelTop == null)
                m_ModelBottom.gameObject.SetActive(false);


            // Store the original local scale => required in case that the local scale multiplier (by user) is to be changed later
            m_ModelBottomLocalScale = m_ModelBottom.localScale;

            // Store the local offset position => required in case that the local offset position  (by user) is to be changed later
            m_ModelBottomLocalPosition = m_ModelBottom.localPosition;

            // The user scale factor and offset are applied once the model is in place, since an
            // imported model can arrive after the callers have moved on.
            ChangeUserScaleFactorModelBottom(m_UserScaleFactorModelBottom);
            ChangeUserPositionOffsetModelBottom(m_UserPositionOffsetModelBottom);
        }


        /// <summary>
        /// Sets the bottom model displayed on the button by a given string guid
        /// </summary>
        /// <param name="guidString"></param>
        public void SetModelBottom(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                SetModelBottom(Guid.Empty);
                return;
            }

            SetModelBottom(Guid.Parse(guidString));
        }

        /// <summary>
        /// Changes the local scale multiplier value of the bottom model
        /// </summary>
        /// <param name="scale"></param>
        public void ChangeUserScaleFactorModelBottom(float scale)
        {
            // Factors below 0.001, including zero and negatives, are ignored so the model can
            // never collapse or flip.
            if (scale < 0.001f)
                return;

            m_UserScaleFactorModelBottom = scale;

            if (m_ModelBottom == null)
                return;

            // The scale is applied to the scale stored at load time, not to the current one, so
            // repeated calls never compound. Example: a stored scale of 0.5 and a factor of 2 give
            // 1.0 every time.
            m_ModelBottom.localScale = scale * m_ModelBottomLocalScale;
        }

        /// <summary>
        /// Changes the local position value of the bottom model
        /// </summary>
        /// <param name="offset"></param>
        public void ChangeUserPositionOffsetModelBottom(Vector3 offset)
        {
            m_UserPositionOffsetModelBottom = offset;

            // The offset is stored even when a model is missing, so it is applied once both models
            // exist.
            if (m_ModelBottom == null || m_ModelTop == null)
                return;

            // The offset is given in world-like units but the bottom model sits under the scaled
            // button, so each axis is divided by the button dimension. Example: an offset x of 0.2
            // on a button 2 wide becomes a local 0.1.
            Vector3 adjustedOffset = new Vector3(offset.x / m_ButtonDimensions.x, offset.y / m_ButtonDimensions.y,
                offset.z / m_ButtonDimensions.z);
            // The offset is added to the position stored when the model was loaded, so repeated
            // calls replace the previous offset instead of adding to it.
            m_ModelBottom.localPosition = m_ModelBottomLocalPosition + adjustedOffset;
        }

        /// <summary>
        /// Changes the rotation of the top model
        /// </summary>
        /// <param name="rotation"></param>
        public void ChangeUserRotationModelTop(Vector3 rotation)
        {
            // Each Euler angle must stay within -180 to 180. Otherwise the whole change is
            // ignored.
            if (rotation.x < -180 || rotation.x > 180 ||
                rotation.y < -180 || rotation.y > 180 ||
                rotation.z < -180 || rotation.z > 180)
                return;

            m_UserRotationModelTop = rotation;
            // The model is rebuilt from its asset so the new rotation is applied before fitting
            // and alignment.
            SetModelTop(m_ModelTopAssetGuid);
        }

        /// <summary>
        /// Changes the rotation of the bottom model
        /// </summary>
        /// <param name="rotation"></param>
        public void ChangeUserRotationModelBottom(Vector3 rotation)
        {
            if (rotation.x < -180 || rotation.x > 180 ||
                rotation.y < -180 || rotation.y > 180 ||
                rotation.z < -180 || rotation.z > 180)
                return;

            m_UserRotationModelBottom = rotation;
            // Reloading resets the bottom model's stored scale and position; SetModelBottom
            // reapplies the user scale factor and offset once the model is in place.
            SetModelBottom(m_ModelBottomAssetGuid);
        }



        // Private functions -------------------------------------------------------

        /// <summary>
        /// Initiates the button components
        /// </summary>
        private void InitButton()
        {
            // First delete all children since the button is going to be rebuilt
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            // Name the parent GameObject
            gameObject.name = PARENT_GAME_OBJECT_NAME;
            gameObject.layer = (int)LayerCategory.Panel;

            // Define the button GameObject
            GameObject go = new GameObject();
            go.name = BUTTON_GAME_OBJECT_NAME;
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = m_ButtonDimensions;
            go.layer = (int)LayerCategory.Panel;
            m_Button = go.transform;

            // The box collider is made before the physics, which uses m_Collider.
            SetBoxCollider(go);
            Rigidbody rb = go.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.interpolation = RigidbodyInterpolation.None;
            rb.collisionDetectionMode = CollisionDetectionMode.Discrete;
            // A kinematic body without gravity lets the triggers report contacts without the
            // button being moved by the physics.
            rb.isKinematic = true;


            // Create the button base node
            GameObject buttonBase = new GameObject();
            buttonBase.name = BUTTON_BASE_GAME_OBJECT_NAME;
            buttonBase.transform.parent = go.transform;
            buttonBase.transform.localPosition = Vector3.zero;
            buttonBase.transform.localRotation = Quaternion.identity;
            buttonBase.transform.localScale = Vector3.one;
            buttonBase.layer = (int)LayerCategory.Panel;
            m_Base = buttonBase.transform;

            // Create the children of the button
            GameObject buttonForeground = new GameObject();
            buttonForeground.name = BUTTON_FOREGROUND_GAME_OBJECT_NAME;
            buttonForeground.transform.parent = buttonBase.transform;
            buttonForeground.transform.localPosition = Vector3.zero;
            buttonForeground.transform.localRotation = Quaternion.identity;
            buttonForeground.transform.localScale = Vector3.one;
            buttonForeground.layer = (int)LayerCategory.Panel;
            m_Foreground = buttonForeground.transform;
            // Padding needs m_Foreground, so it is applied after that is assigned.
            ChangePadding(m_Padding);

            GameObject buttonBackground = new GameObject();
            buttonBackground.name = BACKGROUND_GAME_OBJECT_NAME;
            buttonBackground.transform.parent = buttonBase.transform;
            buttonBackground.transform.localPosition = Vector3.zero;
            buttonBackground.transform.localRotation = Quaternion.identity;
            buttonBackground.transform.localScale = Vector3.one;
            buttonBackground.layer = (int)LayerCategory.Panel;
            m_Background = buttonBackground.transform;

            GameObject buttonIcon = new GameObject();
            buttonIcon.name = BUTTON_ICON_GAME_OBJECT_NAME;
            buttonIcon.transform.parent = buttonForeground.transform;
            buttonIcon.transform.localPosition = Vector3.zero;
            buttonIcon.transform.localRotation = Quaternion.identity;
            buttonIcon.transform.localScale = Vector3.one;
            buttonIcon.layer = (int)LayerCategory.Panel;

            GameObject buttonText = new GameObject();
            buttonText.name = TEXT_GAME_OBJECT_NAME;
            buttonText.transform.parent = buttonForeground.transform;
            buttonText.transform.localPosition = Vector3.zero;
            buttonText.transform.localRotation = Quaternion.identity;
            buttonText.transform.localScale = Vector3.one;
            buttonText.layer = (int)LayerCategory.Panel;

            // Add required components
            m_IconSpriteRenderer = buttonIcon.AddComponent<SpriteRenderer>();
            m_IconSpriteRenderer.sortingLayerName = FOREGROUND_SORTING_LAYER_NAME;
            m_IconSpriteRenderer.sortingOrder = 1;
            ChangeIconColor(m_IconColor);

            m_BackgroundSpriteRenderer = buttonBackground.AddComponent<SpriteRenderer>();
            m_BackgroundSpriteRenderer.sortingLayerName = BACKGROUND_SORTING_LAYER_NAME;
            SetButtonBackgroundColor(m_ButtonBackgroundColor);

            m_TextMeshPro = buttonText.AddComponent<TextMeshPro>();
            m_TextMeshPro.enableAutoSizing = true;
            // A minimum font size of 0 lets auto sizing shrink text as far as needed to fit small
            // buttons.
            m_TextMeshPro.fontSizeMin = 0;
            m_TextMeshPro.sortingLayerID = SortingLayer.NameToID(FOREGROUND_SORTING_LAYER_NAME);
            m_TextMeshPro.sortingOrder = 1;
            ChangeTextAligmentHorizontal(m_HorizontalTextAlignment);
            ChangeTextAligmentVertical(m_VerticalTextAlignment);
            ChangeTextColor(m_TextColor);

            RectTransform textRectTransform = buttonText.GetComponent<RectTransform>();
            textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                m_ButtonDimensions.x / 1.5f);
            textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                m_ButtonDimensions.y / 1.5f);


            // Create another child for the physics functionality of the button
            GameObject buttonPhysicsBottom = new GameObject();
            buttonPhysicsBottom.name = BOTTOM_GAME_OBJECT_NAME;
            buttonPhysicsBottom.transform.parent = go.transform;
            buttonPhysicsBottom.transform.localScale = Vector3.one;
            // The bottom node sits one local unit forward, which after the button scale is the
            // button depth.
            buttonPhysicsBottom.transform.localPosition = Vector3.zero + Vector3.forward;
            buttonPhysicsBottom.transform.localRotation = Quaternion.identity;
            buttonPhysicsBottom.layer = (int)LayerCategory.Default; // default layer since only the Button may be clicked
            m_Bottom = buttonPhysicsBottom.transform;

            m_ButtonPhysics = go.AddComponent<ButtonPhysics>();
            // Click mode pulses the signal for one frame. Toggle and hold modes pass their state
            // on directly.
            m_ButtonPhysics.RegisterClickedCallback(SetConnectedSignalsToTrueForOneFrame);
            m_ButtonPhysics.RegisterClickedCallback(PlayClickedSound);
            m_ButtonPhysics.RegisterToggledCallback((bool isToggled) => m_ClickedSignalConnector.SetBool(isToggled, true));
            m_ButtonPhysics.RegisterToggledCallback((bool isToggled) => PlayClickedSound());
            m_ButtonPhysics.RegisterHeldCallback((bool isHeld) => m_ClickedSignalConnector.SetBool(isHeld, true));
            m_ButtonPhysics.RegisterHeldCallback((bool isHeld) => PlayClickedSound());
            m_ButtonPhysics.SetChangeIndicatingColor(ChangeIndicatingColor);
            m_ButtonPhysics.SetTouchBaseTransform(buttonBase.transform);
            m_ButtonPhysics.SetBottomTransform(m_Bottom);
            m_ButtonPhysics.Setup();
            m_ButtonPhysics.SetIsActive(m_IsActive);



            // Create the renderer for the bottom "border" - the white/blank border around the button face
            GameObject buttonBottomRenderer = new GameObject();
            buttonBottomRenderer.name = BOTTOM_RENDERER_GAME_OBJECT_NAME;
            buttonBottomRenderer.transform.parent = buttonPhysicsBottom.transform;
            buttonBottomRenderer.transform.localPosition = Vector3.zero;
            buttonBottomRenderer.transform.localRotation = Quaternion.identity;
            buttonBottomRenderer.layer = (int)LayerCategory.Default;
            m_BottomRenderer = buttonBottomRenderer.transform;

            // The border scale is set before the sprite renderer is added. ChangeBorderWidth only
            // needs the transform.
            ChangeBorderWidth(m_BorderWidth);

            m_BottomSpriteRenderer = buttonBottomRenderer.AddComponent<SpriteRenderer>();
            // The bottom sprite must exist before the colour is set, because SetButtonBottomColor
            // returns without it.
            ChangeIndicatingColor(m_IsActive ? IndicatingColor.Normal : IndicatingColor.Deactivated);


            // Add components for UI to Mesh mode switching
            //
            // Add a child for a potential 3D model (mesh) on the top of the button
            GameObject modelTopContainer = new GameObject();
            modelTopContainer.name = MODEL_TOP_GAME_OBJECT_NAME;
            modelTopContainer.transform.parent = m_Base;
            modelTopContainer.transform.localPosition = Vector3.zero;
            modelTopContainer.transform.localRotation = Quaternion.identity;
            modelTopContainer.transform.localScale = Vector3.one;
            modelTopContainer.layer = (int)LayerCategory.Panel;
            m_ModelTop = modelTopContainer.transform;
            // Empty containers keep m_ModelTop and m_ModelBottom from being null until a model is
            // loaded. They are destroyed when the model replaces them.
            m_ModelTop.gameObject.SetActive(false);

            // Add another child for a potential 3D model (mesh) on the bottom of the button
            GameObject modelBottomContainer = new GameObject();
            modelBottomContainer.name = MODEL_BOTTOM_GAME_OBJECT_NAME;
            modelBottomContainer.transform.parent = buttonPhysicsBottom.transform;
            modelBottomContainer.transform.localPosition = Vector3.zero;
            modelBottomContainer.transform.localRotation = Quaternion.identity;
            modelBottomContainer.transform.localScale = Vector3.one;
            modelBottomContainer.layer = (int)LayerCategory.Default;
            m_ModelBottom = modelBottomContainer.transform;
            m_ModelBottom.gameObject.SetActive(false);

            // Add a child for a semi-transparent cube that indicates the button dimensions in Mesh mode
            // Currently only shown in Editor mode
            GameObject dimensionsGizmoCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            dimensionsGizmoCube.name = DIMENSIONS_GIZMO_GAME_OBJECT_NAME;
            dimensionsGizmoCube.transform.parent = m_Button;
            // The cube is centred half a unit forward so it covers the depth from the face to the
            // bottom.
            dimensionsGizmoCube.transform.localPosition = Vector3.zero + 0.5f * Vector3.forward;
            dimensionsGizmoCube.transform.localRotation = Quaternion.identity;
            dimensionsGizmoCube.transform.localScale = Vector3.one;

            // Create a semi-transparent material for the gizmo cube
            var surfaceMaterial = MaterialHelper.CreateURPLitMaterial();
            surfaceMaterial.color = new Color(m_ClickedColor.r, m_ClickedColor.g, m_ClickedColor.b, 0.2f);
            MaterialHelper.SetSurfaceType(surfaceMaterial, MaterialHelper.SurfaceType.Transparent);
            dimensionsGizmoCube.GetComponent<Renderer>().material = surfaceMaterial;
            dimensionsGizmoCube.layer = GIZMO_LAYER;
            // The gizmo's collider is removed so it never catches presses meant for the button.
            Destroy(dimensionsGizmoCube.GetComponent<Collider>());
            m_DimensionsGizmo = dimensionsGizmoCube.transform;

            // Show the dimensions gizmo if the button is loaded in the live mode
            ShowDimensionsGizmo(true);
        }

        private Texture2D CreateTexture(Color color, int width, int height)
        {
            var texture = new Texture2D(width, height);

            for (int i = 0; i < texture.height; i++)
            {
                for (int j = 0; j < texture.width; j++)
                {
                    texture.SetPixel(j, i, color);
                }
            }

            texture.Apply();

            return texture;
        }

        private Vector2 GetSpritePivotForIconPlacement(IconPlacement iconPlacement)
        {
            Vector2 spritePivot;

            switch (iconPlacement)
            {
                case IconPlacement.Center:
                    spritePivot = new Vector2(0.5f, 0.5f);
                    break;
                case IconPlacement.Left:
                    // With an icon size below 1 the pixels per unit shrink and the sprite grows,
                    // so the pivot is pushed past the edge by half the growth to keep the icon on
                    // its side. Example: an icon size of 0.8 gives (1/0.8 - 1)/2 = 0.125, so the
                    // pivot x is 1.125.
                    spritePivot = new Vector2(1.0f + (1 / m_IconSize - 1) / 2, 0.5f);
                    break;
                case IconPlacement.Right:
                    spritePivot = new Vector2(0.0f - (1 / m_IconSize - 1) / 2, 0.5f);
                    break;
                case IconPlacement.Top:
                    spritePivot = new Vector2(0.5f, 0.0f - (1 / m_IconSize - 1) / 2);
                    break;
                case IconPlacement.Bottom:
                    spritePivot = new Vector2(0.5f, 1.0f + (1 / m_IconSize - 1) / 2);
                    break;

                default:
                    spritePivot = new Vector2(0.5f, 0.5f);
                    break;
            }

            return spritePivot;
        }

        private float GetSpritePixelsPerUnitForIconPlacement(IconPlacement iconPlacement, int width, int height)
        {
            float pixelsPerUnitWidth = width;
            float pixelsPerUnitHeight = height;

            if (iconPlacement == IconPlacement.Left || iconPlacement == IconPlacement.Right)
            {
                // Left and right placement give the icon half the width, hence doubling the pixels
                // per unit along x.
                pixelsPerUnitWidth = width / m_ButtonDimensions.x * 2.0f;
                pixelsPerUnitHeight = height / m_ButtonDimensions.y;
            }
            else if (iconPlacement == IconPlacement.Bottom || iconPlacement == IconPlacement.Top)
            {
                // Top and bottom placement give the icon half the height, hence doubling along y.
                pixelsPerUnitWidth = width / m_ButtonDimensions.x;
                pixelsPerUnitHeight = height / m_ButtonDimensions.y * 2.0f;
            }
            else if (iconPlacement == IconPlacement.Center)
            {
                pixelsPerUnitWidth = width / m_ButtonDimensions.x;
                pixelsPerUnitHeight = height / m_ButtonDimensions.y;
            }

            // The larger ratio wins, so the sprite fits the tighter axis and never exceeds its
            // half or full area. Example: a 200x100 texture on a 1x1 button with Left placement
            // gives max(400, 100) = 400 pixels per unit, i.e. 0.5 units wide.
            return Mathf.Max(pixelsPerUnitWidth, pixelsPerUnitHeight);
        }

        /// <summary>
        /// Sets the text placement according to the given icon placement type
        /// </summary>
        /// <param name="iconPlacement"></param>
        private void SetTextPlacement(IconPlacement iconPlacement)
        {
            if (m_TextMeshPro == null)
                return;

            RectTransform textRectTransform = m_TextMeshPro.gameObject.GetComponent<RectTransform>();
            if (textRectTransform == null)
                return;

            // The text is counter-scaled the same way as the icon so non-square buttons do not
            // stretch the glyphs.
            textRectTransform.localScale = new Vector3(1.0f / m_ButtonDimensions.x, 1.0f / m_ButtonDimensions.y, 1.0f);

            // If the is no image set or it is set to an empty guid
            // Then use the default settings for the text
            if (string.IsNullOrEmpty(m_ImageAssetGuid) || Guid.Parse(m_ImageAssetGuid) == Guid.Empty)
            {
                textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    m_ButtonDimensions.x * m_TextSize);
                textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    m_ButtonDimensions.y * m_TextSize);
                textRectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
                return;
            }

            // If an image has been set then change the text size and placement according to the image placement
            switch (iconPlacement)
            {
                case IconPlacement.Center:
                    // text is invisible
                    textRectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
                    break;

                case IconPlacement.Left:

                    // The text moves to the half opposite the icon. The anchored offset and the
                    // halved width must stay in step with the icon pivots.
                    textRectTransform.anchoredPosition = new Vector2(0.25f, 0.0f);

                    textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                        m_ButtonDimensions.x / 2.0f * m_TextSize);
                    textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                        m_ButtonDimensions.y * m_TextSize);
                    break;

                case IconPlacement.Right:

                    textRectTransform.anchoredPosition = new Vector2(-0.25f, 0.0f);

                    textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                        m_ButtonDimensions.x / 2.0f * m_TextSize);
                    textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                        m_ButtonDimensions.y * m_TextSize);
                    break;

                case IconPlacement.Top:

                    textRectTransform.anchoredPosition = new Vector2(0.0f, -0.25f);

                    textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                        m_ButtonDimensions.x * m_TextSize);
                    textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                        m_ButtonDimensions.y / 2.0f * m_TextSize);
                    break;

                case IconPlacement.Bottom:

                    textRectTransform.anchoredPosition = new Vector2(0.0f, 0.25f);

                    textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                        m_ButtonDimensions.x * m_TextSize);
                    textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                        m_ButtonDimensions.y / 2.0f * m_TextSize);
                    break;
            }
        }

        /// <summary>
        /// Changes the visibility of the text
        /// </summary>
        /// <param name="value"></param>
        private void SetTextVisibility(bool value)
        {
            if (m_TextMeshPro == null)
                return;

            MeshRenderer rend = m_TextMeshPro.gameObject.GetComponent<MeshRenderer>();
            if (rend == null)
                return;

            rend.enabled = value;
        }

        private void SetConnectedSignalsToTrueForOneFrame()
        {
            m_ClickedSignalConnector.SetBool(true, true);
            // The signal goes back to false one frame later, giving a one-frame pulse per click.
            SignalsManager.Instance.StartCoroutineActionAfterOneFrame(() =>
            {
                m_ClickedSignalConnector.SetBool(false, true);
            });
        }

        /// <summary>
        /// Plays the clicke sound if available
        /// Do not play again if already playing
        /// </summary>
        private void PlayClickedSound()
        {
            if (m_AudioSource == null || m_AudioAssetGuid == null)
                return;

            if (m_AudioSource.clip == null)
                return;

            // A new press does not restart a sound that is still playing.
            if (m_AudioSource.isPlaying)
                return;

            m_AudioSource.volume = m_ClickedSoundVolume;
            m_AudioSource.Play();
        }

        private void SetNoIcon()
        {
            // Called only after m_IconSpriteRenderer has been checked for null.
            m_IconSpriteRenderer.sprite = null;
            m_ImageAssetGuid = null;
            m_IconSpriteRenderer.enabled = false;
            // Without an icon the text uses the full button area and is shown again.
            SetTextPlacement(IconPlacement.Center);
            SetTextVisibility(true);
        }

        private void SetNoClickedSound()
        {
            m_AudioAssetGuid = null;
        }

        private void SetNoModelTop()
        {
            m_ModelTopAssetGuid = null;

            // Destroy the current model
            Destroy(m_ModelTop?.gameObject);
            m_ModelTop = null;

            // The bottom model is hidden, not destroyed, while no top model exists.
            if (m_ModelBottom != null)
                m_ModelBottom.gameObject.SetActive(false);
        }

        private void SetNoModelBottom()
        {
            m_ModelBottomAssetGuid = null;

            // Destroy the current model
            Destroy(m_ModelBottom?.gameObject);
            m_ModelBottom = null;
        }

        private void CreateTestSphere()
        {
            GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            var coll = sphere.GetComponent<Collider>();
            if (coll != null)
                coll.isTrigger = true;
            sphere.transform.localScale = 0.005f * Vector3.one;
            Instantiate(sphere, gameObject.transform.position - 2 * Vector3.forward, Quaternion.identity);
        }

        private Transform InstantiateModel(GameObject go, Transform parent, string name)
        {
            GameObject modelContainer = Instantiate(go, parent);
            modelContainer.name = name;

            // Reset the local position
            modelContainer.transform.localPosition = Vector3.zero;
            modelContainer.transform.localRotation = Quaternion.identity;
            // The inverse of the button dimensions cancels the button scale so the model keeps its
            // own proportions before fitting.
            modelContainer.transform.localScale =
                new Vector3(1.0f / m_ButtonDimensions.x, 1.0f / m_ButtonDimensions.y, 1.0f / m_ButtonDimensions.z);

            return modelContainer.transform;
        }

        private Renderer GetRenderer(Transform model, ref string message)
        {
            // Only a model with exactly one renderer, and that one a MeshRenderer, is accepted,
            // because the collider and alignment use that single mesh.
            if (model.gameObject.GetComponentsInChildren<Renderer>() is Renderer[] renderers && renderers != null
                && renderers.Length == 1 && renderers[0] is MeshRenderer)
                return renderers[0];
            else
            {
                message = "Can't use model for button because it doesn't contain exactly one mesh";
                Debug.LogError(message);
                return null;
            }
        }

        private void SetCollider(Renderer rend)
        {
            // Remove an existing collider first
            Collider existingCollider = rend.gameObject.GetComponent<Collider>();
            // The old collider is removed before a mesh collider is added, so the object holds
            // only the new one.
            if (existingCollider != null)
                Destroy(existingCollider);

            // m_Collider is cleared first so it never points at a destroyed collider when the mesh
            // is missing.
            m_Collider = null;

            // Create a new mesh collider for the model
            MeshFilter meshFilter = rend.gameObject.GetComponent<MeshFilter>();
            if (meshFilter == null)
                return;

            // Reading .mesh creates an instance of the mesh for this filter, which the collider
            // then shares.
            Mesh mesh = meshFilter.mesh;
            if (mesh == null)
                return;

            MeshCollider mc = rend.gameObject.AddComponent<MeshCollider>();
            mc.sharedMesh = mesh;
            // The mesh collider is convex because it is a trigger, and a non-convex mesh collider
            // cannot be a trigger.
            mc.convex = true;
            m_Collider = mc;
            m_Collider.isTrigger = true;
        }

        private void ScaleFitModelXY(Transform model, Renderer renderer)
        {
            // Scale the model up or down, so that its xy-dimensions roughly fit into the panel dimensions
            float scaleFactor;
            // Each factor maps the renderer's world size onto the button size. The smaller factor
            // is used so the model fits both axes. Example: bounds of 2x1 on a 1x1 button give
            // factors 0.5 and 1, so the model is scaled by 0.5.
            float widthFactor = 1.0f / renderer.bounds.size.x;
            // Adjust factor according to the local scale of the renderer
            widthFactor *= m_ButtonDimensions.x * transform.localScale.x;

            float heightFactor = 1.0f / renderer.bounds.size.y;
            // Adjust factor according to the local scale of the renderer
            heightFactor *= m_ButtonDimensions.y * transform.localScale.y;

            if (widthFactor < heightFactor)
                scaleFactor = widthFactor;
            else
                scaleFactor = heightFactor;

            // Multiplying keeps the counter-scale set in InstantiateModel. Calling this twice on
            // the same instance would scale it twice.
            model.localScale *= scaleFactor;
        }

        /// <summary>
        /// Adds a box collider to the given gameobject and sets it as the trigger collider of the button
        /// </summary>
        private void SetBoxCollider(GameObject go)
        {
            BoxCollider widgetCollider = go.AddComponent<BoxCollider>();
            // The trigger is three units deep and shifted half a unit forward, reaching past both
            // the face and the bottom along z.
            widgetCollider.size = new Vector3(1.0f, 1.0f, 3.0f);
            widgetCollider.center = new Vector3(0.0f, 0.0f, 0.5f);
            go.layer = (int)LayerCategory.Panel;
            m_Collider = widgetCollider;
            m_Collider.isTrigger = true;
        }

        private void AlignModelWithColliderToReference(MeshCollider mc, Transform model, Transform reference)
        {
            // Align the model in mesh mode with the position of the reference node with respect to the button cube
            Vector3 alignmentPosDelta = reference.position - mc.bounds.center;
            // Only x and y are centred here. z is set by the push and pull steps that follow.
            alignmentPosDelta = new Vector3(alignmentPosDelta.x / m_ButtonDimensions.x / transform.localScale.x,
                                            alignmentPosDelta.y / m_ButtonDimensions.y / transform.localScale.y,
                                            0.0f);
            model.localPosition += alignmentPosDelta;

            // Use the information of the (bigger) trigger collider for calculating the writing depth alignment 
            float zMax = mc.bounds.size.z * 2; // multiply by 2 to exceed the bounding box
            // Adjust for local z scale of the button
            zMax = zMax / m_ButtonDimensions.z / transform.localScale.z;
            // Move the reference node up so that it is above the z dimension of the model
            // which allows for consistent referencing of axes and rotations of the model
            model.localPosition += zMax * Vector3.forward;

            // Now find the closest point on the boundary of the bounding collider
            Vector3 closestBoundaryPoint = mc.ClosestPoint(reference.position);
            float distanceToClosestBoundaryPoint = (reference.position - closestBoundaryPoint).magnitude;

            // Adjust for local z scale of the button
            distanceToClosestBoundaryPoint = distanceToClosestBoundaryPoint / m_ButtonDimensions.z / transform.localScale.z;
            model.localPosition += distanceToClosestBoundaryPoint * Vector3.back; // move box closer to the reference object

        }

        private void AlignModelToReference(Transform model, Transform reference, Renderer rend)
        {
            // Align the model mesh with the position of the reference node with respect to the button cube
            Vector3 alignmentPositionDelta = reference.position - rend.bounds.center;
            alignmentPositionDelta = new Vector3(alignmentPositionDelta.x / m_ButtonDimensions.x / transform.localScale.x,
                                            alignmentPositionDelta.y / m_ButtonDimensions.y / transform.localScale.y,
                                            alignmentPositionDelta.z / m_ButtonDimensions.z / transform.localScale.z);
            model.localPosition += alignmentPositionDelta;

            // Move the reference node up so that it is above the z dimension of the model
            // which allows for consistent referencing of axes and rotations of the model
            float zMax = rend.bounds.size.z / 2; // div by 2 since reference is at center
            // Adjust for local z scale of the button
            zMax = zMax / m_ButtonDimensions.z / transform.localScale.z;
            model.localPosition += zMax * Vector3.forward;
        }
    }
}
