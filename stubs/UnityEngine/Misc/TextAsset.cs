// Stand-in for UnityEngine.TextAsset (Unity engine): a text file's contents as an asset.
namespace UnityEngine
{
    /// <summary>
    /// An asset holding text.
    /// </summary>
    public class TextAsset : Object
    {
        #region Properties
        /// <summary>
        /// The text.
        /// </summary>
        public string text { get; }
        #endregion

        #region Methods
        /// <summary>
        /// An asset holding the given text.
        /// </summary>
        public TextAsset(string text)
        {
            this.text = text;
        }
        #endregion
    }
}
