using UnityEngine;
using UnityEngine.UIElements;

namespace WorldBuilder.UI
{
    /// <summary>
    /// Convinence class which provides a python like api to query colors from a UIDocument.cs
    /// This class needs to be placed on the same GameObject as the UIDocument.cs.
    /// </summary>
    public class UIStyleColorProvider : MonoBehaviour
    {
        public static UIStyleColorProvider Instance { get; private set; }

        #region Methods
        /// <summary>
        /// The first instance wins; later instances keep working but are not reachable through
        /// Instance.
        /// </summary>
        void Awake()
        {
            if (Instance == null) Instance = this;
        }
        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        /// <param name="colorVarName"> 
        /// Should start with --. e.g. "--color-animation-button-normal".
        /// Will return Color.white if key was not found.
        /// </param>
        public Color GetColorFromStyleClass(string colorVarName)
        {
            // Custom style values resolve only after the root element has been styled, so an early
            // call returns white.
            if (m_Document.rootVisualElement.customStyle.TryGetValue(new CustomStyleProperty<Color>(colorVarName), out var color))
                    return color;
                else
                    return Color.white;
        }
        #endregion

        #region Fields
        [SerializeField]
        private UIDocument m_Document = null;
        #endregion
    }
}
