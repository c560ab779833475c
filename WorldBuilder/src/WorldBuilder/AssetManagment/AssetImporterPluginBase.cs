/*
 * Base class for importer plugins. During setup it registers a menu entry whose open callback
 * builds a settings page. The page shows the importer name, the asset type icon and its localized
 * name, the internal and supported file endings and, when experimental endings exist, an on/off
 * toggle. The toggle is persisted in builder settings. Derived classes supply the name, asset type
 * and endings, append their own page content, and create the import process.
 */
using Newtonsoft.Json.Linq;
using UnityEngine.UIElements;
using WorldBuilder.AssetManagment.Processes;
using WorldBuilder.Core;
using WorldBuilder.Plugins;
using WorldBuilder.Plugins.UI;
using WorldBuilder.UI;

namespace WorldBuilder.AssetManagment
{
    public abstract class AssetImporterPluginBase : PluginBase, WorldBuilder.Plugins.IAssetImporter
    {
        /// <summary>
        /// Localization keys for the page's fixed labels, resolved through the element factory or
        /// the localization system.
        /// </summary>
        private const string ASSET_TYPE_LABEL_KEY               = "ASSET_IMPORTER_BASE_ASSET_TYPE_LABEL";
        private const string ASSET_TYPE_NAME_LABEL_KEY          = "ASSET_IMPORTER_BASE_ASSET_TYPE_NAME_LABEL";
        private const string INTERNAL_TYPE_NAMES_LABEL_KEY      = "ASSET_IMPORTER_BASE_INTERNAL_TYPE_NAMES_LABEL";
        private const string SUPPORTED_TYPE_NAMES_LABEL_KEY     = "ASSET_IMPORTER_BASE_SUPPORTED_TYPE_NAMES_LABEL";
        private const string USE_EXPERIMENTAL_LABEL_KEY         = "ASSET_IMPORTER_BASE_USE_EXPERIMENTAL_LABEL";
        private const string EXPERIMENTAL_TYPE_NAMES_LABEL_KEY  = "ASSET_IMPORTER_BASE_EXPERIMENTAL_TYPE_NAMES_LABEL";
        private const string INFO_BOX_LABEL_KEY                 = "ASSET_IMPORTER_INFO_BOX_LABEL";
        private const string ON_LABEL_KEY                       = "ON_LABEL";
        private const string OFF_LABEL_KEY                      = "OFF_LABEL";
        private const string NONE_LABEL_KEY                     = "NONE_LABEL";

        /// <summary>
        /// Used as the menu item's first two arguments, as the page title, and as the prefix of the
        /// stored experimental setting, so changing it orphans the saved value.
        /// </summary>
        protected abstract string ImporterName { get; }
        public override PluginFeatureFlags Features => PluginFeatureFlags.AssetImporter;

        public abstract AssetTypes SupportedAssetType { get; }

        public abstract string[] SupportedFileEndings { get; }
        /// <summary>
        /// Null by default, which hides the whole experimental section of the page.
        /// </summary>
        public virtual string[] ExperimentalFileEndings => null;

        public override void CreateSetupProcess()
        {
            base.CreateSetupProcess();
            
            // Each time the menu is built, the handler registers this importer's item, with the
            // private two-argument BuildSettingsPage as its callback.
            ReferenceProvider.ImportersMenu.OnMenuBuild += (menu) =>
            {
                menu.RegisterMenuItem(ImporterName, ImporterName, null, BuildSettingsPage);
            };
        }

        /// <summary>
        /// With an importer named "Obj", for example, the key becomes "Obj_USE_EXPERIMENTAL".
        /// </summary>
        public string UseExperimentalKey => ImporterName + "_USE_EXPERIMENTAL";
        /// <summary>
        /// Read from settings on every access rather than cached, so it always reflects the last
        /// WriteBool.
        /// </summary>
        public bool UseExperimental => ReferenceProvider.BuilderSettings.ReadBool(UseExperimentalKey);

        private void BuildSettingsPage(bool open, VisualElement root)
        {
            // When the page closes, the root is left untouched.
            if (!open)
                return;

            // Cleared first so that reopening the page does not stack a second copy of the
            // content.
            root.Clear();

            IUIElementFactory elementFactory = ReferenceProvider.ElementFactory;
            elementFactory.CreateLabel(root, ImporterName, LabelStyles.SectionTitle);
            elementFactory.CreateLabelLocalized(root, ASSET_TYPE_LABEL_KEY, LabelStyles.LabelFancy);

            VisualElement iconContainer = elementFactory.CreateContainer(root, ContainerStyles.MarginTop | ContainerStyles.Horizontal);
            elementFactory.CreateIcon(iconContainer, ReferenceProvider.AssetDataProvider.GetIconByAssetType(SupportedAssetType), 125, 125);
            elementFactory.CreateSpaceHorizontal(iconContainer, 30);

            VisualElement textContainer = elementFactory.CreateContainer(iconContainer, ContainerStyles.Centered);
            elementFactory.CreateLabelLocalized(textContainer, ASSET_TYPE_NAME_LABEL_KEY, LabelStyles.LabelFancy);

            string assetTypeNameKey = ReferenceProvider.AssetDataProvider.GetNameLocalizationKeyForAssetType(SupportedAssetType);
            ReferenceProvider.ElementFactory.CreateLabelLocalized(textContainer, assetTypeNameKey);

            ReferenceProvider.ElementFactory.CreateLabelLocalized(textContainer, INTERNAL_TYPE_NAMES_LABEL_KEY, LabelStyles.LabelFancy);
            // Internal file types come from the asset type itself, not from this importer's
            // endings.
            string text = GenerateSupportedFileTypesText(AssetTypeUtilities.GetInternalFileTypesByAssetType(SupportedAssetType));
            ReferenceProvider.ElementFactory.CreateLabel(textContainer, text, LabelStyles.Default);

            elementFactory.CreateSpaceVertical(root, 30);

            ReferenceProvider.ElementFactory.CreateLabelLocalized(root, SUPPORTED_TYPE_NAMES_LABEL_KEY, LabelStyles.LabelFancy);
            ReferenceProvider.ElementFactory.CreateLabel(root, GenerateSupportedFileTypesText(SupportedFileEndings), LabelStyles.Default);

            // The experimental block is built only when there is at least one experimental ending.
            if (ExperimentalFileEndings != null && ExperimentalFileEndings.Length > 0)
            {
                elementFactory.CreateSpaceVertical(root, 30);
                ReferenceProvider.ElementFactory.CreateLabelLocalized(root, USE_EXPERIMENTAL_LABEL_KEY, LabelStyles.LabelFancy);

                IUISelection experimentalSelection = ReferenceProvider.ElementFactory.CreateTabSelection(root);
                // flexShrink 0 keeps the tab row at full height inside the page layout.
                experimentalSelection.Root.style.flexShrink = 0f;

                VisualElement experimentalContainer = elementFactory.CreateContainer(root);
                elementFactory.CreateLabelLocalized(experimentalContainer, EXPERIMENTAL_TYPE_NAMES_LABEL_KEY, LabelStyles.LabelFancy);
                elementFactory.CreateLabel(experimentalContainer, GenerateSupportedFileTypesText(ExperimentalFileEndings), LabelStyles.Default);
                VisualElement infoBox = elementFactory.CreateInfoBoxLocalized(experimentalContainer, INFO_BOX_LABEL_KEY, InfoBoxStyles.Warning);

                // The ON tab is added first, which makes it index 0 and OFF index 1; the
                // SelectNoNotify call below relies on this order.
                experimentalSelection.Add(ReferenceProvider.LocalizationSystem.Localize(ON_LABEL_KEY), () =>
                {
                    ReferenceProvider.BuilderSettings.WriteBool(UseExperimentalKey, true, true);
                    experimentalContainer.enabledSelf = true;
                    infoBox.style.display = DisplayStyle.Flex;
                });
                experimentalSelection.Add(ReferenceProvider.LocalizationSystem.Localize(OFF_LABEL_KEY), () =>
                {
                    ReferenceProvider.BuilderSettings.WriteBool(UseExperimentalKey, false, true);
                    experimentalContainer.enabledSelf = false;
                    infoBox.style.display = DisplayStyle.None;
                });

                // Setting flexGrow to 0 on each tab keeps the tabs at their content width instead
                // of stretching them across the row.
                for (int i = 0; i < experimentalSelection.Root.childCount; i++)
                    experimentalSelection.Root[i].style.flexGrow = 0;

                bool currentUseExperimental = UseExperimental;

                // SelectNoNotify marks the current tab without running the tab actions, so opening
                // the page does not rewrite the setting. That is why the next two lines apply the
                // enabled state and the info-box visibility by hand.
                experimentalSelection.SelectNoNotify(currentUseExperimental ? 0 : 1);
                experimentalContainer.enabledSelf = currentUseExperimental;
                infoBox.style.display = currentUseExperimental ? DisplayStyle.Flex : DisplayStyle.None;
            }

            elementFactory.CreateSpaceVertical(root, 30);

            // The subclass content is appended after all the shared sections, into the same root.
            BuildSettingsPage(root);
        }

        protected abstract void BuildSettingsPage(VisualElement root);

        /// <summary>
        /// Joins the endings with a comma and a space; for example, {"obj", "fbx"} becomes "obj,
        /// fbx". A null or empty array yields the localized "none" label instead.
        /// </summary>
        private string GenerateSupportedFileTypesText(string[] fileEndings)
        {
            if (fileEndings == null || fileEndings.Length == 0)
                return ReferenceProvider.LocalizationSystem.Localize(NONE_LABEL_KEY);
            string text = fileEndings[0];
            for (int i = 1; i < fileEndings.Length; i++)
            {
                text += ", " + fileEndings[i];
            }
            return text;
        }

        /// <summary>
        /// Derived importers turn a source file and an output path into the process that performs
        /// the conversion.
        /// </summary>
        public abstract AssetImportProcess CreateImportProcess(string filePath, string outputPath);
    }
}
