namespace WorldBuilder.Plugins
{
    /// <summary>
    /// A plugin that brings its own translated strings.
    /// </summary>
    public interface ILocalization
    {
        /// <summary>
        /// Name of the folder beside the plugin's library that holds its localization files.
        /// </summary>
        public string LocalizationFolderName { get; }
    }
}
