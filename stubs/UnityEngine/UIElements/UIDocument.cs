// Stand-in for UnityEngine.UIElements.UIDocument (Unity engine): a component holding the root element of a UI tree.
namespace UnityEngine.UIElements
{
    /// <summary>
    /// A component owning a UI tree.
    /// </summary>
    public class UIDocument : MonoBehaviour
    {
        /// <summary>
        /// The root element of the document's tree.
        /// </summary>
        public VisualElement rootVisualElement => m_Root;

        #region Fields
        private readonly VisualElement m_Root = new VisualElement();
        #endregion
    }
}
