using Scripts.Interfaces.References;
using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Localization;
using WorldBuilder.Parameter;
using WorldBuilder.Plugins.UI;
using WorldBuilder.Settings;
using WorldBuilder.UI;

namespace WorldBuilder.Plugins
{
    /// <summary>
    /// Hands plugins, windows and processes the builder's shared systems.
    /// </summary>
    public interface IReferenceProvider
    {
        public IUIElementFactory ElementFactory { get; }
        public ILocalizationSystem LocalizationSystem { get; }
        public IPopupSystem PopupSystem { get; }
        /// <summary>
        /// The builder's own settings, kept apart from any project's settings.
        /// </summary>
        public ISettingsSystem BuilderSettings { get; }
        public IParameterSystem GlobalParameters { get; }
        /// <summary>
        /// Menu whose pages make up the settings window.
        /// </summary>
        public IUIMenu SettingsMenu { get; }
        /// <summary>
        /// Menu with one settings page per asset importer.
        /// </summary>
        public IUIMenu ImportersMenu { get; }
        public IAssetDataProvider AssetDataProvider { get; }
        public IAssetDatabase AssetDatabase { get; }
        public AssetManagment.IAssetImporter AssetImporter { get; }
        public IRuntimeScriptingManager RuntimeScriptingManager { get; }
        public ICursorController CursorController { get; }
    }
}
